using UnityEngine;
using System.Collections;
using SimpleJSON;

public class DatabaseManager : MonoBehaviour {
	
	public static DatabaseManager instance;
	
	void Awake() {
		instance = this;
	}
	
	void Start () {
	}
	
	/// <summary>
	/// Run as a coroutine; it waits for the POST, then reads the code field of the JSON reply.
	/// </summary>
	public IEnumerator AddScenarioPlayedStat(string scenarioId) {		
		// Create a form object for sending stat data to the server
		WWWForm form = new WWWForm();		
		
		form.AddField( "unity", "sent from unity" );
        // The id of the played scenario					
		form.AddField( "scenario_id", scenarioId );
		// also pass default played_nb value (only used on insert)
		form.AddField( "played_nb", 1);
		
		// Create a download object
		WWW www = new WWW( GetScriptUrl(Constants.__PHP_SCRIPT_SCENARIO_PLAYED_STAT), form );
	
		// Wait until the download is done
		yield return www;
	
		// check for errors
		if (www == null || www.error!=null || !www.isDone)
		{
			Debug.Log("www: " + www);
			Debug.Log("Last played version update failed!");
			Debug.Log("www.error: " + www.error);
			yield break; // Abort!
		} else {		
			
	        JSONNode root = JSON.Parse(www.text);		
			// Convert.ToInt32 throws if the reply has no numeric code, which ends the coroutine
			// with an exception.
			int returnedCode = System.Convert.ToInt32(root["code"].Value);			
			if(returnedCode == Constants.__REQ_OK) {
			}
			
		    yield break;
		}
	}
	
	/// <summary>
	/// Same request pattern as the played stat, but logs whether the server accepted it.
	/// </summary>
	public IEnumerator AddScenarioGameOverStat(string scenarioId) {		
		// Create a form object for sending stat data to the server
		WWWForm form = new WWWForm();		
		
		form.AddField( "unity", "sent from unity" );
        // The id of the played scenario					
		form.AddField( "scenario_id", scenarioId );
		
		// Create a download object
		WWW www = new WWW( GetScriptUrl(Constants.__PHP_SCRIPT_SCENARIO_GAME_OVER_STAT), form );
	
		// Wait until the download is done
		yield return www;
	
		// check for errors
		if (www == null || www.error!=null || !www.isDone)
		{
			Debug.Log("www: " + www);
			Debug.Log("scenario game over update failed!");
			Debug.Log("www.error: " + www.error);
			yield break; // Abort!
		} else {		
			
			Debug.Log("RESPONSE: " + www.text); 
	        JSONNode root = JSON.Parse(www.text);		
			int returnedCode = System.Convert.ToInt32(root["code"].Value);			
			if(returnedCode == Constants.__REQ_OK) {
				Debug.Log("game over sent complete !!!!!!!!!");
			} else {
				Debug.Log("game over sent failed >_<");
			}		

		    yield break;
		}
	}
	
	/// <summary>
	/// The data argument is sent as is in the json_detailed_stat field.
	/// </summary>
	public IEnumerator AddScenarioDetailedStat(string scenarioId, string data) {		
		// Create a form object for sending stat data to the server
		WWWForm form = new WWWForm();		
		
		form.AddField( "unity", "sent from unity" );
        // The id of the played scenario					
		form.AddField( "scenario_id", scenarioId );
		// json data
		form.AddField( "json_detailed_stat", data );
		
		// Create a download object
		WWW www = new WWW( GetScriptUrl(Constants.__PHP_SCRIPT_SCENARIO_DETAILED_STAT), form );
	
		// Wait until the download is done
		yield return www;
	
		// check for errors
		if (www == null || www.error!=null || !www.isDone)
		{
			Debug.Log("www: " + www);
			Debug.Log("scenario detailed info update failed!");
			Debug.Log("www.error: " + www.error);
			yield break; // Abort!
		} else {		
			
	        JSONNode root = JSON.Parse(www.text);		
			int returnedCode = System.Convert.ToInt32(root["code"].Value);			
			if(returnedCode == Constants.__REQ_OK) {
			} else {
				Debug.Log("Stat sent failed >_<");
			}	
			
		    yield break;
		}
	}
	
	protected string GetScriptUrl(string script) {
		// The PHP_SCRIPT_FOLDER setting, when set, points the statistics at another server.
		return (System.Environment.GetEnvironmentVariable("PHP_SCRIPT_FOLDER") ?? Constants.__PHP_SCRIPT_FOLDER) + script;
	}
	
	/// <summary>
	/// Returns null when the reply has no content node.
	/// </summary>
	protected JSONNode GetJsonContent(string json) {
		JSONNode root = JSON.Parse(json);
		if(root["content"] == null) {
			Debug.LogError ("GetJsonContent() => content is null! Aborting...", this);
			return null;
		} 
		
		return root["content"];
	}
}
