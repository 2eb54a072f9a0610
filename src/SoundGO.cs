/*
 * Coroutine that waits the given delay in seconds, then destroys its own GameObject.
 */
using System.Collections;
using UnityEngine;

public class SoundGO : MonoBehaviour
{
    private	IEnumerator DestroyCoroutine( float delay )
    {
        yield return new WaitForSeconds(delay);
        GameObject.Destroy(gameObject);
    }
   

}
