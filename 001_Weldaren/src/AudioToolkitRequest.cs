/// <summary>音波への処理要求を取り扱うクラスです。</summary>
public static class AudioToolkitRequest
{
	/// <summary>
	/// Null until Setup runs. Every method below checks it, so calls made before setup do nothing
	/// or return a default.
	/// </summary>
	private static AudioToolkitManager _Manager;

	/// <summary>処理要求の転送先となる AudioToolkitManager を登録します。</summary>
	public static void	Setup(AudioToolkitManager manager)
	{
		_Manager = manager;
	}

	//! 音波コントローラの追加登録。
	public static void	RegisterAdditionalController(UnityEngine.GameObject	prefab_controller)
	{
		if ( _Manager != null ) {
			_Manager.RegisterAdditionalController(prefab_controller);
		}
	}

	public static void SetVolume(float volume)
	{
		if ( _Manager != null ) {
			_Manager.SetVolume(volume);
		}
	}

	public static float GetVolume()
	{
		if ( _Manager != null ) {
			return _Manager.GetVolume();
		}

		// With no manager the volume reads as 100; with one, it is whatever AudioController
		// reports.
		return 100f;
	}
	
	public static void SetVolume(string category, float volume)
	{
		if ( _Manager != null ) {
			_Manager.SetVolume(category, volume);
		}
	}
	
	public static float GetVolume(string category)
	{
		if ( _Manager != null ) {
			return _Manager.GetVolume(category);
		}

		return 100f;
	}

	public static void PlayBGM(string id, bool force)
	{
		if ( _Manager != null ) {
			_Manager.PlayBGM(id, force);
		}
	}

	public static void PlayBGM(string id, bool force, float startTime)
	{
		if ( _Manager != null ) {
			_Manager.PlayBGM(id, force, startTime);
		}
	}

	public static void PlayBGM(string id, bool force, bool continuous)
	{
		if ( _Manager != null ) {
			_Manager.PlayBGM(id, force, continuous);
		}
	}
	
	/// <summary>
	/// Only id reaches the manager.
	/// </summary>
	public static void PlaySE(string id, object arg2 = null, object arg3 = null)
	{
		if ( _Manager != null ) {
			_Manager.PlaySE(id);
		}
	}
	
	public static void StopBGM(float fadeout)
	{
		if ( _Manager != null ) {
			_Manager.StopBGM(fadeout);
		}
	}

	public static void StopSE(float fadeout)
	{
		if ( _Manager != null ) {
			_Manager.StopSE(fadeout);
		}
	}
	
	public static void StopAll(float fadeout)
	{
		if ( _Manager != null ) {
			_Manager.StopAll(fadeout);
		}
	}

	public static AudioToolkitBgmInfo GetCurrentBgmInfo()
	{
		if ( _Manager != null ) {
			return _Manager.GetCurrentBgmInfo();
		}

		// Without a manager this returns a fresh info with a null ID and Time 0.
		return new AudioToolkitBgmInfo();
	}

	public static float GetBgmStopPosition(string id)
	{
		if ( _Manager != null ) {
			return _Manager.GetBgmStopPosition(id);
		}

		// Without a manager every ID reads as stop position 0.
		return 0f;
	}
	
	public static void		SfsSetMainMenuBgmFade(bool fade)
	{
		if ( _Manager != null ) {
			_Manager.SfsSetMainMenuBgmFade(fade);
		}
	}
}
