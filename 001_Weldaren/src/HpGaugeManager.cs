/*
 * Animates the player and enemy HP gauges and labels from values read from BattleManager.
 * onInitialize finds the UI objects, copies current and max HP into the shown and target values,
 * and draws once. updatePlayerGauge and updateEnemyGauge compare the battle HP with the shown
 * value. A rise only sets a target and a "+amount" label, and Update then counts the shown value
 * toward the target each frame while replaying a sound; a drop is shown at once. A lower player
 * max HP shows a "-amount" label and shrinks frame by frame in the same way.
 */
using UnityEngine;
using System.Collections;

public class HpGaugeManager : SingletonMonoBehaviour<HpGaugeManager> {
	private int		mMaxPlayerHp;			// 自分のHPの最大値
	private int		mMaxEnemyHp;			// 相手のHPの最大値
	private int		mNowPlayerHp;			// 自分のHP表示値
	private int		mNowEnemyHp;			// 相手のHP表示値
	private int		mTargetPlayerHp;		// 自分のHP表示目標値
	private int		mTargetMaxPlayerHp;		// 自分のHP最大値表示目標値
	private int		mTargetEnemyHp;			// 相手のHP表示目標値
	private float	mPlayerRecoverSpan;		// 自分の回復カウンタ再生成間隔
	private float	mEnemyRecoverSpan;		// 相手の回復カウンタ再生成間隔
	private UISlider mPlayerHpSlider;		// 自分のHPゲージスライダー
	private UISlider mEnemyHpSlider;		// 相手のHPゲージスライダー
	private UISlider mPlayerHpBkSlider;		// 自分のHPゲージスライダー（背景）
	private UISlider mEnemyHpBkSlider;		// 相手のHPゲージスライダー（背景）
	private UILabel  mPlayerHpLabel;		// 自分のHP表示ラベル
	private UILabel  mEnemyHpLabel;			// 相手のHP表示ラベル
	private UILabel mPlayerHpObject;		// 自分のHPゲージのために作成したラベルへの参照
	private GameObject mPlayerRecoverRoot;	// 自分の回復差分表示オブジェクト親
	private GameObject mEnemyRecoverRoot;	// 相手の回復差分表示オブジェクト親
	private GameObject mPlayerRecover;		// 自分の回復差分表示オブジェクト
	private GameObject mEnemyRecover;		// 相手の回復差分表示オブジェクト
	private Color mRecoverColor;			// 回復表示色
	private Color mMaxHpDecreaseColor;		// 最大HP減少表示色

	public override void onInitialize()
	{
		// 必要な変数を取得
		mPlayerHpSlider = GameObject.Find("PlayerHp").GetComponent<UISlider>();
		mEnemyHpSlider = GameObject.Find("EnemyHp").GetComponent<UISlider>();
		mPlayerHpBkSlider = GameObject.Find("PlayerHpBK").GetComponent<UISlider>();
		mEnemyHpBkSlider = GameObject.Find("EnemyHpBK").GetComponent<UISlider>();
		mPlayerHpLabel = GameObject.Find("RootScore/PositionControl/TopGauge/PlayerHp/Score").GetComponent<UILabel>();
		mEnemyHpLabel = GameObject.Find("RootScore/PositionControl/TopGauge/EnemyHp/Score").GetComponent<UILabel>();

		// 回復差分表示オブジェクトを取得
		mPlayerRecoverRoot = GameObject.Find("UIRoot/RootScore/PositionControl/TopGauge/PlayerHealingCount");
		// Each healing-count root has a child named Count that holds the label; both roots start
		// hidden.
		mPlayerRecover = mPlayerRecoverRoot.transform.FindChild("Count").gameObject;
		mEnemyRecoverRoot = GameObject.Find("UIRoot/RootScore/PositionControl/TopGauge/EnemyHealingCount");
		mEnemyRecover = mEnemyRecoverRoot.transform.FindChild("Count").gameObject;
		mPlayerRecoverRoot.SetActive(false);
		mEnemyRecoverRoot.SetActive(false);

		// 回復用変数を初期化
		mMaxPlayerHp = BattleManager.instance.getMaxPlayerHp();
		mMaxEnemyHp = BattleManager.instance.getMaxEnemyHp();
		mNowPlayerHp = BattleManager.instance.getPlayerHp();
		mNowEnemyHp = BattleManager.instance.getEnemyHp();
		mTargetPlayerHp = mNowPlayerHp;
		mTargetMaxPlayerHp = mMaxPlayerHp;
		mTargetEnemyHp = mNowEnemyHp;

		// 回復表示色を設定
		mRecoverColor = mPlayerRecover.GetComponent<UILabel>().color;
		mMaxHpDecreaseColor = new Color(0.3f, 0.3f, 1.0f);

		// 回復カウンタ再生成カウンタ初期化
		mPlayerRecoverSpan = 0f;
		mEnemyRecoverSpan = 0f;

		// 初期表示更新
		updatePlayerGauge();
		updateEnemyGauge();
	}

	public override void onFinalize()
	{
	}
	
	//-------------------------------------------------
	public void resetEnemyGauge()
	{
		// 値リセット
		mMaxEnemyHp = BattleManager.instance.getMaxEnemyHp();
		mNowEnemyHp = BattleManager.instance.getEnemyHp();
		mTargetPlayerHp = mNowPlayerHp;
		mTargetEnemyHp = mNowEnemyHp;
		
		// 見た目反映
		updateEnemyGauge();
	}

	//-------------------------------------------------
	public void resetPlayerGauge()
	{
		// 値リセット
		mMaxPlayerHp = BattleManager.instance.getMaxPlayerHp();
		mTargetMaxPlayerHp = mMaxPlayerHp;
		mNowPlayerHp = BattleManager.instance.getPlayerHp();
		mTargetPlayerHp = mNowPlayerHp;

		// 見た目反映
		updatePlayerGauge();
	}

	//-------------------------------------------------
	public void updatePlayerGauge()
	{
		// HP取得
		int hp = BattleManager.instance.getPlayerHp();
		int maxHp = BattleManager.instance.getMaxPlayerHp();

		// A battle HP above the shown value counts as healing. The shown value is left for Update
		// to raise gradually. Resetting the span means the sound first plays after 0.066 s of
		// frames have accumulated.
		if(hp > mNowPlayerHp)
		{// 回復していたら

			// 回復再生成カウンタをリセット
			mPlayerRecoverSpan = 0f;

			// 目標HP（回復後HP）を反映
			mTargetPlayerHp = hp;

			// 回復差分を設定
			mPlayerRecoverRoot.SetActive(true);
			mPlayerRecover.SetActive(true);
			mPlayerRecover.GetComponent<UILabel>().color = mRecoverColor;
			mPlayerRecover.GetComponent<UILabel>().text = "+" + BattleManager.instance.getPlayerRecoverHp().ToString();
		}
		else
		{
			//最大HP減少があれば表示
			if(maxHp < mMaxPlayerHp)
			{
				//表示最大HPを設定
				mTargetMaxPlayerHp = maxHp;

				//差分算出
				int Diff = mMaxPlayerHp - maxHp;

				//回復差分を設定
				mPlayerRecoverRoot.SetActive(true);
				mPlayerRecover.SetActive(true);
				mPlayerRecover.GetComponent<UILabel>().color = mMaxHpDecreaseColor;
				mPlayerRecover.GetComponent<UILabel>().text = "-" + Diff.ToString();
			}
			else
			{
				//表示最大HPを設定
				mMaxPlayerHp = maxHp;
				mTargetMaxPlayerHp = mMaxPlayerHp;
			}

			// 体力減少の場合は即反映
			mNowPlayerHp = hp;
			mTargetPlayerHp = mNowPlayerHp;

			// 見た目反映
			playerViewUpdate();
			playerMaxViewUpdate();
		}
	}

	//-------------------------------------------------
	public void updateEnemyGauge()
	{
		// HP取得
		int hp = BattleManager.instance.getEnemyHp();

		if(hp > mNowEnemyHp)
		{// 回復していたら

			// 回復再生成カウンタをリセット
			mEnemyRecoverSpan = 0f;

			// 目標HP（回復後HP）を反映
			mTargetEnemyHp = hp;

			// 回復差分を設定
			mEnemyRecoverRoot.SetActive(true);
			mEnemyRecover.SetActive(true);
			mEnemyRecover.GetComponent<UILabel>().text = "+" + BattleManager.instance.getEnemyRecoverHp().ToString();
		}
		else
		{
			// 体力減少の場合は即反映
			mNowEnemyHp = hp;
			mTargetEnemyHp = mNowEnemyHp;

			// 見た目反映
			enemyViewUpdate();
		}
	}

	/**
	 * プレイヤーのHPゲージ見た目更新<br>
	 */
	private void playerViewUpdate() {
		// HP表示上昇
		mNowPlayerHp += Mathf.Max(1, (int)(mMaxPlayerHp * 0.02f));
		mNowPlayerHp = Mathf.Min(mNowPlayerHp, mTargetPlayerHp);

		// 更新
		mPlayerHpBkSlider.value = (float)mTargetPlayerHp / (float)mMaxPlayerHp;
		// The background slider shows the target while the front slider shows the value still
		// counting up.
		mPlayerHpSlider.value = (float)mNowPlayerHp / (float)mMaxPlayerHp;
		mPlayerHpLabel.text = mNowPlayerHp.ToString();

		//終了判定
		if((mNowPlayerHp >= mTargetPlayerHp) &&
		   (mMaxPlayerHp <= mTargetMaxPlayerHp))
		{
			StartCoroutine(SetRecoverStatus(false, true, 0.5f));
		}
	}

	/**
	 * プレイヤーの最大HPゲージ見た目更新<br>
	 */
	private void playerMaxViewUpdate()
	{
		// 最大HP表示減少
		mMaxPlayerHp -= (int)(mMaxPlayerHp * 0.02f);
		mMaxPlayerHp = Mathf.Max(mMaxPlayerHp, mTargetMaxPlayerHp);

		// 更新
		mPlayerHpBkSlider.value = (float)mTargetPlayerHp / (float)mTargetMaxPlayerHp;
		mPlayerHpSlider.value = (float)mNowPlayerHp / (float)mTargetMaxPlayerHp;
		mPlayerHpLabel.text = mNowPlayerHp.ToString();
		
		//終了判定
		if(mMaxPlayerHp <= mTargetMaxPlayerHp)
		{
			StartCoroutine(SetRecoverStatus(false, true, 0.5f));
		}
	}

	// ステータスを変更する
	IEnumerator SetRecoverStatus(bool status, bool player, float time=0)
	{
		// 時間待ち
		if(time > 0f) {
			yield return new WaitForSeconds(time);
		}
		
		// ステータス変更
		if(player)
		{
			mPlayerRecover.SetActive(status);
		}
		else
		{
			mEnemyRecover.SetActive(status);
		}
		
		yield return null;	
	}

	/**
	 * 相手のHPゲージ見た目更新<br>
	 */
	private void enemyViewUpdate() {
		// HP表示上昇
		mNowEnemyHp += (int)(mMaxEnemyHp * 0.02f);
		mNowEnemyHp = Mathf.Min(mNowEnemyHp, mTargetEnemyHp);

		// 更新
		mEnemyHpBkSlider.value = (float)mTargetEnemyHp / (float)mMaxEnemyHp;
		mEnemyHpSlider.value = (float)mNowEnemyHp / (float)mMaxEnemyHp;
		mEnemyHpLabel.text = mNowEnemyHp.ToString();

		//終了判定
		if(mNowEnemyHp >= mTargetEnemyHp)
		{
			StartCoroutine(SetRecoverStatus(false, false, 0.5f));
		}
	}

	private void Update()
	{
		// Runs each frame while a shown value differs from its target. While HP is rising, the
		// sound replays whenever at least 0.066 s of frame time has accumulated.
		if (mNowPlayerHp != mTargetPlayerHp)
		{
			// プレイヤーのHP更新
			if(mNowPlayerHp < mTargetPlayerHp)
			{
				if(mPlayerRecoverSpan >= 0.066f)
				{
					AudioToolkitRequest.PlaySE("CALLERO_SE_0084");
					mPlayerRecoverSpan = 0f;
				}
				mPlayerRecoverSpan += Time.deltaTime;
			}
			playerViewUpdate();
		}
		// Continues the max-HP shrink until the shown max reaches its target.
		if (mMaxPlayerHp != mTargetMaxPlayerHp)
		{
			// プレイヤーの最大HP更新
			playerMaxViewUpdate();
		}

		if (mNowEnemyHp != mTargetEnemyHp)
		{
			// 相手のHP更新
			if(mNowEnemyHp < mTargetEnemyHp)
			{
				if(mEnemyRecoverSpan >= 0.066)
				{
					AudioToolkitRequest.PlaySE("CALLERO_SE_0084");
					mEnemyRecoverSpan = 0f;
				}
				mEnemyRecoverSpan += Time.deltaTime;
			}
			enemyViewUpdate();
		}
	}
}
