// Stand-in for the engine (UnityEngine): Time, Input, Screen, Cursor, Debug and Application.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime { get; internal set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float timeScale { get; set; } = 1;
		public static float time { get; private set; }
		public static float timeSinceLevelLoad { get; internal set; }
		public static int frameCount { get; private set; }

		internal static void Reset()
		{
			deltaTime = unscaledDeltaTime = time = timeSinceLevelLoad = 0;
			fixedDeltaTime = 0.02f; timeScale = 1; // frameCount goes on counting, as the engine's does
		}
		internal static void BeginFrame(float dt)
		{
			unscaledDeltaTime = dt; deltaTime = dt * timeScale;
			time += deltaTime; timeSinceLevelLoad += deltaTime; frameCount++;
		}
	}

	public enum KeyCode
	{
		Return = 13, Escape = 27,
		A = 97, C = 99, D = 100, E = 101, Q = 113, R = 114, S = 115, W = 119,
		UpArrow = 273, DownArrow = 274,
		RightShift = 303, LeftShift = 304
	}

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
	}

	public class Gyroscope
	{
		public bool enabled { get; set; }
	}

	// The host sets the state; "Down"/"Up" read true during the one Step after the state changed
	// (and until the next Step starts); the held state reads at once.
	public static class Input
	{
		class Set<T>
		{
			public HashSet<T> held = new HashSet<T>(), before = new HashSet<T>(), down = new HashSet<T>(), up = new HashSet<T>();
			public void Put(T k, bool on) { if (on) held.Add(k); else held.Remove(k); }
			public void Frame()
			{
				down = new HashSet<T>(held.Except(before));
				up = new HashSet<T>(before.Except(held));
				before = new HashSet<T>(held);
			}
		}
		static Set<KeyCode> keys = new Set<KeyCode>();
		static Set<string> buttons = new Set<string>();
		static Set<int> mouse = new Set<int>();
		static Dictionary<string, float> axes = new Dictionary<string, float>();
		static Touch[] touchList = new Touch[0];

		public static Vector3 mousePosition { get; set; }
		public static Gyroscope gyro { get; private set; } = new Gyroscope();

		public static void SetKey(KeyCode key, bool held) => keys.Put(key, held);
		public static void SetButton(string name, bool held) => buttons.Put(name, held);
		public static void SetMouseButton(int button, bool held) => mouse.Put(button, held);
		public static void SetAxis(string name, float value) => axes[name] = value;
		public static void SetTouches(params Touch[] touches) => touchList = touches;

		public static bool GetKey(KeyCode key) => keys.held.Contains(key);
		public static bool GetKeyDown(KeyCode key) => keys.down.Contains(key);
		/// <summary>
		/// An unknown button name reads false here, while Unity throws for a button not defined in
		/// its input settings.
		/// </summary>
		public static bool GetButton(string name) => buttons.held.Contains(name);
		public static bool GetButtonDown(string name) => buttons.down.Contains(name);
		public static bool GetButtonUp(string name) => buttons.up.Contains(name);
		public static bool GetMouseButton(int button) => mouse.held.Contains(button);
		public static bool GetMouseButtonUp(int button) => mouse.up.Contains(button);
		/// <summary>
		/// An axis never set reads 0 here, while Unity throws for an axis not defined in its input
		/// settings.
		/// </summary>
		public static float GetAxis(string name) => axes.TryGetValue(name, out float v) ? v : 0;
		public static int touchCount => touchList.Length;
		public static Touch GetTouch(int index) => touchList[index];

		internal static void BeginFrame() { keys.Frame(); buttons.Frame(); mouse.Frame(); }
		internal static void Clear()
		{
			keys = new Set<KeyCode>(); buttons = new Set<string>(); mouse = new Set<int>();
			axes.Clear(); touchList = new Touch[0]; mousePosition = Vector3.zero; gyro = new Gyroscope();
		}
	}

	public static class Screen
	{
		public static int width { get; set; } = 1280;
		public static int height { get; set; } = 720;
	}

	public enum CursorLockMode { None, Locked }

	public static class Cursor
	{
		public static bool visible { get; set; } = true;
		public static CursorLockMode lockState { get; set; }
	}

	public static class Debug
	{
		public static void Log(object message) => System.Console.WriteLine(message);
		/// <summary>
		/// An empty body: nothing is drawn, while Unity draws the line in the Scene view.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end, Color color = default, float duration = 0) { }
	}

	public static class Application
	{
		static string Temp(string n) => System.IO.Directory.CreateDirectory(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "engine-standin", n)).FullName;
		static string persistent, data;
		/// <summary>
		/// A temp folder, created on first read and settable here; in Unity the path is the app's
		/// own persistent folder and cannot be set.
		/// </summary>
		public static string persistentDataPath { get => persistent ??= Temp("persistent"); set => persistent = value; }
		public static string dataPath { get => data ??= Temp("data"); set => data = value; }
	}
}
