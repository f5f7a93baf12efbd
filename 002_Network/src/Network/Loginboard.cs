/*
 * Stamps the login board and keeps its master lists, the player's board list and the last stamp
 * reward. Only loginboardStamp sends a request. The three lists are set only through
 * setMasterDatas and setUserDatas, which callers use. reqStamp wraps the stamp coroutine in a
 * TaskLinker named reqStamp.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Network {
public class Loginboard : NetworkTask<Loginboard>
{//{{{
	private IList mMstLoginBoards = null;
	private IList mMstLoginBoardRewards = null;
	private IList mLoginBoards = null;
	private IDictionary mReward = null;

	public Loginboard()
	{//{{{
	}//}}}

	public IEnumerator loginboardStamp()
	{//{{{
		float requestTime = Time.time;
		var prm = new Dictionary<string, object> {
			{ "key", "" },
		};
		var www = request("loginboard/stamp", prm);
		while(!www.isDone) {
			Tools.Misc.waitResponce(www, requestTime, 10f);
			yield return 0;
		}
		var res = result(www);
		// The reward is cached for getReward. The response's unreceived count is pushed to the Box
		// singleton, so Box's count is refreshed by each stamp.
		mReward = (IDictionary)res["reward"];
		NetworkTask<Box>.instance.setUnreceivedCount((long)res["unreceived_count"]);
	}//}}}

	public void setMasterDatas(IList mstLoginBoards, IList mstLoginBoardRewards)
	{//{{{
		mMstLoginBoards = mstLoginBoards;
		mMstLoginBoardRewards = mstLoginBoardRewards;
	}//}}}

	public void setUserDatas(IList loginBoards)
	{//{{{
		mLoginBoards = loginBoards;
	}//}}}

	public IList getMstLoginBoards()
	{//{{{
		return mMstLoginBoards;
	}//}}}

	public IList getMstLoginBoardRewards()
	{//{{{
		return mMstLoginBoardRewards;
	}//}}}

	public IList getLoginBoards()
	{//{{{
		return mLoginBoards;
	}//}}}

	public IDictionary getReward()
	{//{{{
		return mReward;
	}//}}}


	public IEnumerator reqStamp(System.Action<TaskLinker> completeEvent = null)
	{//{{{
		var name = System.Reflection.MethodBase.GetCurrentMethod().Name;
		var task = taskLinker(name, completeEvent);
		task.addTask(loginboardStamp());
		return task;
	}//}}}
}//}}}
}
