/*
 * Holds a player's name and scenario records; DisplayScenarioData logs each scenario's saved
 * objectives and does nothing when the list is null or empty.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[Serializable]
public class DataPlayer
{
	public string name;
	public List<DataScenario> scenarios;

	public DataPlayer( string name )
	{
		this.name = name;
		scenarios = new List<DataScenario>();
	}

	public void DisplayScenarioData()
	{
		if( scenarios != null && scenarios.Count > 0 )
		{
			foreach( DataScenario scenario in scenarios )
			{
				Debug.Log( "_______________ new scenario" );
				scenario.DisplaySavedObjectiveContent();
			}
		}
	}
}
