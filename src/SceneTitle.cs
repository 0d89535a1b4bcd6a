/*
 * TitleControl moves a cursor over three menu entries and, on Space, starts a fade and a
 * one-second wait. When Game.waiting clears, ExecuteTitleCommand starts the game (0), opens the
 * high scores (1) or quits (2), then sets the cursor to -1. If a Game.ctrl temp file exists at the
 * title, the temp data is read and the command runs without a key press.
 */
using UnityEngine;

public class SceneTitle : MonoBehaviour{

	public GeneralSettingManager gsm;
	public int cursorIndex=0;//NewGameで開始。
	public SceneManagerOrg scene;
	public GameManager gameManager;
	public PlayerManager player;
  private bool startMode=false;
  private bool inputMode=false;

  private void Start(){
    player.startFromTitle = false;
 		startMode = false;
    if(GameFile.Exists("Game.ctrl")){
      Debug.Log("ReadingTempFile........");
      gameManager.Init();
    }
  }

	private void Update(){
    	// This runs again on every frame that both conditions still hold.
    	if(scene.Scene()=="Title" && GameFile.Exists("Game.ctrl")){
        ExecuteMainFadeIn();
    	}
      if(FadeManager.isToTitle){
        ExecuteGoTitleFadeIn();
      }
   
      if(scene.Scene()=="Title"){
      	TitleControl();
      }
      if(Game.waiting){
        Game.Update();
      }
      if(startMode && !Game.waiting){
      	ExecuteTitleCommand();
      }
      
      if(scene.Scene()=="Title"){
        gsm.versionTxt.gameObject.SetActive(gsm.viewVersion);
      }
	}
  private void ExecuteMainFadeIn(){
      gameManager.ReadTempData();
      FadeManager.FadeIn();
      Game.Wait(1.0f);
      cursorIndex=0;
      if(scene.Scene()=="Hi-Score"){
        cursorIndex=1;
      }
      startMode = true;
  }
  private void ExecuteGoTitleFadeIn(){
      FadeManager.isToTitle = false;
      Game.init();
      FadeManager.FadeIn();
      Game.Wait(1.0f);//一瞬のうちに２つのシーンが合成されてしまわないため

  }
	
	private void ExecuteTitleCommand(){
    Debug.Log("Stage="+gameManager.stageId);
		startMode = false;
		// The high-score branch also runs when the scene is already Hi-Score, whatever the cursor.
		if(cursorIndex==1 || scene.Scene()=="Hi-Score"){
			SetupHighScore();
		}
		if(cursorIndex==0){
			gameManager.GameStart();
			
		}
		if(cursorIndex==2){
			Application.Quit();
		}
		cursorIndex=-1;
		

	}
  private void SetupHighScore(){
    if(scene.FromScene()=="Clear" || scene.Scene()=="Hi-Score")gameManager.EraseObject();
    gameManager.SetupHighScore();
    gameManager.PlayHiScoreBGM(true);
  }


	private void TitleControl(){
  		// Cursor y positions by index: 0 at 310.5, 1 at 255, 2 at 200.5.
  		float[] archor = new float[3]{310.5f,255f,200.5f};
		/*矢印の位置合わせ*/
      	Vector3 res = transform.position;

      	// Up from 0 wraps to 2 and Down from 2 wraps to 0; both keys are ignored while
      	// Game.waiting is set.
      	if(Input.GetKeyDown(KeyCode.UpArrow) && !Game.waiting){
        	if(cursorIndex==0){
          		cursorIndex=2;
        	}else if(cursorIndex>0){
          		cursorIndex-=1;
        	}

      	}
      	if(Input.GetKeyDown(KeyCode.DownArrow) && !Game.waiting){
        	if(cursorIndex==2){
          		cursorIndex=0;
        	}else if(cursorIndex<2){
          		cursorIndex+=1;
        	}

      	}
      	if(Input.GetKeyDown(KeyCode.Space) && !Game.waiting){
        	if(cursorIndex==0){
        		// Only the new-game entry sets startFromTitle, which PlayerManager checks before
        		// it calls Game.WaitControl each frame.
        		player.startFromTitle=true;
            FadeManager.FadeReset();
            FadeManager.FadeOuttoIn(1);
            Game.Wait(1.0f);
            startMode=true;
        	}
        	if(cursorIndex==1){
            FadeManager.FadeReset();
            FadeManager.FadeOuttoIn(1);
            Game.Wait(1.0f);
            startMode=true;
        	}
        	if(cursorIndex==2){
            FadeManager.FadeReset();
            FadeManager.FadeOuttoIn(1);
            Game.Wait(1.0f);
            startMode=true;
        	}
        }

      	res.y = archor[cursorIndex];
      	transform.position=res;

    }
}
