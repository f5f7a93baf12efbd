/*
 * Sends a serial code to "campaigncode/enter" and stores the returned code type for getCodeType.
 * It also writes the server's unreceived count into the Box singleton, so a code that grants boxes
 * shows up without a separate box request. reqEntry wraps the coroutine in a TaskLinker keyed by
 * the method name.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Tools;

namespace Network
{
public class Campaigncode : NetworkTask<Campaigncode>
{
	///// 変数定義

	/// <summary>
	/// シリアルコード先の種別
	/// </summary>
	private long mCodeType = 0;

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public Campaigncode() {}

///// 通信

	/// <summary>
	/// キャンペーンコード送信
	/// </summary>
	public IEnumerator campaigncodeEnter(string serialCode)
	{
		float requestTime = Time.time;

		Dictionary<string, object> prm = new Dictionary<string, object>(){{"serial_code", serialCode}};

		WWW www = request("campaigncode/enter", prm);

		while(!www.isDone)
		{
			Misc.waitResponce(www, requestTime);

			yield return 0;
		}

		Dictionary<string, object> res = result(www);

		mCodeType		= (long)res["code_type"];
		// This overwrites Box's cached count, but Box's box list stays stale until reqGet runs
		// again.
		NetworkTask<Box>.instance.setUnreceivedCount((long)res["unreceived_count"]);
	}

/// リクエスト系API

	/// <summary>
	/// エントリー
	/// </summary>
	/// <returns>The entry.</returns>
	/// <param name="serialCode">Serial code.</param>
	public IEnumerator reqEntry(string serialCode, System.Action<TaskLinker> completeEvent = null)
	{
		string key = System.Reflection.MethodBase.GetCurrentMethod().Name;
		TaskLinker tl = taskLinker(key, completeEvent);
		tl.addTask(campaigncodeEnter(serialCode));
		return tl;
	}

	/// <summary>
	/// シリアルコード先の種別を取得する
	/// </summary>
	/// <returns>The code type.</returns>
	public long getCodeType()
	{
		return mCodeType;
	}
}
}
