/*
 * Controls one animated scene. On wake it finds the child named with a "character" or "Character"
 * prefix, optionally retextures it, and stops all animations. Play restarts them and, after the
 * longest clip, reports back to its ScenesManager through EndScene with this object's name.
 */
using UnityEngine;

public class Scene : MonoBehaviour
{
	public Place place;
	public Animation[] animations;
	[HideInInspector]
	public ScenesManager scenesManager;
	public Texture textureCharacter;
	GameObject _character = null;

	public GameObject character
	{
		get
		{
			return _character;
		}
	}

	public void Awake()
	{
		_character = GetCharacterGameObject();

		// A texture assigned here requires a matching character child, since its renderer is
		// fetched directly.
		if(textureCharacter != null)
		{
			Renderer ren = _character.GetComponentInChildren<Renderer>();
			ren.material.mainTexture = textureCharacter;
		}

		foreach (Animation anim in animations)
		{
			anim.playAutomatically = false;
			anim.Stop();
		}
	}

	public void Play()
	{
		float maxDuration = 0;

		foreach (Animation anim in animations)
		{
			if(maxDuration < anim.clip.length)
			{
				maxDuration = anim.clip.length;
			}
	
			anim.gameObject.SetActive(true);
			anim.Stop();
			anim.Play();
		}

		// For example, clips of 2 s and 3.5 s schedule AnimationEnd after 3.5 s; with no
		// animations the delay is 0.
		Invoke("AnimationEnd", maxDuration);
	}

	public void AnimationEnd()
	{
		scenesManager.EndScene(name);
	}

	public void HideAnimations()
	{
		foreach (Animation anim in animations)
		{
			anim.gameObject.SetActive(false);
		}
	}

	public void ShowAnimations()
	{
		foreach (Animation anim in animations)
		{
			anim.gameObject.SetActive(true);
		}
	}

	public GameObject GetCharacterGameObject()
	{
		// The result includes this object's own transform, so the root can match too, and the
		// first match in hierarchy order wins.
		Transform[] trans = this.gameObject.transform.GetComponentsInChildren<Transform>();

		foreach(Transform tran in trans)
		{
			if(tran.gameObject.name.StartsWith("character"))
			{
				return tran.gameObject;
			}

			if (tran.gameObject.name.StartsWith("Character"))
			{
				return tran.gameObject;
			}
		}

		return null;
	}
}
