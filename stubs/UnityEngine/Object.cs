// Stand-in for the Unity engine's object model (UnityEngine.Object, GameObject, Component, Behaviour,
// MonoBehaviour, Transform): Unity is not here, so this keeps the objects, their hierarchy and their lifecycle
// the way the game's code expects of Unity. The frame loop and scene loading live in Engine.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public partial class Object
	{
		static int sNextId;
		readonly int mInstanceId = ++sNextId;
		internal bool mDestroyed;
		string mName;

		public virtual string name { get { return mName; } set { mName = value; } }
		public int GetInstanceID() { return mInstanceId; }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.mDestroyed; }
		public static bool operator ==(Object a, Object b)
		{
			if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public override bool Equals(object o) { return o is Object other ? this == other : (o == null && IsNull(this)); }
		public override int GetHashCode() { return mInstanceId; }
		public override string ToString() { return (mName ?? "") + " (" + GetType().FullName + ")"; }

		public static void Destroy(Object o) { Destroy(o, 0f); }
		public static void Destroy(Object o, float t) { if (!IsNull(o)) Engine.ScheduleDestroy(o, t); }
		public static void DontDestroyOnLoad(Object o)
		{
			GameObject go = o as GameObject ?? (o as Component)?.gameObject;
			if (go == null) return;
			// as in Unity, only a root object is kept; for a child it warns and does nothing
			if (go.transform.parent != null) { Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects."); return; }
			go.mKeepOnLoad = true;
		}

		public static Object Instantiate(Object original) { return Engine.Clone(original, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			Object o = Engine.Clone(original, null);
			Transform t = (o as GameObject)?.transform ?? (o as Component)?.transform;
			if (t != null) { t.position = position; t.rotation = rotation; }
			return o;
		}
		public static T Instantiate<T>(T original) where T : Object { return (T)Engine.Clone(original, null); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{ return (T)Instantiate((Object)original, position, rotation); }

		public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
		public static Object[] FindObjectsOfType(Type type)
		{
			return Engine.AllObjects().Where(g => g.activeInHierarchy)
				.SelectMany(g => g.mComponents.Where(c => !c.mDestroyed && type.IsInstanceOfType(c)).Cast<Object>()
					.Concat(type.IsInstanceOfType(g) ? new Object[] { g } : new Object[0])).ToArray();
		}
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public partial class GameObject : Object
	{
		internal readonly List<Component> mComponents = new List<Component>();
		internal bool mActiveSelf = true;
		internal bool mKeepOnLoad;
		// a blank object that the scene would have held: made where the code looked it up, not by the code itself
		internal bool mPlaceholder;
		// an asset (a prefab from Resources or a bundle): not in the scene, no lifecycle
		internal bool mAsset;
		// the scene lists all of this object's children: a child path it does not hold is not made
		internal bool mChildrenListed;
		Transform mTransform;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, false, null) { }
		internal GameObject(string name, bool asset, Transform parent)
		{
			this.name = name;
			mAsset = asset;
			mTransform = new Transform();
			mTransform.mGameObject = this;
			mComponents.Add(mTransform);
			if (parent != null) mTransform.SetParent(parent, false);
			if (!asset) Engine.Register(this);
		}

		public Transform transform { get { return mTransform; } }
		public GameObject gameObject { get { return this; } }
		public string tag { get; set; } = "Untagged";
		public int layer { get; set; }
		public bool activeSelf { get { return mActiveSelf; } }
		public bool activeInHierarchy
		{
			get
			{
				if (mDestroyed || !mActiveSelf) return false;
				Transform p = mTransform.parent;
				return p == null || p.gameObject.activeInHierarchy;
			}
		}
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider2D collider2D { get { return GetComponent<Collider2D>(); } }

		public void SetActive(bool value)
		{
			if (mActiveSelf == value) return;
			bool was = activeInHierarchy;
			mActiveSelf = value;
			bool now = activeInHierarchy;
			if (was != now) Engine.ActivationChanged(this, now);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			if (type == typeof(Transform)) return mTransform;
			Component c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			return c;
		}
		internal void Attach(Component c)
		{
			c.mGameObject = this;
			mComponents.Add(c);
			if (!mAsset && activeInHierarchy) Engine.Awaken(c);
		}

		// Unity's scene would have held any component that the code asks of a blank object: give it one.
		Component Lookup(Type type)
		{
			foreach (Component c in mComponents)
				if (!c.mDestroyed && type.IsInstanceOfType(c)) return c;
			// A missing component on a placeholder object is created on first request here, unlike
			// Unity, whose GetComponent returns null and never adds a component.
			if (mPlaceholder && !type.IsAbstract && !type.IsInterface && typeof(Component).IsAssignableFrom(type))
				return AddComponent(type);
			return null;
		}
		public T GetComponent<T>() { return (T)(object)Lookup(typeof(T)); }
		public Component GetComponent(Type type) { return Lookup(type); }
		public Component GetComponent(string type) { Type t = Engine.FindType(type); return t == null ? null : Lookup(t); }
		public T[] GetComponents<T>() { return mComponents.Where(c => !c.mDestroyed && c is T).Cast<T>().ToArray(); }
		public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>(false).FirstOrDefault(); }
		public T GetComponentInChildren<T>(bool includeInactive) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
		}
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			return mTransform.SelfAndDescendants().Where(t => includeInactive || t.gameObject.activeInHierarchy)
				.SelectMany(t => t.gameObject.mComponents).Where(c => !c.mDestroyed && type.IsInstanceOfType(c)).ToArray();
		}
		public T GetComponentInParent<T>()
		{
			// This search also covers inactive objects and inactive parents, unlike Unity, where
			// GetComponentInParent<T>() skips components on inactive GameObjects.
			for (Transform t = mTransform; t != null; t = t.parent)
				foreach (Component c in t.gameObject.mComponents) if (!c.mDestroyed && c is T) return (T)(object)c;
			return default(T);
		}

		public void SendMessage(string method, SendMessageOptions options) { SendMessage(method, null, options); }
		public void SendMessage(string method, object value, SendMessageOptions options)
		{
			bool any = false;
			foreach (Component c in mComponents.ToList())
				if (c is MonoBehaviour && !c.mDestroyed) any |= Engine.CallMessage(c, method, value);
			if (!any && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + method + " has no receiver!");
		}

		// GameObject.Find: an active object by name, or by path ("A/B/C", matched as the end of its hierarchy path).
		// A path that no object holds is made on the spot as a blank placeholder, as the scene would have held it.
		public static GameObject Find(string name)
		{
			string[] parts = Engine.SplitPath(name);
			if (parts.Length == 0) return null;
			GameObject hit = null;
			bool exists = false;
			foreach (GameObject g in Engine.AllObjects())
			{
				if (!Engine.PathEndsWith(g.transform, parts)) continue;
				exists = true;
				if (g.activeInHierarchy) { hit = g; break; }
			}
			if (hit != null || exists) return hit;
			// The path's first steps may stand already (as the end of some object's path): the rest is made under them.
			for (int n = parts.Length - 1; n > 0; n--)
			{
				string[] head = parts.Take(n).ToArray();
				GameObject from = Engine.AllObjects().Where(g => Engine.PathEndsWith(g.transform, head)).OrderBy(g => g.activeInHierarchy ? 0 : 1).FirstOrDefault();
				if (from != null) return Engine.MakePlaceholderPath(from.transform, parts.Skip(n).ToArray())?.gameObject;
			}
			// Where no object holds the path, Unity's GameObject.Find returns null; this stub
			// creates the missing steps instead.
			return Engine.MakePlaceholderPath(null, parts)?.gameObject;
		}
	}

	public partial class Component : Object
	{
		internal GameObject mGameObject;
		public GameObject gameObject { get { return mGameObject; } }
		public Transform transform { get { return mGameObject?.transform; } }
		public override string name { get { return mGameObject?.name; } set { if (mGameObject != null) mGameObject.name = value; } }
		public Renderer renderer { get { return mGameObject.renderer; } }

		public T GetComponent<T>() { return mGameObject.GetComponent<T>(); }
		public Component GetComponent(Type type) { return mGameObject.GetComponent(type); }
		public T[] GetComponentsInChildren<T>() { return mGameObject.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return mGameObject.GetComponentsInChildren<T>(includeInactive); }
	}

	public partial class Behaviour : Component
	{
		bool mEnabled = true;
		public bool enabled
		{
			get { return mEnabled; }
			set
			{
				if (mEnabled == value) return;
				mEnabled = value;
				Engine.EnabledChanged(this);
			}
		}
	}

	public partial class MonoBehaviour : Behaviour
	{
		internal bool mAwoken, mStarted, mEnabledCalled;

		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine, null); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			object r = Engine.CallMethod(this, methodName, value == null ? new object[0] : new[] { value }, true);
			return r is IEnumerator e ? Engine.StartCoroutine(this, e, methodName) : null;
		}
		public void StopCoroutine(string methodName) { Engine.StopCoroutines(this, c => c.mMethodName == methodName); }
		public void StopAllCoroutines() { Engine.StopCoroutines(this, c => true); }
	}

	public partial class Transform : Component, IEnumerable
	{
		internal Transform mParent;
		internal readonly List<Transform> mChildren = new List<Transform>();
		Vector3 mLocalPosition = Vector3.zero;
		Quaternion mLocalRotation = Quaternion.identity;
		Vector3 mLocalScale = Vector3.one;

		public Transform parent { get { return mParent; } set { SetParent(value, true); } }
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == mParent) return;
			Vector3 world = position;
			bool was = mGameObject.activeInHierarchy;
			mParent?.mChildren.Remove(this);
			mParent = p;
			p?.mChildren.Add(this);
			if (worldPositionStays) position = world;
			bool now = mGameObject.activeInHierarchy;
			if (was != now) Engine.ActivationChanged(mGameObject, now);
		}
		public int childCount { get { return mChildren.Count; } }
		public int GetChildCount() { return mChildren.Count; }
		public Transform GetChild(int index) { return mChildren[index]; }
		public IEnumerator GetEnumerator() { return mChildren.ToList().GetEnumerator(); }

		// Transform.Find: a child by relative path, active or not; a path that no object holds is made on the spot
		// as a blank placeholder, as the scene would have held it.
		public Transform Find(string name)
		{
			string[] parts = Engine.SplitPath(name);
			if (parts.Length == 0) return this;
			// Unity's Transform.Find returns null when no child holds the path; here the missing
			// path is created under this transform instead.
			return Engine.MakePlaceholderPath(this, parts);
		}
		public Transform FindChild(string name) { return Find(name); }

		internal IEnumerable<Transform> SelfAndDescendants()
		{
			yield return this;
			foreach (Transform c in mChildren.ToList())
				foreach (Transform d in c.SelfAndDescendants()) yield return d;
		}

		public Vector3 localPosition { get { return mLocalPosition; } set { mLocalPosition = value; } }
		public Quaternion localRotation { get { return mLocalRotation; } set { mLocalRotation = value; } }
		public Vector3 localScale { get { return mLocalScale; } set { mLocalScale = value; } }
		public Quaternion rotation
		{
			get { Quaternion r = mLocalRotation; for (Transform t = mParent; t != null; t = t.mParent) r = t.mLocalRotation * r; return r; }
			set { mLocalRotation = mParent == null ? value : Quaternion.Inverse(mParent.rotation) * value; }
		}
		public Vector3 position
		{
			get { return mParent == null ? mLocalPosition : mParent.TransformPoint(mLocalPosition); }
			set { mLocalPosition = mParent == null ? value : mParent.InverseTransformPoint(value); }
		}
		public Vector3 TransformPoint(Vector3 p) { Vector3 w = mLocalRotation * Vector3.Scale(p, mLocalScale) + mLocalPosition; return mParent == null ? w : mParent.TransformPoint(w); }
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 l = mParent == null ? p : mParent.InverseTransformPoint(p);
			l = Quaternion.Inverse(mLocalRotation) * (l - mLocalPosition);
			return new Vector3(Div(l.x, mLocalScale.x), Div(l.y, mLocalScale.y), Div(l.z, mLocalScale.z));
		}
		static float Div(float a, float b) { return b == 0f ? 0f : a / b; }
		public void Rotate(Vector3 euler) { mLocalRotation = mLocalRotation * Quaternion.Euler(euler); }
		public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }
	}

	public partial class YieldInstruction { }
	public partial class WaitForSeconds : YieldInstruction
	{
		internal readonly float mSeconds;
		public WaitForSeconds(float seconds) { mSeconds = seconds; }
	}
	public partial class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
	}

	// A running coroutine: a stack of enumerators, the caller's own enumerator at the bottom, stepped by Engine.
	public sealed partial class Coroutine : YieldInstruction
	{
		internal MonoBehaviour mOwner;
		internal IEnumerator mRoot;
		internal string mMethodName;
		internal readonly Stack<IEnumerator> mStack = new Stack<IEnumerator>();
		internal Func<bool> mWait;
		internal bool mDone;
	}
}
