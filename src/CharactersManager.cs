/*
 * On Start, copies the mesh and renderer material of perso2 onto perso1.
 */
using UnityEngine;

public class CharactersManager : MonoBehaviour {
	
	public GameObject perso1;
	public GameObject perso2;
	
	void Start () {
		perso1.GetComponent<MeshFilter>().mesh = perso2.GetComponent<MeshFilter>().mesh;
		perso1.renderer.material = perso2.renderer.material;
	}
}
