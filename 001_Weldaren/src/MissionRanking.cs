/*
 * Runs the mission ranking screen. It chooses which event to show: the current one, or the
 * previous one, whose id is the current id minus one. It also chooses the ranking type (1 total, 2
 * damage, 3 combo) and a page of five entries, requests that page through NetSequence, and fills
 * the NGUI rank plates from the returned rankings, users and cards. The page and the
 * current/previous choice are written to static fields of RankingSceneData so they outlive a scene
 * change, and SetCurrentPage prefers a stored page over one it derives. ViewRanking records each
 * plate's user id in the static mPrefabDataAll, and SetOtherHome reads it back when a plate is
 * clicked to open that user's home.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Network;

/// <summary>
/// ミッションランキング
/// </summary>
public class MissionRanking : RankingManager
{
	/// <summary>
	/// Root of the screen. Every FindChild path used in ViewRanking and elsewhere is relative to
	/// it, so it must be found in Start before any of them run.
	/// </summary>
	private GameObject mMissionRankingFrame = null;		// ミッションランキング フレーム
	/// <summary>
	/// One-based page of five entries. It is mirrored into RankingSceneData.mBeforeCurrentPage by
	/// SetCurrentPageNum.
	/// </summary>
	private long mCurrentPage = 1;						// ミッションランキング 現在のページ
	private long mCurrentRankingMstId = 0;				// ミッションランキング 現在のランキング ID
	/// <summary>
	/// Set to 1 by SetRankingTotal, 2 by SetRankingDamage and 3 by SetRankingCombo. It is sent with
	/// the request and picks the score suffix in ViewRanking.
	/// </summary>
	private long mCurrentRankingType = 1;				// ミッションランキング 現在のランキング種類
	/// <summary>
	/// Chooses between current and previous event data in the getters, reward lookups,
	/// SetCurrentPage and ViewRanking's empty-list message.
	/// </summary>
	private bool mNewRanking = true;					// ミッションランキング 現在は最新のランキングか
	/// <summary>
	/// Set only by LoadRanking, and read by LastRankingList after it has waited for LoadRanking.
	/// </summary>
	private bool mNoData = false;						// ミッションランキング データがない
	/// <summary>
	/// Filled by AddSelectPrefabData from the clicked plate's entry. SetOtherHome reads its
	/// user_id.
	/// </summary>
	private Dictionary<string,object> mSelectPrefabData;						// 選んだPrefabのデータ
	/// <summary>
	/// Keyed by plate name such as RankPlate03, each value holding that plate's user_id. It is
	/// static, so all instances share it.
	/// </summary>
	private static Dictionary<string,Dictionary<string,object>> mPrefabDataAll;	// prefabに登録したデータをまとめて保管

	//=========================================================================
	//
	//=========================================================================
	private void Start()
	{
		// Start replaces mPrefabDataAll with a fresh map, so plate data left over from an earlier
		// instance is dropped.
		Debug.Log("MissionRanking : Start");
		// GameObject.Find only returns an active object, so the MissionRanking frame must be
		// active when Start runs.
		mMissionRankingFrame = GameObject.Find ("MissionRanking");
		mSelectPrefabData = new Dictionary<string,object>();		// 選んだPrefabのデータ
		mPrefabDataAll = new Dictionary<string,Dictionary<string,object>>();	// prefabに登録したデータをまとめて保管
	}

	//=========================================================================
	//
	//=========================================================================
	private void Update ()
	{
	}

	//=========================================================================
	//
	//=========================================================================
	protected override IEnumerator SetTickerMessage(string messageName)
	{
		// The base coroutine runs on its own, and this one finishes after one frame. A caller that
		// yields on this does not wait for the ticker to finish.
		StartCoroutine(base.SetTickerMessage(messageName));
		yield return null;
	}

	//=========================================================================
	//
	//=========================================================================
	public void InitRankingData()
	{
		// The null check covers a call before any Start has created the map. Clearing is needed
		// before ViewRanking runs again, because Dictionary.Add throws when a plate name is
		// already present.
		if(null != mPrefabDataAll)
			mPrefabDataAll.Clear();

	}

	//=========================================================================
	//
	//=========================================================================
	public void SetMission()
	{
		// Takes the current/previous choice from the static scene data, so a returning scene
		// reopens the same event.
		mNewRanking = RankingSceneData.mIsNewRanking;
		IDictionary user = (NetworkTask<Mission>.instance.getMissionUser());

		if (user != null)
		{
			IList MstMissions = (NetworkTask<Mission>.instance.getMstMissionEvents());
			// Finds the master event row whose id equals the player's current event id.
			IDictionary mstMission = Tools.Misc.recordSearch(MstMissions, "mst_mission_event_id", (long)user[("mst_mission_event_id")]);
			if (mNewRanking)
			{
				mCurrentRankingMstId = (long)mstMission[("mst_mission_event_id")];
			}
			else
			{
				// The previous event is taken as the id just below the current one. For example, a
				// current id of 8 loads ranking id 7.
				mCurrentRankingMstId = (long)mstMission[("mst_mission_event_id")] - 1;
			}

			// Only the reward list is loaded here. The ranking itself is loaded by one of the
			// SetRanking methods.
			StartCoroutine (SetRewardList (mCurrentRankingMstId));
		}
	}
	
	//=========================================================================
	//
	//=========================================================================
	public void SetRankingTotal()
	{
		// The three SetRanking methods differ only in the type number and the ticker message key.
		// SetCurrentPage must run first because it reads mCurrentRankingType.
		mCurrentRankingType = 1;
		SetCurrentPage();
		StartCoroutine(LoadRanking());
		StartCoroutine(SetTickerMessage("MissionRankingTotal"));
	}
	
	//=========================================================================
	//
	//=========================================================================
	public void SetRankingCombo()
	{
		mCurrentRankingType = 3;
		SetCurrentPage();
		StartCoroutine(LoadRanking());
		StartCoroutine(SetTickerMessage("MissionRankingCombo"));
	}
	
	//=========================================================================
	//
	//=========================================================================
	public void SetRankingDamage()
	{
		mCurrentRankingType = 2;
		SetCurrentPage();
		StartCoroutine(LoadRanking());
		StartCoroutine(SetTickerMessage("MissionRankingDamage"));
	}

	//=========================================================================
	// 前の週のランキング用
	//=========================================================================
	private IEnumerator LastRankingList()
	{
		// Used for the previous event only. It is started by ButtonLastRanking after
		// mCurrentRankingMstId has already been set to the previous id.
		Debug.Log("LastRankingList : start !!!!!!!!!!!!!!!");
		// ランキングの一ページ目のみ表示
		// リワードの表示を更新
		StartCoroutine(GetRankingManager().SetRewardList(mCurrentRankingMstId));
		// Waiting here is required because the mNoData check below depends on the values
		// LoadRanking sets after its request completes.
		yield return StartCoroutine(LoadRanking());

		if (!mNoData)
		{
			// 最終更新時間をランキングに表示
			IDictionary user = (NetworkTask<Mission>.instance.getMissionUser());
			// The previous event's dates come from the master row one id below the player's
			// current event, the same id ButtonLastRanking chose.
			long mstMissionIdLast = (long)user[("mst_mission_event_id")] - 1; 
			IList MstMissions = (NetworkTask<Mission>.instance.getMstMissionEvents());
			IDictionary mstMissionLast = Tools.Misc.recordSearch(MstMissions, "mst_mission_event_id", mstMissionIdLast);
			// The start and end values are parsed with Convert.ToDateTime and shown as month/day
			// hour:minute. The range goes into Message2, and Message1 is cleared.
			string dateStart = (string.Format("{0:MM/dd HH:mm}", System.Convert.ToDateTime(mstMissionLast[("start_at")])));
			string dateEnd = (string.Format("{0:MM/dd HH:mm}", System.Convert.ToDateTime(mstMissionLast[("end_at")])));
			Debug.Log("dateStart : " + dateStart);
			Debug.Log("dateEnd : " + dateEnd);
			string msg = (dateStart + " ～ " + dateEnd);
			NGUIMisc.setLabel("UI Root/CenterAnchor/MissionRanking/RankList/Message1", "");
			NGUIMisc.setLabel("UI Root/CenterAnchor/MissionRanking/RankList/Message2", msg);
		}
		else
		{
			// With no previous data, the reward button is hidden instead of a date range being
			// shown.
			mMissionRankingFrame.transform.FindChild("ButtonReward").gameObject.SetActive(false);
		}

	}

	//=========================================================================
	//
	//=========================================================================
	private IEnumerator LoadRanking()
	{
		Debug.Log("LoadRanking : start !!!!!!!!!!!!!!! -------------------------------------------------------------------------------------------------");
		{    // ランキングロード
			// The callback sets end on both success and failure, so the wait below finishes either
			// way and the code after it still runs on a failed request.
			bool end = false;
			Debug.Log("mCurrentRankingMstId : " + mCurrentRankingMstId);
			Debug.Log("mCurrentRankingType : " + mCurrentRankingType);
			Debug.Log("mCurrentPage : " + mCurrentPage);
			// ミッションのランキング情報を取得
			yield return StartCoroutine(System.SingletonMonoBehaviour<NetSequence>.instance.missionRanking(
				mCurrentRankingMstId, mCurrentRankingType, mCurrentPage,
				delegate(bool success)
				{
					if (success)
					{
						end = true;
					}
					else
					{
						end = true;
					}
				},
				true
			));
			
			while (! end)
			{
				yield return null;
			}
		}

		// After the request, the shared page display and ranking list are refreshed from the newly
		// stored data before the empty check runs.
		SetPage (mCurrentPage);
		StartCoroutine(SetRankingList());
		IList tempRankings = (NetworkTask<Mission>.instance.getRankings());
		// An empty result marks mNoData only for the previous event. For the current event,
		// mNoData keeps its old value, and any non-empty result clears it.
		if (tempRankings == null || tempRankings.Count == 0)
		{
			if (mNewRanking)
			{
			}
			else
			{
				mNoData = true;
			}
		}
		else
		{
			mNoData = false;
		}
	}

	//=========================================================================
	// ランキングリスト
	//=========================================================================
	protected override IEnumerator SetRankingList()
	{
		// Passes straight through to the base ranking list routine and returns its enumerator
		// without starting it.
		return base.SetRankingList();
	}
	
	//=========================================================================
	// ランキング表示
	//=========================================================================
	public IEnumerator ViewRanking()
	{
		// The four lists are read from the cached results of the last missionRanking request. The
		// user and card lists are matched to each ranking row by user_id below.
		IList rankingMissionUsers = GetRankingMissionUsers();
		IList rankings = GetRankings();
		IList rankingUsers = GetRankingUsers();
		IList rankingCards = GetRankingCards();

		// メッセージ取得
		JsonManager.Create("ArenaMessage.json", "message", null);

		//ランキング登録されていない
		if (rankings == null || rankings.Count == 0)
		{
			Debug.Log("rankings == null : ");

			// For an empty list, the placeholder plate Rank00 shows a totaling message for the
			// current event. For the previous event it shows a no-data message and clears both
			// header messages.
			if (mNewRanking)
			{
				mMissionRankingFrame.transform.FindChild("RankList/ScrollWindow/Rank00").gameObject.SetActive(true);
				NGUIMisc.setLabel("UI Root/CenterAnchor/MissionRanking/RankList/ScrollWindow/Rank00/Label", JsonManager.GetDictionary("ARENA_MSG_RANKING_TOTALING")["jp"].ToString());
			}
			else
			{
				mMissionRankingFrame.transform.FindChild("RankList/ScrollWindow/Rank00").gameObject.SetActive(true);
				NGUIMisc.setLabel("UI Root/CenterAnchor/MissionRanking/RankList/ScrollWindow/Rank00/Label", JsonManager.GetDictionary("ARENA_MSG_RANKING_NO_DATA")["jp"].ToString());
				NGUIMisc.setLabel("UI Root/CenterAnchor/MissionRanking/RankList/Message1", "");
				NGUIMisc.setLabel("UI Root/CenterAnchor/MissionRanking/RankList/Message2", "");
			}

			// The static mPushButton flag is reset here, and the routine exits before any plate is
			// touched.
			RankingManager.mPushButton = false;
			yield break;
		}

		mMissionRankingFrame.transform.FindChild("RankList/ScrollWindow/Rank00").gameObject.SetActive(false);

		mMissionRankingFrame.transform.FindChild("RankList/ScrollWindow/ScrollBar").gameObject.SetActive(true);
		mMissionRankingFrame.transform.FindChild("RankList/ScrollWindow/ScrollBar").GetComponent<UIScrollBar>().value = 0.0f;
		// The grid has five plates, RankPlate01 to RankPlate05. With fewer rows, the surplus
		// plates are hidden from the end. For example, 3 rows give hidden = 2, so the loop runs
		// for i = 5 and 4 and hides RankPlate05 and RankPlate04.
		if (rankings.Count < 5)
		{
			mMissionRankingFrame.transform.FindChild("RankList/ScrollWindow/ScrollBar").gameObject.SetActive(false);
			int hidden = 5 - rankings.Count;
			for (int i = 5; i > 5 - hidden; i--)
			{
				mMissionRankingFrame.transform.FindChild("RankList/ScrollWindow/ScrollView/GridRanking/RankPlate0" + i).gameObject.SetActive(false);
			}
		}

		UIPanel panel = mMissionRankingFrame.transform.FindChild("RankList/ScrollWindow/ScrollView").GetComponent<UIPanel>();
		// スクロールできるかどうか
		float pw = panel.baseClipRegion.w;
		float gridOneSize = mMissionRankingFrame.transform.FindChild("RankList/ScrollWindow/ScrollView/GridRanking").GetComponent<UIGrid>().cellHeight;
		// Counts how many plates fit in the clip height, plus one. For example, a height of 400
		// with a cell height of 120 gives 3 + 1 = 4, so 3 or fewer rows leave drag scrolling off.
		int viewScrollNumPrefab = (int)(pw / gridOneSize) + 1;
		Debug.Log("pw : " + pw);
		Debug.Log("gridOneSize : " + gridOneSize);
		Debug.Log("viewScrollNumPrefab : " + viewScrollNumPrefab);
		// Drag scrolling is toggled only on plates that have a row, and the scroll bar is re-shown
		// when the rows can scroll.
		if (rankings.Count < viewScrollNumPrefab)
		{
			for (int i = 0; i < rankings.Count; i++)
			{
				mMissionRankingFrame.transform.FindChild("RankList/ScrollWindow/ScrollView/GridRanking/RankPlate0" + (i + 1)).GetComponent<UIDragScrollView>().enabled = false;
			}
		}
		else
		{
			for (int i = 0; i < rankings.Count; i++)
			{
				mMissionRankingFrame.transform.FindChild("RankList/ScrollWindow/ScrollView/GridRanking/RankPlate0" + (i + 1)).GetComponent<UIDragScrollView>().enabled = true;
			}
			mMissionRankingFrame.transform.FindChild("RankList/ScrollWindow/ScrollBar").gameObject.SetActive(true);
		}

		for (int i = 0; i < rankings.Count; i++)
		{
			mMissionRankingFrame.transform.FindChild("RankList/ScrollWindow/ScrollView/GridRanking/RankPlate0" + (i + 1)).gameObject.SetActive(true);
			// Rows are found by their overall position, not their index in the list. On page 2, i
			// = 0 looks up number (2 - 1) * 5 + 1 = 6.
			Dictionary<string,object> ranking = Tools.Misc.recordSearch(rankings, "number", (mCurrentPage - 1) * 5 + (i + 1)) as Dictionary<string,object>;
			IDictionary rankingMissionUser = Tools.Misc.recordSearch(rankingMissionUsers, "user_id", (long)ranking["user_id"]);
			IDictionary rankingUser = Tools.Misc.recordSearch(rankingUsers, "user_id", (long)ranking["user_id"]);
			// User, mission user and card records are joined to the ranking row by its user_id.
			IDictionary rankingCard = Tools.Misc.recordSearch(rankingCards, "user_id", (long)ranking["user_id"]);

			{    // コメント表示
				NGUIMisc.setLabel("UI Root/CenterAnchor/MissionRanking/RankList/ScrollWindow/ScrollView/GridRanking/RankPlate0" + (i + 1) + "/Comment", (string)rankingUser["user_message"]);
			}
			
			{    // ユーザー名表示
				NGUIMisc.setLabel("UI Root/CenterAnchor/MissionRanking/RankList/ScrollWindow/ScrollView/GridRanking/RankPlate0" + (i + 1) + "/UserName", (string)rankingUser["user_name"]);
			}
			
			{    // スキルパネル更新
				// アバターアイコン
				GameObject GridRanking = mMissionRankingFrame.transform.FindChild("RankList/ScrollWindow/ScrollView/GridRanking").gameObject;
				GameObject SkillIcon = GridRanking.transform.FindChild("RankPlate0" + (i + 1) + "/SkillIcon").gameObject;
				GameObject SkillPic = SkillIcon.transform.FindChild("SkillPic").gameObject;
				List<object> mstCards = NetworkTask<Card>.instance.getMstCards() as List<object>;
				// The master card row for the ranked user's card gives the id, rarity, main
				// attribute and prefab name. Grade and the twinkle flag come from the user's own
				// card record.
				Dictionary<string,object> card = Tools.Misc.recordSearch(mstCards, "mst_card_id", System.Convert.ToInt64(rankingCard["mst_card_id"])) as Dictionary<string,object>;
				string AssetName = ViewCommon.getCardPrefabName(card);
				SkillPrefabInfo SkillInfo = new SkillPrefabInfo("BgR",
					System.Convert.ToInt64(card["mst_card_id"]),
					System.Convert.ToInt64(rankingCard["card_grade"]),
					1,
					1,
					1,
					System.Convert.ToInt64(card["card_rarelity"]),
					System.Convert.ToInt64(card["card_attribute_main"]),
					"",
					System.Convert.ToInt64(rankingCard["is_twinkle"]),
					0,
					AssetName);
				ViewCommon.SetCardMaterialParam(SkillInfo, SkillIcon.gameObject);
				
				// アイコンアセット情報取得
				JsonManager.Create("IconAssetInfo.json", "message", null);
				// The icon path table is loaded from IconAssetInfo.json under the scene's asset
				// id, and the skill picture is set asynchronously from it using the card's prefab
				// name.
				Dictionary<string, object> assetIconPath = JsonManager.GetDictionary(GetSceneResources().GetAssetID);
				StartCoroutine(System.SingletonMonoBehaviour<ViewCommonMono>.instance.SetSkillAssetPath(SkillPic, assetIconPath, AssetName, "skillIconPath", GetSceneResources()));
			}
			
				{	// 順位アイコン更新
					// All four rank markers are hidden first, so a plate reused from an earlier
					// page shows only the one chosen below.
					mMissionRankingFrame.transform.FindChild("RankList/ScrollWindow/ScrollView/GridRanking/RankPlate0" + (i + 1) + "/Rank/Rank01").gameObject.SetActive(false);
					mMissionRankingFrame.transform.FindChild("RankList/ScrollWindow/ScrollView/GridRanking/RankPlate0" + (i + 1) + "/Rank/Rank02").gameObject.SetActive(false);
					mMissionRankingFrame.transform.FindChild("RankList/ScrollWindow/ScrollView/GridRanking/RankPlate0" + (i + 1) + "/Rank/Rank03").gameObject.SetActive(false);
					mMissionRankingFrame.transform.FindChild("RankList/ScrollWindow/ScrollView/GridRanking/RankPlate0" + (i + 1) + "/Rank/Rank04").gameObject.SetActive(false);

				// メッセージ取得
				JsonManager.Create("ArenaMessage.json", "message", null);
				string suffix = "";
				// Type 1 scores get a plain p suffix. Types 2 and 3 use the damage and combo
				// button labels from the message file, and any other type gets no suffix.
				switch (mCurrentRankingType)
				{
				case 1:
					suffix = " p";
					break;
				case 2:
					suffix = " " + JsonManager.GetDictionary("ARENA_MSG_BUTTON_DAMAGE")["jp"].ToString();
					break;
				case 3:
					suffix = " " + JsonManager.GetDictionary("ARENA_MSG_BUTTON_COMBO")["jp"].ToString();
					break;
				}
				// NGUI color markup wraps only the score, so the suffix keeps the label's own
				// color.
				NGUIMisc.setLabel("UI Root/CenterAnchor/MissionRanking/RankList/ScrollWindow/ScrollView/GridRanking/RankPlate0" + (i + 1) + "/PointVar", "[FFE286]" + ranking["rank_score"].ToString() + "[-]" + suffix );

				// Ranks 1 to 3 show their own marker objects. Any other rank shows Rank04 with its
				// number formatted into the ARENA_MSG_RANK text.
				switch ((long)ranking["rank"])
					{
					case 1:
					mMissionRankingFrame.transform.FindChild("RankList/ScrollWindow/ScrollView/GridRanking/RankPlate0" + (i + 1) + "/Rank/Rank01").gameObject.SetActive(true);
						break;
					case 2:
					mMissionRankingFrame.transform.FindChild("RankList/ScrollWindow/ScrollView/GridRanking/RankPlate0" + (i + 1) + "/Rank/Rank02").gameObject.SetActive(true);
						break;
					case 3:
					mMissionRankingFrame.transform.FindChild("RankList/ScrollWindow/ScrollView/GridRanking/RankPlate0" + (i + 1) + "/Rank/Rank03").gameObject.SetActive(true);
						break;
					default:
					mMissionRankingFrame.transform.FindChild("RankList/ScrollWindow/ScrollView/GridRanking/RankPlate0" + (i + 1) + "/Rank/Rank04").gameObject.SetActive(true);
					NGUIMisc.setLabel("UI Root/CenterAnchor/MissionRanking/RankList/ScrollWindow/ScrollView/GridRanking/RankPlate0" + (i + 1) + "/Rank/Rank04/Label", string.Format(JsonManager.GetDictionary("ARENA_MSG_RANK")["jp"].ToString(), (long)ranking["rank"]));
						break;
					}

				}

			{    // ボタンイベント登録
				UIButton button = mMissionRankingFrame.transform.FindChild("RankList/ScrollWindow/ScrollView/GridRanking/RankPlate0" + (i + 1)).GetComponent<UIButton>();
				UIButtonScale buttonScale = mMissionRankingFrame.transform.FindChild("RankList/ScrollWindow/ScrollView/GridRanking/RankPlate0" + (i + 1)).GetComponent<UIButtonScale>();
				IDictionary user = (NetworkTask<Mission>.instance.getMissionUser());

				// A plate for another player scales on press and opens that player's home. The
				// player's own plate gets no scaling, and SetOtherHome is removed from it if it is
				// present.
				if ((long)user["user_id"] != (long)ranking["user_id"])	// 自分以外が対象
				{
					buttonScale.enabled = true;
					EventDelegate.Add(button.onClick, SetOtherHome);
				}
				else
				{
					buttonScale.enabled = false;
					EventDelegate eve = new EventDelegate(SetOtherHome);
					if (button.onClick.Contains(eve))
					{
						EventDelegate.Remove(button.onClick, SetOtherHome);
					}
				}
				
				Dictionary<string,object> obj = new Dictionary<string, object>(){ { "user_id", (long)ranking["user_id"] } };
				// Records which user the plate shows, for SetOtherHome. Dictionary.Add throws if
				// this plate name is already stored, so InitRankingData must clear the map before
				// the plates are filled again.
				mPrefabDataAll.Add("RankPlate0" + (i + 1),obj);
			}
		}
	}

	//=========================================================================
	//
	//=========================================================================
	private void SetOtherHome()
	{
		// Requires ViewRanking to have registered the clicked plate, and must be called from an
		// NGUI click, since AddSelectPrefabData reads UIButton.current.
		AddSelectPrefabData(mPrefabDataAll);
		AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
		StartCoroutine(System.SingletonMonoBehaviour<NetSequence>.instance.otherHome (
			(long)mSelectPrefabData ["user_id"],
			delegate(bool success)
			{
				if (success)
				{
					// On success, the chosen user id and current page are stored in static scene
					// data before switching to the FriendHome scene, so the next scene and a later
					// return can use them.
					BBSSceneData.mSelectUserId = (long)mSelectPrefabData["user_id"];
					UserHomeSceneData.mSelectUserId = (long)mSelectPrefabData["user_id"];
					
					BBSSceneData.mCurrentPage = mCurrentPage;
					UserHomeSceneData.mBeforeBBSUserIds.Add(2L);
					GetSceneResources().ChangeScene("FriendHome");
				} else {
				}
			},
			true
		));
	}

	//=========================================================================
	// クリックトリガモデル取得
	//=========================================================================
	private void AddSelectPrefabData(Dictionary<string,Dictionary<string,object>> targetDataAll)
	{
		// Cleared first so only the clicked plate's entry is left after the copy below.
		mSelectPrefabData.Clear();
		foreach (KeyValuePair<string,Dictionary<string,object>> prefab in targetDataAll)
		{
			foreach (KeyValuePair<string,object> index in prefab.Value)
			{
			}
		}

		// The clicked button may be the plate itself or a child of it, so its own name and its
		// parent's name are both matched against plate names.
		if (targetDataAll.ContainsKey(UIButton.current.gameObject.transform.parent.name)
		    || targetDataAll.ContainsKey(UIButton.current.name))
		{
			foreach (KeyValuePair<string,Dictionary<string,object>> prefab in targetDataAll)
			{
				if (prefab.Key == UIButton.current.gameObject.transform.parent.name
				    || prefab.Key == UIButton.current.name)
				{
					foreach (KeyValuePair<string,object> index in prefab.Value)
					{
						// Copies every key of the matching plate entry, which is user_id as stored
						// by ViewRanking.
						mSelectPrefabData.Add(index.Key, index.Value);
					}
				}
			}
		}
	}

	//=========================================================================
	//
	//=========================================================================
	private void SetCurrentPage()
	{
		Dictionary<string,object> maxMission = null;
		// The record for the current ranking type comes from the current or previous mission
		// rankings, matching mNewRanking.
		if(mNewRanking)
		{
			IList missionRankings = GetMissionRankings();
			maxMission = Tools.Misc.recordSearch(missionRankings, "type", mCurrentRankingType) as Dictionary<string,object>;
		}
		else
		{
			IList prevMissionRankings = GetPrevMissionRankings();
			maxMission = Tools.Misc.recordSearch(prevMissionRankings, "type", mCurrentRankingType) as Dictionary<string,object>;
		}

		// A page stored by SetCurrentPageNum takes priority and skips the calculation.
		// ButtonNewRanking and ButtonLastRanking reset it to 0 so that the page is derived again.
		if(RankingSceneData.mBeforeCurrentPage > 0)
		{
			mCurrentPage = RankingSceneData.mBeforeCurrentPage;
			return;
		}

		if(null != maxMission)
		{
			// Converts the number field of the record into a page of five. Numbers 1 to 5 give
			// page 1 and 6 to 10 give page 2. For example, number 6 becomes 5, and 5 / 5 + 1 = 2.
			long number = (long)maxMission["number"] == 1 ? 1 : (long)maxMission["number"] - 1;
			SetCurrentPageNum(number /5 + 1);
		}
		else
		{
			// With no matching record, the first page is used.
			SetCurrentPageNum(1);
		}

	}
	
	//=========================================================================
	//
	//=========================================================================
	private void SetRankingStatus(bool isNewRanking)
	{
		// Writing the static copy keeps the choice for SetMission when the ranking scene is
		// entered again.
		mNewRanking = isNewRanking;
		// 次のシーンでも使用するため、staticのムシバ に保存
		RankingSceneData.mIsNewRanking = mNewRanking;
	}

	/////////////////////////////////////////////////////////////////////////////////////////////////////////////
	
	//=========================================================================
	// 最新のランキングへ
	//=========================================================================
	public void ButtonNewRanking()
	{
		// The order matters: the mode and reset page must be set before SetCurrentPage, and
		// mCurrentRankingMstId before LoadRanking and SetRewardList read it.
		SetRankingStatus(true);
		RankingSceneData.mBeforeCurrentPage = 0;

		IDictionary user = (NetworkTask<Mission>.instance.getMissionUser());
		IList mstMissions = (NetworkTask<Mission>.instance.getMstMissionEvents());
		IDictionary mstMission = Tools.Misc.recordSearch(mstMissions, "mst_mission_event_id", (long)user[("mst_mission_event_id")]);
		mCurrentRankingMstId = (long)mstMission[("mst_mission_event_id")];

		if (user != null)
		{
			// Passes the current event's end time from the master row to RankingManager.SetDate.
			RankingManager.SetDate(System.Convert.ToDateTime(mstMission[("end_at")]));
		}
		
		// ランキングの一ページ目のみ表示
		// 最新の表示
		SetCurrentPage();
		StartCoroutine (LoadRanking ());

		// リワードの表示を更新
		StartCoroutine (SetRewardList (mCurrentRankingMstId));

		// ランキングの表示更新
		StartCoroutine (SetButtonStatusRanking ());
		
	}
	
	//=========================================================================
	// 前の週のランキングへ
	//=========================================================================
	public void ButtonLastRanking()
	{
		SetRankingStatus(false);
		RankingSceneData.mBeforeCurrentPage = 0;

		// The date messages are cleared first. LastRankingList fills them again only when previous
		// data exists.
		NGUIMisc.setLabel("UI Root/CenterAnchor/MissionRanking/RankList/Message1", "");
		NGUIMisc.setLabel("UI Root/CenterAnchor/MissionRanking/RankList/Message2", "");

		// 今期のIdを保存しておく
		IDictionary user = (NetworkTask<Mission>.instance.getMissionUser());
		IList mstMissions = (NetworkTask<Mission>.instance.getMstMissionEvents());
		IDictionary mstMission = Tools.Misc.recordSearch(mstMissions, "mst_mission_event_id", (long)user[("mst_mission_event_id")]);
		mCurrentRankingMstId = (long)mstMission[("mst_mission_event_id")] - 1;
		Debug.Log("LastRankingList mCurrentRankingMstId : " + mCurrentRankingMstId);

		long temp = (long)user[("mst_mission_event_id")];
		long temp2 = temp - 1;
		// When the current event id is 1 or less, there is no earlier event. For example, id 1
		// gives temp2 = 0, so the current id is restored, the push flag is cleared and nothing is
		// loaded.
		if (temp2 < 1)		// 先週分のデータがない
		{
			mCurrentRankingMstId = (long)mstMission[("mst_mission_event_id")];
			RankingManager.mPushButton = false;
			return;
		}

		// ランキングの一ページ目のみ表示
		// 最新の表示
		SetCurrentPage();
		// The previous-event routine loads rewards and the ranking and then sets the dates,
		// instead of the separate calls ButtonNewRanking makes.
		StartCoroutine (LastRankingList ());

		// ランキングの表示更新
		StartCoroutine (SetButtonStatusRanking ());
		
	}
	
	//=========================================================================
	// 最新のランキングへ切り替えるか、前の週のランキングへ切り替える
	//=========================================================================
	public void SetButtonStatusRanking(UIButton rank01)
	{
		// メッセージ取得
		JsonManager.Create("ArenaMessage.json", "message", null);

		// The header and toggle label show the mode currently displayed, and the button is wired
		// to switch to the other mode. EventDelegate.Add appends to rank01.onClick each time this
		// runs.
		if (mNewRanking)
		{
			NGUIMisc.setLabel("UI Root/TopAnchor/TopMenuButtonBg/Header_Label", JsonManager.GetDictionary("ARENA_MSG_TITLE_RANKING_NEW")["jp"].ToString());
			NGUIMisc.setLabel("UI Root/CenterAnchor/MissionRanking/ButtonRank01/Label", JsonManager.GetDictionary("ARENA_MSG_BUTTON_VIEW_LAST")["jp"].ToString());
			EventDelegate.Add(rank01.onClick, ((RankingManager)this).ButtonLastRanking);
		}
		else
		{
			NGUIMisc.setLabel("UI Root/TopAnchor/TopMenuButtonBg/Header_Label", JsonManager.GetDictionary("ARENA_MSG_TITLE_RANKING_LAST")["jp"].ToString());
			NGUIMisc.setLabel("UI Root/CenterAnchor/MissionRanking/ButtonRank01/Label", JsonManager.GetDictionary("ARENA_MSG_BUTTON_VIEW_NEW")["jp"].ToString());
			EventDelegate.Add(rank01.onClick, ((RankingManager)this).ButtonNewRanking);
		}
	}
	
	/////////////////////////////////////////////////////////////////////////////////////////////////////////////
	
	//=========================================================================
	//
	//=========================================================================
	public void OnFirstButton()
	{
		// The page buttons store the new page through SetCurrentPageNum, so a later scene return
		// reopens it, and then reload from the server.
		SetCurrentPageNum(1);
		StartCoroutine(LoadRanking());
	}
	
	//=========================================================================
	//
	//=========================================================================
	public void OnBackButton()
	{
		// No bound check is made here, so the page goes down by one from whatever mCurrentPage
		// holds.
		SetCurrentPageNum(mCurrentPage -1);
		StartCoroutine(LoadRanking());
	}
	
	//=========================================================================
	//
	//=========================================================================
	public void OnNextButton()
	{		
		SetCurrentPageNum(mCurrentPage + 1);
		StartCoroutine(LoadRanking());
	}
	
	//=========================================================================
	//
	//=========================================================================
	public void OnLastButton()
	{		
		// The last page number comes from the Mission network task's stored value, presumably
		// reported by the last ranking request.
		SetCurrentPageNum((NetworkTask<Mission>.instance.getLastPage()));
		StartCoroutine(LoadRanking());
	}

	//=========================================================================
	//
	//=========================================================================
	private void SetCurrentPageNum(long page)
	{
		mCurrentPage = page;
		// Mirrors the page into the static scene data that SetCurrentPage checks first.
		RankingSceneData.mBeforeCurrentPage = mCurrentPage;
	}
	
	/**************************************************************************************************************
	 *
	 *  Mission　取得
	 *
	 **************************************************************************************************************/
	
	//=========================================================================
	// ミッションランキングを取得
	//=========================================================================
	public IList GetMissionRankings()
	{
		// These getters read lists held by NetworkTask<Mission> and send no request of their own.
		IList temp = (NetworkTask<Mission>.instance.getMissionRankings());
		return temp;
	}
	
	//=========================================================================
	// 1つ前のミッションランキングを取得
	//=========================================================================
	public IList GetPrevMissionRankings()
	{
		IList temp = (NetworkTask<Mission>.instance.getPrevMissionRankings());
		return temp;
	}
	
	//=========================================================================
	// ユーザー情報を取得
	//=========================================================================
	public IList GetRankingMissionUsers()
	{
		IList temp = (NetworkTask<Mission>.instance.getRankingMissionUsers());
		return temp;
	}
	
	//=========================================================================
	// ランキング情報を取得
	//=========================================================================
	public IList GetRankings()
	{
		IList temp = (NetworkTask<Mission>.instance.getRankings());
		return temp;
	}
	
	//=========================================================================
	// ユーザー情報を取得
	//=========================================================================
	public IList GetRankingUsers()
	{
		IList temp = (NetworkTask<Mission>.instance.getRankingUsers());
		return temp;
	}
	
	//=========================================================================
	// カード情報を取得
	//=========================================================================
	public IList GetRankingCards()
	{
		IList temp = (NetworkTask<Mission>.instance.getRankingCards());
		return temp;
	}
	
	//=========================================================================
	// ミッションランキングの報酬情報を取得
	//=========================================================================
	public IList GetMissionRewards(long mstMissionId)
	{
		// Rewards come from the current or previous reward master data, following mNewRanking, so
		// the mode must be set before this is called.
		IList mstMissionEventRewards;
		// 現在表示しているランキングに応じた、マスターデータを保持するリストを取得
		if(mNewRanking)
		{
			mstMissionEventRewards = (NetworkTask<Mission>.instance.getMstMissionEventRewards());
		}
		else
		{
			mstMissionEventRewards = (NetworkTask<Mission>.instance.getPrevMstMissionEventRewards());
		}

		IList MstMissions = (NetworkTask<Mission>.instance.getMstMissionEvents());
		// Finds the event row by mstMissionId, reads its mst_mission_event_reward_id, and returns
		// the reward rows that recordSearches finds for that id.
		Dictionary<string,object> mstMission = Tools.Misc.recordSearch(MstMissions, "mst_mission_event_id", mstMissionId) as Dictionary<string,object>;
		Debug.Log("SetRewardList mst_mission_event_reward_id : " + (long)mstMission [("mst_mission_event_reward_id")]);
		IList result = Tools.Misc.recordSearches(mstMissionEventRewards, "mst_mission_event_reward_id", (long)mstMission [("mst_mission_event_reward_id")]);
		return result;
	}
	
	//=========================================================================
	// ミッションランキングの報酬情報を取得
	//=========================================================================
	public IList GetMstMissionRewardSets()
	{
		// Returns the whole reward set list for the current or previous event, chosen by
		// mNewRanking, without filtering by event.
		IList mstMissionEventRewardSets;
		// 現在表示しているランキングに応じた、マスターデータを保持するリストを取得
		if(mNewRanking)
		{
			mstMissionEventRewardSets = (NetworkTask<Mission>.instance.getMstMissionEventRewardSets());
		}
		else
		{
			mstMissionEventRewardSets = (NetworkTask<Mission>.instance.getPrevMstMissionEventRewardSets());
		}

		return mstMissionEventRewardSets;
	}
}
