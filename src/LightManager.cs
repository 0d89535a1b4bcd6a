using UnityEngine;

/// <summary>
/// Empty component; attaching it changes nothing at runtime.
/// </summary>
public class LightManager : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
