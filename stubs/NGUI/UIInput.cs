// Stands in for NGUI's UIInput (NGUI, the UI library the game was built with, is not here).
// A text field: it keeps the typed value and shows it in its label, the UILabel on its own object (or else the
// first one under it), so code that reads that label gets the typed text. Submit() is what the Enter key does:
// it runs onSubmit with UIInput.current set. The start (stubs/Player) types with value and Submit().
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIInput : MonoBehaviour
{
	public static UIInput current;

	public UILabel label;
	[SerializeField] string mValue = "";

	List<EventDelegate> mOnSubmit;
	int mOnSubmitOwner;
	public List<EventDelegate> onSubmit
	{
		get { return NGUIList.Own(this, ref mOnSubmit, ref mOnSubmitOwner); }
		set { mOnSubmit = value; mOnSubmitOwner = GetInstanceID(); }
	}

	public string value
	{
		get { return mValue; }
		set
		{
			mValue = value ?? "";
			UILabel l = FindLabel();
			if (l != null) l.text = mValue;
		}
	}

	UILabel FindLabel()
	{
		if (label != null) return label;
		label = gameObject.GetComponents<UILabel>().FirstOrDefault()
			?? GetComponentsInChildren<UILabel>(true).FirstOrDefault()
			// an object that the scene would have held: its label is on the same object
			?? (Engine.IsPlaceholder(gameObject) ? GetComponent<UILabel>() : null);
		return label;
	}

	// The Enter key: the typed value is submitted.
	public void Submit()
	{
		UIInput previous = current;
		current = this;
		try { EventDelegate.Execute(onSubmit); }
		finally { current = previous; }
	}
}
