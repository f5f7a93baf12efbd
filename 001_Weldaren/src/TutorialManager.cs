/*
 * Shows a tutorial as a sequence of page objects named "TutorialNN-MM". NN is the tutorial number
 * taken from TutorialSceneData.mSubScene and MM is a 1-based page. On Start it finds
 * SceneResources, then SetTutorial shows page 1, or starts the mission at once if the tutorial has
 * no pages. Each OK press hides the current page and shows the next one. When no next page exists,
 * startMission asks the server to start the mission, and on success it clears the purchased items,
 * switches the BGM and loads the Puzzle scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Network;
using Tools;

//TutorialScene表示管理用
public class TutorialManager : MonoBehaviour {
	
	//--------------------------------
	// Instance                       
	//--------------------------------
	// private
	private SceneResources mSceneResources = null;// シーンリソース
	private long mTutorialNum = 0;//チュートリアル番号入れる
	private long mPageNum = 0;//ページ数入れる

	public TutorialManager() {
	}
	
	// Use this for initialization
	void Start () {
		InitFirstSetUp();
	}
	
	// Update is called once per frame
	void Update () {

	}
	
	//初期設定
	private void InitFirstSetUp() {
		//SceneResources取得
		GameObject objSceneResources = GameObject.Find("SceneResources");
		if(objSceneResources != null) {
			mSceneResources = objSceneResources.GetComponent(typeof(SceneResources)) as SceneResources;
		}
		
		FindObject();//オブジェクトを見つける
		
		SetTutorial();//チュートリアルのシーンを設定
	}
	
	//各オブジェクトを探す
	private void FindObject() {
		
	}
	
	private void SetTutorial() {
		mPageNum = 1;
		mTutorialNum = (int)TutorialSceneData.mSubScene;
		// For Tutorial_03 this gives "Tutorial03-01".
		string name = "Tutorial"+string.Format("{0:D2}",mTutorialNum)+"-"+string.Format("{0:D2}",mPageNum);
		//チュートリアルページがあるか確認
		GameObject go1 = GameObject.Find("UI Root/CenterAnchor");
		// Existence is checked under UI Root/CenterAnchor, but the page is activated through this
		// object's children, so the page must be found by both lookups.
		if(go1.transform.Find(name) != null) {
			gameObject.transform.FindChild("Tutorial"+string.Format("{0:D2}",mTutorialNum)+"-"+string.Format("{0:D2}",mPageNum)).gameObject.SetActive(true);
		}
		else {
			startMission();
		}
	}
	
	public void CommonOkButtonTutorial () {
		AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
		string name;
		
		//表示しているチュートリアルページを消す
		name = "Tutorial"+string.Format("{0:D2}",mTutorialNum)+"-"+string.Format("{0:D2}",mPageNum);
		gameObject.transform.FindChild(name).gameObject.SetActive(false);
		
		//次のチュートリアルページがあるか確認
		mPageNum += 1;
		// After page 1 of tutorial 3 this becomes "Tutorial03-02", and if no such object exists
		// the tutorial is over.
		name = "Tutorial"+string.Format("{0:D2}",mTutorialNum)+"-"+string.Format("{0:D2}",mPageNum);
		//チュートリアルページがあるか確認
		GameObject go1 = GameObject.Find("UI Root/CenterAnchor");
		if(go1.transform.Find(name) != null) {
			GameObject tuto = gameObject.transform.FindChild(name).gameObject;
			tuto.SetActive(true);
		}
		else {
			startMission();
		}
	}
	
	//ミッションスタート
	private void startMission () {
		string mission_id = "mst_mission_story_round_id";
		Dictionary<string, object> userInfo = NetworkTask<User>.instance.getUser () as Dictionary<string, object>;
		List<object> mstMissionStoryRounds = NetworkTask<Mission>.instance.getMstMissionStoryRounds() as List<object>;
		// Finds the mission story round record whose mst_mission_story_round_id equals the
		// tutorial number.
		Dictionary<string, object> mstMissionStoryRoundsData = Tools.Misc.recordSearch((IList)mstMissionStoryRounds, mission_id, mTutorialNum) as Dictionary<string, object>;
		// This fixed 1 is passed as the first argument, while the second argument comes from the
		// record found above.
		long mstMissionStoryRoundId = 1;
		StartCoroutine(SingletonMonoBehaviour<NetSequence>.instance.missionStart	(
				mstMissionStoryRoundId
				, (long)mstMissionStoryRoundsData[mission_id]
				, (long)userInfo ["mst_leader_fighter_id"]
				, 1//mst_deck_slot_id
				, TutorialSceneData.mFriendId
				, TutorialSceneData.mSpItems[0]
				, TutorialSceneData.mSpItems[1]
				, TutorialSceneData.mSpItems[2]
				, TutorialSceneData.mSpItems[3]
				, TutorialSceneData.mSpItems[4]
				, TutorialSceneData.mSpItems[5]
				, success => {
					if(success) {
						//使用したアイテムの値をもとに戻す。（ミッションのに成功した場合）
						for (int i = 0;i < 6;i++) {
							// All six item slots are reset only on success; on failure they keep
							// their values and nothing else happens.
							TutorialSceneData.mSpItems[i] = 0;
						}
						GameObject objSceneResources = GameObject.Find("SceneResources");
						if(objSceneResources != null) {
							SceneResources sceneResources = objSceneResources.GetComponent(typeof(SceneResources)) as SceneResources;
							//たまにSEが再生されない場合があるのでメニューの呼び出し時にSE再生とめておく(iOS端末)
							AudioToolkitBgmInfo BgmInfo =  AudioToolkitRequest.GetCurrentBgmInfo();
							string Bgm = BgmInfo.ID;
							// The BGM is restarted only when MM_003 is not already playing.
							if(Bgm != "MM_003") {
								AudioToolkitRequest.StopBGM(1.5f);
								AudioToolkitRequest.PlayBGM("MM_003",false);
							}
							sceneResources.ChangeScene("Puzzle");
						}
					}
				}
				, true
				)
			);
	}
}
