using UnityEngine;

public class GimicManager : MonoBehaviour
{
    Rigidbody myRigid;
    public PlayerManager plManager;
    // Start is called before the first frame update
    void Start()
    {
        myRigid = GetComponent<Rigidbody>();
    }

    // Update is called once per frame
    void Update()
    {
        if (plManager.gameClear) {
            GimicFreeze();
        }
    }
    /// <summary>
    /// Drag is raised before the object is hidden. Update repeats this every frame once the stage
    /// is cleared.
    /// </summary>
    public void GimicFreeze() {
        myRigid.drag = 200;
        gameObject.SetActive(false);
    }
}
