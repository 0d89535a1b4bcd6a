/*
 * Drives a GameHost through its text commands (key names, "wait" seconds, "set", "call", "type")
 * and checks the screen text each one returns. Every test inherits FreshStart, so each host starts
 * against an empty save folder and reset static state. Play runs commands in order and returns the
 * last screen, and Hits and ClearStage are built on it. Some tests start a second GameHost after
 * the first and rely on what the first wrote to the save folder carrying over to the later start.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Each job played through the host's scene, as the host's commands drive it.</summary>
public class HostTests : FreshStart {
    /// <summary>
    /// Runs every line against the same host in order and keeps only the screen after the last one,
    /// so with no lines it returns null.
    /// </summary>
    static string Play(GameHost host, params string[] lines) {
        string screen = null;
        foreach (string line in lines) {
            screen = host.Run(line);
        }
        return screen;
    }

    /// <summary>
    /// Sends count "hit" commands; 20 is what ClearStage uses, matching the 10 + 6 + 4 blocks
    /// counted in HitsCountDownTheLevelsAndRaisePower.
    /// </summary>
    static string Hits(GameHost host, int count) {
        return Play(host, Enumerable.Repeat("hit", count).ToArray());
    }

    /// <summary>Clears the current stage with no bonus and waits for the bonus screen.</summary>
    static string ClearStage(GameHost host) {
        // After the last hit the clear screen is up, and 2.5 seconds more is when the banner and
        // bonus totals appear in the clear test.
        Hits(host, 20);
        return host.Run("wait 2.5");
    }

    [Fact]
    public void TitleMenuWrapsBothWaysAndQuitEndsTheProgram() {
        var host = new GameHost();
        // The menu has three entries and starts on New Game: down steps to High Score, then Quit,
        // then wraps to New Game, and up wraps back to Quit.
        Assert.Contains("menu: New Game  [High Score]  Quit", host.Run("down"));
        Assert.Contains("menu: New Game  High Score  [Quit]", host.Run("down"));
        Assert.Contains("menu: [New Game]  High Score  Quit", host.Run("down"));
        Assert.Contains("menu: New Game  High Score  [Quit]", host.Run("up"));
        Assert.Equal(200.5f, host.title.transform.position.y);
        // Choosing Quit does not end at once: quit is still false 0.5 s later and true after
        // another 0.6 s.
        Play(host, "space", "wait 0.5");
        Assert.False(host.quit);
        host.Run("wait 0.6");
        Assert.True(host.quit);
    }

    [Fact]
    public void NewGameStartsStageOne() {
        var host = new GameHost();
        // Space on New Game plus a 1.1 s wait loads the Game scene at stage 1; most later tests
        // open with this pair.
        string screen = Play(host, "space", "wait 1.1");
        Assert.Contains("scene Game\nshown: player mainUI helpC stage1 light0\nscore 00000  hp 20  power 1", screen);
        Assert.Contains("audio: 神々の遊戯-Overture- block 2", screen);
    }

    [Fact]
    public void PaddleMovesWithinItsBoundsLaunchesAndCharges() {
        var host = new GameHost();
        Play(host, "space", "wait 1.1");
        // Three left moves reach x -6.50, the left bound; six right moves then land in a range
        // rather than at an exact value.
        Assert.Contains("player x -6.50", host.Run("left 3"));
        host.Run("right 6");
        Assert.InRange(host.player.transform.position.x, -0.51f, -0.41f);
        // Holding Space for 30 frames gives 0.5 s of charge, so each Engine.Frame here counts
        // about 1/60 s.
        for (int i = 0; i < 30; i++) Engine.Frame(new[] { KeyCode.Space });
        Assert.Equal(0.5f, host.player.chargeTime, 2);
        // A wait with Space released drops the charge back to zero.
        host.Run("wait 0.1");
        Assert.Equal(0f, host.player.chargeTime);
        // Up launches the ball, which then joins the shown list.
        Assert.Contains("helpC stage1 light0 ball", host.Run("up"));
        // The help shown follows the player flags: ballStart true turns helpC into helpB, and
        // onForce false then turns it into helpA.
        Assert.Contains("helpB stage1", host.Run("set PlayerManager.ballStart true"));
        Assert.Contains("helpA stage1", host.Run("set PlayerManager.onForce false"));
    }

    [Fact]
    public void HitsCountDownTheLevelsAndRaisePower() {
        var host = new GameHost();
        Play(host, "space", "wait 1.1");
        // Traced per hit: power is 1 + broken/4 in integer division (4 hits give 2, 16 give 5);
        // Lv1 counts down from 10 to 0, then Lv2 counts down from 6, and Lv3 stays at 4.
        for (int broken = 1; broken <= 16; broken++) {
            string screen = host.Run("hit");
            Assert.Contains("power " + (1 + broken / 4), screen);
            Assert.Contains("Lv1 " + System.Math.Max(0, 10 - broken) + "  Lv2 " + System.Math.Min(6, 16 - broken) + "  Lv3 4", screen);
        }
        // A bonus shows gameEventUI, which is still up at 1.4 s and gone by 1.6 s.
        Assert.Contains("gameEventUI", host.Run("call PlayerManager.PutBonus 100000"));
        Assert.Contains("gameEventUI", host.Run("wait 1.4"));
        Assert.DoesNotContain("gameEventUI", host.Run("wait 0.2"));
    }

    [Fact]
    public void StageClearAddsTheBonusOnceAndResumesAtTheNextStage() {
        var host = new GameHost();
        Play(host, "space", "wait 1.1", "call PlayerManager.PutBonus 100000");
        // The twentieth hit clears the stage: the player is hidden and gameClearUI shown.
        Assert.Contains("shown: mainUI gameClearUI stage1 light0\n", Hits(host, 20));
        string screen = host.Run("wait 2.5");
        Assert.Contains("score 03000  hp 20", screen);
        // With hp 20 the hp bonus reads 200000, and the tech bonus is the 100000 passed to
        // PutBonus.
        Assert.Contains("clear banner y 584  bonus hp 200000  tech 100000  total 300000", screen);
        host.Run("call SceneGameClear.PutSelectResult");
        // Reading the file would throw if it were absent, so this also checks that Game.ctrl
        // exists after PutSelectResult.
        Assert.DoesNotContain("score", File.ReadAllText(Path.Combine(folder, "Game.ctrl")));
        screen = host.Run("wait 1.2");
        // Stage 2 keeps score and hp but resets power to 1.
        Assert.Contains("scene Game\nshown: player mainUI helpC stage2 gimic_1 light1\nscore 03000  hp 20  power 1", screen);
        Assert.Contains("audio: Stage2", screen);

        // A technique bonus of a million widens the total; the clear keeps the stage's hp and power.
        Play(host, "set PlayerManager.hp 5", "set PlayerManager.getBonus 10");
        screen = ClearStage(host);
        Assert.Contains("shown: mainUI gameClearUI stage2 light1 bonusUI", screen);
        // On the clear screen hp 5 and power 5 are still those of the stage just played.
        Assert.Contains("score 13500  hp  5  power 5", screen);
        Assert.Contains("total 105000-", screen);
        screen = Play(host, "call SceneGameClear.PutSelectResult", "wait 1.2");
        // Stage 3 again keeps hp 5 and resets power to 1.
        Assert.Contains("shown: player mainUI helpC stage3 gimic_1 gimic_2 gimic_3 light2\nscore 13500  hp  5  power 1", screen);
        Assert.Contains("audio: Stage3", screen);
    }

    /// <summary>A first start writes SaveData with the default table, which a later start ranks against.</summary>
    static GameHost LaterStartAtStageThree() {
        // This first host only has to run once to write SaveData with the default table.
        new GameHost().Run("wait 0.1");
        var host = new GameHost();
        // stageId 2 is set before New Game, so the run begins at the third stage.
        Play(host, "set GeneralSettingManager.stageId 2", "space", "wait 1.1");
        return host;
    }

    [Fact]
    public void RankedScoreOpensTheNameEntryAndSavesTheName() {
        GameHost host = LaterStartAtStageThree();
        ClearStage(host);
        string screen = Play(host, "call SceneGameClear.PutSelectResult", "wait 1.2");
        // The cleared 200000 ranks second below an equal score already first, and the name-entry
        // prompt sits on its line.
        Assert.Contains("1.  200000 ルヴィ\n2.  200000 Priscilla  entry: Name Entry（10文字まで）\n3.  150000 Priscilla\n", screen);
        Assert.Contains("audio: Ranked", screen);
        Assert.Contains("2.  200000 Bob\n", host.Run("type Bob"));

        // The saved name ends the game, so the next start opens the title and ranks nothing again.
        screen = Play(new GameHost(), "down", "space", "wait 1.2");
        Assert.Contains("1.  200000 ルヴィ\n2.  200000 Bob\n3.  150000 Priscilla\n", screen);
    }

    [Fact]
    public void ScoreOutOfRankShowsRetryAndGameResetStartsOver() {
        GameHost host = LaterStartAtStageThree();
        // With hp 2 the clear bonus is too small to rank, so the clear goes to GameOver instead of
        // the name entry.
        host.Run("set PlayerManager.hp 2");
        string screen = ClearStage(host);
        Assert.Contains("scene GameOver", screen);
        Assert.Contains("gameEndUI help", screen);
        // GameReset returns to stage 1 with full hp even though this run began at stage 3.
        screen = Play(host, "call GameManager.GameReset", "wait 1.2");
        Assert.Contains("scene Game\nshown: player mainUI helpC stage1 light0\nscore 00000  hp 20  power 1", screen);
    }

    [Fact]
    public void GameOverThenRetryResetsTheStatus() {
        var host = new GameHost();
        Play(host, "space", "wait 1.1", "set PlayerManager.hp 3");
        Hits(host, 4);
        string screen = host.Run("call GameManager.GameOver");
        // The GameOver screen keeps hp 3 and the power 2 earned by four hits (1 + 4/4).
        Assert.Contains("scene GameOver\nshown: player mainUI gameOverUI stage1 light0\nscore 00000  hp  3  power 2", screen);
        screen = Play(host, "call GameManager.GameReset", "wait 1.2");
        Assert.Contains("shown: player mainUI helpC stage1 light0\nscore 00000  hp 20  power 1", screen);
        // Reset also restores the block counts, shown by Lv1 being back at 10.
        Assert.Contains("Lv1 10", screen);
    }

    [Fact]
    public void TopScoreOverThreeMillionShowsItsSymbolOnTheTitlesHighScore() {
        var host = new GameHost();
        Play(host, "set GeneralSettingManager.stageId 2", "space", "wait 1.1", "call PlayerManager.AddScore 3000000");
        ClearStage(host);
        Assert.Contains("audio: TopRank", Play(host, "call SceneGameClear.PutSelectResult", "wait 1.2"));
        // In the ranked test the same clear alone scores 200000, which with the added 3000000
        // gives the 3200000 listed below.
        Play(host, "type", "set GeneralSettingManager.erazeTempFile true");

        string screen = Play(new GameHost(), "down", "space", "wait 1.2");
        Assert.Contains("1. 3200000 * \n2.  200000 ルヴィ\n", screen);
        Assert.Contains("audio: 神々の遊戯-HighScore-", screen);
    }

    [Fact]
    public void SaveDataAndInspectorSettings() {
        // An unreadable SaveData makes the next start fall back to the default scores and write a
        // fresh file that passes CheckSum.
        GameFile.Save("SaveData", "unreadable");
        var first = new GameHost();
        first.Run("wait 0.1");
        Assert.Equal(new PlayerInfos().scores, first.gameManager.scores);
        // The test reads and writes SaveData with this key, so it has to match the key the game
        // itself uses.
        string key = "A7c3F9e1host-example-key5dB8e2F4";
        SaveData saved = SaveData.CreateFromJSON(GameFile.Load("SaveData", key));
        Assert.True(GameFile.CheckSum(saved));
        Assert.Equal(new PlayerInfos().scores, PlayerInfos.CreateFromJSON(saved.saveJson).scores);

        var changed = new PlayerInfos();
        changed.scores[0] = 999999;
        GameFile.Save("SaveData", GameFile.MakeSaveData(changed, key));
        var host = new GameHost();
        Assert.Contains("text: Ver.1.0  DEBUG", Play(host, "set GeneralSettingManager.viewVersion true", "set GeneralSettingManager.debugMode true"));
        Assert.DoesNotContain("DEBUG", host.Run("set GeneralSettingManager.debugMode false"));
        Assert.Equal(999999, host.gameManager.scores[0]);
        // initializeSaveFile rewrites SaveData with the default table, replacing the 999999 set
        // above with 200000.
        Play(host, "space", "wait 1.1", "set GeneralSettingManager.initializeSaveFile true");
        Assert.Equal(200000, PlayerInfos.CreateFromJSON(SaveData.CreateFromJSON(GameFile.Load("SaveData", key)).saveJson).scores[0]);

        // erazeTempFile set through the host removes Game.ctrl, like GameFile.EraseTempFile.
        GameFile.Save("Game.ctrl", "");
        host.Run("set GeneralSettingManager.erazeTempFile true");
        Assert.False(GameFile.Exists("Game.ctrl"));
    }

    [Fact]
    public void SoundEffectsPlayTheirCueIds() {
        var host = new GameHost();
        // The collision sound plays the cue id passed to it, and the bonus sound plays cue 15.
        Assert.Contains("last cue id 12", Play(host, "wait 0.1", "call GameManager.PlayCollisionSE 12"));
        Assert.Contains("last cue id 15", host.Run("call GameManager.PlayBonusSE"));
    }
}
