/*
 * Helpers that show, hide or reshade an object and its whole child hierarchy by toggling renderers
 * rather than deactivating objects. Name lookups go through GameObject.Find, so an unknown name
 * makes SetVisible do nothing and IsVisible return false.
 */
using UnityEngine;

public static class ObjectUtils
{
	public static void SetVisible(string name, bool visible)
	{
		GameObject obj = GameObject.Find(name);
		if(obj != null && obj.transform != null)
		{
			SetVisible(obj.transform, visible);
		}
	}

	public static void SetVisible(Transform target, bool visible)
	{
		if(target.renderer != null)
		{
			target.renderer.enabled = visible;
		}
		
		foreach(Transform child in target)
		{
			SetVisible(child, visible);
		}
	}

	public static bool IsVisible(string name)
	{
		GameObject obj = GameObject.Find(name);
		if(obj != null && obj.transform != null)
		{
			return IsVisible(obj.transform);
		}
		return false;
	}
	
	/// <summary>
	/// On each branch, the first object found with a renderer decides the result and stops the
	/// descent. An object without a renderer is visible if any child branch is.
	/// </summary>
	public static bool IsVisible(Transform target)
	{
		if(target.renderer != null)
		{
			return target.renderer.enabled;
		}
		else if(target.childCount > 0)
		{
			foreach(Transform child in target)
			{
				if(IsVisible(child))
					return true;
			}
		}
		
		return false;
	}
	
	public static void SetShader(Transform target, Shader shader)
	{
		Renderer[] renderers = target.GetComponentsInChildren<Renderer>();
		foreach (Renderer r in renderers)
		{
			// This object keeps its own shader; the renderers after it still change.
			if(r.gameObject.name == "Faisceau cine")
				continue;
			r.material.shader = shader;
		}
	}
}
