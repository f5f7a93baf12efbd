/*
 * Fetches home-screen data and another player's profile as coroutines, caching the results on this
 * instance for the get* accessors. homeAccess also pushes news into the News singleton and the
 * unreceived count into the Box singleton, so one call refreshes state held by other tasks.
 * reqAccess and reqOther wrap these coroutines in TaskLinkers named after themselves.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Network {
public class Home : NetworkTask<Home>
{//{{{
	private long mFriendNotifyCount = 0;
	private IDictionary mOtherUser = null;
	private IDictionary mOtherFighter = null;
	private IDictionary mOtherLeaderCard = null;
	private IDictionary mOtherFriend = null;
	private IDictionary mGreeting = null;

	public Home()
	{//{{{
	}//}}}

	public IEnumerator homeAccess()
	{//{{{
		float requestTime = Time.time;
		var prm = new Dictionary<string, object> {
			{ "key", "" },
		};
		var www = request("home/access", prm);
		while(!www.isDone) {
			// This call passes a 3f limit, where the other calls shown pass 10f.
			Tools.Misc.waitResponce(www, requestTime, 3f);
			yield return 0;
		}
		var res = result(www);
		// The count casts unbox to long, so a null or differently typed value throws here, before
		// the later fields are assigned.
		NetworkTask<News>.instance.setUserDatas((IList)res["news"]);
		NetworkTask<Box>.instance.setUnreceivedCount((long)res["unreceived_count"]);
		mFriendNotifyCount = (long)res["friend_notify_count"];
		mGreeting = (IDictionary)res["message"];
	}//}}}

	public IEnumerator homeOther(long userId)
	{//{{{
		float requestTime = Time.time;
		var prm = new Dictionary<string, object> {
			{ "user_id", userId },
		};
		var www = request("home/other", prm);
		while(!www.isDone) {
			Tools.Misc.waitResponce(www, requestTime, 10f);
			yield return 0;
		}
		var res = result(www);
		// Each completed call replaces all four cached entries, so they then describe the userId
		// that was last requested.
		mOtherUser = (IDictionary)res["user"];
		mOtherFighter = (IDictionary)res["fighter"];
		mOtherLeaderCard = (IDictionary)res["card"];
		mOtherFriend = (IDictionary)res["friend"];
	}//}}}


	public long getFriendNotifyCount()
	{//{{{
		return mFriendNotifyCount;
	}//}}}

	public IDictionary getOtherUser()
	{//{{{
		return mOtherUser;
	}//}}}

	public IDictionary getOtherFighter()
	{//{{{
		return mOtherFighter;
	}//}}}

	public IDictionary getOtherLeaderCard()
	{//{{{
		return mOtherLeaderCard;
	}//}}}
	
	public IDictionary getOtherFriend()
	{//{{{
		return mOtherFriend;
	}//}}}

	/// <summary>
	/// Returns the message entry saved by homeAccess. It is not data fetched by Greeting.
	/// </summary>
	public IDictionary getGreeting()
	{//{{{
		return mGreeting;
	}//}}}


	public IEnumerator reqAccess(System.Action<TaskLinker> completeEvent = null)
	{//{{{
		var name = System.Reflection.MethodBase.GetCurrentMethod().Name;
		var task = taskLinker(name, completeEvent);
		task.addTask(homeAccess());
		return task;
	}//}}}

	public IEnumerator reqOther(long userId, System.Action<TaskLinker> completeEvent = null)
	{//{{{
		var name = System.Reflection.MethodBase.GetCurrentMethod().Name;
		var task = taskLinker(name, completeEvent);
		task.addTask(homeOther(userId));
		return task;
	}//}}}
}//}}}
}
