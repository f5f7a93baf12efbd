/*
 * Shows the detail page for one skill card. On Start it caches the page's UI objects, reads the
 * card ID from SceneResources, finds the master record and works out the level, attack, spirits
 * and critical values for the labels. It then picks a background by attribute, loads the icon
 * material from an asset bundle or from SceneResources' material cache, fills in the notes text
 * and plays the skill animation. A static flag blocks the Android back keys for a short delay
 * after the page opens, and an instance flag keeps the animation from restarting while a run is in
 * progress.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Network;
using Tools;

public class SkillInfo : MonoBehaviour {
	/// ------------------------------------------------------------///
	///  constant.													///
	/// ------------------------------------------------------------///	
	// 表示画面を実行 
	const float		PROVISION_WAIT = 1.0f;
    /// <summary>
    /// Critical values are stored scaled by this divisor. setSkillInfo shows them as value / 100000
    /// * 100, so 5000 shows as 5%.
    /// </summary>
    const int       CRTICAL_PERCENTAGE = 100000;
	
	/// ------------------------------------------------------------///
	///  Game Object												///
	/// ------------------------------------------------------------///
	GameObject		mSkillInfo;
	GameObject		mButtonSetting;
	GameObject		mButtonPowerUp;
	GameObject		mButtonSale;
	GameObject		mSkillIcon;
	/// <summary>
	/// Gets a SignalEvent component in Start, which displayAnimation uses to play the skill attack.
	/// </summary>
	GameObject		mSkillEventObject;			// シグナル受け取り用.
	
	UILabel			mSkillLevel;
	UILabel			mSkillAttack;
	UILabel			mSkillSpirits;
	UILabel			mSkillCritical;	
	UILabel			mSkillEffect;
	UILabel			mSkillLeaderEffect;
	UILabel			mHeaderLabel;

	/// ------------------------------------------------------------///
	///  instance													///
	/// ------------------------------------------------------------///
	SceneResources	mSceneResources;
	int				mSkillId;					// スキルＩＤを呼ぶ.
    Dictionary<string, object> mMstSkillInfo;	// スキルマスタデータ.
	
	/// <summary>
	/// Set for PROVISION_WAIT seconds by waitAnimation; while it is true, displayAnimation does
	/// nothing.
	/// </summary>
	bool			mAnimationWait;				// アニメーションの待機.
	
	// マウスから指が話されるタイミングを制御する.
	static bool mPushBackButton = false;			
	
	/// --------------------------------------
	///  Start メソッド.
	/// --------------------------------------
	void Start () {
		// ゲームオブジェクト.
		mSkillInfo		  = transform.FindChild("SkillInfo").gameObject;
		mButtonSetting    = mSkillInfo.transform.FindChild("ButtonSetting").gameObject;
		mButtonPowerUp    = mSkillInfo.transform.FindChild("ButtonPowerUp").gameObject;
		mButtonSale   	  = mSkillInfo.transform.FindChild("ButtonSale").gameObject;
		mSkillIcon 		  = mSkillInfo.transform.FindChild("SkillInfoSet/SkillIcon").gameObject;
			
		// UILabel.
		mSkillLevel 	  = mSkillInfo.transform.FindChild("SkillInfoSet/LevelVar").GetComponent<UILabel>();
		mSkillAttack 	  = mSkillInfo.transform.FindChild("SkillInfoSet/AtkVar").GetComponent<UILabel>();
		mSkillSpirits 	  = mSkillInfo.transform.FindChild("SkillInfoSet/SpiritsVar").GetComponent<UILabel>();
		mSkillCritical    = mSkillInfo.transform.FindChild("SkillInfoSet/CriticalVar").GetComponent<UILabel>();
		mSkillEffect 	  = mSkillInfo.transform.FindChild("SkillInfoSet/SkillAbilityVar").GetComponent<UILabel>();
		mSkillLeaderEffect= mSkillInfo.transform.FindChild("SkillInfoSet/LeaderSkillAbilityVar").GetComponent<UILabel>();
		mHeaderLabel 	  = GameObject.Find("TopAnchor/TopMenuButtonBg/Header_Label").GetComponent<UILabel>();
		
		mSkillEventObject = GameObject.Find("SkillPanel/EventPos");
		// The component is added here so that displayAnimation's GetComponent finds it.
		mSkillEventObject.AddComponent<SignalEvent>();
		
		// アニメーションの待ち時間.
		mAnimationWait = false;
		
		// The three action buttons start hidden, and this page never shows them.
		mButtonSetting.SetActive(false);
		mButtonPowerUp.SetActive(false);
		mButtonSale.SetActive(false);
		
		// 表示する場合は値を false にする.
		mPushBackButton = true;
		
		// 呼ぶタイミングをずらす
		StartCoroutine(WaitTermProvision (PROVISION_WAIT) );
		
		// getSkillId must run before setSkillInfo, which reads mSkillId and mSceneResources.
		getSkillId();
		setSkillInfo();
	}
	
	/// --------------------------------------
	///  Update メソッド.
	/// --------------------------------------
	void Update () {
		AndroidCallBackReturnButton();
	}
	
	/// ============================================///
	///  共通処理.								  ///
	///============================================///	
	/// --------------------------------------
	///  back button Android.
	/// --------------------------------------	
	void AndroidCallBackReturnButton(){
		
		// Also active in the Windows editor; Home, Escape or Menu each trigger the return.
		if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WindowsEditor){
			if(Input.GetKey(KeyCode.Home) || Input.GetKey(KeyCode.Escape) || Input.GetKey(KeyCode.Menu)) 
			{
				// The static flag stays true from Start until WaitTermProvision clears it, and it
				// is set again here before returning, so a held key or a second press triggers at
				// most one return.
				if(mPushBackButton) { return; }
				mPushBackButton = true;
				this.onClickReturnButton();
			}			
		}		
	}
	
	/// --------------------------------------
	///  awake display termProvision.
	/// --------------------------------------	
	IEnumerator WaitTermProvision (float WaitTime){
		// Runs once per Start; after this delay the back keys start working.
		yield return new WaitForSeconds (WaitTime);
		// 表示を戻す.
		mPushBackButton = false;
	}
	
	
	/// ============================================///
	///  ページ表示.								  ///
	///============================================///	
	/// --------------------------------------
	///  getSkillId メソッド.
	/// --------------------------------------
	public void getSkillId(){
		// SceneResources から skillCollectionSkillId を呼ぶ.
		GameObject sceneResources = GameObject.Find ("SceneResources");
		mSceneResources   = sceneResources.GetComponent(typeof(SceneResources)) as SceneResources;
		// skillCollectionSkillId is used as the mst_card_id that setSkillInfo looks up.
		mSkillId = mSceneResources.skillCollectionSkillId;
		Debug.Log ("skill id get!! " + mSkillId);
	}

	/// --------------------------------------
	///  setSkillInfo メソッド.
	/// --------------------------------------
	public void setSkillInfo() {
		// スキルマスタデータ取得.
		List<object> mstCards = NetworkTask<Card>.instance.getMstCards() as List<object>;
		// Master card record whose mst_card_id matches; every field read below comes from this
		// dictionary.
		mMstSkillInfo = Misc.recordSearch(mstCards, "mst_card_id", (long)mSkillId) as Dictionary<string, object>;
		Debug.Log ("skill id filtererd " + mMstSkillInfo["mst_card_id"]);
		Debug.Log ("skill id level " + mMstSkillInfo["mst_card_level_id"]);

		// Grade-limit gains, computed with a second argument of 0; their level, attack, critical
		// and cost parts are applied below.
		IDictionary gradeLimit = ViewCommonMono.CalcCardGradeLimit(mMstSkillInfo, 0);
		int gainLimitLevel    = (int)gradeLimit["gain_limit_level"];
		int gainLimitAttack   = (int)gradeLimit["gain_limit_attack"];
		int gainLimitCritical = (int)gradeLimit["gain_limit_critical"];
		int gainLimitCost     = (int)gradeLimit["gain_limit_cost"];

		// レベル.
		int levelMax = ViewCommonMono.GetCardLevelMax((int)(long)mMstSkillInfo["card_rarelity"]);
		// The shown level is the rarity's maximum plus gain_limit_level: a maximum of 50 with a
		// gain of 5 shows 55.
		int level = levelMax + gainLimitLevel;
		mSkillLevel.text = level.ToString();

		// レベルによる攻撃力.
		List<object> mstLevelGains = NetworkTask<Card>.instance.getMstCardLevelGains() as List<object>;
		IList levelGains = Misc.recordSearches(mstLevelGains, "mst_card_level_gain_id", (long)mMstSkillInfo["mst_card_level_gain_id"]);
		int levelAttack = 0;
		foreach (Dictionary<string, object> gain in levelGains) {
			// Sums attack over this card's level-gain records and stops at the first record whose
			// card_level exceeds levelMax; records after it are not counted.
			if (Convert.ToInt32(gain["card_level"]) > levelMax) break;
			levelAttack += Convert.ToInt32(gain["gain_card_attack"]);
		}
		int limitLevelAttack = ViewCommonMono.CalcLimitGainLevelAttackTotal(mMstSkillInfo, gainLimitLevel);

		// グレードによる攻撃力・コスト・クリティカル.
		int gradeId = Convert.ToInt32(mMstSkillInfo["mst_card_grade_id"]);
		List<object> mstGrades = NetworkTask<Card>.instance.getMstCardGrades() as List<object>;
		List<object> grades = Misc.recordSearches(mstGrades, "mst_card_grade_id", (long)gradeId) as List<object>;
		int gradeAttack = 0;
		bool isFirstGrade = true;
		int spirits = 0;
		int critical = 0;
		foreach (Dictionary<string, object> grade in grades) {
			gradeAttack += Convert.ToInt32(grade["gain_card_attack"]);
			// Spirits start from the first grade's cost, and each later grade subtracts its own
			// cost: costs 10, 2 and 1 give 7.
			if (isFirstGrade) {
				spirits = Convert.ToInt32(grade["gain_card_cost"]);
				isFirstGrade = false;
			} else {
				spirits -= Convert.ToInt32(grade["gain_card_cost"]);
			}
			critical += Convert.ToInt32(grade["gain_card_critical"]);
		}

		spirits -= gainLimitCost;
		int costMin = (int)(long)mMstSkillInfo["card_cost_min"];
		// The limit cost gain is then subtracted and the result is raised to card_cost_min. For
		// example, 7 - 1 = 6 with a minimum of 8 shows 8.
		if (spirits <= costMin) spirits = costMin;

		critical += gainLimitCritical;
		int criticalMax = (int)(long)mMstSkillInfo["card_critical_max"];
		// Critical is the sum of the grade gains plus the limit gain, capped at card_critical_max.
		if (critical >= criticalMax) critical = criticalMax;

		int attack = levelAttack + gradeAttack + gainLimitAttack + limitLevelAttack;
		mSkillAttack.text = attack.ToString();
		mSkillSpirits.text = spirits.ToString();

		// スキル効果.
		ViewCommon.ViewCardSkill(mSkillInfo.transform.FindChild("SkillInfoSet/SkillAbilityVar").gameObject, (long)mMstSkillInfo["mst_card_skill_lottery_id"], grades.Count);
		ViewCommon.ViewLeaderSkill(mSkillInfo.transform.FindChild("SkillInfoSet/LeaderSkillAbilityVar").gameObject, (long)mMstSkillInfo["mst_card_leader_skill_id"], grades.Count);

		mSkillCritical.text = (critical / (float)CRTICAL_PERCENTAGE * 100f).ToString() + "%";
		Debug.Log ("CRITICAL " + critical + " / " + critical / CRTICAL_PERCENTAGE * 100);

		mHeaderLabel.text = (string)mMstSkillInfo["card_name"];

		// 属性による背景.
		string background;
		// card_attribute_main 1 selects BgG, 2 selects BgB, and any other value selects BgR. Only
		// the chosen child is switched on; the others are left as they are.
		switch (Convert.ToInt32(mMstSkillInfo["card_attribute_main"])) {
		case 1:
			background = "BgG";
			break;
		case 2:
			background = "BgB";
			break;
		default:
			background = "BgR";
			break;
		}
		mSkillIcon.transform.FindChild(background).gameObject.SetActive(true);
		// A newly downloaded material is applied only after the bundle load yields, so the rest of
		// setSkillInfo may finish first.
		StartCoroutine(SetSkillAssetPath(mSkillIcon, ViewCommon.getCardPrefabName(mMstSkillInfo), "skillIconPath"));

		JsonManager.Create("DialogMessage.json", "message", null);
		// Loading the dialog message file lets the notes label take its "jp" entry.
		mSkillInfo.transform.FindChild("SkillInfoSet/Notes").GetComponent<UILabel>().text = JsonManager.GetDictionary("SKILL_PREVIEW_NOTES")["jp"].ToString();

		displayAnimation();
	}

	/// ============================================///
	///  イベントハンドラ.							  ///
	///============================================///	
	/// --------------------------------------
	///  On Click Return Button.
	/// --------------------------------------	
	public void onClickReturnButton(){
			
		// 戻ると同時に、SE再生
		AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
		Resources.UnloadUnusedAssets();

		// スキル帳
		mSceneResources.ChangeScene("Character");
	}
	
	
	/// --------------------------------------
	///  Wait Skill Animation.
	/// --------------------------------------	
	public IEnumerator waitAnimation(float WaitTime) {
		// The flag is set as soon as StartCoroutine is called, because a coroutine runs
		// immediately up to its first yield.
		mAnimationWait = true;
		yield return new WaitForSeconds(WaitTime);
		mAnimationWait = false;
	}
	
	/// --------------------------------------
	///  On Click Skill Voice.
	/// --------------------------------------	
	public void displayAnimation() {
			
		// Calls made during a previous run's wait are ignored, so repeated taps within
		// PROVISION_WAIT seconds start no second animation.
		if(!mAnimationWait) { 
			StartCoroutine(this.waitAnimation(PROVISION_WAIT));
    
            string prefabName = ViewCommon.getCardPrefabName(this.mMstSkillInfo);
            // targetDic supplies the skill_directory_path and skill_index_prefab_name that the
            // SignalEvent plays from.
            var targetDic = ViewCommon.makeSkillPrefabNames(prefabName, (int)(long)this.mMstSkillInfo["card_attribute_main"], 6, "1");
            string load_path = (string)targetDic["skill_directory_path"];
            string prefab_name = (string)targetDic["skill_index_prefab_name"];
            SignalEvent signalEvent = mSkillEventObject.GetComponent(typeof(SignalEvent)) as SignalEvent;
            signalEvent.SetSkillAttack(load_path, prefab_name, 0.83333f, (long)this.mMstSkillInfo["card_direction"]);
            ViewCommon.skillVoice(prefabName);
			Resources.UnloadUnusedAssets();
		}
	}
	
	/// <summary>
	/// Public alias of displayAnimation, with the same wait guard.
	/// </summary>
	public void playAnimation() {
		this.displayAnimation();
	}

	/// --------------------------------------
	///  スキルアイコンのアセットパス設定.
	/// --------------------------------------
	IEnumerator SetSkillAssetPath(GameObject skillIcon, string prefabName, string pathKey) {
		// The URL joins the develop URL at mDevelopIndex, the icon path for pathKey from the
		// asset-ID entry of IconAssetInfo.json, and the prefab name. The extension is added only
		// for the download; the version lookup uses the URL without it.
		List<string> developUrls = ViewCommon.getDevelopURLCode();
		JsonManager.Create("IconAssetInfo.json", "message", null);
		Dictionary<string, object> assetIconPath = JsonManager.GetDictionary(mSceneResources.GetAssetID);
		string skillIconPath = assetIconPath[pathKey].ToString();
		string extension = assetIconPath["extension"].ToString();
		string url = developUrls[mSceneResources.mDevelopIndex] + skillIconPath + prefabName;
		int version = mSceneResources.checkAssetVersion(url);
		StartCoroutine(LoadAssetBundleMaterial(url + extension, version, prefabName, skillIcon));
		// Ends at once, without waiting for the load it started.
		yield break;
	}

	/// --------------------------------------
	///  アセットバンドルからマテリアル読み込み.
	/// --------------------------------------
	IEnumerator LoadAssetBundleMaterial(string url, int version, string assetName, GameObject skillIcon) {
		Material loadedMaterial = null;
		// A bundle is downloaded only when the SceneResources material cache has no entry under
		// assetName.
		if (!mSceneResources.mMateriaHashlList.ContainsKey(assetName)) {
			AssetBundleLoader loader = new AssetBundleLoader();
			yield return StartCoroutine(loader.LoadBundle<Material>(url, version, assetName, string.Empty));
			if (loader.Obj != null) {
				loadedMaterial = (Material)loader.Obj;
			}
		}

		// The icon may have been destroyed during the load; Unity's null check then stops here.
		if (skillIcon == null) yield break;

		GameObject skillPic = skillIcon.transform.FindChild("SkillPic").gameObject;
		skillPic.SetActive(true);
		UITexture texture = skillPic.GetComponent<UITexture>();
		// A fresh material is applied and cached; otherwise a cached one is used, and if neither
		// exists the texture keeps its current material.
		if (loadedMaterial != null) {
			texture.material = loadedMaterial;
			mSceneResources.mMateriaHashlList[assetName] = loadedMaterial;
		} else if (mSceneResources.mMateriaHashlList.ContainsKey(assetName)) {
			// キャッシュ済みのマテリアルを使う.
			texture.material = mSceneResources.mMateriaHashlList[assetName];
		}
	}

}
