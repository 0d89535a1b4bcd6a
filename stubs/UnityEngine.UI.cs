// Stand-in for Unity's UI package (UnityEngine.UI): the fields that the game reads and writes; nothing is drawn.
namespace UnityEngine.UI {
    public class Text : Component {
        public string text = "";
    }

    public class Image : Component {
        public Sprite sprite;
    }

    public class InputField : Component {
        public string text = "";
        public bool interactable = true;
        public bool isFocused { get; private set; }
        public void ActivateInputField() { isFocused = true; }
    }
}
