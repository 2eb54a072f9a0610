// Stand-in for Unity 4's player loop: the scene, the scripts' lifecycle in Unity's order (Awake,
// Start, Update, Invoke, coroutines, OnGUI), messages, Instantiate and Destroy. The host (player/)
// feeds it input and runs its frames; nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Player")]

namespace UnityEngine
{
	internal static class Engine
	{
		internal class Invocation
		{
			public MonoBehaviour owner;
			public string method;
			public float at;
		}

		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<Object> destroyQueue = new List<Object>();
		internal static List<Invocation> invokes = new List<Invocation>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		internal static Dictionary<string, Action> levels = new Dictionary<string, Action>();
		internal static List<AsyncOperation> loadings = new List<AsyncOperation>();
		internal static Action<string> output = Console.WriteLine;
		internal static int frame;
		internal static bool loading;
		internal static bool quit;
		static readonly List<Component> _toAwake = new List<Component>();
		static readonly Dictionary<string, MethodInfo> _methods = new Dictionary<string, MethodInfo>();

		internal static void Print(string line)
		{
			output(line);
		}

		internal static void Reset()
		{
			objects.Clear();
			destroyQueue.Clear();
			invokes.Clear();
			coroutines.Clear();
			loadings.Clear();
			_toAwake.Clear();
			frame = 0;
			quit = false;
			Time.time = 0;
			Input.Clear();
			GUI.Clear();
			Screen.fullScreen = false;
		}

		// Builds a registered level: its objects wake together once all of them are set up, as
		// when Unity loads a scene file.
		internal static void Load(string name)
		{
			loading = true;
			try
			{
				levels[name]();
			}
			finally
			{
				loading = false;
			}
			List<Component> pending = new List<Component>(_toAwake);
			_toAwake.Clear();
			foreach (Component c in pending) Awake(c);
		}

		internal static void Added(Component c)
		{
			if (loading) _toAwake.Add(c);
			else Awake(c);
		}

		static void Awake(Component c)
		{
			if (c.awoken || !c.gameObject.inScene || !c.gameObject.activeInHierarchy) return;
			c.awoken = true;
			if (c is MonoBehaviour) Call(c, "Awake");
		}

		internal static void AwakeTree(GameObject go)
		{
			if (loading) return;
			foreach (Component c in go.transform.GetComponentsInChildren<Component>()) Awake(c);
		}

		internal static MethodInfo FindMethod(Type type, string name, int parameters)
		{
			string key = type.FullName + "." + name + "/" + parameters;
			MethodInfo found;
			if (_methods.TryGetValue(key, out found)) return found;
			for (Type t = type; t != null && found == null; t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name == name && (parameters < 0 || m.GetParameters().Length == parameters))
					{
						found = m;
						break;
					}
				}
			}
			_methods[key] = found;
			return found;
		}

		// Runs a script's callback; an exception it throws is printed and the frame goes on.
		internal static object Call(Component c, string name)
		{
			MethodInfo m = FindMethod(c.GetType(), name, 0);
			return m == null ? null : Invoke(c, m, null);
		}

		internal static object Invoke(object target, MethodInfo m, object[] args)
		{
			try
			{
				object result = m.Invoke(target, args);
				if (result is IEnumerator && target is MonoBehaviour) StartCoroutine((MonoBehaviour)target, (IEnumerator)result);
				return result;
			}
			catch (TargetInvocationException e)
			{
				PrintException(e.InnerException);
				return null;
			}
		}

		internal static void PrintException(Exception e)
		{
			Print("[exception] " + e.GetType().Name + ": " + e.Message + " " + FirstFrame(e));
		}

		static string FirstFrame(Exception e)
		{
			string trace = e.StackTrace ?? "";
			int end = trace.IndexOf('\n');
			return (end < 0 ? trace : trace.Substring(0, end)).Trim();
		}

		internal static void SendMessage(GameObject go, string name, object value, bool hasValue, SendMessageOptions options)
		{
			bool received = false;
			foreach (Component c in go.components.ToArray())
			{
				if (!(c is MonoBehaviour) || c.destroyed) continue;
				MethodInfo m = FindMethod(c.GetType(), name, hasValue ? 1 : 0) ?? FindMethod(c.GetType(), name, hasValue ? 0 : 1);
				if (m == null) continue;
				received = true;
				if (m.GetParameters().Length == 1 && !hasValue)
				{
					Debug.LogError("Failed to call function " + name + " of class " + c.GetType().Name + ": it requires 1 parameter.");
					continue;
				}
				Invoke(c, m, m.GetParameters().Length == 1 ? new object[] { value } : null);
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + name + " has no receiver!");
			}
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine co = new Coroutine { owner = owner, routine = routine };
			coroutines.Add(co);
			Step(co);
			return co;
		}

		static void Step(Coroutine co)
		{
			try
			{
				if (!co.routine.MoveNext())
				{
					co.done = true;
					return;
				}
			}
			catch (Exception e)
			{
				co.done = true;
				PrintException(e);
				return;
			}
			co.waitFor = co.routine.Current;
			co.frame = frame;
			if (co.waitFor is WaitForSeconds) co.resumeAt = Time.time + ((WaitForSeconds)co.waitFor).seconds;
		}

		static bool Ready(Coroutine co)
		{
			if (co.waitFor is WaitForSeconds) return Time.time >= co.resumeAt - 0.0001f;
			// A yielded WWW blocks here until its request ends, and the coroutine resumes in that
			// same frame; Unity instead polls the request over later frames without blocking.
			if (co.waitFor is WWW)
			{
				((WWW)co.waitFor).Wait();
				return true;
			}
			// Any other yielded value, a Coroutine from StartCoroutine included, resumes on the
			// next frame here; Unity waits for a yielded Coroutine to finish first.
			return frame > co.frame;
		}

		static bool Alive(Component c)
		{
			return !c.destroyed && c.gameObject.inScene && c.gameObject.activeInHierarchy;
		}

		static bool Running(MonoBehaviour b)
		{
			return b.awoken && b.enabled && Alive(b);
		}

		static List<MonoBehaviour> Behaviours()
		{
			List<MonoBehaviour> all = new List<MonoBehaviour>();
			foreach (GameObject go in objects.ToArray())
			{
				foreach (Component c in go.components) if (c is MonoBehaviour && Running((MonoBehaviour)c)) all.Add((MonoBehaviour)c);
			}
			return all;
		}

		// One frame of the player loop.
		internal static void Frame()
		{
			frame++;
			Time.time += Time.deltaTime;

			foreach (AsyncOperation op in loadings.ToArray()) op.Tick();

			List<MonoBehaviour> behaviours = Behaviours();
			foreach (MonoBehaviour b in behaviours)
			{
				if (!b.started && Running(b))
				{
					b.started = true;
					Call(b, "Start");
				}
			}
			foreach (MonoBehaviour b in behaviours) if (Running(b)) Call(b, "Update");

			foreach (Invocation inv in invokes.ToArray())
			{
				if (Time.time < inv.at - 0.0001f) continue;
				invokes.Remove(inv);
				if (Alive(inv.owner)) Call(inv.owner, inv.method);
			}

			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.done || !Alive(co.owner)) co.done = true;
				else if (Ready(co)) Step(co);
			}
			coroutines.RemoveAll(co => co.done);

			GUI.BeginFrame();
			foreach (MonoBehaviour b in Behaviours()) Call(b, "OnGUI");
			GUI.EndFrame();
			Input.EndFrame();

			foreach (Object o in destroyQueue.ToArray())
			{
				if (o is GameObject) MarkDestroyed((GameObject)o);
				o.destroyed = true;
			}
			destroyQueue.Clear();
			objects.RemoveAll(go => go.destroyed);
			foreach (GameObject go in objects) go.components.RemoveAll(c => c.destroyed);
		}

		static void MarkDestroyed(GameObject go)
		{
			go.destroyed = true;
			foreach (Component c in go.components) c.destroyed = true;
			foreach (Transform child in go.transform.children) MarkDestroyed(child.gameObject);
		}

		// Copies a prefab's hierarchy and its components' fields; references to objects inside
		// the prefab point at their copies. The copy is in the scene and wakes.
		internal static GameObject Instantiate(GameObject original)
		{
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy = CopyTree(original, map);
			foreach (KeyValuePair<Object, Object> pair in map)
			{
				if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map);
			}
			copy.name = original.name + "(Clone)";
			AwakeTree(copy);
			return copy;
		}

		static GameObject CopyTree(GameObject original, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(original.name);
			copy.activeSelf = original.activeSelf;
			copy.transform.localPosition = original.transform.localPosition;
			copy.transform.rotation = original.transform.rotation;
			map[original] = copy;
			map[original.transform] = copy.transform;
			foreach (Component c in original.components)
			{
				if (c is Transform) continue;
				Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
				cc.gameObject = copy;
				copy.components.Add(cc);
				map[c] = cc;
			}
			foreach (Transform child in original.transform.children)
			{
				CopyTree(child.gameObject, map).transform.parent = copy.transform;
			}
			return copy;
		}

		static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
		{
			for (Type t = from.GetType(); t != typeof(Component) && t != null; t = t.BaseType)
			{
				// Every instance field is copied, private and non-serialized ones included, and
				// only direct references and arrays are pointed at their copies, so a List is
				// shared with the prefab; Unity copies only serialized fields and gives the clone
				// its own lists with remapped references.
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					f.SetValue(to, Remap(f.GetValue(from), map));
				}
			}
		}

		static object Remap(object value, Dictionary<Object, Object> map)
		{
			Object o = value as Object;
			if (o != null && map.ContainsKey(o)) return map[o];
			Array array = value as Array;
			if (array != null && typeof(Object).IsAssignableFrom(array.GetType().GetElementType()))
			{
				Array copy = (Array)array.Clone();
				for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
				return copy;
			}
			return value;
		}
	}
}
