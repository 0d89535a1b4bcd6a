/*
 * Draws the player's hp as two sprite digits and atk as one, choosing the role by GameObject name.
 * "StateHP" is the tens digit, "StateHP (2)" the ones digit and "Power" the atk sprite.
 */
using UnityEngine;
using UnityEngine.UI;

public class NumberStatusUI : MonoBehaviour
{
    [SerializeField]
    private Sprite[] nums;
    [SerializeField]
    private GameObject image;
    public PlayerManager player;
    public int pow;
    public string schars;
    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        pow = player.atk;
        schars = player.hp.ToString().PadLeft(2, '0');
        if(nums.Length > 9) {
            UpdateNumber();
        }
    }
    private void UpdateNumber() {
        switch (this.name) {
            case "StateHP":
                DrawDigitImage(0);
                break;
            case "StateHP (2)":
                DrawDigitImage(1);
                break;
            case "Power":
                DrawPowDgtImg();
                break;
            default:
                break;
        }
    }
    private void DrawDigitImage(int keta) {
        int resultNumber = 0;
        resultNumber = int.Parse(player.hp.ToString().PadLeft(2, '0').Substring(keta, 1));
        // Example: hp 7 pads to "07", so the tens slot shows sprite 10 and the ones slot shows 7.
        // A three-digit hp would show only its first two digits.
        if(this.name == "StateHP"&& resultNumber == 0) {
            resultNumber = 10;
        }
        image.GetComponent<Image>().sprite = nums[resultNumber];
    }
    private void DrawPowDgtImg() {
        // atk is used directly as the sprite index, so it must lie within nums.
        image.GetComponent<Image>().sprite = nums[player.atk];
    }
}
