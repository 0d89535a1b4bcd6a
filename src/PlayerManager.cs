/*
 * Each frame in the Game scene, the player reads the arrow and space keys for movement, force and
 * charge, raises atk as blocks are erased, and hides itself once hp reaches zero. Other scene
 * scripts call into it to add score and bonuses, to reset or load stats, and to rank a score
 * against highScore, and they read the public flags it sets.
 */
using UnityEngine;

public class PlayerManager : MonoBehaviour {
  public int hp = 20;
  public int atk = 1;
  /// <summary>
  /// Thresholds indexed by atk, compared with 20 minus the remaining block count: atk goes from 1
  /// to 2 when that reaches 4, to 3 at 8, and so on, and the last entry keeps index 5 valid but out
  /// of reach.
  /// </summary>
  private int[] scTable = { 0, 4, 8, 12, 16, 9999999};
  public float speed = 5.0f;
  public float ballSpeed = 5.0f;
  public int score;
  public int getBonus;
  public int bonus;
  public int blueCount;
  public int[] highScore;
  
  public float chargeTime = 0.0f;

  public bool force = false;
  public bool updateScore = false;
  public bool gameClear = false;
  public bool gameStart = false;
  public bool controledL = false;
  public bool controledR = false;
  public bool ballStart=false;
  public bool startFromTitle = false;

  public bool onForce = true;

  public string states = "";

  public GameManager gameManager;
  public SceneManagerOrg scene;
  public GameObject gameEventUI;
  public BallManager ball;

  // Start is called before the first frame update
  void Start() {

    var str = "Hello World!!";
    var oldStr = "Hello";
    var newStr = "World";
    var newStr2= "!!";

    Debug.Log(str);
    Debug.Log(str.Replace(oldStr, "Hell").Replace(newStr, "Warld").Replace(newStr2,""));

    if(!GameFile.Exists("Game.ctrl")){
    	Debug.Log("NoFile!!");
   	}

  }

  // Update is called once per frame
  void Update() {
    if(scene.Scene()=="Game" && !startFromTitle){
      Game.WaitControl(1);
    }
    if( scene.Scene()=="Game" && !Game.Waiting() ){
       GameControl();
    }
    
    if(scene.Scene()=="Game" && !gameClear)CheckEraseBlock();
    UpdateGameEnd();
  }
  public void OnForce(){
    onForce = true;
  }
  public void OffForce(){
    onForce = false;
  }
  /// <summary>
  /// This is a substring check, so a name already found inside states, even as part of a longer
  /// name, is not appended again; RemoveState strips every occurrence.
  /// </summary>
  public void AddState(string name){
  	if(!states.Contains(name)){

    	states = states + name;

    }
  }
  public void RemoveState(string name){
    states = states.Replace(name,"");
  }
  
  public void ClearForce(){
    force = false;
  }
  public void CheckEraseBlock()
  {   
      if(20-gameManager.restBlockCount>=scTable[atk] && atk<5){
          atk=atk+1;
      }

  }
  /// <summary>
  /// It compares only the first four entries and has no null check, so highScore must hold at least
  /// four values before this is called.
  /// </summary>
  public void CheckHighScore(){
    updateScore=false;
    for(int i=0;i<4;i++){
      if(score>highScore[i]){
        updateScore = true;
        break;
      }
    }
  }
  /// <summary>
  /// Finds the first of the top four slots that pts strictly beats, shifts the later entries down
  /// one (dropping the last) and returns that index; for example {50,40,30,20,10} with 35 becomes
  /// {50,40,35,30,20} and returns 2, otherwise -1.
  /// </summary>
  public int UpdateHighScore(int pts){
    if(highScore==null)return -1;
    for(int i=0;i<4;i++){
      if(pts>highScore[i]){
          System.Array.Copy(highScore,i,highScore,i+1,highScore.Length-i-1);
          highScore[i]=pts;
          return i;
      }
    }
    return -1;
  }
  private void GameControl(){
    // The bound is checked before the step, so x can pass -6.45 or -0.5 by up to one frame's
    // movement.
    if(Input.GetKey(KeyCode.LeftArrow) && transform.position.x>-6.45f){
        transform.position+=Vector3.left*speed*Time.deltaTime;
    }
    if(Input.GetKey(KeyCode.RightArrow) && transform.position.x<-0.5f){
        transform.position+=Vector3.right*speed*Time.deltaTime;
    }
    if(Input.GetKeyDown(KeyCode.UpArrow) && onForce){
        force=true;
    }
    if(Input.GetKeyDown(KeyCode.UpArrow) && !ballStart){
      
      Game.WaitControl(1);
      ball.gameObject.SetActive(true);
      force=true;
      
    }
    if(Input.GetKey(KeyCode.Space) && !ballStart){
      chargeTime += 1.0f*Time.deltaTime;
    }
    if(Input.GetKeyUp(KeyCode.Space)){
      chargeTime = 0.0f;
    }
  }

  private void UpdateGameEnd(){
    if(hp<=0){
        gameObject.SetActive(false);
    }
  }
  public void GameClear(){
    gameClear = true;
    gameObject.SetActive(false);
  }
  public void AddScore(int sc){
      score+=sc;
  }
  public void PutBonus(int sc){
      bonus = sc;
      if(sc>0){
        getBonus+=1;
      }
  }

  public void StatusReset(){
    score=0;
    hp=20;
    atk=1;
    bonus=0;
    getBonus=0;
    gameClear=false;
    scene.ChangeGameScene("Game");
  }
  public void LoadParams(int sc,int hpt,int at){
    score = sc;
    hp = hpt;
    atk = at;
  }
}
