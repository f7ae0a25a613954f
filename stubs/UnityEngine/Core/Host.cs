// Stand-in for the Unity engine's runtime: the frame loop (script lifecycle, coroutines, delayed calls, culling, destroys, scene loads) and Time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	// The stand-in's host API: the program's start and the tests drive the engine through it.
	public static class Host
	{
		// Called with the scene name by Application.LoadLevel/LoadLevelAsync, once the current scene's objects
		// (all but those kept by DontDestroyOnLoad) are destroyed; it builds the named scene.
		public static Action<string> SceneLoader;

		internal class Invocation { internal MonoBehaviour owner; internal string name; internal float due; }

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Invocation> invokes = new List<Invocation>();
		internal static readonly List<KeyValuePair<Object, float>> destroys = new List<KeyValuePair<Object, float>>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		static readonly Dictionary<Type, bool> culled = new Dictionary<Type, bool>();
		static string pendingScene;
		static AsyncOperation sceneLoad;
		static float fixedLag;
		static bool inFrame;

		// Runs one frame: Start of new scripts, FixedUpdate and physics steps, Update, coroutines, due Invokes, LateUpdate, culling
		// (OnBecameVisible/OnBecameInvisible), OnGUI (one pass, GUI.drawn anew), due destroys, then a requested scene
		// load. Time advances by deltaTime (scaled by Time.timeScale) first.
		public static void Frame(float deltaTime)
		{
			Time.Advance(deltaTime);
			inFrame = true;
			foreach (MonoBehaviour b in behaviours.ToArray())
				if (b.live && !b.started) {
					b.started = true;
					if (Call(b, "Start") is IEnumerator routine) StartCoroutine(b, routine, null);
				}
			for (fixedLag += Time.deltaTime; fixedLag >= Time.fixedDeltaTime; fixedLag -= Time.fixedDeltaTime) {
				Each("FixedUpdate");
				foreach (GameObject go in objects.ToArray()) go.GetComponent<Rigidbody>()?.Step(Time.fixedDeltaTime);
			}
			Each("Update");
			foreach (Coroutine co in coroutines.ToArray())
				if (!co.done && co.frame != Time.frameCount && Ready(co)) Step(co);
			invokes.Sort((a, b) => a.due.CompareTo(b.due));
			foreach (Invocation i in invokes.ToArray())
				if (i.due <= Time.time && invokes.Remove(i)) {
					MethodInfo mi = FindMethod(i.owner.GetType(), i.name, 0);
					if (mi != null) Run(mi, i.owner, null); else Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.name + " couldn't be called.");
				}
			Each("LateUpdate");
			Cull();
			GUI.drawn.Clear();
			Each("OnGUI");
			for (List<KeyValuePair<Object, float>> due; (due = destroys.FindAll(d => d.Value <= Time.time)).Count > 0; )
				foreach (var d in due) { destroys.Remove(d); if (d.Key) d.Key.Kill(); }
			if (pendingScene != null) LoadScene();
			inFrame = false;
		}

		// Destroys every object, even those kept across scene loads, and starts time anew (a fresh start of the game).
		public static void Reset()
		{
			foreach (GameObject go in objects.ToArray()) if (go.transform.parent == null) go.Kill();
			objects.Clear(); behaviours.Clear(); invokes.Clear(); destroys.Clear(); coroutines.Clear();
			pendingScene = null; fixedLag = 0f;
			Time.Reset();
			PlayerPrefs.Forget();
			Resources.Forget();
		}

		internal static AsyncOperation RequestScene(string name)
		{
			pendingScene = name;
			return sceneLoad = new AsyncOperation();
		}

		static void LoadScene()
		{
			string name = pendingScene;
			AsyncOperation op = sceneLoad;
			pendingScene = null;
			foreach (GameObject go in objects.ToArray()) if (!go.destroyed && go.transform.parent == null && !go.keep) go.Kill();
			SceneLoader?.Invoke(name);
			op.isDone = true;
		}

		// A renderer whose bounds came into some enabled camera's view sends OnBecameVisible to the scripts of its
		// object; once out of every view (or its object inactive), OnBecameInvisible. Nothing is drawn, so only the
		// renderers of scripts taking these messages are culled.
		static void Cull()
		{
			var cameras = new List<Camera>(Camera.Enabled());
			foreach (MonoBehaviour b in behaviours.ToArray())
				if (b.awoken && Culled(b.GetType()))
					foreach (Component c in b.gameObject.components.ToArray())
						if (c is Renderer r && r.visible != (b.gameObject.activeInHierarchy && cameras.Exists(cam => cam.Sees(r.bounds)))) {
							r.visible = !r.visible;
							foreach (Component s in b.gameObject.components.ToArray()) if (s is MonoBehaviour m) Call(m, r.visible ? "OnBecameVisible" : "OnBecameInvisible");
						}
		}

		static bool Culled(Type type)
		{
			if (!culled.TryGetValue(type, out bool found))
				culled[type] = found = FindMethod(type, "OnBecameVisible", 0) != null || FindMethod(type, "OnBecameInvisible", 0) != null;
			return found;
		}

		static void Each(string message)
		{
			foreach (MonoBehaviour b in behaviours.ToArray()) if (b.live && b.started) Call(b, message);
		}

		// Awake the first time the script's object is active, then OnEnable when the script is enabled too.
		internal static void Activate(MonoBehaviour b)
		{
			if (b.destroyed || !b.gameObject.activeInHierarchy) return;
			if (!b.awoken) { b.awoken = true; Call(b, "Awake"); }
			if (b.enabled && !b.live && !b.destroyed && b.gameObject.activeInHierarchy) { b.live = true; Call(b, "OnEnable"); }
		}

		// OnDisable; an object going inactive (or destroyed) also stops the script's coroutines.
		internal static void Deactivate(MonoBehaviour b, bool stopCoroutines)
		{
			if (b.live) { b.live = false; Call(b, "OnDisable"); }
			if (stopCoroutines) foreach (Coroutine co in coroutines.ToArray()) if (ReferenceEquals(co.owner, b)) Stop(co);
		}

		// The object's activity in the hierarchy changed: tell its scripts and those of its active children.
		internal static void Propagate(GameObject go, bool active)
		{
			foreach (Component c in go.components.ToArray())
				if (c is MonoBehaviour b) { if (active) Activate(b); else Deactivate(b, true); }
			foreach (Transform child in go.transform.children.ToArray())
				if (child.gameObject.activeSelf) Propagate(child.gameObject, active);
		}

		internal static object Call(MonoBehaviour b, string message)
		{
			MethodInfo mi = FindMethod(b.GetType(), message, 0);
			return mi == null ? null : Run(mi, b, null);
		}

		// Errors thrown by scripts are logged and the frame goes on, as in the engine.
		internal static object Run(MethodInfo mi, object target, object[] args)
		{
			try { return mi.Invoke(target, args); }
			catch (Exception e) { Debug.LogException(e is TargetInvocationException && e.InnerException != null ? e.InnerException : e); return null; }
		}

		// The script's method of that name (any access, most derived first) taking at most maxParams arguments.
		internal static MethodInfo FindMethod(Type type, string name, int maxParams)
		{
			string key = type.AssemblyQualifiedName + ":" + name + ":" + maxParams;
			if (methods.TryGetValue(key, out MethodInfo found)) return found;
			for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (mi.Name == name && !mi.IsGenericMethodDefinition && mi.GetParameters().Length <= maxParams) { found = mi; break; }
			return methods[key] = found;
		}

		// Runs the coroutine to its first yield at once; later steps come once per frame, after Update.
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
		{
			if (routine == null) return null;
			if (!owner.gameObject.activeInHierarchy) {
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var co = new Coroutine { owner = owner, routine = routine, name = name };
			coroutines.Add(co);
			Step(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour owner, string name)
		{
			foreach (Coroutine co in coroutines.ToArray()) if (ReferenceEquals(co.owner, owner) && co.name == name) Stop(co);
		}

		static void Stop(Coroutine co) { co.done = true; coroutines.Remove(co); }

		static bool Ready(Coroutine co)
		{
			if (co.wait is WaitForSeconds) return Time.time >= co.until;
			if (co.wait is Coroutine c) return c.done;
			if (co.wait is AsyncOperation op) return op.isDone;
			return true;   // null, or anything else: the next frame
		}

		// What the host runs between frames (touches fed, a test's calls) belongs to the coming frame, as the engine
		// handles input within a frame: a coroutine started then steps again in the frame after that one.
		static void Step(Coroutine co)
		{
			co.frame = inFrame ? Time.frameCount : Time.frameCount + 1;
			bool more;
			try { more = co.routine.MoveNext(); }
			catch (Exception e) { Debug.LogException(e); more = false; }
			if (co.done) return;
			if (!more) {
				Stop(co);
				foreach (Coroutine w in coroutines.ToArray()) if (w.wait == co && !w.done) Step(w);   // a waiting coroutine goes on at once
				return;
			}
			object y = co.routine.Current;
			if (y is IEnumerator nested) y = StartCoroutine(co.owner, nested, null);
			co.wait = y;
			if (y is WaitForSeconds w2) co.until = Time.time + w2.seconds;
		}
	}

	public static class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float smoothDeltaTime => deltaTime;
		public static float unscaledTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float realtimeSinceStartup => unscaledTime;
		public static float timeScale { get; set; } = 1f;
		internal static int frameCount { get; private set; }
		internal const float fixedDeltaTime = 0.02f;

		internal static void Advance(float dt)
		{
			frameCount++;
			unscaledDeltaTime = dt;
			unscaledTime += dt;
			deltaTime = dt * timeScale;
			time += deltaTime;
		}

		internal static void Reset() { time = deltaTime = unscaledTime = unscaledDeltaTime = 0f; timeScale = 1f; frameCount = 0; }
	}
}
