// Stand-in for the engine's player loop: the scene's objects, scenes registered by the host, frames (Start, Update, coroutines, LateUpdate, OnGUI, deferred destroys), level loads and quit.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace UnityEngine
{
	public static class Player
	{
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly List<string> sceneOrder = new List<string>();
		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
		static readonly ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();
		static readonly Stopwatch clock = Stopwatch.StartNew();
		static double lastFrame = -1;
		static int loading;
		static string pendingLevel;
		static AsyncOperation pendingAsync;
		static bool asyncStarted;
		static volatile bool quitRequested;

		// The host registers each scene under its name; the build method creates the scene's objects.
		public static void RegisterScene(string name, Action build)
		{
			if (!scenes.ContainsKey(name)) sceneOrder.Add(name);
			scenes[name] = build;
		}

		public static void LoadScene(int index)
		{
			if (index < 0 || index >= sceneOrder.Count) { Debug.LogError("Level " + index + " couldn't be loaded because it has not been added to the build settings."); return; }
			LoadScene(sceneOrder[index]);
		}

		// Destroys the objects not kept by DontDestroyOnLoad, builds the scene (Awake/OnEnable once all its objects exist), then sends OnLevelWasLoaded.
		public static void LoadScene(string name)
		{
			if (!scenes.TryGetValue(name, out Action build)) { Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings."); return; }
			foreach (GameObject g in objects.ToArray())
				if (!g.destroyed && g.transform.parentTransform == null && !g.keepOnLoad) DestroyNow(g);
			int index = sceneOrder.IndexOf(name);
			Application.loadedLevel = index;
			Application.loadedLevelName = name;
			Time.levelLoadTime = Time.time;
			int first = behaviours.Count;
			loading++;
			try { build(); }
			finally { loading--; }
			if (loading == 0)
				foreach (MonoBehaviour mb in behaviours.GetRange(first, behaviours.Count - first))
					if (!mb.destroyed && mb.gameObject.activeInHierarchy) Wake(mb);
			Broadcast("OnLevelWasLoaded", index);
		}

		public static void Frame() { Frame(-1f); }

		// One frame; seconds >= 0 advances the clock by exactly that much (for tests), else by the real time since the last frame.
		public static void Frame(float seconds)
		{
			if (Application.isQuitting) return;
			double now = clock.Elapsed.TotalSeconds;
			float real = seconds >= 0f ? seconds : lastFrame < 0 ? 0.02f : Math.Min((float)(now - lastFrame), Time.maximumDeltaTime);
			lastFrame = now;
			Time.frameCount++;
			Time.deltaTime = real * Time.timeScale;
			Time.time += Time.deltaTime;

			while (posted.TryDequeue(out Action a)) Guard(a);
			RunStarts();
			if (Time.fixedTime < Time.time - Time.maximumDeltaTime) Time.fixedTime = Time.time - Time.maximumDeltaTime;
			while (Time.fixedTime + Time.fixedDeltaTime <= Time.time)
			{
				Time.fixedTime += Time.fixedDeltaTime;
				Time.inFixedStep = true;
				try { Each("FixedUpdate"); } finally { Time.inFixedStep = false; }
			}
			RunStarts();
			Each("Update");
			StepCoroutines(false);
			Each("LateUpdate");
			Event.BeginGUI();
			// OnGUI is sent once per frame here, between Event.BeginGUI and Event.EndGUI. Unity
			// sends OnGUI several times a frame: at least once for the layout pass and once for
			// each event, such as repaint. Code that counts OnGUI calls, or that expects more than
			// one event type in a frame, therefore sees fewer calls here.
			Each("OnGUI");
			Event.EndGUI();
			StepCoroutines(true);
			RunDestroys();
			RunLevelLoads();
			if (quitRequested) Quit();
			Input.EndFrame();
		}

		// Frames until Application.Quit (or maxFrames frames), at most Application.targetFrameRate (default 60) a second.
		public static void Run(int maxFrames = -1)
		{
			for (int n = 0; !Application.isQuitting && (maxFrames < 0 || n < maxFrames); n++)
			{
				double start = clock.Elapsed.TotalSeconds;
				Frame();
				// A targetFrameRate of 0 or below still paces frames at 60 a second here. With the
				// default of -1, a Unity desktop player runs frames as fast as it can unless vsync
				// limits it.
				double budget = 1.0 / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 60);
				double left = budget - (clock.Elapsed.TotalSeconds - start);
				if (left > 0 && !Application.isQuitting) Thread.Sleep(TimeSpan.FromSeconds(left));
			}
		}

		// For tests: destroys every object and clears the loop's state, Time, Input, Network and the quit flag; the registered scenes stay.
		public static void Reset()
		{
			foreach (GameObject g in objects.ToArray())
				if (!g.destroyed && g.transform.parentTransform == null) DestroyNow(g);
			objects.Clear(); behaviours.Clear(); pendingStart.Clear(); coroutines.Clear(); destroyQueue.Clear();
			while (posted.TryDequeue(out Action _)) { }
			lastFrame = -1; loading = 0; pendingLevel = null; pendingAsync = null; quitRequested = false;
			Time.Reset();
			Input.Reset();
			Network.Reset();
			Application.isQuitting = false;
			Application.loadedLevel = -1;
			Application.loadedLevelName = "";
		}

		// Runs an action on the loop's thread at the start of the next frame.
		internal static void Post(Action action) { posted.Enqueue(action); }

		internal static void RequestLevel(string name) { pendingLevel = name; }
		internal static AsyncOperation RequestLevelAsync(string name)
		{
			pendingAsync = new AsyncOperation { level = name };
			asyncStarted = false;
			return pendingAsync;
		}
		internal static void RequestQuit() { quitRequested = true; }
		internal static string SceneName(int index) { return index >= 0 && index < sceneOrder.Count ? sceneOrder[index] : null; }

		internal static void Register(GameObject g) { objects.Add(g); }
		internal static List<GameObject> LiveObjects() { return objects.FindAll(g => !g.destroyed); }

		internal static void Attached(MonoBehaviour mb)
		{
			if (mb.gameObject.isAsset) return;
			behaviours.Add(mb);
			pendingStart.Add(mb);
			if (loading == 0 && mb.gameObject.activeInHierarchy) Wake(mb);
		}

		// A copied tree joins the scene; its active objects wake.
		internal static void Adopt(GameObject root)
		{
			foreach (Transform t in root.transform.SelfAndDescendants())
			{
				t.gameObject.isAsset = false;
				Register(t.gameObject);
				foreach (Component c in t.gameObject.components)
					if (c is MonoBehaviour mb) { behaviours.Add(mb); pendingStart.Add(mb); }
			}
			if (loading == 0 && root.activeInHierarchy) Walk(root, true);
		}

		internal static void ActivationChanged(GameObject g, bool nowActive)
		{
			if (loading > 0 || g.isAsset) return;
			Walk(g, nowActive);
		}

		static void Walk(GameObject g, bool on)
		{
			foreach (Component c in g.components.ToArray())
				if (c is MonoBehaviour mb && !mb.destroyed)
				{
					if (on) { if (g.activeInHierarchy) Wake(mb); }
					else Sleep(mb);
				}
			foreach (Transform child in g.transform.children.ToArray())
				if (child.gameObject.activeSelf) Walk(child.gameObject, on);
		}

		static void Wake(MonoBehaviour mb)
		{
			if (!mb.awoken) { mb.awoken = true; Messages.Send(mb, "Awake"); }
			if (mb.enabled && !mb.enabledCalled && !mb.destroyed && mb.gameObject.activeInHierarchy) { mb.enabledCalled = true; Messages.Send(mb, "OnEnable"); }
		}

		static void Sleep(MonoBehaviour mb)
		{
			if (mb.enabledCalled) { mb.enabledCalled = false; Messages.Send(mb, "OnDisable"); }
			StopCoroutines(mb, c => true);
		}

		internal static void EnabledChanged(MonoBehaviour mb)
		{
			if (mb.gameObject == null || loading > 0 || mb.gameObject.isAsset) return;
			if (mb.enabled && mb.awoken && !mb.enabledCalled && mb.gameObject.activeInHierarchy) { mb.enabledCalled = true; Messages.Send(mb, "OnEnable"); }
			else if (!mb.enabled && mb.enabledCalled) { mb.enabledCalled = false; Messages.Send(mb, "OnDisable"); }
		}

		internal static void ScheduleDestroy(Object obj, float delay) { destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay)); }

		internal static void DestroyNow(Object obj)
		{
			if (!obj) return;
			if (obj is GameObject g)
			{
				if (g.activeInHierarchy) Walk(g, false);
				DestroyTree(g);
				if (g.transform.parentTransform != null) g.transform.parentTransform.children.Remove(g.transform);
			}
			else if (obj is Transform) Debug.LogError("Destroying the transform component is not allowed.");
			else if (obj is Component c)
			{
				if (c is MonoBehaviour mb) Retire(mb);
				c.gameObject.components.Remove(c);
				c.destroyed = true;
			}
			else obj.destroyed = true;
		}

		static void DestroyTree(GameObject g)
		{
			foreach (Transform child in g.transform.children.ToArray()) DestroyTree(child.gameObject);
			foreach (Component c in g.components.ToArray())
			{
				if (c is MonoBehaviour mb) Retire(mb);
				c.destroyed = true;
			}
			g.destroyed = true;
		}

		static void Retire(MonoBehaviour mb)
		{
			Sleep(mb);
			if (mb.awoken) Messages.Send(mb, "OnDestroy");
			mb.destroyed = true;
		}

		// Sends a message to every script of the scene's active objects.
		internal static void Broadcast(string message, object arg = null)
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (!mb.destroyed && mb.gameObject.activeInHierarchy) Messages.Send(mb, message, arg, arg != null);
		}

		static void Each(string message)
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (mb.started && !mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy && Messages.Has(mb.GetType(), message))
					Messages.Send(mb, message);
		}

		static void RunStarts()
		{
			for (bool progress = true; progress;)
			{
				progress = false;
				foreach (MonoBehaviour mb in pendingStart.ToArray())
				{
					if (mb.destroyed) { pendingStart.Remove(mb); continue; }
					if (!mb.awoken || !mb.enabled || !mb.gameObject.activeInHierarchy) continue;
					pendingStart.Remove(mb);
					mb.started = true;
					progress = true;
					Messages.Send(mb, "Start");
				}
			}
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { owner = owner, routine = routine, methodName = methodName };
			coroutines.Add(c);
			Step(c);
			return c;
		}

		internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> which)
		{
			foreach (Coroutine c in coroutines) if (c.owner == (object)owner && which(c)) c.done = true;
		}

		static void Step(Coroutine c)
		{
			bool more;
			try { more = c.routine.MoveNext(); }
			catch (Exception e) { Debug.LogException(e); more = false; }
			if (!more || c.done) { c.done = true; return; }
			object y = c.routine.Current;
			c.waitOn = y;
			c.readyFrame = Time.frameCount + 1;
			if (y is WaitForSeconds w) c.readyTime = Time.time + w.seconds;
			else if (y is IEnumerator nested) c.waitOn = StartCoroutine(c.owner, nested, null);
		}

		static bool Ready(Coroutine c, bool endOfFrame)
		{
			object w = c.waitOn;
			if (w is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame || Time.frameCount < c.readyFrame) return false;
			if (w == null) return true;
			if (w is WaitForSeconds) return Time.time >= c.readyTime;
			if (w is Coroutine inner) return inner.done;
			// Here any other yielded object that has a bool isDone property is polled each frame
			// until it reads true. An object without one resumes on the next frame. Unity waits on
			// isDone only for its own operation types, such as AsyncOperation, and treats other
			// plain yielded objects like null.
			var isDone = w.GetType().GetProperty("isDone");
			return isDone == null || isDone.PropertyType != typeof(bool) || (bool)isDone.GetValue(w);
		}

		static void StepCoroutines(bool endOfFrame)
		{
			foreach (Coroutine c in coroutines.ToArray())
			{
				if (c.done) continue;
				if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) { c.done = true; continue; }
				if (Ready(c, endOfFrame)) Step(c);
			}
			coroutines.RemoveAll(c => c.done);
		}

		static void RunDestroys()
		{
			foreach (KeyValuePair<Object, float> d in destroyQueue.ToArray())
				if (d.Value <= Time.time) { destroyQueue.Remove(d); DestroyNow(d.Key); }
			objects.RemoveAll(g => g.destroyed);
			behaviours.RemoveAll(b => b.destroyed);
		}

		static void RunLevelLoads()
		{
			if (pendingAsync != null)
			{
				// An async load here does no background work. The first end of frame only sets
				// progress to 0.9, and the next end of frame builds the scene at once and sets
				// progress to 1. Progress therefore never takes the values in between that Unity
				// reports while it reads the scene.
				if (!asyncStarted) { asyncStarted = true; pendingAsync.progress = 0.9f; }
				else
				{
					AsyncOperation op = pendingAsync;
					pendingAsync = null;
					LoadScene(op.level);
					op.progress = 1f;
					op.isDone = true;
				}
			}
			if (pendingLevel != null)
			{
				string name = pendingLevel;
				pendingLevel = null;
				LoadScene(name);
			}
		}

		// OnApplicationQuit to every script, the prefs saved, then every object destroyed; Run returns.
		static void Quit()
		{
			quitRequested = false;
			Broadcast("OnApplicationQuit");
			PlayerPrefs.Save();
			Application.isQuitting = true;
			foreach (GameObject g in objects.ToArray())
				if (!g.destroyed && g.transform.parentTransform == null) DestroyNow(g);
		}

		static void Guard(Action a)
		{
			try { a(); } catch (Exception e) { Debug.LogException(e); }
		}
	}
}
