/*
 * Holds the current scene as a plain string that other components set through ChangeGameScene and
 * compare against through Scene(), plus a previous-scene name set separately; Scene() turns a null
 * name back into Title.
 */
using System.Collections;
using UnityEngine;

public class SceneManagerOrg : MonoBehaviour{

	public int cursorIndex;
	public string sceneName="Title";
	public string fromSceneName="";
	
	public PlayerManager player; 
	public GameObject titleUI;

	public Hashtable sceneHash = new Hashtable();

	private void Start(){

		sceneHash["Title"] = "f678`@9g#2rt6v_0)6";
		sceneHash.Add("Game", "ﾌ0=H^84xｸ｡ﾝ2ﾛ9*");
		sceneHash.Add("Hi-Score", "");
		sceneName = "Title";
		
	}
	private void Update(){
	}
	public void ChangeGameScene(string name){
		sceneName = name;
	}
	public string Scene(){
    if(sceneName==null)sceneName="Title";
  	return sceneName;
	}
  public void SetupFromScene(string scName){
    fromSceneName = scName;
  }
  public string FromScene(){
    return fromSceneName;
  }
}
