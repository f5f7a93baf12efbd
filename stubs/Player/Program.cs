// The start: Unity is not here, so this console program does Unity's part and no more. It builds the boot scene,
// runs frames, loads scenes through its scene table (Scenes.cs) and reads typed commands on standard input,
// one a line, as a finger would act on the screen:
//   frames N              run N frames (about 60 a second)
//   wait SECONDS          run frames for that long
//   click PATH            an NGUI tap on the object at PATH (UIButton.current, its onClick delegates, OnClick)
//   call PATH METHOD [ARG]  what the scene's inspector or an animation event would have called
//   input PATH [TEXT]     type TEXT (or nothing) into the UIInput at PATH and submit it
//   drag PATH TARGET      drag the NGUI drag-drop item at PATH and drop it on TARGET
//   tap PATH              a touch on a collider object (OnMouseDown, then OnMouseUp)
//   tapat PATH X Y        a touch at the point (X, Y) in PATH's space: on the active collider object under PATH nearest that point
//                         (pooled objects such as the puzzle's cells share one name; a finger finds them by place)
//   dump [PATH]           the active objects under PATH with their labels' text, sprite names and values
//   scene                 the loaded scene's name
//   quit
// PATH is an object's name or the end of its path in the hierarchy ("DialogPanel/CommonOkDialog/ButtonOk").
// It prints scene loads and the code's Debug.Log lines; each command ends with a line "# ok" or "# error ...".
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Player
{
	public static class Program
	{
		const double FrameSeconds = 1.0 / 60;
		static readonly Stopwatch sClock = Stopwatch.StartNew();
		static double sLastFrame;

		public static int Main(string[] args)
		{
			Console.OutputEncoding = System.Text.Encoding.UTF8;
			// the game stands still while the player reads the next command: a frame after such a pause counts as two at most
			Time.maximumDeltaTime = (float)(2 * FrameSeconds);
			Scenes.Register();
			Scenes.Boot();
			Frames(1);
			string line;
			while (!Application.QuitRequested && (line = Console.ReadLine()) != null)
			{
				line = line.Trim();
				if (line.Length == 0 || line.StartsWith("#")) continue;
				Console.WriteLine("> " + line);
				try
				{
					if (!Run(line)) break;
					Console.WriteLine("# ok");
				}
				catch (Exception e)
				{
					Console.WriteLine("# error " + e.Message);
				}
				Console.Out.Flush();
			}
			return 0;
		}

		static bool Run(string line)
		{
			string[] words = line.Split(new[] { ' ' }, 2);
			string rest = words.Length > 1 ? words[1].Trim() : "";
			switch (words[0])
			{
				case "frames": Frames(int.Parse(rest)); return true;
				case "wait": Wait(double.Parse(rest, CultureInfo.InvariantCulture)); return true;
				case "scene": Console.WriteLine(Application.loadedLevelName); return true;
				case "dump": Dump(rest); return true;
				case "click": Ui.Click(Find(rest)); Frames(1); return true;
				case "input":
				{
					string[] p = SplitPath(rest, true);
					Ui.Input(Find(p[0]), p[1]);
					Frames(1);
					return true;
				}
				case "drag":
				{
					string[] p = SplitPath(rest);
					Ui.Drag(Find(p[0]), Find(p[1]));
					Frames(1);
					return true;
				}
				case "tap": Ui.Tap(Find(rest)); Frames(1); return true;
				case "tapat":
				{
					string[] p = SplitPath(rest);
					string[] xy = p[1].Split(' ', StringSplitOptions.RemoveEmptyEntries);
					Ui.Tap(Nearest(Find(p[0]).transform, float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture)));
					Frames(1);
					return true;
				}
				case "call": Call(rest); Frames(1); return true;
				case "quit": return false;
				default: throw new Exception("unknown command " + words[0]);
			}
		}

		// "PATH rest": a path may hold spaces ("UI Root/..."), so the path ends at the last word that names an object.
		static string[] SplitPath(string text, bool restMayBeEmpty = false)
		{
			string[] words = text.Split(' ');
			for (int n = restMayBeEmpty ? words.Length : words.Length - 1; n >= 1; n--)
			{
				string path = string.Join(" ", words.Take(n));
				if (Lookup(path) != null) return new[] { path, string.Join(" ", words.Skip(n)) };
			}
			throw new Exception("no object in " + text);
		}

		// ---- frames and time ----
		public static void Frames(int n)
		{
			for (int i = 0; i < n && !Application.QuitRequested; i++)
			{
				double wait = sLastFrame + FrameSeconds - sClock.Elapsed.TotalSeconds;
				if (wait > 0) Thread.Sleep(TimeSpan.FromSeconds(wait));
				sLastFrame = sClock.Elapsed.TotalSeconds;
				Engine.Frame();
				Input.MouseUp.Clear();
			}
		}
		static void Wait(double seconds)
		{
			double end = sClock.Elapsed.TotalSeconds + seconds;
			while (sClock.Elapsed.TotalSeconds < end && !Application.QuitRequested) Frames(1);
		}

		// ---- finding what a command names: the scene's objects by path end, active ones first; nothing is made ----
		public static GameObject Lookup(string path)
		{
			string[] parts = path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length == 0) return null;
			var hits = Engine.AllObjects().Where(g => EndsWith(g.transform, parts)).ToList();
			return hits.FirstOrDefault(g => g.activeInHierarchy) ?? hits.FirstOrDefault();
		}
		// The active collider object under root whose position in root's space is nearest (x, y).
		static GameObject Nearest(Transform root, float x, float y)
		{
			GameObject best = null;
			float bestDistance = float.MaxValue;
			foreach (Collider c in root.GetComponentsInChildren<Collider>())
			{
				if (!c.gameObject.activeInHierarchy) continue;
				Vector3 at = Vector3.zero;
				for (Transform t = c.transform; t != null && t != root; t = t.parent) at += t.localPosition;
				float d = (at.x - x) * (at.x - x) + (at.y - y) * (at.y - y);
				if (d < bestDistance) { bestDistance = d; best = c.gameObject; }
			}
			if (best == null) throw new Exception("nothing to touch under " + root.name);
			return best;
		}

		public static GameObject Find(string path)
		{
			GameObject g = Lookup(path);
			if (g == null) throw new Exception("no object " + path);
			return g;
		}
		static bool EndsWith(Transform t, string[] parts)
		{
			for (int i = parts.Length - 1; i >= 0; i--, t = t.parent)
				if (t == null || t.name != parts[i]) return false;
			return true;
		}
		public static string PathOf(Transform t)
		{
			string p = t.name;
			for (t = t.parent; t != null; t = t.parent) p = t.name + "/" + p;
			return p;
		}

		// ---- call: a method of one of the object's components, by name, with one plain argument at most ----
		static void Call(string text)
		{
			string[] p = SplitPath(text);
			GameObject target = Find(p[0]);
			string[] rest = p[1].Split(new[] { ' ' }, 2);
			string method = rest[0];
			string arg = rest.Length > 1 ? rest[1] : null;
			foreach (MonoBehaviour mb in target.GetComponents<MonoBehaviour>())
			{
				for (Type t = mb.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				{
					MethodInfo m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.FirstOrDefault(x => x.Name == method && x.GetParameters().Length == (arg == null ? 0 : 1));
					if (m == null) continue;
					object[] args = arg == null ? new object[0] : new[] { Convert(arg, m.GetParameters()[0].ParameterType) };
					object r;
					try { r = m.Invoke(mb, args); }
					catch (TargetInvocationException e) { Debug.LogException(e.InnerException); throw new Exception(e.InnerException.Message); }
					if (r is IEnumerator co) mb.StartCoroutine(co);
					return;
				}
			}
			throw new Exception("no method " + method + " on " + p[0]);
		}
		static object Convert(string arg, Type type)
		{
			if (type == typeof(string)) return arg;
			if (type == typeof(GameObject)) return Find(arg);
			if (type.IsEnum) return System.Enum.Parse(type, arg);
			return System.Convert.ChangeType(arg, type, CultureInfo.InvariantCulture);
		}

		// ---- dump: what the screen shows ----
		static void Dump(string path)
		{
			IEnumerable<GameObject> roots = path.Length == 0 ? Engine.RootObjects() : new[] { Find(path) };
			foreach (GameObject root in roots) Dump(root.transform, 0);
		}
		static void Dump(Transform t, int depth)
		{
			if (!t.gameObject.activeInHierarchy) return;
			string shown = Ui.Describe(t.gameObject);
			Console.WriteLine(new string(' ', depth * 2) + t.name + (shown.Length > 0 ? "  " + shown : ""));
			foreach (Transform c in t) Dump(c, depth + 1);
		}
	}
}
