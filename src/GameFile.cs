using System;
using System.IO;
using UnityEngine;
using UnityCipher;

/// <summary>
/// The save files under Application.persistentDataPath: SaveData (the score table) and Game.ctrl
/// (the temp file that carries a game between scene loads). Both hold a SaveData as JSON, encrypted
/// with RijndaelEncryption under the key.
/// </summary>
public static class GameFile {
    private static string PathOf(string name) {
        return Path.Combine(Application.persistentDataPath, name);
    }
    public static bool Exists(string name) {
        return File.Exists(PathOf(name));
    }
    public static void Save(string name, string text) {
        File.WriteAllText(PathOf(name), text);
    }
    /// <summary>
    /// A file that is missing or does not decrypt under the key reads as an empty SaveData, which
    /// never passes CheckSum.
    /// </summary>
    public static string Load(string name, string key) {
        try {
            string json = RijndaelEncryption.Decrypt(File.ReadAllText(PathOf(name)), key);
            // Under a wrong key the padding may pass by chance: such bytes are no JSON and fail here.
            SaveData.CreateFromJSON(json);
            return json;
        } catch (Exception e) {
            Debug.Log(name + ":" + e.Message);
            return "{}";
        }
    }
    public static string MakeSaveData(PlayerInfos infos, string key) {
        SaveData saveData = new SaveData();
        saveData.saveJson = JsonUtility.ToJson(infos);
        saveData.checkWord = MakingHash.GenerateHashSHA384(saveData.saveJson);
        return RijndaelEncryption.Encrypt(JsonUtility.ToJson(saveData), key);
    }
    public static bool CheckSum(SaveData saveData) {
        return !string.IsNullOrEmpty(saveData.saveJson) && MakingHash.GenerateHashSHA384(saveData.saveJson) == saveData.checkWord;
    }
    public static void EraseTempFile() {
        File.Delete(PathOf("Game.ctrl"));
    }
}
