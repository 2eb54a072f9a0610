/*
 * Serializable pair of a button label and the scene name it shows.
 */
using UnityEngine;

[System.Serializable]
public class ActivityTemp
{
	public string name;
	public string scene;
}
