/*
 * Root of the save file, a list of player slots that GameData sets to null when empty.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[Serializable]
public class DataPlayers 
{
	public List<DataPlayer> players;

	public DataPlayers()
	{
		players = new List<DataPlayer>();
	}
}
