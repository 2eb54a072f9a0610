/*
 * Component holding one character GameObject, assignable in the Unity inspector.
 */
using UnityEngine;

public class AnimBackache : MonoBehaviour {
	
	public GameObject character;	
}
