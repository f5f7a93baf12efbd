/*
 * Caches sprites loaded from Resources in a dictionary keyed by sprite name, inside a singleton
 * kept across scene loads. load adds every sprite found under a path and skips names already
 * cached; get looks a sprite up by name; release drops one entry or all of them and then unloads
 * unused assets. onInitialize must run first, because it creates the dictionary.
 */
using UnityEngine;
using System.Collections.Generic;
 
public class SpriteManager : System.SingletonMonoBehaviour<SpriteManager> 
{
	private Dictionary<string, Sprite> mSprites = null;

	/// <summary>
	/// Returns true even when the path yields no sprites or only duplicates.
	/// </summary>
	public bool load( string path )
	{
		Sprite sprite;

		Sprite[] sprites = Resources.LoadAll<Sprite>(path);
		foreach (Sprite s in sprites)
		{
			if (mSprites.TryGetValue (s.name, out sprite))
			{
				Debug.LogWarning ("Sprite is already loaded (" + s.name + ")");
			}
			else
			{
				Debug.Log( s.name );
				mSprites.Add (s.name, s);
			}
		}

		return true;
	}

	/// <summary>
	/// Null clears every entry; an unknown name warns and returns without unloading assets.
	/// </summary>
	public void release(string name)
	{
		if (name == null)
		{
			mSprites.Clear ();
		}
		else
		{
			Sprite sprite;
			if (mSprites.TryGetValue (name, out sprite) == false)
			{
				Debug.LogWarning ("Sprite is not found (" + name + ")" );
				return;
			}
			mSprites.Remove (sprite.name);
		}
		Resources.UnloadUnusedAssets ();
	}

	public Sprite get(string name)
	{
		Sprite sprite;
		if( mSprites.TryGetValue( name, out sprite ) == false )
		{
			Debug.LogWarning( "is not loaded (" + name + ")");
			return null;
		}
		
		return sprite;		
	}

	public override void onInitialize()
	{
		DontDestroyOnLoad( gameObject );
		mSprites = new Dictionary<string, Sprite>();
	}

	public override void onFinalize()
	{
		Resources.UnloadUnusedAssets();
	}
}
