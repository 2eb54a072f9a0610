/*
 * Serializable column of activity entries whose array starts with three empty slots.
 */
using UnityEngine;

[System.Serializable]
public class GroupActivityTemp
{
	public ActivityTemp[] listActivities = new ActivityTemp[3];
}
