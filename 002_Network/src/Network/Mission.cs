/*
 * Keeps the client's copy of mission, arena and mission-ranking data, and issues the requests that
 * fill it. Each request coroutine posts parameters to a mission/ path and steps once per yield
 * until the WWW is done. It then converts the response into a dictionary and copies chosen entries
 * into private fields, which the getters return as stored. Master data and user progress arrive
 * through separate calls, and a play runs as missionStart, optionally missionContinue, then
 * missionEnd: start stores the progress id, key and mission type that the later two read back.
 * Several responses also push values into User, Item, Fighter, Card and Box, and each req method
 * wraps one coroutine in a TaskLinker named after the req method.
 */
using System.Runtime.CompilerServices;
namespace Network
{
	/// <summary>
	/// Mission
	/// </summary>
	[System.Serializable]
	public class Mission : NetworkTask<Mission>
	{
		//===========================================================================
		//==
		//== const
		//==
		//===========================================================================
		/// <summary>ストーリーミッション</summary>
		public const long MISSION_TYPE_STORY				= 1;
		/// <summary>イベントミッション</summary>
		public const long MISSION_TYPE_EVENT				= 2;
		/// <summary>期間限定ミッション</summary>
		public const long MISSION_TYPE_LIMIT				= 3;
		/// <summary>ミッションの種類（値は MISSION_TYPE_* と同じ）</summary>
		public enum MISSION_TYPE : long {
			/// <summary>
			/// The enum members reuse the long constants, so a mission_type value unboxed from a
			/// response as long matches the constants in a switch and casts to this enum with the
			/// same meaning; for example (MISSION_TYPE)3 is LIMITED.
			/// </summary>
			STORY		= MISSION_TYPE_STORY,
			EVENT		= MISSION_TYPE_EVENT,
			LIMITED		= MISSION_TYPE_LIMIT,
		}

		/// <summary>イベントミッション：通常</summary>
		public const long MISSION_TYPE_EVENT_NORMAL			= 1;
		/// <summary>イベントミッション：限定</summary>
		public const long MISSION_TYPE_EVENT_LIMITED		= 2;

		/// <summary>ミッション制約：属性別会心攻撃判定</summary>
		public const int MISSION_CONSTRAINT_TYPE_CRITICAL_WEAK_CORRECTION = 1;

		/// <summary>ランキング種別(arena_rankings の type)</summary>
		public enum RankingTypes
		{
			ARENA_RANKING_GLOBAL = 1,	// 総合
		}

		/// <summary>判定が必要なミッションのUniqueIdと条件</summary>
		public static System.Collections.Generic.Dictionary<long, string> MISSION_UNIQUE_TARGET;

		//===========================================================================
		//==
		//== インスタンス
		//==
		//===========================================================================
		private System.Collections.IList		mMstMissionStoryStages;
		/// <summary>
		/// This list and the five master lists after it, like mMstMissionStoryStages above, are
		/// written only by setMasterDatas, which replaces each reference wholesale rather than
		/// merging.
		/// </summary>
		private System.Collections.IList		mMstMissionStoryRounds;
		private System.Collections.IList		mMstMissionEventStages;
		private System.Collections.IList		mMstMissionEventRounds;
		private System.Collections.IList		mMstEnemys;
		private System.Collections.IList		mMstEnemySkills;
		private System.Collections.IList		mMstEnemySkillLottery;

		/// <summary>
		/// Per-user progress lists. setUserDatas replaces all four, and missionStart and missionEnd
		/// merge one stage and one round into the story or event pair. The update methods merge
		/// caller-supplied records, and resetUserDatas sets the four back to null.
		/// </summary>
		private System.Collections.IList		mMissionStoryStages;
		private System.Collections.IList		mMissionStoryRounds;
		private System.Collections.IList		mMissionEventStages;
		private System.Collections.IList		mMissionEventRounds;
		/// <summary>
		/// Open histories are written by setUserDatas and missionOpenStage, and resetUserDatas does
		/// not clear them.
		/// </summary>
		private System.Collections.IList		mMissionOpenHistories;

		/// <summary>
		/// Despite the mst prefix, this comes from the mission/start response, so it changes with
		/// every start rather than with setMasterDatas.
		/// </summary>
		private System.Collections.IList		mMstTutorialScenarios;

		/// <summary>
		/// The whole drop item master from setMasterDatas; mMstMissionDropItems further down holds
		/// the drop list the start response sends for the current play.
		/// </summary>
		private System.Collections.IList		mMstMissionDropItemsAll;

		/// <summary>
		/// Both message lists come from setMasterDatas and are only read through filtered lookups,
		/// by enemy id or by message id.
		/// </summary>
		private System.Collections.IList		mMstEnemyMessages;
		private System.Collections.IList		mMstEnemyMessageConditions;

		/// <summary>
		/// Friend users and their cards are replaced by each missionFriend response.
		/// </summary>
		private System.Collections.IList		mFriendUsers;
		private System.Collections.IList		mFriendCards;

		/// <summary>
		/// The stage and round records of the current play, taken from the start response; the same
		/// objects are also passed to recordMerge for the matching story or event progress list.
		/// </summary>
		private System.Collections.IDictionary	mNowPlayMissionStage;
		private System.Collections.IDictionary	mNowPlayMissionRound;
		/// <summary>
		/// Set by missionStart from the response rather than from its missionType argument, and
		/// read later by missionEnd to choose which progress lists to merge into.
		/// </summary>
		private	long							mMissionType;
		/// <summary>
		/// The id stays fixed for a play and is sent by both missionEnd and missionContinue. The
		/// key below is sent by missionEnd and replaced by each missionContinue response, so an end
		/// requested after a continue sends the key that continue returned.
		/// </summary>
		private long							mMissionPlayProgressId;
		private string							mMissionPlayProgressKey;
		private System.Collections.IDictionary	mMaskedFighter;
		/// <summary>
		/// Six masked card entries in slot order, built from masked_card1 to masked_card6;
		/// getMaskedCard maps slot 1 to index 0.
		/// </summary>
		private System.Collections.IList		mMaskedCards;
		private System.Collections.IDictionary	mMaskedMstEnemy;
		private System.Collections.IList		mMaskedMstEnemySkills;
		private System.Collections.IList		mMstMissionDropItems;
		/// <summary>
		/// Per-play skill lottery list from the start response; the master lottery table is the
		/// separately loaded mMstEnemySkillLottery.
		/// </summary>
		private System.Collections.IList		mMstEnemySkillLotterys;
		/// <summary>
		/// Fixed puzzle settings from the start response, read through the keys color, level,
		/// drop_colorN and drop_levelN. When this is null, every fixed-puzzle reader falls back to
		/// null, EMPTY or -1.
		/// </summary>
		private System.Collections.IDictionary	mFixedPuzzle;
		/// <summary>
		/// Stored as the raw response number; getIsFriend treats only 1 as true.
		/// </summary>
		private long							mIsFriend;
		private System.Collections.IDictionary	mSelectUser;

		/// <summary>
		/// The six sp item ids passed to missionStart, in argument order, so isUseSp can answer
		/// without a request. It stays null until a start reaches its assignment.
		/// </summary>
		private System.Collections.Generic.List<long> mUseSpItems;
		private System.Collections.IList		mServerTwinkles;
		private System.Collections.IList		mDeckBonuses;

		/// <summary>
		/// Additional enemies, their skills and their skill lotteries come from the start response;
		/// the getters search them by skill id or enemy id.
		/// </summary>
		private System.Collections.IList		mAdditionalMstEnemys;
		private System.Collections.IList		mAdditionalMstEnemySkills;
		private System.Collections.IList		mAdditionalMstEnemySkillLotterys;

		/// <summary>
		/// Result flags from missionEnd, each stored as the raw response number; each getter
		/// reports true only for 1, while mValuate is returned unchanged.
		/// </summary>
		private long							mIsWin;
		private long							mIsScoreTarget;
		private long							mIsClear;
		private long							mValuate;
		private long							mIsComplete;
		/// <summary>
		/// Result lists that each missionEnd response replaces.
		/// </summary>
		private System.Collections.IList		mMstMissionAchievementItemClears;
		private System.Collections.IList		mMstMissionAchievementItemCompletes;
		private System.Collections.IList		mMissionItems;
		private System.Collections.IList		mDropItems;
		private System.Collections.IList		mTwinkleCardIds;
		private System.Collections.IList		mBooks;

		/// <summary>
		/// Loaded with the other master data; unlike the arena lists below, missionArenaHome does
		/// not touch it.
		/// </summary>
		private System.Collections.IList		mMstArenas;
		/// <summary>
		/// True when the arena_home response carries a non-null mst_arena. When it is false,
		/// missionArenaHome leaves the arena lists below at their previous values.
		/// </summary>
		private bool							mIsArenaOpened;
		private System.Collections.IList		mMstArenaPoints;
		/// <summary>
		/// Written by both setMasterDatas and missionArenaHome, so it holds whichever of the two
		/// ran last.
		/// </summary>
		private System.Collections.IList		mMstArenaGrades;
		private System.Collections.IList		mPrevMstArenaRewards;
		private System.Collections.IList		mPrevMstArenaRewardSets;
		private System.Collections.IList		mMstArenaRewards;
		private System.Collections.IList		mMstArenaRewardSets;
		/// <summary>
		/// Written by setUserDatas, by missionArenaHome when the arena is open, and by missionEnd
		/// only when its response value is non-null.
		/// </summary>
		private System.Collections.IDictionary	mArenaUser;
		private System.Collections.IList		mArenaHistorys;
		/// <summary>
		/// The gain points and the win count are written by both missionEnd and missionArenaHome;
		/// the four bonus values below are written only by missionEnd.
		/// </summary>
		private long							mGainArenaPoint;
		private long							mArenaPointBonusWin;
		private long							mArenaPointBonusCombo;
		private long							mArenaPointBonusDamage;
		private long							mArenaPointBonusPerfect;
		private long							mTotalWinCount;
		private System.Collections.IList		mPrevArenaRankings;
		/// <summary>
		/// Written by setUserDatas from the get_user response and by missionArenaHome when the
		/// arena is open.
		/// </summary>
		private System.Collections.IList		mArenaRankings;
		/// <summary>
		/// Cleared at the start of each missionEnd and missionArenaHome response handling, so after
		/// an arena home call with no open arena it stays null.
		/// </summary>
		private System.Collections.IList		mArenaGradeRewards;

		/// <summary>
		/// Ranking page data shared by the arena and event ranking requests. mRankings,
		/// mRankingUsers, mRankingCards and the page bounds hold the results of whichever of the
		/// two ran last, while each request fills only its own arena or mission user list.
		/// </summary>
		private System.Collections.IList		mRankings;
		private System.Collections.IList		mRankingArenaUsers;
		private System.Collections.IList		mRankingMissionUsers;
		private System.Collections.IList		mRankingUsers;
		private System.Collections.IList		mRankingCards;
		private long							mFirstPage;
		private long							mLastPage;

		/// <summary>
		/// Event master list from setMasterDatas; the opened flag and the event reward fields below
		/// come from event_ranking_home instead.
		/// </summary>
		private System.Collections.IList		mMstMissionEvents;
		private bool							mIsMissionEventOpened;
		private System.Collections.IList		mPrevMstMissionEventRewards;
		private System.Collections.IList		mPrevMstMissionEventRewardSets;
		private System.Collections.IList		mMstMissionEventRewards;
		private System.Collections.IList		mMstMissionEventRewardSets;
		/// <summary>
		/// Written by missionStart, by missionEnd and, when the event is open, by
		/// missionEventRankingHome.
		/// </summary>
		private System.Collections.IDictionary	mMissionUser;
		private System.Collections.IList		mPrevMissionRankings;
		private System.Collections.IList		mMissionRankings;
		/// <summary>
		/// The event ranking point and the score, combo and damage values are taken from each
		/// missionEnd response.
		/// </summary>
		private long							mGainMissionRankingPoint;
		private long							mMissionRankingScore;
		private long							mMissionRankingCombo;
		private long							mMissionRankingDamage;
		//===========================================================================
		//==
		//== コンストラクタ
		//==
		//===========================================================================
		public Mission () : base ()
		{
		}

		//===========================================================================
		//==
		//== リクエスト
		//==
		//===========================================================================
		/// <summary>
		/// マスター部分だけのリクエスト。
		/// </summary>
		public System.Collections.IEnumerator missionGetMaster ()
		{
			//リクエスト発行時の時間を計算する
			float requestTime = UnityEngine.Time.time;

			//リクエストパラメータ
			System.Collections.Generic.Dictionary<string, object> prm = new System.Collections.Generic.Dictionary<string, object> () {
				{ "key", string.Empty }
			};

			//リクエスト発行
			UnityEngine.WWW www = request ("mission/get_master", prm);

			// Stepping loop: each pass gives Tools.Misc.waitResponce the WWW, the Time.time
			// captured before the request and 10f, so any elapsed-time check it makes counts from
			// the moment the request was issued.
			while (!www.isDone) {
				//リクエストのタイムアウトを制御
				Tools.Misc.waitResponce (www, requestTime, 10f);

				// Yielding returns control to whatever steps this enumerator, so the wait spans
				// frames. The response is read only after isDone. All thirteen casts are evaluated
				// as arguments before setMasterDatas runs, so a missing key (KeyNotFoundException)
				// or a wrong type (InvalidCastException) throws before any master field changes; a
				// null value is stored as null.
				yield return 0;
			}

			//結果をディクショナリー変換
			System.Collections.Generic.Dictionary<string, object> res = result (www);

			//レスポンスからマスターデータを登録
			setMasterDatas (
				(System.Collections.IList)res["mst_mission_story_stage"],
				(System.Collections.IList)res["mst_mission_story_round"],
				(System.Collections.IList)res["mst_mission_event_stage"],
				(System.Collections.IList)res["mst_mission_event_round"],
				(System.Collections.IList)res["mst_enemy"],
				(System.Collections.IList)res["mst_enemy_skill"],
				(System.Collections.IList)res["mst_enemy_skill_lottery"],
				(System.Collections.IList)res["mst_arena"],
				(System.Collections.IList)res["mst_arena_grade"],
				(System.Collections.IList)res["mst_mission_drop_items"],
				(System.Collections.IList)res["mst_enemy_message"],
				(System.Collections.IList)res["mst_enemy_message_condition"],
				(System.Collections.IList)res ["mst_mission_event"]
			);
		}

		/// <summary>
		/// ユーザー部分だけのリクエスト。
		/// </summary>
		public System.Collections.IEnumerator missionGetUser ()
		{
			//リクエスト発行時の時間を計算する
			float requestTime = UnityEngine.Time.time;

			//リクエストパラメータ
			System.Collections.Generic.Dictionary<string, object> prm = new System.Collections.Generic.Dictionary<string, object> () {
				{ "key", string.Empty }
			};

			//リクエスト発行
			UnityEngine.WWW www = request ("mission/get_user", prm);

			// Same stepping pattern as missionGetMaster, against mission/get_user.
			while (!www.isDone) {
				//リクエストのタイムアウトを制御
				Tools.Misc.waitResponce(www, requestTime, 10f);

				// After completion, the seven response values are cast as arguments before
				// setUserDatas runs, so a failed cast leaves the earlier user lists in place;
				// arena_user must be a dictionary rather than a list.
				yield return 0;
			}

			//結果をディクショナリー変換
			System.Collections.Generic.Dictionary<string, object> res = result (www);

			//レスポンスからユーザーデータを登録
			setUserDatas (
				(System.Collections.IList)res["mission_story_stage"],
				(System.Collections.IList)res["mission_story_round"],
				(System.Collections.IList)res["mission_event_stage"],
				(System.Collections.IList)res["mission_event_round"],
				(System.Collections.IList)res["mission_open_history"],
				(System.Collections.IList)res["arena_ranking"],
				(System.Collections.IDictionary)res["arena_user"]
			);
		}

		/// <summary>
		/// フレンドリストを取る
		/// </summary>
		public System.Collections.IEnumerator missionFriend()
		{
			//リクエスト発行時の時間を計算する
			float requestTime = UnityEngine.Time.time;

			//リクエストパラメータ
			System.Collections.Generic.Dictionary<string, object> prm = new System.Collections.Generic.Dictionary<string, object> () {
				{ "key", string.Empty }
			};

			//リクエスト発行
			UnityEngine.WWW www = request ("mission/friend", prm);

			// Same polling as the other requests, for mission/friend.
			while (!www.isDone) {
				//リクエストのタイムアウトを制御
				Tools.Misc.waitResponce(www, requestTime, 10f);

				yield return 0;
			}

			//結果をディクショナリー変換
			System.Collections.Generic.Dictionary<string, object> res = result (www);

			// Users and cards are assigned as two separate statements; if the card cast throws,
			// the users list has already been replaced.
			mFriendUsers	= (System.Collections.IList)res["user"];
			mFriendCards	= (System.Collections.IList)res["card"];
		}

		/// <summary>
		/// ミッションスタート
		/// </summary>
		public System.Collections.IEnumerator missionStart (long missionType, long missionRoundId, long mstFighterId, long deckId, long selectUserId,
															long spItem1, long spItem2, long spItem3, long spItem4, long spItem5, long spItem6)
		{
			//リクエスト発行時の時間を計算する
			float requestTime = UnityEngine.Time.time;

			//リクエストパラメータ
			System.Collections.Generic.Dictionary<string, object> prm = new System.Collections.Generic.Dictionary<string, object> () {
				{ "mission_type",		missionType		},
				{ "mission_round_id",	missionRoundId	},
				{ "mst_fighter_id",		mstFighterId	},
				{ "deck_id",			deckId			},
				{ "select_user_id",		selectUserId	},
				{ "sp_item1",			spItem1			},
				{ "sp_item2",			spItem2			},
				{ "sp_item3",			spItem3			},
				{ "sp_item4",			spItem4			},
				{ "sp_item5",			spItem5			},
				{ "sp_item6",			spItem6			},
			};

			//リクエスト発行
			UnityEngine.WWW www = request ("mission/start", prm);

			// Polls mission/start until done. The eleven arguments are sent unchanged, six of them
			// as sp_item1 to sp_item6.
			while (!www.isDone) {
				//リクエストのタイムアウトを制御
				Tools.Misc.waitResponce(www, requestTime, 10f);

				yield return 0;
			}

			//結果をディクショナリー変換
			System.Collections.Generic.Dictionary<string, object> res = result (www);

			//ユーザ体力を更新
			User.instance.setUserDatas ((System.Collections.IDictionary)res["user"]);

			//アイテム数を更新する
			Item.instance.updateUserDatas (Tools.Misc.recordGather((System.Collections.IList)res["items"], "mst_item_id"), (System.Collections.IList)res["items"]);

			// レスポンスからDictionaryを取得
			System.Collections.Generic.Dictionary<string, object> missionStage = res["mission_stage"] as System.Collections.Generic.Dictionary<string, object>;
			// Both records are read with as, so a value that is not a Dictionary<string, object>
			// becomes null, and the id lookups in the switch then throw NullReferenceException.
			System.Collections.Generic.Dictionary<string, object> missionRound = res["mission_round"] as System.Collections.Generic.Dictionary<string, object>;

			// ミッションタイプ別に差分をマージ
			switch((long)res["mission_type"])
			{
			// The switch uses the type echoed in the response. Story merges under the
			// mst_mission_story_* id keys and event merges under mst_mission_event_*, while any
			// other value, such as MISSION_TYPE_LIMIT (3), merges nothing.
			case MISSION_TYPE_STORY:
					//Storyのリストに差分を入れる
					mMissionStoryStages	= Tools.Misc.recordMerge (new System.Collections.Generic.List<long>() { (long)missionStage["mst_mission_story_stage_id"] }, mMissionStoryStages, new System.Collections.Generic.List<object>() { missionStage }, "mst_mission_story_stage_id");
					// Each merge passes a one-element id list, the current list, a one-element
					// record list and the key field name to Tools.Misc.recordMerge, and stores the
					// list it returns in place of the old one.
					mMissionStoryRounds	= Tools.Misc.recordMerge (new System.Collections.Generic.List<long>() { (long)missionRound["mst_mission_story_round_id"] }, mMissionStoryRounds, new System.Collections.Generic.List<object>() { missionRound }, "mst_mission_story_round_id");
				break;
			case MISSION_TYPE_EVENT:
					//Eventのリストに差分を入れる
					mMissionEventStages	= Tools.Misc.recordMerge (new System.Collections.Generic.List<long>() { (long)missionStage["mst_mission_event_stage_id"] }, mMissionEventStages, new System.Collections.Generic.List<object>() { missionStage }, "mst_mission_event_stage_id");
					mMissionEventRounds	= Tools.Misc.recordMerge (new System.Collections.Generic.List<long>() { (long)missionRound["mst_mission_event_round_id"] }, mMissionEventRounds, new System.Collections.Generic.List<object>() { missionRound }, "mst_mission_event_round_id");
				break;
			}
			// From here the per-play state is stored. mission_type is unboxed as long again, so it
			// must be a boxed long or the unboxing throws InvalidCastException.
			mMissionType					= (long)res["mission_type"];
			mMissionPlayProgressId			= (long)res["mission_play_progress_id"];
			mMissionPlayProgressKey			= (string)res["mission_play_progress_key"];
			// These take the same response objects as the merged records above, this time cast
			// with as to IDictionary.
			mNowPlayMissionStage			= res["mission_stage"]				as System.Collections.IDictionary;
			mNowPlayMissionRound			= res["mission_round"]				as System.Collections.IDictionary;
			mMaskedFighter					= res["masked_fighter"]				as System.Collections.IDictionary;
			// The six masked_card values are copied into a new list in slot order without casts,
			// so a wrong type first shows up in getMaskedCard's cast to IDictionary.
			mMaskedCards					= new System.Collections.Generic.List<object>() { res["masked_card1"], res["masked_card2"], res["masked_card3"], res["masked_card4"], res["masked_card5"], res["masked_card6"] };
			mMaskedMstEnemy					= (System.Collections.IDictionary)res["masked_mst_enemy"];
			mMaskedMstEnemySkills			= (System.Collections.IList)res["masked_mst_enemy_skills"];
			mMstEnemySkillLotterys			= (System.Collections.IList)res["mst_enemy_skill_lotterys"];
			mMstMissionDropItems			= (System.Collections.IList)res["mst_mission_drop_items"];
			// fixed_puzzle may be null, and the fixed-puzzle readers treat null as no fixed
			// settings.
			mFixedPuzzle					= (System.Collections.IDictionary)res["fixed_puzzle"];
			mSelectUser						= (System.Collections.IDictionary)res["select_user"];
			// is_friend is unboxed as long; getIsFriend compares it with 1.
			mIsFriend						= (long)res["is_friend"];
			// Built from the arguments rather than the response, so isUseSp reports what was
			// requested for this play.
			mUseSpItems						= new System.Collections.Generic.List<long>() { spItem1, spItem2, spItem3, spItem4, spItem5, spItem6 };
			mServerTwinkles					= (System.Collections.IList)res["server_twinkles"];
			mMstTutorialScenarios			= (System.Collections.IList)res["mst_tutorial_scenarios"];
			mDeckBonuses					= (System.Collections.IList)res["deck_bonuses"];
			mAdditionalMstEnemys			= (System.Collections.IList)res["additional_mst_enemys"];
			mAdditionalMstEnemySkills		= (System.Collections.IList)res["additional_mst_enemy_skills"];
			mAdditionalMstEnemySkillLotterys= (System.Collections.IList)res["additional_mst_enemy_skill_lotterys"];
			// Replaced here and again by missionEnd, so getMissionUser reflects the latest start
			// or end response.
			mMissionUser					= (System.Collections.IDictionary)res ["mission_user"];
		}

		/// <summary>
		/// ミッション終了
		/// </summary>
		public System.Collections.IEnumerator missionEnd (long userHp, long enemyHp, long score, long attackTurn, long totalTurn, long spirits, long comboCount, long maxDamage, bool isUniqueTarget,
														  System.Collections.Generic.List<long> twinkleFlags,
														  System.Collections.Generic.List<long> dropItemFlags,
														  System.Collections.IList useItemInfos)
		{
			//リクエスト発行時の時間を計算する
			float requestTime = UnityEngine.Time.time;

			//リクエストパラメータ
			System.Collections.Generic.Dictionary<string, object> prm = new System.Collections.Generic.Dictionary<string, object> () {
				{ "mission_play_progress_id",		mMissionPlayProgressId },
				{ "mission_play_progress_key",		mMissionPlayProgressKey },
				{ "user_hp",						userHp },
				{ "enemy_hp",						enemyHp },
				{ "score",							score },
				{ "attack_turn",					attackTurn },
				{ "total_turn",						totalTurn },
				{ "spirits",						spirits },
				{ "combo_count",					comboCount },
				{ "max_damage",						maxDamage },
				{ "is_unique_target",				isUniqueTarget ? 1 : 0 },
				{ "twinkle_flags",					twinkleFlags },
				{ "drop_item_flags",				dropItemFlags },
				{ "use_item_infos",					useItemInfos }
			};

			//リクエスト発行
			UnityEngine.WWW www = request ("mission/end", prm);

			// Polls mission/end. The progress id and key sent are the ones missionStart stored,
			// and missionContinue may have replaced the key.
			while (!www.isDone) {
				//リクエストのタイムアウトを制御
				Tools.Misc.waitResponce(www, requestTime, 10f);

				yield return 0;
			}

			//結果をディクショナリー変換
			System.Collections.Generic.Dictionary<string, object> res = result (www);

			// Cleared before the updates below, so that if a later cast throws,
			// getArenaGradeRewards returns null rather than the list from an earlier call.
			mArenaGradeRewards = null;

			//ユーザを更新
			User.instance.setUserDatas ((System.Collections.IDictionary)res["user"]);

			//ファイターを更新
			Fighter.instance.updateUserDatas (Tools.Misc.recordGather((System.Collections.IList)res["fighters"], "mst_fighter_id"), (System.Collections.IList)res["fighters"]);

			//アイテムを更新（スタミナ、アイテムなど）
			Item.instance.updateUserDatas (Tools.Misc.recordGather((System.Collections.IList)res["items"], "mst_item_id"), (System.Collections.IList)res["items"]);

			//カードを更新
			Card.instance.updateUserDatas (Tools.Misc.recordGather((System.Collections.IList)res["cards"], "card_id"), (System.Collections.IList)res["cards"]);

			//ユーザ金額を更新
			User.instance.setGoldAmount ((long)res["gold_amount"]);

			//箱の個数を更新
			Box.instance.setUnreceivedCount ((long)res["unreceived_count"]);

			//MissionStage/Roundをクリアした
			System.Collections.Generic.Dictionary<string, object> missionStage = res["mission_stage"] as System.Collections.Generic.Dictionary<string, object>;
			// As in missionStart, both records are read with as and indexed inside the switch.
			System.Collections.Generic.Dictionary<string, object> missionRound = res["mission_round"] as System.Collections.Generic.Dictionary<string, object>;
			// Unlike missionStart, this switch uses the mMissionType stored at start, so
			// missionEnd must follow a missionStart on the same instance; with the default 0
			// nothing is merged.
			switch(mMissionType)
			{
			case MISSION_TYPE_STORY:
					mMissionStoryStages	= Tools.Misc.recordMerge (new System.Collections.Generic.List<long>() { (long)missionStage["mst_mission_story_stage_id"] }, mMissionStoryStages, new System.Collections.Generic.List<object>() { missionStage }, "mst_mission_story_stage_id");
					mMissionStoryRounds	= Tools.Misc.recordMerge (new System.Collections.Generic.List<long>() { (long)missionRound["mst_mission_story_round_id"] }, mMissionStoryRounds, new System.Collections.Generic.List<object>() { missionRound }, "mst_mission_story_round_id");
				break;
			case MISSION_TYPE_EVENT:
					mMissionEventStages	= Tools.Misc.recordMerge (new System.Collections.Generic.List<long>() { (long)missionStage["mst_mission_event_stage_id"] }, mMissionEventStages, new System.Collections.Generic.List<object>() { missionStage }, "mst_mission_event_stage_id");
					mMissionEventRounds	= Tools.Misc.recordMerge (new System.Collections.Generic.List<long>() { (long)missionRound["mst_mission_event_round_id"] }, mMissionEventRounds, new System.Collections.Generic.List<object>() { missionRound }, "mst_mission_event_round_id");
				break;
			}

			// Result flags are stored as raw numbers and the getters compare them with 1, so a
			// value of 2 reads as false.
			mIsWin							= (long)res["is_win"];
			mIsScoreTarget					= (long)res["is_score_target"];
			mIsClear						= (long)res["is_clear"];
			mValuate						= (long)res["valuate"];
			mIsComplete						= (long)res["is_complete"];
			mMstMissionAchievementItemClears= (System.Collections.IList)res["mst_mission_achievement_item_clears"];
			mMstMissionAchievementItemCompletes= (System.Collections.IList)res["mst_mission_achievement_item_completes"];
			mMissionItems					= (System.Collections.IList)res["mission_items"];
			mDropItems						= (System.Collections.IList)res["drop_items"];
			mTwinkleCardIds					= (System.Collections.IList)res["twinkle_card_ids"];
			// After the result lists, arena_user replaces the stored arena user only when the
			// response value is non-null. The key must still exist, because the dictionary indexer
			// throws on a missing key.
			mBooks							= (System.Collections.IList)res["books"];

			//レスポンスにあればコロシアムユーザを更新
			mArenaUser						= res["arena_user"] != null ? (System.Collections.IDictionary)res["arena_user"] : this.mArenaUser;

			// The arena point values are read unconditionally, so every end response must carry
			// them as longs.
			mGainArenaPoint					= (long)res["gain_arena_point"];
			mArenaPointBonusWin				= (long)res["arena_point_bonus_win"];
			mArenaPointBonusCombo			= (long)res["arena_point_bonus_combo"];
			mArenaPointBonusDamage			= (long)res["arena_point_bonus_damage"];
			mArenaPointBonusPerfect			= (long)res["arena_point_bonus_perfect"];
			mTotalWinCount					= (long)res["total_win_count"];

			// Reassigned after the earlier clear; a null value here leaves the rewards null.
			mArenaGradeRewards				= (System.Collections.IList)res["arena_grade_rewards"];

			// The response key gain_event_point is stored as the mission ranking point; the field
			// name and the key differ.
			mGainMissionRankingPoint		= (long)res["gain_event_point"];
			mMissionRankingScore			= (long)res["ranking_score"];
			mMissionRankingCombo			= (long)res["ranking_combo"];
			mMissionRankingDamage			= (long)res["ranking_damage"];
			mMissionUser					= (System.Collections.IDictionary)res ["mission_user"];
		}

		/// <summary>
		/// ミッションコンティニュー
		/// </summary>
		public System.Collections.IEnumerator missionContinue ()
		{
			//リクエスト発行時の時間を計算する
			float requestTime = UnityEngine.Time.time;

			//リクエストパラメータ
			System.Collections.Generic.Dictionary<string, object> prm = new System.Collections.Generic.Dictionary<string, object> () {
				{ "mission_play_progress_id",		mMissionPlayProgressId }
			};

			//リクエスト発行
			UnityEngine.WWW www = request ("mission/continue", prm);

			// Only the progress id is sent. Polling follows the same pattern as the other
			// requests.
			while (!www.isDone) {
				//リクエストのタイムアウトを制御
				Tools.Misc.waitResponce(www, requestTime, 10f);

				yield return 0;
			}

			//結果をディクショナリー変換
			System.Collections.Generic.Dictionary<string, object> res = result (www);

			//ユーザ金額を更新
			User.instance.setGoldAmount ((long)res["gold_amount"]);

			// The new key replaces the one from missionStart, and missionEnd sends whichever key
			// was stored last; the id stays unchanged.
			mMissionPlayProgressKey			= (string)res["mission_play_progress_key"];
		}

		/// <summary>
		/// コロシアムトップ
		/// </summary>
		public System.Collections.IEnumerator missionArenaHome ()
		{
			//リクエスト発行時の時間を計算する
			float requestTime = UnityEngine.Time.time;

			//リクエストパラメータ
			System.Collections.Generic.Dictionary<string, object> prm = new System.Collections.Generic.Dictionary<string, object> () {
				{ "key", string.Empty }
			};

			//リクエスト発行
			UnityEngine.WWW www = request ("mission/arena_home", prm);

			// Same polling, for mission/arena_home.
			while (!www.isDone) {
				//リクエストのタイムアウトを制御
				Tools.Misc.waitResponce(www, requestTime, 10f);

				yield return 0;
			}

			//結果をディクショナリー変換
			System.Collections.Generic.Dictionary<string, object> res = result (www);

			// The cast to IDictionary runs before the null comparison. A null mst_arena gives
			// false, while a value of another type throws InvalidCastException instead of counting
			// as closed.
			mIsArenaOpened					= (System.Collections.IDictionary)res ["mst_arena"] != null;
			// Cleared unconditionally, so when the arena is closed getArenaGradeRewards returns
			// null afterwards.
			mArenaGradeRewards				= null;

			// When the arena is closed, every other arena field keeps its previous value,
			// including values from missionEnd or setUserDatas.
			if(mIsArenaOpened)
			{
				mMstArenaPoints					= (System.Collections.IList)res["mst_arena_point"];
				// This overwrites the master grade list that setMasterDatas stored.
				mMstArenaGrades					= (System.Collections.IList)res["mst_arena_grade"];
				mPrevMstArenaRewards			= (System.Collections.IList)res["prev_mst_arena_reward"];
				mPrevMstArenaRewardSets			= (System.Collections.IList)res["prev_mst_arena_reward_set"];
				mMstArenaRewards				= (System.Collections.IList)res["mst_arena_reward"];
				mMstArenaRewardSets				= (System.Collections.IList)res["mst_arena_reward_set"];
				// Unlike missionEnd, this assignment has no null check.
				mArenaUser						= (System.Collections.IDictionary)res["arena_user"];
				mArenaHistorys					= (System.Collections.IList)res["arena_historys"];
				mGainArenaPoint					= (long)res["gain_arena_point"];
				mTotalWinCount					= (long)res["total_win_count"];
				mPrevArenaRankings				= (System.Collections.IList)res["prev_arena_ranking"];
				mArenaRankings					= (System.Collections.IList)res["arena_ranking"];
				mArenaGradeRewards				= (System.Collections.IList)res["arena_grade_rewards"];
			}
			// The unreceived count goes to Box whether or not the arena is open, so that key must
			// always be present.
			Box.instance.setUnreceivedCount ((long)res["unreceived_count"]);
		}

		/// <summary>
		/// コロシアムランキング
		/// </summary>
		public System.Collections.IEnumerator missionArenaRanking (long mstArenaId, long type, long nowPage)
		{
			//リクエスト発行時の時間を計算する
			float requestTime = UnityEngine.Time.time;

			//リクエストパラメータ
			System.Collections.Generic.Dictionary<string, object> prm = new System.Collections.Generic.Dictionary<string, object> () {
				{ "mst_arena_id",		mstArenaId	},
				{ "type",				type		},
				{ "now_page",			nowPage		}
			};

			//リクエスト発行
			UnityEngine.WWW www = request ("mission/arena_ranking", prm);

			// Sends the arena id, ranking type and page number, then polls like the other
			// requests.
			while (!www.isDone) {
				//リクエストのタイムアウトを制御
				Tools.Misc.waitResponce(www, requestTime, 10f);

				yield return 0;
			}

			//結果をディクショナリー変換
			System.Collections.Generic.Dictionary<string, object> res = result (www);

			// Results go into the shared ranking fields and replace any event ranking page loaded
			// before; only mRankingArenaUsers is arena-specific.
			mRankings						= (System.Collections.IList)res["arena_ranking"];
			mRankingArenaUsers				= (System.Collections.IList)res["arena_user"];
			mRankingUsers					= (System.Collections.IList)res["user"];
			mRankingCards					= (System.Collections.IList)res["card"];
			// first_page and last_page are unboxed as longs and kept for paging;
			// missionEventRanking writes the same two fields.
			mFirstPage						= (long)res["first_page"];
			mLastPage						= (long)res["last_page"];
		}

		/// <summary>
		/// ミッションランキングトップ
		/// </summary>
		public System.Collections.IEnumerator missionEventRankingHome ()
		{
			//リクエスト発行時の時間を計算する
			float requestTime = UnityEngine.Time.time;

			//リクエストパラメータ
			System.Collections.Generic.Dictionary<string, object> prm = new System.Collections.Generic.Dictionary<string, object> () {
				{ "key", string.Empty }
			};

			//リクエスト発行
			UnityEngine.WWW www = request ("mission/event_ranking_home", prm);

			// Same polling, for mission/event_ranking_home.
			while (!www.isDone) {
				//リクエストのタイムアウトを制御
				Tools.Misc.waitResponce(www, requestTime, 10f);

				yield return 0;
			}

			//結果をディクショナリー変換
			System.Collections.Generic.Dictionary<string, object> res = result (www);

			// Same cast-then-compare as missionArenaHome: a null mst_mission_event gives false.
			mIsMissionEventOpened			= (System.Collections.IDictionary)res ["mst_mission_event"] != null;

			// When false, the event reward and ranking fields keep their previous values. Unlike
			// missionArenaHome, nothing is cleared beforehand and there is no Box update.
			if(mIsMissionEventOpened)
			{
				mPrevMstMissionEventRewards		= (System.Collections.IList)res["prev_mst_mission_event_reward"];
				mPrevMstMissionEventRewardSets	= (System.Collections.IList)res["prev_mst_mission_event_reward_set"];
				mMstMissionEventRewards			= (System.Collections.IList)res["mst_mission_event_reward"];
				mMstMissionEventRewardSets		= (System.Collections.IList)res["mst_mission_event_reward_set"];
				// mission_user is overwritten here only while the event is open; missionStart and
				// missionEnd also write it.
				mMissionUser					= (System.Collections.IDictionary)res["mission_user"];
				mPrevMissionRankings			= (System.Collections.IList)res["prev_mission_ranking"];
				mMissionRankings				= (System.Collections.IList)res["mission_ranking"];
			}
		}

		/// <summary>
		/// ミッションランキング
		/// </summary>
		public System.Collections.IEnumerator missionEventRanking (long mstMissionEventId, long type, long nowPage)
		{
			//リクエスト発行時の時間を計算する
			float requestTime = UnityEngine.Time.time;

			//リクエストパラメータ
			System.Collections.Generic.Dictionary<string, object> prm = new System.Collections.Generic.Dictionary<string, object> () {
				{ "mst_mission_event_id",	mstMissionEventId	},
				{ "type",					type				},
				{ "now_page",				nowPage				}
			};

			//リクエスト発行
			UnityEngine.WWW www = request ("mission/event_ranking", prm);

			// Sends the event id, ranking type and page number, then polls.
			while (!www.isDone) {
				//リクエストのタイムアウトを制御
				Tools.Misc.waitResponce(www, requestTime, 10f);

				yield return 0;
			}

			//結果をディクショナリー変換
			System.Collections.Generic.Dictionary<string, object> res = result (www);

			// This response uses the plural keys mission_rankings and mission_users, where
			// missionArenaRanking reads arena_ranking and arena_user; both fill the same mRankings
			// field.
			mRankings						= (System.Collections.IList)res["mission_rankings"];
			mRankingMissionUsers			= (System.Collections.IList)res["mission_users"];
			mRankingUsers					= (System.Collections.IList)res["user"];
			mRankingCards					= (System.Collections.IList)res["card"];
			// These page bounds overwrite any from an earlier arena ranking request.
			mFirstPage						= (long)res["first_page"];
			mLastPage						= (long)res["last_page"];
		}

		/// <summary>
		/// ミッションエリアオープンステージ
		/// </summary>
		public System.Collections.IEnumerator missionOpenStage (long mstMissionEventStageId)
		{
			//リクエスト発行時の時間を計算する
			float requestTime = UnityEngine.Time.time;

			//リクエストパラメータ
			System.Collections.Generic.Dictionary<string, object> prm = new System.Collections.Generic.Dictionary<string, object> () {
				{ "mst_mission_event_stage_id",	mstMissionEventStageId	}
			};

			//リクエスト発行
			UnityEngine.WWW www = request ("mission/open_stage", prm);

			// Same polling, for mission/open_stage with the event stage id.
			while (!www.isDone) {
				//リクエストのタイムアウトを制御
				Tools.Misc.waitResponce(www, requestTime, 10f);

				yield return 0;
			}

			//結果をディクショナリー変換
			System.Collections.Generic.Dictionary<string, object> res = result (www);

			// The response replaces the whole open history list; nothing is merged.
			mMissionOpenHistories			= (System.Collections.IList)res["mission_open_history"];

			// This response uses the singular keys item and gold, where missionStart and
			// missionEnd read items and gold_amount.
			Item.instance.updateUserDatas (Tools.Misc.recordGather((System.Collections.IList)res["item"], "mst_item_id"), (System.Collections.IList)res["item"]);
			User.instance.setGoldAmount ((long)res["gold"]);
		}
		//===========================================================================
		//==
		//== DATAアクセサ
		//==
		//===========================================================================
		/// <summary>
		/// ユーザーデータを直接セットする。
		/// </summary>
		public void setUserDatas (System.Collections.IList missionStoryStages, System.Collections.IList missionStoryRounds, System.Collections.IList missionEventStages, System.Collections.IList missionEventRounds, System.Collections.IList missionOpenHistories, System.Collections.IList arenaRankings, System.Collections.IDictionary arenaUser)
		{
			// Stores each reference as given. A null is accepted and simply stored, and later
			// merges in missionStart, missionEnd and the update methods then pass that null to
			// recordMerge.
			mMissionStoryStages = missionStoryStages;
			mMissionStoryRounds = missionStoryRounds;
			mMissionEventStages = missionEventStages;
			mMissionEventRounds = missionEventRounds;
			mMissionOpenHistories = missionOpenHistories;
			// The arena ranking list and the arena user come from the same get_user response;
			// missionArenaHome also writes both.
			mArenaRankings		= arenaRankings;
			mArenaUser			= arenaUser;
		}

		/// <summary>
		/// リストを直接アップデートする
		/// </summary>
		public void updateStoryStageDatas(System.Collections.Generic.List<long> mstMissionStoryStageIds, System.Collections.IList missionStoryStages)
		{
			// The ids and records go straight to Tools.Misc.recordMerge with the stage id field
			// name, and the returned list replaces the stored one; the next three methods do the
			// same for their own list and key.
			mMissionStoryStages = Tools.Misc.recordMerge (mstMissionStoryStageIds, mMissionStoryStages, missionStoryStages, "mst_mission_story_stage_id");
		}
		public void updateStoryRoundDatas(System.Collections.Generic.List<long> mstMissionStoryRoundIds, System.Collections.IList missionStoryRounds)
		{
			mMissionStoryRounds = Tools.Misc.recordMerge (mstMissionStoryRoundIds, mMissionStoryRounds, missionStoryRounds, "mst_mission_story_round_id");
		}
		public void updateEventStageDatas(System.Collections.Generic.List<long> mstMissionEventStageIds, System.Collections.IList missionEventStages)
		{
			mMissionEventStages = Tools.Misc.recordMerge (mstMissionEventStageIds, mMissionEventStages, missionEventStages, "mst_mission_event_stage_id");
		}
		public void updateEventRoundDatas(System.Collections.Generic.List<long> mstMissionEventRoundIds, System.Collections.IList missionEventRounds)
		{
			mMissionEventRounds = Tools.Misc.recordMerge (mstMissionEventRoundIds, mMissionEventRounds, missionEventRounds, "mst_mission_event_round_id");
		}

		/// <summary>
		/// マスターデータを直接セットする。
		/// </summary>
		public void setMasterDatas (	System.Collections.IList mstMissionStoryStages, System.Collections.IList mstMissionStoryRounds,
									System.Collections.IList mstMissionEventStages, System.Collections.IList mstMissionEventRounds, System.Collections.IList mstEnemys, System.Collections.IList mstEnemySkills, System.Collections.IList mstEnemySkillLottery,
									System.Collections.IList mstArenas, System.Collections.IList mstArenaGrades,
									System.Collections.IList mstMissionDropItems, System.Collections.IList mstEnemyMessages, System.Collections.IList mstEnemyMessageConditions, System.Collections.IList mstMissionEvents)
		{
			// Replaces all thirteen master references at once. Nothing is merged, so any earlier
			// master list is dropped.
			mMstMissionStoryStages	= mstMissionStoryStages;
			mMstMissionStoryRounds	= mstMissionStoryRounds;
			mMstMissionEventStages	= mstMissionEventStages;
			mMstMissionEventRounds	= mstMissionEventRounds;
			mMstEnemys				= mstEnemys;
			mMstEnemySkills			= mstEnemySkills;
			mMstEnemySkillLottery	= mstEnemySkillLottery;

			mMstArenas				= mstArenas;
			// missionArenaHome also writes mMstArenaGrades, so this value lasts only until the
			// next open arena home response.
			mMstArenaGrades			= mstArenaGrades;
			// The drop items parameter goes to the All list; the per-play list comes from
			// missionStart.
			mMstMissionDropItemsAll	= mstMissionDropItems;
			mMstEnemyMessages		= mstEnemyMessages;
			mMstEnemyMessageConditions= mstEnemyMessageConditions;
			mMstMissionEvents		= mstMissionEvents;
		}

		/// <summary>
		/// ユーザーデータを初期化する。
		/// </summary>
		public void resetUserDatas ()
		{
			// Only the four stage and round progress lists are cleared; open histories, arena data
			// and per-play state remain.
			mMissionStoryStages = null;
			mMissionStoryRounds = null;
			mMissionEventStages = null;
			mMissionEventRounds = null;
		}

		//===========================================================================
		//==
		//== プロパティアクセサ。
		//==
		//===========================================================================

		/// <summary>
		/// フレンズリスト
		/// </summary>
		public System.Collections.IList getFriendUsers ()
		{
			// Null until a missionFriend response has been handled.
			return mFriendUsers;
		}

		/// <summary>
		/// フレンズリストのカード
		/// </summary>
		public System.Collections.IList getFriendCards ()
		{
			return mFriendCards;
		}

		/// <summary>
		/// ミッションタイプ
		/// </summary>
		public long getMissionType ()
		{
			// Zero until missionStart has stored a type, and zero matches none of the MISSION_TYPE
			// values.
			return mMissionType;
		}

		/// <summary>
		/// プレイ中のステージ
		/// </summary>
		public System.Collections.IDictionary getNowPlayMissionStage ()
		{
			// Returns the stored reference, the same object that missionStart also passed to
			// recordMerge.
			return mNowPlayMissionStage;
		}

		/// <summary>
		/// プレイ中のラウンド
		/// </summary>
		public System.Collections.IDictionary getNowPlayMissionRound ()
		{
			return mNowPlayMissionRound;
		}

		/// <summary>
		/// ストーリーマスター
		/// </summary>
		public System.Collections.IList getMstMissionStoryStages ()
		{
			return mMstMissionStoryStages;
		}

		/// <summary>
		/// ストーリーマスター
		/// </summary>
		public System.Collections.IList getMstMissionStoryRounds ()
		{
			return mMstMissionStoryRounds;
		}

		/// <summary>
		/// イベントマスター
		/// </summary>
		public System.Collections.IList getMstMissionEventStages ()
		{
			return mMstMissionEventStages;
		}

		/// <summary>
		/// イベントマスター
		/// </summary>
		public System.Collections.IList getMstMissionEventRounds ()
		{
			return mMstMissionEventRounds;
		}

		/// <summary>
		/// 敵
		/// </summary>
		public System.Collections.IList getMstEnemys ()
		{
			return mMstEnemys;
		}

		/// <summary>
		/// 敵の技
		/// </summary>
		public System.Collections.IList getMstEnemySkills ()
		{
			return mMstEnemySkills;
		}

		/// <summary>
		/// コロシアム
		/// </summary>
		public System.Collections.IList getMstArenas ()
		{
			return mMstArenas;
		}

		/// <summary>
		/// コロシアムOpenedフラグ
		/// </summary>
		public bool getIsArenaOpened()
		{
			// Reflects only the latest missionArenaHome call and is false before the first one.
			return mIsArenaOpened;
		}

		/// <summary>
		/// コロシアムポイントマスター
		/// </summary>
		public System.Collections.IList getMstArenaPoints ()
		{
			return mMstArenaPoints;
		}

		/// <summary>
		/// コロシアムグレードマスター
		/// </summary>
		public System.Collections.IList getMstArenaGrades ()
		{
			return mMstArenaGrades;
		}

		/// <summary>
		/// コロシアム前回排名報酬とその報酬セットマスター
		/// </summary>
		public System.Collections.IList getPrevMstArenaRewards ()
		{
			return mPrevMstArenaRewards;
		}
		public System.Collections.IList getPrevMstArenaRewardSets ()
		{
			return mPrevMstArenaRewardSets;
		}

		/// <summary>
		/// コロシアム排名報酬とその報酬セットマスター
		/// </summary>
		public System.Collections.IList getMstArenaRewards ()
		{
			return mMstArenaRewards;
		}
		public System.Collections.IList getMstArenaRewardSets ()
		{
			return mMstArenaRewardSets;
		}

		/// <summary>
		/// コロシアムユーザ
		/// </summary>
		public System.Collections.IDictionary getArenaUser ()
		{
			return mArenaUser;
		}

		/// <summary>
		/// コロシアム対戦記録
		/// </summary>
		public System.Collections.IList getArenaHistorys ()
		{
			return mArenaHistorys;
		}

		/// <summary>
		/// コロシアム獲得ポイント
		/// </summary>
		public long getGainArenaPoint ()
		{
			return mGainArenaPoint;
		}

		/// <summary>
		/// コロシアム勝利ポイントボーナス
		/// </summary>
		public long getArenaPointBonusWin ()
		{
			return mArenaPointBonusWin;
		}

		/// <summary>
		/// コロシアムコンボボーナスのポイント
		/// </summary>
		public long getArenaPointBonusCombo()
		{
			return mArenaPointBonusCombo;
		}

		/// <summary>
		/// コロシアムダメージボーナスのポイント
		/// </summary>
		public long getArenaPointBonusDamage()
		{
			return mArenaPointBonusDamage;
		}

		/// <summary>
		/// コロシアムバトルパーフェクトボーナスのポイント
		/// </summary>
		public long getArenaPointBonusPerfect()
		{
			return mArenaPointBonusPerfect;
		}

		/// <summary>
		/// コロシアム連勝数
		/// </summary>
		public long getTotalWinCount ()
		{
			return mTotalWinCount;
		}

		/// <summary>
		/// コロシアムランキグレード報酬
		/// </summary>
		public System.Collections.IList getArenaGradeRewards ()
		{
			return mArenaGradeRewards;
		}

		/// <summary>
		/// コロシアム前回排名
		/// </summary>
		public System.Collections.IList getPrevArenaRankings ()
		{
			return mPrevArenaRankings;
		}

		/// <summary>
		/// コロシアム自分の排名
		/// </summary>
		public System.Collections.IDictionary getArenaRanking ()
		{
			return null;
		}

		/// <summary>
		/// コロシアム他者の排名リスト
		/// </summary>
		public System.Collections.IList getArenaRankings ()
		{
			return mArenaRankings;
		}


		/// <summary>
		/// ランキング排名リスト
		/// </summary>
		public System.Collections.IList getRankings ()
		{
			// Holds arena or event rankings, depending on which ranking request completed last.
			return mRankings;
		}

		/// <summary>
		/// ランキンググUser
		/// </summary>
		public System.Collections.IList getRankingArenaUsers ()
		{
			return mRankingArenaUsers;
		}

		/// <summary>
		/// ランキングミッションUser
		/// </summary>
		public System.Collections.IList getRankingMissionUsers ()
		{
			return mRankingMissionUsers;
		}

		/// <summary>
		/// ランキンググCard
		/// </summary>
		public System.Collections.IList getRankingCards ()
		{
			return mRankingCards;
		}

		/// <summary>
		/// ランキングUser
		/// </summary>
		public System.Collections.IList getRankingUsers ()
		{
			return mRankingUsers;
		}

		/// <summary>
		/// ランキング初ページ
		/// </summary>
		public long getFirstPage ()
		{
			return mFirstPage;
		}

		/// <summary>
		/// ランキング最終ページ
		/// </summary>
		public long getLastPage ()
		{
			return mLastPage;
		}

		/// <summary>
		/// ミッションランキング前回排名
		/// </summary>
		public System.Collections.IList getPrevMissionRankings ()
		{
			return mPrevMissionRankings;
		}

		/// <summary>
		/// ミッションランキングリスト
		/// </summary>
		public System.Collections.IList getMissionRankings ()
		{
			return mMissionRankings;
		}

		/// <summary>
		/// イベントマスター
		/// </summary>
		public System.Collections.IList getMstMissionEvents ()
		{
			return mMstMissionEvents;
		}

		/// <summary>
		/// ミッションランキングOpenedフラグ
		/// </summary>
		public bool getIsMissionEventOpened()
		{
			// False until missionEventRankingHome finds a non-null mst_mission_event.
			return mIsMissionEventOpened;
		}

		/// <summary>
		/// ミッション前回排名報酬とその報酬セットマスター
		/// </summary>
		public System.Collections.IList getPrevMstMissionEventRewards ()
		{
			return mPrevMstMissionEventRewards;
		}
		public System.Collections.IList getPrevMstMissionEventRewardSets ()
		{
			return mPrevMstMissionEventRewardSets;
		}

		/// <summary>
		/// ミッションランキング報酬とその報酬セットマスター
		/// </summary>
		public System.Collections.IList getMstMissionEventRewards ()
		{
			return mMstMissionEventRewards;
		}
		public System.Collections.IList getMstMissionEventRewardSets ()
		{
			return mMstMissionEventRewardSets;
		}

		/// <summary>
		/// ミッションランキングユーザ
		/// </summary>
		public System.Collections.IDictionary getMissionUser ()
		{
			return mMissionUser;
		}

		/// <summary>
		/// ミッションランキング獲得ポイント
		/// </summary>
		public long getGainMissionRankingPoint ()
		{
			return mGainMissionRankingPoint;
		}

		/// <summary>
		/// ランキングのスコア
		/// </summary>
		public long getMissionRankingScore ()
		{
			return mMissionRankingScore;
		}

		/// <summary>
		/// ランキングのコンボ
		/// </summary>
		public long getMissionRankingCombo ()
		{
			return mMissionRankingCombo;
		}

		/// <summary>
		/// ランキングのダメージ
		/// </summary>
		public long getMissionRankingDamage ()
		{
			return mMissionRankingDamage;
		}

		/// <summary>
		/// チュートリアルシナリオ
		/// </summary>
		public System.Collections.IList getMstTutorialScenarios()
		{
			return mMstTutorialScenarios;
		}

		/// <summary>
		/// 自分のStoryStage
		/// </summary>
		public System.Collections.IList getMissionStoryStages ()
		{
			return mMissionStoryStages;
		}

		/// <summary>
		/// 自分のStoryRound
		/// </summary>
		public System.Collections.IList getMissionStoryRounds ()
		{
			return mMissionStoryRounds;
		}

		/// <summary>
		/// 自分のEventStage
		/// </summary>
		public System.Collections.IList getMissionEventStages ()
		{
			return mMissionEventStages;
		}

		/// <summary>
		/// 自分のEventRound
		/// </summary>
		public System.Collections.IList getMissionEventRounds ()
		{
			return mMissionEventRounds;
		}

		/// <summary>
		/// 自分のHistory
		/// </summary>
		public System.Collections.IList getMissionOpenHistories ()
		{
			return mMissionOpenHistories;
		}

		/// <summary>
		/// 難易度調整済みファイター
		/// </summary>
		public System.Collections.IDictionary getMaskedFighter ()
		{
			return mMaskedFighter;
		}

		/// <summary>
		/// 難易度調整済みカード
		/// </summary>
		public System.Collections.IDictionary getMaskedCard (int slotId)
		{
			// Slot numbers start at 1: slotId 1 reads index 0 (masked_card1) and 6 reads index 5.
			// A slotId of 0 or 7 falls outside the six entries, and before any missionStart the
			// list is null.
			return (System.Collections.IDictionary)mMaskedCards [slotId - 1];
		}

		/// <summary>
		/// 難易度調整済み敵
		/// </summary>
		public System.Collections.IDictionary getMaskedMstEnemy ()
		{
			return mMaskedMstEnemy;
		}

		/// <summary>
		/// 難易度調整済み敵の技
		/// </summary>
		public System.Collections.IList getMaskedMstEnemySkills ()
		{
			return mMaskedMstEnemySkills;
		}

		/// <summary>
		/// 敵の追加
		/// </summary>
		public System.Collections.IList getAdditionalMstEnemys ()
		{
			return mAdditionalMstEnemys;
		}

		/// <summary>
		/// 敵技の追加
		/// </summary>
		public System.Collections.IList getAdditionalMstEnemySkills ()
		{
			return mAdditionalMstEnemySkills;
		}
		public System.Collections.IDictionary getAdditionalMstEnemySkill ( long mstEnemySkillId )
		{
			// Searches the per-play additional skills, not the master skill list, by
			// mst_enemy_skill_id through Tools.Misc.recordSearch.
			return Tools.Misc.recordSearch (mAdditionalMstEnemySkills, "mst_enemy_skill_id", mstEnemySkillId);
		}

		/// <summary>
		/// 追加敵の技抽選
		/// </summary>
		public System.Collections.IList getAdditionalMstEnemySkillLotterys (long mstEnemyId)
		{
			// Filters the additional lotteries by mst_enemy_id with recordSearches and returns a
			// list rather than one record.
			return Tools.Misc.recordSearches (mAdditionalMstEnemySkillLotterys, "mst_enemy_id", mstEnemyId);
		}

		/// <summary>
		/// フレンド
		/// </summary>
		public System.Collections.IDictionary getSelectUser ()
		{
			return mSelectUser;
		}

		/// <summary>
		/// フレンド
		/// </summary>
		public bool getIsFriend ()
		{
			// Only exactly 1 counts as a friend; 0, 2 or any other number yields false.
			return mIsFriend == 1;
		}

		/// <summary>
		/// 敵のスキル抽選済み
		/// </summary>
		public System.Collections.IList getMstEnemySkillLotterys ()
		{
			// Per-play lotteries from the start response; getMstEnemySkillLotteryScene below
			// returns the master table instead.
			return mMstEnemySkillLotterys;
		}

		/// <summary>
		/// 敵のスキル抽選マスター
		/// </summary>
		public System.Collections.IList getMstEnemySkillLotteryScene ()
		{
			return mMstEnemySkillLottery;
		}

		/// <summary>
		/// ドロップアイテムリスト
		/// </summary>
		public System.Collections.IList getMstMissionDropItems ()
		{
			return mMstMissionDropItems;
		}

		/// <summary>
		/// ドロップアイテムリスト全部
		/// </summary>
		public System.Collections.IList getMstMissionDropItemsAll()
		{
			return mMstMissionDropItemsAll;
		}

		/// <summary>
		/// 発生した刹那
		/// </summary>
		public System.Collections.IList getServerTwinkles ()
		{
			return mServerTwinkles;
		}

		/// <summary>
		/// Puzzleの指定色
		/// </summary>
		public System.Collections.IList getFixedPuzzleColors ()
		{
			// Null stands for no fixed puzzle. The value under color is cast to IList as returned,
			// so it may itself be null.
			if(mFixedPuzzle == null)
			{
				return null;
			}
			return (System.Collections.IList)mFixedPuzzle["color"];
		}

		/// <summary>
		/// Puzzleの指定レベル
		/// </summary>
		public System.Collections.IList getFixedPuzzleLevels ()
		{
			if(mFixedPuzzle == null)
			{
				return null;
			}
			return (System.Collections.IList)mFixedPuzzle["level"];
		}


		/// <summary>
		/// 指定色か通常色
		/// </summary>
		public Game.Tile.Types generateFixedPuzzleDropColor (int x, int index)
		{
			// EMPTY is returned when there is no fixed puzzle, and also when the column has no
			// list.
			if(mFixedPuzzle == null)
			{
				return Game.Tile.Types.EMPTY;
			}
			// The key is built from the column argument; for example, x = 2 looks up drop_color2.
			System.Collections.IList targetList = (System.Collections.IList)mFixedPuzzle["drop_color" + x];
			if(targetList == null)
			{
				return Game.Tile.Types.EMPTY;
			}
			// The index wraps with the remainder: with a four-entry list, index 9 reads entry 1 (9
			// % 4). An empty list makes the remainder divide by zero and throw, and a negative
			// index gives a negative remainder. Entries are boxed longs, so each is unboxed as
			// long before narrowing to int and the tile enum.
			return (Game.Tile.Types)(int)(long)targetList[index % targetList.Count];
		}

		/// <summary>
		/// 指定レベルか通常レベル
		/// </summary>
		public int generateFixedPuzzleDropLevel(int x, int index)
		{
			// Returns -1 when there is no fixed puzzle or no list for the column, matching the
			// EMPTY cases of the color method.
			if(mFixedPuzzle == null)
			{
				return -1;
			}
			System.Collections.IList targetList = (System.Collections.IList)mFixedPuzzle["drop_level" + x];
			if(targetList == null)
			{
				return -1;
			}
			// Wraps the same way as the color method: drop_level0 with three entries and index 7
			// returns entry 1.
			return  (int)(long)targetList[index % targetList.Count];
		}

		/// <summary>
		/// 勝利
		/// </summary>
		public bool getIsWin ()
		{
			// As with the other result flags, only a stored 1 reads as true; before any missionEnd
			// the field is 0, so this returns false.
			return mIsWin == 1;
		}

		/// <summary>
		/// ハイスコア
		/// </summary>
		public bool getIsScoreTarget ()
		{
			return mIsScoreTarget == 1;
		}

		/// <summary>
		/// クリア
		/// </summary>
		public bool getIsClear ()
		{
			return mIsClear == 1;
		}

		/// <summary>
		/// 評価
		/// </summary>
		public long getValuate ()
		{
			// Returned as the raw number from the end response, with no mapping.
			return mValuate;
		}

		/// <summary>
		/// 制覇
		/// </summary>
		public bool getIsComplete ()
		{
			return mIsComplete == 1;
		}

		/// <summary>
		/// ノルマクリアの達成条件
		/// </summary>
		public System.Collections.IList getMstMissionAchievementItemClears ()
		{
			return mMstMissionAchievementItemClears;
		}

		/// <summary>
		/// ノルマ制覇の達成条件
		/// </summary>
		public System.Collections.IList getMstMissionAchievementItemCompletes ()
		{
			return mMstMissionAchievementItemCompletes;
		}

		/// <summary>
		/// ミッションごとのドロップアイテム
		/// </summary>
		public System.Collections.IList getMissionItems ()
		{
			return mMissionItems;
		}

		/// <summary>
		/// 今回のドロップアイテム
		/// </summary>
		public System.Collections.IList getDropItems ()
		{
			return mDropItems;
		}

		/// <summary>
		/// 刹那で得たカード
		/// </summary>
		public System.Collections.IList getTwinkleCardIds ()
		{
			return mTwinkleCardIds;
		}

		/// <summary>
		/// 図鑑
		/// </summary>
		public System.Collections.IList getBooks()
		{
			return mBooks;
		}


		/// <summary>
		/// 編成ボーナス
		/// </summary>
		public System.Collections.IList getDeckBonuses ()
		{
			return mDeckBonuses;
		}

		/// <summary>
		/// 敵のメッセージ条件
		/// </summary>
		public System.Collections.IList getMstEnemyMessageConditions (long mstEnemyId)
		{
			// Returns every condition record for the enemy through recordSearches, while
			// getMstEnemyMessages fetches a single message by its id.
			return Tools.Misc.recordSearches (mMstEnemyMessageConditions, "mst_enemy_id", mstEnemyId);
		}

		/// <summary>
		/// 敵のメッセージ
		/// </summary>
		public System.Collections.IDictionary getMstEnemyMessages (long mstEnemyMessageId)
		{
			return Tools.Misc.recordSearch (mMstEnemyMessages, "mst_enemy_message_id", mstEnemyMessageId);
		}

		//===========================================================================
		//==
		//== 便利メソッド
		//==
		//===========================================================================
		/// <summary>
		/// SPアイテムを使用したか
		/// </summary>
		public bool isUseSp (long mstItemId)
		{
			// Contains compares against the six ids stored by missionStart. Before any start the
			// list is null, and this call throws NullReferenceException.
			return mUseSpItems.Contains (mstItemId);
		}

		//===========================================================================
		//==
		//== タスクリンカーファクトリ
		//==
		//===========================================================================
		//---------------------------------------------------------------------------
		/// <summary>
		/// マスターデータ取得
		/// </summary>
		public System.Collections.IEnumerator reqMaster (System.Action<System.TaskLinker> completeEvent = null)
		{
			// GetCurrentMethod names this method itself, because it contains no yield and runs at
			// once. missionGetMaster() only creates the enumerator, so the request is sent only
			// when the returned linker steps it.
			string thisMethodName = System.Reflection.MethodBase.GetCurrentMethod().Name;

			//---
			//タスク化する為のリンカ。
			System.TaskLinker tl = taskLinker (thisMethodName, completeEvent);

			//---
			//タスクリンクリストへの項目追加
			tl.addTask (missionGetMaster ());

			//---
			return (tl);
		}

		//---------------------------------------------------------------------------
		/// <summary>
		/// ユーザーデータ取得
		/// </summary>
		public System.Collections.IEnumerator reqUser (System.Collections.Generic.List<long> mstItemIds, System.Action<System.TaskLinker> completeEvent = null)
		{
			// Queues missionGetUser under the name reqUser; completeEvent is passed to taskLinker
			// unchanged.
			string thisMethodName = System.Reflection.MethodBase.GetCurrentMethod().Name;

			//---
			//タスク化する為のリンカ。
			System.TaskLinker tl = taskLinker (thisMethodName, completeEvent);

			//---
			//タスクリンクリストへの項目追加
			tl.addTask (missionGetUser ());

			//---
			return (tl);
		}

		//---------------------------------------------------------------------------
		/// <summary>
		/// フレンド
		/// </summary>
		public System.Collections.IEnumerator reqFriend (System.Action<System.TaskLinker> completeEvent = null)
		{
			// Queues missionFriend; the friend getters stay null until the linker has run it.
			string thisMethodName = System.Reflection.MethodBase.GetCurrentMethod().Name;

			//---
			//タスク化する為のリンカ。
			System.TaskLinker tl = taskLinker (thisMethodName, completeEvent);

			//---
			//タスクリンクリストへの項目追加
			tl.addTask (missionFriend ());

			//---
			return (tl);
		}

		/// <summary>
		/// ミッション開始
		/// </summary>
		public System.Collections.IEnumerator reqStart (long missionType, long missionRoundId, long mstFighterId, long deckId, long selectUserId,
														long spItem1, long spItem2, long spItem3, long spItem4, long spItem5, long spItem6, System.Action<System.TaskLinker> completeEvent = null)
		{
			// All eleven values are captured into the missionStart enumerator now, but they are
			// sent only when it is stepped.
			string thisMethodName = System.Reflection.MethodBase.GetCurrentMethod().Name;

			//---
			//タスク化する為のリンカ。
			System.TaskLinker tl = taskLinker (thisMethodName, completeEvent);

			//---
			//タスクリンクリストへの項目追加
			tl.addTask (missionStart (missionType, missionRoundId, mstFighterId, deckId, selectUserId, spItem1, spItem2, spItem3, spItem4, spItem5, spItem6));

			//---
			return (tl);
		}

		//---------------------------------------------------------------------------
		/// <summary>
		/// ミッション終了
		/// </summary>
		public System.Collections.IEnumerator reqEnd (long userHp, long enemyHp, long score, long attackTurn, long totalTurn, long spirits, long comboCount, long maxDamage, bool isUniqueTarget,
													  System.Collections.Generic.List<long> twinkleFlags,
													  System.Collections.Generic.List<long> dropItemFlags,
													  System.Collections.IList useItemInfos,
													  System.Action<System.TaskLinker> completeEvent = null)
		{
			// The lists passed in are captured by reference, and missionEnd puts them into its
			// parameters only when stepped, so any change made to them before then is what gets
			// sent.
			string thisMethodName = System.Reflection.MethodBase.GetCurrentMethod().Name;

			//---
			//タスク化する為のリンカ。
			System.TaskLinker tl = taskLinker (thisMethodName, completeEvent);

			//---
			//タスクリンクリストへの項目追加
			tl.addTask (missionEnd (userHp, enemyHp, score, attackTurn, totalTurn, spirits, comboCount, maxDamage, isUniqueTarget, twinkleFlags, dropItemFlags, useItemInfos));

			//---
			return (tl);
		}

		//---------------------------------------------------------------------------
		/// <summary>
		/// ミッションコンティニュー
		/// </summary>
		public System.Collections.IEnumerator reqContinue (System.Action<System.TaskLinker> completeEvent = null)
		{
			// Queues missionContinue, which reads mMissionPlayProgressId when it is stepped, not
			// now.
			string thisMethodName = System.Reflection.MethodBase.GetCurrentMethod().Name;

			//---
			//タスク化する為のリンカ。
			System.TaskLinker tl = taskLinker (thisMethodName, completeEvent);

			//---
			//タスクリンクリストへの項目追加
			tl.addTask (missionContinue ());

			//---
			return (tl);
		}

		//---------------------------------------------------------------------------
		/// <summary>
		/// ステージ開放
		/// </summary>
		public System.Collections.IEnumerator reqOpenStage (long mstMissionEventStageId, System.Action<System.TaskLinker> completeEvent = null)
		{
			// Queues missionOpenStage for the given event stage id.
			string thisMethodName = System.Reflection.MethodBase.GetCurrentMethod().Name;

			//---
			//タスク化する為のリンカ。
			System.TaskLinker tl = taskLinker (thisMethodName, completeEvent);

			//---
			//タスクリンクリストへの項目追加
			tl.addTask (missionOpenStage (mstMissionEventStageId));

			//---
			return (tl);
		}

		//---------------------------------------------------------------------------
		/// <summary>
		/// コロシアムトップ
		/// </summary>
		public System.Collections.IEnumerator reqArenaHome (System.Action<System.TaskLinker> completeEvent = null)
		{
			// Queues missionArenaHome; the arena fields change only after it completes.
			string thisMethodName = System.Reflection.MethodBase.GetCurrentMethod().Name;

			//---
			//タスク化する為のリンカ。
			System.TaskLinker tl = taskLinker (thisMethodName, completeEvent);

			//---
			//タスクリンクリストへの項目追加
			tl.addTask (missionArenaHome ());

			//---
			return (tl);
		}

		//---------------------------------------------------------------------------
		/// <summary>
		/// コロシアムランキング
		/// </summary>
		public System.Collections.IEnumerator reqArenaRanking (long mstArenaId, long type, long nowPage, System.Action<System.TaskLinker> completeEvent = null)
		{
			// Queues missionArenaRanking with the same three values.
			string thisMethodName = System.Reflection.MethodBase.GetCurrentMethod().Name;

			//---
			//タスク化する為のリンカ。
			System.TaskLinker tl = taskLinker (thisMethodName, completeEvent);

			//---
			//タスクリンクリストへの項目追加
			tl.addTask (missionArenaRanking (mstArenaId, type, nowPage));

			//---
			return (tl);
		}

		//---------------------------------------------------------------------------
		/// <summary>
		/// ミッションランキングトップ
		/// </summary>
		public System.Collections.IEnumerator reqMissionRankingHome (System.Action<System.TaskLinker> completeEvent = null)
		{
			// Queues missionEventRankingHome, while the linker takes the name of this method
			// rather than the coroutine's.
			string thisMethodName = System.Reflection.MethodBase.GetCurrentMethod().Name;

			//---
			//タスク化する為のリンカ。
			System.TaskLinker tl = taskLinker (thisMethodName, completeEvent);

			//---
			//タスクリンクリストへの項目追加
			tl.addTask (missionEventRankingHome ());

			//---
			return (tl);
		}

		//---------------------------------------------------------------------------
		/// <summary>
		/// ミッションランキング
		/// </summary>
		public System.Collections.IEnumerator reqMissionRanking (long mstMissionEventId, long type, long nowPage, System.Action<System.TaskLinker> completeEvent = null)
		{
			// Queues missionEventRanking, whose results replace the shared ranking fields.
			string thisMethodName = System.Reflection.MethodBase.GetCurrentMethod().Name;

			//---
			//タスク化する為のリンカ。
			System.TaskLinker tl = taskLinker (thisMethodName, completeEvent);

			//---
			//タスクリンクリストへの項目追加
			tl.addTask (missionEventRanking (mstMissionEventId, type, nowPage));

			//---
			return (tl);
		}
	}
}
