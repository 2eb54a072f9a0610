/*
 * Loads every AudioClip under the Resources "Sounds" folder in Awake and offers static helpers
 * that find clips by name and play them. Effects play on temporary GameObjects carrying an
 * AudioSource and a SoundGO, which removes them after the clip length or loop duration. Music
 * plays on the AudioSource of the registered instance. The static mute flags are seeded from the
 * inspector booleans, and every static call relies on Awake having already set _oaSoundList and
 * _Instance.
 */
using UnityEngine;
using System.Collections;
using System;

public class SoundManager2 : MonoBehaviour {

	public static bool _bFXOn;		
	public static bool _bMusicOn;		
	
	public bool _bPlayFx;
	public bool _bPlayMusic;
	
	
	private static UnityEngine.Object[] _oaSoundList;
	private static SoundManager2 _Instance;
	
	private void Awake()
	{
		InitSound();
		_bFXOn = _bPlayFx;
		_bMusicOn = _bPlayMusic;
		_Instance = this;
	}
	
	public void OnOptionFXMute( params object[] list )
	{
		// list[0] must be a boxed bool, or the cast throws.
		_bFXOn = (bool)list[0];
	}
	
	public void OnMusicMute( params object[] list )
	{
		_bMusicOn = (bool)list[0];
		PlayMusic(_bMusicOn);
	}
	
	public static void MuteMusic()
	{
		_bMusicOn = !_bMusicOn;
		PlayMusic(_bMusicOn);
	}
	
	public static void MuteSound()
	{
		_bFXOn = !_bFXOn;
	}
	
	private static void InitSound()
	{
		_oaSoundList = UnityEngine.Resources.LoadAll( "Sounds" , typeof (AudioClip));
	}
	
	public static AudioClip GetSoundByName(string sSoundName)
	{
		// Linear, case-sensitive search: with duplicate names the first clip wins, and an unknown
		// name returns null.
		for (int i = 0; i < _oaSoundList.Length; i++)
		{
			if (_oaSoundList[i].name == sSoundName)
			{
				return _oaSoundList[i] as AudioClip;
			}
		}
		return null;
	}
	
	//////////////////////Game Object Sound
	public static void GOPlaySound(string sNameSound, bool bLoop = false, float fLoopDuration = 0.0f)
	{
		// While effects are muted, nothing is created and no error is logged, even for an unknown
		// name.
		if (_bFXOn)
		{
			AudioClip clip = GetSoundByName(sNameSound);
	        if (clip == null)
	            Debug.LogError("The sound " + sNameSound + " hasn't been found !!");
	        else
	        {
	            GameObject instance = new GameObject("SoundTemp", new Type[] { typeof( AudioSource ), typeof( SoundGO ) });
	            AudioSource audio = instance.GetComponent<AudioSource>();
	            if (audio == null)
	            {
	                audio = instance.AddComponent<AudioSource>();
	            }
	            audio.loop = bLoop;
	            audio.volume = 0.6f;
	            
				if (bLoop)
				{
					audio.clip = clip;
					audio.Play();
					// A looping clip lasts fLoopDuration seconds; the default 0 gives no delay
					// before destruction.
					instance.SendMessage("DestroyCoroutine", fLoopDuration);
				}
				else
				{
					audio.PlayOneShot(clip);
					// PlayOneShot leaves audio.clip unset, so the lifetime comes from clip.length.
					instance.SendMessage("DestroyCoroutine", clip.length);	
				}
	        }
		}
    }
	
	public static void PlayMusic( bool bPlay )
	{
		// Both flags must be true, so ChangeMusic's PlayMusic(true) stops the music while it is
		// muted.
		if (_bMusicOn && bPlay)
			_Instance.GetComponent<AudioSource>().Play();
		else
			_Instance.GetComponent<AudioSource>().Stop();
	}
	
	public static void ChangeMusic(string sNameMusic)
	{
		AudioClip clip = GetSoundByName(sNameMusic);
        
		if (clip == null)
		{
            Debug.LogError("The sound " + sNameMusic + " hasn't been found !!");
			_Instance.GetComponent<AudioSource>().Stop();
		}
        else
		{
			_Instance.GetComponent<AudioSource>().clip = clip;
			// Resetting the volume here undoes an earlier FadeOutMusic.
			_Instance.GetComponent<AudioSource>().volume = 0.5f;
			PlayMusic(true);
		}
	}
	
	public static void FadeOutMusic()
	{
		_Instance.StartCoroutine(_Instance.FadeOut(_Instance.GetComponent<AudioSource>()));
	}
	
	public IEnumerator FadeOut(AudioSource audio)
	{
		float t = 0.5f;
		while (t > 0.0f)
		{
			// Starting from 0.5 at 1.5 per second, the fade lasts about 0.33 s, roughly 20 frames
			// at 60 fps.
			t -= 1.5f * Time.deltaTime;
			audio.volume = t;
			yield return 0;	
		}
	}
}
