/*
 * Plays a particle effect along a named iTween path. Play records a receiver and raises a flag,
 * and the next Update shows the image, starts both particle systems and moves along the path.
 * EndFX then stops emission, fades the image out and sends OnFXEnd to the receiver.
 */
using UnityEngine;

public class ParticlesFX : MonoBehaviour {

	public ParticleSystem	particles;
	public ParticleSystem	particlesTrail;
	public iTween.EaseType	easeType;
	public string			tweenPath;
	public GameObject		image;
	public bool				play;
	public float			time = 2;

	GameObject _receiver;

	public void Play(Vector3 posStart, GameObject receiver = null) {
		_receiver = receiver;
		play = true;
	}


	void Update () {
		if( play ) {
			play = false;
			iTween.FadeTo(image, iTween.Hash("alpha", 1, "time", 0.0));
			particles.Play();
			particlesTrail.enableEmission = true;
			particlesTrail.Play();

			Vector3[] path = iTweenPath.GetPath(tweenPath);
			
			// Snaps to the path's first point so the move starts there, not from the previous
			// position.
			transform.position = path[0];

			// que onComplete invoque evento
			iTween.MoveTo(gameObject, iTween.Hash("path", path, "time", time, "easetype", easeType, "onComplete", "EndFX"));
		}
	}
	
	void EndFX() {
		particles.Stop();
		particlesTrail.enableEmission = false;
		particlesTrail.Stop();

		iTween.FadeTo(image, iTween.Hash("alpha", 0, "time", 0.5, "oncompletetarget", gameObject, "onComplete", "OnFadeFinished"));

		if( _receiver != null ) {
			_receiver.SendMessage("OnFXEnd", SendMessageOptions.DontRequireReceiver );
		}
	}

	/// <summary>
	/// Callback for the fade-out started in EndFX; it does nothing.
	/// </summary>
	void OnFadeFinished() {
	}
}
