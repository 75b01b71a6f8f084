// Plain stand-in for the Unity engine: the scene and frame loop that the engine runs, the calls by
// which a host program drives them, and the engine's static services that the game's scripts call.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal static List<GameObject> objects = new List<GameObject> ();
		internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour> ();
		internal static Dictionary<string, Object> assets = new Dictionary<string, Object> ();
		static Dictionary<string, Action> levels = new Dictionary<string, Action> ();
		internal static string nextLevel;
		public static bool quit;

		/// <summary>
		/// Forgets the scenes, assets, time and input, as at the start of a run.
		/// </summary>
		public static void Reset ()
		{
			objects.Clear ();
			behaviours.Clear ();
			assets.Clear ();
			levels.Clear ();
			Input.axes.Clear ();
			Time.time = 0f;
			nextLevel = null;
			quit = false;
		}

		public static void AddLevel (string name, Action build)
		{
			levels [name] = build;
		}

		/// <summary>
		/// Serves an asset through Resources; a registered game object leaves the scene.
		/// </summary>
		public static void AddAsset (string path, Object asset)
		{
			assets [path] = asset;
			if (asset is GameObject) {
				Remove ((GameObject)asset);
			}
		}

		static void Remove (GameObject gameObject)
		{
			objects.Remove (gameObject);
			behaviours.RemoveAll (b => b.gameObject == gameObject);
			foreach (Transform child in gameObject.transform) {
				Remove (child.gameObject);
			}
		}

		/// <summary>
		/// The scene's objects go and the level's builder makes its own.
		/// </summary>
		public static void LoadLevel (string name)
		{
			objects.Clear ();
			behaviours.Clear ();
			Application.loadedLevelName = name;
			levels [name] ();
		}

		public static void Press (KeyCode key)
		{
			Input.down.Add (key);
		}

		public static void SetAxis (string name, float value)
		{
			Input.axes [name] = value;
		}

		/// <summary>
		/// One frame: Start for each script not yet started, in the order they were made, then a
		/// physics step, then Update for each enabled one; a level asked for is loaded at the end.
		/// </summary>
		public static void Frame (float deltaTime)
		{
			Time.deltaTime = deltaTime;
			Time.time += deltaTime;
			for (int i = 0; i < behaviours.Count; i++) {
				if (!behaviours [i].started && behaviours [i].gameObject.activeInHierarchy) {
					behaviours [i].started = true;
					Call (behaviours [i], "Start");
				}
			}
			foreach (GameObject gameObject in objects) {
				Rigidbody body = gameObject.GetComponent<Rigidbody> ();
				if (body != null && gameObject.activeInHierarchy) {
					body.Step (deltaTime);
				}
			}
			for (int i = 0; i < behaviours.Count; i++) {
				if (behaviours [i].started && behaviours [i].enabled && behaviours [i].gameObject.activeInHierarchy) {
					Call (behaviours [i], "Update");
				}
			}
			Input.down.Clear ();
			if (nextLevel != null) {
				string name = nextLevel;
				nextLevel = null;
				LoadLevel (name);
			}
		}

		static void Call (MonoBehaviour behaviour, string method)
		{
			MethodInfo info = behaviour.GetType ().GetMethod (method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (info != null) {
				info.Invoke (behaviour, BindingFlags.DoNotWrapExceptions, null, null, null);
			}
		}
	}

	public static class Time
	{
		public static float time { get; internal set; }

		public static float deltaTime { get; internal set; }
	}

	public enum KeyCode
	{
		Escape = 27,
		Space = 32,
		L = 108
	}

	public static class Input
	{
		internal static HashSet<KeyCode> down = new HashSet<KeyCode> ();
		internal static Dictionary<string, float> axes = new Dictionary<string, float> ();

		public static bool GetKeyDown (KeyCode key)
		{
			return down.Contains (key);
		}

		public static float GetAxis (string axisName)
		{
			float value;
			axes.TryGetValue (axisName, out value);
			return value;
		}
	}

	public static class Application
	{
		public static string loadedLevelName { get; internal set; }

		/// <summary>
		/// Takes effect at the end of the frame.
		/// </summary>
		public static void LoadLevel (string name)
		{
			Engine.nextLevel = name;
		}

		public static void Quit ()
		{
			Engine.quit = true;
		}
	}

	public static class Resources
	{
		public static T Load<T> (string path) where T : Object
		{
			Object asset;
			Engine.assets.TryGetValue (path, out asset);
			return asset as T;
		}
	}

	public static class Screen
	{
		public const int width = 1920;
		public const int height = 1080;
	}

	public static class RenderSettings
	{
		public static Material skybox;
		public static Color ambientLight;
	}

	public static class Debug
	{
		public static void Log (object message)
		{
			Console.WriteLine (message);
		}

		public static void LogError (object message)
		{
			Console.Error.WriteLine (message);
		}
	}
}
