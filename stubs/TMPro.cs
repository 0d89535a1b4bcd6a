// Stand-in for TextMeshPro (TMPro): the members that the game's scripts use; nothing is drawn.
namespace TMPro {
    public class TextMeshProUGUI : UnityEngine.Component {
        public string text = "";
    }

    public class TMP_Dropdown : UnityEngine.Component {
        public int value;
    }

    public abstract class TMP_InputValidator {
        public abstract char Validate(ref string text, ref int pos, char ch);
    }
}
