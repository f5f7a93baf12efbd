/*
 * Drags skill icons in the item power-up window between the card storage grid and numbered
 * material slots, keeping the static PowerUpItem.mMaterialBox array in step with what each slot
 * shows. A drag start either leaves a disabled copy in storage, which is tracked in
 * PowerUpItem.mCloneConteainer, or records the source slot in the static mDragSkill. It then
 * raises the icon's depth and locks the surrounding buttons. On release the NGUI base class
 * reparents the icon, after which array entries are moved, swapped or cleared, and buttons and
 * depth are restored. A drop onto a surface without an ExampleDragDropSurface then recomputes
 * rarity percentages and a cost from the slotted materials and writes them to labels.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;


public class DragDropPowerUpItem : UIDragDropItem
{

	// スキル生成ポイント単価用定数
	private const int RARELITY_TYPE_WARRIOR = 1;
	/// <summary>
	/// These four values are only used as the keys of the dictionary built by calcGenerateRate and
	/// read by calcPowerUpItemRate; they take no part in the arithmetic.
	/// </summary>
	private const int RARELITY_TYPE_BRAVE = 2;
	private const int RARELITY_TYPE_HERO = 3;
	private const int RARELITY_TYPE_LEGEND = 4;

	/// <summary>
	/// スキル生成レア度補正見込みポイント.キ
	/// </summary>
	private const float GENERATE_CORRECTION_LEGEND = 2.5f;

	/// <summary>
	/// スキル生成レア度補正見込みポイント.ヒ
	/// </summary>
	private const float GENERATE_CORRECTION_HERO = 0.2f;

	/// <summary>
	/// スキル生成レア度補正見込みポイント.ブ
	/// </summary>
	private const float GENERATE_CORRECTION_BRAVE = 0.1f;

	/// <summary>
	/// スキル生成確率リミット
	/// </summary>
	private const long LIMIT_RATE = 9900;

	/// <summary>
	/// スキル生成グレード補正率
	/// </summary>
	private const float GRADE_RATE = 60;

	/// <summary>
	/// スキル生成コスト基準
	/// </summary>
	private const long GENERATE_COST_BASE = 5000;

	/// <summary>
	/// スキル生成コスト 確率1.00 あたり
	/// </summary>
	private const long GENERATE_COST_PER_DECIMAL = 300;

	/// <summary>
	/// Instantiated at the hit point when the icon is dropped on an ExampleDragDropSurface, after
	/// which the dragged icon is destroyed.
	/// </summary>
	public GameObject prefab;

	SceneResources mSceneResources;
	public PowerUpItem mPowerUpItem;
	/// <summary>
	/// Static, so every icon shares it. Each drag start resets it to null, and it is set to the
	/// source slot only when the drag begins outside storage. The release logic reads it to tell a
	/// slot-to-slot move from a storage-to-slot move.
	/// </summary>
	static Transform mDragSkill;

	void Update()
	{
		// Once a drag has set mRoot, the storage grid is told to reposition on every frame.
		if (mRoot != null) {
			GameObject obj = mRoot.transform.FindChild ("CenterAnchor/MakePowerUpItemWindow/ItemStorage/GridIconList").gameObject;
			UIGrid grid = obj.GetComponent<UIGrid>();
			grid.repositionNow = true;
		}
	}

	protected override void OnDragDropStart ()
	{
		mSceneResources = mSceneResources ?? GameObject.Find("SceneResources").GetComponent<SceneResources>();

		// With more than one touch the rest of the drag setup is skipped, so none of the state
		// below is captured.
		if (Input.touchCount > 1)
			return;

		if (mDragScrollView != null)
			mDragScrollView.enabled = false;

		PowerUpItem.mSkillIconButtonMove = true;

		if (mButton != null)
		{
			mButton.isEnabled = false;
		}
		else if (mCollider != null)
		{
			mCollider.enabled = false;
		}

		mTouchID = UICamera.currentTouchID;
		mParent = mTrans.parent;
		// mRoot must be set here before SetButtonCollider below and Update, because both search
		// the hierarchy from it.
		mRoot   = NGUITools.FindInParents<UIRoot>(mParent);
		mGrid   = NGUITools.FindInParents<UIGrid>(mParent);
		mTable  = NGUITools.FindInParents<UITable>(mParent);

		SetButtonCollider (false);

		mDragSkill = null;
	
		// カードボックスか?.
		if (mTrans.parent.parent.name == "ItemStorage")
		{
			// For a storage icon, a copy is left in the grid in its place with its Disable child
			// shown. The copy's name is cut back at "(Clone)" so the name-prefix lookups in
			// RemoveObject and RemoveSkillCard can match it to the dragged icon.
			Debug.Log ("カードボックスクリック");
			// カードボックスの場合.クローンして恒久的に消されないようにする.
			// mDragItemで取り扱うのはドラッグしたクローンオブジェクト.
			GameObject clone = NGUITools.AddChild( mTrans.parent.gameObject, gameObject );

			// クローンの名前に(Clone)が付くので削除.
			int idx = -1;
			if( ( idx = clone.name.IndexOf( "(Clone)" ) ) > -1)
			{
				clone.name = clone.name.Substring(0, idx);
			}

			clone.transform.localPosition = transform.localPosition;
			clone.transform.localRotation = transform.localRotation;
			clone.transform.localScale    = transform.localScale;
			clone.transform.FindChild("Disable").gameObject.SetActive(true);

			// シーン遷移の際にDestroyしたい.
			PowerUpItem.mCloneConteainer.Add(clone);
		}
		else
		{
			Debug.Log ("スキルセットをクリック");
			// For an icon already in a material slot, the slot transform is remembered so the
			// release can swap or clear that slot's entry.
			mDragSkill =  mTrans.parent;
		}

		// Reparenting to the drag root takes the icon out of its grid or slot while it moves, and
		// zeroing z keeps it on the UI plane.
		if (UIDragDropRoot.root != null)
			mTrans.parent = UIDragDropRoot.root;

		Vector3 pos = mTrans.localPosition;
		pos.z = 0f;
		mTrans.localPosition = pos;

		// Disable the spring movement and the grid reposition operation
		TweenPosition tw = GetComponent<TweenPosition>();
		if (tw != null) tw.enabled = false;

		SpringPosition sp = GetComponent<SpringPosition>();
		if (sp != null) sp.enabled = false;

		NGUITools.MarkParentAsChanged(gameObject);

		if (mTable != null) mTable.repositionNow = true;
		if (mGrid != null) mGrid.repositionNow = true;

		// Paired with SetSpriteDepth(-100, -10) on release, so the two depth changes cancel out.
		SetSpriteDepth (100, 10);

	}

	protected override void OnDragDropMove (Vector3 delta)
	{
		mTrans.localPosition += delta;

		// ドラッグ判定.
		if (Vector3.Distance (Vector3.zero, delta) > 0.0f) {
			
			// Any non-zero movement counts as a drag and hides the skill info dialog if it is
			// open.
			PowerUpItem.mSkillIconButtonMove = true;
			
			// スキルダイアログを非表示にする CheckSkillInfoDialogActiveSelf()でチェックしてるから無理矢理非表示にして問題ない
			if (CheckSkillInfoDialogActiveSelf ()) {
				mPowerUpItem.setSkillInfoDialog (false);
			}
		}
	}

	protected override void OnDragDropRelease (GameObject surface)
	{
		// スキルが入ってるスロットのTransform取得用.
		Transform SetSkillIndex = null; 

		// ボックスがある親オブジェクト.
		Transform ParentIndex = null;
		
		// スキルダイアログ表示の判定.
		if (CheckSkillInfoDialogActiveSelf ()) {
			mPowerUpItem.setSkillInfoDialog (false);
		}

		// Cleared before the branch, so the early return below also leaves the flag false.
		PowerUpItem.mSkillIconButtonMove = false;
		
		// スキルボックスにカードボックスのスキルアイコンを格納する際.
		if(surface != null) {
			
			UIDragDropContainer container = surface ? NGUITools.FindInParents<UIDragDropContainer>(surface) : null;
			// カードボックスの場合はサーフェイスはデフォルトで設定されているGrid.
			ExampleDragDropSurface surf   = surface.GetComponent<ExampleDragDropSurface>();
			
			// A new prefab instance is placed at the ray hit point, turned to face the hit normal
			// if requested, and the dragged icon is destroyed. Returning here skips the base
			// release, the rate calculation and the collider and depth restore below.
			if (surf != null) {
				GameObject go = NGUITools.AddChild(surf.gameObject, prefab);
				go.transform.localScale = surf.transform.localScale;
				Transform t = go.transform;
				
				t.position = UICamera.lastHit.point;
				
				if (surf.rotatePlacedObject) {
					t.rotation = Quaternion.LookRotation(UICamera.lastHit.normal) *
						Quaternion.Euler(90f, 0f, 0f);
				}
				
				// シーン内の素材ボックスからD&DしたかScroolViewからD&Dしてきたが不明だからDestroy
				NGUITools.Destroy(gameObject);
				return;
			}
			
			if(container != null){
				
				//　カードボックスに戻す場合 カードクリック検知オブジェクトとクローンを削除.
				if("ItemStorage" == container.name){
					// Every clone whose name starts with this icon's name is destroyed; if none
					// matched, the icon itself is destroyed.
					RemoveObject(mTrans.gameObject);

					// スキルページ内を入れ替えていた場合
					// カードページ内に戻した時にはスキルボックス(mDragSkill)は null.
					if(mDragSkill != null && mDragSkill.parent.name.StartsWith("Box")){

						// 別ページからずっと入れ替えを行い最終的にスキルボックスからD&Dで戻した時にDestroyする
						bool isRemove = false;

						// For an icon that came from a slot, the icon is destroyed only if no
						// storage grid child's name starts with its name. Any material entry
						// carrying its name is then cleared, so that slot no longer counts in the
						// rate.
						GameObject gridlist = container.transform.FindChild("GridIconList").gameObject;
						for(var i = 0;i < gridlist.transform.childCount; i++){
							if( gridlist.transform.GetChild(i).name.StartsWith(mTrans.name) ){
								isRemove = true;
								break;
							}
						}

						if(!isRemove)
							Destroy( gameObject );
		
						// 合成に使用するスキルをクリア.
						for( int i = 0; i < PowerUpItem.mMaterialBox.Length; i++ )
						{
							if (PowerUpItem.mMaterialBox[i] != null && mTrans.name == PowerUpItem.mMaterialBox[i].mTargetPrefabName) {
								PowerUpItem.mMaterialBox[i] = null;
							}
						}
					}
				}

				// Recorded before the base release. The container's parent identifies the slot
				// group, and reparentTarget identifies the individual slot the icon lands in.
				SetSkillIndex = container.transform.parent;
				ParentIndex   = container.reparentTarget;
			}
		} else {
			// スキルデータ上にドラッグしても
			// スキルデータ上では何も無いから
			// surfaceはnullでフリーズしてしまいうので条件分岐.
			Transform parent = mGrid.transform.parent;
			
			// カードボックスの場合、クリック検知オブジェクトとクローンを削除.
			if (parent.name == "ItemStorage") {
				RemoveObject(mTrans.gameObject);
			}
		}

		// The NGUI base release reparents the icon into the target, so after this call the target
		// slot's child count includes the dropped icon.
		base.OnDragDropRelease(surface);

		// スキルボックス上にD&Dした場合
		if (surface != null) {
			GameObject    skill;
			GameObject    shiftSkillCard = null;
			
			skill = gameObject;
			
			// スキルボックス上にD&Dした。
			if (SetSkillIndex != null && "ItemBoxs" == SetSkillIndex.name) {
				
				// The text after the first five characters of the slot's name is parsed as a
				// one-based number, so a number 3 gives array index 2. int.Parse throws if that
				// text is not an integer.
				int index = int.Parse (ParentIndex.name.Substring (5)) - 1;
				Debug.Log ("素材ボックス" + index + "番目に" + skill + "を設定");
				
				// スキルボックスの子の数が２未満の場合
				if (ParentIndex.transform.childCount < 2) {
					
					
					// mDragSkillの中身が入っていたら入れ替え.
					// スキルボックス内の入れ替え時は.
					// 先に SetSkillIndex = container.transform.parent; と
					// ParentIndex   = container.reparentTarget;を 宣言しているので
					// OnDragDropReleaseを抜けてからの処理.
					SkillPrefabInfo swap = null;
					
					if( mDragSkill != null ){
						// Fewer than two children means the slot held only the dropped icon. When
						// moving from another slot, that slot's entry is saved and cleared, then
						// written to the new index after the name lookup, so the carried entry
						// overrides the lookup.
						int skillboxIndex = int.Parse (mDragSkill.transform.name.Substring (5)) - 1;
						
						// スロットチェンジで入っていた値を退避.
						// 退避したら配列から削除.
						swap = PowerUpItem.mMaterialBox[skillboxIndex];
						PowerUpItem.mMaterialBox[skillboxIndex] = null;
						
						Debug.Log(skillboxIndex + "番目から " + index + "番目に移動");
					}
					
					// スキルセットにD&Dしたとき
					foreach( SkillPrefabInfo pre in mPowerUpItem.mPrefabInfo ){
						// The slot's entry becomes the mPrefabInfo item whose target prefab name
						// equals this icon's name. With several matches the last one wins; with
						// none the entry stays as it was.
						if( pre.mTargetPrefabName == gameObject.name ){
							
							// スキルボックスに素材ボックスのスキルを設定.
							PowerUpItem.mMaterialBox[index] = pre;
						}
					}
					
					// 退避していた値を設定し直す.
					if( swap != null ){
						PowerUpItem.mMaterialBox[index] = swap;
					}
					
				} else {
					Debug.Log ("スキルボックスに何か入っている");
					
					// ひとつしなかった場合(スキル入れ替え時 or スキルボックスに素材ボックスの入れ替え時)
					// スキルの入れ替え.
					if(mDragSkill != null){
						Debug.Log ("スキルボックス内の入れ替え.");
						
						// スキル入れ替え対象を取得.
						for(var i = 0;i < ParentIndex.transform.childCount; i++){
							// The previous occupant is the first child not named like the dragged
							// icon. It is moved into the source slot at that slot's scale and
							// position.
							GameObject obj = ParentIndex.transform.GetChild(i).gameObject;
							if(gameObject.name != obj.name){
								shiftSkillCard = obj;
								break;
							}
						}
						// ドラッグキック親への座標設定.
						shiftSkillCard.transform.parent        = mDragSkill.transform;
						shiftSkillCard.transform.localScale    = mDragSkill.localScale;
						shiftSkillCard.transform.localPosition = mDragSkill.localPosition;
						
						// スキルの入れ替え対象の親の名前から配列のインテックスに変換.
						int OverSkillIndex   = int.Parse (skill.transform.parent.name.Substring (5)) - 1;
						// Both indexes come from the current parents, so after the move above the
						// entries swap between the target and source slots. For example, dragging
						// from slot 1 onto slot 4 swaps indexes 0 and 3.
						int UnderSkillIndex  = int.Parse (shiftSkillCard.transform.parent.name.Substring (5)) - 1;
						
						Debug.Log("OverSkillIndex: " + OverSkillIndex);
						Debug.Log("UnderSkillIndex:" + UnderSkillIndex);
						
						// 入れ替えを行う.
						SkillPrefabInfo tempSkillPrefabInfo = PowerUpItem.mMaterialBox[OverSkillIndex];
						PowerUpItem.mMaterialBox[OverSkillIndex]  = PowerUpItem.mMaterialBox[UnderSkillIndex];
						PowerUpItem.mMaterialBox[UnderSkillIndex]
							= tempSkillPrefabInfo;
						
					} else {
						
						// カードボックスとより入れ替え.
						Debug.Log ("カードボックスと入れ替え");
						
						// 元に置いていたところはDestroy.
						RemoveSkillCard (ParentIndex, PowerUpItem.mMaterialBox[index]);

						// スキルボックスにカードボックスのスキルを設定.
						foreach( SkillPrefabInfo pre in mPowerUpItem.mPrefabInfo ){
							// RemoveSkillCard has just sent the previous occupant back to storage
							// or destroyed it, and the slot's entry is then replaced by the name
							// lookup.
							if( pre.mTargetPrefabName == gameObject.name ){
								
								// スキルボックスに素材ボックスのスキルを設定.
								PowerUpItem.mMaterialBox[index] = pre;
							}
						}
					}
				}
				
			}
			
			// スキル強化のポイント計算
			calcPowerUpItemRate();
		}
		
		// Runs on every release except the surface early return, undoing the button lock and the
		// +100 depth applied in OnDragDropStart.
		SetButtonCollider (true);
		SetSpriteDepth (-100, -10);
		
		// カードボックスから出して早かったらFalseになるけど.
		// キャンセルボタンのOnClick処理でFalse処理を書いたから大丈夫.
		DragDropRoot.mSkillIconButtonMove = false;
		
		// ドラッグ終了時の音再生.
		AudioToolkitRequest.PlaySE ("CALLERO_SE_0030");
	}
	
	// 素材ボックスに格納したスキルに
	// 基づいて合成結果の強化ポイント計算.
	private void calcPowerUpItemRate() {
		// スキル強化画面検知.
		GameObject obj = GameObject.Find ("MakePowerUpItemWindow");
		// Nothing is calculated when no object named MakePowerUpItemWindow is found.
		if (obj == null) {
			return;
		}
		
		// 素材ボックスに格納されているスキルの強化ポイントの総数

		long totalPoints = 0;

		// isRarelityS switches calcGenerateRate to the S-material formula, and isEmptyBoxs keeps
		// the cost at 0 when every slot is empty.
		bool isRarelityS = false;

		bool isEmptyBoxs = true;
		
		foreach(SkillPrefabInfo chip in PowerUpItem.mMaterialBox){
			// Each filled slot adds the master rate_point for its rarity, scaled by grade, and the
			// master record is looked up again for every slot.
			if(chip != null) {
				// レア度別倍率
				System.Collections.IDictionary rarelityPower = Tools.Misc.recordSearch(Network.NetworkTask<Network.Fighter>.instance.getMstFighterPowerupPoints(), "card_rarelity", chip.mCardRarelity);

				// 素材のグレードに応じてベースの強化ポイントを算出
				totalPoints += calcGradePoint (chip.mGrade, (long)rarelityPower["rate_point"]);

				// Rarity value 5 sets the flag, and once set it stays set for the rest of the
				// loop.
				isRarelityS = (chip.mCardRarelity == 5) ? true : isRarelityS;

				// チェック
				isEmptyBoxs = false;
			}
		}
		// The values are boxed doubles when totalPoints is positive and boxed int 0 otherwise. The
		// (double) unboxing below runs only when some slot is filled.
		var result = calcGenerateRate(totalPoints, isRarelityS) as System.Collections.Generic.Dictionary<int,object>;

		// The cost depends only on the legend percentage.
		long generateSalePrice = (isEmptyBoxs) ? 0 : calcGenerateSalePrice((double)result[RARELITY_TYPE_LEGEND]);

		// ラベルの設定
		obj.transform.FindChild("Probability/Rarity_Sss/Num").GetComponent<UILabel>().text = result[RARELITY_TYPE_LEGEND] + "%";
		// Each label shows its rounded percentage followed by a percent sign.
		obj.transform.FindChild("Probability/Rarity_Ss/Num").GetComponent<UILabel>().text = result[RARELITY_TYPE_HERO] + "%";
		obj.transform.FindChild("Probability/Rarity_A/Num").GetComponent<UILabel>().text = result[RARELITY_TYPE_BRAVE] + "%";
		obj.transform.FindChild("Probability/Rarity_Question/Num").GetComponent<UILabel>().text = result[RARELITY_TYPE_WARRIOR] + "%";
		obj.transform.FindChild("PriceVar").GetComponent<UILabel>().text = generateSalePrice+"";
	}

	// スキル生成に必要なポイントを算出
	private long calcGenerateSalePrice(double rate) {
		// Convert.ToInt64 rounds to the nearest whole number rather than truncating. For example,
		// a legend rate of 0.4 gives 5000 + 40 × 300 = 17000.
		return GENERATE_COST_BASE + Convert.ToInt64(rate * 100) * GENERATE_COST_PER_DECIMAL;
	}

	// 素材グレードに応じて強化ポイントを算出
	private long calcGradePoint(long grade, long mstPoint){
		// Each grade above 1 adds 60% of the master point, and grade 1 returns it unchanged. For
		// example, grade 3 with 100 points gives 100 × (1 + 2 × 0.6) = 220, and the cast truncates
		// any fraction.
		return (long)(mstPoint * (1f + ((float)grade - 1) * GRADE_RATE/100));
	}

	/// <summary>
	/// //スキル生成レア度の確率を計算する.
	/// レジェンド = 素材合計 / 2.5
	/// ヒーロー = 残り確率 × 素材合計 / 0.2
	/// S以外の素材のみの場合、ブレイブ = 残り確率 × 素材合計 / 0.1、戦士 = 残りポイント
	/// S素材が1つでもあれば、残りは全て【ブレイブ】になり、戦士は0になります。
	/// </summary>
	/// <returns>生成確率.</returns>
	/// <param name="totalPoints">素材合計.</param>
	/// <param name="isRarelityS">レア素材1種類以上の素材投入.</param>
	private IDictionary<int, object> calcGenerateRate(long totalPoints, bool isRarelityS){
		// 各素材の確率
		long legendRate = 0;  // レジェンド
		long heroRate   = 0;  // ヒーロー
		long braveRate  = 0;  // ブレイブ
		long warriorRate= 0;  // ウォーリア

		// レジェンドの確率. = 素材合計 / 2.5 (2.5が見込みポイント)
		legendRate = Math.Min((long)(totalPoints/ GENERATE_CORRECTION_LEGEND), LIMIT_RATE);

		// ヒーローの確率. = 素材合計 / 0.2
		long heroTemp = Math.Min((long)(totalPoints/ GENERATE_CORRECTION_HERO), LIMIT_RATE);
		// Rates are in hundredths of a percent out of 10000, and legend and each temporary rate
		// are capped at 9900. Hero takes its share of what legend leaves. For example, with
		// totalPoints 100: legend = 40, heroTemp = 500, and hero = 9960 × 500 / 10000 = 498.
		heroRate = (10000 - legendRate) * heroTemp /10000;

		// レア素材チェック
		if(!isRarelityS){
			// Without S material, brave takes its share of the rest and warrior takes the
			// remainder. Continuing the example: braveTemp = 1000, brave = 9462 × 1000 / 10000 =
			// 946, and warrior = 8516.
			long braveTemp = Math.Min((long)(totalPoints/ GENERATE_CORRECTION_BRAVE), LIMIT_RATE);
			braveRate  = (10000 - legendRate - heroRate) * braveTemp / 10000;
			warriorRate= 10000 -legendRate- heroRate - braveRate;
		}else{
			// ブレイブ.
			braveRate   = 10000 -legendRate - heroRate;
			// 戦士.
			warriorRate = 0;
		}

		// Either branch fills the remainder, so the four rates always sum to 10000. Legend 40
		// therefore shows as 0.4%, and with S material the example gives brave 9462 and warrior 0.
		// When totalPoints is 0, every entry is 0 instead.
		long totalRate = legendRate + heroRate + braveRate + warriorRate;
		Debug.Log("[rate point] legend:"+legendRate+" hero:"+heroRate+" brave:"+braveRate+" warrior:"+warriorRate);
		// 各レアリティの確率.
		return new Dictionary<int, object>(){
			{RARELITY_TYPE_LEGEND, (totalPoints > 0) ? Math.Round(((float)legendRate)/totalRate * 100, 2): 0}
			,{RARELITY_TYPE_HERO, (totalPoints > 0) ? Math.Round(((float)heroRate)/totalRate * 100, 2): 0}
			,{RARELITY_TYPE_BRAVE, (totalPoints > 0) ? Math.Round(((float)braveRate)/totalRate * 100, 2): 0}
			,{RARELITY_TYPE_WARRIOR,  (totalPoints > 0) ? Math.Round(((float)warriorRate)/totalRate * 100, 2): 0}
		};
	}
	
	// スキルD&Dで左スロットから置き換え時に左スロットに置いていたスキルをDestroy.
	private void RemoveSkillCard(Transform Target , SkillPrefabInfo SkillInfo){
		// The slot's previous occupant is the first child not named like the dropped icon. It is
		// passed to RemoveObject, which destroys its storage clone if it has one.
		GameObject obj = gameObject;
		
		GameObject removeObj = null;
		
		// スキル配置枠に格納されているスキルを探査.
		for(var i = 0;i < Target.transform.childCount; i++){
			GameObject child = Target.transform.GetChild(i).gameObject;
			if(obj.name != child.name){
				removeObj = child;
				break;
			}
		}
		
		RemoveObject(removeObj);
		
		GameObject gridlist = mRoot.transform.FindChild("CenterAnchor/MakePowerUpItemWindow/ItemStorage/GridIconList").gameObject;
		// Unity defers Destroy until after the current frame, so a clone just destroyed by
		// RemoveObject still compares non-null here. Its grid position is used to put the occupant
		// back into storage with its Disable overlay hidden.
		foreach(GameObject clone in PowerUpItem.mCloneConteainer){

			if(clone != null && clone.name.StartsWith(removeObj.name)){
				
				// スキルが設定されていたらGridIconListに戻す.　戻し忘れが発生するから対策.
				removeObj.transform.parent        = gridlist.transform;
				removeObj.gameObject.transform.localScale    = clone.transform.localScale;
				removeObj.gameObject.transform.localPosition = clone.transform.localPosition;
				removeObj.transform.FindChild("Disable").gameObject.SetActive(false);
				
				// The parameter serves only as a flag. Clearing it stops the Destroy below, so the
				// occupant is destroyed only when no clone matched and a non-null entry was
				// passed.
				SkillInfo = null;
				break;
			}
		}
		
		if (SkillInfo != null)
		{
			Destroy(removeObj);
		}
		
		Debug.Log (removeObj.name + "設定されて" + obj.name + "で上書き");
	}
	
	// オブジェクトを削除.
	private void RemoveObject(GameObject removeObj){

		// Destroys every non-null clone whose name starts with the given object's name; the object
		// itself is destroyed only when no clone matched.
		bool isRemove = false;

		// クリック検知用のオブジェクトを削除.　この先でもう一度ここを通るからDestroy.
		foreach(GameObject clone in PowerUpItem.mCloneConteainer){

			if (clone == null)
				continue;

			if(clone.gameObject.name.StartsWith(removeObj.name)){
				Destroy(clone);
				isRemove = true;
			}
		}

		// isRemoveで処理を抜けた時は非表示オブジェクトだからDestroy不要.
		if (!isRemove) {
			Destroy(removeObj);				
		}
	}
	
	
	// 確認ポップアップが出ているか.
	public bool CheckSkillInfoDialogActiveSelf(){
		
		// Finds the dialog panel by name on each call and reports whether its SkillInfoDialog
		// child is itself active, regardless of its parents.
		GameObject DialogPanel = GameObject.Find("DialogPanel");
		return DialogPanel.transform.FindChild("SkillInfoDialog").gameObject.activeSelf;
	}
	
	// ドラッグ中のアイコンと子要素の表示深度を変更する.
	private void SetSpriteDepth( int Render, int Order ){
		
		// AbstractItemIconの最初に格納されている基本要素.
		gameObject.GetComponent< UIWidget>().depth         += Render;
		
		// AbstractItemIconの子要素.
		for(var i = 0; i < gameObject.transform.childCount; i++) {
			// Adds Render to the depth of the icon's widget and of each direct child's widget;
			// grandchildren are not changed.
			Transform child = gameObject.transform.GetChild(i);
			
			if(child != null ){
				child.gameObject.GetComponent< UIWidget>().depth         += Render;
			}
		}
	}
	

	// ボタンの反応有効無効化
	private void SetButtonCollider(bool enabled_)
	{
		// Sets the BoxCollider of the power-up button, its Disable child, the window's return,
		// sort and page buttons and the bottom menu buttons to the given state, so none of them
		// respond while an icon is dragged. Only the two power-up transforms are checked for
		// absence.
		Transform PowerUpButton = mRoot.transform.transform.Find ("CenterAnchor/MakePowerUpItemWindow/PowerUpButton/");
		if (PowerUpButton != null) 
		{
			BoxCollider  col = PowerUpButton.gameObject.GetComponent<BoxCollider>();
			col.enabled = enabled_;
		}
		
		Transform PowerUpButtonDisable = mRoot.transform.transform.Find ("CenterAnchor/MakePowerUpItemWindow/PowerUpButton/Disable");
		if (PowerUpButtonDisable != null) 
		{
			BoxCollider  col = PowerUpButtonDisable.gameObject.GetComponent<BoxCollider>();
			col.enabled = enabled_;
		}
		
		GameObject ButtonReturnMenu = mRoot.transform.transform.Find ("CenterAnchor/MakePowerUpItemWindow/ButtonReturnMenu").gameObject;
		BoxCollider collider1 = ButtonReturnMenu.GetComponent<BoxCollider> ();
		collider1.enabled = enabled_;
		
		GameObject SortButton1 = mRoot.transform.transform.Find ("CenterAnchor/MakePowerUpItemWindow/ItemStorage/SortButton1").gameObject;
		BoxCollider collider2 = SortButton1.GetComponent<BoxCollider> ();
		collider2.enabled = enabled_;
		
		GameObject SortButton2 = mRoot.transform.transform.Find ("CenterAnchor/MakePowerUpItemWindow/ItemStorage/SortButton2").gameObject;
		BoxCollider collider3 = SortButton2.GetComponent<BoxCollider> ();
		collider3.enabled = enabled_;
		
		GameObject ButtonBack = mRoot.transform.transform.Find ("CenterAnchor/MakePowerUpItemWindow/ItemStorage/ButtonBack").gameObject;
		BoxCollider collider4 = ButtonBack.GetComponent<BoxCollider> ();
		collider4.enabled = enabled_;

		GameObject ButtonNext = mRoot.transform.transform.Find ("CenterAnchor/MakePowerUpItemWindow/ItemStorage/ButtonNext").gameObject;
		BoxCollider collider5 = ButtonNext.GetComponent<BoxCollider> ();
		collider5.enabled = enabled_;

		GameObject ButtonHome = mRoot.transform.transform.Find ("BottomAnchor/BottomMenu/ButtonHome/").gameObject;
		BoxCollider collider6 = ButtonHome.GetComponent<BoxCollider> ();
		collider6.enabled = enabled_;

		GameObject ButtonCharacter = mRoot.transform.transform.Find ("BottomAnchor/BottomMenu/ButtonCharacter/").gameObject;
		BoxCollider collider7 = ButtonCharacter.GetComponent<BoxCollider> ();
		collider7.enabled = enabled_;

		GameObject ButtonBattle = mRoot.transform.transform.Find ("BottomAnchor/BottomMenu/ButtonBattle/").gameObject;
		BoxCollider collider8 = ButtonBattle.GetComponent<BoxCollider> ();
		collider8.enabled = enabled_;

		GameObject ButtonLot = mRoot.transform.transform.Find ("BottomAnchor/BottomMenu/ButtonLot/").gameObject;
		BoxCollider collider9 = ButtonLot.GetComponent<BoxCollider> ();
		collider9.enabled = enabled_;

		GameObject ButtonShop = mRoot.transform.transform.Find ("BottomAnchor/BottomMenu/ButtonShop/").gameObject;
		BoxCollider collider10 = ButtonShop.GetComponent<BoxCollider> ();
		collider10.enabled = enabled_;

		GameObject ButtonFriend = mRoot.transform.transform.Find ("BottomAnchor/BottomMenu/ButtonFriend/").gameObject;
		BoxCollider collider11 = ButtonFriend.GetComponent<BoxCollider> ();
		collider11.enabled = enabled_;

	}
}
