// Stands in for NGUI's UICamera (NGUI, the UI library the game was built with, is not here).
// In NGUI this component turns touches into messages sent to the touched object (OnPress, OnClick, OnDragStart,
// OnDrag, OnDragEnd, OnDrop). Nothing is touched here, so the static helpers below do what a finger does to an
// object and send the same messages in the same order; the start (stubs/Player) calls them.
using System.Linq;
using UnityEngine;

public class UICamera : MonoBehaviour
{
	// The touch being handled: 0 for the first finger, as on the phone.
	public static int currentTouchID = -1;
	// The object under the finger, and where the finger hit it.
	public static GameObject hoveredObject;
	public static RaycastHit lastHit;

	// Sends an NGUI event message to an object, as UICamera does.
	public static void Notify(GameObject go, string funcName, object obj)
	{
		if (go != null && go.activeInHierarchy) go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
	}

	// A finger reaches only an active object whose collider (if it has one) is enabled.
	public static bool IsTouchable(GameObject go)
	{
		if (go == null || !go.activeInHierarchy) return false;
		Collider[] cols = go.GetComponents<Collider>();
		return cols.Length == 0 || cols.Any(c => c.enabled);
	}

	static void Hover(GameObject go)
	{
		hoveredObject = go;
		RaycastHit hit = new RaycastHit();
		if (go != null)
		{
			hit.collider = go.GetComponents<Collider>().FirstOrDefault();
			hit.point = go.transform.position;
			hit.normal = Vector3.back;
		}
		lastHit = hit;
	}

	// Puts the finger down on the object (pressed) or lifts it (released): the OnPress message.
	public static bool Press(GameObject go, bool pressed)
	{
		if (pressed && !IsTouchable(go)) return false;
		currentTouchID = 0;
		Hover(go);
		Notify(go, "OnPress", pressed);
		return true;
	}

	// A tap: OnPress(true), OnPress(false), then OnClick. UIButton runs its onClick delegates with UIButton.current
	// set, UIToggle changes its value, UIEventTrigger runs onPress/onRelease/onClick, and the object's own
	// behaviours get OnClick. Gives false when a finger could not reach the object.
	public static bool Click(GameObject go)
	{
		if (!IsTouchable(go)) return false;
		currentTouchID = 0;
		Hover(go);
		Notify(go, "OnPress", true);
		Notify(go, "OnPress", false);
		Notify(go, "OnClick", null);
		return true;
	}

	// A flick: press, OnDragStart, OnDrag(delta in screen pixels), OnDragEnd, release.
	public static bool Drag(GameObject go, Vector2 delta)
	{
		if (!IsTouchable(go)) return false;
		currentTouchID = 0;
		Hover(go);
		Notify(go, "OnPress", true);
		Notify(go, "OnDragStart", null);
		Notify(go, "OnDrag", delta);
		Notify(go, "OnDragEnd", null);
		Notify(go, "OnPress", false);
		return true;
	}

	// Drags the object (a UIDragDropItem) onto the target and lets go there: press, OnDragStart, OnDrag by the
	// distance to the target, then the finger is over the target (hoveredObject, lastHit), OnDragEnd, OnDrop on
	// the target, release. A null target drops the object on nothing.
	public static bool DragDrop(GameObject item, GameObject target)
	{
		if (!IsTouchable(item)) return false;
		currentTouchID = 0;
		Hover(item);
		Notify(item, "OnPress", true);
		Notify(item, "OnDragStart", null);
		if (item != null && target != null && item.activeInHierarchy)
		{
			Transform t = item.transform;
			Vector3 to = t.parent == null ? target.transform.position : t.parent.InverseTransformPoint(target.transform.position);
			Vector3 delta = to - t.localPosition;
			Notify(item, "OnDrag", new Vector2(delta.x, delta.y));
		}
		Hover(target);
		Notify(item, "OnDragEnd", null);
		if (target != null) Notify(target, "OnDrop", item);
		Notify(item, "OnPress", false);
		return true;
	}
}
