/*
 * Once the scene name is Hi-Score, SetupHighScoreUI loads the checksummed save into a PlayerInfos
 * and ranks the player's score when the player comes from Clear. It then fills the name labels and
 * opens name entry for the ranked slot. While setup is set, Update keeps that input field focused.
 * OnNameEntry stores the typed name, locks the field, writes the save back and erases the temp
 * file. A score that misses the table loads the game scene and sets the scene name back to Title.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;

public class SceneHighScore : MonoBehaviour{
   
    public GameObject[] texts = new GameObject[5];
    public GameObject[] symbols = new GameObject[5];
    public InputField[] nameEntry = new InputField[5];
    public int cursorIndex;
    public GeneralSettingManager gsm;

    public GameObject highScoreUI;
    public GameObject titleUI;
    public GameObject mainUI;
    public GameObject quitUI;
    public GameObject retryUI;
    public GameObject retryHelp;
    public SceneManagerOrg scene;
    public GameManager gameManager;
    public PlayerManager player;

    public int rank=0;
    public int errCode=0;
    private bool setup = false;
    private bool nameEntrySetup = false;

    private PlayerInfos playerInfos;

    // Start is called before the first frame update
    void Start(){
        
  	}

    // Update is called once per frame
    void Update(){
        if(rank<0 || errCode>0){
          Debug.Log("Back to Title!");
        }
        if(setup){
          NameActive();
        }
        if(scene.sceneName == "Hi-Score" && !setup){
            SetupHighScoreUI();
        }
      
    }
    public void OnNameEntry(){
      texts[rank].GetComponent<Text>().text = nameEntry[rank].text;
      // A null field text is stored as an empty string, so this never writes a null name.
      playerInfos.names[rank] = nameEntry[rank].text ?? "";
      nameEntry[rank].text = "";
      nameEntry[rank].interactable = false;
      WriteSaveDataHS();
      GameFile.EraseTempFile();
    }
    public bool NameEntryInteractable(){
      return nameEntry[rank].interactable;
    }
    public void NameActive(){
      if(setup){
        nameEntry[rank].ActivateInputField();
      }
      
    }
    public void SetupHighScoreUI(){
       ReadSaveDataHS();
       Debug.Log(string.Join(", ", playerInfos.scores));
       // Entries of 3000000 or more turn on the matching symbol, which needs symbols to have at
       // least as many elements as scores.
       for(int i=0;i<playerInfos.scores.Length;i++){
          if(playerInfos.scores[i]>=3000000)symbols[i].SetActive(true);
       }
      if(scene.FromScene()=="Clear" && !nameEntrySetup){
          retryUI.SetActive(true);
          SetupNameEntry();
          retryHelp.SetActive(true);
      }
      if(rank < 0){
        retryUI.SetActive(false);
        retryHelp.SetActive(false);
        scene.sceneName = "Title";
        return;
      }else{
        if(scene.FromScene()!="Clear")quitUI.SetActive(true);
      }
      
      playerInfos.scores[rank]=player.score;
      titleUI.SetActive(false);
      mainUI.SetActive(false);
      highScoreUI.SetActive(true);
      setup = true;
      if(nameEntry[rank].interactable){
        nameEntry[rank].ActivateInputField();
      }
		
    }
    private void SetupNameEntry(){
      if(rank<0){
        errCode=1;
        Debug.Log("Error Code:"+errCode+" Out of Rank.");
        return;
      }
      nameEntrySetup=true;
      nameEntry[rank].interactable = true;
      nameEntry[rank].text = "Name Entry（10文字まで）";
      
    }
    /// <summary>
    /// Returns the first slot whose score the player strictly beats, so a tie misses that slot;
    /// with {200000,150000,100000,50000,25000}, a score of 120000 gives 2.
    /// </summary>
    private int SearchRank(){
      int rnk=-1;
      for(int i=0;i<5;i++){
        if(player.score>playerInfos.scores[i]){
          rnk=i;
          break;
        }else{
          rnk=-1;//Out of rank
        }
      }
      return rnk;
    }
    /// <summary>
    /// Shifting reads from the saved copies, so earlier writes are not read back; for rank 2 the
    /// scores become {200000,150000,120000,100000,50000} and the last entry drops, while
    /// names[rank] keeps the previous holder's name until OnNameEntry replaces it.
    /// </summary>
    private void PuttoRank(){
      int next=0;
      int[] savedScores = new int[]{0,0,0,0,0};
      string[] savedNames = new string[]{"","","","",""};
      playerInfos.scores.CopyTo(savedScores,0);
      playerInfos.names.CopyTo(savedNames,0);
      if(rank<4 && rank>-1){
        for(int i=rank;i<4;i++){
          next=i+1;
          playerInfos.scores[next]=savedScores[i];
          playerInfos.names[next]=savedNames[i];
        }
      }
      if(rank<5 && rank>-1){
        playerInfos.scores[rank]=player.score;
      }
    }

    private void ReadSaveDataHS(){
        // The save is loaded with a code joined from three gsm parts, and only data passing
        // GameFile.CheckSum is parsed; otherwise playerInfos keeps its old value.
        string AccessCode = gsm.code1+gsm.mainCode+gsm.code2;
        SaveData sd = SaveData.CreateFromJSON(GameFile.Load("SaveData",AccessCode));
        
        Debug.Log(sd.saveJson);
        Debug.Log(sd.checkWord);
        
        
        if(GameFile.CheckSum(sd)){
          Debug.Log("Save CheckSum:OK.");
          playerInfos=PlayerInfos.CreateFromJSON(sd.saveJson);
          ViewAllDataLog(playerInfos);
          if(scene.FromScene()=="Clear"){
            rank = SearchRank();
            if(rank==-1){
              Debug.Log("★Out of Rank★");
            }
            
            // Without a rank, the game scene is loaded and neither PuttoRank nor ApplyData runs.
            if(rank==-1){
              SceneManager.LoadScene("game");
            }
            if(rank==-1){
              Debug.Log("★Out of Rank2★");
            }
            if(rank!=-1){
              PuttoRank();
            }
            
          }
          if(rank!=-1){
            ApplyData();
          }
        }
    }
    private void WriteSaveDataHS(){
        string AccessCode = gsm.code1+gsm.mainCode+gsm.code2;
        GameFile.Save("SaveData",GameFile.MakeSaveData(playerInfos,AccessCode));
    }
    private void ViewAllDataLog(PlayerInfos infos){
      Debug.Log(string.Join(", ", infos.names));
      Debug.Log(string.Join(", ", infos.scores));

      // Index 1 needs at least two entries in each array.
      Debug.Log(infos.names[1]);
      Debug.Log(infos.scores[1]);
      Log.Str(infos.names);
      Log.Int(infos.scores);
    }
    private void ApplyData(){
        for(int i=0;i<texts.Length;i++){
            texts[i].GetComponent<Text>().text = playerInfos.names[i];
        }
    }
}
