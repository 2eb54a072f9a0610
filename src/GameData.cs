/*
 * Keeps the save data in static state. Init must run first to set the path, then Load reads the
 * file into data. When the file is missing or unreadable, Load builds a fresh set of eight null
 * slots instead. Slot methods create, delete, select and compact players in data.players, and Save
 * writes the whole DataPlayers graph back with BinaryFormatter. A tutor player is built on first
 * request and kept outside the saved data.
 */
using UnityEngine;
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Collections.Generic;

public class GameData : MonoBehaviour 
{
	public static DataPlayers data = null;
	
	static private DataPlayer	_playerTutor;
	static private string		_filePath;

	// only lets the save file's own data types be deserialized
	private sealed class SaveDataBinder : SerializationBinder
	{
		private const string listPrefix = "System.Collections.Generic.List`1[[";
		private static readonly string[] allowedTypes = { "DataPlayers", "DataPlayer", "DataScenario", "DataObjective" };

		public override Type BindToType( string assemblyName, string typeName )
		{
			// A generic list name is reduced to its element type before the check, e.g.
			// "System.Collections.Generic.List`1[[DataScenario, ..." becomes "DataScenario".
			// Returning null leaves type resolution to the formatter.
			string baseName = typeName ?? "";
			if( baseName.StartsWith( listPrefix ) )
			{
				baseName = baseName.Substring( listPrefix.Length );
				int comma = baseName.IndexOf( ',' );
				if( comma >= 0 )
				{
					baseName = baseName.Substring( 0, comma );
				}
			}
			if( Array.IndexOf( allowedTypes, baseName ) < 0 )
			{
				throw new SerializationException( "Unexpected type in save file: " + typeName );
			}
			return null;
		}
	}

	public static void Init()
	{
		System.Environment.SetEnvironmentVariable ("MONO_REFLECTION_SERIALIZER", "yes");
		_filePath = Application.persistentDataPath + "/" + Constants.FILENAME_SAVE;
	}
	
	public static void Save()
	{
		// FileMode.Create overwrites any existing file. Only serialization failures are caught and
		// logged; other exceptions reach the caller after the finally block closes the file.
		FileStream file = new FileStream( _filePath, FileMode.Create);
		try
		{ 
			BinaryFormatter bf = new BinaryFormatter();
			bf.Serialize(file, data);		
		} 
		catch( System.Runtime.Serialization.SerializationException e )
		{
			Debug.LogError( "Failed to serialize. Reason: " + e.Message );
		} 
		finally	
		{
			// clean up
			file.Close();
		}
	}
	
	public static void Load()
	{
		FileInfo info = new FileInfo(_filePath);
		if( info == null || ! info.Exists ) 
		{
			// reset 
			data = new DataPlayers();
			CreateEmptySlots();
			Save(); // create the file
		} 
		else 
		{
			FileStream file = new FileStream( _filePath, FileMode.Open );
			try
			{ 
				BinaryFormatter bf = new BinaryFormatter();
				bf.Binder = new SaveDataBinder();
				data = (DataPlayers)bf.Deserialize(file);
			} 
			catch( System.Runtime.Serialization.SerializationException e )
			{
				Debug.LogError( "Failed to deserialize. Reason: " + e.Message );
				data = new DataPlayers();
				CreateEmptySlots();
			} 
			finally	
			{
				// clean up
				file.Close();
			}

		}
	}
	
	public static void CreateEmptySlots()
	{
		// Pads the list to eight entries with null, the slot count that GetNbFilledSlots reads.
		while( data.players.Count < 8 )
		{
			data.players.Add( null );
		}
	}

	public static void CreatePlayerSlot( int index, string name )
	{
		Debug.Log( "____ CreatePlayerSlot, index: " + index + ", name: " + name  );
		data.players[index] = new DataPlayer( name );
		
		DataPlayer player = data.players[index];
		// Replaces the constructor's list, so each new player starts with only SCENARIO_01,
		// flagged newlyCreated.
		player.scenarios = new List<DataScenario>();
		player.scenarios.Add( new DataScenario( "SCENARIO_01" ));
		Debug.Log( "NB scenarios: " + player.scenarios.Count );
	}

	public static void TrimEmptySlots()
	{
		int lastFilledIndex = -1;
		for( int i=6; i>=0; i-- )
		{
			if( data.players[i] != null )
			{
				lastFilledIndex = i;
				break;
			}
		}
		if( lastFilledIndex == -1 )
		{
			// no filled slots
			return;
		}
		
		// Moves filled slots to the front and keeps the list length, e.g. [null, A, null, B,
		// null...] becomes [A, B, null...]. Removing at i shifts later entries left, so i and
		// lastFilledIndex step back.
		for( int i=0; i<lastFilledIndex; i++ )
		{
			if( data.players[i] == null )
			{
				data.players.RemoveAt( i );
				data.players.Add( null );
				
				i--;
				lastFilledIndex--;
			}
		}
	}

	public static void DeletePlayerSlot( int index )
	{
		data.players[index] = null;
	}
	
	public static DataPlayer SelectPlayerSlot( int index )
	{
		return data.players[index];
	}

	public static void CreatePlayer( string name )
	{
		Debug.Log( "____ CreatePlayer, name: " + name );
		// Appends after the slots rather than filling one, so the list can grow past eight.
		data.players.Add( new DataPlayer( name ));
		
		DataPlayer player = data.players[data.players.Count-1];
		player.scenarios = new List<DataScenario>();
		player.scenarios.Add( new DataScenario( "SCENARIO_01" ));
		Debug.Log( "NB scenarios: " + player.scenarios.Count );
	}

	static public DataPlayer GetPlayerTutor()
	{
		if( _playerTutor == null )
		{
			_playerTutor = new DataPlayer( Constants.TUTOR_NAME );
			_playerTutor.scenarios = new List<DataScenario>( );
			// Makes one scenario per loaded definition, with ids "SCENARIO_0" + i, e.g.
			// "SCENARIO_01" for i = 1.
			for( int i=1; i<=ScenariosManager.scenarios.scenarios.Count; i++ )
			{
				_playerTutor.scenarios.Add( new DataScenario( "SCENARIO_0" + i ) );
				_playerTutor.scenarios[i-1].newlyCreated = false;
			}
		}
		return _playerTutor;
	}

	public static int GetNbFilledSlots()
	{
		int nb = 0;
		for( int i=0; i<8; i++ )
		{
			if( data.players[i] != null )
			{
				nb ++;
			}
		}
		return nb;
	}
}
