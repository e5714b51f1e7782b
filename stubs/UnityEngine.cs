// Stand-in for the Unity engine (UnityEngine): not Unity, and no part of it. It holds only the
// members the game's scripts call, enough to run them headless: a frame loop with fixed 1/60 s
// steps, coroutines, invokes, objects that compare equal to null once destroyed, an orthographic
// camera, file-backed PlayerPrefs and Resources read from the Resources folder beside the program.
// Nothing is drawn and no sound is played.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal static readonly HashSet<Object> live = new HashSet<Object>();
		internal bool destroyed;
		string objectName;

		public Object() { live.Add(this); }

		public virtual string name { get { return objectName; } set { objectName = value; } }

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = ReferenceEquals(a, null) || a.destroyed;
			bool bNull = ReferenceEquals(b, null) || b.destroyed;
			if (aNull || bNull) return aNull && bNull;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return o is Object other ? this == other : o == null && destroyed; }
		public override int GetHashCode() { return base.GetHashCode(); }

		/// <summary>Clones a GameObject, or the GameObject of a Component, and returns the same kind it was given.</summary>
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			GameObject source = original is Component c ? c.gameObject : (GameObject)original;
			GameObject copy = source.Clone();
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			if (original is Component) return copy.GetComponent(original.GetType());
			return copy;
		}

		public static void Destroy(Object obj) { Destroy(obj, 0f); }

		public static void Destroy(Object obj, float t)
		{
			if (obj == null) return;
			if (t > 0) { Host.delayed.Add(new KeyValuePair<float, Object>(Time.time + t, obj)); return; }
			// A zero delay destroys at once here. Unity delays the destruction until after the
			// current Update loop.
			obj.DestroyNow();
		}

		internal virtual void DestroyNow()
		{
			destroyed = true;
			live.Remove(this);
		}
	}

	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();

		public GameObject(string name)
		{
			this.name = name;
			AddComponent(typeof(Transform));
		}

		GameObject(bool bare) { }

		public Transform transform { get { return (Transform)components[0]; } }
		public Renderer renderer { get { return GetComponent(typeof(Renderer)) as Renderer; } }
		public Camera camera { get { return GetComponent(typeof(Camera)) as Camera; } }

		public Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type);
			c.gameObject = this;
			components.Add(c);
			if (c is MonoBehaviour b) Host.behaviours.Add(b);
			return c;
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			return components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);
		}

		/// <summary>A copy with copies of the components; the game clones objects without children.</summary>
		internal GameObject Clone()
		{
			GameObject copy = new GameObject(true);
			copy.name = name + "(Clone)";
			foreach (Component c in components)
			{
				Component cc = c.CloneComponent();
				cc.gameObject = copy;
				copy.components.Add(cc);
				if (cc is MonoBehaviour b) Host.behaviours.Add(b);
			}
			return copy;
		}

		internal override void DestroyNow()
		{
			if (destroyed) return;
			base.DestroyNow();
			foreach (Transform child in transform.children.ToList()) child.gameObject.DestroyNow();
			transform.SetParentRaw(null);
			foreach (Component c in components) c.DestroyNow();
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;
		public Transform transform { get { return gameObject.transform; } }
		public Renderer renderer { get { return gameObject.renderer; } }
		public Camera camera { get { return gameObject.camera; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

		internal virtual Component CloneComponent()
		{
			Component c = (Component)MemberwiseClone();
			c.destroyed = false;
			live.Add(c);
			return c;
		}

		internal override void DestroyNow()
		{
			base.DestroyNow();
			if (gameObject != null && !gameObject.destroyed && !(this is Transform)) gameObject.components.Remove(this);
		}
	}

	/// <summary>Position, scale and rotation of an object. Children follow their parent's moves.</summary>
	public class Transform : Component
	{
		internal List<Transform> children = new List<Transform>();
		Transform parentTransform;
		Vector3 localPos;
		public Vector3 localScale = new Vector3(1, 1, 1);
		public Quaternion rotation = Quaternion.identity;

		public Vector3 position
		{
			// Only parent positions are added. Unity also applies the parent's rotation and scale.
			get { return parentTransform == null ? localPos : parentTransform.position + localPos; }
			set { localPos = parentTransform == null ? value : value - parentTransform.position; }
		}

		public Vector3 localPosition { get { return localPos; } set { localPos = value; } }

		/// <summary>Setting the parent keeps the world position, as in Unity.</summary>
		public Transform parent
		{
			get { return parentTransform; }
			set
			{
				Vector3 world = position;
				SetParentRaw(value);
				position = world;
			}
		}

		internal void SetParentRaw(Transform p)
		{
			if (parentTransform != null) parentTransform.children.Remove(this);
			parentTransform = p;
			if (p != null) p.children.Add(this);
		}

		public void Rotate(Vector3 eulerAngles)
		{
			rotation = rotation * Quaternion.Euler(eulerAngles.x, eulerAngles.y, eulerAngles.z);
		}

		internal override Component CloneComponent()
		{
			Transform t = (Transform)base.CloneComponent();
			// The copy gets no children. Unity's Instantiate copies the whole hierarchy.
			t.children = new List<Transform>();
			return t;
		}
	}

	/// <summary>A script: Start, Update and OnGUI are called by the frame loop; coroutines and invokes run on it.</summary>
	public class MonoBehaviour : Component
	{
		internal bool started;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Coroutine co = new Coroutine(this, routine);
			Host.coroutines.Add(co);
			co.Step();
			return co;
		}

		public Coroutine StartCoroutine_Auto(IEnumerator routine) { return StartCoroutine(routine); }

		public void StopAllCoroutines()
		{
			foreach (Coroutine co in Host.coroutines) if (co.owner == this) co.done = true;
		}

		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			MethodInfo m = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			Host.invokes.Add(new Host.Invoke { owner = this, name = methodName, method = m, next = Time.time + time, rate = repeatRate });
		}

		public void CancelInvoke(string methodName)
		{
			foreach (Host.Invoke i in Host.invokes) if (i.owner == this && i.name == methodName) i.cancelled = true;
		}
	}

	public class Coroutine
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal bool done;
		object waitFor;
		int yieldFrame;
		float resumeTime;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; this.routine = routine; }

		internal bool Ready()
		{
			if (Host.frameCount <= yieldFrame) return false;
			if (waitFor is WaitForSeconds) return Time.time >= resumeTime;
			if (waitFor is Coroutine co) return co.done;
			// Any other yielded value resumes on the next frame, including WaitForFixedUpdate.
			// Unity resumes WaitForFixedUpdate after the next physics step.
			return true;
		}

		internal void Step()
		{
			if (!routine.MoveNext()) { done = true; return; }
			waitFor = routine.Current;
			yieldFrame = Host.frameCount;
			if (waitFor is WaitForSeconds w) resumeTime = Time.time + w.seconds;
		}
	}

	public sealed class WaitForSeconds
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForFixedUpdate { }

	/// <summary>The host's part of the engine: runs frames, and holds what a frame walks through.</summary>
	public static class Host
	{
		internal class Invoke
		{
			public MonoBehaviour owner;
			public string name;
			public MethodInfo method;
			public float next;
			public float rate;
			public bool cancelled;
		}

		public const float FrameTime = 1f / 60f;
		internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		internal static List<Invoke> invokes = new List<Invoke>();
		internal static List<KeyValuePair<float, Object>> delayed = new List<KeyValuePair<float, Object>>();
		internal static int frameCount;
		/// <summary>True once Application.Quit has been called.</summary>
		public static bool quit;

		/// <summary>Clears every object, script and timer, so that a new scene can be built.</summary>
		public static void Reset()
		{
			Object.live.Clear();
			behaviours.Clear();
			coroutines.Clear();
			invokes.Clear();
			delayed.Clear();
			frameCount = 0;
			quit = false;
			Time.time = 0;
			Time.timeScale = 1;
			Camera.main = null;
			Input.Reset();
			Resources.cache.Clear();
		}

		static void Call(MonoBehaviour b, string method)
		{
			MethodInfo m = b.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			if (m != null) Call(b, m);
		}

		/// <summary>Calls the method and lets its exception through as itself.</summary>
		static void Call(MonoBehaviour b, MethodInfo m)
		{
			try { m.Invoke(b, null); }
			catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
		}

		/// <summary>Runs one frame: time, Start, Update, OnGUI, then due invokes, coroutines and delayed destroys.</summary>
		public static void Frame()
		{
			frameCount++;
			Time.deltaTime = FrameTime * Time.timeScale;
			Time.time += Time.deltaTime;
			foreach (MonoBehaviour b in behaviours.ToList())
			{
				if (b.destroyed || b.started) continue;
				b.started = true;
				Call(b, "Start");
			}
			foreach (MonoBehaviour b in behaviours.ToList()) if (!b.destroyed && b.started && !quit) Call(b, "Update");
			// OnGUI runs once per frame here. Unity calls it several times per frame, once for
			// each GUI event.
			foreach (MonoBehaviour b in behaviours.ToList()) if (!b.destroyed && b.started && !quit) Call(b, "OnGUI");
			foreach (Invoke i in invokes.ToList())
			{
				while (!quit && !i.cancelled && !i.owner.destroyed && Time.time >= i.next)
				{
					i.next += i.rate > 0 ? i.rate : float.PositiveInfinity;
					Call(i.owner, i.method);
				}
			}
			invokes.RemoveAll(i => i.cancelled || i.owner.destroyed);
			foreach (Coroutine co in coroutines.ToList())
			{
				if (quit) break;
				if (co.done || co.owner.destroyed || !co.Ready()) continue;
				co.Step();
			}
			coroutines.RemoveAll(c => c.done || c.owner.destroyed);
			foreach (var d in delayed.Where(d => d.Key <= Time.time).ToList())
			{
				delayed.Remove(d);
				Object.Destroy(d.Value);
			}
			behaviours.RemoveAll(b => b.destroyed);
			Input.EndFrame();
		}
	}

	public class Renderer : Component
	{
		public Material material;
	}

	public class Camera : Component
	{
		public static Camera main;
		public float orthographicSize = 5;
		public float aspect = (float)Screen.width / Screen.height;

		public void ResetAspect() { aspect = (float)Screen.width / Screen.height; }

		/// <summary>Orthographic projection of a world point to screen pixels (y up).</summary>
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 c = transform.position;
			float halfH = orthographicSize, halfW = orthographicSize * aspect;
			float x = (position.x - (c.x - halfW)) / (2 * halfW) * Screen.width;
			float y = (position.y - (c.y - halfH)) / (2 * halfH) * Screen.height;
			return new Vector3(x, y, position.z - c.z);
		}
	}

	public class Material : Object
	{
		public Texture mainTexture;
		public Color color = Color.white;

		/// <summary>
		/// Every property name gives mainTexture here. Unity returns the texture bound to the named
		/// property.
		/// </summary>
		public Texture GetTexture(string propertyName) { return mainTexture; }
	}

	public class Texture : Object
	{
		public virtual int width { get; protected set; }
		public virtual int height { get; protected set; }
	}

	public class Texture2D : Texture
	{
		byte[] rgba;

		/// <summary>A blank (white) texture of the given size.</summary>
		public Texture2D(int width, int height) { this.width = width; this.height = height; }

		internal Texture2D(int width, int height, byte[] rgba) : this(width, height) { this.rgba = rgba; }

		/// <summary>The colour at (x, y), y counted from the bottom row; coordinates are clamped.</summary>
		public Color GetPixel(int x, int y)
		{
			if (rgba == null) return Color.white;
			x = Math.Clamp(x, 0, width - 1);
			y = Math.Clamp(y, 0, height - 1);
			int i = ((height - 1 - y) * width + x) * 4;
			return new Color(rgba[i] / 255f, rgba[i + 1] / 255f, rgba[i + 2] / 255f, rgba[i + 3] / 255f);
		}

		public void SetPixel(int x, int y, Color c)
		{
			if (rgba == null) { rgba = new byte[width * height * 4]; Array.Fill(rgba, (byte)255); }
			int i = ((height - 1 - Math.Clamp(y, 0, height - 1)) * width + Math.Clamp(x, 0, width - 1)) * 4;
			rgba[i] = (byte)(c.r * 255); rgba[i + 1] = (byte)(c.g * 255); rgba[i + 2] = (byte)(c.b * 255); rgba[i + 3] = (byte)(c.a * 255);
		}

		public void Apply(bool updateMipmaps) { }
	}

	public class Mesh : Object { }

	public class AudioClip : Object
	{
		public float length;
	}

	/// <summary>Keeps clip, volume, pitch, loop and playing state; plays nothing.</summary>
	public class AudioSource : Component
	{
		public AudioClip clip;
		public float volume = 1;
		public float pitch = 1;
		public bool loop;
		public bool isPlaying;

		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
		public void Pause() { isPlaying = false; }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }
	}

	/// <summary>A text on screen: each new text is written to standard output.</summary>
	public class GUIText : Component
	{
		string shown = "";
		public Material material = new Material();

		public string text
		{
			get { return shown; }
			set
			{
				if (value != shown) Console.WriteLine(value);
				shown = value;
			}
		}
	}

	public static class GUI
	{
		public static Color color = Color.white;
	}

	/// <summary>Labels of the current OnGUI pass, kept until the next pass begins.</summary>
	public static class GUILayout
	{
		public static List<string> labels = new List<string>();
		static int frame = -1;

		public static void Label(string text)
		{
			if (frame != Host.frameCount) { labels.Clear(); frame = Host.frameCount; }
			labels.Add(text);
		}
	}

	public struct Vector2
	{
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
		public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
		public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public Vector3(float x, float y) : this(x, y, 0) { }
		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }
		public static float Distance(Vector3 a, Vector3 b)
		{
			Vector3 d = a - b;
			return (float)Math.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z);
		}
	}

	public struct Quaternion
	{
		public float x, y, z, w;
		public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
		public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

		public static Quaternion operator *(Quaternion a, Quaternion b)
		{
			return new Quaternion(
				a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
				a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}

		/// <summary>Rotation by z, then x, then y degrees, as Unity applies Euler angles.</summary>
		public static Quaternion Euler(float ex, float ey, float ez)
		{
			Quaternion Axis(float deg, float ax, float ay, float az)
			{
				float h = deg * Mathf.Deg2Rad / 2, s = (float)Math.Sin(h);
				return new Quaternion(ax * s, ay * s, az * s, (float)Math.Cos(h));
			}
			return Axis(ey, 0, 1, 0) * Axis(ex, 1, 0, 0) * Axis(ez, 0, 0, 1);
		}
	}

	public struct Color
	{
		public float r, g, b, a;
		public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public Color(float r, float g, float b) : this(r, g, b, 1) { }
		public static Color white { get { return new Color(1, 1, 1, 1); } }
		public static Color red { get { return new Color(1, 0, 0, 1); } }
		public static Color green { get { return new Color(0, 1, 0, 1); } }
		public static Color yellow { get { return new Color(1, 0.92156863f, 0.015686275f, 1); } }

		/// <summary>Equal within a small tolerance, as Unity compares colours.</summary>
		public static bool operator ==(Color l, Color r)
		{
			float dr = l.r - r.r, dg = l.g - r.g, db = l.b - r.b, da = l.a - r.a;
			return dr * dr + dg * dg + db * db + da * da < 9.99999944E-11f;
		}
		public static bool operator !=(Color l, Color r) { return !(l == r); }
		public override bool Equals(object o) { return o is Color c && this == c; }
		public override int GetHashCode() { return r.GetHashCode() ^ g.GetHashCode() ^ b.GetHashCode() ^ a.GetHashCode(); }
	}

	public struct Rect
	{
		public float x, y, width, height;
		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
		public bool Contains(Vector2 point) { return point.x >= x && point.x < x + width && point.y >= y && point.y < y + height; }
	}

	public static class Mathf
	{
		public const float PI = (float)Math.PI;
		public const float Deg2Rad = PI / 180f;
		public const float Rad2Deg = 180f / PI;
		public static float Abs(float f) { return Math.Abs(f); }
		public static int Abs(int i) { return Math.Abs(i); }
		public static float Max(float a, float b) { return Math.Max(a, b); }
		public static int Max(int a, int b) { return Math.Max(a, b); }
		public static int Min(int a, int b) { return Math.Min(a, b); }
		public static float Sin(float f) { return (float)Math.Sin(f); }
		public static float Cos(float f) { return (float)Math.Cos(f); }
		public static float Atan2(float y, float x) { return (float)Math.Atan2(y, x); }
		public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }
	}

	public static class Random
	{
		static readonly System.Random random = new System.Random();
		/// <summary>An int from min up to max, max excluded.</summary>
		public static int Range(int min, int max) { return max <= min ? min : random.Next(min, max); }
		/// <summary>A float from min to max, both included.</summary>
		public static float Range(float min, float max) { return min + (float)random.NextDouble() * (max - min); }
	}

	public static class Time
	{
		public static float time;
		public static float deltaTime;
		public static float timeScale = 1;
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public TouchPhase phase;
		public Vector2 position;
	}

	public enum KeyCode { None, Escape, Menu }

	/// <summary>Mouse and keys as the player or a test sets them between frames. There are no touches.</summary>
	public static class Input
	{
		public static Vector3 mousePosition;
		public static HashSet<KeyCode> keys = new HashSet<KeyCode>();
		static bool down, up;

		public static Touch[] touches { get { return new Touch[0]; } }
		public static int touchCount { get { return 0; } }

		/// <summary>Presses (true) or releases (false) the left button at pos; seen for one frame.</summary>
		public static void SetButton(Vector3 pos, bool pressed)
		{
			mousePosition = pos;
			if (pressed) down = true; else up = true;
		}

		/// <summary>
		/// Only button 0 is modelled, so other buttons never report a press. Unity reports them as
		/// well.
		/// </summary>
		public static bool GetMouseButtonDown(int button) { return button == 0 && down; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && up; }
		public static bool GetKey(KeyCode key) { return keys.Contains(key); }

		internal static void EndFrame() { down = up = false; }
		internal static void Reset() { down = up = false; keys.Clear(); mousePosition = new Vector3(); }
	}

	public static class Screen
	{
		public static int width = 480;
		public static int height = 320;
		public static bool fullScreen;

		public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
	}

	public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer }

	public static class Application
	{
		/// <summary>
		/// Always LinuxPlayer here, whatever machine runs it. Unity reports the actual platform.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		public static void Quit() { Host.quit = true; }
		public static void OpenURL(string url) { Console.WriteLine("OpenURL " + url); }
	}

	/// <summary>Integer preferences, written to the file at path on every change.</summary>
	public static class PlayerPrefs
	{
		static string file;
		static Dictionary<string, int> values = new Dictionary<string, int>();

		/// <summary>The file the preferences live in; setting it loads that file.</summary>
		public static string path
		{
			get { return file; }
			set
			{
				file = value;
				values = new Dictionary<string, int>();
				if (File.Exists(file))
					foreach (string line in File.ReadAllLines(file))
					{
						int tab = line.LastIndexOf('\t');
						if (tab > 0) values[line.Substring(0, tab)] = int.Parse(line.Substring(tab + 1));
					}
			}
		}

		public static int GetInt(string key, int defaultValue) { return values.TryGetValue(key, out int v) ? v : defaultValue; }
		public static int GetInt(string key) { return GetInt(key, 0); }
		/// <summary>
		/// The file is written on every change. Unity keeps changes in memory until
		/// PlayerPrefs.Save or quit.
		/// </summary>
		public static void SetInt(string key, int value) { values[key] = value; Save(); }
		public static void DeleteKey(string key) { if (values.Remove(key)) Save(); }

		static void Save()
		{
			if (file != null) File.WriteAllLines(file, values.Select(kv => kv.Key + "\t" + kv.Value));
		}
	}

	public static class Resources
	{
		internal static Dictionary<string, Object> cache = new Dictionary<string, Object>();
		static readonly string folder = Path.Combine(AppContext.BaseDirectory, "Resources");

		public static Object Load(string path) { return Load(path, typeof(Object)); }

		/// <summary>Loads Resources/path.mat, .png or .wav once; a missing name gives null.</summary>
		public static Object Load(string path, Type systemTypeInstance)
		{
			if (!cache.TryGetValue(path, out Object o) || o == null)
			{
				string file = Directory.Exists(folder) ? Directory.GetFiles(folder, path + ".*").FirstOrDefault() : null;
				if (file == null) return null;
				o = LoadFile(file);
				o.name = path;
				cache[path] = o;
			}
			return systemTypeInstance.IsInstanceOfType(o) ? o : null;
		}

		static Object LoadFile(string file)
		{
			switch (Path.GetExtension(file))
			{
				case ".mat":
					string texture = File.ReadAllText(file).Trim();
					return new Material { mainTexture = texture.Length > 0 ? (Texture)Load(texture, typeof(Texture)) : new Texture2D(1024, 1024) };
				case ".png":
					using (FileStream s = File.OpenRead(file))
					{
						var img = StbImageSharp.ImageResult.FromStream(s, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
						return new Texture2D(img.Width, img.Height, img.Data);
					}
				case ".wav":
					byte[] h = File.ReadAllBytes(file);
					int byteRate = BitConverter.ToInt32(h, 28), dataSize = BitConverter.ToInt32(h, 40);
					return new AudioClip { length = byteRate > 0 ? (float)dataSize / byteRate : 0 };
			}
			throw new InvalidDataException("unknown resource " + file);
		}

		public static Object[] FindObjectsOfTypeAll(Type type)
		{
			return Object.live.Where(o => type.IsInstanceOfType(o)).ToArray();
		}
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
	}

	/// <summary>The licence host: a genuine check can be made, and it always refuses.</summary>
	public static class iPhoneUtils
	{
		public static bool isApplicationGenuineAvailable { get { return true; } }
		public static bool isApplicationGenuine { get { return false; } }
	}
}
