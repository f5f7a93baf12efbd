/*
 * Builds the pre-battle confirmation screen and the round detail dialog for the selected mission
 * round, and handles the ranking and detail buttons on that screen. setStartConfirm reads
 * event/limited or story tables according to mMissionType. It resolves the selected round, its
 * stage and the player's own record of that round, then fills the name plate, the active deck's
 * skill icons, the deck bonus, the friend slot, the leader fighter icon and the special item slot.
 * ButtonDetail opens the detail dialog and fills it through SetDetailInfo, which repeats the same
 * round lookups and adds stamina, grade, score and special combo lines. ButtonDetailClose resets
 * the dialog's skill icon slots. The button handlers share the mButtonProvision and
 * mPushBackButton guards, together with MenuButtonsSceneData.mPushEntryButton, to block repeated
 * presses.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class BattleSelectManager : MonoBehaviour
{
	/*
	 *	出撃ボタン
	 */
	public void setStartConfirm(int SelectNo, bool selectFriend)
	{
		Debug.Log("missionType : " + mMissionType);
		
		// The selected round id is copied into class-level scene data, where code outside this
		// instance can read it.
		BattleSelectSceneData.mSelectRoundId = this.mSelectRoundIdNumber;
		
		//ユーザー情報
		this.mUser = Network.NetworkTask<Network.User>.instance.getUser() as Dictionary<string, object>;
		
		//スキル情報
		GameObject	obj = mStartConfirmFrame.transform.FindChild("SkillSet/SkillSelect").gameObject;
		
		// Every branch below assigns a prefix, and later label and grade paths are built by
		// appending to it; for example, "MissionNamePlateStory/" + "MissionName".
		string	prefabPath	= string.Empty;
		
		// this_round and this_stage are master records, while this_round_for_check is the player's
		// own record for the same round id; that record supplies the best grade shown by the Vicon
		// gauge.
		Dictionary<string, object> this_round;
		Dictionary<string, object> this_stage;
		Dictionary<string, object> this_round_for_check;
		
		//ミッションイベント
		if(this.mMissionType == (long)Network.Mission.MISSION_TYPE.EVENT
		|| this.mMissionType == (long)Network.Mission.MISSION_TYPE.LIMITED)
		{
			//ミッションステージイベント情報
			this.mStages = Network.NetworkTask<Network.Mission>.instance.getMstMissionEventStages() as List<object>;
			
			//ミッションラウンドイベント情報
			this.mRounds = Network.NetworkTask<Network.Mission>.instance.getMstMissionEventRounds() as List<object>;
			
			//選択中のラウンド
			this_round = Tools.Misc.recordSearch(this.mRounds, "mst_mission_event_round_id", this.mSelectRoundIdNumber) as Dictionary<string, object>;
			
			//選択中のステージ
			this_stage = Tools.Misc.recordSearch(this.mStages, "mst_mission_event_stage_id", (long)this_round["mst_mission_event_stage_id"]) as Dictionary<string, object>;
			
			//プレイヤーデータ内のラウンドイベント情報
			var round_for_check = Network.NetworkTask<Network.Mission>.instance.getMissionEventRounds() as List<object>;
			
			//プレイヤーデータから選択中のラウンド情報取得
			this_round_for_check = Tools.Misc.recordSearch(round_for_check, "mst_mission_event_round_id", this.mSelectRoundIdNumber) as Dictionary<string, object>;
			
			// EVENT and LIMITED read the same event tables and id keys, so they differ only in the
			// name plate prefab chosen here.
			if(this.mMissionType == (long)Network.Mission.MISSION_TYPE.EVENT)
			{
				prefabPath = "MissionNamePlateEvent/";
			}
			else if(this.mMissionType == (long)Network.Mission.MISSION_TYPE.LIMITED)
			{
				prefabPath = "MissionNamePlateLimited/";
			}
		}
		//ミッションストーリー
		else
		{
			//ミッションステージストーリー情報
			this.mStages = Network.NetworkTask<Network.Mission>.instance.getMstMissionStoryStages() as List<object>;
			
			//ミッションラウンドストーリー情報
			this.mRounds = Network.NetworkTask<Network.Mission>.instance.getMstMissionStoryRounds() as List<object>;
			
			//選択中のラウンド
			this_round = Tools.Misc.recordSearch(this.mRounds, "mst_mission_story_round_id", this.mSelectRoundIdNumber) as Dictionary<string, object>;
			
			//選択中のステージ
			this_stage = Tools.Misc.recordSearch(this.mStages, "mst_mission_story_stage_id", (long)this_round["mst_mission_story_stage_id"]) as Dictionary<string, object>;
			
			//プレイヤーデータ内のラウンドイベント情報
			var round_for_check = Network.NetworkTask<Network.Mission>.instance.getMissionStoryRounds() as List<object>;
			
			//プレイヤーデータから選択中のラウンド情報取得
			this_round_for_check = Tools.Misc.recordSearch(round_for_check, "mst_mission_story_round_id", this.mSelectRoundIdNumber) as Dictionary<string, object>;
			
			prefabPath = "MissionNamePlateStory/";
			
		}
		
		// The stage name goes to the plate selected by the prefix, and the round label is written
		// to the same plate just below.
		NGUIMisc.setLabel(prefabPath + "MissionName", (string)this_stage["mission_stage_name"]);
				
		// Story rounds are labelled by number, so mission_round_number 3 gives "Round3"; event and
		// limited rounds show their stored round name instead.
		if(this.mMissionType == (long)Network.Mission.MISSION_TYPE.STORY)
		{
			NGUIMisc.setLabel(prefabPath + "RoundName", "Round" + ((long)this_round["mission_round_number"]).ToString());
		}
		else
		{	
			NGUIMisc.setLabel(prefabPath + "RoundName", (string)this_round["mission_round_name"]);
		}
		
		// active_deck_id is stored boxed as a long, so it is unboxed to long before narrowing to
		// int; the skill box lookup below treats it as 1-based by indexing with deckNumber - 1.
		int	deckNumber	= (int)(long)mUser["active_deck_id"];
		// The deck index is recorded on the shared scene resources before those resources are
		// passed to SetDeckBonus further down.
		this.mSceneResources.mDeckIndex	= deckNumber;
		
		//デッキ情報
		var decks = Network.NetworkTask<Network.Deck>.instance.getDecks() as List<object>;
		
		//所持デッキ情報
		var deck_list = Tools.Misc.recordSearches(decks, "deck_id", (long)deckNumber) as List<object>;
		
		//リーダースキル情報
		var leaderSlot = Tools.Misc.recordSearch(deck_list, "slot_id", 1L) as Dictionary<string, object>;
		
		// Slot 1 of the active deck is taken as the leader; its card id is looked up among the
		// owned cards to read the leader skill id and card grade passed to ViewLeaderSkill.
		long leaderId = (long)leaderSlot["card_id"];
		
		var cards = Network.NetworkTask<Network.Card>.instance.getCards();
		
		var leaderCardData = Tools.Misc.recordSearch(cards, "card_id", leaderId) as Dictionary<string, object>;

		//ダイアログメッセージ
		JsonManager.Create("DialogMessage.json", "message", null);
		
		//「所持上限オーバー時のダイアログメッセージ」
		string hasOverMarge = JsonManager.GetDictionary("DIALOG_MSG_WITHOUT")["jp"].ToString();
		
		//Battle Select Message
		JsonManager.Create("BattleSelectMessage.json", "message", null);
		
		//Head Start Check
		UILabel titleLabel = GameObject.Find("TopAnchor/TopMenuButtonBg/Header_Label").GetComponent<UILabel>();
		// Each JsonManager.Create call in this method comes before the GetDictionary reads of keys
		// from that message file, so the order of Create calls decides which file the following
		// keys belong to.
		titleLabel.text = JsonManager.GetDictionary("BATTLE_SELECT_MSG_START_CHECK")["jp"].ToString();
		
		//Info
		NGUIMisc.setLabel("UI Root/CenterAnchor/StartConfirm/ButtonDetail/Label", JsonManager.GetDictionary("BATTLE_SELECT_MSG_INFO")["jp"].ToString());
		
		//Skill Set $ Deck Bonus
		NGUIMisc.setLabel("UI Root/CenterAnchor/StartConfirm/SkillSet/SkillSelect/SkillSet", string.Format(JsonManager.GetDictionary("BATTLE_SELECT_MSG_SKILL_SET")["jp"].ToString(), deckNumber));
		// This sets only the deck bonus heading; the bonus itself is computed and rendered after
		// the skill icons.
		NGUIMisc.setLabel("UI Root/CenterAnchor/StartConfirm/SkillSet/SiillSelect/deckBonus", JsonManager.GetDictionary("BATTLE_SELECT_MSG_DECK_BONUS")["jp"].ToString());
		
		//ちょっとずつ流れるメッセージ
		StartCoroutine(this.SetTickerMessage("BattleStartConfirm"));
		
		ViewCommon.ViewLeaderSkill(obj.transform.FindChild("LeaderSkillAbilityVar").gameObject, (long)leaderCardData["mst_card_leader_skill_id"], (long)leaderCardData["card_grade"]);
		
		//Viconゲージ
		if(this_round_for_check["mission_best_valuate"] != null)
		{
			// The best grade becomes a sprite name suffix, so mission_best_valuate 4 gives
			// "Vicon4"; a null value falls back to "Vicon0".
			NGUIMisc.setGrade( prefabPath + "Vicon","Vicon" + (long)this_round_for_check["mission_best_valuate"]);
		}
		else
		{
			NGUIMisc.setGrade( prefabPath + "Vicon","Vicon0");
		}
		
		//cancel&next ボタン
		Transform t = this.transform;
		// Back and Next get their click handlers added with EventDelegate.Add on each run of this
		// method.
		GameObject	cancelbobj = t.FindChild("StartConfirm/ButtonBack").gameObject;
		GameObject	nextobj = t.FindChild("StartConfirm/ButtonNext").gameObject;
		UIButton cancelbobjbtn = cancelbobj.GetComponent<UIButton>();
		UIButton nextobjbtn = nextobj.GetComponent<UIButton>();
		EventDelegate.Add(cancelbobjbtn.onClick,new EventDelegate.Callback(this.onPressSkillSetBackButton));
		EventDelegate.Add(nextobjbtn.onClick,new EventDelegate.Callback(this.onPressSkillSetNextButton));
		
		
		//スキルアイコン
		for(var i = 0; i < deck_list.Count; ++i)
		{
			// i is the position in deck_list order; index 0 is treated as the leader below, and
			// icon anchors are numbered from 1, so i 0 uses SkillIconPos01.
			var deckCard = deck_list[i] as Dictionary<string, object>;
			
			// A slot with a null card_id gets no icon but still uses up its index, so later cards
			// keep their own anchor positions.
			if(deckCard["card_id"] != null)
			{
				string	iconPos	= "SkillIconPos0" + (i + 1).ToString();
				
				GameObject	sIconParent	= obj.transform.FindChild(iconPos).gameObject;
				
				//スキルアイコンのオブジェクトを生成
				GameObject	sIcon = Instantiate(mSkillIconResouce) as GameObject;
				
				// The icon is parented under the slot anchor and reset to its origin at unit
				// scale, so the prefab sits exactly on that slot.
				sIcon.transform.parent = sIconParent.transform;
				sIcon.transform.localPosition = new Vector3(0,0,0);
				sIcon.transform.localScale = new Vector3(1,1,1);
				
				//スキルアイコンにindex番号でオブジェクト名を付ける
				sIcon.name = i.ToString();
				
				//onPressにメソッド登録（1番スロットよりindex番号で渡る）
				EventDelegate	oPressTrg	= new EventDelegate();
				// The icon GameObject itself is the handler's single parameter, so
				// onPressSkillIconButton receives the object whose name is the slot index.
				EventDelegate.Parameter	oPressTrgParam	= new EventDelegate.Parameter();
				oPressTrgParam.obj	= sIcon;
				oPressTrg.Set(this, "onPressSkillIconButton");
				oPressTrg.parameters.SetValue(oPressTrgParam, 0);
				
				//UIEventTriggerにメソッドをセット
				sIcon.AddComponent<UIEventTrigger>();
				sIcon.GetComponent<UIEventTrigger>().onPress.Add(oPressTrg);
				
				//onReleaseにメソッド登録（1番スロットよりindex番号で渡る）
				EventDelegate	oReleaseTrg	= new EventDelegate();
				EventDelegate.Parameter	oReleaseTrgParam	= new EventDelegate.Parameter();
				oReleaseTrgParam.obj	= sIcon;
				oReleaseTrg.Set(this, "onPressSkillIconButton");
				// Release is wired to the same handler as press, with the same icon as its
				// argument.
				oReleaseTrg.parameters.SetValue(oReleaseTrgParam, 0);
				
				//UIEventTriggerにメソッドをセット
				sIcon.AddComponent<UIEventTrigger>();
				sIcon.GetComponent<UIEventTrigger>().onRelease.Add(oReleaseTrg);
				
				//スキル情報
				if( mSceneResources.mSkillBoxConteainer[deckNumber - 1][i] != null )
				{
					//スキルアイコンの生成
					ViewCommon.SetCardMaterialParam(	mSceneResources.mSkillBoxConteainer[deckNumber - 1][i],
														sIcon,
														null,
														true,
														0);
					
					// mSkillBoxConteainer is indexed [deck - 1][slot], so deck 2 at slot index 3
					// reads [1][3]; only a non-null entry gets material parameters and a prefab
					// name handed to the SetSkillAssetPath coroutine.
					string	skillIconPath	= mSceneResources.mSkillBoxConteainer[deckNumber - 1][i].mPrefabName;
					
					StartCoroutine(this.SetSkillAssetPath(	sIcon,
															skillIconPath,
															"skillIconPath"));
					
				}
				
				//ダイアログメッセージ
				JsonManager.Create("DialogMessage.json", "message", null);
				
				//「攻ATK+」
				string sort_atkplus = JsonManager.GetDictionary("DIALOG_MSG_SORT_ATKPLUS")["jp"].ToString();
				
				// The slot's card is looked up again among the owned cards to read the attack
				// value shown under the icon.
				var this_card = Tools.Misc.recordSearch(cards, "card_id", (long)deckCard["card_id"]);
				
				//リーダースキルの場合、「攻ATK+」を書かない
				if(i == 0)
				{
					// The leader slot shows the raw attack, while other slots prefix the ATK+
					// label, giving text such as "<label>:1200".
					NGUIMisc.setLabel("UI Root/CenterAnchor/StartConfirm/SkillSet/SkillSelect/SkillIconPos0" + (i+1).ToString() + "/AttackVar", (long)this_card["card_attack"]);
				}
				else
				{
					NGUIMisc.setLabel("UI Root/CenterAnchor/StartConfirm/SkillSet/SkillSelect/SkillIconPos0" + (i+1).ToString() + "/AttackVar", sort_atkplus + ":" + (long)this_card["card_attack"]);
				}
				
				// Created icons go into mNowObjects, the same list that later receives the
				// character icon.
				mNowObjects.Add(sIcon);
			}
		}
		
		//DeckBonus
		GameObject	deck_bonus_obj = mStartConfirmFrame.transform.FindChild("DeckBonus").gameObject;
		
		// The computed deck bonus is kept in mDeckBonusExercise and then rendered into the
		// DeckBonus frame.
		this.mDeckBonusExercise = ViewCommon.SetDeckBonus(this.mSceneResources);
		
		ViewCommon.ViewDeckBonusSkillSetting(this.mDeckBonusExercise, deck_bonus_obj);
		
		// With a chosen friend, SelectNo is passed on to SetFriendSkillIcon; otherwise the friend
		// icon is hidden and the friend skill label shows the no-rescue text.
		if(selectFriend)
		{
			SetFriendSkillIcon(SelectNo);
		}
		else
		{
			//Battle Select Message
			JsonManager.Create("BattleSelectMessage.json", "message", null);
			
			//「救助なし」
			string no_rescue = JsonManager.GetDictionary("BATTLE_SELECT_MSG_FRIEND_02")["jp"].ToString();
			
			//リーダースキルの上のスキルアイコンを表示、非表示
			obj.transform.FindChild("FriendIcon").gameObject.SetActive(false);
			
			obj.transform.FindChild("LeaderSkillAbilityFriendVar").GetComponent<UILabel>().text = no_rescue;
		}
		
		//fighter表示
		//1.ユーザーデータの読込(リーダーのfighterID獲得)
		mUser = Network.NetworkTask<Network.User>.instance.getUser() as Dictionary<string, object>;
		
		//2.fighterデータの読込(mst_fighter_idから、fighter_nameを引っ張ってくる)
		var fighters = Network.NetworkTask<Network.Fighter>.instance.getFighters() as List<object>;
		// User data is read again here, and the leader fighter id selects the fighter record whose
		// file name names the icon asset.
		var fighter = Tools.Misc.recordSearch(fighters, "mst_fighter_id", (long)mUser["mst_leader_fighter_id"]) as Dictionary<string, object>;
		
		Debug.Log("fighter_file :: " + fighter["fighter_file_name"]);
		
		//3.上で取得したfighter_file_nameに「Ich」をつけて、対象キャラクターのアイコンを読み込む。
		GameObject icon_obj = mStartConfirmFrame.transform.FindChild("CharacterIconPos").gameObject;
		// A new CharacterIcon prefab is loaded from Resources and parented under CharacterIconPos,
		// at the origin and unit scale.
		GameObject iconUse  = Instantiate(Resources.Load("CharacterIcon/CharacterIcon")) as GameObject;
		iconUse.transform.parent		= icon_obj.transform;
		iconUse.transform.localScale	= new Vector3(1f, 1f, 1f);
		iconUse.transform.localPosition	= new Vector3(0f, 0f, 0f);
		
		// The asset name is "Ich" followed by fighter_file_name, so a file name "abc" loads
		// "Ichabc".
		StartCoroutine(this.SetSkillAssetPath(	iconUse,
													"Ich" + fighter["fighter_file_name"],
													"characterIconPath"));
		
		//4.3.で取得したリソースを当詠み込んだ場所に生成する。
		UIButton iconBtn = iconUse.GetComponent<UIButton>();
		// Tapping the leader icon calls onClickCharacterChangeButton.
		EventDelegate.Add(iconBtn.onClick,new EventDelegate.Callback(this.onClickCharacterChangeButton));
		
		// 生成したオブジェクトをリストに入れる
		mNowObjects.Add(iconUse);
		
		//スペシャルアイテム
		this.setSpComboStartItem();
		// These run in this order: setSpComboStartItem refreshes the stock label and wires
		// handlers, then the status reset, then setSpItem.
		this.ResetSpItemStatus();
		this.setSpItem();
		
		//ランキングボタンの表示判定
		GameObject ranking_btn = mStartConfirmFrame.transform.FindChild("ButtonRanking").gameObject;
		UISprite start_attack = mStartConfirmFrame.transform.FindChild("ButtonStart").GetComponent<UISprite>();
		
		// Mission type 3 shows the ranking button and moves the start button's absolute anchors to
		// 60 and 240; every other type hides it and centres the start button between -85 and 85.
		if(this.mMissionType == 3)
		{
			ranking_btn.SetActive(true);
			start_attack.leftAnchor.absolute = 60;
			start_attack.rightAnchor.absolute = 240;
		}
		else
		{
			ranking_btn.SetActive(false);
			start_attack.leftAnchor.absolute = -85;
			start_attack.rightAnchor.absolute = 85;
		}
		
		// ResetAnchors followed by UpdateAnchors makes NGUI re-apply the new anchor offsets to the
		// start button.
		start_attack.ResetAnchors();
		start_attack.UpdateAnchors();
	}
	
	/*
	 *	ランキングボタンを押す処理
	 */
	public void ButtonRanking()
	{
		// The press is ignored while buttons are disabled or a back press is pending, so a second
		// tap cannot start a second scene change.
		if( !mButtonProvision || mPushBackButton)
		{
			return;
		}
		
		MenuButtonsSceneData.mPushEntryButton 	= true;		//!- 多重押し禁止
		mButtonProvision				= false;		//!- 多重クリック禁止
		mPushBackButton					= true;			//!- game狰狃/誘竏らBackButton竕陷旭せount
		
		//Click音
		AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
		
		//!- 係ig
		GameObject resource	= GameObject.Find("SceneResources");
		
		//檎箙Isn't there
		if(resource != null)
		{
			//髫ｪ讙趣ｽｯ・ｻ
			GameObject	blackobj = mDialogPanel.transform.FindChild("BlackDialog").gameObject;
			
			// The black dialog overlay is shown before the scene change starts.
			blackobj.SetActive( true );
			
			// The ranking scene is told it was entered from a mission, and the current sub scene
			// adds one return entry to mBeforeSceneList; sub scenes other than the two listed add
			// nothing.
			RankingSceneData.mStartScene = RankingSceneData.StartScene.Mission;
			
			switch(mSubScene)
			{
			case SubScene.LimitMissionSelect:
				RankingSceneData.mBeforeSceneList.Add(RankingSceneData.BeforeScene.BattleSelect);
				break;
			case SubScene.StartConfirm:
				RankingSceneData.mBeforeSceneList.Add(RankingSceneData.BeforeScene.BattleSelectStartConfirm);
				break;
			}
			
			//!- invalid 係igリソース
			SceneResources resources = resource.GetComponent( typeof(SceneResources) ) as SceneResources;
			// The scene change goes through the SceneResources component on the object found
			// above.
			resources.ChangeScene("Ranking");
		}
		else
		{
			// Without a SceneResources object no scene change happens, so all three guards are
			// restored and the buttons accept presses again.
			MenuButtonsSceneData.mPushEntryButton 	= false;	//!- 多重押し禁止
			mButtonProvision				= true;		//!- 多重クリック禁止
			mPushBackButton					= false;	//!- game狰狃/誘竏らBackButton竕陷旭せount
		}
	}
	
	/*
	 * SpecialItem用判定メソッド // 1.8.0 added
	 */
	private void setSpComboStartItem()
	{
		//----------宝石再構築----------//
		refreshSpComboItem();
		
		//していたアイコンを押した際のイベント登録
		UIButton spbuyobj = mStartConfirmFrame.transform.FindChild("SpecialItem/SPItem07").GetComponent<UIButton>();
		// The buy handler is added on every call, while the press and release triggers below are
		// added only when spItemEventSetFlag is false.
		EventDelegate.Add(spbuyobj.onClick, new EventDelegate.Callback(this.buySpItem));
		
		//スペシャルアイテム押下処理
		GameObject	spIcon	= mStartConfirmFrame.transform.FindChild("SpecialItem/SPItem07").gameObject;
		//登録済みなら何もしない(OnShopから戻ってきた場合)
		if(!this.spItemEventSetFlag)
		{
			//onPressにメソッド登録（1番スロットよりindex番号で渡る）
			EventDelegate	oPressTrg	= new EventDelegate();
			// The special item icon is passed as the handler's argument, in the same way the skill
			// icons are.
			EventDelegate.Parameter	oPressTrgParam	= new EventDelegate.Parameter();
			oPressTrgParam.obj	= spIcon;
			oPressTrg.Set(this, "onPressSpItemIconButton");
			oPressTrg.parameters.SetValue(oPressTrgParam, 0);
			
			//UIEventTriggerにメソッドをセット
			spIcon.AddComponent<UIEventTrigger>();
			spIcon.GetComponent<UIEventTrigger>().onPress.Add(oPressTrg);
			
			//onReleaseにメソッド登録（1番スロットよりindex番号で渡る）
			EventDelegate	oReleaseTrg	= new EventDelegate();
			EventDelegate.Parameter	oReleaseTrgParam	= new EventDelegate.Parameter();
			oReleaseTrgParam.obj	= spIcon;
			oReleaseTrg.Set(this, "onPressSpItemIconButton");
			oReleaseTrg.parameters.SetValue(oReleaseTrgParam, 0);
			
			//UIEventTriggerにメソッドをセット
			spIcon.AddComponent<UIEventTrigger>();
			spIcon.GetComponent<UIEventTrigger>().onRelease.Add(oReleaseTrg);
		}
	}
	
	/// <summary>
	/// Shows the owned amount of item 2100 on the special item stock label; when that record is
	/// absent or its amount is zero or less, the label shows a shop message instead.
	/// </summary>
	private void refreshSpComboItem()
	{
		GameObject spItemStockLabel = mStartConfirmFrame.transform.FindChild("SpecialItem/SPItem07/ButtonStock/StockVer").gameObject;
		//--保有数の表示
		//アイテムデータの取得
		var items = Network.NetworkTask<Network.Item>.instance.getItems() as List<object>;
		
		//クイックコンボ所持数の取得
		var quickItem = Tools.Misc.recordSearch(items, "mst_item_id", 2100L) as Dictionary<string, object>;
		
		// The null test comes first so a missing record never reaches the cast; the amount must be
		// above zero, so an amount of 0 falls through to the shop message.
		if(quickItem != null && (long)quickItem["item_amount"] > 0)
		{
			spItemStockLabel.GetComponent<UILabel>().text = ((long)quickItem["item_amount"]).ToString();
		}
		else
		{
			// ShopMessage.json is loaded just before its key is read.
			JsonManager.Create("ShopMessage.json", "message", null);
			spItemStockLabel.GetComponent<UILabel>().text = JsonManager.GetDictionary("SHOP_MSG_GEM_BUYGEMDIALOG_20")["jp"].ToString();
		}
	}
	
	/*
	 *	mission detail.ボタンを押す処理
	 */
	public void ButtonDetail()
	{
		// The same guard as ButtonRanking: nothing happens while buttons are disabled or a back
		// press is pending.
		if( !mButtonProvision || mPushBackButton)
		{
			return;
		}
		
		MenuButtonsSceneData.mPushEntryButton 	= true; 	//!- 多重押し禁止
		mButtonProvision				= false;		//!- 多重クリック禁止
		mPushBackButton					= true;			//!- game狰狃/誘竏らBackButton竕陷旭せount
		
		Debug.Log("ButtonDetail : strat");
		
		//Click音
		AudioToolkitRequest.PlaySE("CALLERO_SE_0001");

		//!- invalid ダイ竍ｩログ
		mRoundDetailedInfoDialog.SetActive(true);
		
		// The dialog is activated first and then filled, so the FindChild lookups inside
		// SetDetailInfo reach active objects under it.
		SetDetailInfo();
		
		// The click and back guards are released once the dialog is filled, while
		// MenuButtonsSceneData.mPushEntryButton stays true until ButtonDetailClose clears it.
		mButtonProvision				= true;			//!- 多重クリック許可
		mPushBackButton					= false;		//!- game画面/不要BackButtonカウント
	}
	
	/*
	 *	mission detail.閉じるボタンを押す処理
	 */
	public void ButtonDetailClose()
	{
		//Click音
		AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
		
		// Closing works over the dialog's SkillList, whose slots are named SkillIcon01 to
		// SkillIcon05.
		GameObject skillsParent = mRoundDetailedInfoDialog.transform.FindChild("SkillList").gameObject;
		
		// There are five fixed slots; ToString("00") pads the number, so i 0 gives "SkillIcon01".
		for(int i = 0; i < 5; i++)
		{
			// Only slots that carry a UIEventTrigger have their press and release lists cleared,
			// so handlers from this opening are not still attached on the next one.
			if(skillsParent.transform.FindChild("SkillIcon" + (i+1).ToString("00")).GetComponent<UIEventTrigger>())
			{
				skillsParent.transform.FindChild("SkillIcon" + (i+1).ToString("00")).GetComponent<UIEventTrigger>().onPress.Clear();
				skillsParent.transform.FindChild("SkillIcon" + (i+1).ToString("00")).GetComponent<UIEventTrigger>().onRelease.Clear();
			}
			
			// The scale effect, the picture and the slot itself are all disabled, so every slot
			// starts hidden when the dialog is next opened.
			skillsParent.transform.FindChild("SkillIcon" + (i+1).ToString("00")).GetComponent<UIButtonScale>().enabled = false;
			skillsParent.transform.FindChild("SkillIcon" + (i+1).ToString("00") + "/SkillPic").gameObject.SetActive(false);
			skillsParent.transform.FindChild("SkillIcon" + (i+1).ToString("00")).gameObject.SetActive(false);
		}
		
		//!- invalid ダイ竍ｩログ
		mRoundDetailedInfoDialog.SetActive( false );
		
		// All three guards are reset on close, including mPushEntryButton, which ButtonDetail left
		// set.
		MenuButtonsSceneData.mPushEntryButton 	= false;		//!- 多重押し禁止
		mButtonProvision				= true;			//!- ボタン許可
		mPushBackButton					= false;		//!- game画面/ＢＡＣＫキーしてない
		
		this.mPrefabInfo.Clear();
	}
	
	/// <summary>
	/// Fills the detail dialog by repeating the round, stage and player-record lookups of
	/// setStartConfirm, and it overwrites mStages and mRounds as it does so.
	/// </summary>
	private void SetDetailInfo()
	{
		JsonManager.Create("BattleSelectMessage.json", "message", null);
		
		string namePlate = string.Empty;
		
		// Exactly one name plate is left active: STORY and EVENT pick their own plate, and any
		// other mission type uses the limited plate.
		if(this.mMissionType == (long)Network.Mission.MISSION_TYPE.STORY)
		{
			namePlate = "StoryNamePlate";
			(mDialogPanel.transform.FindChild("RoundDetailedInfoDialog/EventNamePlate").gameObject).SetActive(false);
			(mDialogPanel.transform.FindChild("RoundDetailedInfoDialog/LimitedNamePlate").gameObject).SetActive(false);
		}
		else if(this.mMissionType == (long)Network.Mission.MISSION_TYPE.EVENT)
		{
			namePlate = "EventNamePlate";
			(mDialogPanel.transform.FindChild("RoundDetailedInfoDialog/StoryNamePlate").gameObject).SetActive(false);
			(mDialogPanel.transform.FindChild("RoundDetailedInfoDialog/LimitedNamePlate").gameObject).SetActive(false);
		}
		else
		{
			namePlate = "LimitedNamePlate";
			(mDialogPanel.transform.FindChild("RoundDetailedInfoDialog/StoryNamePlate").gameObject).SetActive(false);
			(mDialogPanel.transform.FindChild("RoundDetailedInfoDialog/EventNamePlate").gameObject).SetActive(false);
		}
		
		(mDialogPanel.transform.FindChild("RoundDetailedInfoDialog/" + namePlate).gameObject).SetActive(true);
		
		/*
		 * 各情報の引っ張ってくる
		 */
		
		Dictionary<string, object> this_round = new Dictionary<string, object>();
		Dictionary<string, object> this_stage = new Dictionary<string, object>();
		// In the event branch, a player record with mission_is_special equal to 1 shows RoundInfo3
		// instead of RoundInfo2; story rounds always show RoundInfo2.
		Dictionary<string, object> this_round_for_check;
		
		//ミッションイベント
		if(this.mMissionType == (long)Network.Mission.MISSION_TYPE.EVENT
		|| this.mMissionType == (long)Network.Mission.MISSION_TYPE.LIMITED)
		{
			//ミッションステージイベント情報
			this.mStages = Network.NetworkTask<Network.Mission>.instance.getMstMissionEventStages() as List<object>;
			
			//ミッションラウンドイベント情報
			this.mRounds = Network.NetworkTask<Network.Mission>.instance.getMstMissionEventRounds() as List<object>;
			
			//選択中のラウンド
			this_round = Tools.Misc.recordSearch(this.mRounds, "mst_mission_event_round_id", this.mSelectRoundIdNumber) as Dictionary<string, object>;
			
			//選択中のステージ
			this_stage = Tools.Misc.recordSearch(this.mStages, "mst_mission_event_stage_id", (long)this_round["mst_mission_event_stage_id"]) as Dictionary<string, object>;
			
			//プレイヤーデータ内のラウンドイベント情報
			var round_for_check = Network.NetworkTask<Network.Mission>.instance.getMissionEventRounds() as List<object>;
			
			//プレイヤーデータから選択中のラウンド情報取得
			this_round_for_check = Tools.Misc.recordSearch(round_for_check, "mst_mission_event_round_id", this.mSelectRoundIdNumber) as Dictionary<string, object>;
			
			//初見イベント選択ラウンドの場合の表示の処理
			if((long)this_round_for_check["mission_is_special"] == 1L)
			{
				(mDialogPanel.transform.FindChild("RoundDetailedInfoDialog/RoundInfo2").gameObject).SetActive(false);
				(mDialogPanel.transform.FindChild("RoundDetailedInfoDialog/RoundInfo3").gameObject).SetActive(true);
			}
			//初見イベント選択ラウンド以外の場合の表示の処理
			else
			{
				(mDialogPanel.transform.FindChild("RoundDetailedInfoDialog/RoundInfo2").gameObject).SetActive(true);
				(mDialogPanel.transform.FindChild("RoundDetailedInfoDialog/RoundInfo3").gameObject).SetActive(false);
			}
		}
		//ミッションストーリー
		else
		{
			//ミッションステージストーリー情報
			this.mStages = Network.NetworkTask<Network.Mission>.instance.getMstMissionStoryStages() as List<object>;
			
			//ミッションラウンドストーリー情報
			this.mRounds = Network.NetworkTask<Network.Mission>.instance.getMstMissionStoryRounds() as List<object>;
			
			//選択中のラウンド
			this_round = Tools.Misc.recordSearch(this.mRounds, "mst_mission_story_round_id", this.mSelectRoundIdNumber) as Dictionary<string, object>;
			
			//選択中のステージ
			this_stage = Tools.Misc.recordSearch(this.mStages, "mst_mission_story_stage_id", (long)this_round["mst_mission_story_stage_id"]) as Dictionary<string, object>;
			
			//プレイヤーデータ内のラウンドイベント情報
			var round_for_check = Network.NetworkTask<Network.Mission>.instance.getMissionStoryRounds() as List<object>;
			
			//プレイヤーデータから選択中のラウンド情報取得
			this_round_for_check = Tools.Misc.recordSearch(round_for_check, "mst_mission_story_round_id", this.mSelectRoundIdNumber) as Dictionary<string, object>;
			
			(mDialogPanel.transform.FindChild("RoundDetailedInfoDialog/RoundInfo2").gameObject).SetActive(true);
			(mDialogPanel.transform.FindChild("RoundDetailedInfoDialog/RoundInfo3").gameObject).SetActive(false);
		}
		
		//Header
		NGUIMisc.setLabel("RoundDetailedInfoDialog/CommonWindow/TiltleBg/HeaderText", JsonManager.GetDictionary("BATTLE_SELECT_MSG_INFO_ROUND")["jp"].ToString());
		
		//ラウンド情報
		NGUIMisc.setLabel("DialogPanel/RoundDetailedInfoDialog/" + namePlate + "/MissionName", (string)this_stage["mission_stage_name"]);
		
		if(this.mMissionType == (long)Network.Mission.MISSION_TYPE.STORY)
		{
			// As on the confirm screen, story rounds show "Round" plus their number, and other
			// types show the stored round name.
			NGUIMisc.setLabel("DialogPanel/RoundDetailedInfoDialog/" + namePlate + "/RoundName", "Round" + ((long)this_round["mission_round_number"]).ToString());
		}
		else
		{	
			NGUIMisc.setLabel("DialogPanel/RoundDetailedInfoDialog/" + namePlate + "/RoundName", (string)this_round["mission_round_name"]);
		}
		
		string staminaTxt = JsonManager.GetDictionary("BATTLE_SELECT_MSG_STAMINA")["jp"].ToString();
		
		NGUIMisc.setLabel("DialogPanel/RoundDetailedInfoDialog/" + namePlate + "/Stamina", staminaTxt);
		
		// The affordability test uses GetStaminaCost(this_round). When stamina covers it, the base
		// mission_stamina_cost is shown in [FFE286]; otherwise it is shown in [FF0000].
		if(Network.NetworkTask<Network.User>.instance.getUserStamina() >= this.GetStaminaCost(this_round))
		{
			NGUIMisc.setLabel("DialogPanel/RoundDetailedInfoDialog/" + namePlate + "/StaminaVar", "[FFE286]" + (long)this_round["mission_stamina_cost"] + "[-]");
			// When CheckStageLimit passes and the stage has stamina_scale, the label is
			// overwritten with the scaled cost rounded up, so 15 × 0.5 = 7.5 shows 8; event rounds
			// use [FE3000] and others [17FF9F].
			if( this.CheckStageLimit(this_stage) && this_stage.ContainsKey("stamina_scale") )
			{
				if(this.mMissionType == (long)Network.Mission.MISSION_TYPE.EVENT)
				{
					NGUIMisc.setLabel("DialogPanel/RoundDetailedInfoDialog/" + namePlate + "/StaminaVar", "[FE3000]" + System.Math.Ceiling((long)this_round["mission_stamina_cost"] * (double)this_stage["stamina_scale"]) + "[-]");
				}
				else
				{
					NGUIMisc.setLabel("DialogPanel/RoundDetailedInfoDialog/" + namePlate + "/StaminaVar", "[17FF9F]" + System.Math.Ceiling((long)this_round["mission_stamina_cost"] * (double)this_stage["stamina_scale"]) + "[-]");
				}
			}
		}
		else
		{
			NGUIMisc.setLabel("DialogPanel/RoundDetailedInfoDialog/" + namePlate + "/StaminaVar", "[FF0000]" + (long)this_round["mission_stamina_cost"] + "[-]");
		}
		
		//Viconゲージ(7Color)
		if(this_round_for_check["mission_best_valuate"] != null)
		{
			// The grade sprite follows the same rule as the confirm screen, with a null best grade
			// falling back to Vicon0.
			NGUIMisc.setGrade("RoundInfo1/Vicon", "Vicon" + (long)this_round_for_check["mission_best_valuate"]);
		}
		else
		{
			NGUIMisc.setGrade("RoundInfo1/Vicon", "Vicon0");
		}
		
		NGUIMisc.setLabel("RoundDetailedInfoDialog/RoundInfo1/Victory", JsonManager.GetDictionary("BATTLE_SELECT_MSG_VICTORY")["jp"].ToString() + ":");
		
		//攻略条件
		NGUIMisc.setLabel("RoundDetailedInfoDialog/RoundInfo1/VictoryComment", JsonManager.GetDictionary("BATTLE_SELECT_MSG_VICTORY_CONDITION")["jp"].ToString());
		
		//目標スコア
		NGUIMisc.setLabel("RoundDetailedInfoDialog/RoundInfo1/TargetScore", JsonManager.GetDictionary("BATTLE_SELECT_MSG_TARGET_SCORE")["jp"].ToString() + ":");
		// The target score is passed to setLabel as the raw long value.
		NGUIMisc.setLabel("RoundDetailedInfoDialog/RoundInfo1/TargetScoreVar", (long)this_round["mission_score_target"]);
		
		//スペシャルコンボルール
		SetRoundInfoUniqueTarget(this_round);
		
		//dropした露天スキル
		SetDropSkillInfo(this_round);
		
		//敵の情報
		SetRoundInfoEnemy(this_round, this_round_for_check);
	}
	
	//!- リスト項目欄「スペシャルコンボ」の記載処理
	private void SetRoundInfoUniqueTarget(Dictionary<string, object> this_round)
	{
		// This writes the special combo rule line. The text comes from MISSION_UNIQUE_TARGET
		// indexed by the round's mission_unique_target, prefixed with two spaces, and serves as
		// the format string for the param.
		NGUIMisc.setLabel("RoundDetailedInfoDialog/RoundInfo1/UniqueTarget", JsonManager.GetDictionary("BATTLE_SELECT_MSG_UNIQUE_TARGET")["jp"].ToString() + ":");
		
		Debug.Log("mission_unique_target num : " + (long)this_round["mission_unique_target"]);
		
		string uniTxt = "  " + Network.Mission.MISSION_UNIQUE_TARGET[(long)this_round["mission_unique_target"]];
		
		// When the param is null, only the heading is set and UniqueTargetVar keeps whatever it
		// showed before.
		if(this_round["mission_unique_target_param"] != null)
		{
			//特殊条件が属性
			if((long)this_round["mission_unique_target"] == 3)
			{
				var displayText = string.Empty;
				
				//ダイアログメッセージ
				JsonManager.Create("DialogMessage.json", "message", null);
				
				//「赤」
				string red = JsonManager.GetDictionary("DIALOG_MSG_RED_LABEL")["jp"].ToString();
				
				//「緑」
				string green = JsonManager.GetDictionary("DIALOG_MSG_GREEN_LABEL")["jp"].ToString();
				
				//「青」
				string blue = JsonManager.GetDictionary("DIALOG_MSG_BLUE_LABEL")["jp"].ToString();
				
				//判定
				long mTarget = (long)this_round["mission_unique_target_param"];
				
				// Values 0, 1 and 2 map to the red, green and blue labels; any other value leaves
				// displayText empty, so the placeholder formats to nothing.
				if(mTarget >= 0 && mTarget <= 2)
				{
					switch( (int)mTarget )
					{
					case 0:
						displayText = red;
						break;
						
					case 1:
						displayText = green;
						break;
						
					case 2:
						displayText = blue;
						break;
					}
				}
				
				NGUIMisc.setLabel("RoundInfo1/UniqueTargetVar", string.Format(uniTxt,displayText));
			}
			//特殊条件が推しキャラ
			else if((long)this_round["mission_unique_target"] == 13)
			{
				// For target 13 the param is used as a master fighter id, and that fighter's
				// fighter_name fills the placeholder.
				var msterFighters = Network.NetworkTask<Network.Fighter>.instance.getMstFighters();
				var thisFighter = Tools.Misc.recordSearch(msterFighters, "mst_fighter_id", (long)this_round["mission_unique_target_param"]);
				
				NGUIMisc.setLabel("RoundInfo1/UniqueTargetVar", string.Format(uniTxt, (string)thisFighter["fighter_name"]));
			}
			//特殊条件が男女
			else if((long)this_round["mission_unique_target"] == 22)
			{
				var displayText = string.Empty;
				
				//ダイアログメッセージ
				JsonManager.Create("DialogMessage.json", "message", null);
				
				//「男」
				string male = JsonManager.GetDictionary("DIALOG_MSG_MALE_LABEL")["jp"].ToString();
				
				//「女」
				string female = JsonManager.GetDictionary("DIALOG_MSG_FEMALE_LABEL")["jp"].ToString();
				
				//判定
				long mTarget = (long)this_round["mission_unique_target_param"];
				
				// 0 maps to the male label and 1 to the female label; any other value formats an
				// empty string.
				switch(mTarget)
				{
				case 0:
					displayText = male;
					break;
				case 1:
					displayText = female;
					break;
				}
				
				NGUIMisc.setLabel("RoundInfo1/UniqueTargetVar", string.Format(uniTxt, displayText));
			}
			//指定のない場合
			else if((long)this_round["mission_unique_target_param"] == 0)
			{
				// For other target kinds, a param of 0 shows the text unformatted, and any other
				// param fills the placeholder as a number, so param 5 inserts "5".
				NGUIMisc.setLabel("RoundInfo1/UniqueTargetVar", uniTxt);
			}
			//それ以外
			else
			{
				NGUIMisc.setLabel("RoundInfo1/UniqueTargetVar", string.Format(uniTxt,((long)this_round["mission_unique_target_param"]).ToString()));
			}
		}
	}
}
