/*
 * Starts an additive asynchronous load of MainScene and logs its progress as a whole percentage
 * each frame until it finishes.
 */
using UnityEngine;
using System.Collections;

public class LoadingScreen : MonoBehaviour {
	
	void Start () {
		StartCoroutine("LoadingCoroutine");
	}
	
	IEnumerator LoadingCoroutine()
	{
		AsyncOperation ao = Application.LoadLevelAdditiveAsync("MainScene");
		while(ao.isDone == false)
		{
			int iProgress = (int) (ao.progress * 100);
			print("Chargement : " + iProgress + "%");
			
			yield return 0;
		}
	}
}
