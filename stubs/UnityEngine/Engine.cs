// Stand-in for the Unity player loop and its small services (SceneManager, Time, Input, Debug, Application).
// Engine is not Unity API: it is the engine's part that the example uses to register scenes, make prefabs and run frames.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal class Invocation
		{
			public MonoBehaviour target;
			public string method;
			public float time, rate;
		}

		internal static List<GameObject> sObjects = new List<GameObject>();
		internal static List<Invocation> sInvokes = new List<Invocation>();
		internal static string sActiveScene, sPendingScene;
		internal static float sLevelLoadTime;
		static List<(string name, Action build)> sScenes = new List<(string, Action)>();
		static Dictionary<(Type, string), MethodInfo> sMessages = new Dictionary<(Type, string), MethodInfo>();

		public static bool quit;
		public static Dictionary<string, float> axes = new Dictionary<string, float>();

		public static void Reset()
		{
			sObjects.Clear();
			sInvokes.Clear();
			sScenes.Clear();
			axes.Clear();
			Physics2D.sTouching.Clear();
			Physics2D.sIgnored.Clear();
			sActiveScene = sPendingScene = null;
			quit = false;
			Time.time = sLevelLoadTime = 0;
			Random.sRandom = new System.Random(0);
		}

		// Scenes are registered in build order; build makes the scene's objects.
		public static void AddScene(string name, Action build) => sScenes.Add((name, build));

		// Takes the object out of the scene: a prefab gets no messages, is not found and is never destroyed.
		public static GameObject Prefab(GameObject g)
		{
			foreach (GameObject h in g.Hierarchy())
				sObjects.Remove(h);
			return g;
		}

		// One fixed step: Start where due, FixedUpdate, physics, Update, due Invokes, then a pending scene load.
		public static void Frame()
		{
			List<MonoBehaviour> behaviours = sObjects.SelectMany(g => g.mComponents).OfType<MonoBehaviour>().ToList();
			foreach (MonoBehaviour b in behaviours.Where(b => !b.mStarted))
			{
				b.mStarted = true;
				Call(b, "Start");
			}
			behaviours.ForEach(b => Call(b, "FixedUpdate"));
			Physics2D.Step();
			behaviours.ForEach(b => Call(b, "Update"));
			sInvokes.RemoveAll(i => i.target.mDestroyed);
			foreach (Invocation i in sInvokes.ToList())
				while (sInvokes.Contains(i) && i.time <= Time.time)
				{
					if (i.rate > 0)
						i.time += i.rate;
					else
						sInvokes.Remove(i);
					Call(i.target, i.method);
				}
			Time.time += Time.deltaTime;
			if (sPendingScene != null)
				Load(sPendingScene);
		}

		static void Load(string name)
		{
			sPendingScene = null;
			foreach (GameObject g in sObjects.Where(g => !g.mKeep && g.transform.parent == null).ToList())
				Object.DestroyObject(g);
			bool first = sActiveScene == null;
			int index = sScenes.FindIndex(s => s.name == name), made = sObjects.Count;
			sActiveScene = name;
			sLevelLoadTime = Time.time;
			sScenes[index].build();
			Send(sObjects.Skip(made).ToList(), "Awake");
			if (!first)
				Send(sObjects.ToList(), "OnLevelWasLoaded", index);
		}

		internal static void Send(IEnumerable<GameObject> objects, string message, params object[] args)
		{
			foreach (Component c in objects.SelectMany(g => g.mComponents).ToList())
				Call(c, message, args);
		}

		// Message methods are found by name, private ones too. As in Unity, an exception is logged and the frame goes on.
		static void Call(Component target, string message, params object[] args)
		{
			if (target.mDestroyed || !(target is MonoBehaviour))
				return;
			var key = (target.GetType(), message);
			if (!sMessages.TryGetValue(key, out MethodInfo method))
				sMessages[key] = method = key.Item1.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			try
			{
				method?.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Console.Error.WriteLine(e.InnerException);
			}
		}
	}

	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime => 0.02f;
		public static float timeSinceLevelLoad => time - Engine.sLevelLoadTime;
	}

	public static class Input
	{
		public static float GetAxis(string axisName) => GetAxisRaw(axisName);
		public static float GetAxisRaw(string axisName) => Engine.axes.TryGetValue(axisName, out float value) ? value : 0;
	}

	public static class Debug
	{
		public static void Log(object message) => Console.WriteLine(message);
	}

	public static class Application
	{
		public static void Quit() => Engine.quit = true;
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name;
	}

	public static class SceneManager
	{
		public static Scene GetActiveScene() => new Scene { name = Engine.sActiveScene };

		// The scene loads at the end of the frame.
		public static void LoadScene(string sceneName) => Engine.sPendingScene = sceneName;
	}
}
