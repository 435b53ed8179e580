// The host: what the engine does for a phone user. It loads scenes through the builders in Scenes*.cs,
// runs frames (paced to the wall clock when a person plays, unpaced in tests), and passes on taps,
// keys and the joystick as typed commands read one a line.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;

namespace Host
{
	/// <summary>
	/// Turns text commands into taps, key presses and joystick moves on the running scene, and
	/// prints the screen when asked.
	/// </summary>
	public static class HostProgram
	{
		/// <summary>
		/// Arguments are read as flag and value pairs, so an odd trailing flag such as "--scene X
		/// --seed" is dropped because i + 1 &lt; args.Length fails for it. A flag given twice keeps
		/// its last value, and unknown flags are skipped.
		/// </summary>
		static void Main(string[] args)
		{
			string scene = "baseScene";
			for (int i = 0; i + 1 < args.Length; i += 2)
			{
				if (args[i] == "--scene") scene = args[i + 1];
				else if (args[i] == "--prefs") PlayerPrefs.path = args[i + 1];
				else if (args[i] == "--server") PhotonNetwork.serverAddress = args[i + 1];
				else if (args[i] == "--seed") UnityEngine.Random.InitState(int.Parse(args[i + 1]));
			}
			// Console play is always paced, so frames track the wall clock while a person types.
			Run(Console.In, true, scene);
		}

		/// <summary>Starts the program on a scene (none: goes on where it is) and runs commands until quit or the end of input.</summary>
		public static void Run(TextReader input, bool pace, string scene = "baseScene")
		{
			// A null scene leaves the engine, network and inputs as they are, so a test can go on
			// from where an earlier Run stopped.
			if (scene != null)
			{
				PhotonNetwork.Disconnect();
				EngineLoop.Reset();
				// The builders are registered before LoadScene looks up the scene by name.
				Scenes.Register();
				// The axes are zeroed so a stick position left by an earlier run does not move the
				// new scene.
				CrossPlatformInputManager.SetAxis("Horizontal", 0);
				CrossPlatformInputManager.SetAxis("Vertical", 0);
				EngineLoop.LoadScene(scene);
			}

			var lines = new BlockingCollection<string>();
			// In paced mode a background thread feeds the queue, so frames keep running while a
			// line is awaited and the thread never keeps the process alive. Unpaced, all input is
			// read first, and the queue is completed at once.
			if (pace)
				new Thread(() => { string l; while ((l = input.ReadLine()) != null) lines.Add(l); lines.CompleteAdding(); }) { IsBackground = true }.Start();
			else
			{
				string l;
				while ((l = input.ReadLine()) != null) lines.Add(l);
				lines.CompleteAdding();
			}

			var clock = Stopwatch.StartNew();
			float waitUntil = 0;
			while (!EngineLoop.quitRequested)
			{
				EngineLoop.Frame();
				PhotonNetwork.Service();
				if (pace)
				{
					// Sleeps only while game time is ahead of wall time: at Time.time 2.5 s with
					// 2400 ms elapsed it sleeps 100 ms; if the game is behind, it does not sleep.
					int ms = (int)(Time.time * 1000 - clock.ElapsedMilliseconds);
					if (ms > 0) Thread.Sleep(ms);
				}
				// Every queued command runs in the same frame until a wait is pending. The 1e-4
				// margin keeps float rounding from holding a wait open one frame too long.
				while (Time.time >= waitUntil - 1e-4f && lines.TryTake(out var line))
				{
					if (line.Trim().Length == 0) continue;
					EngineLoop.output("> " + line);
					// Splits only at the first space, so "tap A B" gives the verb "tap" and the
					// rest "A B".
					var parts = line.Trim().Split(' ', 2);
					// A wait is counted from now: "wait 1.5" at Time.time 3.0 holds commands until
					// 4.5. The invariant culture reads "1.5" the same way under any locale.
					if (parts[0] == "wait") waitUntil = Time.time + float.Parse(parts[1], CultureInfo.InvariantCulture);
					else Command(parts[0], parts.Length > 1 ? parts[1] : "");
					// Returns at once on quit, so lines after "quit" are never run.
					if (EngineLoop.quitRequested) return;
				}
				// Input alone does not end the run: a trailing wait keeps frames going until it
				// expires.
				if (lines.IsCompleted && Time.time >= waitUntil - 1e-4f) return;
			}
		}

		/// <summary>
		/// Returns the first active object with that exact name that has a T, or null. Objects
		/// inside hidden panels are not found.
		/// </summary>
		static T Find<T>(string name) where T : Component => EngineLoop.objects
			.Where(o => o.name == name && o.activeInHierarchy).Select(o => o.GetComponent<T>()).FirstOrDefault(c => c != null);

		static void Command(string verb, string rest)
		{
			// Empty entries are removed, so runs of spaces between arguments do not count as
			// words.
			var words = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			switch (verb)
			{
				case "tap":
					// The whole rest is the name, because button names can hold spaces, such as
					// "timeline_control.tap_btns_click game_play".
					var button = Find<Button>(rest);
					if (button != null && button.enabled) button.onClick.Invoke();
					else EngineLoop.output("[host] no button " + rest + " on the screen");
					break;
				case "toggle":
					var toggle = Find<Toggle>(words[0]);
					// Any word other than "on" turns the toggle off.
					if (toggle != null) toggle.isOn = words[1] == "on";
					else EngineLoop.output("[host] no toggle " + words[0] + " on the screen");
					break;
				case "slide":
					var slider = Find<Slider>(words[0]);
					if (slider != null) slider.value = float.Parse(words[1], CultureInfo.InvariantCulture);
					else EngineLoop.output("[host] no slider " + words[0] + " on the screen");
					break;
				case "type":
					var field = Find<InputField>(words[0]);
					// The text after the field name is kept as typed, inner spaces included: a
					// rest of "nameField Ann Lee" sets "Ann Lee", and a field name alone sets "".
					if (field != null) field.text = words.Length > 1 ? rest.Substring(words[0].Length + 1) : "";
					else EngineLoop.output("[host] no input field " + words[0] + " on the screen");
					break;
				case "key":
					// The key name must match a KeyCode member exactly.
					Input.Press((KeyCode)Enum.Parse(typeof(KeyCode), rest));
					break;
				case "stick":
					// Both axes hold their values until the next stick command or a scene load.
					CrossPlatformInputManager.SetAxis("Horizontal", float.Parse(words[0], CultureInfo.InvariantCulture));
					CrossPlatformInputManager.SetAxis("Vertical", float.Parse(words[1], CultureInfo.InvariantCulture));
					break;
				case "pause":
					// "pause on" sends focus false and then pause true, and any other argument
					// sends the reverse, both in that order.
					EngineLoop.Broadcast("OnApplicationFocus", rest != "on");
					EngineLoop.Broadcast("OnApplicationPause", rest == "on");
					break;
				case "show":
					EngineLoop.output(Show());
					break;
				case "quit":
					EngineLoop.quitRequested = true;
					break;
				default:
					EngineLoop.output("[host] unknown command " + verb);
					break;
			}
		}

		/// <summary>The screen: the scene, every active object, control values, and each character.</summary>
		public static string Show()
		{
			var sb = new StringBuilder();
			// The time is printed to one decimal, so "at 12.3 s".
			sb.AppendLine($"scene {EngineLoop.activeScene} at {Time.time:0.0} s");
			// The roots are active objects with no parent. ToList takes a snapshot before the
			// walk.
			foreach (var root in EngineLoop.objects.Where(o => o.transform.parent == null && o.activeInHierarchy).ToList())
				Describe(root, 0, sb);
			return sb.ToString().TrimEnd();
		}

		static void Describe(GameObject o, int depth, StringBuilder sb)
		{
			var parts = new StringBuilder();
			// Switch cases are tried top to bottom, so the MonoBehaviour case stays last to catch
			// only the scripts the cases above it do not match.
			foreach (var c in o.components)
				switch (c)
				{
					case Text t when t.enabled: parts.Append($" text \"{t.text}\""); break;
					case TextMeshProUGUI t when t.enabled: parts.Append($" text \"{t.text}\""); break;
					case Toggle t: parts.Append(t.isOn ? " toggle on" : " toggle off"); break;
					case Slider s: parts.Append($" slider {s.value:0.##}"); break;
					case Button: parts.Append(" button"); break;
					case InputField f: parts.Append($" field \"{f.text}\""); break;
					case Image i when i.enabled && i.sprite != null: parts.Append($" image {i.sprite.name}"); break;
					// For example, " audio volume 0.5 playing menu_music" when the source is
					// playing, or " audio volume 0.5" when it is not.
					case AudioSource a when a.enabled: parts.Append($" audio volume {a.volume:0.##}{(a.isPlaying ? " playing " + (a.clip ? a.clip.name : "") : "")}"); break;
					case Camera: parts.Append(" camera"); break;
					case PlayableDirector d: parts.Append(d.playing ? $" playing {d.playableAsset.name}" : " stopped"); break;
					// Listed only when it has an integer or a trigger. Triggers are sorted, and
					// integers keep the dictionary's order.
					case Animator a when a.integers.Count + a.triggers.Count > 0:
						parts.Append(" animator " + string.Join(" ", a.integers.Select(kv => kv.Key + "=" + kv.Value).Concat(a.triggers.OrderBy(x => x))));
						break;
					case MonoBehaviour m: parts.Append(Scenes.Character(m)); break;
				}
			// Each level indents two spaces, followed by the name and every component fragment in
			// component order.
			sb.AppendLine(new string(' ', depth * 2) + o.name + parts);
			if (parts.ToString().Contains(" at (")) return; // a character: its state line stands for its parts
			// Only active children are walked, on a snapshot.
			foreach (var child in o.transform.children.Where(c => c.gameObject.activeInHierarchy).ToList())
				Describe(child.gameObject, depth + 1, sb);
		}
	}
}
