// The host: runs the engine stand-in on the start's levels and feeds it the player's typed input,
// one command a line (click, over, out, move PATH; type TEXT; keys K...; button LABEL;
// enable/disable NAME; wait SECONDS; show). It prints the log, the sounds, the requests and, on
// show, the screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using pumpkin.display;
using pumpkin.events;
using pumpkin.text;
using UnityEngine;

public static class Player
{
	public static void Main(string[] args)
	{
		Start();
		string line;
		while (!Engine.quit && (line = Console.ReadLine()) != null) Run(line);
	}

	// Where the log, sounds, requests and screen go; the console by default.
	public static Action<string> Output { set { Engine.output = value; } }

	public static bool Quit { get { return Engine.quit; } }

	public static void Start()
	{
		Engine.Reset();
		Levels.Register();
		Application.LoadLevel("Loading");
	}

	public static void Run(string line)
	{
		string[] words = line.Trim().Split(new char[] { ' ' }, 2);
		string arg = words.Length > 1 ? words[1].Trim() : "";
		switch (words[0])
		{
			case "click":
				Mouse(MouseEvent.CLICK, arg);
				Input.mouseUp = true;
				break;
			case "over": Mouse(MouseEvent.MOUSE_ENTER, arg); break;
			case "out": Mouse(MouseEvent.MOUSE_LEAVE, arg); break;
			case "move": Mouse(MouseEvent.MOUSE_MOVE, arg); break;
			case "type": Type(arg); break;
			case "keys":
				foreach (string key in arg.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
				{
					Input.held.Add((KeyCode)Enum.Parse(typeof(KeyCode), key));
				}
				Engine.Frame();
				break;
			case "button": GUI.pressed = arg; break;
			case "enable": Tick(arg, true); break;
			case "disable": Tick(arg, false); break;
			case "wait":
				int frames = (int)Math.Round(double.Parse(arg, CultureInfo.InvariantCulture) * 30);
				for (int i = 1; i < frames && !Engine.quit; i++) Engine.Frame();
				break;
			case "show": Show(); break;
			default: Engine.Print("[host] unknown command: " + line); break;
		}
		if (!Engine.quit) Engine.Frame();
	}

	static Stage stage { get { return MovieClipOverlayCameraBehaviour.instance == null ? null : MovieClipOverlayCameraBehaviour.instance.stage; } }

	// The display object at a path of names from the stage down, among those that exist.
	public static DisplayObject Find(string path)
	{
		DisplayObject found = stage;
		foreach (string name in path.Split('/'))
		{
			DisplayObjectContainer container = found as DisplayObjectContainer;
			found = null;
			if (container == null) break;
			foreach (DisplayObject child in container.children) if (child.name == name) { found = child; break; }
		}
		return found;
	}

	// The hit goes to the clip's own drawing, or to the outermost ancestor that keeps its
	// children from the mouse; it bubbles up to the stage.
	static void Mouse(string type, string path)
	{
		DisplayObject obj = Find(path);
		if (obj == null)
		{
			Engine.Print("[host] nothing at " + path);
			return;
		}
		DisplayObject drawing = obj is MovieClip ? ((MovieClip)obj).drawing : obj;
		DisplayObject target = drawing;
		for (DisplayObject o = obj; o != null; o = o.parent) if (!o.mouseChildrenEnabled) target = o;
		DisplayObject owner = target == drawing ? obj : target;
		bool hit = owner.mouseEnabled;
		for (DisplayObject o = owner; o != null; o = o.parent) hit &= o.visible;
		if (!hit)
		{
			Engine.Print("[host] " + path + " can't be hit");
			return;
		}
		Vector2 at = obj.localToGlobal(new Vector2(0, 0));
		MouseEvent e = new MouseEvent(type) { target = target, stageX = at.x, stageY = at.y };
		for (DisplayObject o = target; o != null; o = o.parent) o.notify(e);
	}

	static void Type(string text)
	{
		TextField field = stage == null ? null : stage.focus as TextField;
		if (field == null)
		{
			Engine.Print("[host] no text field has the focus");
			return;
		}
		field.text += text;
		field.notify(new CEvent(CEvent.CHANGED) { target = field });
	}

	static void Tick(string name, bool enabled)
	{
		GameObject game = GameObject.Find("Game");
		foreach (Component c in game.components)
		{
			if (c.GetType().Name == name && c is Behaviour) ((Behaviour)c).enabled = enabled;
		}
	}

	static void Show()
	{
		Engine.Print("[screen]");
		if (stage != null) foreach (DisplayObject child in stage.children) Show(child, child.name);
		foreach (string drawn in GUI.drawn) Engine.Print("  gui " + drawn);
		foreach (GameObject go in Engine.objects)
		{
			Renderer r = go.GetComponent<Renderer>();
			if (r != null && r.enabled && r.material.color.a > 0 && go.inScene && go.activeInHierarchy)
			{
				string path = go.name;
				for (Transform t = go.transform.parent; t != null; t = t.parent) path = t.name + "/" + path;
				Engine.Print("  object " + path + Alpha(r.material.color.a));
			}
		}
	}

	static void Show(DisplayObject o, string path)
	{
		if (!o.visible) return;
		string line = "  " + path;
		MovieClip clip = o as MovieClip;
		if (clip != null) line += " [frame " + clip.currentFrame + "/" + clip.totalFrames + (clip.label != null ? " " + clip.label : "") + "]";
		TextField field = o as TextField;
		if (field != null)
		{
			line += " \"" + field.text.Replace("\n", "\\n") + "\"";
			Color c = field.textFormat.color;
			if (c.r + c.g + c.b > 0) line += " " + c;
		}
		Engine.Print(line + Alpha(o.alpha));
		DisplayObjectContainer container = o as DisplayObjectContainer;
		if (container != null) foreach (DisplayObject child in container.children) Show(child, path + "/" + child.name);
	}

	static string Alpha(float alpha)
	{
		return alpha < 1 ? " alpha " + alpha.ToString("0.##", CultureInfo.InvariantCulture) : "";
	}
}
