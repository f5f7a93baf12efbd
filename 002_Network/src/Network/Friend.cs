using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Ionic.Zlib;

using UnityEngine;

namespace Network
{
	/// <summary>
	/// フレンド関連システムAPI
	/// </summary>
	public class Friend : NetworkTask<Friend>
	{
		/// <summary>
		/// 自分から申請中
		/// </summary>
		public const long STATUS_REQUEST = 1;

		/// <summary>
		/// 承認待ち
		/// </summary>
		public const long STATUS_WAIT = 2;

		/// <summary>
		/// フレンド
		/// </summary>
		public const long STATUS_FRIEND = 3;

		/// <summary>
		/// 削除済
		/// </summary>
		public const long STATUS_DELETE = 4;

		/// <summary>
		/// フレンドリスト(配列)
		/// </summary>
		private IList mFriends;

		/// <summary>
		/// プレーヤーリスト(配列)
		/// </summary>
		private IList mUsers;

		/// <summary>
		/// カードリスト(配列)
		/// </summary>
		private IList mCards;

		/// <summary>
		/// 検索プレーヤー
		/// </summary>
		private IDictionary mFoundUser;

		/// <summary>
		/// 検索プレーヤーカード
		/// </summary>
		private IDictionary mFoundCard;

		/// <summary>
		/// 検索プレーヤーフレンド情報
		/// </summary>
		private IDictionary mFoundFriend;

		/// <summary>
		/// ページ情報
		/// 最初のページ
		/// </summary>
		private long mFirstPage;

		/// <summary>
		/// 最後のページ
		/// </summary>
		private long mLastPage;

		/// <summary>
		/// 合計件数
		/// </summary>
		private long mTotal;

		/// <summary>
		/// アリーナプレイヤー(配列)
		/// </summary>
		private IList mArenaUsers;

		/// <summary>
		/// アリーナランキング(配列)
		/// </summary>
		private IList mArenaRankings;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public Friend()
		{
		}

		/// <summary>
		/// フレンド一覧取得(コルーチン)
		/// </summary>
		/// <param name="friendStatus">ステータス</param>
		/// <param name="listType">一覧タイプ</param>
		/// <param name="nowPage">取得するページ数</param>
		/// <returns>IEnumerator</returns>
		public IEnumerator friendList(long friendStatus, long listType, long nowPage)
		{
			// One call replaces the whole page at once: friends, users, cards, the paging numbers
			// and the arena lists. The getters therefore always describe the last page fetched.
			float requestTime = Time.time;
			Dictionary<string, object> prm = new Dictionary<string, object> {
				{"friend_status"	, friendStatus},
				{"list_type"		, listType},
				{"now_page"			, nowPage},
			};
			WWW www = request("friend/list" ,prm);
			while (!www.isDone) {
				Tools.Misc.waitResponce(www, requestTime, 10f);
				yield return 0;
			}
			Dictionary<string, object> res = result(www);
			mFriends = (IList)res["friend"];
			mUsers = (IList)res["user"];
			mCards = (IList)res["card"];
			// The paging and total values are cast to long, so the JSON decoder must deliver them
			// as long. A value decoded as int or double would make the cast throw.
			mFirstPage = (long)res["first_page"];
			mLastPage = (long)res["last_page"];
			mTotal = (long)res["total"];
			// The arena rankings and arena users come from the same friend/list response and are
			// overwritten on every page fetch.
			mArenaRankings = (IList)res["arena_rankings"];
			mArenaUsers = (IList)res["arena_users"];
		}

		/// <summary>
		/// フレンド承認確認(コルーチン)
		/// </summary>
		/// <returns>IEnumerator</returns>
		public IEnumerator friendConfirm()
		{
			float requestTime = Time.time;
			Dictionary<string, object> prm = new Dictionary<string, object> {{"key",string.Empty}};
			WWW www = request("friend/confirm" ,prm);
			while (!www.isDone) {
				Tools.Misc.waitResponce(www, requestTime, 10f);
				yield return 0;
			}
			Dictionary<string, object> res = result(www);
		}

		/// <summary>
		/// フレンド申請(コルーチン)
		/// </summary>
		/// <param name="friendUserId">フレンドユーザID</param>
		/// <returns>IEnumerator</returns>
		public IEnumerator friendRequest(long friendUserId)
		{
			float requestTime = Time.time;
			Dictionary<string, object> prm = new Dictionary<string, object> {{"friend_user_id", friendUserId}};
			WWW www = request("friend/request" ,prm);
			while (!www.isDone) {
				Tools.Misc.waitResponce(www, requestTime, 10f);
				yield return 0;
			}
			// A request stores nothing locally, because the new pending entry shows up only on the
			// next list fetch.
			Dictionary<string, object> res = result(www);
		}

		/// <summary>
		/// フレンド承認(コルーチン)
		/// </summary>
		/// <param name="friendUserId">フレンドユーザID</param>
		/// <returns>IEnumerator</returns>
		public IEnumerator friendAccept(long friendUserId)
		{
			float requestTime = Time.time;
			Dictionary<string, object> prm = new Dictionary<string, object> {{"friend_user_id", friendUserId}};
			WWW www = request("friend/accept" ,prm);
			while (!www.isDone) {
				Tools.Misc.waitResponce(www, requestTime, 10f);
				yield return 0;
			}
			Dictionary<string, object> res = result(www);
			// Once accepted, the entry is removed from the cached page, since it no longer belongs
			// in the pending list being shown. Removal is by friend_user_id.
			Tools.Misc.recordDelete(mFriends, "friend_user_id", new List<long>(new long[]{friendUserId}));
		}

		/// <summary>
		/// フレンド拒否(コルーチン)
		/// </summary>
		/// <param name="friendUserId">フレンドユーザID</param>
		/// <returns>IEnumerator</returns>
		public IEnumerator friendDelete(long friendUserId)
		{
			float requestTime = Time.time;
			Dictionary<string, object> prm = new Dictionary<string, object> {{"friend_user_id", friendUserId}};
			WWW www = request("friend/delete" ,prm);
			while (!www.isDone) {
				Tools.Misc.waitResponce(www, requestTime, 10f);
				yield return 0;
			}
			Dictionary<string, object> res = result(www);
			// Deleting or rejecting removes the entry from the cached page in place. The paging
			// and total values are not adjusted until the list is fetched again.
			Tools.Misc.recordDelete(mFriends, "friend_user_id", new List<long>(new long[]{friendUserId}));
		}

		/// <summary>
		/// フレンド検索(コルーチン)
		/// </summary>
		/// <param name="userPublicId">プレイヤー公開ID</param>
		/// <returns>IEnumerator</returns>
		public IEnumerator friendSearch(string userPublicId)
		{
			float requestTime = Time.time;
			Dictionary<string, object> prm = new Dictionary<string, object> {{"user_public_id", userPublicId}};
			WWW www = request("friend/search" ,prm);
			while (!www.isDone) {
				Tools.Misc.waitResponce(www, requestTime, 10f);
				yield return 0;
			}
			Dictionary<string, object> res = result(www);
			// All three search results are overwritten together, so a search that finds nothing
			// leaves whatever the server returns in these keys, possibly null, rather than the
			// previous result.
			mFoundUser = (IDictionary)res["found_user"];
			mFoundCard = (IDictionary)res["found_user_card"];
			mFoundFriend = (IDictionary)res["found_friend"];
		}

		/// <summary>
		/// フレンドリスト取得
		/// </summary>
		/// <returns>フレンドリスト</returns>
		public IList getFriends()
		{
			return mFriends;
		}

		/// <summary>
		/// プレイヤーリスト取得
		/// </summary>
		/// <returns>プレイヤーリスト</returns>
		public IList getUsers()
		{
			return mUsers;
		}

		/// <summary>
		/// カードリスト取得
		/// </summary>
		/// <returns>カードリスト</returns>
		public IList getCards()
		{
			return mCards;
		}

		/// <summary>
		/// プレイヤー検索
		/// </summary>
		/// <returns>プレイヤー検索</returns>
		public IDictionary getFoundUser()
		{
			return mFoundUser;
		}

		/// <summary>
		/// プレイヤーカード検索
		/// </summary>
		/// <returns>プレイヤーカード</returns>
		public IDictionary getFoundCard()
		{
			return mFoundCard;
		}

		/// <summary>
		/// 検索プレイヤーフレンド情報取得
		/// </summary>
		/// <returns>フレンド情報</returns>
		public IDictionary getFoundFriend()
		{
			return mFoundFriend;
		}

		/// <summary>
		/// 最初のページ取得
		/// </summary>
		/// <returns>最初のページ</returns>
		public long getFirstPage()
		{
			return mFirstPage;
		}

		/// <summary>
		/// 最後のページ取得
		/// </summary>
		/// <returns>最後のページ</returns>
		public long getLastPage()
		{
			return mLastPage;
		}

		/// <summary>
		/// 合計件数取得
		/// </summary>
		/// <returns>合計件数</returns>
		public long getTotal()
		{
			return mTotal;
		}

		/// <summary>
		/// アリーナプレイヤーリスト取得
		/// </summary>
		/// <returns>アリーナプレイヤーリスト</returns>
		public IList getArenaUsers()
		{
			return mArenaUsers;
		}

		/// <summary>
		/// アリーナランキングリスト取得
		/// </summary>
		/// <returns>アリーナランキングリスト</returns>
		public IList getArenaRankings()
		{
			return mArenaRankings;
		}

		///////////////////////////////////////////////////////////////////////////
		//@req コルーチン関数
		///////////////////////////////////////////////////////////////////////////

		/// <summary>
		/// フレンド一覧取得リクエストルーチン
		/// </summary>
		/// <param name="friendStatus">ステータス</param>
		/// <param name="listType">一覧タイプ</param>
		/// <param name="nowPage">取得するページ番号</param>
		/// <param name="completeEvent">終了時のイベントハンドラ</param>
		/// <returns>IEnumerator</returns>
		public IEnumerator reqList(long friendStatus, long listType, long nowPage, Action<TaskLinker> completeEvent = null)
		{
			string methodName = MethodBase.GetCurrentMethod().Name;
			TaskLinker tasks = taskLinker(methodName, completeEvent);
			
			// タスクの追加
			tasks.addTask(friendList(friendStatus, listType, nowPage));
			
			return tasks;
		}

		/// <summary>
		/// フレンド承認確認リクエストルーチン
		/// </summary>
		/// <param name="completeEvent">終了時のイベントハンドラ</param>
		/// <returns>IEnumerator</returns>
		public IEnumerator reqConfirm(Action<TaskLinker> completeEvent = null)
		{
			string methodName = MethodBase.GetCurrentMethod().Name;
			TaskLinker tasks = taskLinker(methodName, completeEvent);
			
			// タスクの追加
			tasks.addTask(friendConfirm());
			
			return tasks;
		}

		/// <summary>
		/// フレンド申請リクエストルーチン
		/// </summary>
		/// <param name="friendUserId">フレンドユーザID</param>
		/// <param name="completeEvent">終了時のイベントハンドラ</param>
		/// <returns>IEnumerator</returns>
		public IEnumerator reqRequest(long friendUserId, Action<TaskLinker> completeEvent = null)
		{
			string methodName = MethodBase.GetCurrentMethod().Name;
			TaskLinker tasks = taskLinker(methodName, completeEvent);
			
			// タスクの追加
			tasks.addTask(friendRequest(friendUserId));
			
			return tasks;
		}

		/// <summary>
		/// フレンド承認リクエストルーチン
		/// </summary>
		/// <param name="friendUserId">フレンドユーザID</param>
		/// <param name="completeEvent">終了時のイベントハンドラ</param>
		/// <returns>IEnumerator</returns>
		public IEnumerator reqAccept(long friendUserId, Action<TaskLinker> completeEvent = null)
		{
			string methodName = MethodBase.GetCurrentMethod().Name;
			TaskLinker tasks = taskLinker(methodName, completeEvent);
			
			// タスクの追加
			tasks.addTask(friendAccept(friendUserId));
			
			return tasks;
		}

		/// <summary>
		/// フレンド拒否リクエストルーチン
		/// </summary>
		/// <param name="friendUserId">フレンドユーザID</param>
		/// <param name="completeEvent">終了時のイベントハンドラ</param>
		/// <returns>IEnumerator</returns>
		public IEnumerator reqDelete(long friendUserId, Action<TaskLinker> completeEvent = null)
		{
			string methodName = MethodBase.GetCurrentMethod().Name;
			TaskLinker tasks = taskLinker(methodName, completeEvent);
			
			// タスクの追加
			tasks.addTask(friendDelete(friendUserId));
			
			return tasks;
		}

		/// <summary>
		/// フレンド検索リクエストルーチン
		/// </summary>
		/// <param name="userPublicId">プレイヤー公開ID</param>
		/// <param name="completeEvent">終了時のイベントハンドラ</param>
		/// <returns>IEnumerator</returns>
		public IEnumerator reqSearch(string userPublicId, Action<TaskLinker> completeEvent = null)
		{
			string methodName = MethodBase.GetCurrentMethod().Name;
			TaskLinker tasks = taskLinker(methodName, completeEvent);
			
			// タスクの追加
			tasks.addTask(friendSearch(userPublicId));
			
			return tasks;
		}
	}
}
