/*
 * Moves skill cards by drag and drop between the storage list, the base slot (Box00/Grid00) and
 * five material slots (Box01 to Box05), and keeps the static slot records in SkillPowerUp in step
 * with where each card lands. A drag from storage leaves a greyed clone in the storage grid,
 * recorded in SkillPowerUp.mCloneConteainer. A drag from a slot records the source grid in the
 * shared mDragSkill. On release the NGUI base class reparents the card first; the code then reads
 * the target grid's child count to tell an empty slot from an occupied one, updates mPowerUpBox or
 * mMaterialBox, renames cards to match their slot and asks SkillPowerUp to recompute. Start lowers
 * menu colliders and raises sprite depth by 100, and release must undo both.
 */
using UnityEngine;

/*
	ベーススキル/素材スキルから
	マテリアルスキルのドラッグ
*/
[AddComponentMenu("NGUI/Examples/Drag and Drop Item (Example)")]
public class SkillDragDropPowerUp : UIDragDropItem{
	/// <summary>
	/// Found by name in Start; read only to get the current deck's skill box during a drag from
	/// storage.
	/// </summary>
	private SceneResources mSceneResources;
	
	/// <summary>
	/// Supplies the prefab info list, the skill info dialog and the power-up recalculation.
	/// </summary>
	public SkillPowerUp mSkillPowerUp;
	
	/// <summary>
	/// Static, so every card shares it: null after a drag from storage, otherwise the grid the card
	/// was lifted from. Set in OnDragDropStart and read throughout OnDragDropRelease.
	/// </summary>
	static Transform mDragSkill;

	/// <summary>
	/// Spawned as a child of an ExampleDragDropSurface when the card is dropped on one.
	/// </summary>
	public GameObject prefab;

	/// <summary>
	/// Runs every frame once a drag has set mRoot, and from then on keeps asking the storage grid
	/// to relayout, so clones or cards added there or removed from it close gaps on the next frame.
	/// </summary>
	void Update(){
		if (mRoot != null) {
			GameObject GridPowerUpIconlist = mRoot.transform.FindChild("CenterAnchor/SkillPowerUp/ItemStorage/GridIconList").gameObject;
			GridPowerUpIconlist.GetComponent<UIGrid> ().repositionNow = true;
		}
	}

	/// <summary>
	/// If no object named SceneResources exists, mSceneResources stays null.
	/// </summary>
	protected override void Start(){
		base.Start ();

		// SceneResourcesオブジェクトを探す.
		GameObject obj = GameObject.Find ("SceneResources");
		
		if(obj != null) {
			mSceneResources = obj.GetComponent(typeof(SceneResources)) as SceneResources;
		}
	}
	
	/// <summary>
	/// With more than one touch this returns before changing anything. Otherwise it freezes the
	/// scroll view and the card's own button, and remembers the source parent, root, grid and
	/// table. It switches off navigation colliders, then either leaves a greyed clone in storage or
	/// records the source slot grid. Last, it lifts the card out with raised depth.
	/// </summary>
	protected override void OnDragDropStart ()
	{
		//二重タッチ中は処理を処理をやらない			
		if (Input.touchCount > 1)	return;
		
		if (mDragScrollView != null) mDragScrollView.enabled = false;
		// Set as soon as the drag begins; OnDragDropRelease clears it again both before and after
		// the base release.
		SkillPowerUp.mSkillIconButtonMove = true;

		if (mButton != null) mButton.isEnabled = false;
		else if (mCollider != null) mCollider.enabled = false;
		
		// Remember the touch
		mTouchID = UICamera.currentTouchID;
		
		// Remove this object from its parent and carry it as the root's direct child
		mParent = mTrans.parent;
		// mRoot is needed by Update and by every collider helper below, and this is the only place
		// the class assigns it.
		mRoot = NGUITools.FindInParents<UIRoot>(mParent);
		
		mGrid = NGUITools.FindInParents<UIGrid>(mParent);
		mTable = NGUITools.FindInParents<UITable>(mParent);

		//ドラッグしているもの
		mDragSkill = null;
		
		//ボタンのコライダーを消す
		SetButtonCollider (false);
		
		// A card whose grandparent is ItemStorage sits in the storage grid; in that case
		// mDragSkill stays null, which is how the release handler recognises a drag from storage.
		if("ItemStorage" == mParent.parent.name){
			Debug.Log ("カードボックスクリック");

			// For each prefab info whose target name equals this card's name, a copy is made in
			// the same grid at the card's position with its Disable child shown, so storage keeps
			// a greyed placeholder while the original is carried. Copies go into mCloneConteainer
			// so RemoveObject and RemoveSkillCard can find them later by name prefix.
			foreach(SkillPrefabInfo prefabInfo in mSkillPowerUp.mPrefabInfo){
				//ドラッグしているスキルカードと名前が同じかどうか調べる
				if(gameObject.name == prefabInfo.mTargetPrefabName){
					//位置取得
					Vector3 copyPos = mTrans.gameObject.transform.localPosition;

					//クローン
					GameObject clone = Instantiate(mTrans.gameObject) as GameObject;
					clone.transform.parent = mGrid.transform;
					clone.transform.localScale = new Vector3(1f,1f,1f);
					clone.transform.localPosition = copyPos;
					
					clone.transform.FindChild ("Disable").gameObject.SetActive (true);

					SkillPowerUp.mCloneConteainer.Add (clone);
					
					//装備しているスキルが見つかったらベーススキルをクローンスキルのみにする
					if (SearchItemIconConteainer (mSceneResources.mSkillBoxConteainer[ mSceneResources.mDeckIndex-1], prefabInfo)) {
						// mDeckIndex is read as one-based, so deck 1 uses mSkillBoxConteainer[0].
						// When the search succeeds, the base slot and its cards stop taking hits
						// until release turns them back on.
						SetBaseSkillBoxCollider (false);
					}
				}
			}
		}else{

			// Otherwise the card came from a slot: mGrid is its GridNN, the grid's parent is the
			// BoxNN, and that box's parent names the group (ItemBoxs for materials).
			Transform parentGrid = mGrid.transform.parent;
			Transform parentBox = parentGrid.transform.parent;

			if ("ItemBoxs" == parentBox.name) 
			{
				Debug.Log ("素材ボックスクリック");
				
				// Null material entries are skipped; a matching entry can lock the base slot by
				// the same icon-name test as the storage case.
				foreach(SkillPrefabInfo prefabInfo in SkillPowerUp.mMaterialBox){
					if(prefabInfo != null ){

						//ドラッグしているスキルカードと名前が同じかどうか調べる
						if(gameObject.name == prefabInfo.mTargetPrefabName){
							//装備しているスキルが見つかったらベーススキルをクローンスキルのみにする
							if (SearchItemIconConteainer (SkillPowerUp.mMaterialBox, prefabInfo)) {
								SetBaseSkillBoxCollider (false);
							}
						}
					}
				}
			}
			// Recorded for base and material drags alike; release reads its name (Grid00 or
			// GridNN) and its parent's name (Box00 or BoxNN) to know where the card came from.
			mDragSkill = mTrans.parent;
		}
						
		// Without a UIDragDropRoot the card is not reparented and moves inside its source grid.
		if (UIDragDropRoot.root != null) 
			mTrans.parent = UIDragDropRoot.root;
			
		// Z is zeroed so the carried card lies on the UI plane; tweens and springs are then
		// stopped so they cannot pull it back while it follows the pointer.
		Vector3 pos = mTrans.localPosition;
		pos.z = 0f;
		mTrans.localPosition = pos;
		
		TweenPosition tp = GetComponent<TweenPosition>();
		if (tp != null) tp.enabled = false;
		
		SpringPosition sp = GetComponent<SpringPosition>();
		if (sp != null) sp.enabled = false;
		
		// The source table or grid is told to relayout without the card.
		NGUITools.MarkParentAsChanged(gameObject);
		
		if (mTable != null) mTable.repositionNow = true;
		if (mGrid != null) mGrid.repositionNow = true;
		
		// Lifts this widget and each direct child by 100 depth so the card draws above the slots;
		// release subtracts the same amount.
		SetSpriteDepth (100, 10);
	}
	
	/// <summary>
	/// Any non-zero delta, measured as its length, marks the card as moved and closes the skill
	/// info dialog if it is open.
	/// </summary>
	protected override void OnDragDropMove (Vector3 delta)
	{
		mTrans.localPosition += delta;
		
		//動いたかを検知
		if(Vector3.Distance(Vector3.zero, delta) > 0.0f){
			SkillPowerUp.mSkillIconButtonMove = true;
			
			if(CheckSkillInfoDialogActiveSelf())
				mSkillPowerUp.mSkillInfoDialog.SetActive (false);
		}
	}

	/// <summary>
	/// Works in three phases: clean-up that depends on what was hit, the base release that
	/// reparents the card, then slot bookkeeping for BaseSkill or ItemBoxs targets and a
	/// recalculation. targetParent and targetGrid stay null unless a UIDragDropContainer was hit,
	/// and only then does the bookkeeping run.
	/// </summary>
	protected override void OnDragDropRelease (GameObject surface)
	{
		Debug.Log ("OnDragDropRelease : start");
		//ドロップ先情報
		Transform targetParent = null;
		Transform targetGrid = null;

		//スキル情報ダイアログが現れているかを確認
		if(CheckSkillInfoDialogActiveSelf())
			mSkillPowerUp.mSkillInfoDialog.SetActive (false);
	
		// The info dialog is closed here so the base release still places the card and the
		// colliders are restored.
		SkillPowerUp.mSkillIconButtonMove = false;
		
		if(surface != null)
		{
			Debug.Log ("surface != null");
			Debug.Log ("surface.name : " + surface.name);
			UIDragDropContainer container = surface ? NGUITools.FindInParents<UIDragDropContainer>(surface) : null;
			ExampleDragDropSurface dds = surface.GetComponent<ExampleDragDropSurface>();
			
			// This path destroys the dragged card and returns before the base release, the depth
			// reset and the collider restore at the end of this method.
			if (dds != null)
			{
				Debug.Log ("dds != null");
				GameObject go = NGUITools.AddChild(dds.gameObject, prefab);
				go.transform.localScale = dds.transform.localScale;
				Transform t = go.transform;
				t.position = UICamera.lastHit.point;
				
				if (dds.rotatePlacedObject)
					t.rotation = Quaternion.LookRotation(UICamera.lastHit.normal) * Quaternion.Euler(90f, 0f, 0f);
				
				NGUITools.Destroy(gameObject);
				return;
			}
			else
			{
				Debug.Log ("dds == null");
				if (container != null)
				{
					// Where the base release will place the card: the container's reparentTarget
					// when set, else the container itself.
					Transform myTrans = container.reparentTarget != null ? container.reparentTarget : container.transform;
					
					//ドロップ先のオブジェクトを設定する
					targetParent = container.transform.parent;
					targetGrid   = container.reparentTarget;

					//-----------------------
					//素材スキルだったらドラッグ先の設定情報を削除する

					if("ItemStorage" == myTrans.parent.name){
						// Dropping into storage first destroys placeholders named after this card.
						Debug.Log ("OnDragDropRelease ItemStorage");

						//クローンコンテナからドロップした情報を削除する
						RemoveObject (mTrans.name);
						
						// From a slot, the card is destroyed unless some child of the container's
						// GridIconList already has a name starting with its own. From Box00 the
						// base record is then cleared; from another BoxNN, every material slot
						// whose target name equals the card's name is set to null.
						if(mDragSkill != null){
							// Box00 must be tested before the general "Box" prefix, which it also
							// matches.
							if("Box00" == mDragSkill.parent.name){
								bool Find = false;
								GameObject GridPowerUpIconlist = container.transform.FindChild ("GridIconList").gameObject;

								for(int i = 0; i < GridPowerUpIconlist.transform.childCount; i++){
									if(GridPowerUpIconlist.transform.GetChild(i).name.StartsWith(mTrans.name)){
										Find = true;
										break;
									}
								}
								
								if(!Find){
									Destroy (gameObject);
								}
								
								SkillPowerUp.mPowerUpBox = null;
									
							}else if(mDragSkill.parent.name.StartsWith("Box")){
								bool Find = false;
								GameObject GridMateIconlist = container.transform.FindChild ("GridIconList").gameObject;

								for(int i = 0; i < GridMateIconlist.transform.childCount; i++){
									if(GridMateIconlist.transform.GetChild(i).name.StartsWith(mTrans.name)){
										Find = true;
										break;
									}
								}

								if(!Find){
									Debug.Log ("Destroy this.gameObject : ");
									Destroy (gameObject);
								}
								Debug.Log ("SearchSkillIcon : " + Find);
								for(int i = 0; i < SkillPowerUp.mMaterialBox.Length; i ++){
									if(SkillPowerUp.mMaterialBox[i] != null){
										Debug.Log ("mTrans.name : " + mTrans.name);
										Debug.Log ("mTargetPrefabName : " + SkillPowerUp.mMaterialBox[i].mTargetPrefabName);
										if(mTrans.name == SkillPowerUp.mMaterialBox[i].mTargetPrefabName)
										{
											Debug.Log ("mMaterialBox null 入れる: ");
											SkillPowerUp.mMaterialBox[i] = null;
										}
									}
								}
							}
						}else{
							Debug.Log ("mDragSkill = null : ");
						}
					}else{
						Debug.Log ("trans.parent.name != ItemStorage : ");
					}

				}
			}
		}
		else
		{
			//-----------------------
			//outside Add clone Item Delete
			Debug.Log ("surface : null");
			Debug.Log ("add Clone Item Delete : ");
			
			// mGrid is the grid found at drag start, so placeholders are removed only when the
			// card was taken from storage.
			Transform parent = mGrid.transform.parent;

			if("ItemStorage" == parent.name){
				RemoveObject (mTrans.name);
			}
		}

		// The bookkeeping below relies on this having already reparented the card into targetGrid.
		base.OnDragDropRelease (surface);

		if(surface != null && targetParent != null)
		{
			Debug.Log ("カード設定.. surface.name : " + surface.name);

			//-----
			//設定ボタン判定 PowerUpBox判定
			if("BaseSkill" == targetParent.name ){
				Debug.Log ("パワーアップボックスリリース");
				// PowerUpボックステーブルのオブジェクト数が2個以上の場合、前のオブジェクトを削除する
				//  (オブジェクトを追加する前に判定をとると最大数2で判定できる)
				if(targetGrid.transform.childCount >= 2)
				{
					// Two or more children mean an older card shares the base grid with this one,
					// and RemoveSkillCard evicts it; the exception is a drag that started in
					// Grid00, where the card is only returning.
					if(mDragSkill == null){
						RemoveSkillCard (targetGrid, SkillPowerUp.mPowerUpBox);
					}else if("Grid00" != mDragSkill.name){
						RemoveSkillCard (targetGrid, SkillPowerUp.mPowerUpBox);
					}
				}
					
				if(mDragSkill != null){
					if("Grid00" != mDragSkill.name){
						Debug.Log ("mDragSkill.name : " + mDragSkill.name);
						Debug.Log ("素材スキルからベーススキルに設定 : ");
						// The source index is the grid name after its first five characters:
						// Grid03 gives "3", so index 2. The material record moves to mPowerUpBox;
						// a SkillIconMat card and its record are renamed SkillIconBase, and the
						// material slot is emptied.
						int MatelialBoxIndex = int.Parse(mDragSkill.transform.name.Substring(5)) - 1;

						SkillPowerUp.mPowerUpBox = SkillPowerUp.mMaterialBox [MatelialBoxIndex];
						
						if(gameObject.name.Contains("SkillIconMat")){
							gameObject.name = "SkillIconBase";
							SkillPowerUp.mPowerUpBox.mTargetPrefabName = gameObject.name;
						}
						Debug.Log ("パワーアップボックスにスキルカード設定... 完了 1");

						SkillPowerUp.mMaterialBox[MatelialBoxIndex] = null;
					}

				}else{

					//パワーアップボックスにスキルカードを登録
					Debug.Log ("gameObject.name : " + gameObject.name);
					// From storage the base record becomes the first prefab info whose target name
					// equals the card's name; with no match mPowerUpBox keeps its previous value.
					Debug.Log ("mSkillPowerUp.mPrefabInfo.Count : " + mSkillPowerUp.mPrefabInfo.Count);

					foreach(SkillPrefabInfo skillInfo in mSkillPowerUp.mPrefabInfo){
						if(skillInfo.mTargetPrefabName == gameObject.name){	
							Debug.Log ("パワーアップボックスにスキルカード設定... 完了 2");

							SkillPowerUp.mPowerUpBox = skillInfo;
							
							if(gameObject.name.Contains("SkillIconMat")){
								gameObject.name = "SkillIconBase";
								SkillPowerUp.mPowerUpBox.mTargetPrefabName = gameObject.name;
							}
							
							break;
						}
					}
				}

				//---------------
				//素材ボックス判定 MaterialBox判定
			}else if("ItemBoxs" == targetParent.name)
			{
				// The target slot index comes from targetGrid's name, e.g. Grid05 gives 4. A grid
				// with fewer than two children held nothing but the dropped card.
				GameObject selfSkillObj = gameObject;
				GameObject srcObj = null; 
				
				//ドロップ先のゲームオブジェクト名を取得する
				int GridIndex = int.Parse(targetGrid.name.Substring(5)) - 1;
				
				Debug.Log ("素材ボックス" + GridIndex.ToString() +"番目に" + selfSkillObj + "を設定");
				//ドロップ先に素材スキルが空の場合、置くだけ
				if(targetGrid.transform.childCount < 2)
				{
					Debug.Log ("ドラッグ先の素材スキル空... : ");
					if(mDragSkill != null){
						// From the base slot, with a record present, the base record moves into
						// the target slot and the card is renamed for it: GridIndex 2 gives
						// SkillIconMat003.
						if(mDragSkill.parent.name == "Box00" && SkillPowerUp.mPowerUpBox != null)
						{
							Debug.Log ("ベースから空の素材ボックスへ : ");
							
							SkillPowerUp.mMaterialBox[GridIndex] = SkillPowerUp.mPowerUpBox;
							
							if(gameObject.name.Contains("SkillIconBase")){
								Debug.Log ("Rename : SkillIconBase > SkillIconMat00*");
								gameObject.name = "SkillIconMat" + (GridIndex+1).ToString("000");
								SkillPowerUp.mMaterialBox[GridIndex].mTargetPrefabName = gameObject.name;
							}
							
							SkillPowerUp.mPowerUpBox = null;
						}else{
							
							// Between material slots the record is renamed while still at
							// tempIndex, then copied to GridIndex, and the old slot is cleared
							// unless the card was dropped on the same slot. Example: Grid01 to
							// Grid04 renames to SkillIconMat004, fills slot 3 and nulls slot 0.
							int tempIndex = int.Parse(mDragSkill.transform.name.Substring(5)) - 1;
							Debug.Log ("tempIndex : " + tempIndex);
							Debug.Log ("GridIndex : " + GridIndex);

							if(gameObject.name.Contains("SkillIconMat")){
								gameObject.name = "SkillIconMat" + (GridIndex+1).ToString("000");
								SkillPowerUp.mMaterialBox[tempIndex].mTargetPrefabName = gameObject.name;
							}
							
							Debug.Log ("素材→空の素材ボックスへ移動");

							SkillPowerUp.mMaterialBox[GridIndex] = SkillPowerUp.mMaterialBox[tempIndex];

							if(GridIndex != tempIndex)
								SkillPowerUp.mMaterialBox[tempIndex] = null;
						}
					}else{
						Debug.Log ("gameObject.name : " + gameObject.name);
						
						// Every matching prefab info is written to the slot, so with several
						// matches the last one stays.
						foreach(SkillPrefabInfo skillInfo in mSkillPowerUp.mPrefabInfo){
							if(skillInfo.mTargetPrefabName == gameObject.name){	
								Debug.Log ("素材ボックスにスキルカードを設定");
								
								SkillPowerUp.mMaterialBox[GridIndex] = skillInfo;
							}
						}
					}
				//ドロップ先に素材スキルの持っている場合、ドラッグ先のアイテムが削除
				}else{
					Debug.Log ("カードボックス/パワーアップボックス... : ");
					// From storage or the base: the occupant is evicted by RemoveSkillCard, the
					// base record is cleared when the card came from the base, and the slot takes
					// the prefab info matching the card's name.
					if(mDragSkill == null || "Box00" == mDragSkill.parent.name){
						RemoveSkillCard (targetGrid, SkillPowerUp.mMaterialBox[GridIndex]);

						if(mDragSkill != null)
							SkillPowerUp.mPowerUpBox = null;

						foreach(SkillPrefabInfo skillInfo in mSkillPowerUp.mPrefabInfo){
							if(skillInfo.mTargetPrefabName == gameObject.name){					
								SkillPowerUp.mMaterialBox[GridIndex] = skillInfo;
							}
						}	
					}else{
						Debug.Log ("スキルボックス同士...");
						// Two material slots swap: the first child of the target grid not named
						// like the dragged card moves into the source grid.
						for(int i = 0; i < targetGrid.transform.childCount; i++){
							GameObject gameObj = targetGrid.transform.GetChild(i).gameObject;
							
							if(selfSkillObj.name != gameObj.name){
								srcObj = gameObj;
								break;
							}
						}
						
						//-----------------------
						srcObj.transform.parent = mDragSkill.transform;
						srcObj.transform.localScale = mDragSkill.transform.localScale;
						srcObj.transform.localPosition  = mDragSkill.transform.localPosition;
						
						//ドロップ先の素材物障害を置き換える
						int selfIndex = int.Parse(selfSkillObj.transform.parent.name.Substring(5)) - 1;
						int targetIndex = int.Parse(srcObj.transform.parent.name.Substring(5)) - 1;
						Debug.Log ("OverSkillIndex: " + selfIndex);
						Debug.Log ("UnderSkillIndex:" + targetIndex);
						
						SkillPrefabInfo tempInfo;
						tempInfo = SkillPowerUp.mMaterialBox [selfIndex];
						
						SkillPowerUp.mMaterialBox [selfIndex] = SkillPowerUp.mMaterialBox [targetIndex];
						SkillPowerUp.mMaterialBox [targetIndex] = tempInfo;

						if(SkillPowerUp.mMaterialBox [selfIndex] != null && SkillPowerUp.mMaterialBox [selfIndex].mTargetPrefabName.Contains("SkillIconMat")){
							selfSkillObj.name = "SkillIconMat" + int.Parse(selfSkillObj.transform.parent.name.Substring(5)).ToString("000");
							SkillPowerUp.mMaterialBox [selfIndex].mTargetPrefabName = selfSkillObj.name;
						}
						if(SkillPowerUp.mMaterialBox [targetIndex] != null && SkillPowerUp.mMaterialBox [targetIndex].mTargetPrefabName.Contains("SkillIconMat")){
							srcObj.name = "SkillIconMat" + int.Parse(srcObj.transform.parent.name.Substring(5)).ToString("000");
							SkillPowerUp.mMaterialBox [targetIndex].mTargetPrefabName = srcObj.name;
						}
					}
				}
			}

			//-----
			//力と会心値の計算へ
			Debug.Log ("今計算だ!!");
			// Reached only after a container drop, once the records above are settled.
			mSkillPowerUp.setPowerUpInfo ();
			
		}

		// Undoes what OnDragDropStart changed: navigation colliders on, depth down by 100, moved
		// flag off, and both slot groups on again, including any base slot lock set during the
		// drag.
		SetButtonCollider (true);
		SetSpriteDepth (-100, -10);
		
		SkillPowerUp.mSkillIconButtonMove = false;
		SetMaterialBoxCollider (true);
		SetBaseSkillBoxCollider (true);

		AudioToolkitRequest.PlaySE("CALLERO_SE_0030");
		Debug.Log ("SkillDoragDropPowerUp.cs : OnDragDropRelease : End");
	}

	//設定してあるスキルカードを削除する
	/*
		Target : スキルを削除するボックスオブジェクト
		SkillInfo : 判別用のスキル情報
	*/
	void RemoveSkillCard(Transform Target, SkillPrefabInfo SkillInfo){

		// The occupant is the first child of Target whose name differs from the dropped card. If a
		// clone of it is in mCloneConteainer, the occupant returns to the storage grid at that
		// clone's scale and position with Disable hidden. Destroy is deferred to the end of the
		// frame, so the clone RemoveObject just destroyed can still be read. Otherwise the
		// occupant is destroyed unless SkillInfo is null; SkillInfo is only tested for null.
		GameObject overObj = gameObject;
		GameObject underObj = null;
		Debug.Log ("RemoveSkillCard : start");
		Debug.Log ("Target.transform.childCount : " + Target.transform.childCount);
		for (int i = 0; i < Target.transform.childCount; i++) {
			//ドロップ先の素材物障害を置き換える
			GameObject childSkill = Target.transform.GetChild (i).gameObject;

			Debug.Log ("OverSkill.name : " + overObj.name);
			Debug.Log ("childSkill.name : " + childSkill.name);
			
			if (overObj.name != childSkill.name) {
				underObj = childSkill;
				break;
			}
		}

		Debug.Log ("UnderSkill.name : " + underObj.name);
		
		//素材スキルボックスに設定されているスキルを削除する
		RemoveObject (underObj.name);

		GameObject GridIconPowerUpList = mRoot.transform.FindChild ("CenterAnchor/SkillPowerUp/ItemStorage/GridIconList").gameObject;
		
		foreach (GameObject obj in SkillPowerUp.mCloneConteainer) {
			//装備しているスキルが見つかったらベーススキルをクローンスキルのみにする
			if(obj != null && obj.name.StartsWith (underObj.name)){
				//座標を合わせる
				underObj.transform.parent = GridIconPowerUpList.transform;
				underObj.gameObject.transform.localScale = obj.transform.localScale;
				underObj.gameObject.transform.localPosition = obj.transform.localPosition;
				
				//スキルボックスに存在するスキルのDisableパネルを非表示にする
				underObj.gameObject.transform.FindChild ("Disable").gameObject.SetActive (false);

				Debug.Log ("SetActive false : ");
				
				SkillInfo = null;
				break;
			}
		}

		if (SkillInfo != null) {
			Destroy (underObj);
		}
		
		Debug.Log (underObj.name + "設定されて" + overObj.name + "で上書き");
	}

	void RemoveObject(string name){
		//---
		//カードボックスから選んだスキルを削除する
		//前確認したスキルを削除する
		Debug.Log ("RemoveObject : start  name : " + name);
		// The prefix test matches Unity's "(Clone)" suffix on copies. Destroyed entries stay in
		// the list and later compare equal to null, hence the skip.
		foreach (GameObject Clone in SkillPowerUp.mCloneConteainer) {
			
			if(Clone == null) continue;
						
			Debug.Log ("Clone.gameObject.name : " + Clone.gameObject.name);

			//カードボックスにあるスキルと今選択しているスキルと同じかを判別する
			if(Clone.gameObject.name.StartsWith(name)){
				Debug.Log ("clone destroy : ");
				Destroy (Clone);
			}
		}
	}
	
	public bool CheckSkillInfoDialogActiveSelf(){
		// GameObject.Find returns only active objects, so DialogPanel must be active; the result
		// is the dialog's own active flag, not its visibility in the hierarchy.
		GameObject dialogPanel = GameObject.Find ("DialogPanel");
		return  dialogPanel.transform.FindChild ("SkillInfoDialog").gameObject.activeSelf;
	}

	//スキルの位置を調整
	void SetSpriteDepth(int Render, int Order){
		// Each direct child is expected to carry a UIWidget. Start passes 100 and release -100, so
		// a full drag leaves depths as they were.
		gameObject.GetComponent<UIWidget> ().depth += Render;
		
		for (int i = 0; i < gameObject.transform.childCount; i ++) {
			Transform obj = gameObject.transform.GetChild(i);
			if(obj != null){
				obj.gameObject.GetComponent<UIWidget> ().depth += Render;
			}			
		}
	}

	//----
	//メインメニューボタンのコライダー制限
	void SetButtonCollider (bool enabled_) {

		// The power-up button and its Disable child are optional; the return, sort, page and
		// bottom menu buttons are expected to exist. False during a drag, true after release.
		Transform button = mRoot.transform.transform.Find ("CenterAnchor/SkillPowerUp/PowerUpButton");
		
		if( button != null ){
			BoxCollider boxButton = button.gameObject.GetComponent<BoxCollider> ();
			boxButton.enabled = enabled_;
		}
		
		Transform disableButton = mRoot.transform.transform.Find ("CenterAnchor/SkillPowerUp/PowerUpButton/Disable");
		if( disableButton != null ){
			BoxCollider boxButton = disableButton.gameObject.GetComponent<BoxCollider> ();
			boxButton.enabled = enabled_;
		}
		
		GameObject  menuUI = mRoot.transform.transform.Find ("CenterAnchor/SkillPowerUp/ButtonReturnMenu").gameObject;
		BoxCollider box = menuUI.GetComponent<BoxCollider> ();
		box.enabled = enabled_;
		
		GameObject  sortButton1 = mRoot.transform.transform.Find ("CenterAnchor/SkillPowerUp/ItemStorage/SortButton1").gameObject;
		BoxCollider boxSort1 = sortButton1.GetComponent<BoxCollider> ();
		boxSort1.enabled = enabled_;

		GameObject  sortButton2 = mRoot.transform.transform.Find ("CenterAnchor/SkillPowerUp/ItemStorage/SortButton2").gameObject;
		BoxCollider boxSort2 = sortButton2.GetComponent<BoxCollider> ();
		boxSort2.enabled = enabled_;

		GameObject  backButton = mRoot.transform.transform.Find ("CenterAnchor/SkillPowerUp/ItemStorage/ButtonBack").gameObject;
		BoxCollider boxBack = backButton.GetComponent<BoxCollider> ();
		boxBack.enabled = enabled_;

		GameObject  nextButton = mRoot.transform.transform.Find ("CenterAnchor/SkillPowerUp/ItemStorage/ButtonNext").gameObject;
		BoxCollider boxNext = nextButton.GetComponent<BoxCollider> ();
		boxNext.enabled = enabled_;

		GameObject  homeUI = mRoot.transform.transform.Find ("BottomAnchor/BottomMenu/ButtonHome/").gameObject;
		BoxCollider box_ = homeUI.GetComponent<BoxCollider> ();
		box_.enabled = enabled_;
		
		GameObject  characterUI = mRoot.transform.transform.Find ("BottomAnchor/BottomMenu/ButtonCharacter/").gameObject;
		BoxCollider box1 = characterUI.GetComponent<BoxCollider> ();
		box1.enabled = enabled_;
		
		GameObject  battleUI = mRoot.transform.transform.Find ("BottomAnchor/BottomMenu/ButtonBattle/").gameObject;
		BoxCollider box2 = battleUI.GetComponent<BoxCollider> ();
		box2.enabled = enabled_;
		
		GameObject  lotUI = mRoot.transform.transform.Find ("BottomAnchor/BottomMenu/ButtonLot/").gameObject;
		BoxCollider box3 = lotUI.GetComponent<BoxCollider> ();
		box3.enabled = enabled_;
		
		GameObject  shopUI = mRoot.transform.transform.Find ("BottomAnchor/BottomMenu/ButtonShop/").gameObject;
		BoxCollider box4 = shopUI.GetComponent<BoxCollider> ();
		box4.enabled = enabled_;
		
		GameObject  friendUI = mRoot.transform.transform.Find ("BottomAnchor/BottomMenu/ButtonFriend/").gameObject;
		BoxCollider box5 = friendUI.GetComponent<BoxCollider> ();
		box5.enabled = enabled_;
		
	}

	//----
	//素材ボックスのコライダー制限
	void SetMaterialBoxCollider(bool enabled_){
		// i from 0 to 4 gives Box01 to Box05 with grids Grid01 to Grid05, and every card inside a
		// grid is switched along with its box.
		for (int i = 0; i < 5; i++) {
			
			string value = (i + 1).ToString (); //配列添字0以降のインデックスの確保			
			GameObject mateUI = mRoot.transform.transform.Find ("CenterAnchor/SkillPowerUp/ItemBoxs/Box0" + value).gameObject;
			
			BoxCollider box = mateUI.GetComponent<BoxCollider> ();
			box.enabled = enabled_;
			
			GameObject mateGridUI = mateUI.transform.FindChild ("Grid0" + value).gameObject;
			
			for (int j = 0; j < mateGridUI.transform.childCount; j ++) {
				GameObject boxObj = mateGridUI.transform.GetChild (j).gameObject;			
				
				BoxCollider boxC = boxObj.GetComponent<BoxCollider> ();
				boxC.enabled = enabled_;
			}
		}
	}
	//----
	//ベーススキルボックスのコライダー制限
	void SetBaseSkillBoxCollider(bool enabled_){
		// The same switch for the base slot Box00 and each card under its Grid00.
		GameObject baseUI = mRoot.transform.transform.Find ("CenterAnchor/SkillPowerUp/BaseSkill/Box00").gameObject;
		BoxCollider box = baseUI.GetComponent<BoxCollider> ();
		box.enabled = enabled_;
		
		GameObject baseGridUI = baseUI.transform.FindChild ("Grid00").gameObject;
		
		for (int i = 0; i < baseGridUI.transform.childCount; i ++) {
			GameObject boxObj = baseGridUI.transform.GetChild (i).gameObject;			
			
			BoxCollider boxC = boxObj.GetComponent<BoxCollider> ();
			boxC.enabled = enabled_;
		}
	}

	//スキルリストが登録されているかを検索
	private bool SearchSkillBoxConteainer(SkillPrefabInfo[] SkillBoxConteainer, SkillPrefabInfo SkillInfo){
					
		// True as soon as a non-null entry shares SkillInfo's card id; null entries are skipped,
		// and an empty array gives false.
		foreach(SkillPrefabInfo info in SkillBoxConteainer){
			//スキルが設定されていたら処理を抜ける
			if(info != null){
				if(SkillInfo.mCardId == info.mCardId){
					return true;
				}
			}
		}
		return false;
	}
	//スキルリストが登録されているかを検索(アイコンのみを検索)
	private bool SearchItemIconConteainer(SkillPrefabInfo[] SkillBoxConteainer, SkillPrefabInfo SkillInfo){
		
		// Entries are only checked for being non-null: true when the array holds any entry and
		// SkillInfo's prefab name contains "Ico", false for an empty or all-null array or a null
		// SkillInfo.
		foreach(SkillPrefabInfo info in SkillBoxConteainer){
			//スキルが設定されていたら処理を抜ける
			if(info != null){
				//名前の頭にアイコンがついているかを調べる
				if(SkillInfo != null){
					if(SkillInfo.mPrefabName.Contains ("Ico")){
						return true;
					}
				}
			}
		}
		return false;
	}

}
