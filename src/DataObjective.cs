/*
 * Holds one objective's title with its error and inactivity counters, which DataScenario
 * increments during play and copies when saving; ToJsonNode reports the counters but not the
 * title.
 */
using System;
using UnityEngine;
using SimpleJSON;

[Serializable]
public class DataObjective
{
	public string title = "";
	public int errorNb;
	public int inactivityNb;

	public DataObjective( string theTitle )
	{
		title = theTitle;
		errorNb = 0;
		inactivityNb = 0;
	}

	public DataObjective( string theTitle, int theErrorNb, int theInactivityNb )
	{
		title = theTitle;
		errorNb = theErrorNb;
		inactivityNb = theInactivityNb;
	}

	public string DebugContent( bool display=false )
	{
		if( display )
		{
			Debug.Log( "title: " + title + ", errorNb: " + errorNb + ", inactivityNb: " + inactivityNb );
		}
		return "title: " + title + ", errorNb: " + errorNb + ", inactivityNb: " + inactivityNb;
	}

	public JSONNode ToJsonNode( int objectiveIndex ) 
	{
		JSONClass objectiveNode = new JSONClass();
		// The index comes from the caller and is the objective's position in the list; every value
		// is written as a string, e.g. errorNb 3 becomes "3".
		objectiveNode["index"] = "" + objectiveIndex;
		objectiveNode["errorNb"] = "" + errorNb;
		objectiveNode["inactivityNb"] = "" + inactivityNb;
		return objectiveNode;
	}
}
