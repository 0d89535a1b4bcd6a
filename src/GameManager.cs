/*
 * Runs the game's scene flow every frame. It counts play time, and in the Game scene it builds the
 * current stage and its gimmicks, drives the interactive BGM and lights, and updates the help
 * panels. When no active blocks remain, it records a provisional rank and moves to GameClear. The
 * five-entry scores table is filled at Start from the "SaveData" file. Cross-scene state goes
 * through "Game.ctrl": WriteTempData stores score, hp, stage and scene names before GameReset
 * reloads the Unity scene, and ReadTempData restores them after a checksum passes. Every save and
 * load here builds its code string from gsm's code1, mainCode and code2, joined in that order.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Timers;
using UnityCipher;


#pragma warning disable CS0168

public class GameManager : MonoBehaviour {
    //シーン遷移管理
    public int preRank=6;
    public GeneralSettingManager gsm;
    public PlayerManager plr;
    public SceneManagerOrg scene;
    public SceneGameClear gameClear;
    public SceneHighScore gHS;
    public GameObject titleUI;
    public GameObject highScoreUI;
    public GameObject mainUI;
    public GameObject gameClearUI;
    public GameObject gameOverUI;
    public GameObject gameEventUI;
    public GameObject stage1;
    public GameObject stage2;
    public GameObject stage3;
    public GameObject gimic_1;
    public GameObject gimic_2;
    public GameObject gimic_3;
    public GameObject helpA;
    public GameObject helpB;
    public GameObject helpC;
    public Light[] lights;
    /// <summary>
    /// Twenty slots that MakeStage refills every Game frame from allBlocks. RestBlocks and
    /// AllBlocksDestroyed count the active ones.
    /// </summary>
    public Block[] blocks;
    /// <summary>
    /// Stages stored back to back in groups of 20: stage n uses indices n*20 to n*20+19, so stage 2
    /// needs at least 60 entries.
    /// </summary>
    public Block[] allBlocks;
    public NumberImage[] numbers;
    CriAtomSource atomSrc;
    CriAtomExPlayback playback;
    private static int nextScene = 1;
    /// <summary>
    /// Seconds of play while the ball is moving in the Game scene. It goes back to 0 on every other
    /// frame.
    /// </summary>
    public float sec = 0;
    public int restBlockCount = 0;
    //ステージ管理
    public int stageId = 0;
    public int bgmId;
    public int loopStart;
    public int limitSample;
    public int gotoSample;
    /// <summary>
    /// Active block counts per tag, Lv1 at [0], Lv2 at [1] and Lv3 at [2]. The array is reallocated
    /// on each RestBlocks call.
    /// </summary>
    public int[] restBlockLevel;
    /// <summary>
    /// Top-five table, compared from index 0 down by PreSearchRank.
    /// </summary>
    public int[] scores = new int[5];
    /// <summary>
    /// Latch so the title BGM setup runs once per instance.
    /// </summary>
    public bool titleSetup;
    public bool titleInteractive;
    public bool gotoTitle;
    public bool forceFade;
    /// <summary>
    /// Latch so PlayHiScoreBGM restarts the track only once, even though Update calls it every
    /// frame while name entry is open.
    /// </summary>
    private bool audioChange;
    /// <summary>
    /// Latch so the stage light is chosen once.
    /// </summary>
    private bool lightSetting;

    /// <summary>
    /// A readable SaveData fills the score table. A missing or unreadable file is written anew with
    /// the default table, which also fills the score table, so later reads find a valid file.
    /// </summary>
    void Start() {
        Debug.Log("*Game Start!*");

        if (GameFile.Exists("SaveData")) {
            ReadSaveData();
        }
        if (GameFile.Exists("SaveData") == false) {
            MakeSaveData();
        }

        atomSrc = GetComponent<CriAtomSource>();

        if (scene.Scene() == "Hi-Score") {
            atomSrc.Stop();
        }

        if (gsm.stageId > 0) {
            stageId = gsm.stageId;
        }
    }

    /// <summary>
    /// The order each frame is: timer, forced fade, Game-scene logic, one-time title BGM, then
    /// hi-score BGM.
    /// </summary>
    void Update() {
        CountSecond();

        ForceFadetoIn();

        if (scene.Scene() == "Game") {
            UpdateGameScene();
        }
        //↓title only
        if(scene.Scene() == "Title" && titleSetup == false) {
            SetupInteractiveBGM();
        }
        if (gHS.NameEntryInteractable()) {
            PlayHiScoreBGM();
        }
    }
    /// <summary>
    /// Example: at 60 fps, deltaTime is about 0.0167, so sec grows by about 1 per second of ball
    /// play.
    /// </summary>
    private void CountSecond() {
        if (scene.Scene() == "Game" && plr.ballStart == true) {
            sec += 1 * Time.deltaTime;
        } else {
            sec = 0;
        }
    }
    /// <summary>
    /// One-shot flag, cleared right after triggering so the fade runs once per set.
    /// </summary>
    private void ForceFadetoIn() {
        if (forceFade) {
            FadeManager.FadeOuttoIn(1);
            Game.Wait(1);
            forceFade = false;
        }
    }
    /// <summary>
    /// MakeStage must run first: it fills blocks for the current stageId, which RestBlocks and
    /// AllBlocksDestroyed then count. AllBlocksDestroyed also sets restBlockCount, which UpdateHelp
    /// reads at the end of the frame.
    /// </summary>
    private void UpdateGameScene() {
        MakeStage();
        MakeGimics();
        // This runs only while the overture cue is loaded. UpdateBGMandLightEvent replaces that
        // cue once a stage above 0 or the Stage1 cue starts.
        if (atomSrc.cueName == "神々の遊戯-Overture-") {
            UpdateBGMandLightEvent();
        }

        RestBlocks();
        // Blocks stay destroyed on later frames, so the plr.gameClear check keeps GameClear from
        // firing while that flag is set.
        if (AllBlocksDestroyed() && !plr.gameClear) {
            GameClear();
        }
        // A pending bonus opens the popup only when it is closed. UpdateBonus stamps the time that
        // UpdateViewTime measures from.
        if(plr.bonus > 0 && !gameEventUI.activeSelf) {
            UpdateBonus();
        }
        if(gameEventUI.activeSelf && plr.gameClear) {
            // Clearing the stage closes an open bonus popup at once.
            gameEventUI.SetActive(false);
        }
        if(gameEventUI.activeSelf) {
            UpdateViewTime();
        }
        // Inspector one-shot: it is cleared first, then SaveData and scores are reset to defaults.
        if (gsm.initializeSaveFile) {
            gsm.initializeSaveFile = false;
            MakeSaveData();
        }
        UpdateHelp();
    }
    /// <summary>
    /// Plays the overture and sets plr.gameStart only when no Game.ctrl exists. After a scene
    /// reload that wrote a temp file, playback is left to UpdateBGMandLightEvent.
    /// </summary>
    private void SetupInteractiveBGM() {
        titleSetup = true;
        atomSrc.cueName = "神々の遊戯-Overture-";
        if(GameFile.Exists("Game.ctrl") == false) {
            playback = atomSrc.Play();
            plr.gameStart = true;
        }
    }
    
    /// <summary>
    /// For stageId above 0, this switches to gsm.cueBGM[stageId + 1] (stage 1 gives index 2, stage
    /// 2 gives 3). The light index is stageId, but 0 past stage 2.
    /// </summary>
    private void UpdateBGMandLightEvent() {
        int lightId = 0;
        if (stageId > 0) {
            atomSrc.Stop();
            atomSrc.cueName = gsm.cueBGM[stageId + 1];
            playback = atomSrc.Play();
            lightId = (stageId > 2) ? 0 : stageId;
        }

        // On the first frame after the title started playback, the playing cue is moved to block 2
        // and the start flag is consumed.
        if (titleInteractive == false && plr.gameStart) {
            playback.SetNextBlockIndex(2);
            titleInteractive = true;
            plr.gameStart = false;
            lightId = stageId;
        }
        // When nothing was started from the title, the player begins at block 5. On stage 0 the
        // Stage1 cue is played and the latch is set.
        if(titleInteractive == false && plr.gameStart == false) {
            atomSrc.player.SetFirstBlockIndex(5);
            if (stageId == 0) {
                atomSrc.cueName = "神々の遊戯-Stage1-";
                playback = atomSrc.Play();
                titleInteractive = true;
            }
        }

        // The && binds before ||, so the Title scene enters here whatever stageId is. Lights 0 and
        // stageId-1 are turned off before lights[lightId] is turned on. Example: stage 2 turns off
        // lights 0 and 1, then turns on light 2.
        if (lightSetting == false) {
            if ((stageId > 0 && scene.sceneName == "Game" || scene.sceneName == "Title")) {
                lights[0].gameObject.SetActive(false);
                lights[stageId - 1].gameObject.SetActive(false);
            }
            lightSetting = true;
            lights[lightId].gameObject.SetActive(true);
        }
    }
    /// <summary>
    /// Rank 0 selects cueBGM[5], rank above 0 selects cueBGM[4], and a negative rank keeps the
    /// current cue. viewHiScore overrides both with the HighScore cue and does not set the latch,
    /// so that call can repeat.
    /// </summary>
    public void PlayHiScoreBGM(bool viewHiScore = false) {
        if (audioChange == false) {
            if (gHS.rank == 0) {
                atomSrc.cueName = gsm.cueBGM[5];
            }
            if (gHS.rank > 0) {
                atomSrc.cueName = gsm.cueBGM[4];
            }
            if (viewHiScore) {
                atomSrc.cueName = "神々の遊戯-HighScore-";
            }
            if (viewHiScore == true) {
                Debug.Log("atomSrc.cueName = gsm.cueBGM[6]");
            }
            atomSrc.Stop();
            atomSrc.Play();
            if (viewHiScore == false) {
                audioChange = true;
            }
        }
    }
    public void PlayCollisionSE(int id) {
        atomSrc.Play(id);
    }
    public void PlayBonusSE() {
        atomSrc.Play(gsm.bonusSE);
    }
    
    /// <summary>
    /// Only active blocks tagged Lv1, Lv2 or Lv3 are counted; other tags are ignored. The returned
    /// array is the same one stored in restBlockLevel.
    /// </summary>
    public int[] RestBlocks() {
        restBlockLevel = new int[3];
        foreach (var block in blocks) {
            if (block.gameObject.activeSelf) {
                if(block.gameObject.tag == "Lv1") {
                    restBlockLevel[0]++;
                }
                if(block.gameObject.tag == "Lv2") {
                    restBlockLevel[1]++;
                }
                if (block.gameObject.tag == "Lv3") {
                    restBlockLevel[2]++;
                }
            }
        }
        return restBlockLevel;
    }

    /// <summary>
    /// Mode 0, 1 and 2 set the target scene to Game, Title and Hi-Score. Any other mode leaves
    /// PlayerInfos' default. The current scene goes in as the source scene.
    /// </summary>
    public void WriteTempData(int mode) {
        int id = stageId;
        // Example: after clearing stage 2, GameClear makes stageId 3. With no top-five place,
        // stage 0 is stored instead.
        if (stageId > 2 && preRank < 0) {
            id = 0;
        }

      
        string codeB = gsm.code1 + gsm.mainCode + gsm.code2;
        PlayerInfos plrData = new PlayerInfos();

        if (mode == 0) {
            plrData.sceneName = "Game";
        }
        if (mode == 1) {
            plrData.sceneName = "Title";
        }
        if (mode == 2) {
            plrData.sceneName = "Hi-Score";
        }

        // The arguments are score, hp, a constant 1, the adjusted stage id, the target scene, the
        // current scene and the score table.
        plrData.PutParams(plr.score, plr.hp, 1, id, plrData.sceneName, scene.Scene(), scores);
       
        GameFile.Save("Game.ctrl", GameFile.MakeSaveData(plrData, codeB));
    }

    /// <summary>
    /// A failed checksum changes nothing. On success, this restores player params and the target
    /// and source scenes. stageId is taken only when the target is Game.
    /// </summary>
    public void ReadTempData() {
        string codeB = gsm.code1 + gsm.mainCode + gsm.code2;
        SaveData saveData = SaveData.CreateFromJSON(GameFile.Load("Game.ctrl", codeB));

        Debug.Log("------------------GameManager::ReadTempData----------------------");
        Debug.Log(saveData.saveJson);
        Debug.Log(saveData.checkWord);

        if (GameFile.CheckSum(saveData)) {
            string fromScene = "";
            Debug.Log("Temp CheckSum:OK.");
            PlayerInfos pData = PlayerInfos.CreateFromJSON(saveData.saveJson);
            Debug.Log("------------------10 Status-----------------");
            Debug.Log("SaveJSON:" + saveData.saveJson);
            Debug.Log("SceneName:" + pData.sceneName);
            Debug.Log("StageID:" + pData.stageId);
            ViewAllDataLog(pData);
            plr.LoadParams(pData.score, pData.hp, pData.atk);
            scene.ChangeGameScene(pData.sceneName);
            scene.SetupFromScene(pData.fromScene);
            scores.CopyTo(pData.scores, 0);
            if (pData.sceneName == "Game") {
                stageId = pData.stageId;
            }
            Debug.Log("scores:" + scores);
            Debug.Log("Scene:" + scene.Scene());
            fromScene = scene.FromScene();
            // FromScene can return null; it is normalised to "" so the Length read below does not
            // throw.
            if(fromScene == null) {
                fromScene = "";
            }
            Debug.Log("FromSceneLength:" + fromScene.Length);
            if(fromScene.Length <= 0) {
                Debug.Log("From Scene:" + scene.FromScene());
            }

            // The BGM choice starts from the stage. Arriving from "Clear" gives 3, or 4 when the
            // score would take first place. From "Clear" with no top-five place, gotoTitle is set.
            bgmId = stageId;

            Debug.Log("Pre BGM-ID:" + bgmId);
            if (scene.FromScene() == "Clear") {
                bgmId = 3;
            }
            if (scene.FromScene() == "Clear" && PreSearchRank() == 0) {
                bgmId = 4;
            }
            if (scene.FromScene() == "Clear" && PreSearchRank() < 0) {
                gotoTitle = true;
            }
            Debug.Log("PreSearchRank:" + PreSearchRank());
            Debug.Log("★★★　Go to Clear!!　★★★");
            Debug.Log("Scene:" + scene.Scene());
            Debug.Log("BGM-ID:" + bgmId);
            Debug.Log("--------------------OK.---------------------");
            Debug.Log("-----------------------------------------------------------------");
        }
    }
    /// <summary>
    /// Uses restBlockCount from this frame's AllBlocksDestroyed. helpB keeps its last state while
    /// helpC is shown.
    /// </summary>
    private void UpdateHelp() {
        helpA.SetActive(restBlockCount > 0 && plr.onForce == false);
        helpC.SetActive(restBlockCount > 0 && plr.onForce && plr.ballStart == false);
        if (helpC.activeSelf == false) {
            helpB.SetActive(restBlockCount > 0 && plr.onForce);
        }
    }

    /// <summary>
    /// Returns the first index whose stored score the player strictly beats; a tie does not rank.
    /// Example: table {500,400,300,200,100} with score 350 gives 2, and score 100 gives -1.
    /// </summary>
    public int PreSearchRank() {
        int rank = -1;
        for (int i = 0; i < 5; i++) {
            if (plr.score > scores[i]) {
                rank = i;
                break;
            }
        }
        return rank;
    }

    /// <summary>
    /// Runs every Game frame. Example: stageId 1 copies allBlocks[20..39] into blocks. Null entries
    /// are logged but still copied.
    /// </summary>
    private void MakeStage() {
        for (int i = 0; i < 20; i++) {
            blocks[i] = allBlocks[i + (stageId * 20)];
            if (allBlocks[i + (stageId * 20)] == null) {
                Debug.Log(i.ToString() + ":null...");
            }
        }
        if (stageId == 0) {
            stage1.SetActive(true);
        }
        if (stageId == 1) {
            stage2.SetActive(true);
        }
        // Stage 2 also hides stage1.
        if (stageId == 2) {
            stage1.SetActive(false);
        }
        if (stageId == 2) {
            stage3.SetActive(true);
        }
    }
    public void SetStage(int id) {
        stageId = id;
    }
    /// <summary>
    /// gimic_1 appears from stage 1 on; gimic_2 and gimic_3 appear only on stage 2. Nothing here
    /// hides them; EraseObject turns all three off.
    /// </summary>
    private void MakeGimics() {
        if (stageId >= 1) {
            gimic_1.SetActive(true); 
        }
        if (stageId == 2) {
            gimic_2.SetActive(true); 
        }
        if (stageId == 2) {
            gimic_3.SetActive(true); 
        }
    }
    public void EraseObject() {
        gimic_1.SetActive(false);
        gimic_2.SetActive(false);
        gimic_3.SetActive(false);
    }
    private void DataIOTest() {
        //編集用パスフレーズ
        string pas1 = "YOUR_PASSPHRASE";

        string dataKey = MakingHash.GenerateHashSHA384(pas1);

        string enstr = RijndaelEncryption.Encrypt(pas1, dataKey);
        string destr = RijndaelEncryption.Decrypt(enstr, dataKey);
        PlayerInfos Data = new PlayerInfos();
        SaveData saveData = new SaveData();

        string PlayerDataJson = JsonUtility.ToJson(Data);

        string hashed = MakingHash.GenerateHashSHA384(PlayerDataJson);
        saveData.saveJson = PlayerDataJson;
        saveData.checkWord = hashed;

        string saveDataJson = JsonUtility.ToJson(saveData);

        string encryptedSaveData = RijndaelEncryption.Encrypt(saveDataJson, pas1);
        string decryptedSaveData = RijndaelEncryption.Decrypt(encryptedSaveData, pas1);

        Debug.Log("Start");

        Debug.Log("PlrDataJson:" + saveDataJson);
        Debug.Log("EncryptedSaveDataJson:" + encryptedSaveData);
        Debug.Log("DecrypredSaveDataJson:" + decryptedSaveData);
        Debug.Log("Enf Of Savedata");

        SaveData dt = SaveData.CreateFromJSON(decryptedSaveData);
        Debug.Log(dt.saveJson);
        Debug.Log(dt.checkWord);
        if (MakingHash.GenerateHashSHA384(dt.saveJson) == dt.checkWord) {
            Debug.Log("CheckSum:OK.");
        }
        PlayerInfos r = PlayerInfos.CreateFromJSON(dt.saveJson);
        Debug.Log(string.Join(", ", r.names));
        Debug.Log(string.Join(", ", r.scores));
        Debug.Log(r.names[1]);
        Debug.Log(r.scores[1]);
        Log.Str(r.names);
        Log.Int(r.scores);
    }
    /// <summary>
    /// Overwrites SaveData and the score table with defaults, discarding the ranked scores.
    /// </summary>
    private void MakeSaveData() {
        //編集用パスフレーズ
        string codeB = gsm.code1 + gsm.mainCode + gsm.code2;
        // A new PlayerInfos supplies the default table. Copying it afterwards keeps scores equal
        // to the file just written. CopyTo needs infos.scores to have at most five entries.
        PlayerInfos infos = new PlayerInfos();
        GameFile.Save("SaveData", GameFile.MakeSaveData(infos, codeB));
        infos.scores.CopyTo(scores, 0);
    }
    private void ReadSaveData() {
        string codeB = gsm.code1 + gsm.mainCode + gsm.code2;
        SaveData saveData = SaveData.CreateFromJSON(GameFile.Load("SaveData", codeB));
        // A file whose checksum fails is replaced with the defaults. Needs at least 5 stored scores.
        if (GameFile.CheckSum(saveData)) {
            Debug.Log("Save CheckSum:OK.");
            PlayerInfos sData = PlayerInfos.CreateFromJSON(saveData.saveJson);
            // Only the first five scores are taken; the names stay in sData.
            for (int i = 0; i < 5; i++) {
                scores[i] = sData.scores[i];
            }
            ViewAllDataLog(sData);
            Debug.Log("**********Scores*************");
            Debug.Log(scores[0]);
        } else {
            MakeSaveData();
        }
    }
    /// <summary>
    /// Indexing [1] needs at least two names and two scores.
    /// </summary>
    private void ViewAllDataLog(PlayerInfos infos) {
        Debug.Log(string.Join(", ", infos.names));
        Debug.Log(string.Join(", ", infos.scores));
        Debug.Log(infos.names[1]);
        Debug.Log(infos.scores[1]);
        Log.Str(infos.names);
        Log.Int(infos.scores);
    }
    /// <summary>
    /// Also caches the active count in restBlockCount. An empty blocks array counts as cleared.
    /// </summary>
    private bool AllBlocksDestroyed() {
        restBlockCount = 0;
        foreach(var b in blocks) {
            if (b.gameObject.activeSelf == true) {
                restBlockCount++; 
            }
        }
        if(restBlockCount > 0) {
            return false;
        } else {
            return true;
        }
    }

    /// <summary>
    /// Real-time stamp of when the bonus popup last opened.
    /// </summary>
    private float _startTime;
    private void UpdateViewTime() {
        // Real time ignores Time.timeScale, so the popup hides 1.5 s after opening even when the
        // game is paused. PutBonus(0) stops UpdateGameScene from reopening it.
        if (Time.realtimeSinceStartup - _startTime >= 1.5f) {
            gameEventUI.SetActive(false);
            plr.PutBonus(0);
        }
    }
    private void UpdateBonus() {
        _startTime = Time.realtimeSinceStartup;
        gameEventUI.SetActive(true);
    }

    /// <summary>
    /// The rank is cached before the stage advances. The next MakeStage then picks the following
    /// group of 20 blocks.
    /// </summary>
    public void GameClear() {
        PreRank();
        stageId += 1;
        gameClearUI.SetActive(true);
        plr.GameClear();
        scene.ChangeGameScene("GameClear");
        gameClear.SceneStart();
    }
    public void PreRank() {
        preRank = PreSearchRank();
    }
    /// <summary>
    /// The three help panels are hidden before the game-over UI is shown.
    /// </summary>
    public void GameOver() {
        helpA.SetActive(false);
        helpB.SetActive(false);
        helpC.SetActive(false);
        gameOverUI.SetActive(true);
        scene.ChangeGameScene("GameOver");
    }
    public void Init() {
        titleUI.SetActive(false);
        mainUI.SetActive(true);
    }
    public void GameStart() {
        scene.ChangeGameScene("Game");
        titleUI.SetActive(false);
        mainUI.SetActive(true);
    }
    public void SetupHighScore() {
        scene.ChangeGameScene("Hi-Score");
        titleUI.SetActive(false);
        highScoreUI.SetActive(true);
    }
    /// <summary>
    /// StatusReset runs before WriteTempData, so the file holds the reset score and hp, with Game
    /// as the target. The Unity scene "game" then reloads.
    /// </summary>
    public void GameReset() {
        plr.StatusReset();
        WriteTempData(0);
        SceneManager.LoadScene("game");
    }
}
