/*
 * Gives each test its own temporary save folder and the static state of a fresh process, then
 * checks the game's parts without a host: the save file and its checksum, temp-file removal, Wait
 * timing, the ciphers, the SHA-384 helper, a TMP digit validator and DropdownSample. Test
 * parallelization is off because every test shares static state such as
 * Application.persistentDataPath.
 */
using System;
using System.IO;
using TMPro;
using UnityCipher;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A fresh start for each test: its own save folder, and the static state a new process has.</summary>
public abstract class FreshStart : IDisposable {
    /// <summary>
    /// A new Guid per instance gives each test a folder no other test uses.
    /// </summary>
    protected readonly string folder = Path.Combine(Path.GetTempPath(), "blockgame-" + Guid.NewGuid());

    protected FreshStart() {
        Directory.CreateDirectory(folder);
        Application.persistentDataPath = folder;
        Engine.AddScene("empty", () => { });
        // Loading an empty scene before Game.init makes each test start from it rather than from
        // whatever scene an earlier test left loaded.
        Engine.Load("empty");
        Game.init();
        FadeManager.FadeReset();
        // The fade and the to-title flag are static, so they are reset here along with Game.
        FadeManager.isToTitle = false;
    }

    public void Dispose() {
        // Deletes recursively, so any files a test saved go with the folder.
        Directory.Delete(folder, true);
    }
}

public class RulesTests : FreshStart {
    [Fact]
    public void GameFileRoundTripPassesCheckSumOnlyUnderItsKey() {
        var infos = new PlayerInfos();
        infos.names[2] = "Alice";
        infos.scores[2] = 123456;
        GameFile.Save("SaveData", GameFile.MakeSaveData(infos, "key-1"));

        SaveData read = SaveData.CreateFromJSON(GameFile.Load("SaveData", "key-1"));
        Assert.True(GameFile.CheckSum(read));
        PlayerInfos back = PlayerInfos.CreateFromJSON(read.saveJson);
        Assert.Equal(infos.names, back.names);
        Assert.Equal(infos.scores, back.scores);

        // The same file fails CheckSum when loaded under another key or when it does not exist.
        Assert.False(GameFile.CheckSum(SaveData.CreateFromJSON(GameFile.Load("SaveData", "key-2"))));
        Assert.False(GameFile.CheckSum(SaveData.CreateFromJSON(GameFile.Load("Missing", "key-1"))));
        // Replacing the stored hash with that of other text also makes CheckSum fail.
        read.checkWord = MakingHash.GenerateHashSHA384("other");
        Assert.False(GameFile.CheckSum(read));
    }

    [Fact]
    public void EraseTempFileRemovesGameCtrlOnly() {
        GameFile.Save("Game.ctrl", "x");
        GameFile.Save("SaveData", "y");
        GameFile.EraseTempFile();
        Assert.False(GameFile.Exists("Game.ctrl"));
        Assert.True(GameFile.Exists("SaveData"));
    }

    [Fact]
    public void WaitEndsAfterItsSecondsAndWaitControlDoesNotRenewItself() {
        // At about 1/60 s per frame, 29 frames are still short of 0.5 s.
        Game.Wait(0.5f);
        for (int i = 0; i < 29; i++) { Engine.Frame(new KeyCode[0]); Game.Update(); }
        Assert.True(Game.Waiting());
        // Two frames more: on the float clock the end may fall one frame late.
        for (int i = 0; i < 2; i++) { Engine.Frame(new KeyCode[0]); Game.Update(); }
        Assert.False(Game.Waiting());

        Game.WaitControl(0.5f);
        // Calling WaitControl again each frame does not push the end back, so 31 frames still end
        // the wait.
        for (int i = 0; i < 31; i++) { Engine.Frame(new KeyCode[0]); Game.WaitControl(0.5f); Game.Update(); }
        Assert.False(Game.Waiting());
    }

    [Fact]
    public void CiphersRoundTripAndRefuseAWrongKey() {
        Assert.Equal("セーブ data", RijndaelEncryption.Decrypt(RijndaelEncryption.Encrypt("セーブ data", "pass"), "pass"));
        string wrong;
        // A wrong key can either throw or return other text, and both count as a refusal.
        try {
            wrong = RijndaelEncryption.Decrypt(RijndaelEncryption.Encrypt("セーブ data", "pass"), "wrong");
        } catch (System.Security.Cryptography.CryptographicException) {
            wrong = null;
        }
        Assert.NotEqual("セーブ data", wrong);
        // The pair's Key encrypts and its Value decrypts.
        var pair = RSAEncryption.GenrateKeyPair(1024);
        Assert.Equal("hello", RSAEncryption.Decrypt(RSAEncryption.Encrypt("hello", pair.Key), pair.Value));
    }

    [Fact]
    public void HashOfEmptyIsNullAndSha384IsLowercaseHex() {
        // Empty input gives null rather than a hash.
        Assert.Null(MakingHash.GenerateHashSHA384(""));
        Assert.Equal("cb00753f45a35e8bb5a03d699ac65007272c32ab0eded1631a8b605a43ff5bed8086072ba1e7cc2358baeca134c825a7",
            MakingHash.GenerateHashSHA384("abc"));
    }

    [Fact]
    public void DigitValidatorAppendsDigitsOnly() {
        string text = "1";
        int pos = 1;
        var validator = new TMP_DigitValidator();
        // An accepted digit is returned, appended to the text and moves the caret; a letter
        // returns char 0 and leaves both unchanged.
        Assert.Equal('7', validator.Validate(ref text, ref pos, '7'));
        Assert.Equal((char)0, validator.Validate(ref text, ref pos, 'a'));
        Assert.Equal("17", text);
        Assert.Equal(2, pos);
    }

    [Fact]
    public void DropdownSampleShowsTheSelectionOrAnError() {
        var obj = new GameObject("dropdowns");
        var sample = obj.AddComponent<DropdownSample>();
        var text = obj.AddComponent<TextMeshProUGUI>();
        var plain = new GameObject("plain").AddComponent<TMP_Dropdown>();
        var withPlaceholder = new GameObject("placeholder").AddComponent<TMP_Dropdown>();
        foreach (var (field, value) in new (string, object)[] { ("text", text), ("dropdownWithoutPlaceholder", plain), ("dropdownWithPlaceholder", withPlaceholder) }) {
            // The three fields are non-public instance fields, so reflection fills them.
            typeof(DropdownSample).GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(sample, value);
        }
        plain.value = 2;
        withPlaceholder.value = 1;
        sample.OnButtonClick();
        Assert.Equal("Selected values:\n2 - 1", text.text);
        // A value of -1 on the placeholder dropdown counts as no selection and shows the error
        // instead of the values.
        withPlaceholder.value = -1;
        sample.OnButtonClick();
        Assert.Equal("Error: Please make a selection", text.text);
    }
}
