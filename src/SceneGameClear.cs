/*
 * Update runs the game-clear sequence as a chain of flags. SceneStart begins a timed slide of the
 * image, and the end of that timer turns on bonusView. The bonus tally then adds its total to the
 * player's score once and enables controlMode. UpdateControl sends the scene either to GameOver or
 * to Clear and the next-stage step. The bonus panels' activeSelf states double as progress
 * markers, so their starting visibility decides which steps run.
 */
using UnityEngine;
using UnityEngine.SceneManagement;


public class SceneGameClear : MonoBehaviour{
    public int[] bonus = new int[3];
    public int selectResult = -1;
    
    private int scoreRank = -1;
    public GameManager gameManager;
    public SceneManagerOrg scene;
    public PlayerManager player;

    public RectTransform image;
    public GameObject bonusUI;
    public GameObject hpBonus;
    public GameObject techBonus;
    public GameObject totalBonus;
    public GameObject hi_Score;
    public GameObject nextStageControl;
    public GameObject gameEndUI;
    public GameObject help;
    public RectTransform clearUI;
    
    public Vector3 pos2;

    private float effectDulation = 1.9f;
    public int cursorIndex;
    public bool bonusView = false;
    public bool pushed = false;
    private bool addBonus = false;
    private float counter = 0.0f;
    private float move = 0.5f;

    private float effectSpeed = 0.0f;
    private bool sceneStart = false;
    private bool controlMode = false;
    private bool toTheHighScoreView=false;
    private bool clearMode = false;

    public bool retryMode = false;
    public bool helpViewed = false;
    private Vector3 targetPosition;


    [SerializeField]
    private Sprite[] nums;

    // Start is called before the first frame update
    void Start(){
    

    }

    void Update(){
      if(scene.Scene()=="GameClear" && sceneStart){
        GameClearEffects();
      }
      if(bonusView && !totalBonus.activeSelf){
        BonusViewGC();
      }
      if(controlMode){
        UpdateControl();
      }
    }

    private void UpdateControl(){
      // Retry applies only to stage 3 with a negative preRank; the scene name then becomes
      // GameOver and the help and end UI are shown.
      if( gameManager.stageId==3 && gameManager.preRank<0 ){
        retryMode = true;
      }else{
        retryMode=false;
      }
      if(retryMode){
        clearMode = false;
        scene.ChangeGameScene("GameOver");
        if(!help.activeSelf)help.SetActive(true);
        if(!gameEndUI.activeSelf)gameEndUI.SetActive(true);
      }else
      if(!clearMode && !retryMode){
        clearMode = true;
        gameEndUI.SetActive(false);
        help.SetActive(false);
        scene.ChangeGameScene("Clear");
      }
      // clearMode is set and cleared within the same call, so on the non-retry path PreRank and
      // ControlRetry run on every frame that controlMode stays on.
      if(clearMode){
        clearMode = false;
        gameManager.PreRank();
        ControlRetry();
      }
    }
    public void SceneStart(){
      sceneStart = true;
    }
    public void PutSelectResult(){
      selectResult=0;
    }
    private void ControlRetry(){
      nextStageControl.SetActive(true);
      if(toTheHighScoreView){
        clearUI = nextStageControl.GetComponent<RectTransform>();
        clearUI.anchoredPosition = new Vector2(0f,76f);
      }
      if(!retryMode){
        ProcessNextStage();
      }
    }
    
    private void GameClearEffects(){
        
        // effectSpeed is set only further down, so the slide toward (512, 584) at 300 units per
        // second begins the frame after counter passes 1.2 seconds, and it stops once y reaches
        // 640.6.
        if (effectSpeed > 0 && image.position.y<580.6f+60f) {
            targetPosition = new Vector3(512, 584, 0);
            image.transform.position =
                Vector3.MoveTowards(image.transform.position,
                                    targetPosition,
                                    300.0f*Time.deltaTime);
        }
        if(counter!=effectDulation){
          counter+=1.0f*Time.deltaTime;
        }
        if(counter>=1.2f){
          effectSpeed=13.0f;
        }
        if(counter>=effectDulation){
          sceneStart=false;
        }
        if(counter>=effectDulation){
          bonusView=true;
        }
          
    }
    private void BonusViewGC(){
        // Example: hp 15 and getBonus 2 give 150000 + 200000 = 350000, which is below 1000000, so
        // the child named Bonus (6) is hidden; a total of 1000000 or more uses the shifted layout
        // instead.
        if(player.hp*10000+player.getBonus*100000>=1000000){
          bonusUI.transform.localPosition = new Vector3(-135f,0f,0f);
          hpBonus.transform.localPosition = new Vector3(35f,-37f,0f);
          techBonus.transform.localPosition = new Vector3(35f,-73f,0f);
          totalBonus.transform.localPosition = new Vector3(-1f,-189f,0f);
        }else{
          totalBonus.transform.Find("Bonus (6)").gameObject.SetActive(false);
        }
        
        // A fresh array is made only while hpBonus is still hidden, which is the first pass.
        if(!hpBonus.activeSelf){
          bonus = new int[3];
          
        }
        bonusUI.SetActive(true);
        bonus[0] = player.hp*10000;
        if(!hpBonus.activeSelf)hpBonus.SetActive(true);

        bonus[1] = player.getBonus*100000;
        if(!techBonus.activeSelf)techBonus.SetActive(true);

        bonus[2] = bonus[0]+bonus[1];
        if(!addBonus && !totalBonus.activeSelf){//最終点保留とフラグ解除も行ってしまうと、点が加算されてしまう。
          player.AddScore(bonus[2]);
          player.CheckHighScore();
          addBonus = true;
        }

        if(!totalBonus.activeSelf)totalBonus.SetActive(true);

        gameManager.PreRank();
        // totalBonus has just been activated, so Update stops calling this method and control
        // passes to UpdateControl.
        if(totalBonus.activeSelf){
          controlMode = true;
        }
    }
    /// <summary>
    /// When selectResult is 0, this resets it, hides hi_Score and stores the rank that
    /// UpdateHighScore returns for the player's score.
    /// </summary>
    private void ProcessHighScore(){
      if(selectResult==0){
        selectResult=-1;
        hi_Score.SetActive(false);
        toTheHighScoreView=true;
        scoreRank = player.UpdateHighScore(player.score);
      }
    }
    /// <summary>
    /// Trace: stage 3 with a negative preRank becomes -1, which still calls SetStage(-1) but writes
    /// no temp data. Stages 0 and 1 call SetStage, stage 3 writes temp data 2, and stages 0 to 2
    /// write temp data 0. The game scene loads only after PutSelectResult has set selectResult to
    /// 0.
    /// </summary>
    private void ProcessNextStage(){
      if(gameManager.stageId==3 && gameManager.preRank<0){
        gameManager.stageId = -1;
      }
      if(gameManager.stageId+1<3){
        gameManager.SetStage(gameManager.stageId);
      }

      if(gameManager.stageId==3){
        gameManager.WriteTempData(2);
      }
      if(gameManager.stageId>=0 && gameManager.stageId<=2){
        gameManager.WriteTempData(0);
      }

      if(selectResult!=-1){
        SceneManager.LoadScene("game");
      }

    }
}
