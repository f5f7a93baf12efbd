// Stand-in for the Unity engine's run-time: the live objects, the lifecycle messages (Awake, OnEnable, Start,
// Update, LateUpdate, OnDisable, OnDestroy), coroutines, Destroy, Instantiate, scene loading through the
// table that the start (stubs/Player) registers, and the blank placeholders for scene content that is not here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static partial class Engine
	{
		static readonly List<GameObject> sObjects = new List<GameObject>();
		static readonly List<Coroutine> sCoroutines = new List<Coroutine>();
		static readonly List<KeyValuePair<float, Object>> sDestroyQueue = new List<KeyValuePair<float, Object>>();
		static string sPendingScene;

		// The start registers how a scene is built: it gets the scene's name and makes its objects.
		public static Action<string> SceneBuilder;
		// Scene names that the builder knows, for Application.LoadLevel(int) and loadedLevel.
		public static List<string> SceneNames = new List<string>();
		public static string LoadedSceneName = "";
		public static int FrameCount;

		internal static void Register(GameObject g) { sObjects.Add(g); }
		public static IEnumerable<GameObject> AllObjects() { return sObjects.Where(g => !g.mDestroyed).ToList(); }
		public static IEnumerable<GameObject> RootObjects() { return AllObjects().Where(g => g.transform.parent == null); }

		// ---- lifecycle ----
		// While a scene is being built, Awake waits until all of its objects stand, as Unity loads a scene whole.
		static List<Component> sDeferred;
		internal static void Awaken(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null || mb.mDestroyed) return;
			if (sDeferred != null) { sDeferred.Add(mb); return; }
			if (!mb.mAwoken)
			{
				mb.mAwoken = true;
				CallMessage(mb, "Awake", null);
			}
			if (mb.enabled && !mb.mEnabledCalled && !mb.mDestroyed && mb.gameObject.activeInHierarchy)
			{
				mb.mEnabledCalled = true;
				CallMessage(mb, "OnEnable", null);
			}
		}
		static void Disable(MonoBehaviour mb)
		{
			if (!mb.mEnabledCalled) return;
			mb.mEnabledCalled = false;
			CallMessage(mb, "OnDisable", null);
		}
		internal static void ActivationChanged(GameObject g, bool active)
		{
			if (g.mAsset) return;
			foreach (Transform t in g.transform.SelfAndDescendants().ToList())
			{
				if (t.gameObject.activeInHierarchy != active) continue;
				foreach (Component c in t.gameObject.mComponents.ToList())
				{
					if (!(c is MonoBehaviour mb) || mb.mDestroyed) continue;
					if (active) Awaken(mb);
					else { StopCoroutines(mb, x => true); Disable(mb); }
				}
			}
		}
		internal static void EnabledChanged(Behaviour b)
		{
			if (!(b is MonoBehaviour mb) || mb.mGameObject == null || mb.mGameObject.mAsset) return;
			if (b.enabled) Awaken(mb); else Disable(mb);
		}

		// ---- messages: private methods found by reflection, most-derived first ----
		static readonly Dictionary<(Type, string), MethodInfo> sMethods = new Dictionary<(Type, string), MethodInfo>();
		internal static MethodInfo FindMethod(Type type, string name)
		{
			if (sMethods.TryGetValue((type, name), out MethodInfo found)) return found;
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				found = t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(m => m.Name == name && !m.IsGenericMethodDefinition).OrderBy(m => m.GetParameters().Length).FirstOrDefault();
				if (found != null) break;
			}
			sMethods[(type, name)] = found;
			return found;
		}
		// Calls a method by name; a method with fewer parameters than the values given gets the first ones, as Unity does.
		internal static object CallMethod(Component c, string name, object[] args, bool logMissing)
		{
			MethodInfo m = FindMethod(c.GetType(), name);
			if (m == null)
			{
				if (logMissing) Debug.LogError("Coroutine '" + name + "' couldn't be started on " + c.GetType().Name);
				return null;
			}
			ParameterInfo[] ps = m.GetParameters();
			object[] call = new object[ps.Length];
			for (int i = 0; i < ps.Length; i++)
				call[i] = args != null && i < args.Length ? args[i] : (ps[i].HasDefaultValue ? ps[i].DefaultValue : null);
			try { return m.Invoke(m.IsStatic ? null : c, call); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return null; }
		}
		internal static bool CallMessage(Component c, string name, object arg)
		{
			if (c.mDestroyed || FindMethod(c.GetType(), name) == null) return false;
			object r = CallMethod(c, name, arg == null ? null : new[] { arg }, false);
			if (r is IEnumerator e && c is MonoBehaviour mb) StartCoroutine(mb, e, name);
			return true;
		}

		// ---- coroutines ----
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			var co = new Coroutine { mOwner = owner, mRoot = routine, mMethodName = methodName };
			if (routine == null) { co.mDone = true; return co; }
			co.mStack.Push(routine);
			Step(co);
			if (!co.mDone) sCoroutines.Add(co);
			return co;
		}
		internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
		{
			foreach (Coroutine co in sCoroutines.Where(c => c.mOwner == owner && which(c)).ToList())
			{
				co.mDone = true;
				sCoroutines.Remove(co);
			}
		}
		static void Step(Coroutine co)
		{
			while (!co.mDone)
			{
				if (co.mWait != null)
				{
					if (!co.mWait()) return;
					co.mWait = null;
				}
				IEnumerator top = co.mStack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); co.mDone = true; return; }
				if (!moved)
				{
					co.mStack.Pop();
					if (co.mStack.Count == 0) { co.mDone = true; return; }
					continue;
				}
				object cur = top.Current;
				switch (cur)
				{
					case null: return;
					case WaitForSeconds w: { float end = Time.time + w.mSeconds; co.mWait = () => Time.time >= end; return; }
					case Coroutine c: if (c.mDone) continue; co.mWait = () => c.mDone; return;
					case IEnumerator e: co.mStack.Push(e); continue;
					case WWW w: if (w.isDone) continue; co.mWait = () => w.isDone; return;
					case AsyncOperation a: if (a.isDone) continue; co.mWait = () => a.isDone; return;
					// Any other yielded value resumes only at the next frame's coroutine step,
					// like yield null. In Unity, a WaitForEndOfFrame resumes at the end of the
					// same frame, and a WaitForFixedUpdate resumes after the fixed update.
					default: return;
				}
			}
		}

		// ---- destroy ----
		internal static void ScheduleDestroy(Object o, float t) { sDestroyQueue.Add(new KeyValuePair<float, Object>(Time.time + t, o)); }
		internal static void DestroyNow(Object o)
		{
			if (o.mDestroyed) return;
			if (o is GameObject g)
			{
				foreach (Transform t in g.transform.SelfAndDescendants().Reverse().ToList())
				{
					foreach (Component c in t.gameObject.mComponents.ToList()) DestroyComponent(c);
					t.gameObject.mDestroyed = true;
				}
				g.transform.mParent?.mChildren.Remove(g.transform);
				g.transform.mParent = null;
				sObjects.RemoveAll(x => x.mDestroyed);
			}
			else if (o is Transform tr) DestroyNow(tr.gameObject);
			else if (o is Component c) { DestroyComponent(c); c.mGameObject?.mComponents.Remove(c); }
			else o.mDestroyed = true;
		}
		static void DestroyComponent(Component c)
		{
			if (c.mDestroyed) return;
			if (c is MonoBehaviour mb && !mb.mGameObject.mAsset)
			{
				StopCoroutines(mb, x => true);
				if (mb.gameObject.activeInHierarchy) Disable(mb);
				if (mb.mAwoken) CallMessage(mb, "OnDestroy", null);
			}
			c.mDestroyed = true;
		}

		// ---- one frame ----
		public static void Frame()
		{
			Time.BeginFrame();
			FrameCount++;
			DestroyDue();
			List<MonoBehaviour> live = Behaviours();
			foreach (MonoBehaviour mb in live)
			{
				if (mb.mStarted || !Runs(mb)) continue;
				mb.mStarted = true;
				CallMessage(mb, "Start", null);
			}
			// FixedUpdate runs exactly once per frame here, ahead of Update. Unity instead runs it
			// on a fixed timestep, so a frame can hold zero, one or several FixedUpdate calls.
			foreach (MonoBehaviour mb in live) if (mb.mStarted && Runs(mb)) CallMessage(mb, "FixedUpdate", null);
			foreach (MonoBehaviour mb in live) if (mb.mStarted && Runs(mb)) CallMessage(mb, "Update", null);
			foreach (Coroutine co in sCoroutines.ToList())
			{
				if (co.mDone || co.mOwner.mDestroyed) { sCoroutines.Remove(co); continue; }
				Step(co);
				if (co.mDone) sCoroutines.Remove(co);
			}
			foreach (MonoBehaviour mb in live) if (mb.mStarted && Runs(mb)) CallMessage(mb, "LateUpdate", null);
			DestroyDue();
			if (sPendingScene != null)
			{
				string scene = sPendingScene;
				sPendingScene = null;
				BuildScene(scene);
			}
		}
		// The destroys that are due, carried out at the end of the frame that asked for them and at the start of a frame
		// for those that a command asked for between frames: what is destroyed is gone before the next updates and coroutines.
		static void DestroyDue()
		{
			foreach (var d in sDestroyQueue.Where(d => d.Key <= Time.time).ToList())
			{
				sDestroyQueue.Remove(d);
				DestroyNow(d.Value);
			}
		}
		static bool Runs(MonoBehaviour mb) { return !mb.mDestroyed && mb.mAwoken && mb.enabled && mb.gameObject.activeInHierarchy; }
		static List<MonoBehaviour> Behaviours()
		{
			return AllObjects().SelectMany(g => g.mComponents.OfType<MonoBehaviour>()).Where(Runs).ToList();
		}

		// ---- scenes ----
		public static void LoadScene(string name) { sPendingScene = name; }
		// Leaves what DontDestroyOnLoad kept, and builds the named scene through the start's table.
		public static void BuildScene(string name)
		{
			foreach (GameObject g in RootObjects().Where(g => !g.mKeepOnLoad).ToList()) DestroyNow(g);
			sDestroyQueue.RemoveAll(d => d.Value.mDestroyed);
			LoadedSceneName = name;
			sAbsent.Clear();
			sDeferred = new List<Component>();
			try { SceneBuilder?.Invoke(name); }
			finally
			{
				List<Component> awake = sDeferred;
				sDeferred = null;
				foreach (Component c in awake) if (!c.mDestroyed && c.gameObject.activeInHierarchy) Awaken(c);
			}
		}
		// The scene's content at a path: found, or made as a blank object that the scene holds.
		public static GameObject SceneObject(string path) { return MakePlaceholderPath(null, SplitPath(path)).gameObject; }

		// ---- paths and placeholders ----
		internal static string[] SplitPath(string path)
		{
			return (path ?? "").Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
		}
		static bool PathStands(Transform from, string[] parts)
		{
			Transform cur = from;
			foreach (string p in parts)
			{
				IEnumerable<Transform> pool = cur == null ? RootObjects().Select(g => g.transform) : cur.mChildren;
				cur = pool.FirstOrDefault(t => !t.mDestroyed && t.gameObject.name == p);
				if (cur == null) return false;
			}
			return true;
		}
		internal static bool PathEndsWith(Transform t, string[] parts)
		{
			for (int i = parts.Length - 1; i >= 0; i--, t = t.parent)
				if (t == null || t.gameObject.name != parts[i]) return false;
			return true;
		}
		// Paths that the loaded scene does not hold: a look-up of one finds nothing, as the code's existence checks expect.
		static readonly List<string[]> sAbsent = new List<string[]>();
		public static void Absent(string path) { sAbsent.Add(SplitPath(path)); }
		static bool IsAbsent(Transform from, string[] parts)
		{
			var full = new List<string>(parts);
			for (Transform t = from; t != null; t = t.parent) full.Insert(0, t.gameObject.name);
			foreach (string[] a in sAbsent)
			{
				int n = Math.Min(a.Length, full.Count);
				bool same = true;
				for (int i = 1; i <= n && same; i++) same = a[a.Length - i] == full[full.Count - i];
				if (same) return true;
			}
			return false;
		}

		// Walks the path from a transform (or from the scene's roots) and makes each missing step a blank, active object.
		internal static Transform MakePlaceholderPath(Transform from, string[] parts)
		{
			if (IsAbsent(from, parts) && !PathStands(from, parts)) return null;
			Transform cur = from;
			for (int i = 0; i < parts.Length; i++)
			{
				IEnumerable<Transform> pool = cur == null ? RootObjects().Select(g => g.transform) : cur.mChildren;
				Transform next = pool.FirstOrDefault(t => !t.mDestroyed && t.gameObject.name == parts[i]);
				if (next == null && cur != null && cur.gameObject.mChildrenListed) return null;
				if (next == null)
				{
					bool asset = cur != null && cur.gameObject.mAsset;
					GameObject g = new GameObject(parts[i], asset, cur) { mPlaceholder = true };
					next = g.transform;
				}
				cur = next;
			}
			return cur;
		}
		// A blank asset: what Resources, bundles and missing prefabs give.
		public static GameObject MakeAsset(string name) { return new GameObject(name, true, null) { mPlaceholder = true }; }
		public static bool IsPlaceholder(GameObject g) { return g != null && g.mPlaceholder; }
		// The scene holds only the children of this object that stand now: a lookup of any other child finds nothing.
		public static void ListChildren(GameObject g) { g.mChildrenListed = true; }

		// ---- Instantiate: a deep copy of the hierarchy with its components' fields, references inside it remapped ----
		internal static Object Clone(Object original, Transform parent)
		{
			if (original is GameObject g) return CloneTree(g, parent, true);
			if (original is Component c)
			{
				GameObject copy = CloneTree(c.gameObject, parent, true);
				int index = c.gameObject.mComponents.IndexOf(c);
				return copy.mComponents[index];
			}
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			Object o = (Object)Activator.CreateInstance(original.GetType(), true);
			CopyFields(original, o, new Dictionary<Object, Object>());
			return o;
		}
		static GameObject CloneTree(GameObject source, Transform parent, bool root)
		{
			var map = new Dictionary<Object, Object>();
			GameObject copy = CopyObject(source, parent, map, root);
			foreach (var pair in map.ToList())
				if (pair.Key is Component sc && !(sc is Transform)) CopyFields(sc, pair.Value, map);
			foreach (var pair in map)
				if (pair.Value is GameObject cg && cg.activeInHierarchy)
					foreach (Component c in cg.mComponents.ToList()) Awaken(c);
			return copy;
		}
		static GameObject CopyObject(GameObject source, Transform parent, Dictionary<Object, Object> map, bool root)
		{
			GameObject copy = new GameObject(root ? source.name + "(Clone)" : source.name, false, null);
			copy.mActiveSelf = source.mActiveSelf;
			copy.mPlaceholder = source.mPlaceholder;
			copy.tag = source.tag;
			copy.layer = source.layer;
			if (parent != null) { copy.transform.mParent = parent; parent.mChildren.Add(copy.transform); }
			copy.transform.localPosition = source.transform.localPosition;
			copy.transform.localRotation = source.transform.localRotation;
			copy.transform.localScale = source.transform.localScale;
			map[source] = copy;
			map[source.transform] = copy.transform;
			foreach (Component c in source.mComponents)
			{
				if (c is Transform || c.mDestroyed) continue;
				Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
				cc.mGameObject = copy;
				copy.mComponents.Add(cc);
				map[c] = cc;
			}
			foreach (Transform child in source.transform.mChildren.ToList())
				CopyObject(child.gameObject, copy.transform, map, false);
			return copy;
		}
		static readonly HashSet<string> sEngineFields = new HashSet<string> { "mGameObject", "mAwoken", "mStarted", "mEnabledCalled", "mDestroyed", "mInstanceId" };
		/// <summary>
		/// The copy here is a shallow field-by-field copy. Private fields without SerializeField
		/// are copied as well. Lists, arrays and plain objects end up shared between the original
		/// and the clone. Unity's Instantiate differs: it copies only serialized fields, so the
		/// clone gets its own lists and keeps initializer values for unserialized fields.
		/// References to Objects inside the copied tree are remapped in both.
		/// </summary>
		static void CopyFields(object from, object to, Dictionary<Object, Object> map)
		{
			for (Type t = from.GetType(); t != null && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly && t.Assembly == typeof(Engine).Assembly) continue;
					if (sEngineFields.Contains(f.Name) && t.Assembly == typeof(Engine).Assembly) continue;
					object v = f.GetValue(from);
					if (v is Object o && map.TryGetValue(o, out Object mapped)) v = mapped;
					f.SetValue(to, v);
				}
			}
		}

		// ---- types by name, for GetComponent(string) ----
		public static Type FindType(string name)
		{
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type t = a.GetType(name, false);
				if (t != null) return t;
			}
			return null;
		}
	}

	public abstract partial class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public void Reset() { }
	}
}
