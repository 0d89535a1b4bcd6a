/*
 * Holds only the debug Text, which the host wires to a hidden label.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugManager : MonoBehaviour {
    public Text debugTxt;
}
