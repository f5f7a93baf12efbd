/*
 * Wraps the greeting endpoints for one friend as coroutines: add, delete and a paged fetch. Each
 * greeting* coroutine builds a parameter dictionary, sends it with request, yields once per frame
 * until the response is done, then reads the parsed result. The fetch caches page bounds and four
 * lists on this instance for the get* accessors, while add forwards the returned items into the
 * Item singleton. The req* methods wrap a coroutine in a TaskLinker named after themselves and
 * return it for the caller to run.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Network {
public class Greeting : NetworkTask<Greeting>
{//{{{
	private long mFirstPage = 0;
	private long mLastPage = 0;
	private IList mMessages = null;
	private IList mUsers = null;
	private IList mCards = null;
	private IList mFriends = null;

	public Greeting()
	{//{{{
	}//}}}

	public IEnumerator greetingAdd(long friendUserId, string message)
	{//{{{
		float requestTime = Time.time;
		var prm = new Dictionary<string, object> {
			{ "friend_user_id", friendUserId },
			{ "message", message },
		};
		var www = request("greeting/add", prm);
		// The loop polls once per frame, and each poll passes the original start time and a 10f
		// limit to waitResponce.
		while(!www.isDone) {
			Tools.Misc.waitResponce(www, requestTime, 10f);
			yield return 0;
		}
		var res = result(www);
		// Keeps Item's cached user items in step after a greeting is added: the response's items
		// list is merged in, with the id list built by recordGather from each record's mst_item_id
		// field.
		NetworkTask<Item>.instance.updateUserDatas(Tools.Misc.recordGather((IList)res["items"], "mst_item_id"), (IList)res["items"]);
	}//}}}

	public IEnumerator greetingDelete(long friendUserId, long messageId)
	{//{{{
		float requestTime = Time.time;
		var prm = new Dictionary<string, object> {
			{ "friend_user_id", friendUserId },
			{ "message_id", messageId },
		};
		var www = request("greeting/delete", prm);
		while(!www.isDone) {
			Tools.Misc.waitResponce(www, requestTime, 10f);
			yield return 0;
		}
		var res = result(www);
	}//}}}

	public IEnumerator greetingGet(long friendUserId, long page)
	{//{{{
		float requestTime = Time.time;
		var prm = new Dictionary<string, object> {
			{ "friend_user_id", friendUserId },
			{ "now_page", page },
		};
		var www = request("greeting/get", prm);
		while(!www.isDone) {
			Tools.Misc.waitResponce(www, requestTime, 10f);
			yield return 0;
		}
		var res = result(www);
		// These are unboxing casts, so each page value must be a boxed long or an
		// InvalidCastException is thrown. Each fetch replaces the previous page's lists rather
		// than appending to them.
		mFirstPage = (long)res["first_page"];
		mLastPage = (long)res["last_page"];
		mMessages = (IList)res["messages"];
		mUsers = (IList)res["users"];
		mCards = (IList)res["cards"];
		mFriends = (IList)res["friends"];
	}//}}}

	/// <summary>
	/// Clears the fetched message, user and card lists. The friends list and both page bounds keep
	/// their last values.
	/// </summary>
	public void resetUserDatas()
	{//{{{
		mMessages = null;
		mUsers = null;
		mCards = null;
	}//}}}

	public long getFirstPage()
	{//{{{
		return mFirstPage;
	}//}}}

	public long getLastPage()
	{//{{{
		return mLastPage;
	}//}}}

	public IList getMessages()
	{//{{{
		return mMessages;
	}//}}}

	public IList getUsers()
	{//{{{
		return mUsers;
	}//}}}

	public IList getCards()
	{//{{{
		return mCards;
	}//}}}

	public IList getFriends()
	{//{{{
		return mFriends;
	}//}}}


	/// <summary>
	/// Calling greetingAdd here only creates its iterator, so no request is sent yet. Its body runs
	/// once the iterator is enumerated, and the reflected name passed to taskLinker is reqAdd.
	/// </summary>
	public IEnumerator reqAdd(long friendUserId, string message, System.Action<TaskLinker> completeEvent = null)
	{//{{{
		var name = System.Reflection.MethodBase.GetCurrentMethod().Name;
		var task = taskLinker(name, completeEvent);
		task.addTask(greetingAdd(friendUserId, message));
		return task;
	}//}}}

	public IEnumerator reqDelete(long friendUserId, long messageId, System.Action<TaskLinker> completeEvent = null)
	{//{{{
		var name = System.Reflection.MethodBase.GetCurrentMethod().Name;
		var task = taskLinker(name, completeEvent);
		task.addTask(greetingDelete(friendUserId, messageId));
		return task;
	}//}}}

	public IEnumerator reqGet(long friendUserId, long page, System.Action<TaskLinker> completeEvent = null)
	{//{{{
		var name = System.Reflection.MethodBase.GetCurrentMethod().Name;
		var task = taskLinker(name, completeEvent);
		task.addTask(greetingGet(friendUserId, page));
		return task;
	}//}}}
}//}}}
}
