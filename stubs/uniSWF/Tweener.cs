// Stand-in for uniSWF's pumpkin.tweener: takes display objects' properties and frames from their
// current values to the table's over time, after a delay, and calls its GameObject callbacks.
using System;
using System.Collections;
using System.Collections.Generic;
using pumpkin.display;
using UnityEngine;

namespace pumpkin.tweener
{
	public class Tweener
	{
		static readonly string[] _properties = { "x", "y", "scaleX", "scaleY", "alpha", "rotation", "gotoAndStop" };
		internal static List<Tweener> tweens = new List<Tweener>();

		DisplayObject _target;
		Hashtable _table;
		float _elapsed;
		bool _started;
		Dictionary<string, float> _from = new Dictionary<string, float>();

		public static Hashtable Hash(params object[] args)
		{
			Hashtable table = new Hashtable();
			for (int i = 0; i + 1 < args.Length; i += 2) table[args[i]] = args[i + 1];
			return table;
		}

		public static void addTween(DisplayObject target, Hashtable table)
		{
			tweens.Add(new Tweener { _target = target, _table = table });
		}

		public static void removeTweens(DisplayObject target)
		{
			if (target != null) tweens.RemoveAll(t => t._target == target);
		}

		float Number(string key)
		{
			return _table.ContainsKey(key) ? Convert.ToSingle(_table[key]) : 0f;
		}

		float Get(string property)
		{
			switch (property)
			{
				case "x": return _target.x;
				case "y": return _target.y;
				case "scaleX": return _target.scaleX;
				case "scaleY": return _target.scaleY;
				case "alpha": return _target.alpha;
				case "rotation": return _target.rotation;
				default: return _target is MovieClip ? ((MovieClip)_target).currentFrame : 1;
			}
		}

		void Set(string property, float value)
		{
			switch (property)
			{
				case "x": _target.x = value; break;
				case "y": _target.y = value; break;
				case "scaleX": _target.scaleX = value; break;
				case "scaleY": _target.scaleY = value; break;
				case "alpha": _target.alpha = value; break;
				case "rotation": _target.rotation = value; break;
				default: if (_target is MovieClip) ((MovieClip)_target).gotoAndStop((int)Math.Round(value)); break;
			}
		}

		void Send(string which, bool withParams)
		{
			GameObject go = _table["on" + which + "GameObject"] as GameObject;
			string method = _table["on" + which + "GameMethod"] as string;
			if (go == null || method == null) return;
			if (withParams && _table.ContainsKey("onCompleteGameObjectParams")) go.SendMessage(method, _table["onCompleteGameObjectParams"]);
			else go.SendMessage(method);
		}

		static float Ease(string transition, float t)
		{
			return transition == "easeOutQuad" ? t * (2 - t) : t;
		}

		// Returns true once the tween has ended.
		bool Step(float dt)
		{
			_elapsed += dt;
			float delay = Number("delay");
			if (_elapsed < delay) return false;
			if (!_started)
			{
				_started = true;
				foreach (string p in _properties) if (_table.ContainsKey(p)) _from[p] = Get(p);
				Send("Start", false);
			}
			float time = Number("time");
			float t = time <= 0 ? 1 : Math.Min(1, (_elapsed - delay) / time);
			float eased = Ease(_table["transition"] as string, t);
			foreach (KeyValuePair<string, float> p in _from) Set(p.Key, p.Value + (Number(p.Key) - p.Value) * eased);
			Send("Update", false);
			return t >= 1;
		}

		internal static void update(float dt)
		{
			foreach (Tweener tween in tweens.ToArray())
			{
				if (!tweens.Contains(tween)) continue;
				if (tween.Step(dt))
				{
					tweens.Remove(tween);
					tween.Send("Complete", true);
				}
			}
		}
	}
}
