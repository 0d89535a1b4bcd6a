/*
 * Empty behaviour; the host attaches it to the hidden ball object.
 */
using UnityEngine;

public class BallManager : MonoBehaviour {
}
