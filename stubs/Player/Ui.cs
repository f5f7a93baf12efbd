// The start's fingers and eyes on the NGUI screen: a tap, typing, a drag and drop, a touch on a collider, and what
// each object shows (label text, sprite name, input and toggle values, bar values).
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace Player
{
	public static class Ui
	{
		public static void Click(GameObject go)
		{
			if (!UICamera.Click(go)) throw new Exception(go.name + " does not take a tap (inactive or its collider is off)");
		}

		public static void Input(GameObject go, string text)
		{
			UIInput input = go.GetComponent<UIInput>() ?? go.GetComponentInChildren<UIInput>(true);
			if (input == null) throw new Exception(go.name + " has no UIInput");
			input.value = text;
			input.Submit();
		}

		public static void Drag(GameObject item, GameObject target)
		{
			UICamera.DragDrop(item, target);
		}

		// A finger on a collider object: Unity sends OnMouseDown, then OnMouseUp when it lifts.
		public static void Tap(GameObject go)
		{
			go.SendMessage("OnMouseDown", SendMessageOptions.DontRequireReceiver);
			UnityEngine.Input.MouseUp.Add(0);
			go.SendMessage("OnMouseUp", SendMessageOptions.DontRequireReceiver);
		}

		public static string Describe(GameObject go)
		{
			var parts = new List<string>();
			foreach (Component c in go.GetComponents<Component>())
			{
				switch (c)
				{
					case UIInput i: parts.Add("input=\"" + i.value + "\""); break;
					case UILabel l: if (!string.IsNullOrEmpty(l.text)) parts.Add("\"" + l.text.Replace("\n", "\\n") + "\""); break;
					case UISprite s: if (!string.IsNullOrEmpty(s.spriteName)) parts.Add("sprite=" + s.spriteName); break;
					case UIToggle t: parts.Add("toggle=" + t.value); break;
					case UIProgressBar b: parts.Add("value=" + b.value.ToString("0.##", CultureInfo.InvariantCulture)); break;
					case UIButton b: if (!b.isEnabled) parts.Add("[disabled]"); break;
					// what an animated object shows: its last animation trigger (a puzzle cell's colour and level, "R100")
					case Animator a: if (a.Triggers.Count > 0) parts.Add("anim=" + a.Triggers[a.Triggers.Count - 1]); break;
					// where a touchable object stands, for `tapat`
					case Collider _: parts.Add("at=" + go.transform.localPosition.x.ToString("0", CultureInfo.InvariantCulture) + "," + go.transform.localPosition.y.ToString("0", CultureInfo.InvariantCulture)); break;
				}
			}
			return string.Join(" ", parts);
		}
	}
}
