// Stand-in for the game engine's player loop (UnityEngine): scene loading, Awake/Start/Update/LateUpdate
// found by reflection, invokes, coroutines, trigger messages and destruction at the end of a frame.
// The host program calls Frame() once a frame; Time advances by a fixed step each frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineLoop
	{
		internal sealed class Invocation
		{
			public MonoBehaviour target;
			public string method;
			public float due, repeat;
		}

		public static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Invocation> invokes = new List<Invocation>();
		internal static readonly List<Coroutine> routines = new List<Coroutine>();
		static readonly List<Object> pendingDestroy = new List<Object>();
		static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
		static string pendingScene;
		static bool building;

		/// <summary>The host's scene builders by scene name; a name with none loads an empty scene.</summary>
		public static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		public static string activeScene = "";
		/// <summary>Where logs, events, URLs and scene loads are written.</summary>
		public static Action<string> output = Console.WriteLine;
		public static bool quitRequested;

		/// <summary>Forgets every object and timer, as a fresh start of the program does.</summary>
		public static void Reset()
		{
			foreach (var o in objects) { o.destroyed = true; foreach (var c in o.components) c.destroyed = true; }
			objects.Clear(); invokes.Clear(); routines.Clear(); pendingDestroy.Clear(); touching.Clear();
			pendingScene = null; activeScene = ""; quitRequested = false;
			Time.time = 0; Time.frameCount = 0;
			Input.keysDown.Clear();
		}

		public static void RequestScene(string name) => pendingScene = name;

		/// <summary>A scene is still loading: one is requested, or scripts of the active scene have not started yet.</summary>
		public static bool loading => pendingScene != null || LiveScripts().Any(mb => mb.enabled && !mb.started);

		/// <summary>Destroys every object not kept across loads, builds the named scene and wakes it.</summary>
		public static void LoadScene(string name)
		{
			output("[scene] " + name);
			foreach (var o in objects.ToList())
				if (!o.transform.root.gameObject.persistent) Kill(o);
			touching.Clear();
			activeScene = name;
			building = true;
			try { if (scenes.TryGetValue(name, out var build)) build(); }
			finally { building = false; }
			foreach (var o in Roots()) Awaken(o);
		}

		/// <summary>Runs Awake on the scripts of an active object and its children that have not woken yet,
		/// and plays their audio sources that play on awake.</summary>
		public static void Awaken(GameObject root)
		{
			if (building || !root.activeInHierarchy) return;
			foreach (var b in root.components.OfType<Behaviour>().ToList())
			{
				if (b.awoken || b.destroyed) continue;
				b.awoken = true;
				if (b is MonoBehaviour) Call(b, "Awake");
				else if (b is AudioSource { playOnAwake: true, enabled: true } source) source.Play();
			}
			foreach (var child in root.transform.children.ToList())
				if (child.gameObject.activeInHierarchy) Awaken(child.gameObject);
		}

		/// <summary>Active objects without a parent; Awaken goes down to their children itself.</summary>
		static List<GameObject> Roots() => objects.Where(o => o.transform.parent == null && o.activeInHierarchy).ToList();

		static IEnumerable<MonoBehaviour> LiveScripts() => objects.ToList().Where(o => o.activeInHierarchy)
			.SelectMany(o => o.components.OfType<MonoBehaviour>().ToList());

		static bool Runs(MonoBehaviour mb) => !mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy;

		public static void Frame()
		{
			Time.frameCount++;
			Time.time += Time.deltaTime;
			foreach (var o in Roots()) Awaken(o);
			foreach (var mb in LiveScripts())
				if (mb.awoken && !mb.started && Runs(mb)) { mb.started = true; Call(mb, "Start"); }
			foreach (var mb in LiveScripts()) if (mb.started && Runs(mb)) Call(mb, "Update");
			RunInvokes();
			foreach (var c in routines.ToList())
				if (routines.Contains(c) && Time.time >= c.resumeAt - 1e-4f) Step(c);
			Triggers();
			foreach (var mb in LiveScripts()) if (mb.started && Runs(mb)) Call(mb, "LateUpdate");
			Input.keysDown.Clear();
			foreach (var o in pendingDestroy.ToList()) Kill(o);
			pendingDestroy.Clear();
			if (pendingScene != null) { var s = pendingScene; pendingScene = null; LoadScene(s); }
		}

		/// <summary>Calls a method of a script by name, private ones too; args as given.</summary>
		public static object Call(object target, string name, params object[] args)
		{
			for (var t = target.GetType(); t != null; t = t.BaseType)
			{
				var m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args.Length);
				if (m == null) continue;
				try { return m.Invoke(target, args); }
				catch (TargetInvocationException e) { Debug.LogError(e.InnerException.ToString()); return null; }
			}
			return null;
		}

		internal static void AddInvoke(MonoBehaviour target, string method, float time, float repeat) =>
			invokes.Add(new Invocation { target = target, method = method, due = Time.time + time, repeat = repeat });

		static void RunInvokes()
		{
			foreach (var inv in invokes.OrderBy(i => i.due).ToList())
			{
				if (!invokes.Contains(inv) || inv.due > Time.time + 1e-4f) continue;
				if (inv.target.destroyed) { invokes.Remove(inv); continue; }
				if (inv.repeat > 0) inv.due += inv.repeat; else invokes.Remove(inv);
				Call(inv.target, inv.method);
			}
		}

		internal static void Step(Coroutine c)
		{
			if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) { routines.Remove(c); return; }
			bool more;
			try { more = c.routine.MoveNext(); }
			catch (Exception e) { Debug.LogError(e.ToString()); more = false; }
			if (!more) { routines.Remove(c); return; }
			c.resumeAt = Time.time + (c.routine.Current is WaitForSeconds w ? w.seconds : Time.deltaTime);
		}

		internal static void Destroy(Object o) { if (!ReferenceEquals(o, null)) pendingDestroy.Add(o); }

		static void Kill(Object o)
		{
			if (o is GameObject g)
			{
				foreach (var child in g.transform.children.ToList()) Kill(child.gameObject);
				foreach (var c in g.components) c.destroyed = true;
				objects.Remove(g);
				g.transform.parent?.children.Remove(g.transform);
			}
			else if (o is Component c) c.gameObject.components.Remove(c);
			o.destroyed = true;
		}

		static void Triggers()
		{
			var live = objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<Collider>())
				.Where(c => c.enabled && !c.destroyed).ToList();
			var now = new HashSet<(Collider, Collider)>();
			for (int i = 0; i < live.Count; i++)
				for (int j = i + 1; j < live.Count; j++)
				{
					Collider a = live[i], b = live[j];
					if ((a.isTrigger || b.isTrigger) && a.gameObject != b.gameObject && a.Overlaps(b)) now.Add((a, b));
				}
			foreach (var p in touching.Where(p => !now.Contains(p)).ToList())
				if (live.Contains(p.Item1) && live.Contains(p.Item2)) Send(p, "OnTriggerExit");
			foreach (var p in now.Where(p => !touching.Contains(p)).ToList()) Send(p, "OnTriggerEnter");
			touching.Clear();
			touching.UnionWith(now);
		}

		static void Send((Collider a, Collider b) p, string message)
		{
			foreach (var mb in p.a.gameObject.components.OfType<MonoBehaviour>().ToList()) if (Runs(mb)) Call(mb, message, p.b);
			foreach (var mb in p.b.gameObject.components.OfType<MonoBehaviour>().ToList()) if (Runs(mb)) Call(mb, message, p.a);
		}

		/// <summary>Sends a message such as OnApplicationPause to every running script.</summary>
		public static void Broadcast(string message, params object[] args)
		{
			foreach (var mb in LiveScripts()) if (Runs(mb)) Call(mb, message, args);
		}
	}
}
