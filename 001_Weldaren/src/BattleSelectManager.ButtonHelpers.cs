/*
 * Handles button presses on the battle selection screen: two dialog buttons leave for the
 * Character or Shop scene, a skill icon press opens skill details, deck slots are filled from
 * server data, and a mission-start result either loads the Puzzle scene or re-enables input.
 * CommonButtonPush and CommonDialogClose set the same three input flags in opposite directions. A
 * press is acted on only while mButtonProvision is true and mPushBackButton is false.
 * CommonButtonPush clears that state, so a second tap before the scene change does nothing, and a
 * failed missionStart restores it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Network;

public partial class BattleSelectManager : MonoBehaviour
{
	// public    

	private delegate void CallBackReturnButton();
	
	public void ButtonSkillLimitOverDialogSkillList() {
		if(mButtonProvision && !mPushBackButton ) {
			CommonButtonPush("CALLERO_SE_0001");
			// The SkillList sub-scene is stored in the shared MenuCharacterSceneData before the
			// scene change.
			MenuCharacterSceneData.mSubScene = MenuCharacterSceneData.SubScene.SkillList;
			GameObject objSceneResources = GameObject.Find("SceneResources");
			if(objSceneResources != null) {
				SceneResources sceneResources = objSceneResources.GetComponent(typeof(SceneResources)) as SceneResources;
				//LimitOver解除するから、画面遷移
				sceneResources.ChangeScene("Character");
			}
		}
	}
	
	public void ButtonSkillLimitOverDialogSkillBox () {
		if(mButtonProvision && !mPushBackButton) {
			
			CommonButtonPush("CALLERO_SE_0001");
			
			GameObject objSceneResources = GameObject.Find("SceneResources");
			if(objSceneResources != null) {
				SceneResources sceneResources = objSceneResources.GetComponent(typeof(SceneResources)) as SceneResources;
				sceneResources.ChangeScene("Shop");
			}
		}
	}

	
	//--------------------------------
	// ボタン処理                     
	//--------------------------------
	private void CommonButtonPush(string se) {
		// An empty string skips the sound, so a caller can still lock or unlock input silently.
		if(se != string.Empty) {
			AudioToolkitRequest.PlaySE(se); // SE
		}
		
		mButtonProvision = false; // 反応しないようにする
		mPushBackButton = true; // 戻るボタンを反応させないようにする 
		MenuButtonsSceneData.mPushEntryButton = true; // エントリーボタンの反応を止める
	}
	
	private void CommonDialogClose(string se) {
		if(se != string.Empty) { 
			AudioToolkitRequest.PlaySE(se); // SE
		}
		
		mButtonProvision = true; // 反応するようにする
		mPushBackButton = false; // 戻るボタンを反応させるようにする 
		MenuButtonsSceneData.mPushEntryButton = false; // エントリーボタンの反応を戻す 
	}

	// 有効なスキル（スロットが解放済み＆スキルカード装着済み）のレイアウトを更新する
	private void UpdateRoundDetailedInfo()
	{
		ViewSkillInfo.CheckPressSkillIconMstCard (mSkillInfoDialog, mSceneResources, mPrefabInfo, false);
	}
	
	//ラウンド情報のスキル表示　アイコンを押すと詳しいものが立ち上がるように処理
	public void onPressSkillIconButtonRoundInfo(GameObject go)
	{
		ViewSkillInfo.onPressSkillIconButton (mSkillInfoDialog, go, true);
	}

	//--------------------------------
	// 初期化処理                     
	//--------------------------------
	private void setSlotPlayerCard() {
		mSceneResources.InitSkillBoxConteainer ();
		List<object> decks = NetworkTask<Deck>.instance.getDecks() as List<object>;
		List<SkillPrefabInfo> prefabInfo = ViewCommon.getSkillIconPrefabNames ("Isk", 1);
		Dictionary<string, object> userInfo = NetworkTask<User>.instance.getUser () as Dictionary<string, object>;
		// The user record holds the id as a boxed long, so it is unboxed to long before narrowing
		// to int.
		mSceneResources.mDeckIndex = (int)(long)userInfo ["active_deck_id"];
		// Deck ids 1 through 5 map to container rows 0 through 4, so deck_id 3 fills
		// mSkillBoxConteainer[2].
		for (int j = 1; j <= 5; j++) {
			IList decksForEachIndex = Tools.Misc.recordSearches ((IList)decks, "deck_id", (long)j);
			foreach (object deck in decksForEachIndex) {
				Dictionary<string, object> decksData = deck as Dictionary<string, object>;
				// Slots with a null card_id keep whatever InitSkillBoxConteainer left in them.
				if (decksData ["card_id"] != null) {
					long slotId = (long)decksData ["slot_id"] - L;
					foreach (SkillPrefabInfo info in prefabInfo) {
						// Every prefab with a matching card id is assigned, so if several share an
						// id the last one in the list wins.
						if ((long)decksData ["card_id"] == info.mCardId) {
							mSceneResources.mSkillBoxConteainer [j - 1] [slotId] = info;
						}
					}	
				}
			}
		}
	}

	private static void missionStart(bool success) {
		if(success) {
			GameObject objSceneResources = GameObject.Find("SceneResources");
			if(objSceneResources != null) {
				SceneResources sceneResources = objSceneResources.GetComponent(typeof(SceneResources)) as SceneResources;
				sceneResources.ChangeScene("Puzzle");
			}
		}
		else {
			Debug.Log("mission start error : ");
			// These are the same flags CommonButtonPush cleared, so the buttons respond again
			// after a failed start.
			mButtonProvision = true;
			mPushBackButton = false;
			MenuButtonsSceneData.mPushEntryButton = false; // エントリーボタンの反応を戻す 
		}
	}
}
