/// <summary>
/// Drives one of six skill gauge icons. Start takes the slot number from the parent's name and
/// looks up the scene objects. A press and release activates the skill through SkillGaugeManager
/// unless the info dialog is open; in that case, outside the tutorial, the release closes the
/// dialog instead. Holding the icon for 1.5 seconds opens the info dialog, filled from the masked
/// card data and message JSON. The press state is static and shared by all buttons, so only the
/// button whose index matches mSelectSkillIconNo counts hold time, and every button's Start resets
/// it.
/// </summary>
public class SkillButton : UnityEngine.MonoBehaviour {
	private int mIndex;

	private SceneResources mSceneResources;

	//スキル説明ダイアログ用に追加
	private static int mSelectSkillIconNo = -1;

	/// <summary>
	/// Static hold state shared by every SkillButton: whether a press is in progress and how long
	/// it has been held.
	/// </summary>
	public static bool mSkillIconButtonDialog = false;
	private static float mSkillIconButtonCounter = 0;

	private UnityEngine.GameObject	mSkillGaugeManagerFrame;

	private void Start() {
		// Parents SkillGauge01 to SkillGauge06 map to slots 0 to 5; any other name leaves mIndex
		// at 0.
		switch (gameObject.transform.parent.gameObject.name) {
		case "SkillGauge01":
			mIndex = 0;
			break;
		case "SkillGauge02":
			mIndex = 1;
			break;
		case "SkillGauge03":
			mIndex = 2;
			break;
		case "SkillGauge04":
			mIndex = 3;
			break;
		case "SkillGauge05":
			mIndex = 4;
			break;
		case "SkillGauge06":
			mIndex = 5;
			break;
		}

		UnityEngine.GameObject sceneResources = UnityEngine.GameObject.Find("SceneResources");
		
		if (sceneResources != null)
		{
			mSceneResources = (SceneResources)sceneResources.GetComponent(typeof(SceneResources));
		}

		//スキル説明ダイアログ用に追加
		mSkillGaugeManagerFrame = UnityEngine.GameObject.Find("UIRoot/SkillGaugeManager");
		mSelectSkillIconNo = -1;

		mSkillIconButtonCounter = 0;
		mSkillIconButtonDialog = false;
	}

	public void OnMouseDown() {
		//スキル説明ダイアログ用に追加
		mSkillIconButtonDialog = true;
		// Hold time starts at one frame's delta rather than zero.
		mSkillIconButtonCounter = UnityEngine.Time.deltaTime;

		mSelectSkillIconNo = mIndex;
	}

	public void OnMouseUp() {
		//スキル説明ダイアログ用に追加
		//1.5秒以上ボタンを押し続けていた場合、
		//スキルの説明ダイアログが出る。
		mSkillIconButtonCounter = 0.0f;
		// Clearing the flag stops FixedUpdate from counting hold time after release.
		mSkillIconButtonDialog = false;

		//スキルの説明ダイアログが現れている場合、
		//スキルを発動しない。
		//スキルの説明ダイアログを閉じるための1クリックを無駄にしないため。
		UnityEngine.GameObject dialogFrame = mSkillGaugeManagerFrame.transform.FindChild("SkillInfoDialog").gameObject;
		// The dialog is found by child name under the gauge manager each time, so its open state
		// decides whether the release activates the skill.
		if (dialogFrame.activeSelf == false) {
			System.SingletonMonoBehaviour<SkillGaugeManager>.instance.onMouseDown(mIndex);
		} else {
			if(System.SingletonMonoBehaviour<PuzzleSceneManager>.instance.isTutorialScenario() == false)
			{
				setSkillInfoDialog(false);
			}
		}
	}

	private void FixedUpdate() {
		//チュートリアル時に、スキルの説明ダイアログが表示されると、
		//スキルの発動を促す処理が止まるので、
		//スキルの説明ダイアログはチュートリアル時は表示しないようにした。
		if(System.SingletonMonoBehaviour<PuzzleSceneManager>.instance.isTutorialScenario())
		{
			return;
		}
		
		// Only the pressed button advances the shared counter.
		if (mSkillIconButtonDialog == true && mSelectSkillIconNo == mIndex) {
			// Inside FixedUpdate, deltaTime is the fixed step, so e.g. at 0.02 s per step the
			// dialog opens after about 75 steps.
			if (mSkillIconButtonCounter >= 1.5f) {
				setSkillInfoDialog(true, mSelectSkillIconNo);

				//スキルの説明ダイアログを表示した場合は、その瞬間に
				//表示中フラグもFalseにして、
				//スキルの説明ダイアログを一回表示するごとに、
				//1.5秒以上かけないとスキルの説明ダイアログが出ないように変更。
				mSkillIconButtonDialog = false;
			}
			
			// Keeps counting after the dialog opens, but the flag was already cleared, so counting
			// stops on the next step and the dialog cannot reopen until a new press.
			mSkillIconButtonCounter += UnityEngine.Time.deltaTime;
			
			UnityEngine.Debug.Log(mSkillIconButtonCounter);
		}
	}

	/// <summary>
	/// With Status false the dialog is only hidden; with true, SelectNo must be a valid slot
	/// because it indexes the card data and the skill slot.
	/// </summary>
	public void setSkillInfoDialog(bool Status, int SelectNo = -1) {
		
		UnityEngine.Debug.Log(name);

		UnityEngine.GameObject dialogFrame = mSkillGaugeManagerFrame.transform.FindChild("SkillInfoDialog").gameObject;
		
		dialogFrame.SetActive(Status);
		
		if(Status == false)
		{
			return;
		}
		
		UnityEngine.Debug.Log(SelectNo + " 番のスキル情報");
		
		System.Collections.IDictionary NowCardInfo;
		
		// Card numbers are one-based, so slot 0 reads card 1.
		NowCardInfo = Network.NetworkTask<Network.Mission>.instance.getMaskedCard(SelectNo + 1);
		
		//! ダイアログヘッダにに表示するテキスト情報の設定 ---------------
		//メッセージ情報の生成
		JsonManager.Create("BattleSelectMessage.json", "message", null);

		// The header text uses the "jp" entry of the message record.
		string JSON_MESSAGE_TEXT = JsonManager.GetDictionary("BATTLE_SELECT_MSG_SKILL_INFO_TITLE")["jp"].ToString();

		NGUIMisc.setLabel("SkillInfoDialog/CommonWindow/TiltleBg/HeaderText", JSON_MESSAGE_TEXT);
		//------------------------------------
		
		//カード名をセット
		NGUIMisc.setLabel("SkillInfoDialog/SkillInfoSet/SkillName", (string)NowCardInfo["card_name"]);
		
		//カードのレベルを「現在のレベル」と「最大レベル」を「/（スラッシュ）区切り」のテキストでセット
		NGUIMisc.setLabel("SkillInfoDialog/SkillInfoSet/LevelVar", (long)NowCardInfo["card_level"] + " / " + (long)NowCardInfo["max_card_level"]);
		
		//カードの攻撃力をセット
		NGUIMisc.setLabel("SkillInfoDialog/SkillInfoSet/AtkVar", (long)NowCardInfo["card_attack"]);
		
		//クリティカル率をセット
		NGUIMisc.setLabel("SkillInfoDialog/SkillInfoSet/CriticalVar", (((long)NowCardInfo["card_critical"] / 100000f) * 100) + "%");
		
		//スキルゲージマネージャクラスから取得するように変更
		int point = System.SingletonMonoBehaviour<SkillGaugeManager>.instance.getSkillSlot(SelectNo).getPoint();
		
		// Spirit label is current points over card cost, e.g. "40/100".
		string Point = string.Format("{0}/{1}", point, NowCardInfo["card_cost"]);
		
		//現在のスピリットと、その最大値を持たせるためにスピリット値の部分を「現在のスピリット値 / 必要なスピリット値」
		//のテキストでセット
		NGUIMisc.setLabel("SkillInfoDialog/SkillInfoSet/SpiritsVar", Point);

		//メッセージ情報の生成
		JsonManager.Create("BattleSelectMessage.json", "message", null);

		// The message JSON is created again before this key is read.
		string JSON_MESSAGE_TEXT_SKILL_EFFECT = JsonManager.GetDictionary("BATTLE_SELECT_MSG_SKILL_EFFECT")["jp"].ToString();

		//スキルアビリティ情報をセット
		NGUIMisc.setLabel("SkillInfoDialog/SkillInfoSet/SkillAbility", JSON_MESSAGE_TEXT_SKILL_EFFECT);
		
		//スキル情報をセット
		ViewCommon.ViewCardSkill(dialogFrame.transform.FindChild("SkillInfoSet/SkillAbilityVar").gameObject
			, (long)NowCardInfo["mst_card_skill_id"], (long)NowCardInfo["card_grade"]);

		// Read from the message data created just above, without creating it again.
		string JSON_MESSAGE_TEXT_LEADER_EFFECT = JsonManager.GetDictionary("BATTLE_SELECT_MSG_LEADER_EFFECT")["jp"].ToString();

		//スキルアビリティリーダースキル情報をセット
		NGUIMisc.setLabel("SkillInfoDialog/SkillInfoSet/LeaderSkillAbility", JSON_MESSAGE_TEXT_LEADER_EFFECT);
		
		// Leader skill view, like the skill view above, takes the card grade as well as the skill
		// id.
		ViewCommon.ViewLeaderSkill(dialogFrame.transform.FindChild("SkillInfoSet/LeaderSkillAbilityVar").gameObject
			, (long)NowCardInfo["mst_card_leader_skill_id"], (long)NowCardInfo["card_grade"]);
	}
}
