/*
 * Serializable player record of stats, scene names and a five-slot ranking whose names and scores
 * pair up by index; CreateFromJSON rebuilds one through JsonUtility and PutParams overwrites its
 * fields.
 */
using UnityEngine;

[System.Serializable]
public class PlayerInfos{
	public int hp=20;
	public int atk=1;
	public int score;
	public int stageId;
	public int getBonus;
	public string sceneName = "";
	public string fromScene = "";

  	public string[] names = {"ルヴィ","Priscilla","リュート","Renzo","セドリック"};
	public int[] scores = {200000, 150000, 100000, 50000, 25000};

	public static int[] scs = new int[5];
	public static PlayerInfos CreateFromJSON(string jsonString)
    {
      return UnityEngine.JsonUtility.FromJson<PlayerInfos>(jsonString);
    }

    /// <summary>
    /// The parameter scs hides the static field; CopyTo throws if it is longer than scores, while
    /// names and getBonus are left as they are.
    /// </summary>
    public void PutParams(int sc,int hpt,int at,int id,string scName,string frmScene,int[] scs){
    	score = sc;
    	hp = hpt;
    	atk = at;
    	stageId = id;
    	sceneName = scName;
    	fromScene = frmScene;
    	scs.CopyTo(scores,0);
    }
}
