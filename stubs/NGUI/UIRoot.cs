// Stands in for NGUI's UIRoot (NGUI, the UI library the game was built with, is not here).
// The top of the UI: how it is scaled to the screen (pixel for pixel, or to a fixed height of manualHeight
// virtual pixels) and the limits of the pixel-perfect height.
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	public enum Scaling { PixelPerfect, FixedSize, FixedSizeOnMobiles }

	public Scaling scalingStyle = Scaling.PixelPerfect;
	public int manualHeight = 720;
	public int minimumHeight = 320;
	public int maximumHeight = 1536;
}
