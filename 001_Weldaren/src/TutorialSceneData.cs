/*
 * Keeps tutorial state in statics that persist across scenes: the current SubScene, six special
 * item ids and a friend id, all read by TutorialManager. SetTutorialClear acts only at
 * Tutorial_07. It polls every 0.5 seconds until PuzzleSceneData.mConnectEnd is set, then sends the
 * clear flag and moves mSubScene to MAX.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Network;

// チュートリアルのデータ保持用クラス
public class TutorialSceneData : SingletonMonoBehaviour<TutorialSceneData> {
	//--------------------------------
	// public                         
	//--------------------------------
	public enum SubScene {
		Tutorial_01 = 1,
		Tutorial_02 = 2,
		Tutorial_03 = 3,
		Tutorial_04 = 4,
		Tutorial_05 = 5,
		Tutorial_06 = 6,
		Tutorial_07 = 7, // キリエちゃん
		MAX,
	};

	//--------------------------------
	// Static                         
	//--------------------------------
	public static SubScene mSubScene;
	/// <summary>
	/// There are six slots, indices 0 to 5, matching the six item arguments passed to missionStart,
	/// and SetSpItems throws for any other index.
	/// </summary>
	public static long[] mSpItems = new long[6]; //爆弾のアイテムID
	public static long mFriendId { get; set; }
	private const long TUTORIAL_CLEAR_FLAG = 0xff; //チュートリアルクリア値
	
	//--------------------------------
	// method                         
	//--------------------------------
	public void SetSubScene( SubScene subScene )
	{
		mSubScene = subScene;
	}
	
	//チュートリアルで購入したアイテムをセットする
	public void SetSpItems (int i,long spItemid)
	{
		mSpItems [i] = spItemid;
	}
	
	//チュートリアルの最後に、現在までのチュートリアルが終わったフラグをセットする。
	public void SetTutorialClear() 
	{
		if (mSubScene == SubScene.Tutorial_07){
			StartCoroutine (SingletonMonoBehaviour<TutorialSceneData>.instance.CheckConnectEnd ());
		}
	}

	//戦闘終了時の挙動がサーバーからのレスポンスによるものな上、ここで更に並列でmissionEndを呼び出している。
	//タイミングの問題で、戦闘終了とチュートリアルクリアで終わったフラグの管理が噛み合ってしまう可能性がある。
	//なので、戦闘終了後にチュートリアルクリアののフラグを立てるように制御
	public IEnumerator CheckConnectEnd () 
	{
		while (true) {
			if (PuzzleSceneData.mConnectEnd) {
				// The callback ignores the result, so a failed request is not retried here.
				StartCoroutine(SingletonMonoBehaviour<NetSequence>.instance.userTutorial(TUTORIAL_CLEAR_FLAG, success =>{
				}, true));
				// Moving to MAX means a later SetTutorialClear call starts no second poll unless
				// the sub-scene is set back to Tutorial_07.
				mSubScene = SubScene.MAX;
				yield break;
			}
			yield return new WaitForSeconds(0.5f);
		}
	}
}
