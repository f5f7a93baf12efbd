/*
 * Shows the arena leaderboard, five entries per page, for either the running arena or the previous
 * one (arena id minus one), in three kinds: total points, damage and combo. The mode buttons and
 * page buttons set the arena id, ranking type and page. LoadRanking then runs the network request
 * and hands off to the inherited SetRankingList, and ViewRanking fills the RankPlate01–05 slots
 * from the ranking, user, arena-user and card lists that the request leaves in
 * NetworkTask<Mission>. Each drawn plate stores its user id in a static map keyed by plate name,
 * so a click can open that player's home through SetOtherHome. The chosen page and new/previous
 * mode are mirrored into RankingSceneData so they survive scene changes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Network;

public class ArenaRanking : RankingManager
{
		/// <summary>
		/// Root of the ranking UI, looked up by name in Start; every FindChild path below is
		/// relative to it.
		/// </summary>
		private GameObject mArenaRankingFrame = null;
	
		/// <summary>
		/// Arena whose ranking and rewards are shown: the user's current mst_arena_id in new mode,
		/// or that id minus one in previous mode.
		/// </summary>
		private long mCurrentRankingMstId = 0;
	
		/// <summary>
		/// 1-based page number; each page holds five entries, so page 3 covers ranking numbers 11
		/// to 15.
		/// </summary>
		private long mCurrentPage = 1;
		/// <summary>
		/// 1 = total points, 2 = damage, 3 = combo, matching the ticker names and the score suffix
		/// chosen in ViewRanking.
		/// </summary>
		private long mCurrentRankingType = 1;
		/// <summary>
		/// True while the running arena is shown, false for the previous arena.
		/// </summary>
		private bool mNewRanking = true;
		/// <summary>
		/// Set only when the previous-arena ranking comes back empty; LastRankingList then hides
		/// the reward button instead of printing the period.
		/// </summary>
		private bool mNoData = false;
	
		/// <summary>
		/// Fields of the plate that was clicked last, filled by AddSelectPrefabData just before
		/// SetOtherHome reads "user_id".
		/// </summary>
		private Dictionary<string, object> mSelectPrefabData;
		/// <summary>
		/// Maps plate name ("RankPlate01" and so on) to that row's fields. It is static, so it is
		/// shared by every instance and replaced on each Start.
		/// </summary>
		private static Dictionary<string, Dictionary<string, object>> mPrefabDataAll;
		// Use this for initialization
		void Start ()
		{
				Debug.Log ("ArenaRanking : Start");
				// Found by name, so the scene must hold exactly the "ArenaRanking" object this
				// code expects before Start runs.
				mArenaRankingFrame = GameObject.Find ("ArenaRanking");
				mSelectPrefabData = new Dictionary<string, object>(); 
				mPrefabDataAll = new Dictionary<string, Dictionary<string, object>>(); 
		}
	
		// Update is called once per frame
		void Update ()
		{
		}
	
		protected override  IEnumerator SetTickerMessage(string messageName)
		{
				// Runs the base ticker as its own coroutine and returns after one frame, so
				// callers do not wait for the ticker to finish.
				StartCoroutine(base.SetTickerMessage(messageName));
				yield return null;
		}
	
		public void InitRankingData ()
		{
				// Dictionary.Add in ViewRanking throws on a plate name that is already present, so
				// the map has to be emptied before the plates are filled again.
				if (mPrefabDataAll != null) {
						mPrefabDataAll.Clear ();
				}
		}
	
		public void SetArena ()
		{
				// Takes the mode from RankingSceneData so the screen reopens in the same mode it
				// was left in.
				mNewRanking = RankingSceneData.mIsNewRanking;
				IDictionary user = Network.NetworkTask<Mission>.instance.getArenaUser ();
				if (user != null) {
						IList mstArenas = Network.NetworkTask<Mission>.instance.getMstArenas ();
						IDictionary mstArena = Tools.Misc.recordSearch (mstArenas, "mst_arena_id", (long)user ["mst_arena_id"]);
						// The displayed date always comes from the current arena's end_at, even
						// when previous mode picks id minus one below.
						RankingManager.SetDate (Convert.ToDateTime (mstArena ["end_at"]));
						if (mNewRanking) {
								mCurrentRankingMstId = (long) mstArena ["mst_arena_id"];
						} else {
								mCurrentRankingMstId = (long) mstArena ["mst_arena_id"] - 1;
						}
						// Loads the rewards for whichever arena id was chosen, current or
						// previous.
						StartCoroutine (SetRewardList (mCurrentRankingMstId));
				}
		}
	
		public void SetRankingTotal ()
		{
				mCurrentRankingType = 1;
				// Picks the starting page for the new type before loading; SetCurrentPage searches
				// by mCurrentRankingType, so it must be set first.
				SetCurrentPage ();
				StartCoroutine (LoadRanking ());
				StartCoroutine (SetTickerMessage ("ArenaRankingTotal"));
		}
	
		public void SetRankingCombo ()
		{
				mCurrentRankingType = 3;
				SetCurrentPage ();
				StartCoroutine (LoadRanking ());
				StartCoroutine (SetTickerMessage ("ArenaRankingCombo"));
		}
	
		public void SetRankingDamage ()
		{
				mCurrentRankingType = 2;
				SetCurrentPage ();
				StartCoroutine (LoadRanking ());
				StartCoroutine (SetTickerMessage ("ArenaRankingDamage"));
		}

		private IEnumerator LastRankingList ()
		{
				Debug.Log ("LastRankingList : start !!!!!!!!!!!!!!!");
				// The reward list is started without waiting for it, while the ranking load is
				// awaited so that mNoData is settled before it is checked below.
				StartCoroutine (GetRankingManager().SetRewardList(mCurrentRankingMstId));
				yield return StartCoroutine(LoadRanking());
				
				if (!mNoData) {
						IDictionary user = Network.NetworkTask<Mission>.instance.getArenaUser ();
						// The previous arena is the user's current id minus one; its start_at and
						// end_at become the period text, e.g. "03/01 10:00 ～ 03/08 10:00".
						long mstArenaIdLast = (long) user ["mst_arena_id"] - 1;
						IList mstArenas = Network.NetworkTask<Mission>.instance.getMstArenas ();
						IDictionary mstArenaLast = Tools.Misc.recordSearch (mstArenas, "mst_arena_id", mstArenaIdLast);
						string dateStart = string.Format ("{0:MM/dd HH:mm}", Convert.ToDateTime (mstArenaLast ["start_at"]));
						string dateEnd = string.Format ("{0:MM/dd HH:mm}", Convert.ToDateTime (mstArenaLast ["end_at"]));
						Debug.Log ("dateStart : " + dateStart);
						Debug.Log ("dateEnd : " + dateEnd);
						string msg = dateStart + " ～ " + dateEnd;
						NGUIMisc.setLabel ("UI Root/CenterAnchor/ArenaRanking/RankList/Message1", string.Empty);
						NGUIMisc.setLabel ("UI Root/CenterAnchor/ArenaRanking/RankList/Message2", msg);
				} else {
						// With no previous-arena data there is nothing to claim, so the reward
						// button is hidden.
						mArenaRankingFrame.transform.FindChild ("ButtonReward").gameObject.SetActive (false);
				}
		}
	
		private IEnumerator LoadRanking ()
		{
				Debug.Log ("LoadRanking : start !!!!!!!!!!!!!!! -------------------------------------------------------------------------------------------------");
				
				bool end = false;
				Debug.Log ("mCurrentRankingMstId : " + mCurrentRankingMstId);
				Debug.Log ("mCurrentRankingType : " + mCurrentRankingType);
				Debug.Log ("mCurrentPage : " + mCurrentPage);
				// Success and failure both set end, so the wait below finishes either way and the
				// page is drawn from whatever the lists now hold.
				yield return StartCoroutine (NetSequence.instance.arenaRanking (mCurrentRankingMstId, mCurrentRankingType, mCurrentPage, (success) => {
						if (success) {
								end = true;
						} else {
								end = true;
						}}, true));	
		
				while (!end) {
						yield return null;
				}
				// Runs only after the request has completed, so SetPage and SetRankingList see the
				// newly fetched page.
				SetPage (mCurrentPage);
				StartCoroutine (SetRankingList ());
				
				IList rankings = Network.NetworkTask<Mission>.instance.getRankings ();
				// An empty result counts as "no data" only in previous mode; in new mode it is
				// treated as still being totalled (see ViewRanking).
				if (rankings == null || rankings.Count == 0) {
						if (!mNewRanking) {
								mNoData = true;
						}
				} else {
						mNoData = false;
				}
		}
	
		protected override  IEnumerator SetRankingList ()
		{
				// Delegates straight to the inherited list building; kept as an override point.
				return base.SetRankingList ();
		}
	
		public IEnumerator ViewRanking ()
		{
				IList rankingArenaUsers = GetRankingArenaUsers ();
				IList rankings = GetRankings ();
				IList rankingUsers = GetRankingUsers ();
				IList rankingCards = GetRankingCards ();

				// Loads the message table that the GetDictionary lookups below read their "jp"
				// texts from.
				JsonManager.Create ("ArenaMessage.json", "message", null);
				// An empty page shows the single Rank00 message slot: "totalling" for the running
				// arena, "no data" for the previous one. It also clears mPushButton and stops
				// before any plate is touched.
				if (rankings == null || rankings.Count == 0) {
						Debug.Log ("rankings == null : ");
						if (mNewRanking) {
								mArenaRankingFrame.transform.FindChild ("RankList/ScrollWindow/Rank00").gameObject.SetActive (true);
								NGUIMisc.setLabel ("UI Root/CenterAnchor/ArenaRanking/RankList/ScrollWindow/Rank00/Label", JsonManager.GetDictionary ("ARENA_MSG_RANKING_TOTALING")["jp"].ToString ());
						} else {
								mArenaRankingFrame.transform.FindChild ("RankList/ScrollWindow/Rank00").gameObject.SetActive (true);
								NGUIMisc.setLabel ("UI Root/CenterAnchor/ArenaRanking/RankList/ScrollWindow/Rank00/Label", JsonManager.GetDictionary ("ARENA_MSG_RANKING_NO_DATA")["jp"].ToString ());
								NGUIMisc.setLabel ("UI Root/CenterAnchor/ArenaRanking/RankList/Message1", string.Empty);
								NGUIMisc.setLabel ("UI Root/CenterAnchor/ArenaRanking/RankList/Message2", string.Empty);
						}
						mPushButton = false;
						yield break;
				} else {
						mArenaRankingFrame.transform.FindChild ("RankList/ScrollWindow/Rank00").gameObject.SetActive (false);
						mArenaRankingFrame.transform.FindChild ("RankList/ScrollWindow/ScrollBar").gameObject.SetActive (true);
						// Scroll position is reset to the top for every non-empty page.
						mArenaRankingFrame.transform.FindChild ("RankList/ScrollWindow/ScrollBar").GetComponent<UIScrollBar> ().value = 0;
				}
				// Fewer than five rows hides the unused plates from the bottom up. With 3 rows,
				// hidden = 2, and the loop runs i = 5 and 4, hiding RankPlate05 and RankPlate04.
				if (rankings.Count < 5) {
						mArenaRankingFrame.transform.FindChild ("RankList/ScrollWindow/ScrollBar").gameObject.SetActive (false);
						int hidden = 5 - rankings.Count;
						for (int i = 5; i > 5 - hidden; i--) {
								mArenaRankingFrame.transform.FindChild ("RankList/ScrollWindow/ScrollView/GridRanking/RankPlate0" + i).gameObject.SetActive (false);
						}
				}
				UIPanel panel = mArenaRankingFrame.transform.FindChild ("RankList/ScrollWindow/ScrollView").GetComponent<UIPanel> ();
				float pw = panel.baseClipRegion.w;
				float gridOneSize = mArenaRankingFrame.transform.FindChild ("RankList/ScrollWindow/ScrollView/GridRanking").GetComponent<UIGrid> ().cellHeight;
				// Number of rows that fit in the clip height, plus one. For example, a 400 clip
				// with 120 cells gives 3 + 1 = 4, so 3 rows are not draggable while 4 or more are,
				// with the scroll bar shown.
				int viewScrollNumPrefab = (int)(pw / gridOneSize) + 1;
				Debug.Log ("pw : " + pw);
				Debug.Log ("gridOneSize : " + gridOneSize);
				Debug.Log ("viewScrollNumPrefab : " + viewScrollNumPrefab);
				if (rankings.Count < viewScrollNumPrefab) {
						for (int i = 0; i < rankings.Count; i++) {
								mArenaRankingFrame.transform.FindChild ("RankList/ScrollWindow/ScrollView/GridRanking/RankPlate0" + (i + 1)).GetComponent<UIDragScrollView> ().enabled = false;
						}
				} else {
						for (int i = 0; i < rankings.Count; i++) {
								mArenaRankingFrame.transform.FindChild ("RankList/ScrollWindow/ScrollView/GridRanking/RankPlate0" + (i + 1)).GetComponent<UIDragScrollView> ().enabled = true;
						}
						mArenaRankingFrame.transform.FindChild ("RankList/ScrollWindow/ScrollBar").gameObject.SetActive (true);
				}
				for (int i = 0; i < rankings.Count; i++) {
						mArenaRankingFrame.transform.FindChild ("RankList/ScrollWindow/ScrollView/GridRanking/RankPlate0" + (i + 1)).gameObject.SetActive (true);
						// The entry is found by its absolute "number", not by list order: page 2,
						// row i = 0 looks up number (2 - 1) * 5 + 1 = 6.
						Dictionary<string, object> ranking = Tools.Misc.recordSearch (rankings, "number", ((mCurrentPage - 1) * 5) + (i + 1)) as Dictionary<string, object>;
						// The same user_id joins the ranking row to its arena-user, user and card
						// records.
						IDictionary rankingArenaUser = Tools.Misc.recordSearch (rankingArenaUsers, "user_id", (long)ranking ["user_id"]);
						IDictionary rankingUser = Tools.Misc.recordSearch (rankingUsers, "user_id", (long)ranking ["user_id"]);
						IDictionary rankingCard = Tools.Misc.recordSearch (rankingCards, "user_id", (long)ranking ["user_id"]);
						NGUIMisc.setLabel ("UI Root/CenterAnchor/ArenaRanking/RankList/ScrollWindow/ScrollView/GridRanking/RankPlate0" + (i + 1) + "/Comment", (string)rankingUser ["user_message"]);
						NGUIMisc.setLabel ("UI Root/CenterAnchor/ArenaRanking/RankList/ScrollWindow/ScrollView/GridRanking/RankPlate0" + (i + 1) + "/UserName", (string)rankingUser ["user_name"]);
						GameObject gridRanking = mArenaRankingFrame.transform.FindChild ("RankList/ScrollWindow/ScrollView/GridRanking").gameObject;
						GameObject SkillIcon = gridRanking.transform.FindChild ("RankPlate0" + (i + 1) + "/SkillIcon").gameObject;
						GameObject SkillPic = SkillIcon.transform.FindChild ("SkillPic").gameObject;

						List<object> mstCards = Network.NetworkTask<Card>.instance.getMstCards () as List<object>;
						// The leader card's master record gives the prefab name and the rarity and
						// attribute used to build the icon.
						Dictionary<string, object> card = Tools.Misc.recordSearch (mstCards, "mst_card_id", Convert.ToInt64 (rankingCard ["mst_card_id"])) as Dictionary<string, object>;
						string AssetName = ViewCommon.getCardPrefabName (card);
						SkillPrefabInfo SkillInfo = new SkillPrefabInfo ("BgR", Convert.ToInt64 (card ["mst_card_id"]), Convert.ToInt64 (rankingCard ["card_grade"]), 1, 1, 1, Convert.ToInt64 (card ["card_rarelity"]), Convert.ToInt64 (card ["card_attribute_main"]), string.Empty, Convert.ToInt64 (rankingCard ["is_twinkle"]), 0, AssetName, 0);
						ViewCommon.SetCardMaterialParam (SkillInfo, SkillIcon.gameObject, null);
				
						JsonManager.Create ("IconAssetInfo.json", "message", null);
						// The asset ID from the scene resources selects the icon path entry that
						// SetSkillAssetPath loads into SkillPic.
						Dictionary<string, object> assetIconPath = JsonManager.GetDictionary (GetSceneResources ().GetAssetID);
						StartCoroutine (ViewCommonMono.instance.SetSkillAssetPath (SkillPic, assetIconPath, AssetName, "skillIconPath", GetSceneResources ()));
				
						// All four rank badges are switched off first, because plates are reused
						// across pages and the switch below turns on only one.
						mArenaRankingFrame.transform.FindChild ("RankList/ScrollWindow/ScrollView/GridRanking/RankPlate0" + (i + 1) + "/Rank" + "/Rank01").gameObject.SetActive (false);
						mArenaRankingFrame.transform.FindChild ("RankList/ScrollWindow/ScrollView/GridRanking/RankPlate0" + (i + 1) + "/Rank" + "/Rank02").gameObject.SetActive (false);
						mArenaRankingFrame.transform.FindChild ("RankList/ScrollWindow/ScrollView/GridRanking/RankPlate0" + (i + 1) + "/Rank" + "/Rank03").gameObject.SetActive (false);
						mArenaRankingFrame.transform.FindChild ("RankList/ScrollWindow/ScrollView/GridRanking/RankPlate0" + (i + 1) + "/Rank" + "/Rank04").gameObject.SetActive (false);
						// Reloads the arena message table, since IconAssetInfo.json was loaded
						// into the same "message" slot just above.
						JsonManager.Create ("ArenaMessage.json", "message", null);
						string suffix = string.Empty;
						switch (mCurrentRankingType) {
						case 1:
								suffix = " p";
								break;
						case 2:
								suffix = " " + JsonManager.GetDictionary ("ARENA_MSG_BUTTON_DAMAGE") ["jp"].ToString ();
								break;
						case 3:
								suffix = " " + JsonManager.GetDictionary ("ARENA_MSG_BUTTON_COMBO") ["jp"].ToString ();
								break;
						}
						// The score is wrapped in NGUI colour tags ([FFE286]…[-]) and followed by
						// the type's suffix, e.g. "1200 p" for total points.
						NGUIMisc.setLabel ("UI Root/CenterAnchor/ArenaRanking/RankList/ScrollWindow/ScrollView/GridRanking/RankPlate0" + (i + 1) + "/PointVar", "[FFE286]" + ranking ["rank_score"].ToString () + "[-]" + suffix);
						// Ranks 1 to 3 have their own badges; any other rank uses Rank04, whose
						// label is the ARENA_MSG_RANK format string filled with the rank number.
						switch ((long)ranking ["rank"]) {
						case 1:
								mArenaRankingFrame.transform.FindChild ("RankList/ScrollWindow/ScrollView/GridRanking/RankPlate0" + (i + 1) + "/Rank/Rank01").gameObject.SetActive (true);
								break;
						case 2:
								mArenaRankingFrame.transform.FindChild ("RankList/ScrollWindow/ScrollView/GridRanking/RankPlate0" + (i + 1) + "/Rank/Rank02").gameObject.SetActive (true);
								break;
						case 3:
								mArenaRankingFrame.transform.FindChild ("RankList/ScrollWindow/ScrollView/GridRanking/RankPlate0" + (i + 1) + "/Rank/Rank03").gameObject.SetActive (true);
								break;
						default:
								mArenaRankingFrame.transform.FindChild ("RankList/ScrollWindow/ScrollView/GridRanking/RankPlate0" + (i + 1) + "/Rank/Rank04").gameObject.SetActive (true);
								NGUIMisc.setLabel ("UI Root/CenterAnchor/ArenaRanking/RankList/ScrollWindow/ScrollView/GridRanking/RankPlate0" + (i + 1) + "/Rank/Rank04/Label", string.Format (JsonManager.GetDictionary ("ARENA_MSG_RANK") ["jp"].ToString (), (long)ranking ["rank"]));
								break;
						}

						List<object> mstGrades = Network.NetworkTask<Mission>.instance.getMstArenaGrades () as List<object>;
						IDictionary nowGrade = Tools.Misc.recordSearch ((IList)mstGrades, "arena_grade", (long)rankingArenaUser ["arena_grade"]);
						string dan = string.Empty;
						// Grades 7–9 map to Dan07–Dan09, 10–12 to the Master badges and 13 to
						// Champion. Any other grade falls back to Dan06, while its label still
						// comes from the grade's own arena_grade_name.
						switch ((long)rankingArenaUser ["arena_grade"]) {
						case 7:
								dan = "Dan07";
								break;
						case 8:
								dan = "Dan08";
								break;
						case 9:
								dan = "Dan09";
								break;
						case 10:
								dan = "Master";
								break;
						case 11:
								dan = "Master02";
								break;
						case 12:
								dan = "Master03";
								break;
						case 13:
								dan = "Champion";
								break;
						default:
								dan = "Dan06";
								break;
						}
						// Grade badges are only switched on here; RankingManager.InitRankingList
						// switched every badge off before this page was drawn.
						mArenaRankingFrame.transform.FindChild ("RankList/ScrollWindow/ScrollView/GridRanking/RankPlate0" + (i + 1) + "/DanIcon/" + dan).gameObject.SetActive (true);
						NGUIMisc.setLabel ("UI Root/CenterAnchor/ArenaRanking/RankList/ScrollWindow/ScrollView/GridRanking/RankPlate0" + (i + 1) + "/DanIcon/" + dan + "/Label", (string) nowGrade ["arena_grade_name"]);
						UIButton button = mArenaRankingFrame.transform.FindChild ("RankList/ScrollWindow/ScrollView/GridRanking/RankPlate0" + (i + 1)).GetComponent<UIButton> ();
						UIButtonScale buttonScale = mArenaRankingFrame.transform.FindChild ("RankList/ScrollWindow/ScrollView/GridRanking/RankPlate0" + (i + 1)).GetComponent<UIButtonScale> ();
						IDictionary user = Network.NetworkTask<Network.Mission>.instance.getArenaUser ();
						// Other players' plates get the scale effect and the SetOtherHome click
						// handler. The viewer's own plate has both taken away, since a reused
						// plate may still carry the handler from an earlier page.
						if ((long)user ["user_id"] != (long)ranking ["user_id"]) {
								buttonScale.enabled = true;
								EventDelegate.Add (button.onClick, new EventDelegate.Callback (SetOtherHome));
						} else {
								buttonScale.enabled = false;
								EventDelegate eve01 = new EventDelegate (new EventDelegate.Callback (SetOtherHome));
								if (button.onClick.Contains (eve01)) {
										EventDelegate.Remove (button.onClick, new EventDelegate.Callback (SetOtherHome));
								}
						}
		
						Dictionary<string, object> obj = new Dictionary<string, object> () { 
				{"user_id", (long)ranking ["user_id"]}, 
						};
						// Records which user this plate shows, so AddSelectPrefabData can match
						// the clicked plate by name.
						mPrefabDataAll.Add ("RankPlate0" + (i + 1), obj);
				}
		}
	
		// メニューボタン --> ユーザーホーム押下時のアクションメソッド
		private void SetOtherHome ()
		{
				// Resolves the clicked plate into mSelectPrefabData; the user_id reads below
				// depend on this step.
				AddSelectPrefabData (mPrefabDataAll);
				AudioToolkitRequest.PlaySE ("CALLERO_SE_0001");//ユーザーホーム押下時のMenu音
				// The scene changes only after the otherHome request succeeds; on failure nothing
				// happens.
				StartCoroutine (NetSequence.instance.otherHome ((long)mSelectPrefabData ["user_id"], (success) => {
						if (success) {
								BBSSceneData.mSelectUserId = (long)mSelectPrefabData ["user_id"];
								// Stores the selected user and the current page in the scene data
								// that the FriendHome scene is handed.
								BBSSceneData.mCurrentPage = mCurrentPage;
				
								UserHomeSceneData.mSelectUserId = (long)mSelectPrefabData ["user_id"];
								UserHomeSceneData.mBeforeBBSUserIds.Add (1);
								GetSceneResources ().ChangeScene ("FriendHome");
						} else {
						}}, true));	
		
		}
	
		// ターゲットデータをマージする
		private void AddSelectPrefabData (Dictionary<string, Dictionary<string, object>> targetDataAll)
		{
				// Cleared first so that a click matching no plate leaves no stale user_id behind.
				mSelectPrefabData.Clear ();
				foreach (KeyValuePair<string, Dictionary<string, object>> dic in targetDataAll) {
						foreach (KeyValuePair<string, object> dic2 in dic.Value) {
						}
				}
		
				// UIButton.current is the button being clicked; the key may match either the
				// button itself or its parent, so a click on a child button inside a plate still
				// finds the plate.
				if (targetDataAll.ContainsKey (UIButton.current.gameObject.transform.parent.name) || targetDataAll.ContainsKey (UIButton.current.name)) {
						foreach (KeyValuePair<string, Dictionary<string, object>> dic in targetDataAll) {
								if (dic.Key == UIButton.current.gameObject.transform.parent.name || dic.Key == UIButton.current.name) {
										foreach (KeyValuePair<string, object> dic2 in (Dictionary<string, object>)dic.Value) {
												mSelectPrefabData.Add (dic2.Key, dic2.Value);
										}
								}
						}
				}
		}

		private void SetCurrentPage ()
		{
				Dictionary<string, object> arenaRanking;
				// The record of the chosen type is taken from the current or the previous arena
				// rankings, following the mode.
				if (mNewRanking) {
						IList arenaRankings = GetArenaRankings ();
						arenaRanking = Tools.Misc.recordSearch (arenaRankings, "type", mCurrentRankingType) as Dictionary<string, object>;
				} else {
						IList arenaRankings = GetPrevArenaRankings ();
						arenaRanking = Tools.Misc.recordSearch (arenaRankings, "type", mCurrentRankingType) as Dictionary<string, object>;
				}
				// A page saved in RankingSceneData by SetCurrentPageNum wins. ButtonNewRanking and
				// ButtonLastRanking reset it to 0 to fall back on the record's position.
				if (RankingSceneData.mBeforeCurrentPage > 0) {
						mCurrentPage = RankingSceneData.mBeforeCurrentPage;
				} else {
					if (arenaRanking != null) {
						// Turns the 1-based "number" into its five-per-page page: 6 → 5 → 5/5 + 1
						// = 2, 5 → 4 → 1, 11 → 10 → 3, and 1 stays at page 1.
						long setPage = ((long)arenaRanking ["number"] == 1) ? 1 : (long)arenaRanking ["number"] - 1;
						SetCurrentPageNum ((setPage / 5) + 1);
					} else {
							// With no matching record, the view opens on the first page.
							SetCurrentPageNum (1);
					}
				}
		}

		private void SetRankingStatus (bool isNewRanking)
		{
				mNewRanking = isNewRanking;
				// Mirrors the mode into RankingSceneData so that SetArena restores it later.
				RankingSceneData.mIsNewRanking = mNewRanking;
		}
	
		public void ButtonNewRanking ()
		{
				SetRankingStatus (true);
				RankingSceneData.mBeforeCurrentPage = 0;
				IDictionary user = Network.NetworkTask<Mission>.instance.getArenaUser ();
				IList mstArenas = Network.NetworkTask<Mission>.instance.getMstArenas ();
				IDictionary mstArena = Tools.Misc.recordSearch (mstArenas, "mst_arena_id", (long)user ["mst_arena_id"]);
				mCurrentRankingMstId = (long) mstArena ["mst_arena_id"];
				if (user != null) {
						RankingManager.SetDate (Convert.ToDateTime (mstArena ["end_at"]));
				}
				SetCurrentPage ();
				// Page loading, rewards and the mode button update all start together without
				// waiting on one another.
				StartCoroutine (LoadRanking ());
				StartCoroutine (SetRewardList (mCurrentRankingMstId));
				StartCoroutine (SetButtonStatusRanking ());
		
		}
	
		public void ButtonLastRanking ()
		{
				SetRankingStatus (false);
				RankingSceneData.mBeforeCurrentPage = 0;
				NGUIMisc.setLabel ("UI Root/CenterAnchor/ArenaRanking/RankList/Message1", string.Empty);
				NGUIMisc.setLabel ("UI Root/CenterAnchor/ArenaRanking/RankList/Message2", string.Empty);
				IDictionary user = Network.NetworkTask<Mission>.instance.getArenaUser ();
				IList mstArenas = Network.NetworkTask<Mission>.instance.getMstArenas ();
				IDictionary mstArena = Tools.Misc.recordSearch (mstArenas, "mst_arena_id", (long)user ["mst_arena_id"]);
				mCurrentRankingMstId = (long) mstArena ["mst_arena_id"] - 1;
				Debug.Log ("LastRankingList mCurrentRankingMstId : " + mCurrentRankingMstId);
				long mstArenaIdd = (long)user ["mst_arena_id"];
				long arenaIddd = mstArenaIdd - 1;
				// An id below 1 means there is no earlier arena: the current id is kept,
				// mPushButton is cleared and nothing is loaded.
				if (arenaIddd < 1) {
						mCurrentRankingMstId = (long) mstArena ["mst_arena_id"];
						mPushButton = false;
				} else {
						SetCurrentPage ();
						StartCoroutine (LastRankingList ());
						StartCoroutine (SetButtonStatusRanking ());
				}
		}
	
		public void SetButtonStatusRanking (UIButton rank01)
		{
				JsonManager.Create ("ArenaMessage.json", "message", null);
				if (mNewRanking) {
						NGUIMisc.setLabel ("UI Root/TopAnchor/TopMenuButtonBg/Header_Label", JsonManager.GetDictionary ("ARENA_MSG_TITLE_RANKING_NEW")["jp"].ToString ());
						NGUIMisc.setLabel ("UI Root/CenterAnchor/ArenaRanking/ButtonRank01/Label", JsonManager.GetDictionary ("ARENA_MSG_BUTTON_VIEW_LAST")["jp"].ToString ());
						// The mode button always offers the opposite view: in new mode it shows
						// the "view last" label and switches to the previous ranking, and in
						// previous mode it does the reverse.
						EventDelegate.Add (rank01.onClick, new EventDelegate.Callback (base.ButtonLastRanking));
				} else {
						NGUIMisc.setLabel ("UI Root/TopAnchor/TopMenuButtonBg/Header_Label", JsonManager.GetDictionary ("ARENA_MSG_TITLE_RANKING_LAST")["jp"].ToString ());
						NGUIMisc.setLabel ("UI Root/CenterAnchor/ArenaRanking/ButtonRank01/Label", JsonManager.GetDictionary ("ARENA_MSG_BUTTON_VIEW_NEW")["jp"].ToString ());
						EventDelegate.Add (rank01.onClick, new EventDelegate.Callback (base.ButtonNewRanking));
				}
		}

		public void OnFirstButton ()
		{
				SetCurrentPageNum (1);
				StartCoroutine (LoadRanking ());
		}
	
		public void OnBackButton ()
		{
				// Each page move is stored through SetCurrentPageNum and followed by a reload of
				// that page from the server.
				SetCurrentPageNum (mCurrentPage - 1);
				StartCoroutine (LoadRanking ());
		}
	
		public void OnNextButton ()
		{
				SetCurrentPageNum (mCurrentPage + 1);
				StartCoroutine (LoadRanking ());
		}
	
		public void OnLastButton ()
		{
				// The last page number is the one reported with the most recent ranking response
				// in NetworkTask<Mission>.
				SetCurrentPageNum (Network.NetworkTask<Mission>.instance.getLastPage ());
				StartCoroutine (LoadRanking ());
		}
	
		private void SetCurrentPageNum (long page)
		{
				mCurrentPage = page;
				// Keeping the page in RankingSceneData as well lets SetCurrentPage restore it
				// after a scene change.
				RankingSceneData.mBeforeCurrentPage = mCurrentPage;
		}
	
    public IList GetArenaRankings ()
    {
        return NetworkTask<Mission>.instance.getArenaRankings ();
    }

		public IList GetPrevArenaRankings ()
		{
				return NetworkTask<Mission>.instance.getPrevArenaRankings ();
		}

		public IList GetRankingArenaUsers ()
		{
				return NetworkTask<Mission>.instance.getRankingArenaUsers ();
		}

	
		public IList GetRankings ()
		{
				return Network.NetworkTask<Mission>.instance.getRankings ();
		}

		public IList GetRankingUsers ()
		{
				return NetworkTask<Mission>.instance.getRankingUsers ();
		}

		public IList GetRankingCards ()
		{
				return NetworkTask<Mission>.instance.getRankingCards ();
		}

		public IList GetArenaRewards (long mstArenaId)
		{
				IList mstArenaRewards;
				// Rewards come from the current or the previous master table, following the mode.
				// The arena's mst_arena_reward_id then selects every matching reward row with
				// recordSearches.
				if (mNewRanking) {
						mstArenaRewards = NetworkTask<Mission>.instance.getMstArenaRewards ();
				} else {
						mstArenaRewards = NetworkTask<Mission>.instance.getPrevMstArenaRewards ();
				}
				IList mstArenas = NetworkTask<Mission>.instance.getMstArenas ();
				Dictionary<string, object> mstArena = Tools.Misc.recordSearch (mstArenas, "mst_arena_id", mstArenaId) as Dictionary<string, object>;
				Debug.Log ("SetRewardList mst_arena_reward_id : " + (long)mstArena ["mst_arena_reward_id"]);
				IList rewards = Tools.Misc.recordSearches (mstArenaRewards, "mst_arena_reward_id", (long)mstArena ["mst_arena_reward_id"]);
				return rewards;
		}

		public IList GetMstArenaRewardSets ()
		{
				IList mstArenaRewardSets;
				// Same mode choice for the reward sets, which are returned whole without filtering
				// by arena.
				if (mNewRanking) {
						mstArenaRewardSets = NetworkTask<Mission>.instance.getMstArenaRewardSets ();
				} else {
						mstArenaRewardSets = NetworkTask<Mission>.instance.getPrevMstArenaRewardSets ();
				}
				return mstArenaRewardSets;
		}

}
