/*
 * Drives the round-selection part of the battle select screen: it fills story and event stage and
 * round plates from mission records, moves mSubScene from stage choice through round, friend and
 * start confirmation, and launches either the tutorial or a mission. The plate setters are called
 * once per child GameObject and switch on that object's name. Selection state (mSelectStageNumber,
 * mSelectRoundIdNumber, mMissionType, mRounds, mUser) is shared between handlers, so
 * onPressRoundButton must run before onPressGameStartButton, which searches the mRounds it stored.
 * The start path blocks re-entry with mButtonProvision, mPushBackButton and
 * MenuButtonsSceneData.mPushEntryButton, and most failure branches reset them.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using Tools;
using UnityEngine;

public partial class BattleSelectManager : MonoBehaviour {
	
	//setter
	private void setEventRoundPlateText(GameObject gameObject, System.Collections.IDictionary missionStage,System.Collections.IDictionary missionRound, bool exRoundOpenFlag){
		// Each case touches only the object whose name matches. Objects with any other name are
		// left unchanged.
		switch( gameObject.name ){
			case "Time":
				// The message file is loaded before GetDictionary is read, and only the "jp" entry
				// is used.
				JsonManager.Create( "BattleSelectMessage.json" , "message" , null );
				string text0 = JsonManager.GetDictionary( "BATTLE_SELECT_MSG_STAMINA" )["jp"].ToString() ;
				UILabel timeText = gameObject.GetComponent<UILabel>();
				timeText.text = text0;
				
				break;
			case "TimeVar":
				UILabel text = gameObject.GetComponent<UILabel>();
				
				// The base cost is written first. It is overwritten only when the stage limit
				// check passes and the stage has a stamina_scale.
				text.text = missionRound[ "mission_stamina_cost" ].ToString();
				
				if ( CheckStageLimit( missionStage ) && missionStage.Contains( "stamina_scale" )){
					if ( mMissionType == 2 ){
						// The scaled cost is rounded up. For example, cost 10 with scale 1.5 gives
						// 15, and cost 10 with scale 0.25 gives ceil(2.5) = 3. Mission type 2 uses
						// one colour tag and every other type uses the other.
						text.text = "[FE3000]" + ( Math.Ceiling( (long)missionRound[ "mission_stamina_cost" ] * (double)missionStage[ "stamina_scale" ])).ToString() + "[-]";
					} else {
						text.text = "[17FF9F]" + ( Math.Ceiling( (long)missionRound[ "mission_stamina_cost" ] * (double)missionStage[ "stamina_scale" ])).ToString() + "[-]";
					}
					
				} 
				break;
			case "Vicon":
				// Finds the player's progress record for this round by mst_mission_event_round_id.
				// Its mission_best_valuate picks the icon.
				System.Collections.Generic.Dictionary<string,object> recordEventRound = Misc.recordSearch(
				                                                           			Network.NetworkTask<Network.Mission>.instance.getMissionEventRounds()
				                                                           			                     ,"mst_mission_event_round_id" 
				                                                          			 ,(long)missionRound[ "mst_mission_event_round_id" ]
				                                                          				 ) as System.Collections.Generic.Dictionary<string,object>;
				// A null valuation, or one below 1, shows "Vicon0". Otherwise the child named
				// after the value is activated, so 2 turns on "Vicon2". Icons are only switched on
				// here, never off.
				if( recordEventRound["mission_best_valuate"] == null  || (long)recordEventRound["mission_best_valuate"] < 1){
					gameObject.transform.FindChild("Vicon0").gameObject.SetActive(true);
				} else {
					gameObject.transform.FindChild("Vicon" + (long)recordEventRound["mission_best_valuate"]).gameObject.SetActive(true);
				}
				
				break;
			case "RoundName":
				UILabel textLbl = gameObject.GetComponent<UILabel>();
				textLbl.text = missionRound[ "mission_round_name" ].ToString();
				break;
			case "State":
				System.Collections.Generic.Dictionary<string,object> recordEventRoundState = Misc.recordSearch(
				                                                           			Network.NetworkTask<Network.Mission>.instance.getMissionEventRounds()
				                                                           			                     ,"mst_mission_event_round_id" 
				                                                          			 ,(long)missionRound[ "mst_mission_event_round_id" ]
				                                                          				 ) as System.Collections.Generic.Dictionary<string,object>;
				
				// A locked EX round shows only "Lock", and the valuation is not read at all.
				if( (long)missionRound[ "mission_is_ex" ] == 1 && !exRoundOpenFlag ){
					((UnityEngine.Transform)gameObject.transform.FindChild("Lock")).gameObject.SetActive(true);
				} else {
					// A valuation of 3 shows Perfect, 1 or 2 shows Clear, and null shows New. A
					// value of 0 or above 3 activates nothing.
					if( recordEventRoundState["mission_best_valuate"] != null ){
						if( (long)recordEventRoundState["mission_best_valuate"] == 3){
							((UnityEngine.Transform)gameObject.transform.FindChild("Perfect")).gameObject.SetActive(true);
						} else if ((long)recordEventRoundState["mission_best_valuate"] < 3 && (long)recordEventRoundState["mission_best_valuate"] > 0){
							((UnityEngine.Transform)gameObject.transform.FindChild("Clear")).gameObject.SetActive(true);
						}
					} else if( recordEventRoundState["mission_best_valuate"] == null ){
						((UnityEngine.Transform)gameObject.transform.FindChild("New")).gameObject.SetActive(true);
					}
				}
				break;
		}

	}

	
	private void setStoryStagePlateText(GameObject gameObject, System.Collections.IDictionary missionStage){
		switch (gameObject.name) {
			case "RoundVar":
				UILabel storyText = gameObject.GetComponent<UILabel>();
				IList recordsStoryRounds = Misc.recordSearches(
					Network.NetworkTask<Network.Mission>.instance.getMissionStoryRounds()
					,"mst_mission_story_stage_id" 
					,(long)missionStage["mission_stage_number"]
					);
				// Counts the stage's rounds whose best valuation is above 0 and shows them as a
				// truncated percentage. For example, 2 of 3 rounds gives 66.66, which is shown as
				// "66%".
				long total = 0 ;
				foreach( System.Collections.Generic.Dictionary<string,object> s in recordsStoryRounds ){
					if( s["mission_best_valuate"] == null ){
						continue;
					} else if( (long)s["mission_best_valuate"] > 0 ){
						total ++ ;
					}
				}
				storyText.text = ( int )( ( ( float ) total / ( float )recordsStoryRounds.Count ) * 100f ) + "%";
				break;
			case "VVar":
				// calcStageValuate returns two counts, shown as "first/second". Elsewhere the
				// first element is the one compared against a required valuation.
				long[] valuateCount = calcStageValuate(
					Misc.recordSearches(
						Network.NetworkTask<Network.Mission>.instance.getMissionStoryRounds()
						,"mst_mission_story_stage_id" 
						,(long)missionStage["mst_mission_story_stage_id"]
						)
					);
				UILabel vText = gameObject.GetComponent<UILabel>();
				vText.text = valuateCount[0] + "/" + valuateCount[1];
				break;
			case "MissionName":
				UILabel nameText = gameObject.GetComponent<UILabel>();
				nameText.text = missionStage[ "mission_stage_name" ].ToString();
				break;
			case "State":
				long[] valuateCountForState = calcStageValuate(
					Misc.recordSearches(
						Network.NetworkTask<Network.Mission>.instance.getMissionStoryRounds()
						,"mst_mission_story_stage_id" 
						,(long)missionStage["mst_mission_story_stage_id"]
						)
					);
				// The order of checks sets precedence: Perfect when both counts are equal, else
				// Clear when is_clear is 1, else New when checkNewStory agrees. If none match,
				// nothing is shown.
				if(valuateCountForState[0] == valuateCountForState[1]){
					gameObject.transform.FindChild("Perfect").gameObject.SetActive(true);
				} else if ( missionStage[ "is_clear" ] != null && (long)missionStage[ "is_clear" ] == 1 ) {
					gameObject.transform.FindChild("Clear").gameObject.SetActive(true);
				} else if ( checkNewStory((long)missionStage[ "mst_mission_story_stage_id" ])){
					gameObject.transform.FindChild("New").gameObject.SetActive(true);
				}
				break;
		}

	}

	/// <summary>
	/// deleteArm is a bit set: bit 1 hides the left road objects and bit 2 hides the right ones, so
	/// 3 hides both. When storyPrevCheck passes for this round, each bit also hides the disabled
	/// road on the opposite side.
	/// </summary>
	private void setStoryRoundPlate(GameObject gameObject, System.Collections.IDictionary missionRound, int deleteArm){
		if( ( deleteArm & 1 ) == 1 ){
			//左腕を引っ込める
			if( gameObject.name == "RoundRoadL" ){
				gameObject.SetActive(false);
			}
			if( gameObject.name == "RoundRoadLDis" ){
				gameObject.SetActive(false);
			}
			if( storyPrevCheck ( mSelectStageNumber , (long)missionRound[ "mission_round_number" ] ) && gameObject.name == "RoundRoadRDis" ){
				gameObject.SetActive(false);
			}
		}
		if( ( deleteArm & 2 ) == 2 ){
			//右腕を引っ込める
			if( gameObject.name == "RoundRoadR" ){
				gameObject.SetActive(false);
			}
			if( gameObject.name == "RoundRoadRDis" ){
				gameObject.SetActive(false);
			}
			if( storyPrevCheck ( mSelectStageNumber , (long)missionRound[ "mission_round_number" ] ) && gameObject.name == "RoundRoadLDis" ){
				gameObject.SetActive(false);
			}
		}
		// Only the plate and plate-button objects pass the round data down to their direct
		// children.
		if( gameObject.name == "RoundPlateStory" || gameObject.name == "RoundPlateStoryBtn" ){
			foreach( GameObject g in ViewCommon.getChildren(gameObject , false) ){
				setStoryRoundPlateText(g, missionRound);
			}
		}
	}
	
	private void setStoryRoundPlateText(GameObject gameObject, System.Collections.IDictionary missionRound){
		switch (gameObject.name) {
			// The disabled overlay is removed when storyPrevCheck passes for the selected stage
			// and this round number.
			case "RoundPlateStoryBtnDis":
				if( storyPrevCheck ( mSelectStageNumber , (long)missionRound[ "mission_round_number" ] ) ){
					gameObject.SetActive(false);
				}
				break;
			
			case "Vicon":
				// Activates the child matching the valuation: 1, 2 or 3 turns on Vicon1, Vicon2 or
				// Vicon3. A null value or any other number shows no icon.
				if( missionRound["mission_best_valuate"] != null ){
					foreach( GameObject g in ViewCommon.getChildren(gameObject , false) ){
						if( (long)missionRound["mission_best_valuate"] == 1 && g.name == "Vicon1" ){
							g.SetActive(true);
						}
						if( (long)missionRound["mission_best_valuate"] == 2 && g.name == "Vicon2" ){
							g.SetActive(true);
						}
						if( (long)missionRound["mission_best_valuate"] == 3 && g.name == "Vicon3" ){
							g.SetActive(true);
						}
					}
				}
				break;
			case "RoundVar":
				UILabel numText = gameObject.GetComponent<UILabel>();
				numText.text = missionRound[ "mission_round_number" ].ToString();
				break;
			case "StaminaVar":
				UILabel costText = gameObject.GetComponent<UILabel>();
				costText.text = missionRound[ "mission_stamina_cost" ].ToString();
				break;
		}
	}
	
	//////////////////////////////////////////
	/*
	 * ステージ選択ボタンのクリック領域が押されたときの処理
	 */
	public void onPressStageButton(){
		//選択したボタン情報
		destroyNowObjects();
		// The button's name must be the numeric stage number. A non-numeric name makes long.Parse
		// throw.
		mSelectStageNumber = long.Parse( UIButton.current.name );
		// The previous objects are destroyed before this call rebuilds the round list for the new
		// stage.
		setStoryRounds( mSelectStageNumber );
		mSubScene = SubScene.StoryRoundSelect;
		TopMenuHeader.CheckHint();
		AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
	}
	
	public void onPressEventStageButton(){
		//選択したボタン情報
		destroyNowObjects();
		// Skips the first four characters of the button name and parses the rest as the stage
		// number.
		mSelectStageNumber = long.Parse( UIButton.current.name.Substring(4) );
		setEventRounds( mSelectStageNumber );
		mSubScene = SubScene.EventRoundSelect;
		TopMenuHeader.CheckHint();
		AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
	}
	
	/*
	 * クエストボタンのクリック領域が押されたときの処理
	 */
	public void onPressRoundButton(){
		
		// The round id is taken from the name of the button's parent object, not from the button
		// itself.
		mSelectRoundIdNumber = long.Parse( UIButton.current.transform.parent.name );
		
		mUser = Network.NetworkTask<Network.User>.instance.getUser() as System.Collections.Generic.Dictionary<string,object>;
		string missionKey = "mst_mission_story_round_id";
		// mRounds is kept in a field because onPressGameStartButton searches it later with the
		// same key.
		mRounds = Network.NetworkTask<Network.Mission>.instance.getMstMissionStoryRounds() as List<object>;
		if ( mMissionType == 2 || mMissionType == 3 ) {
			missionKey = "mst_mission_event_round_id";
			// Event and limited rounds are searched in the event master rounds.
			mRounds = Network.NetworkTask<Network.Mission>.instance.getMstMissionEventRounds() as List<object>;
		}

		System.Collections.Generic.Dictionary<string,object> this_round = Misc.recordSearch(  mRounds , missionKey , mSelectRoundIdNumber ) as System.Collections.Generic.Dictionary<string,object>;
		
		// Compares the round's unscaled cost with the player's maximum stamina. A round that costs
		// more than the maximum can never be paid, so an error dialog is shown. Current stamina is
		// checked later, at game start.
		if( Network.NetworkTask<Network.User>.instance.getMaxUserStamina() < (long)this_round[ "mission_stamina_cost" ] ){
			JsonManager.Create( "BattleSelectMessage.json" , "message" , null );
			
			string text0 = JsonManager.GetDictionary( "BATTLE_SELECT_MSG_ERROR" )["jp"].ToString() ;
			string text1 = JsonManager.GetDictionary( "BATTLE_SELECT_MSG_STAMINA_SHORT" )["jp"].ToString() ;
			System.Collections.Generic.Dictionary<string,object> dialogParam = new Dictionary<string, object>(){
																												 {"title",text0},
																												 {"msg",text1}
																												 };
			openCommonOkDialog( dialogParam );
			
		} else {
			// Saves the scroll position so rePositionScrollBar can restore it when the player
			// returns to this list.
			BattleSelectSceneData.mSelectRoundScrollBar = ((UIScrollBar)mRoundSelectStoryFrame.transform.FindChild("WindowRoundStory/ScrollBar" ).GetComponent<UIScrollBar>()).value;
			AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
			// For mission type 1, round ids 1 to 3 skip friend selection and go straight to game
			// start.
			if ( ( mMissionType == 1 ) && ( mSelectRoundIdNumber == 1 || mSelectRoundIdNumber == 2  || mSelectRoundIdNumber == 3 ) ) {
				//チュートリアルの場合はゲーム開始へ
				onPressGameStartButton();
			} else {
				setFriendSelect();
				mSubScene = SubScene.FriendSelect;
				TopMenuHeader.CheckHint();
			}
		}
	}

	/*
	 * イベントクエストボタンのクリック領域が押されたときの処理
	 * Keyがある場合はキーを見せる
	 */
	public void onPressEventRoundButton(){
		AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
		// The event round button's own name is parsed as the round id.
		mSelectRoundIdNumber = long.Parse( UIButton.current.name );
		//イベントクエストメニューの情報取得
		IList missionEventRounds = Misc.recordSearches(  Network.NetworkTask<Network.Mission>.instance.getMissionEventRounds() , "mst_mission_event_stage_id" , mSelectStageNumber );
		
		//選択中のクエスト
		System.Collections.IDictionary this_round = Misc.recordSearch( missionEventRounds , "mst_mission_event_round_id" , mSelectRoundIdNumber );
		
		
		if( (long)this_round[ "mission_is_ex" ] == 1 ){
			// Unlock threshold for EX rounds: 80% of 3 points for each round flagged
			// mission_condition_open_ex, rounded down. For example, 4 flagged rounds need
			// floor(9.6) = 9 points, and 5 rounds need 12.
			List<object> EXRounds = Misc.recordSearches(  missionEventRounds , "mission_condition_open_ex" , 1L ) as List<object>;
			
			long[] valuateCountForEX = calcStageValuate( EXRounds );
			long total = (long)Math.Floor( EXRounds.Count * 3 * 0.8 ) ;
			
			long currentValuate = valuateCountForEX[0];
			// Below the threshold, the key-lock dialog opens with index 0 and friend selection is
			// not entered.
			if( currentValuate < total ){
				GameObject dialog = mDialogPanel.transform.FindChild("KeyLockDialog").gameObject;
				dialog.SetActive(true);
				setKeyLockDialog( 0, total, currentValuate );
			} else {
				setFriendSelect();
				mSubScene = SubScene.FriendSelect;
				TopMenuHeader.CheckHint();
			}
		} else {
			setFriendSelect();
			mSubScene = SubScene.FriendSelect;
			TopMenuHeader.CheckHint();
		}
	}
	
	/// <summary>
	/// Finds the first round that is EX but not a boss and takes its story round id. It then
	/// reports whether the story record whose id is one lower has been cleared at least once. If no
	/// such round exists, checkRoundId stays 0 and id -1 is searched.
	/// </summary>
	private bool CheckKeyBeforeBossClear( System.Collections.IList missionRounds ) {
		long checkRoundId = 0;
		foreach ( System.Collections.IDictionary currentRound in missionRounds ) {
			if ( (long)currentRound[ "mission_is_ex" ] == 1 && (long)currentRound[ "mission_is_boss" ] == 0 ) {
				checkRoundId = (long)currentRound[ "mst_mission_story_round_id" ];
				break;
			}
		}
		IList missionStory = Network.NetworkTask<Network.Mission>.instance.getMissionStoryRounds();
		// A null or empty story record list means not cleared.
		if ( missionStory == null || missionStory.Count <= 0 ){
			return false;
		}
		System.Collections.IDictionary currentRoundData = Misc.recordSearch( missionStory , "mst_mission_story_round_id" , ( checkRoundId - 1 ) );
		if ( currentRoundData != null && currentRoundData[ "mission_clear_count" ] != null && (long)currentRoundData[ "mission_clear_count" ] >= 1 ) {
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// The first valuation count of the selected stage's story rounds must be at least needValuate.
	/// Equality counts as enough.
	/// </summary>
	public bool isEnoughtValuate(long needValuate){
		long[] valuateCountForEX = calcStageValuate(
			Misc.recordSearches(
				Network.NetworkTask<Network.Mission>.instance.getMissionStoryRounds()
				,"mst_mission_story_stage_id" 
				,mSelectStageNumber
				)
			);
		if( valuateCountForEX[0] >= needValuate ){
			return true;
		}
		return false;
	}
	
	// k exアンロックアニメーション ここから
	
	private string getUnlockViewKey( long stageNum ){
		// One key per stage, so stage 5 uses "UNLOCK_VIEW_5".
		return "UNLOCK_VIEW_" + stageNum;
	}
	private void saveViewUnLockAnimation( ){
		
		SaveData.instance.write( getUnlockViewKey( mSelectStageNumber ) , true );
		
		// A failed save is raised as an HttpException with SAVE_FAILED, so the unlock flag is not
		// silently lost.
		if( ! SaveData.instance.save() ) {
			throw new HttpException( new HttpError( HttpError.ERROR.SAVE_FAILED, "cannot save" ) );
		}
	}
	
	/// <summary>
	/// A missing key reads as false, meaning the unlock animation has not been seen for this stage.
	/// </summary>
	private bool isViewUnLock(){
		if( SaveData.instance.isExist( getUnlockViewKey( mSelectStageNumber ) ) ){
			return (bool)SaveData.instance.read( getUnlockViewKey( mSelectStageNumber ) );
		} else {
			return false;
		}
	}
	
	/// <summary>
	/// Every child plate that has a "Key00" child gets the unlock trigger and is destroyed 1.5
	/// seconds later. The scroll bar moves only for the first such plate, to i / roundCount; a key
	/// at child 4 of 10 rounds gives 0.4. The mask collider is switched on at the start of the call
	/// and off at its end.
	/// </summary>
	public void unLockAnimation( int roundCount ){
		mMaskClliderFrame.SetActive(true);
		bool move = false;
		
		UnityEngine.Transform t = mRoundSelectStoryFrame.transform.FindChild("WindowRoundStory/ScrollView/RoundPlate");
		for( int i = 0; i < t.childCount; i++ ){
			GameObject g = t.GetChild( i ).gameObject;
			
			if( g.transform.FindChild("Key00") != null ){
				if( !move ){
					UnityEngine.Transform fra = mRoundSelectStoryFrame.transform.FindChild("WindowRoundStory");
					GameObject sb = fra.FindChild("ScrollBar").gameObject;
					UIScrollBar scrBar = sb.GetComponent<UIScrollBar>();
					scrBar.value = (float)i / (float)roundCount;
					move = true;
				}
				AudioToolkitRequest.PlaySE("CALLERO_SE_0073");
				UnityEngine.Animator ani = g.transform.FindChild("Key00").GetComponent<UnityEngine.Animator>();
				//アンロックアニメーション
				ani.SetTrigger("Unlocking");
				Destroy(g, 1.5f);
			}
		}
		// The seen flag is written after all triggers are set, so isViewUnLock returns true for
		// this stage from then on.
		saveViewUnLockAnimation();
		mMaskClliderFrame.SetActive(false);
	}
	
	 /**
	 * スクロールバー値位置を再定義
	 */
	private void rePositionScrollBar(){
		UnityEngine.Transform fra = mRoundSelectStoryFrame.transform.FindChild("WindowRoundStory");
		GameObject sb = fra.FindChild("ScrollBar").gameObject;
		UIScrollBar scrBar = sb.GetComponent<UIScrollBar>();
		// Restores the value saved in onPressRoundButton.
		scrBar.value = BattleSelectSceneData.mSelectRoundScrollBar;
	}
	
	// k exアンロックアニメーション ここから ここまで
	
	
	// <dialog> KeyLockDialog =======================
	
	public void onPressKeyButton(){
		Debug.Log( UIButton.current.transform.name );
		AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
		// Unlike onPressEventRoundButton, this sums the EX rounds' best valuations directly from
		// the story records. A round with a null valuation adds 0.
		List<object> missionRounds = Misc.recordSearches(  Network.NetworkTask<Network.Mission>.instance.getMissionStoryRounds() , "mst_mission_story_stage_id" , mSelectStageNumber ) as List<object>;
		List<object> EXRounds = Misc.recordSearches(  missionRounds , "mission_condition_open_ex" , 1L ) as List<object>;
		long total = (long)Math.Floor( EXRounds.Count * 3 * 0.8 );
		long currentValuate = 0;
		List<object> mRounds = Network.NetworkTask<Network.Mission>.instance.getMissionStoryRounds() as List<object>;
		foreach ( System.Collections.Generic.Dictionary<string,object> ex in EXRounds ) {
			System.Collections.Generic.Dictionary<string,object> this_round = Misc.recordSearch( mRounds , "mst_mission_story_round_id" , (long)ex[ "mst_mission_story_round_id" ] ) as System.Collections.Generic.Dictionary<string,object>;
			if( this_round["mission_best_valuate"] != null ){
				currentValuate += (long)this_round["mission_best_valuate"];
			}
		}
		//総合計を80％取ってないとExにいけない
		if( total > currentValuate ) {
			GameObject dialog = mDialogPanel.transform.FindChild("KeyLockDialog").gameObject;
			dialog.SetActive(true);
			// The characters after the first four of the button name give the index passed to
			// setKeyLockDialog.
			string num = UIButton.current.transform.name.Substring(4);
			setKeyLockDialog( int.Parse( num ), total, currentValuate);
		}
	}
	
	// <dialog> KeyLockDialog =======================
	
	public void onPressFriendSelectButton(){
		// Friend presses are ignored while mSkillIconButtonCounter is above 0.
		if( mSkillIconButtonCounter > 0 ){
			return;
		}
		AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
		mSelectFriend = false;
		mSelectFriendFrame.SetActive(false);
		mStartConfirmFrame.SetActive(true);
		// Type 1 shows the story name plate, type 2 the event plate, and any other type the
		// limited plate.
		if( mMissionType == 1 ){
			mStartConfirmFrame.transform.FindChild("MissionNamePlateEvent").gameObject.SetActive(false);
			mStartConfirmFrame.transform.FindChild("MissionNamePlateLimited").gameObject.SetActive(false);
			mStartConfirmFrame.transform.FindChild("MissionNamePlateStory").gameObject.SetActive(true);
		} else if( mMissionType == 2 ){
			mStartConfirmFrame.transform.FindChild("MissionNamePlateStory").gameObject.SetActive(false);
			mStartConfirmFrame.transform.FindChild("MissionNamePlateLimited").gameObject.SetActive(false);
			mStartConfirmFrame.transform.FindChild("MissionNamePlateEvent").gameObject.SetActive(true);
		} else {
			mStartConfirmFrame.transform.FindChild("MissionNamePlateStory").gameObject.SetActive(false);
			mStartConfirmFrame.transform.FindChild("MissionNamePlateEvent").gameObject.SetActive(false);
			mStartConfirmFrame.transform.FindChild("MissionNamePlateLimited").gameObject.SetActive(true);
		}
		// A friend number kept in BattleSelectSceneData (anything but -1) is reused. Otherwise the
		// number comes from the pressed button's name and is stored back, because
		// CheckMissionAttribute reads the friend card through it.
		if ( BattleSelectSceneData.mSelectFriendNo != -1 && mBattleFriendInfo != null){
			//選択をリリースした場合の処理
			mMissionStartingInfo.mFriendId = mBattleFriendInfo[ BattleSelectSceneData.mSelectFriendNo ].mFriendUserId;
			mMissionStartingInfo.mFriendNo = BattleSelectSceneData.mSelectFriendNo;
			setStartConfirm( BattleSelectSceneData.mSelectFriendNo , true );
		} else {
			mMissionStartingInfo.mFriendId = mBattleFriendInfo[ int.Parse(UIButton.current.name) ].mFriendUserId;
			mMissionStartingInfo.mFriendNo = int.Parse(UIButton.current.name);
			BattleSelectSceneData.mSelectFriendNo = (int)mMissionStartingInfo.mFriendNo ;
			setStartConfirm( int.Parse(UIButton.current.name) , true );
		}
		mSubScene = SubScene.StartConfirm;
		TopMenuHeader.CheckHint();
	}
	
 	/* ミッション開始、チュートリアル: 戻り値の場合分けした処理 */
	private void startMission( System.Collections.Generic.Dictionary<string,object> this_round ){
		
   		//ユーザ情報再取得
    	mUser = Network.NetworkTask<Network.User>.instance.getUser() as System.Collections.Generic.Dictionary<string,object>;
   		
    	//スペシャルアイテムを拾う
		List<string> spItemNames = new List<string>();

		// Collects the names of active special-item entries whose "Disable" child is active. These
		// names are matched against item file names below.
		GameObject gridSPItemObj = mStartConfirmFrame.transform.FindChild("SpecialItem/ScrollView/GridSPItem").gameObject;
		for( int i = 0; i < gridSPItemObj.transform.childCount; i++ ){
			GameObject spObj = gridSPItemObj.transform.GetChild( i ).gameObject;
			if(spObj.activeSelf){
				UIWidget spDisable = spObj.transform.FindChild("Disable").GetComponent<UIWidget>();
				if( spObj.transform.FindChild("Disable").gameObject.activeSelf ){
					spItemNames.Add( spObj.name );
				}
			}
		}
		
		IList mstItems = Network.NetworkTask<Network.Item>.instance.getMstItems();
		IList items = Network.NetworkTask<Network.Item>.instance.getItems();
		// Six item slots are sent to the server or the tutorial. A slot stays 0 when the name has
		// no master id or the player owns none of that item.
		long[] spItemIds = new long[6];
		for( int i = 0; i < spItemNames.Count; i++ ){
			if( spItemNames[i] != null ){
				// Maps the item file name to its master id, then looks up the owned amount for
				// that id.
				IDictionary mstItem = Misc.recordSearch( mstItems , "item_file_name" , spItemNames[i] );
				if( mstItem[ "mst_item_id" ] != null ){
					IDictionary item = Misc.recordSearch( items , "mst_item_id" , (long)mstItem[ "mst_item_id" ] );
					if( item[ "item_amount" ] != null && (long)item[ "item_amount" ] > 0 ){
						spItemIds[i] = (long)mstItem[ "mst_item_id" ];
					}
				}
			}
		}
		
		string missionKey = "mst_mission_story_round_id";
		if ( mMissionType == 2 || mMissionType == 3 ) {
			missionKey = "mst_mission_event_round_id";
		}
    	
   		///////////////
   		if(mMissionType==1 && (long)this_round[ "mission_is_tutorial" ] == 1){
   			// 時限クエストではチュートリアルは無い
   			GameObject work = GameObject.Find( "SceneResources");	//リソース
   			// If no SceneResources object is found, the tutorial does not start and nothing else
   			// happens.
   			if ( work != null) {
				for ( int i=0;i<6; i++){
					TutorialSceneData.instance.SetSpItems( i , spItemIds[i] );
				}
				TutorialSceneData.mFriendId = mMissionStartingInfo.mFriendId;
				// The round number is cast directly into the tutorial sub-scene enum, so round 2
				// selects the value 2.
				TutorialSceneData.SubScene tutoSubScene = (TutorialSceneData.SubScene)(int)(long)this_round[ "mission_round_number" ];
				TutorialSceneData.instance.SetSubScene(tutoSubScene);
				
				//シーン遷移
				SceneResources sceneResources = work.GetComponent(typeof(SceneResources)) as SceneResources;
				sceneResources.ChangeScene("Tutorial");
			}
   		} else {	//時限:チュートリアル以外の場合 ゲーム開始準備~開始
   			
			// k149 mMissionType 3だけど、パズル側は多分2を期待値に持っているため、2で最新の比較に勝ったら2をあてる
			
			long missionType = mMissionType;
			// Type 3 is sent to the server as type 2. The event round id key chosen above still
			// applies.
			if ( mMissionType == 3 ) {
				missionType = 2;
			}
			// The start request runs as a coroutine. On success the callback switches to the
			// Puzzle scene; on failure it re-enables the buttons so the player can try again.
			StartCoroutine( NetSequence.instance.missionStart(
				missionType
				,(long)this_round[ missionKey ]
				,(long)mUser[ "mst_leader_fighter_id" ]
				,mSceneResources.mDeckIndex
				,mMissionStartingInfo.mFriendId
				,spItemIds[0]
				,spItemIds[1]
				,spItemIds[2]
				,spItemIds[3]
				,spItemIds[4]
				,spItemIds[5],
				( success ) => {
					if ( success ) {
						//compoent取得
						UnityEngine.GameObject work2 = UnityEngine.GameObject.Find( "SceneResources");	//リソース
						if( work2 != null) {
							//パズル画面へ
							SceneResources mSR2 = work2.GetComponent(typeof(SceneResources)) as SceneResources;
							mSR2.ChangeScene("Puzzle");
						}
					} else {
						Debug.Log ( "mission start error : " );
						mButtonProvision = true;
						mPushBackButton = false;
						MenuButtonsSceneData.mPushEntryButton = false;
					}
				},true ));
    	}
    }
	
	//出陣の処理
	public void onPressGameStartButton(){
		Debug.Log ( "onPressGameStartButton 関数start : " );
		
		// Returns while a previous start is still in progress, or while the back-button flag is
		// set.
		if ( !mButtonProvision || mPushBackButton ){
            
            return ;
        }

		// The flags are set before the asynchronous user update, so repeated presses return early
		// at the guard above.
		MenuButtonsSceneData.mPushEntryButton = true;
		mButtonProvision = false;
		mPushBackButton = true;
		
		//user情報更新
		StartCoroutine( NetSequence.instance.updateUser( ( success ) => {
			if(success){
				string missionKey = "mst_mission_story_round_id";
				if ( mMissionType == 2 || mMissionType == 3 ) {
					missionKey = "mst_mission_event_round_id";
				} 
				// Searches the mRounds stored by onPressRoundButton, using the key that matches
				// the mission type.
				System.Collections.Generic.Dictionary<string,object> this_round = Misc.recordSearch(  mRounds , missionKey , mSelectRoundIdNumber ) as System.Collections.Generic.Dictionary<string,object>;
				
				mUser = Network.NetworkTask<Network.User>.instance.getUser() as System.Collections.Generic.Dictionary<string,object>;
				
				// When the skill limit check fails, a dialog is shown and the three flags are
				// reset so the button works again.
				if( ViewCommon.CheckSkillLimit ( true , true ) ) {
					SetSkillLimitOverDialog();
					
					mButtonProvision = true;
					mPushBackButton = false;
					MenuButtonsSceneData.mPushEntryButton = false;
					
					return;
				}
				
				// The attribute check runs only when the round defines "types".
				if( ((IDictionary)this_round).Contains ( "types" ) ) {
					if ( !CheckMissionAttribute ( this_round ) ) {
						
						Debug.Log( "++++++++++++++++++++++++++++++++++ attribute error : " );
						
						JsonManager.Create( "BattleSelectMessage.json" , "message" , null );
						System.Collections.Generic.Dictionary<string,object> dialogParam = new Dictionary<string, object>(){
							{"title",JsonManager.GetDictionary( "BATTLE_SELECT_MSG_ERROR_TITLE" )["jp"].ToString()},
							{"msg",JsonManager.GetDictionary( "BATTLE_SELECT_MSG_ERROR_02" )["jp"].ToString()}
						};
						openCommonOkDialog( dialogParam );
						mButtonProvision = true;
						mPushBackButton = false;
						MenuButtonsSceneData.mPushEntryButton = false;
						return;
					}
				}
				// The level check runs only when both bounds are present.
				if( ((IDictionary)this_round).Contains ( "fighter_level_min" ) && ((IDictionary)this_round).Contains ( "fighter_level_max" ) ) {
					if ( !CheckFighterLevel ( this_round ) ){
						
						Debug.Log( "++++++++++++++++++++++++++++++++++ fighter level error : " );
						
						JsonManager.Create( "BattleSelectMessage.json" , "message" , null );
						System.Collections.Generic.Dictionary<string,object> dialogParam = new Dictionary<string, object>(){
							{"title",JsonManager.GetDictionary( "BATTLE_SELECT_MSG_ERROR_TITLE" )["jp"].ToString()},
							{"msg",JsonManager.GetDictionary( "BATTLE_SELECT_MSG_ERROR_02" )["jp"].ToString()}
						};
						openCommonOkDialog( dialogParam );
						mButtonProvision = true;
						mPushBackButton = false;
						MenuButtonsSceneData.mPushEntryButton = false;
						return;
					}
				}
				
				//判定
				if ( Network.NetworkTask<Network.User>.instance.getUserStamina() < GetStaminaCost( this_round ) ){
					MenuButtonsSceneData.mPushEntryButton=false;
					if( Network.NetworkTask<Network.User>.instance.getMaxUserStamina() >= GetStaminaCost( this_round ) ){
							setBuyStaminaDialog();
					} else {
						mButtonProvision = true;
						mPushBackButton = false;
						JsonManager.Create( "BattleSelectMessage.json" , "message" , null );
						string text0 = JsonManager.GetDictionary( "BATTLE_SELECT_MSG_ERROR" )["jp"].ToString() ;
						string text1 = JsonManager.GetDictionary( "BATTLE_SELECT_MSG_STAMINA_SHORT" )["jp"].ToString() ;
						System.Collections.Generic.Dictionary<string,object> dialogParam = new Dictionary<string, object>(){
																														 {"title",text0},
																														 {"msg",text1}
																														 }; 
						openCommonOkDialog( dialogParam );
					}
				}else{
					// Start path: plays the start sound, chooses the battle BGM, then calls
					// startMission.
					AudioToolkitRequest.PlaySE("CALLERO_SE_0072");
					setBattleBgm( this_round );
					startMission( this_round );
				}
			} else {
				// If the user update fails, the flags are reset and nothing else changes.
				mButtonProvision = true;
				mPushBackButton = false;
				MenuButtonsSceneData.mPushEntryButton = false;
			}
		}, true) );
	}
	
	/* ミッション属性確認 */
	private bool CheckMissionAttribute ( System.Collections.IDictionary this_round ) {
		
		//デッキ->カード
		IList decks = Network.NetworkTask<Network.Deck>.instance.getDecks();
		// Cards are taken from the deck whose deck_id matches the currently selected deck index.
		IList deckCards = Misc.recordSearches( decks , "deck_id" ,  (long)mSceneResources.mDeckIndex );
		
		//属性を,で分割し数値へ
		String[] types = ((String)this_round[ "types" ]).Split(',');
		List<long> missionTypes = new List<long>();
		foreach (String t in types ){
			missionTypes.Add( Convert.ToInt64 ( t ) );
		}
		
		bool attributePassed = false;
		// 属性一致しなかったら出陣拒否
		IList list = Network.NetworkTask<Network.Card>.instance.getCards();
		// Every deck card with a card_id must have a card_attribute_main that appears in the list;
		// empty slots are skipped. One mismatch rejects the sortie.
		foreach( IDictionary deck in deckCards ){
			if( deck[ "card_id" ] == null ){
				continue;
			}
			IDictionary card = Misc.recordSearch(list, "card_id", (long)deck[ "card_id" ] );
			attributePassed = false;
			foreach (long attribute in missionTypes){
				if((long)card[ "card_attribute_main" ] == attribute) {
					attributePassed = true;
					break;
				}
			}
			
			if(!attributePassed){
				return false;
			}
		}
		
		// The selected friend's support card must also match one of the listed attributes.
		System.Collections.Generic.Dictionary<string,object> supportCard= mBattleFriendInfo[BattleSelectSceneData.mSelectFriendNo].mFriendCard;
		attributePassed = false;
		foreach (long attribute in missionTypes){
			if((long)supportCard[ "card_attribute_main" ] == attribute) {
				attributePassed = true;
				break;
			}
		}
		
		if(!attributePassed){
			return false;
		}

		return true;
	}
	
	/* フリーレベル確認 */
	private bool CheckFighterLevel ( System.Collections.IDictionary this_round ) {
		
		// The leader fighter's level must lie within the inclusive range. For example, min 10 and
		// max 20 accept level 20 and reject level 21.
		IList fighters = Network.NetworkTask<Network.Fighter>.instance.getFighters();
		IDictionary fighter = Misc.recordSearch( fighters , "mst_fighter_id" ,  (long)mUser[ "mst_leader_fighter_id" ] );
		
		long level = (long)fighter[ "fighter_level" ];
		
		if( (long)this_round[ "fighter_level_min" ] <= level && level <= (long)this_round[ "fighter_level_max" ] ) {
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Story rounds have no mst_mission_event_stage_id and use their raw cost. For event rounds,
	/// the stage is looked up in mStages and the cost is scaled and rounded up in the same way as
	/// the TimeVar label, so the displayed and required costs agree.
	/// </summary>
	private long GetStaminaCost( System.Collections.IDictionary this_round ){

		if( !this_round.Contains ( "mst_mission_event_stage_id" ) ) {
			return (long)this_round[ "mission_stamina_cost" ];
		}
		
		System.Collections.IDictionary this_stage = Misc.recordSearch( mStages , "mst_mission_event_stage_id" ,  (long)this_round[ "mst_mission_event_stage_id" ]);
		if( CheckStageLimit( this_stage ) && this_stage.Contains( "stamina_scale" ) ) {
			return (long)Math.Ceiling( (long)this_round[ "mission_stamina_cost" ] * (double)this_stage[ "stamina_scale" ] );
		}
	
		return (long)this_round[ "mission_stamina_cost" ];
	
	}
}
