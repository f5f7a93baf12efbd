// Stands in for NGUI's UISliderColors (NGUI, the UI library the game was built with, is not here).
// Tints a sprite by the value of the progress bar on the same object: the value runs through the colours
// from the first (0) to the last (1).
using UnityEngine;

public class UISliderColors : MonoBehaviour
{
	public UISprite sprite;
	public Color[] colors = new Color[] { Color.red, Color.yellow, Color.green };

	void Update()
	{
		if (sprite == null || colors == null || colors.Length == 0) return;
		UIProgressBar bar = GetComponent<UIProgressBar>();
		if (bar == null) return;
		float val = bar.value * (colors.Length - 1);
		int start = Mathf.FloorToInt(val);
		Color c;
		if (start + 1 < colors.Length) c = Color.Lerp(colors[start], colors[start + 1], val - start);
		else c = colors[colors.Length - 1];
		c.a = sprite.color.a;
		sprite.color = c;
	}
}
