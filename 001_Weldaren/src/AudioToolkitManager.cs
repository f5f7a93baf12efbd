/*
 * Wraps the static AudioController API for BGM, sound effects and volumes. It adds optional
 * console logging, optional stopping of sounds when the loaded level changes, and a per-track
 * record of where each BGM stood when it was replaced or stopped. PlayBGM, StopBGM and StopAll
 * record the outgoing track's position before acting, and GetBgmStopPosition reads that record
 * back. StopSE tells music from effects only by comparing each playing object's ID with the last
 * ID passed to PlayBGM.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>AudioToolkit による BGM・SE の再生、停止、ボリューム設定を管理します。</summary>
public class AudioToolkitManager : MonoBehaviour
{
	#region public な変数

	//! レベルの遷移時に BGM を停止する
	public bool	StopBgmOnLoadedLevel;

	//! レベルの遷移時に BGM を停止する場合のフェードアウト時間
	public float	BgmFadeOutTimeOnLoadedLevel;

	//! レベルの遷移時に SE を停止する
	public bool	StopSeOnLoadedLevel;

	//! レベルの遷移時に SE を停止する場合のフェードアウト時間
	public float	SeFadeOutTimeOnLoadedLevel;

	//! 音波に関する各種処理のログをコンソールに出力する
	public bool	OutputLog;

	//! サウンドI/F：メインメニューのBGM用のフェード設定値
	public float	SfsMainMenuBgmFadeTime;

	#endregion

	#region private な変数

	//! 現在開いているレベル
	private int			_CurrentLevel;

	//! 現在再生中の BGM の ID
	private string		_CurrentBgmID;

	//! BGM を再生し直した際に前回の停止時間から再生を継続する場合、その時間を保持する
	private Dictionary<string, float>	_BgmLastPositions;

	#endregion


	#region AudioToolkitManager のメソッド

	/// <summary>
	/// The position dictionary is created here, so the methods that touch it depend on Start having
	/// run.
	/// </summary>
	void Start()
	{
		_BgmLastPositions = new Dictionary<string, float>();
		_CurrentLevel = Application.loadedLevel;
	}

	void Update()
	{
		// Compares the stored level index with Application.loadedLevel once per frame, so each
		// level change triggers the configured stops only once.
		if ( _CurrentLevel != Application.loadedLevel ) {

			if ( StopBgmOnLoadedLevel ) {
				StopBGM(BgmFadeOutTimeOnLoadedLevel);
			}
			if ( StopSeOnLoadedLevel ) {
				StopSE(SeFadeOutTimeOnLoadedLevel);
			}

			_CurrentLevel = Application.loadedLevel;
		}
	}
	
	//! 音波コントローラの追加登録。

	public void	RegisterAdditionalController(GameObject prefab_controller)
	{
		GameObject controller;

		// 指定された Controller のインスタンスを生成
		controller = Instantiate(prefab_controller) as GameObject;
		// The new controller becomes a sibling of this manager under its parent.
		controller.transform.parent = transform.parent.transform;
		
		// 現在の BGM・SE・VOICE のボリューム設定を反映しておく
		_VolumeReApply();
	}

	//! 音波コントローラを1つ生成し、追加登録する。
	
	public void	RegisterTempController(GameObject prefab_controller)
	{
		GameObject controller;
		
		// 指定された Controller のインスタンスを生成
		controller = Instantiate(prefab_controller) as GameObject;
		controller.transform.parent = transform.parent.transform;
		
		// 現在の BGM・SE・VOICE のボリューム設定を反映しておく
		_VolumeReApply();
	}
	
	//! 全体のボリュームを設定する。
	public void	SetVolume(float volume)
	{
		AudioController.SetGlobalVolume(volume);
		Log(string.Format("SetVolume : {0}", volume));
	}

	//! 全体のボリュームを取得する。
	public float	GetVolume()
	{
		float volume = AudioController.GetGlobalVolume();
		Log(string.Format("GetVolume : {0}", volume));
		return volume;
	}
	
	//! カテゴリ毎のボリュームを設定する。
	public void		SetVolume(string category, float volume)
	{
		AudioController.SetCategoryVolume(category, volume);
		Log(string.Format("SetVolume : {0}, {1}", category, volume));
	}
	
	//! カテゴリ毎のボリュームを取得する。
	public float	GetVolume(string category)
	{
		float volume = AudioController.GetCategoryVolume(category);
		Log(string.Format("GetVolume : {0}, {1}", category, volume));
		return volume;
	}

	//! BGM を再生する。
	public void	PlayBGM(string id, bool force)
	{
		var current_bgm_info = GetCurrentBgmInfo();

		// A request for the ID already playing is ignored unless force is set. Otherwise the
		// outgoing track's time is stored first, so it can be looked up later.
		if ( force || current_bgm_info.ID != id ) {
			RecordBgmPosition();

			_CurrentBgmID = id;
			AudioController.PlayMusic(id);
		}
		Log(string.Format("PlayBGM : {0}, {1}", id, force));
	}

	//! BGM を再生する（前回停止位置からの継続指定あり）。
	public void	PlayBGM(string id, bool force, bool continuous)
	{
		var current_bgm_info = GetCurrentBgmInfo();

		if ( force || current_bgm_info.ID != id ) {
			RecordBgmPosition();

			_CurrentBgmID = id;
			AudioController.PlayMusic(id, 1, 0, 0, continuous);
		}
		Log(string.Format("PlayBGM : {0}, {1}, {2}", id, force, continuous));
	}

	//! BGM を指定位置から再生する。
	public void	PlayBGM(string id, bool force, float startTime)
	{
		var current_bgm_info = GetCurrentBgmInfo();

		if ( force || current_bgm_info.ID != id ) {
			RecordBgmPosition();

			_CurrentBgmID = id;
			// This overload follows the same flow but hands startTime to PlayMusic, with the
			// continuous flag false.
			AudioController.PlayMusic(id, 1, 0, startTime, false);
		}
		Log(string.Format("PlayBGM : {0}, {1}, {2}", id, force, startTime));
	}

	//! SE を再生する。
	public void	PlaySE(string id)
	{
		AudioController.Play(id);
		Log(string.Format("PlaySE : {0}", id));
	}

	public void StopBGM(float fadeout) {

		RecordBgmPosition();

		AudioController.StopMusic(fadeout);
		Log(string.Format("StopMusic : {0}", fadeout));
	}

	public void StopSE(float fadeout) {

		// Each playing object whose ID differs from _CurrentBgmID is stopped. StopBGM does not
		// clear that field, so after stopping music its ID stays excluded from later StopSE calls.
		foreach ( var a in AudioController.GetPlayingAudioObjects(false) ) {
			if ( a.audioID != _CurrentBgmID ) {	// BGMのStopとは分離するので、_CurrentBgmIDのAudioObjectは対象外とする
				a.Stop(fadeout);
			}
		}

		Log(string.Format("StopSE : {0}", fadeout));
	}

	public void StopAll(float fadeout) {

		RecordBgmPosition();

		AudioController.StopAll(fadeout);
		Log(string.Format("StopAll : {0}", fadeout));
	}

	/// <summary>現在再生している BGM の情報を取得します。BGM を再生していない場合は ID が空、Time が 0（秒）を返します。</summary>
	public AudioToolkitBgmInfo GetCurrentBgmInfo()
	{
		AudioToolkitBgmInfo info = new AudioToolkitBgmInfo();

		AudioObject music = AudioController.GetCurrentMusic();
		// With no music playing, ID stays at its default null and Time stays 0.
		if ( music != null ) {
			info.ID = music.audioID;
			info.Time = music.audioTime;
		}

		Log(string.Format("GetCurrentBgmInfo : {0}, {1}", info.ID, info.Time));

		return info;
	}
	
	/// <summary>指定した BGM の前回の停止位置（秒）を取得します。記録がない場合は 0 を返します。</summary>
	public float GetBgmStopPosition(string id)
	{
		// IDs never recorded return 0, which a caller cannot tell apart from a track stopped at
		// its very start.
		if ( !_BgmLastPositions.ContainsKey(id) ) {
			Log("GetBgmStopPosition : no data");
			return 0f;
		}

		Log(string.Format("GetBgmStopPosition : {0}, {1}", id, _BgmLastPositions[id]));
		return _BgmLastPositions[id];
	}

	#endregion

	#region 内部メソッド

	private void _VolumeReApply()
	{
		// Reads each category volume and writes the same value back, so newly created controllers
		// pick up the current level. Only the BGM, SE and VOICE categories are covered.
		AudioController.SetCategoryVolume("BGM",   AudioController.GetCategoryVolume("BGM"));
		AudioController.SetCategoryVolume("SE",    AudioController.GetCategoryVolume("SE"));
		AudioController.SetCategoryVolume("VOICE",    AudioController.GetCategoryVolume("VOICE"));
	}

	public void SfsSetMainMenuBgmFade(bool fade)
	{
		// クロスフェードするか否か
		if ( fade ) { 
			// Sets the crossfade time for later music changes on the controller instance; false
			// sets it to 0, so tracks switch without a crossfade.
			AudioController.Instance.musicCrossFadeTime = SfsMainMenuBgmFadeTime;
		}
		else { 
			AudioController.Instance.musicCrossFadeTime = 0f;
		}
	}
	
	private void	RecordBgmPosition()
	{
		AudioObject music = AudioController.GetCurrentMusic();
		if ( music != null ) {
			float time = music.audioTime;

			// 現在再生している BGM の停止位置を記録
			if ( _BgmLastPositions.ContainsKey(music.audioID) ) {
				_BgmLastPositions[music.audioID] = time;
			}
			else {
				_BgmLastPositions.Add(music.audioID, time);
			}
		}
	}

	//! 音波ログ出力（オプション設定次第）。
	private void Log(string log)
	{
		if ( OutputLog ) { 
			Debug.Log(log);
		}
	}
	
	#endregion
}
