// Stand-in for uniSWF's pumpkin.display and pumpkin.text: the display list, MovieClips and text
// fields. No SWF is read (the art is missing): a clip made from a linkage is a blank placeholder
// symbol of 100 frames, whose children come into being the first time the code asks for them by
// name, as the type asked for.
using System;
using System.Collections.Generic;
using pumpkin.events;
using UnityEngine;

namespace pumpkin.display
{
	public class DisplayObject : EventDispatcher
	{
		public string name = "";
		public float x, y, rotation;
		public float scaleX = 1, scaleY = 1, alpha = 1;
		public bool visible = true;
		public bool mouseEnabled = true;
		public bool mouseChildrenEnabled = true;

		public DisplayObjectContainer parent { get; internal set; }

		public virtual float width { get { return 100 * scaleX; } }
		public virtual float height { get { return 100 * scaleY; } }

		public Vector2 localToGlobal(Vector2 point)
		{
			for (DisplayObject o = this; o != null; o = o.parent)
			{
				point = new Vector2(point.x * o.scaleX + o.x, point.y * o.scaleY + o.y);
			}
			return point;
		}
	}

	public class DisplayObjectContainer : DisplayObject
	{
		internal readonly List<DisplayObject> children = new List<DisplayObject>();

		// A placeholder symbol makes the children the code asks for; a plain container doesn't.
		internal bool symbol;

		public int numChildren { get { return children.Count; } }

		public DisplayObject addChild(DisplayObject child)
		{
			if (child.parent != null) child.parent.removeChild(child);
			children.Add(child);
			child.parent = this;
			return child;
		}

		public DisplayObject removeChild(DisplayObject child)
		{
			if (child == null || !children.Remove(child)) throw new ArgumentException("The supplied DisplayObject must be a child of the caller.");
			child.parent = null;
			return child;
		}

		public DisplayObject removeChildAt(int index)
		{
			return removeChild(children[index]);
		}

		public T getChildByName<T>(string name) where T : DisplayObject
		{
			foreach (DisplayObject child in children)
			{
				if (child.name == name) return child as T;
			}
			if (!symbol) return null;
			T made = (T)Activator.CreateInstance(typeof(T));
			made.name = name;
			DisplayObjectContainer container = made as DisplayObjectContainer;
			if (container != null) container.symbol = true;
			addChild(made);
			return made;
		}
	}

	public class MovieClip : DisplayObjectContainer
	{
		int _currentFrame = 1;
		internal string label;
		internal int frames = 100;
		internal bool playing = true;

		// The clip's own drawing: what the mouse hits when it is over the clip.
		internal readonly DisplayObject drawing;

		static int _instances;

		// A plain container is named as Flash names an unnamed instance.
		public MovieClip()
		{
			name = "instance" + (++_instances);
			drawing = new DisplayObject { parent = this };
		}

		public MovieClip(string linkage) : this()
		{
			name = linkage.Substring(linkage.LastIndexOf(':') + 1);
			symbol = true;
			frames = pumpkin.swf.Library.Frames(name);
		}

		public int currentFrame { get { return _currentFrame; } }
		public int totalFrames { get { return symbol ? frames : 1; } }
		public bool isPlaying { get { return playing; } }

		public void gotoAndStop(int frame)
		{
			_currentFrame = Math.Max(1, Math.Min(totalFrames, frame));
			label = null;
			playing = false;
		}

		public void gotoAndStop(string label)
		{
			this.label = label;
			playing = false;
		}

		public void gotoAndPlay(int frame)
		{
			gotoAndStop(frame);
			playing = true;
		}

		public void play()
		{
			playing = true;
		}

		public void stop()
		{
			playing = false;
		}

		internal void nextFrame()
		{
			_currentFrame = _currentFrame >= totalFrames ? 1 : _currentFrame + 1;
		}
	}

	public class Stage : DisplayObjectContainer
	{
		public DisplayObject focus;
	}
}

namespace pumpkin.text
{
	public class TextFormat
	{
		public Color color = new Color(0, 0, 0);
	}

	public class TextField : pumpkin.display.DisplayObject
	{
		string _text = "";

		public TextFormat textFormat = new TextFormat();

		public string text { get { return _text; } set { _text = value ?? ""; } }

		// A placeholder field does not wrap: its lines are those of its text.
		public float numLines { get { return _text.Split('\n').Length; } }

		public override float height { get { return numLines * 20 * scaleY; } }
	}
}

namespace pumpkin.swf
{
	// The SWF files the linkages name are missing; every linkage gives a blank symbol of 100
	// frames, but for the goal effect, whose 51 frames the HUD plays to their end.
	internal static class Library
	{
		internal static int Frames(string symbol)
		{
			return symbol == "Hud_Goal_FX" ? 51 : 100;
		}
	}
}
