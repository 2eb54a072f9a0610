// Stand-in for the iTween library: FadeTo and MoveTo along a path, with their completion callbacks
// sent by SendMessage. Each tween is a component on its object that ends itself, and the table's
// keys are read regardless of case. Written from the game's calls only.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType { easeInQuad, easeOutQuad, easeInOutQuad, linear }

	Hashtable _args;
	bool _fade;
	float _elapsed;
	bool _started;
	float _fromAlpha;

	public static Hashtable Hash(params object[] args)
	{
		Hashtable table = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2) table[args[i]] = args[i + 1];
		return table;
	}

	public static void FadeTo(GameObject target, Hashtable args)
	{
		Launch(target, args, true);
	}

	public static void MoveTo(GameObject target, Hashtable args)
	{
		Launch(target, args, false);
	}

	static void Launch(GameObject target, Hashtable args, bool fade)
	{
		Hashtable lower = new Hashtable();
		foreach (DictionaryEntry e in args) lower[((string)e.Key).ToLowerInvariant()] = e.Value;
		iTween tween = target.AddComponent<iTween>();
		tween._args = lower;
		tween._fade = fade;
	}

	float Number(string key)
	{
		return _args.ContainsKey(key) ? Convert.ToSingle(_args[key]) : 0f;
	}

	void SetAlpha(float alpha)
	{
		foreach (Renderer r in GetComponentsInChildren<Renderer>())
		{
			Color c = r.material.color;
			c.a = alpha;
			r.material.color = c;
		}
	}

	void Update()
	{
		_elapsed += Time.deltaTime;
		float delay = Number("delay");
		if (_elapsed < delay) return;
		if (!_started)
		{
			_started = true;
			Renderer[] renderers = GetComponentsInChildren<Renderer>();
			_fromAlpha = renderers.Length > 0 ? renderers[0].material.color.a : 1f;
		}
		float time = Number("time");
		// Progress here is linear whatever easetype says. iTween eases by that type, which
		// defaults to easeOutExpo.
		float t = time <= 0 ? 1f : Math.Min(1f, (_elapsed - delay) / time);
		if (_fade && _args.ContainsKey("alpha")) SetAlpha(_fromAlpha + (Number("alpha") - _fromAlpha) * t);
		if (!_fade)
		{
			Vector3[] path = (Vector3[])_args["path"];
			float along = t * (path.Length - 1);
			int i = Math.Min((int)along, path.Length - 2);
			// The object moves on straight segments between path points. iTween moves along a
			// curve through them.
			transform.position = Vector3.Lerp(path[i], path[i + 1], along - i);
		}
		if (t < 1f) return;
		Destroy(this);
		string method = _args["oncomplete"] as string;
		if (method == null) return;
		GameObject receiver = (_args["oncompletetarget"] as GameObject) ?? gameObject;
		if (_args.ContainsKey("oncompleteparams")) receiver.SendMessage(method, _args["oncompleteparams"]);
		else receiver.SendMessage(method);
	}
}
