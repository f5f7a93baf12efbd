/*
 * Bottom menu bar that moves between the main scenes and shows an alert badge on each tab. Start
 * clears the shared press flag and calls CheckButtonAnimation. That method finds the six tab
 * buttons and sets each badge from a master-data check, skipping the tab of the scene already
 * loaded. The friend badge comes from a coroutine that may first fetch the friend list from the
 * server and caches the answer in MenuButtonsSceneData for later scenes. Each Button* handler sets
 * the shared static flag before changing scene, so only the first press is acted on until the next
 * Start.
 */
using UnityEngine;
using System.Collections;
using Network;
using Tools;
using System;

public class MenuButtons : MonoBehaviour {
	
	/// <summary>
	/// Last object instantiated by Download; each finished load overwrites it.
	/// </summary>
	private GameObject mInstantiate = null;
	private string mAssetPath = string.Empty;
	private GameObject mBottomMenu			= null;
	private GameObject mButtonHome			= null;
	private GameObject mButtonCharacter		= null;
	private GameObject mButtonBattle		= null;
	private GameObject mButtonLot			= null;
	private GameObject mButtonShop			= null;
	private GameObject mButtonFriend		= null;
	/// <summary>
	/// Static, so once the first isFriend run passes it stays false for every later MenuButtons
	/// instance.
	/// </summary>
	private static bool mIsFirst			= true;
	
	
	// Use this for initialization
	void Start () {
		Debug.Log("MenuButtons.cs Start");
		// The flag is static and was set true by the press that loaded this scene; without this
		// reset no menu button would respond.
		MenuButtonsSceneData.mPushEntryButton	= false;
		
		CheckButtonAnimation();
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	void CheckButtonAnimation()
	{
		// Lookups are kept in the fields, so a repeated call searches only for buttons still null;
		// each named child must exist under this object.
		mButtonHome			= mButtonHome		?? transform.FindChild("ButtonHome").gameObject;
		mButtonCharacter	= mButtonCharacter	?? transform.FindChild("ButtonCharacter").gameObject;
		mButtonBattle 		= mButtonBattle		?? transform.FindChild("ButtonBattle").gameObject;
		mButtonLot			= mButtonLot		?? transform.FindChild("ButtonLot").gameObject;
		mButtonShop			= mButtonShop		?? transform.FindChild("ButtonShop").gameObject;
		mButtonFriend		= mButtonFriend		?? transform.FindChild("ButtonFriend").gameObject;
		
		// A tab's badge and trigger are left untouched while its own scene is loaded.
		if (Application.loadedLevelName != "Character")
		{
			mButtonCharacter.transform.FindChild("Exclamation").gameObject.SetActive(isCompositeEvent());
			mButtonCharacter.GetComponent<Animator>().SetTrigger(isCompositeEvent() ? "ON" : "OFF");
		}
		
		if (Application.loadedLevelName != "BattleSelect")
		{
			mButtonBattle.transform.FindChild("Exclamation").gameObject.SetActive(isMissionEvent());
			mButtonBattle.GetComponent<Animator>().SetTrigger(isMissionEvent() ? "ON" : "OFF");
		}
		
		if (Application.loadedLevelName != "GachaGacha")
		{
			mButtonLot.transform.FindChild("Exclamation").gameObject.SetActive(isGachaEvent());
			mButtonLot.GetComponent<Animator>().SetTrigger(isGachaEvent() ? "ON" : "OFF");
		}
		
		if (Application.loadedLevelName != "Shop")
		{
			mButtonShop.transform.FindChild("Exclamation").gameObject.SetActive(isShopEvent());
			mButtonShop.GetComponent<Animator>().SetTrigger(isShopEvent() ? "ON" : "OFF");
		}

		// The friend badge is set from a coroutine because it may wait on a server round trip.
		if ( Application.loadedLevelName != "Friend" )
		{
			StartCoroutine (isFriend());
		}
	}
	
	/// <summary>
	/// On the Character scene a press is ignored while the object named Menu is active; otherwise
	/// the usual guarded scene change runs.
	/// </summary>
	public void ButtonCharacter()
	{
		// キャラクタートップページで押された場合の対処
		if(Application.loadedLevelName == "Character")
		{
			GameObject menu = GameObject.Find("Menu");
			if(menu != null && menu.activeSelf == true) {
				return;
			}
		}
		
		// If SceneResources is not found the flag stays true, so no menu button responds until a
		// new Start resets it.
		if( MenuButtonsSceneData.mPushEntryButton == false )
		{
			MenuButtonsSceneData.mPushEntryButton	= true;
			AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
			
			GameObject sceneResourcesObject = GameObject.Find("SceneResources");
			if( sceneResourcesObject != null )
			{
				SceneResources scene = (sceneResourcesObject.GetComponent( typeof( SceneResources ) ) as SceneResources);
				scene.ChangeScene("Character");
			}
		}
	}
	
	/// <summary>
	/// The target sub-scene follows the badge: a visible Exclamation opens LimitMissionSelect,
	/// otherwise StoryMissionSelect. Unlike the other handlers, the sound plays only when
	/// SceneResources is found.
	/// </summary>
	public void ButtonBattle()
	{
		// ミッションセレクトページで押された場合の対処
		if(Application.loadedLevelName == "BattleSelect")
		{
			GameObject menu = GameObject.Find("MissionSelect");
			if(menu != null && menu.activeSelf == true) {
				return;
			}
		}
		
		if( MenuButtonsSceneData.mPushEntryButton == false )
		{
			MenuButtonsSceneData.mPushEntryButton	= true;
			GameObject sceneResourcesObject = GameObject.Find("SceneResources");
			if( sceneResourcesObject != null )
			{
				AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
				BattleSelectSceneData.mSubScene = BattleSelectSceneData.SubScene.StoryMissionSelect;
				if (mButtonBattle.transform.FindChild("Exclamation").gameObject.activeInHierarchy == true) {
					BattleSelectSceneData.mSubScene = BattleSelectSceneData.SubScene.LimitMissionSelect;
				}
				SceneResources scene = (sceneResourcesObject.GetComponent( typeof( SceneResources ) ) as SceneResources);
				scene.ChangeScene("BattleSelect");
			}
		}
	}
	
	public void ButtonHome()
	{
		// トップメニューで押された場合の対処
		if(Application.loadedLevelName == "TopMenu")
		{
			return;
		}

		if( MenuButtonsSceneData.mPushEntryButton == false )
		{
			MenuButtonsSceneData.mPushEntryButton	= true;

			AudioToolkitRequest.PlaySE("CALLERO_SE_0001");

			GameObject sceneResourcesObject = GameObject.Find("SceneResources");
			if( sceneResourcesObject != null )
			{
				SceneResources scene = (sceneResourcesObject.GetComponent( typeof( SceneResources ) ) as SceneResources);
				scene.ChangeScene("TopMenu");
			}
		}
	}
	
	public void ButtonShop()
	{
		if(Application.loadedLevelName == "Shop")
		{
			return;
		}

		if( MenuButtonsSceneData.mPushEntryButton == false )
		{
			MenuButtonsSceneData.mPushEntryButton	= true;
			
			AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
			
			GameObject sceneResourcesObject = GameObject.Find("SceneResources");
			if( sceneResourcesObject != null )
			{
				SceneResources scene = (sceneResourcesObject.GetComponent( typeof( SceneResources ) ) as SceneResources);
				scene.ChangeScene("Shop");
			}
		}
	}

	/// <summary>
	/// Both gacha scene names count as already there. As in ButtonBattle, a visible badge picks the
	/// campaign tab and no badge picks the gem tab.
	/// </summary>
	public void ButtonLot()
	{
		if(Application.loadedLevelName == "Gacha" || Application.loadedLevelName == "GachaGacha")
		{
			return;
		}

		if( MenuButtonsSceneData.mPushEntryButton == false )
		{
			MenuButtonsSceneData.mPushEntryButton	= true;
			
			AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
			
			GameObject sceneResourcesObject	= GameObject.Find("SceneResources");
			if( sceneResourcesObject != null )
			{
				MenuGachaGachaSceneData.mBeforeScene = MenuGachaGachaSceneData.BeforeScene.TAB_GEM;
				if (mButtonLot.transform.FindChild("Exclamation").gameObject.activeInHierarchy == true) {
					MenuGachaGachaSceneData.mBeforeScene = MenuGachaGachaSceneData.BeforeScene.TAB_CAMPAINGN;
				}
				SceneResources scene			= (sceneResourcesObject.GetComponent( typeof( SceneResources ) ) as SceneResources);
				scene.ChangeScene("GachaGacha");
			}
		}
	}

	public void ButtonFriend()
	{
		if(Application.loadedLevelName == "Friend")
		{
			return;
		}
		
		if( MenuButtonsSceneData.mPushEntryButton == false )
		{
			MenuButtonsSceneData.mPushEntryButton = true;
			AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
			GameObject sceneResourcesObject = GameObject.Find("SceneResources");
			if( sceneResourcesObject != null )
			{
				SceneResources scene = (sceneResourcesObject.GetComponent( typeof( SceneResources ) ) as SceneResources);
				scene.ChangeScene("Friend");
			}
		}
	}

	public void LoadAssetBundle(string url, int version, string assetName) { 

		StartCoroutine (Download (url, version, assetName));
	}

	/// <summary>
	/// Waits for the loader coroutine, then instantiates its object at (1, 1, 1); a null loader.Obj
	/// creates nothing and leaves mInstantiate as it was.
	/// </summary>
	IEnumerator Download(string url, int version, string assetName)
	{
		AssetBundleLoader loader = new AssetBundleLoader();
		yield return StartCoroutine(loader.LoadBundle<GameObject>(url, version, assetName, mAssetPath));
		if (loader.Obj != null) {
			mInstantiate = Instantiate (loader.Obj, new Vector3(1f, 1f, 1f), Quaternion.identity) as GameObject;

			if( mInstantiate != null )
			{
				Debug.Log("Load Success");
			}

		}
	}

	/// <summary>
	/// Returns true at the first event mission, within its start_at/end_at term, that matches the
	/// pseudo server time by a listed weekday or by its condition start/end times.
	/// </summary>
	public static bool isMissionEvent() {
		var mstMissionEvents = NetworkTask<Mission>.instance.getMstMissionEventStages();
		
		// ミッションイベント一覧取得 0:全てのミッション, 1:通常ミッション, 2:イベントミッション
		var eventMissions = Misc.recordTerms(mstMissionEvents, "mission_type", 2L, "start_at", "end_at");
		DateTime pseudoServerTime = Misc.getPseudoServerTime();

		//動いてない場合はfalse
		bool nowEvent = false;
		
		foreach (System.Collections.IDictionary info in eventMissions)
		{
			//毎週とかやってるかもしれないのでそれの判定
			if (info["mission_condition_weeks"] != null ) {
				// Entries are day numbers compared with DayOfWeek, where Sunday is 0: for "1,3" a
				// Wednesday gives 3 == 3 and returns true. Convert.ToInt32 throws on any entry
				// that is not a plain integer.
				string[] mission_condition_weeks = ((string)info["mission_condition_weeks"]).Split(',');
				for (int i = 0; i < mission_condition_weeks.Length; i++) {
					if (Convert.ToInt32(mission_condition_weeks[i]) == (int)pseudoServerTime.DayOfWeek) {
						return true;
					}
				}
				Array.Clear(mission_condition_weeks, 0, mission_condition_weeks.Length);
				nowEvent = false;
			}
			
			if (info["mission_condition_start_time"] != null && info["mission_condition_end_time"] != null) {
				// Both bounds are inclusive; DateTime.Parse throws on a string it cannot read.
				if (pseudoServerTime >= DateTime.Parse((string)info["mission_condition_start_time"]) && pseudoServerTime <= DateTime.Parse((string)info["mission_condition_end_time"])) {
					return true;
				} else {
					nowEvent = false;
				}
			}
			
		}
		// Reached only when no record matched either test.
		return nowEvent && eventMissions.Count != 0 ? true : false;
	}
	
	/// <summary>
	/// Each of these three checks is true exactly when getMstDbConfigByPriority returns a non-null
	/// entry for its key.
	/// </summary>
	public static bool isCompositeEvent() {
		System.Collections.IDictionary dbConf = NetworkTask<Pagedata>.instance.getMstDbConfigByPriority("card_composite_event");
		return dbConf == null ? false : true;
	}
	
	public static bool isGachaEvent() {
		System.Collections.IDictionary dbConf = NetworkTask<Pagedata>.instance.getMstDbConfigByPriority("gacha_event");
		return dbConf == null ? false : true;
	}

	public static bool isShopEvent() {
		System.Collections.IDictionary dbConf = NetworkTask<Pagedata>.instance.getMstDbConfigByPriority("shop_event");
		return dbConf == null ? false : true;
	}

	/// <summary>
	/// On the very first run it waits one frame when no refresh is flagged, then fetches anyway. On
	/// later runs it reuses the cached mIsPending when no refresh is flagged, and fetches again
	/// only when the flag is set.
	/// </summary>
	public IEnumerator isFriend()
	{
		if( mIsFirst == true )
		{
			mIsFirst = false;
			if ( !TopMenuSceneData.mUpdateHomeFriend )
			{
				yield return null;
			}
		}
		else
		{
			if ( !TopMenuSceneData.mUpdateHomeFriend )
			{
				SetIsFriend();
				yield break;
			}
		}
		
		IEnumerator coroutine = GetPendingData();
		yield return StartCoroutine( coroutine ); 
		// Current holds the bool that GetPendingData yields last; changing that final yield breaks
		// this cast.
		MenuButtonsSceneData.mIsPending = (bool)coroutine.Current;
		SetIsFriend();
		yield return null;
	}

	private void SetIsFriend()
	{
		// Uses the cached value, which may have been fetched in an earlier scene.
		mButtonFriend.transform.FindChild("Exclamation").gameObject.SetActive(MenuButtonsSceneData.mIsPending);
		mButtonFriend.GetComponent<Animator>().SetTrigger(MenuButtonsSceneData.mIsPending ? "ON" : "OFF");
	}
	
	/// <summary>
	/// A null result, or one that is not a List&lt;object&gt;, counts as empty and gives false.
	/// </summary>
	public bool IsPending ()
	{
		System.Collections.Generic.List<object> requestFriendIds = NetworkTask<Friend>.instance.getFriends() as System.Collections.Generic.List<object>;
		
		// フレンド申請が届いている場合
		if ( requestFriendIds != null && requestFriendIds.Count > 0 ) 
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// isEnd is set whether or not the request succeeds, so the wait ends either way. The loop also
	/// covers a callback that arrives after friendList returns. The final yield hands IsPending's
	/// result to the caller through Current.
	/// </summary>
	public IEnumerator GetPendingData (  )
	{
		bool isEnd = false;
		yield return StartCoroutine(NetSequence.instance.friendList(2L, 0L, 1L,
		                                                            delegate(bool success) {
			if (success) {
				isEnd = true;
			} else {
				isEnd = true;
			}
		}, true));
		while(isEnd == false) {
			yield return null;
		}
		yield return IsPending();
	}


}
