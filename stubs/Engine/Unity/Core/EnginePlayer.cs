// The engine stand-in's own host (no Unity counterpart): the scene table, the frame loop (Start, FixedUpdate,
// Update, Invoke timers, coroutines, LateUpdate, OnGUI, end-of-frame coroutines, deferred destroys), scene loading, and the
// reflection that finds life-cycle and message methods by name (any visibility, most-derived type wins).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class EnginePlayer
	{
		internal sealed class Timer { internal MonoBehaviour owner; internal string method; internal double at; }

		internal static readonly List<GameObject> roots = new List<GameObject>();
		internal static readonly List<Coroutine> routines = new List<Coroutine>();
		internal static readonly List<Timer> timers = new List<Timer>();
		internal static bool buildingTemplate;
		static readonly List<Object> doomed = new List<Object>();
		static readonly Dictionary<string, Type[]> scenes = new Dictionary<string, Type[]>();
		static readonly Dictionary<string, MethodInfo[]> methods = new Dictionary<string, MethodInfo[]>();
		static string pendingScene;
		static double fixedClock;

		public static bool Quit;
		public static string SceneName { get; private set; }
		public static readonly List<Exception> Errors = new List<Exception>();

		public static string DataDir
		{
			get
			{
				string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
				dir = Path.GetFullPath(string.IsNullOrEmpty(dir) ? "data" : dir);
				Directory.CreateDirectory(dir);
				return dir;
			}
		}

		public static void Log(string line) { Console.WriteLine(line); }

		public static void RegisterScene(string name, params Type[] rootComponents) { scenes[name] = rootComponents; }

		public static void Boot(string firstScene)
		{
			pendingScene = firstScene;
			LoadPendingScene();
		}

		internal static void LoadScene(string name) { pendingScene = name; }

		public static void Advance(float seconds)
		{
			int frames = (int)Math.Round(seconds / Time.Step);
			for (int i = 0; i < frames && !Quit; i++) Step();
		}

		public static void Step()
		{
			if (pendingScene != null) LoadPendingScene();
			Time.frameCount++;
			Time.unscaledDeltaTime = Time.Step;
			Time.unscaled += Time.Step;
			Time.deltaTime = Time.Step * Time.timeScale;
			Time.scaled += Time.deltaTime;

			List<MonoBehaviour> live = LiveBehaviours();
			foreach (MonoBehaviour mb in live)
				if (!mb.started && Runs(mb))
				{
					mb.started = true;
					Send(mb, "Start", null);
				}
			float frameDelta = Time.deltaTime;
			Time.deltaTime = 0.02f;
			for (; fixedClock + 0.02 <= Time.scaled + 1e-9; fixedClock += 0.02)
				Run(live, "FixedUpdate");
			Time.deltaTime = frameDelta;
			Run(live, "Update");
			RunTimers();
			ResumeRoutines(false);
			Run(live, "LateUpdate");
			GUILayout.labels.Clear();
			Run(live, "OnGUI");
			ResumeRoutines(true);
			Input.EndFrame();
			Object[] dying = doomed.ToArray();
			doomed.Clear();
			foreach (Object o in dying) Object.DestroyImmediate(o);
		}

		public static void Pause(bool paused) { Broadcast("OnApplicationPause", paused); }

		public static void Reset()
		{
			foreach (GameObject go in AllObjects().ToList())
			{
				foreach (Component c in go.components) c.destroyed = true;
				go.destroyed = true;
			}
			roots.Clear();
			routines.Clear();
			timers.Clear();
			doomed.Clear();
			Errors.Clear();
			pendingScene = null;
			SceneName = null;
			Quit = false;
			Time.timeScale = 1f;
			Time.scaled = Time.unscaled = fixedClock = 0;
			Time.deltaTime = Time.unscaledDeltaTime = 0;
			Time.frameCount = 0;
			Resources.cache.Clear();
			PlayerPrefs.Load();
		}

		public static IEnumerable<GameObject> AllObjects() { return Everything(false); }

		static List<GameObject> Everything(bool activeOnly)
		{
			List<GameObject> all = new List<GameObject>();
			foreach (GameObject root in roots.ToArray()) Walk(root.transform, all, activeOnly);
			return all;
		}

		static void Walk(Transform t, List<GameObject> into, bool activeOnly)
		{
			if (activeOnly && !t.gameObject.activeSelf) return;
			into.Add(t.gameObject);
			foreach (Transform child in t.children.ToArray()) Walk(child, into, activeOnly);
		}

		static List<GameObject> Subtree(GameObject go, bool activeOnly)
		{
			List<GameObject> all = new List<GameObject>();
			all.Add(go);
			foreach (Transform child in go.transform.children.ToArray()) Walk(child, all, activeOnly);
			return all;
		}

		static List<MonoBehaviour> LiveBehaviours()
		{
			return Everything(true).SelectMany(go => go.components.OfType<MonoBehaviour>()).ToList();
		}

		static bool Runs(MonoBehaviour mb) { return !mb.destroyed && mb.awoken && mb.enabled && mb.gameObject.activeInHierarchy; }

		static void Run(List<MonoBehaviour> live, string method)
		{
			foreach (MonoBehaviour mb in live) if (mb.started && Runs(mb)) Call(mb, method, null);
		}

		static void Broadcast(string method, object arg)
		{
			foreach (MonoBehaviour mb in LiveBehaviours()) if (mb.awoken && !mb.destroyed) Call(mb, method, arg);
		}

		internal static void ApplicationQuit()
		{
			Broadcast("OnApplicationQuit", null);
			Quit = true;
		}

		// ---- scenes

		static void LoadPendingScene()
		{
			string name = pendingScene;
			pendingScene = null;
			Type[] types;
			if (!scenes.TryGetValue(name, out types)) throw new ArgumentException("Scene '" + name + "' is not registered");
			foreach (GameObject root in roots.ToArray()) if (!root.keep) Object.DestroyImmediate(root);
			SceneName = name;
			List<GameObject> built = new List<GameObject>();
			foreach (Type type in types)
			{
				GameObject root = Resources.Build("Scene/" + type.Name, type);
				root.name = type.Name;
				foreach (GameObject go in Subtree(root, false)) go.inScene = true;
				roots.Add(root);
				built.Add(root);
			}
			foreach (GameObject root in built) if (root.activeInHierarchy) Activation(root, true);
		}

		// ---- life cycle

		internal static void Wake(MonoBehaviour mb)
		{
			if (!mb.awoken)
			{
				mb.awoken = true;
				Call(mb, "Awake", null);
			}
			if (mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy) Call(mb, "OnEnable", null);
		}

		// The active-in-hierarchy state of go (and so of its active descendants) has just changed to 'active'.
		internal static void Activation(GameObject go, bool active)
		{
			foreach (GameObject g in Subtree(go, true))
				foreach (MonoBehaviour mb in g.components.OfType<MonoBehaviour>().ToArray())
				{
					if (mb.destroyed || g.activeInHierarchy != active) continue;
					if (active) Wake(mb);
					else
					{
						if (mb.awoken && mb.enabled) Call(mb, "OnDisable", null);
						StopRoutines(mb, r => true);
					}
				}
		}

		internal static void Retire(MonoBehaviour mb, bool active)
		{
			if (mb.awoken)
			{
				if (active && mb.enabled) Call(mb, "OnDisable", null);
				Call(mb, "OnDestroy", null);
			}
			Forget(mb);
		}

		// A destroyed script's coroutines and Invoke timers end with it.
		static void Forget(MonoBehaviour mb)
		{
			StopRoutines(mb, r => true);
			timers.RemoveAll(t => t.owner == mb);
		}

		internal static void Teardown(GameObject go)
		{
			go.dying = true;
			List<GameObject> all = Subtree(go, false);
			foreach (GameObject g in all) g.dying = true;
			List<KeyValuePair<MonoBehaviour, bool>> scripts = new List<KeyValuePair<MonoBehaviour, bool>>();
			foreach (GameObject g in all)
				foreach (MonoBehaviour mb in g.components.OfType<MonoBehaviour>())
					scripts.Add(new KeyValuePair<MonoBehaviour, bool>(mb, g.activeInHierarchy));
			foreach (var s in scripts) if (s.Key.awoken && s.Value && s.Key.enabled && !s.Key.destroyed) Call(s.Key, "OnDisable", null);
			foreach (var s in scripts) if (s.Key.awoken && !s.Key.destroyed) Call(s.Key, "OnDestroy", null);
			foreach (GameObject g in all)
			{
				foreach (Component c in g.components)
				{
					c.destroyed = true;
					if (c is MonoBehaviour) Forget((MonoBehaviour)c);
				}
				g.destroyed = true;
			}
		}

		internal static void QueueDestroy(Object o) { if (!doomed.Contains(o)) doomed.Add(o); }

		// ---- reflection

		static MethodInfo[] Methods(Type type, string name)
		{
			string key = type.FullName + ":" + name;
			MethodInfo[] found;
			if (methods.TryGetValue(key, out found)) return found;
			found = new MethodInfo[0];
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
			{
				found = t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
					.Where(m => m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1).ToArray();
				if (found.Length > 0) break;
			}
			methods[key] = found;
			return found;
		}

		static readonly object Missing = new object();

		static object TryInvoke(object target, string name, object arg)
		{
			MethodInfo[] found = Methods(target.GetType(), name);
			MethodInfo pick = found.FirstOrDefault(m => m.GetParameters().Length == 1 && (arg == null ? !m.GetParameters()[0].ParameterType.IsValueType : m.GetParameters()[0].ParameterType.IsInstanceOfType(arg)))
				?? found.FirstOrDefault(m => m.GetParameters().Length == 0)
				?? found.FirstOrDefault();
			if (pick == null) return Missing;
			ParameterInfo[] ps = pick.GetParameters();
			object[] args = ps.Length == 0 ? null : new object[] { arg ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
			try
			{
				return pick.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Report(e.InnerException);
				return null;
			}
		}

		internal static void Report(Exception e)
		{
			Errors.Add(e);
			Console.Error.WriteLine(e);
		}

		internal static bool Call(object target, string name, object arg) { return TryInvoke(target, name, arg) != Missing; }

		// SendMessage: a receiver that returns an IEnumerator runs as a coroutine, as in Unity.
		internal static bool Send(MonoBehaviour target, string name, object arg)
		{
			object result = TryInvoke(target, name, arg);
			if (result is IEnumerator) StartRoutine(target, (IEnumerator)result, null);
			return result != Missing;
		}

		internal static object Invoke(object target, string name, object arg)
		{
			object result = TryInvoke(target, name, arg);
			return result == Missing ? null : result;
		}

		// ---- Invoke timers

		internal static void AddTimer(MonoBehaviour owner, string method, float delay)
		{
			timers.Add(new Timer { owner = owner, method = method, at = Time.scaled + delay });
		}

		static void RunTimers()
		{
			foreach (Timer t in timers.ToArray())
			{
				if (!timers.Contains(t) || Time.scaled + 1e-6 < t.at) continue;
				timers.Remove(t);
				if (t.owner) Call(t.owner, t.method, null);
			}
		}

		// ---- coroutines

		internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine, string method)
		{
			if (!owner.gameObject.activeInHierarchy)
			{
				Console.Error.WriteLine("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine { owner = owner, routine = routine, method = method };
			routines.Add(co);
			MoveOn(co);
			return co;
		}

		static void MoveOn(Coroutine co)
		{
			try
			{
				if (!co.routine.MoveNext()) { co.done = true; return; }
			}
			catch (Exception e)
			{
				Report(e);
				co.done = true;
				return;
			}
			object wait = co.routine.Current;
			co.frame = Time.frameCount;
			if (wait is WaitForSeconds) co.until = Time.scaled + ((WaitForSeconds)wait).seconds;
			if (wait is IEnumerator) wait = StartRoutine(co.owner, (IEnumerator)wait, null);
			co.wait = wait;
		}

		static void ResumeRoutines(bool endOfFrame)
		{
			foreach (Coroutine co in routines.ToArray())
			{
				if (co.done) continue;
				if (!co.owner || !co.owner.gameObject.activeInHierarchy) { co.done = true; continue; }
				object wait = co.wait;
				bool ready;
				if (wait is WaitForEndOfFrame) ready = endOfFrame;
				else if (endOfFrame || co.frame == Time.frameCount) ready = false;
				else if (wait is WaitForSeconds) ready = Time.scaled + 1e-6 >= co.until;
				else if (wait is Coroutine) ready = ((Coroutine)wait).done;
				else ready = true;
				if (ready) MoveOn(co);
			}
			routines.RemoveAll(co => co.done);
		}

		internal static void StopRoutines(MonoBehaviour owner, Func<Coroutine, bool> which)
		{
			foreach (Coroutine co in routines) if (co.owner == (object)owner && which(co)) co.done = true;
		}
	}
}
