/*
 * Holds inspector settings that other components read: the three code parts joined for save files,
 * sound-effect ids, BGM cue names and a start stage. Each frame it shows or hides the debug text,
 * erases the temp file once when erazeTempFile is ticked, and refreshes the version label while
 * viewVersion is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class GeneralSettingManager : MonoBehaviour
{
    [SerializeField]
    [Label("コードヘッダ８桁")]
    public string code1 = "";
    [SerializeField]
    [Label("メインコード")]
    public string mainCode = "";
    [SerializeField]
    [Label("コードフッタ８桁")]
    public string code2 = "";
    [SerializeField]
    [Label("デバッグモード")]
    public bool debugMode;
    [SerializeField]
    [Label("バージョン表示情報")]
    public Text versionTxt;
    [SerializeField]
    [Label("バージョン")]
    public string gameVersion;
    [SerializeField]
    [Label("バージョン表示")]
    public bool viewVersion;
    [SerializeField]
    [Label("テンポラリファイル消去")]
    public bool erazeTempFile;
    /// <summary>
    /// GameManager consumes this flag: it clears it and rewrites SaveData with defaults.
    /// </summary>
    [SerializeField]
    [Label("セーブデータ初期化")]
    public bool initializeSaveFile;

    public int hitWallSE;
    public int damageSE;
    public int brakeLv1SE;
    public int brakeLv2SE;
    public int brakeLv3SE;
    public int bonusSE;

    /// <summary>
    /// Values above 0 replace GameManager's stageId at its Start.
    /// </summary>
    public int stageId = 0;
    /// <summary>
    /// GameManager reads index stageId + 1 for stage BGM, 4 for a ranked hi-score and 5 for rank 0.
    /// </summary>
    public string[] cueBGM;
    public DebugManager dbm;

    bool lightSetting;
    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        dbm.debugTxt.gameObject.SetActive(debugMode);
        // One-shot: cleared before the erase so it runs once per tick.
        if (erazeTempFile) {
            erazeTempFile = false;
            GameFile.EraseTempFile();
        }
        if (viewVersion) {
            versionTxt.text = "Ver." + gameVersion;
        }
    }
    /// <summary>
    /// Only toggles visibility; Update sets the text.
    /// </summary>
    public void VerActive() {
        versionTxt.gameObject.SetActive(viewVersion);
    }
}
