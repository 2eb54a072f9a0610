using System.Collections;
using UnityEngine;

/// <summary>
/// Temporary sound object; it removes itself after the delay it is sent by name.
/// </summary>
public class SoundGO : MonoBehaviour
{
    private	IEnumerator DestroyCoroutine( float f )
    {
        yield return new WaitForSeconds(f);
        GameObject.Destroy(gameObject);
    }
   

}
