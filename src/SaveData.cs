using UnityEngine;

/// <summary>
/// One save file's content: the saved JSON and its SHA-384, which GameFile.CheckSum compares.
/// </summary>
[System.Serializable]
public class SaveData {
	public string saveJson = "";
	public string checkWord = "";

	public static SaveData CreateFromJSON(string jsonString)
    {
      return UnityEngine.JsonUtility.FromJson<SaveData>(jsonString);
    }
}
