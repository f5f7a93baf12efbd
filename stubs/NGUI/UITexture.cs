// Stands in for NGUI's UITexture (NGUI, the UI library the game was built with, is not here).
// A widget that shows a texture, or a material's texture.
using UnityEngine;

public class UITexture : UIWidget
{
	[SerializeField] Texture mTexture;
	[SerializeField] Material mMaterial;

	public Texture mainTexture
	{
		get { return mTexture != null ? mTexture : (mMaterial != null ? mMaterial.mainTexture : null); }
		set { mTexture = value; }
	}
	public Material material { get { return mMaterial; } set { mMaterial = value; } }
}
