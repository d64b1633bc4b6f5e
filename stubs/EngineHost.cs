// Stand-in for the engine (UnityEngine): the host's loop, messages, cloning, destroying and scene loading.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class EngineHost
	{
		public static System.Action<Scene> SceneLoaded;
		public static string[] SceneNames = new string[0];
		internal static bool inStep;
		internal static List<(Object obj, float at)> delayed = new List<(Object, float)>();
		internal static Scene? pendingLoad;

		public static void Reset()
		{
			foreach (GameObject go in GameObject.all.ToArray())
			{
				if (go.destroyed || go.transform.parent != null) continue;
				try { DestroyNow(go); }
				catch (System.Exception e) { System.Console.WriteLine("Reset: " + e.GetType().Name + ": " + e.Message); }
			}
			GameObject.all.Clear();
			delayed.Clear();
			pendingLoad = null;
			inStep = false;
			Input.Clear();
			Time.Reset();
			Random.InitState(0);
			SceneManager.active = new Scene(null, 0);
			Screen.width = 1280; Screen.height = 720;
			Cursor.visible = true; Cursor.lockState = CursorLockMode.None;
		}

		public static void Run(float seconds, float dt = 0.02f)
		{
			for (float t = 0; t + dt * 0.5f < seconds; t += dt) Step(dt);
		}

		public static void Step(float dt = 0.02f)
		{
			inStep = true;
			try
			{
				Input.BeginFrame();
				Time.BeginFrame(dt);
				foreach (MonoBehaviour mb in Live()) if (!mb.engineStarted && Alive(mb)) { mb.engineStarted = true; Send(mb, "Start"); }
				List<MonoBehaviour> ready = Live().Where(m => m.engineStarted).ToList();
				// Each Step runs FixedUpdate and the fixed physics step exactly once, with
				// Time.deltaTime set to fixedDeltaTime, whenever the frame's deltaTime is above
				// zero. Unity instead runs as many fixed steps as the accumulated time calls for,
				// which can be none or several in one frame.
				if (Time.deltaTime > 0)
				{
					float frameDt = Time.deltaTime;
					Time.deltaTime = Time.fixedDeltaTime;
					foreach (MonoBehaviour mb in ready) if (Alive(mb)) Send(mb, "FixedUpdate");
					foreach (Component c in SceneComponents()) if (c.engineLive) c.EngineFixedStep(Time.fixedDeltaTime);
					Time.deltaTime = frameDt;
				}
				foreach (MonoBehaviour mb in ready) if (Alive(mb)) Send(mb, "Update");
				foreach (MonoBehaviour mb in ready) if (Alive(mb)) Send(mb, "LateUpdate");
				foreach (Component c in SceneComponents()) if (c.engineLive) c.EngineFrameStep(Time.deltaTime);
				// OnAnimatorIK goes once per frame, with layer 0, to every script on an object
				// that has an enabled Animator. Unity instead calls it for each layer that has IK
				// Pass turned on.
				foreach (MonoBehaviour mb in ready)
					if (Alive(mb) && mb.go.components.Any(c => c is Behaviour b && b.enabled && c.GetType().Name == "Animator"))
						Send(mb, "OnAnimatorIK", 0);
				foreach (var d in delayed.ToArray())
					if (d.at <= Time.time) { delayed.Remove(d); if (d.obj) DestroyNow(d.obj); }
			}
			finally { inStep = false; }
			if (pendingLoad is Scene s) { pendingLoad = null; SceneManager.Load(s); }
		}

		public static void MakePrefab(GameObject go)
		{
			go.transform.SetParent(null, true);
			MarkPrefab(go);
		}
		internal static void MarkPrefab(GameObject go)
		{
			go.isPrefab = true;
			foreach (Component c in go.components) c.engineLive = false;
			foreach (Transform t in go.transform.children) MarkPrefab(t.gameObject);
		}

		static bool Alive(Component c) => !c.destroyed && c.engineLive;
		static IEnumerable<Component> SceneComponents() =>
			GameObject.InScene().Where(g => g.activeInHierarchy).SelectMany(g => g.components.ToArray()).ToList().Where(c => !c.destroyed);
		static List<MonoBehaviour> Live() => SceneComponents().OfType<MonoBehaviour>().Where(m => m.engineLive).ToList();

		// Messages by name, any access level, also private ones of base classes.
		static Dictionary<(System.Type, string), MethodInfo> messages = new Dictionary<(System.Type, string), MethodInfo>();
		internal static void Send(Component c, string message, params object[] args)
		{
			System.Type type = c.GetType();
			if (!messages.TryGetValue((type, message), out MethodInfo m))
			{
				for (System.Type t = type; t != null && m == null; t = t.BaseType)
					m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.FirstOrDefault(x => x.Name == message && (x.GetParameters().Length == args.Length || x.GetParameters().Length == 0));
				messages[(type, message)] = m;
			}
			// A message may leave out its parameters, as the engine allows (e.g. OnAnimatorIK()).
			m?.Invoke(c, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 0 ? null : args, null);
		}

		// Brings a component or every component under an object to its state: Awake once its object is
		// active, OnEnable / OnDisable as it becomes live or not.
		internal static void Refresh(GameObject go)
		{
			foreach (Component c in go.components.ToArray()) Refresh(c);
			foreach (Transform t in go.transform.children.ToArray()) Refresh(t.gameObject);
		}
		internal static void Refresh(Component c)
		{
			GameObject go = c.go;
			if (c.destroyed || go.isPrefab) return;
			bool active = go.activeInHierarchy;
			if (active && !c.engineAwoken) { c.engineAwoken = true; Send(c, "Awake"); }
			bool live = active && !c.destroyed && (!(c is Behaviour b) || b.enabled);
			if (live && !c.engineLive) { c.engineLive = true; Send(c, "OnEnable"); }
			else if (!live && c.engineLive) { c.engineLive = false; Send(c, "OnDisable"); }
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			if (obj is Component c)
			{
				if (c is Transform) { DestroyNow(c.go); return; }
				if (c.engineLive) { c.engineLive = false; Send(c, "OnDisable"); }
				c.destroyed = true;
				if (c.engineAwoken && !c.go.isPrefab) Send(c, "OnDestroy");
				c.go.components.Remove(c);
				return;
			}
			if (!(obj is GameObject go)) { obj.destroyed = true; return; }
			foreach (Component k in go.components.ToArray()) if (k.engineLive) { k.engineLive = false; Send(k, "OnDisable"); }
			foreach (Transform t in go.transform.children.ToArray()) DestroyNow(t.gameObject);
			go.destroyed = true;
			foreach (Component k in go.components.ToArray())
			{
				k.destroyed = true;
				if (k.engineAwoken && !go.isPrefab) Send(k, "OnDestroy");
			}
			go.transform.parentT?.children.Remove(go.transform);
			GameObject.all.Remove(go);
		}
	}

	// Instantiate: copies a whole object with its components and children; references to objects of
	// the copied hierarchy (fields, lists, arrays, [Serializable] classes) point at their copies.
	static class Cloner
	{
		static readonly MethodInfo memberwise = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

		internal static Object Clone(Object original, bool place, Vector3 pos, Quaternion rot)
		{
			GameObject src = original as GameObject ?? ((Component)original).gameObject;
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject root = CopyTree(src, map);
			root.name = src.name + "(Clone)";
			foreach (var pair in map.ToArray())
				if (pair.Key is Component k && !(k is Transform)) FixFields(pair.Value, k.GetType(), map);
			Transform rt = root.transform;
			if (place) { rt.localPosition = pos; rt.localRotation = rot; }
			else { rt.localPosition = src.transform.position; rt.localRotation = src.transform.rotation; }
			EngineHost.Refresh(root);
			return (Object)map[original];
		}

		static GameObject CopyTree(GameObject src, Dictionary<object, object> map)
		{
			GameObject go = new GameObject(src);
			map[src] = go;
			foreach (Component c in src.components)
			{
				// The shallow copy keeps every field of the source, including private and
				// non-serialized ones, and FixFields then deep-copies lists, arrays and
				// [Serializable] classes. Unity's Instantiate instead carries over only serialized
				// data.
				Component k = (Component)c.ShallowCopy();
				k.go = go; k.engineAwoken = k.engineStarted = k.engineLive = false; k.destroyed = false;
				if (k is Transform t)
				{
					t.parentT = null; t.children = new List<Transform>();
					go.transform = t;
				}
				go.components.Add(k);
				map[c] = k;
			}
			GameObject.all.Add(go);
			foreach (Transform child in src.transform.children)
			{
				GameObject cc = CopyTree(child.gameObject, map);
				cc.transform.parentT = go.transform;
				go.transform.children.Add(cc.transform);
			}
			return go;
		}

		static void FixFields(object o, System.Type type, Dictionary<object, object> map)
		{
			for (System.Type t = type; t != null && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.FieldType.IsPrimitive && !f.FieldType.IsEnum && f.FieldType != typeof(string) && !f.FieldType.IsSubclassOf(typeof(System.Delegate)))
						f.SetValue(o, Copy(f.GetValue(o), map));
		}

		static object Copy(object v, Dictionary<object, object> map)
		{
			if (v == null || v is string || v.GetType().IsValueType || v is System.Delegate) return v;
			if (map.TryGetValue(v, out object c)) return c;
			if (v is Object) return v;
			System.Type type = v.GetType();
			if (v is System.Array a)
			{
				System.Array n = (System.Array)a.Clone();
				map[v] = n;
				if (!type.GetElementType().IsValueType) for (int i = 0; i < n.Length; i++) n.SetValue(Copy(n.GetValue(i), map), i);
				return n;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList n = (IList)System.Activator.CreateInstance(type);
				map[v] = n;
				foreach (object e in (IList)v) n.Add(Copy(e, map));
				return n;
			}
			if (type.IsDefined(typeof(System.SerializableAttribute), false) && type.Assembly != typeof(object).Assembly)
			{
				object n = memberwise.Invoke(v, null);
				map[v] = n;
				FixFields(n, type, map);
				return n;
			}
			return v;
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		string sceneName;
		public int buildIndex { get; }
		internal Scene(string name, int index) { sceneName = name; buildIndex = index; }
		public string name => sceneName ?? (buildIndex >= 0 && buildIndex < EngineHost.SceneNames.Length ? EngineHost.SceneNames[buildIndex] : "");
		public override string ToString() => name;
	}

	public static class SceneManager
	{
		internal static Scene active = new Scene(null, 0);
		public static Scene GetActiveScene() => active;
		/// <summary>
		/// An index outside SceneNames still loads, as a scene whose name is empty. Unity instead
		/// logs an error and loads nothing.
		/// </summary>
		public static void LoadScene(int sceneBuildIndex) => LoadScene(new Scene(null, sceneBuildIndex));
		/// <summary>
		/// A name missing from SceneNames still loads, as a scene with that name and build index
		/// -1. Unity instead logs an error and loads nothing.
		/// </summary>
		public static void LoadScene(string sceneName) => LoadScene(new Scene(sceneName, System.Array.IndexOf(EngineHost.SceneNames, sceneName)));
		static void LoadScene(Scene s)
		{
			if (EngineHost.inStep) EngineHost.pendingLoad = s;
			else Load(s);
		}
		// What DontDestroyOnLoad did not keep goes; the host builds the new scene.
		internal static void Load(Scene s)
		{
			foreach (GameObject go in GameObject.InScene().Where(g => g.transform.parent == null && !g.keepOnLoad).ToArray())
				EngineHost.DestroyNow(go);
			EngineHost.delayed.RemoveAll(d => !d.obj);
			active = s;
			Time.timeSinceLevelLoad = 0;
			EngineHost.SceneLoaded?.Invoke(s);
		}
	}
}
