// Stands in for NGUI's UISprite (NGUI, the UI library the game was built with, is not here).
// A widget that shows one sprite of an atlas, by name.
using UnityEngine;

public class UISprite : UIWidget
{
	[SerializeField] string mSpriteName = "";

	public string spriteName { get { return mSpriteName; } set { mSpriteName = value ?? ""; } }
}
