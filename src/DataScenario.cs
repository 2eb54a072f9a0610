/*
 * Tracks one scenario's objective statistics in two lists. The current list is filled and
 * incremented during play. SaveCurrentObjectives copies it into the saved list, which
 * GetSavedObjectivesToJsonNode turns into a report node. ClearCurrentObjectives starts a fresh
 * current list and leaves saved results alone. The add and display methods recreate a null list
 * before using it.
 */
using System;
using UnityEngine;
using SimpleJSON;
using System.Collections.Generic;

[Serializable]
public class DataScenario 
{
	public string id;
	/// <summary>
	/// The constructor sets this to true, and GetPlayerTutor clears it for the tutor's scenarios.
	/// </summary>
	public bool newlyCreated = false;
	public bool newlySuccess = false;
	public bool newlyFullSuccess = false;
	
	public bool played = false;
	public string success;
	public List<DataObjective> savedObjectives;
	public List<DataObjective> currentObjectives;

	public DataScenario(string id)
	{
		this.id = id;
		newlyCreated = true;
		newlySuccess = false;
		played = false;

		savedObjectives = new List<DataObjective>();
		currentObjectives = new List<DataObjective>();
	}

	public void AddSavedObjective( DataObjective anObjective, int index = -1 )
	{
		if( savedObjectives == null )
		{
			savedObjectives = new List<DataObjective>();
		}
		// An index of -1, or any index at or past the end, appends; e.g. with 2 saved objectives,
		// index 1 replaces the second, while index 5 adds a third at position 2.
		if( index != -1 && index < savedObjectives.Count )
		{
			savedObjectives[index] = anObjective;
		}
		else
		{
			savedObjectives.Add(anObjective);
		}
	}

	public void AddCurrentObjective( DataObjective anObjective, int index = -1  )
	{
		if( currentObjectives == null )
		{
			currentObjectives = new List<DataObjective>();
		}
		if( index != -1 && index < currentObjectives.Count )
		{
			currentObjectives[index] = anObjective;
		}
		else
		{
			currentObjectives.Add(anObjective);
		}
	}
	
	public void IncrementCurrentObjectiveErrorNb( int objectiveIndex )
	{
		// An index at or past the end only logs an error and changes nothing; the trace log below
		// runs either way.
		if( objectiveIndex < currentObjectives.Count )
		{
			currentObjectives[objectiveIndex].errorNb ++;
		}
		else
		{
			Debug.LogError( "can't modify non existant objective, index: " + objectiveIndex + " >= " + currentObjectives.Count + " (total)" );
		}

		Debug.Log( "-- IncrementCurrentObjectiveErrorNb, index: " + objectiveIndex );
	}
	
	public void IncrementCurrentObjectiveInactivityNb( int objectiveIndex )
	{
		if( objectiveIndex < currentObjectives.Count )
		{
			currentObjectives[objectiveIndex].inactivityNb ++;
		}
		else
		{
			Debug.LogError( "can't modify non existant objective, index: " + objectiveIndex + " >= " + currentObjectives.Count + " (total)" );
		}

		Debug.Log( "-- IncrementCurrentObjectiveInactivityNb, index: " + objectiveIndex );
	}

	public void SaveCurrentObjectives()
	{
		if( currentObjectives != null && currentObjectives.Count > 0 )
		{
			savedObjectives = new List<DataObjective>();
			// New instances are made so that later increments on current objectives don't change
			// this snapshot; a null or empty current list keeps the previous saved results.
			foreach( DataObjective objective in currentObjectives )
			{
				savedObjectives.Add( new DataObjective( objective.title, objective.errorNb, objective.inactivityNb ));
			}
		}
	}

	public void ClearCurrentObjectives()
	{
		currentObjectives = new List<DataObjective>();
	}

	public void DisplaySavedObjectiveContent()
	{
		if( savedObjectives == null )
		{
			savedObjectives = new List<DataObjective>();
		}

		Debug.Log( "-- saved objectives nb: " + savedObjectives.Count + ", objective content ======================" );
		if( savedObjectives.Count > 0 )
		{
			for( int i=0; i<savedObjectives.Count; i++ )
			{
				Debug.Log( "objectif " + i + " : " + savedObjectives[i].DebugContent() );
			}
		}
	}

	public JSONNode GetSavedObjectivesToJsonNode() 
	{
		JSONClass scenarioNode = new JSONClass();
		scenarioNode["scenario_id"] = id;

		// If any saved objective has an errorNb above zero, the success type is "0"; otherwise it
		// is "1", which also covers an empty list. Inactivity counts don't affect it.
		bool hasObjectiveWithError = false;

		JSONNode objectivesNodeArray = new JSONArray();
		if( savedObjectives != null && savedObjectives.Count > 0 )
		{
			for( int i=0; i<savedObjectives.Count; i++ )
			{
				if( savedObjectives[i].errorNb > 0 )
				{
					hasObjectiveWithError = true;
				}
				objectivesNodeArray.Add( savedObjectives[i].ToJsonNode(i) );
			}
		}

		if( hasObjectiveWithError )
		{
			scenarioNode["scenario_success_type"] = "0";
		}
		else
		{
			scenarioNode["scenario_success_type"] = "1";
		}
		scenarioNode["objectives_stat"] = objectivesNodeArray;

		return scenarioNode;
	}

	/// <summary>
	/// Builds a fixed sample in the same shape as GetSavedObjectivesToJsonNode, with two
	/// objectives, the second having one error, and success type "1".
	/// </summary>
	static public JSONNode getDebugData()
	{
		JSONClass scenarioNode = new JSONClass();
		scenarioNode["scenario_id"] = "SCENARIO_01";
		
		JSONNode objectivesNodeArray = new JSONArray();
		
		for( int i=0; i<2; i++ )
		{
			JSONClass objectiveNode = new JSONClass();
			objectiveNode["index"] = "" + i;
			if( i == 0 )
			{
				objectiveNode["errorNb"] = "0";
			}
			else
			{
				objectiveNode["errorNb"] = "1";
			}
			objectiveNode["inactivityNb"] = "1";
			
			objectivesNodeArray.Add( objectiveNode );
		}
		
		scenarioNode["scenario_success_type"] = "1";
		scenarioNode["objectives_stat"] = objectivesNodeArray;
		
		return scenarioNode;
	}
}
