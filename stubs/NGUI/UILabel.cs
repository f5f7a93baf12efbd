// Stands in for NGUI's UILabel (NGUI, the UI library the game was built with, is not here).
// A text widget: it keeps the text it is given (NGUI colour markup such as [FFE286]...[-] stays in the text).
using UnityEngine;

public class UILabel : UIWidget
{
	[SerializeField] string mText = "";
	[SerializeField] bool mMultiline = true;

	public string text { get { return mText; } set { mText = value ?? ""; } }
	public bool multiLine { get { return mMultiline; } set { mMultiline = value; } }
}
