// Stand-in for Unity 4's UnityEngine value types and plain holders (Color, Vector2, Vector3,
// Quaternion, Rect, Camera, Light, Renderer, Material, Shader, Texture, Mesh, MeshFilter,
// Animation, ParticleSystem, GUISkin): they keep what the scripts set and draw nothing.
namespace UnityEngine
{
	public struct Color
	{
		public float r, g, b, a;

		public Color(float r, float g, float b) : this(r, g, b, 1f)
		{
		}

		public Color(float r, float g, float b, float a)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public static Color white { get { return new Color(1f, 1f, 1f); } }
		public static Color red { get { return new Color(1f, 0f, 0f); } }
		public static Color green { get { return new Color(0f, 1f, 0f); } }
		public static Color cyan { get { return new Color(0f, 1f, 1f); } }
		public static Color magenta { get { return new Color(1f, 0f, 1f); } }
		public static Color yellow { get { return new Color(1f, 0.92f, 0.016f); } }

		public override string ToString()
		{
			return string.Format(System.Globalization.CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
		}
	}

	public struct Vector2
	{
		public float x, y;

		public Vector2(float x, float y)
		{
			this.x = x;
			this.y = y;
		}
	}

	public struct Vector3
	{
		public float x, y, z;

		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }

		public static Vector3 operator +(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		}

		public static Vector3 operator -(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		}

		public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
		{
			// t is not clamped here, so values outside 0 to 1 extrapolate. Unity's Vector3.Lerp
			// clamps t to that range.
			return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
		}
	}

	public struct Quaternion
	{
		public float x, y, z, w;

		public static Quaternion identity { get { return new Quaternion { w = 1f }; } }
	}

	public struct Rect
	{
		public float x, y, width, height;

		public Rect(float x, float y, float width, float height)
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}
	}

	public class Camera : Behaviour
	{
	}

	public class Light : Behaviour
	{
	}

	public class Texture : Object
	{
	}

	public class Mesh : Object
	{
	}

	public class Shader : Object
	{
		public static Shader Find(string name)
		{
			// Any name gives a new shader here. Unity returns null for a shader it cannot find.
			return new Shader { name = name };
		}
	}

	public class Material : Object
	{
		public Shader shader;
		public Texture mainTexture;
		public Color color = Color.white;
	}

	public class Renderer : Component
	{
		Material _material;

		public bool enabled = true;

		public Material material
		{
			get { return _material ?? (_material = new Material()); }
			set { _material = value; }
		}
	}

	public class MeshFilter : Component
	{
		public Mesh mesh;
	}

	public class AnimationClip : Object
	{
		public float length;
	}

	public class Animation : Behaviour
	{
		public AnimationClip clip;
		public bool playAutomatically = true;

		public bool Play()
		{
			// Nothing plays here, and true is returned even with no clip. Unity returns false when
			// there is no animation to play.
			return true;
		}

		public void Stop()
		{
		}
	}

	public class ParticleSystem : Component
	{
		public bool enableEmission = true;

		public void Play()
		{
		}

		public void Stop()
		{
		}
	}

	public class GUIStyleState
	{
	}

	public class GUIStyle
	{
		public GUIStyleState normal = new GUIStyleState();
		public GUIStyleState hover = new GUIStyleState();
		public GUIStyleState active = new GUIStyleState();
	}

	public class GUISkin : Object
	{
		public GUIStyle button = new GUIStyle();
	}
}
