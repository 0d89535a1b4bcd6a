/*
 * Draws one digit as a sprite. Each instance is a digit slot identified by its GameObject name and
 * reads one entry, bonusCategoryID, of a row of values. That row is the clear screen's bonus array
 * when maxDigits is 6, or the saved top-five scores when it is 7. Seven-digit instances load once:
 * Game.ctrl if present restores the player's score, then SaveData is read. Arriving from "Clear",
 * the score is inserted into the loaded table at its rank. Sprite 10 draws leading positions that
 * have no digit.
 */
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

public class NumberBonusUI : MonoBehaviour
{
    public GeneralSettingManager gsm;
    [SerializeField]
    private Sprite[] nums;
    [SerializeField]
    private GameObject image;
    /// <summary>
    /// Also selects the data source in values().
    /// </summary>
    public int maxDigits = 6;
    /// <summary>
    /// Index into the row from values(). Category 4 stops drawing after its first pass.
    /// </summary>
    public int bonusCategoryID = 0;
    public SceneGameClear gameClear;
    [SerializeField]
    [Label("数値が規定桁数未満の場合「0」で埋める（例：020）")]
    public bool _zero;
    public SceneManagerOrg scene;
    public PlayerManager player;
    private int[] values(){
        int[] errorValues = new int[10];
        // Crossing one million widens this instance to 7 digits for good, since maxDigits itself
        // changes. It keeps drawing the bonus and loads no table.
        if(bonusCategoryID == 2 && gameClear.bonus[1]>= 1000000)
        {
            maxDigits = 7;
            dataSetup = true;
            return gameClear.bonus;
        }
        if(maxDigits==6)
        {
            return gameClear.bonus;
        }
        if(maxDigits==7)
        {
            return playerInfos.scores;
        }
        return errorValues;//エラー検知用
    }
    public int[] score = new int[5];
    private int rank;
    PlayerInfos playerInfos;
    GameObject _parent;
    bool dataSetup;
    bool bonusView;
    void Start()
    {
        _parent = this.transform.root.gameObject;
    }

    // Update is called once per frame
    void Update()
    {
        // Refilled with the same five values every frame.
        score[0] = 500000;
        score[1] = 250000;
        score[2] = 100000;
        score[3] = 50000;
        score[4] = 30000;
        // Seven-digit table instances load their data once; a widened bonus does not.
        if(maxDigits == 7 && dataSetup == false) {
            SetupData();
        }
        if(nums.Length > 9 && bonusView == false) {
            UpdateNumber();
        }
    }
    /// <summary>
    /// The inner check and the final assignment make the load happen once. The temp file is read
    /// first so SearchRank uses the restored score.
    /// </summary>
    private void SetupData() {
        Debug.Log(dataSetup);
        if(dataSetup == false) {
            if (GameFile.Exists("Game.ctrl")) {
                ReadTempDataHST();
            }
            Debug.Log("SC:" + player.score);
            ReadSaveData();
        }
        dataSetup = true;
    }
    private void ReadTempDataHST() {
        string codeB = gsm.code1 + gsm.mainCode + gsm.code2;
        SaveData saveData = SaveData.CreateFromJSON(GameFile.Load("Game.ctrl", codeB));
        Debug.Log(saveData.saveJson);
        Debug.Log(saveData.checkWord);
        Debug.Log("++++++++++++++++++++++++++++++++++++++++++++++");

        if (GameFile.CheckSum(saveData)) {
            Debug.Log("Temp CheckSum:OK.");
            PlayerInfos pData = PlayerInfos.CreateFromJSON(saveData.saveJson);
            Debug.Log(saveData.saveJson);
            Debug.Log(pData.sceneName);
            Debug.Log(pData.stageId);
            // Only the score comes from the file; hp is set to 20 and atk to 1.
            player.LoadParams(pData.score, 20, 1);
        }
    }
    private void ReadSaveData() {
        string codeB = gsm.code1 + gsm.mainCode + gsm.code2;
        SaveData saveData = SaveData.CreateFromJSON(GameFile.Load("SaveData", codeB));
        if (GameFile.CheckSum(saveData)) {
            Debug.Log("Save CheckSum:OK.");
            playerInfos = PlayerInfos.CreateFromJSON(saveData.saveJson);
            if (scene.FromScene() == "Clear") {
                rank = SearchRank();
                if (rank > -1) {
                    PuttoRank();
                }
            }
        }
    }
    /// <summary>
    /// Same rule as GameManager.PreSearchRank: the first entry the score strictly beats, or -1.
    /// </summary>
    private int SearchRank() {
        int returnRank = -1;
        for (int i = 0; i < 5; i++) {
            if (player.score > playerInfos.scores[i]) {
                returnRank = i;
                break;
            }
        }
        return returnRank;
    }
    
    /// <summary>
    /// Example: table {500,400,300,200,100} with rank 1 moves entries 1..3 down one place, so 100
    /// drops off, then writes the player's score at index 1. CopyTo needs the loaded arrays to hold
    /// at most five entries. The changed table stays in memory here.
    /// </summary>
    private void PuttoRank() {
        int next = 0;
        int[] savedScores = { 0, 0, 0, 0, 0 };
        string[] savedNames= { "", "", "", "", "" };
        playerInfos.scores.CopyTo(savedScores, 0);
        playerInfos.names.CopyTo(savedNames, 0);

        if (rank < 4 && rank > -1) {
            for (int i = rank; i < 4; i++) {
                next = i + 1;
                playerInfos.scores[next] = savedScores[i];
                playerInfos.names[next] = savedNames[i];
            }
        }
        Debug.Log("==============NBUI============Rank:" + rank);
        if (rank < 5 && rank > -1) {
            playerInfos.scores[rank] = player.score;
        }
        
    }

    private void UpdateNumber() {
        // Slot names are "Bonus" for position 0 and "Bonus (i)" after that. Only the iteration
        // matching this object's name draws, at position i from the left.
        for (int i = 0; i < maxDigits; i++) {
            string thisName = "Bonus (" + i + ")";
            if(i == 0) {
                thisName = "Bonus";
            }
            if (this.name == thisName) {
                DrawDigitImage(i);
            }
        }
        if(bonusCategoryID == 4) {
            bonusView = true;
        }
    }
    private void DrawDigitImage(int keta) {
        // Example: maxDigits 6 and value 1234 give "001234" with length 4, so pNumber is 2.
        // Positions 0 and 1 then use sprite 10. With _zero set, pNumber is 6 - 6 = 0 and the zeros
        // are drawn. Index 10 needs at least 11 sprites.
        string temp = values()[bonusCategoryID].ToString().PadLeft(maxDigits, '0');
        int length = values()[bonusCategoryID].ToString().Length;
        int tNumber = 0;
        int pNumber = 0;

        pNumber = maxDigits - length;
        if (_zero) {
            pNumber = maxDigits - temp.Length;
        }

        tNumber = int.Parse(temp.Substring(keta, 1));
        if (keta < pNumber && tNumber == 0) {
            tNumber = 10;
        }

        image.GetComponent<Image>().sprite = nums[tNumber];


    }
}
