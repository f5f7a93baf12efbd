/*
 * Fades the screen to black, loads a scene, then fades back in, drawing a full-screen texture from
 * OnGUI while the fade runs. loadLevel starts the transScene coroutine, which sets mFadeAlpha each
 * frame and sets mIsFading, the flag that OnGUI and IsFading read. onInitialize creates the
 * texture and keeps the object alive across scene loads, so the fade-in continues after the load.
 */
using UnityEngine;
using System.Collections;

public class SceneChangeManager : System.SingletonMonoBehaviour<SceneChangeManager>
{
	private Texture2D mTexture = null;
	
	private bool mIsFading = false;
	private float mFadeAlpha = 0.0f;

	public bool IsFading () { return mIsFading; }

	void Start()
	{
		Debug.Log( "Start" );
	}

	
	/// <summary>
	/// Alpha follows time/interval; with interval 0.5 and 0.25 seconds elapsed, it is 0.5.
	/// </summary>
	private IEnumerator transScene( string scene, float interval )
	{
		mIsFading = true;
		float time = 0.0f;
		
		while( time <= interval )
		{
			mFadeAlpha = Mathf.Lerp( 0.0f, 1.0f, time/interval );
			time += Time.deltaTime;
			yield return 0;
		}
		
		Application.LoadLevel( scene );

		time = 0.0f;
		while( time <= interval )
		{
			mFadeAlpha = Mathf.Lerp( 1.0f, 0.0f, time/interval );
			time += Time.deltaTime;
			yield return 0;
		} 
		
		mIsFading = false;
	}

	public void loadLevel( string scene, float interval )
	{
		StartCoroutine( transScene( scene, interval ) );
	}
	
	public void OnGUI()
	{
		if( mIsFading == false ) return;

		// GUI.color tints the white texture, so it draws black at the current alpha.
		GUI.color = new Color(0, 0, 0, mFadeAlpha);
		GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), mTexture);
		
	}
	
	public override void onInitialize()
	{
		DontDestroyOnLoad( gameObject );
		mTexture = Tools.Graphics.createPlaneTexture2D( 32, 32, TextureFormat.RGB24, new Color(1, 1, 1, 1) );
	}

	public override void onFinalize()
	{
		Destroy( mTexture );
		Resources.UnloadUnusedAssets();
	}

}
