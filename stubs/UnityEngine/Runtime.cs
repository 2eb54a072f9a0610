// Stand-in for Unity 4's UnityEngine runtime services: Time, Input, Screen, Application, Resources,
// Debug, Random, Mathf and the immediate-mode GUI. Input, the GUI's clicks and the frames come from
// the host (player/); the GUI drawn is kept for the host's screen print.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime { get { return 1f / 30f; } }
		public static float time { get; internal set; }
	}

	public enum KeyCode { U, F2, RightShift, LeftShift, RightControl, LeftControl }

	public static class Input
	{
		internal static HashSet<KeyCode> held = new HashSet<KeyCode>();
		internal static HashSet<KeyCode> released = new HashSet<KeyCode>();
		internal static bool mouseUp;

		public static bool GetKey(KeyCode key)
		{
			return held.Contains(key);
		}

		public static bool GetKeyUp(KeyCode key)
		{
			return released.Contains(key);
		}

		public static bool GetMouseButtonUp(int button)
		{
			return button == 0 && mouseUp;
		}

		// Keys held in a frame are released in the next one.
		internal static void EndFrame()
		{
			released = held;
			held = new HashSet<KeyCode>();
			mouseUp = false;
		}

		internal static void Clear()
		{
			held.Clear();
			released.Clear();
			mouseUp = false;
		}
	}

	public static class Screen
	{
		public static int width { get { return 800; } }
		public static int height { get { return 600; } }
		public static bool fullScreen { get; set; }
	}

	public sealed class AsyncOperation
	{
		internal string level;
		internal int frames;

		public float progress { get; private set; }
		public bool isDone { get; private set; }

		// Loading takes four frames; the level is built and wakes in the last one.
		internal void Tick()
		{
			frames++;
			progress = Math.Min(1f, frames / 4f);
			if (frames < 4) return;
			Engine.loadings.Remove(this);
			Engine.Load(level);
			isDone = true;
		}
	}

	public static class Application
	{
		public static bool isEditor { get { return false; } }

		// data/ lies beside the player's build, as a built player's data folder does.
		public static string dataPath { get { return Path.Combine(AppContext.BaseDirectory, "data"); } }

		public static string persistentDataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
				if (string.IsNullOrEmpty(path)) path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Game");
				Directory.CreateDirectory(path);
				return path;
			}
		}

		public static void Quit()
		{
			Engine.quit = true;
		}

		// Stands in for the scene files: the start registers how each level is built.
		public static void RegisterLevel(string name, Action build)
		{
			Engine.levels[name] = build;
		}

		// Keeps a template out of the scene, as a prefab is: not found and not run until copied.
		public static void RegisterPrefab(GameObject prefab)
		{
			prefab.isPrefab = true;
		}

		public static void LoadLevel(string name)
		{
			Engine.Load(name);
		}

		public static AsyncOperation LoadLevelAdditiveAsync(string name)
		{
			AsyncOperation op = new AsyncOperation { level = name };
			Engine.loadings.Add(op);
			return op;
		}
	}

	public static class Resources
	{
		// One clip per file of data/Resources/<path>, named by the file without its extension.
		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			List<Object> found = new List<Object>();
			string folder = Path.Combine(Application.dataPath, "Resources", path);
			if (!Directory.Exists(folder)) return found.ToArray();
			string[] files = Directory.GetFiles(folder);
			Array.Sort(files, StringComparer.Ordinal);
			foreach (string file in files)
			{
				found.Add(new AudioClip { name = Path.GetFileNameWithoutExtension(file) });
			}
			return found.ToArray();
		}
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Engine.Print("[log] " + message);
		}

		public static void LogError(object message)
		{
			Engine.Print("[error] " + message);
		}

		public static void LogError(object message, Object context)
		{
			LogError(message);
		}
	}

	public static class Random
	{
		static System.Random _random = new System.Random();

		// The upper bound is excluded, as Unity's integer Range does.
		public static int Range(int min, int max)
		{
			return max <= min ? min : _random.Next(min, max);
		}
	}

	public static class Mathf
	{
		public static float Ceil(float f)
		{
			return (float)Math.Ceiling(f);
		}
	}

	public static class GUI
	{
		public static Color backgroundColor = Color.white;
		public static Color contentColor = Color.white;
		public static GUISkin skin;

		internal static string pressed;
		internal static List<string> drawing = new List<string>();
		internal static List<string> drawn = new List<string>();

		// True in the frame after the host clicked a button with this label.
		public static bool Button(Rect position, string text)
		{
			drawing.Add("button \"" + text + "\"");
			return pressed != null && pressed == text;
		}

		public static string TextArea(Rect position, string text, int maxLength)
		{
			drawing.Add("text area \"" + text + "\"");
			return text;
		}

		internal static void BeginFrame()
		{
			drawing = new List<string>();
		}

		internal static void EndFrame()
		{
			drawn = drawing;
			pressed = null;
		}

		internal static void Clear()
		{
			drawing.Clear();
			drawn.Clear();
			pressed = null;
		}
	}
}
