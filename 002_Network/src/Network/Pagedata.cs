/*
 * Fetches batches of data by category name and hands them out to the other NetworkTask singletons,
 * while keeping the shared master tables itself. pagedataGetUser and pagedataGetMaster post the
 * whole category list in one request. They then walk the same list and, for each known name, read
 * that category's keys from the response and pass them to the owning singleton's setter. The
 * common and gold master tables stay in this class, and the getters filter their records by key,
 * period and priority through Misc helpers. The req methods wrap either coroutine in a TaskLinker.
 */
using System;
using System.Reflection;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Tools;


namespace Network
{
	public partial class Pagedata : NetworkTask<Pagedata>
	{
		//-----------------------------------------------
		// オブジェクトタイプ
		public const long OBJECT_TYPE_ITEM				= 1;		// アイテム
		public const long OBJECT_TYPE_GOLD				= 2;		// ゴールド
		public const long OBJECT_TYPE_CARD				= 3;		// カード
		public const long OBJECT_TYPE_FIGHTER			= 4;		// ファイター
		public const long OBJECT_TYPE_SPECIAL			= 5;		// 特別なもの
		public const long OBJECT_TYPE_FIGHTER_STATUS	= 6;		// |- ファイターステータス
		
		/// <summary>
		/// Filled by the common master category or by setMstDbConfigs. The priority lookups read
		/// it.
		/// </summary>
		private IList mMstDbConfigs;						// |- マスタデータベース設定
		private IList mMstGolds;							// |- ゴールド
		private IList mMstAssetbundleVersions;				// |- アセットバンドルバージョン
		private IList mMstFlowMessages;						// |- フローメッセージ
		/// <summary>
		/// Holds every banner kind in one list. getMstBannersByPriority separates them by
		/// banner_name.
		/// </summary>
		private IList mMstBanners;							// |- 大バナー, 小バナー, バトルバナー
		/// <summary>
		/// Agreement and service are single records rather than lists, and each common fetch
		/// replaces them whole.
		/// </summary>
		private IDictionary mMstAgreement;					// |- 規約
		
		private IList mMstDialogs;							// |- ダイアログ
		private IList mMstDialogSets;						// |- ダイアログセット

		private IDictionary mMstService;					// |- サービス告知・メンテナンス情報
		
		//-----------------------------------------------
		public Pagedata() {
		}

		/// <summary>
		/// pagedata/get_user
		/// </summary>
		/// <param name="categorys">取得するデータのカテゴリ名のリスト</param>
		public IEnumerator pagedataGetUser(List<object> categorys)
		{
			// Request start time for the wait loop. Yielding 0 on each pass resumes the coroutine
			// on the next frame.
			float requestTime = Time.time;
			
			//-----------------------------------------------
			// リクエスト
			Dictionary<string, object> prm = new Dictionary<string, object>(){
				{"requests", categorys},
			};
			WWW www = request ("pagedata/get_user", prm);
			while (!www.isDone) {
				Misc.waitResponce(www, requestTime, 10.0f);
				yield return 0;
			}
			
			//-----------------------------------------------
			// リザルト
			Dictionary<string, object> res = result (www);
			
			// Each element of categorys is cast to string, so a non-string entry throws
			// InvalidCastException. Names not listed below are skipped without error.
			foreach (string category in categorys) {
				
				// If a listed category's key is missing from the response, the dictionary indexer
				// throws KeyNotFoundException, and the categories after it in the list are not
				// applied.
				switch (category) {
				case "card":		// カード
				{
					NetworkTask<Card>.instance.setUserDatas
					(
						(IList)res["card"]
					);
					break;
				}
				case "deck":		// デッキ
				{
					NetworkTask<Deck>.instance.setUserDatas
					(
						(IList)res["deck"]
					);
					break;
				}
				case "item":		// アイテム
				{
					NetworkTask<Item>.instance.setUserDatas
					(
						(IList)res["item"]
					);
					break;
				}
				case "fighter":		// ファイター
				{
					// The fighter category carries four lists: the fighters, plus the boost deck,
					// the powerup items and the powerup items in the box.
					NetworkTask<Fighter>.instance.setUserDatas
					(
						(IList)res["fighter"],
						(IList)res["fighter_boost_deck"],
						(IList)res["fighter_powerup_item"],
						(IList)res["fighter_powerup_item_in_box"]
					);
					break;
				}
				case "user":		// ユーザ
				{
					// user is cast to IDictionary because it is a single record, unlike the list
					// categories.
					NetworkTask<User>.instance.setUserDatas
					(
						(IDictionary)res["user"]
					);
					break;
				}
				case "gold":		// ゴールド
				{
					// gold_amount must be boxed as a long; any other numeric type makes the
					// unboxing cast throw.
					NetworkTask<User>.instance.setGoldAmount
					(
						(long)res["gold_amount"]
					);
					break;
				}
				case "mission":		// ミッション
				{
					// The mission category also carries the arena ranking and the arena user
					// record, all set in one call.
					NetworkTask<Mission>.instance.setUserDatas
					(
						(IList)res["mission_story_stage"],
						(IList)res["mission_story_round"],
						(IList)res["mission_event_stage"],
						(IList)res["mission_event_round"],
						(IList)res["mission_open_history"],
						(IList)res["arena_ranking"],
						(IDictionary)res["arena_user"]
					);
					break;
				}
				case "news":		// ニュース
				{
					NetworkTask<News>.instance.setUserDatas
					(
						(IList)res["news"]
					);
					break;
				}
				case "loginboard":		// ログインボード
				{
					NetworkTask<Loginboard>.instance.setUserDatas
					(
						(IList)res["login_board"]
					);
					break;
				}
				case "box":		// BOX(アイテムボックス)
				{
					// For box, only the unreceived count is sent, not the items themselves.
					NetworkTask<Box>.instance.setUnreceivedCount
					(
						(long)res["unreceived_count"]
					);
					break;
				}
				case "gacha":		// 無料ガチャ
				{
					// In the user call, gacha sets only the gauge record. The gacha master tables
					// come from get_master.
					NetworkTask<Gacha>.instance.setGachaGauge
					(
						(IDictionary)res["gacha_gauge"]
					);
					break;
				}
					
				}
			}
		}

		/// <summary>
		/// pagedata/get_master
		/// </summary>
		public IEnumerator pagedataGetMaster(List<object> categorys)
		{
			float requestTime = Time.time;
			
			//-----------------------------------------------
			// リクエスト
			Dictionary<string, object> prm = new Dictionary<string, object>(){
				{"requests", categorys},
			};
			WWW www = request ("pagedata/get_master", prm);
			while (!www.isDone) {
				Misc.waitResponce(www, requestTime, 10.0f);
				yield return 0;
			}
			
			//-----------------------------------------------
			// リザルト
			Dictionary<string, object> res = result (www);
			
			// マスタのデータを設定
			foreach (string category in categorys) {
				
				// Same dispatch as pagedataGetUser, but on master keys. Categories not handled
				// here, such as deck or news, are ignored.
				switch (category) {
				case "common":		// 共通
				{
					// common fills this class's own fields instead of another singleton, all eight
					// at once, so any earlier setMstDbConfigs value is replaced.
					mMstDbConfigs			= (IList)res["mst_db_config"];
					mMstAssetbundleVersions = (IList)res["mst_assetbundle_version"];
					mMstFlowMessages		= (IList)res["mst_flow_message"];
					mMstBanners				= (IList)res["mst_banner"];
					mMstAgreement			= (IDictionary)res["mst_agreement"];
					mMstDialogs				= (IList)res["mst_dialog"];
					mMstDialogSets			= (IList)res["mst_dialog_set"];
					mMstService				= (IDictionary)res["mst_service"];
					break;
				}
				case "card":		// カード
				{
					// The card master takes thirteen lists in a fixed order, and the argument
					// order must match the parameters of setMasterDatas.
					NetworkTask<Card>.instance.setMasterDatas
					(
						(IList)res["mst_card"],
						(IList)res["mst_card_grade"],
						(IList)res["mst_card_grade_max"],
						(IList)res["mst_card_grade_pattern"],
						(IList)res["mst_card_level"],
						(IList)res["mst_card_level_gain"],
						(IList)res["mst_card_leader_skill"],
						(IList)res["mst_card_leader_skill_grade"],
						(IList)res["mst_card_skill"],
						(IList)res["mst_card_skill_grade"],
						(IList)res["mst_card_twinkle"],
						(IList)res["mst_card_twinkle_ratio"],
						(IList)res["mst_deck_bonus"]
					);
					break;
				}
				case "item":		// アイテム
				{
					NetworkTask<Item>.instance.setMasterDatas
					(
						(IList)res["mst_item"]
					);
					break;
				}
				case "fighter":		// ファイター
				{
					NetworkTask<Fighter>.instance.setMasterDatas
					(
						(IList)res["mst_fighter"],
						(IList)res["mst_fighter_grade"],
						(IList)res["mst_fighter_level"],
						(IList)res["mst_fighter_level_gain"],
						(IList)res["mst_fighter_gradeup_item"],
						(IList)res["mst_fighter_boost_item"],
						(IList)res["mst_fighter_powerup_point"],
						(IList)res["mst_fighter_powerup_item"]
					);
					break;
				}
				case "user":		// ユーザ
				{
					NetworkTask<User>.instance.setMasterDatas
					(
						(IList)res["mst_user_level"]
					);
					break;
				}
				case "mission":		// ミッション
				{
					NetworkTask<Mission>.instance.setMasterDatas
					(
						(IList)res["mst_mission_story_stage"],
						(IList)res["mst_mission_story_round"],
						(IList)res["mst_mission_event_stage"],
						(IList)res["mst_mission_event_round"],
						(IList)res["mst_enemy"],
						(IList)res["mst_enemy_skill"],
						(IList)res["mst_enemy_skill_lottery"],
						(IList)res["mst_arena"],
						(IList)res["mst_arena_grade"],
						(IList)res["mst_mission_drop_item"],
						(IList)res["mst_enemy_message"],
						(IList)res["mst_enemy_message_condition"],
						(IList)res["mst_mission_event"]
					);
					break;
				}
				case "shop":
				{
					// Fills the same Shop fields as Shop.shopGetMaster, so whichever call finishes
					// last wins.
					NetworkTask<Shop>.instance.setMasterDatas
					(
						(IList)res["mst_shop"],
						(IList)res["mst_shop_item"],
						(IList)res["mst_shop_item_set"]
					);
					break;
				}
				case "gacha":
				{
					NetworkTask<Gacha>.instance.setMasterDatas
					(
						(IList)res["mst_gacha_schedule"],
						(IList)res["mst_gacha"],
						(IList)res["mst_gacha_gauge"]
					);
					break;
				}
				case "gold":
				{
					// The gold master stays in this class, while gold in the user category goes to
					// User.
					mMstGolds = (IList)res["mst_gold"];
					break;
				}
				case "loginboard":		// ログインボード
				{
					NetworkTask<Loginboard>.instance.setMasterDatas
					(
						(IList)res["mst_login_board"],
						(IList)res["mst_login_board_reward"]
					);
					break;
				}
				case "book":		// ガイドブック報酬
				{
					NetworkTask<Book>.instance.setMasterDatas
					(
						(IList)res["mst_book_reward"]
					);
					break;
				}
				
				}
			}
		}

		//=============================
		// マスターデータベース設定
		//=============================
		public void setMstDbConfigs(IList config)
		{
			mMstDbConfigs = config;
		}
		
		// 複数ある同一キー名から、最後に開始させるべきレコードを重複なしで取得
		public IDictionary getMstDbConfigByPriority(string keyName)
		{
			// Filters by config_key and passes start_at, end_at and priority as the field names
			// Misc.recordPriority uses to pick a single record. The plural variant below returns a
			// list instead.
			return Misc.recordPriority(mMstDbConfigs, "config_key", keyName, "start_at", "end_at", "priority");
		}
		
		// 複数ある同一キー名から、最後に開始させるべきレコードを重複をありで取得
		public IList getMstDbConfigByPrioritys(string keyName)
		{
			return Misc.recordPrioritys(mMstDbConfigs, "config_key", keyName, "start_at", "end_at", "priority");
		}
		
		//=============================
		// ゴールド
		//=============================
		public IList getMstGolds()
		{
			return mMstGolds;
		}
		
		//=============================
		// アセットバンドルバージョン
		//=============================
		public IList getMstAssetbundleVersions()
		{
			return mMstAssetbundleVersions;
		}

		//=============================
		// フローメッセージ
		//=============================
		// 複数ある同一キー名から、最後に開始させるべきレコードを重複なしで取得
		public IDictionary getMstFlowMessageByPriority(string keyName)
		{
			// Same selection as the config lookup, but keyed on message_name.
			return Misc.recordPriority(mMstFlowMessages, "message_name", keyName, "start_at", "end_at", "priority");
		}

		//=============================
		// バナー
		//=============================
		// 複数ある同一バナー名から、最後に開始させるべきバナーを重複ありで取得
		public IList getMstBannersByPriority(string keyName)
		{
			// Keyed on banner_name, and returns the list from Misc.recordPrioritys rather than a
			// single record.
			return Misc.recordPrioritys(mMstBanners, "banner_name", keyName, "start_at", "end_at", "priority");
		}

		//=============================
		// ダイアログ
		//=============================
		// 指定のシーンの期間内を取得
		public IList getMstDialogsByTerms(string sceneName)
		{
			// Picks the dialogs for the scene, with Misc.recordTerms checking their start_at and
			// end_at fields, then orders them by order_number.
			IList mstDialogs = Misc.recordTerms(mMstDialogs, "scene_name", sceneName, "start_at", "end_at");

			Misc.recordSort(mstDialogs, "order_number", false);

			return mstDialogs;
		}

		//=============================
		// ダイアログセット
		//=============================
		// 指定のダイアログ群のダイアログセットを取得
		public IList getMstDialogSetsByTerms(long mstDialogId)
		{
			// Matches only on mst_dialog_id. Unlike the dialog lookup, no start_at or end_at check
			// is applied here.
			IList mstDialogSets = Misc.recordSearches(mMstDialogSets, "mst_dialog_id", mstDialogId);

			Misc.recordSort(mstDialogSets, "order_number", false);

			return mstDialogSets;
		}

		//=============================
		// 契約規約
		//=============================
		public IDictionary getMstAgreement()
		{
			return mMstAgreement;
		}

		//=============================
		// サービス告知・メンテナンス情報
		//=============================
		public IDictionary getMstService()
		{
			return mMstService;
		}

		//=============================
		// リクエスター
		//=============================
		
		//-----------------------------------------------
		// pagedata/get_user 「ページ表示に必要なユーザデータ取得」
		public IEnumerator reqUser(List<object> categorys, Action<TaskLinker> completeEvent = null)
		{
			// GetCurrentMethod runs in this ordinary method, not inside the iterator, so the
			// linker name is reqUser. The Pagedata and News linkers therefore share that name.
			string reqName = MethodBase.GetCurrentMethod ().Name;
			TaskLinker taskLinker = this.taskLinker (reqName, completeEvent);

			taskLinker.addTask (pagedataGetUser(categorys));

			return taskLinker;
		}
		
		//-----------------------------------------------
		// pagedata/get_master 「ページ表示に必要なマスタデータ取得」
		public IEnumerator reqMaster(List<object> categorys, Action<TaskLinker> completeEvent = null)
		{
			string reqName = MethodBase.GetCurrentMethod ().Name;
			TaskLinker taskLinker = this.taskLinker (reqName, completeEvent);

			// The iterator keeps a reference to categorys, so changes to the list before it runs
			// affect both the request and the dispatch.
			taskLinker.addTask (pagedataGetMaster (categorys));

			return taskLinker;
		}
	}
}
