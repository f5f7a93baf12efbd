// Stand-in for the rest of the Unity engine that the code names: the immediate-mode GUI (drawn nowhere, so its
// calls keep their values and no button is ever pressed), the inspector attributes, and the Android Java bridge.
// The bridge: the billing proxy answers unpaid (no product is enabled, a purchase fails) and the push plugin
// answers a registration with a token, calling back as the Java side would through UnitySendMessage.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class GUIStyleState { public Color textColor { get; set; } = Color.black; }
	public partial class GUIStyle
	{
		public GUIStyle() { }
		public GUIStyleState normal { get; set; } = new GUIStyleState();
		public int fontSize { get; set; }
		public Font font { get; set; }
	}
	public partial class GUISkin : Object
	{
		public Font font { get; set; }
	}
	public partial class GUILayoutOption { }

	public static partial class GUI
	{
		public static Color color { get; set; } = Color.white;
		public static bool Button(Rect r, string text) { return false; }
		public static void Label(Rect r, string text) { }
		public static void Label(Rect r, string text, GUIStyle style) { }
		public static void Box(Rect r, string text) { }
		public static void DrawTexture(Rect r, Texture t) { }
	}
	public static partial class GUILayout
	{
		public static bool Button(string text, params GUILayoutOption[] options) { return false; }
		public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { }
		public static void BeginArea(Rect r) { }
		public static void EndArea() { }
		public static Vector2 BeginScrollView(Vector2 pos, bool alwaysHorizontal, bool alwaysVertical, params GUILayoutOption[] options) { return pos; }
		public static void EndScrollView() { }
	}

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menu) { } }

	// The Android Java bridge. Each Java class that the code names is answered here as a device would.
	public partial class AndroidJavaObject : IDisposable
	{
		public readonly string ClassName;
		public AndroidJavaObject(string className, params object[] args) { ClassName = className; }
		public void CallStatic(string method, params object[] args) { AndroidBridge.Call(ClassName, method, args); }
		public T CallStatic<T>(string method, params object[] args) { return AndroidBridge.Call<T>(ClassName, method, args); }
		public void Dispose() { }
	}
	public partial class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}

	public static partial class AndroidBridge
	{
		// The objects that the plugins call back (their names are handed over by Setup / setListener).
		static readonly Dictionary<string, string> sListeners = new Dictionary<string, string>();

		internal static void Call(string cls, string method, object[] args) { Call<object>(cls, method, args); }
		internal static T Call<T>(string cls, string method, object[] args)
		{
			object r = null;
			if (cls.EndsWith(".UnityProxyFennefenIAB")) r = Billing(method, args);
			else if (cls.EndsWith(".WeldarenPushForAndroidPlugin")) r = Push(method, args);
			return r is T t ? t : default(T);
		}

		// In-app billing: unpaid. No product is enabled and a purchase fails.
		static object Billing(string method, object[] args)
		{
			switch (method)
			{
				case "Setup": if (args.Length > 1) sListeners["billing"] = Convert.ToString(args[1]); return null;
				case "RequestCheckProduct": Send("billing", "DidFailedCheckProduct", ""); return null;
				case "Buy": Send("billing", "DidFailedInAppPurchase", ""); return null;
				default: return null;
			}
		}

		// Push: the device registers and answers with a token.
		static object Push(string method, object[] args)
		{
			switch (method)
			{
				case "setListener": if (args.Length > 1) sListeners["push"] = Convert.ToString(args[1]); return null;
				case "registerDevice": Send("push", "OnRegistered", "device-token-" + SystemInfo.deviceUniqueIdentifier); return null;
				default: return null;
			}
		}

		// UnitySendMessage: the named object gets the message on the main thread.
		static void Send(string listener, string method, string arg)
		{
			if (!sListeners.TryGetValue(listener, out string objectName)) return;
			GameObject go = GameObject.Find(objectName);
			if (go != null) go.SendMessage(method, arg, SendMessageOptions.DontRequireReceiver);
		}
	}
}
