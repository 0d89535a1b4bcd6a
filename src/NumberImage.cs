/*
 * Shows one digit of the player's score as a sprite. The score is zero-padded to seven characters,
 * and the GameObject's name picks the character: "Image (2)" through "Image (6)" map to positions
 * 4 down to 0. Other names draw nothing, and drawing needs exactly ten sprites.
 */
using UnityEngine;
using UnityEngine.UI;

public class NumberImage : MonoBehaviour
{
    [SerializeField]
    private Sprite[] suuji;
    [SerializeField]
    private GameObject image;
    public PlayerManager player;
    public string schars;
    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        schars = player.score.ToString().PadLeft(7, '0');
        if (suuji.Length == 10) {
            UpdateNumber();
        }
    }
    private void UpdateNumber() {
        switch (this.name) {
        case "Image (2)":
            DrawDigitImage(4);
            break;
        case "Image (3)":
            DrawDigitImage(3);
            break;
        case "Image (4)":
            DrawDigitImage(2);
            break;
        case "Image (5)":
            DrawDigitImage(1);
            break;
        case "Image (6)":
            DrawDigitImage(0);
            break;
        default:
            break;
        }
    }
    /// <summary>
    /// Example: score 12345 gives "0012345", so position 4 is '3' and "Image (2)" shows 3.
    /// Positions 5 and 6 have no name mapped.
    /// </summary>
    private void DrawDigitImage(int keta) {
        int resultNumber = 0;
        resultNumber = int.Parse(player.score.ToString().PadLeft(7, '0').Substring(keta, 1));
        image.GetComponent<Image>().sprite = suuji[resultNumber];
    }
}
