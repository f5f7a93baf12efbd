/*
 * Handles dragging skill icons between a card box and numbered skill slots on a skill-setting
 * screen, extending NGUI's UIDragDropItem. OnDragDropStart blocks multi-touch and turns off the
 * screen's buttons. If the drag starts in the card box, it leaves a disabled clone in the box; if
 * it starts in a slot, it stores that slot in the static mDragSkill. OnDragDropRelease removes
 * clones and lets the base class reparent the icon. It then updates the static per-deck table
 * DragDropRoot.mSkillSetBox by assigning, moving, swapping or replacing a slot's skill, and
 * recalculates the deck bonus. OnDragDropStart must run first, because it sets mRoot, mParent and
 * mGrid, which later steps read.
 */
using UnityEngine;

public class SkillDragDropItem : UIDragDropItem {
	// 生成するオブジェクト
	public GameObject prefab;
	/// <summary>
	/// Found in OnDragDropStart; its mDeckIndex counts from 1 and picks the row of mSkillSetBox, so
	/// deck 1 uses row 0.
	/// </summary>
	private SceneResources mSceneResources;
	public DragDropRoot mDragDropRoot;		// ダグドロップ系の処理を行うプロパティが置かれているGameObject
	/// <summary>
	/// Static, so all icons share it. It holds the source slot when a drag starts outside
	/// ItemStorage and is null for card-box drags; release uses it to tell a slot move apart from a
	/// card-box drop.
	/// </summary>
	static Transform mDragSkill = null;

    /// <summary>
    /// カードボックスのグリッドを毎フレーム再配置する
    /// </summary>

    void Update()
    {
        // mRoot is only assigned in OnDragDropStart, so the grid is left alone until this icon has
        // been dragged at least once; after that it is repositioned every frame.
        if ( mRoot != null ) {
            GameObject IconPanel = mRoot.transform.FindChild("CenterAnchor/SkillSetting/ItemStorage/GridIconList").gameObject;
            IconPanel.GetComponent<UIGrid>().repositionNow = true;
        }
	}

    /// <summary>
    /// When the drag operation starts we want to temporarily disable the scroll view, given that the object
    /// we're dragging is tied to it and we don't want it moving around.
    /// </summary>
    protected override void OnDragDropStart()
    {
		// SE取得用
		GameObject _SfObj = GameObject.Find("SceneResources") ;
		if( null != _SfObj )
		{
			mSceneResources = _SfObj.GetComponent(typeof(SceneResources)) as SceneResources ;
		}

        // With two or more touches, the start stops here: the sound lookup has run, but nothing
        // has been disabled or reparented yet.
        if (Input.touchCount > 1) return;

        if (mDragScrollView != null) mDragScrollView.enabled = false;

		// マルチタッチをするとドラッグ操作ができてしまうことの対策
		DragDropRoot.mSkillIconButtonMove = true;
		// The button is disabled if there is one; the bare collider is used only when there is no
		// button.
		if (mButton != null)
			mButton.isEnabled = false;
		else if (mCollider != null)
			mCollider.enabled = false;

        mTouchID = UICamera.currentTouchID;
        mParent = mTrans.parent;
        mRoot = NGUITools.FindInParents<UIRoot>(mParent);
        mGrid = NGUITools.FindInParents<UIGrid>(mParent);
        mTable = NGUITools.FindInParents<UITable>(mParent);

		// This must come after mRoot is found above, because SetButtonCollider resolves every
		// button path from mRoot.
		SetButtonCollider (false);
		mDragSkill = null;

		// スキルスロットからスキル変更時にアイコンを移動された時の処理
		// (カードボックスからドラッグして、スキルセットのスロットにアイコンを移動された時はクローンを生成する
		// スキルスロットからドラッグして移動させた時はアイコンのクローンを生成しない。
		// 実際にアイコンが移動しているため複製はいらない。)
		if ( "ItemStorage" == mParent.parent.name ) {
			Debug.Log("カードボックスクリック");
			// スキルベースのクローン(スキルセットしているスキルの元になっている)
			GameObject _CloneSkill = NGUITools.AddChild(transform.parent.gameObject, gameObject);

			// (Clone)という名前が邪魔なので除去
			int pos = -1;
			// Strips Unity's clone suffix so prefix matching on names works; for example
			// "Icon(Clone)" gives pos 4, which leaves "Icon".
			if( ( pos = _CloneSkill.name.IndexOf("(Clone)") ) > -1 ) {
				_CloneSkill.name = _CloneSkill.name.Substring(0, pos);
			}
			_CloneSkill.transform.localPosition = transform.localPosition;
			_CloneSkill.transform.localRotation = transform.localRotation;
			_CloneSkill.transform.localScale = transform.localScale;
			// The clone keeps the original's local transform and shows its "Disable" child, so the
			// box still shows the card as in use; RemoveSkillCard hides it again when the card
			// returns.
			_CloneSkill.transform.FindChild("Disable").gameObject.SetActive(true);

			// Registering the clone in the shared container lets RemoveObject and RemoveSkillCard
			// find it later by name prefix.
			DragDropRoot.mCloneConteainer.Add(_CloneSkill);
		}
		else {
			Debug.Log("スキルセットをクリック");
			// Read before the reparent below, so this is still the slot the icon sat in.
			mDragSkill = mTrans.parent;		// カードBOXをドラッグするとmParentが変わる
		}

        // Moving the icon under the drag root lifts it out of the slot or grid it came from.
        if (UIDragDropRoot.root != null)
        mTrans.parent = UIDragDropRoot.root;

        Vector3 pos2 = mTrans.localPosition;
        pos2.z = 0f;
        mTrans.localPosition = pos2;

        TweenPosition tp = GetComponent<TweenPosition>();
        if (tp != null) tp.enabled = false;

        SpringPosition sp = GetComponent<SpringPosition>();
        if (sp != null) sp.enabled = false;

        NGUITools.MarkParentAsChanged(gameObject);

        // Repositioning the old table or grid closes the gap the icon left.
        if (mTable != null) mTable.repositionNow = true;
        if (mGrid != null) mGrid.repositionNow = true;

        // Raises the depth of this widget and its direct children by 100 so the icon draws above
        // the panels; the release path subtracts the same amount.
        SetSpriteDepth ( 100, 10 );
    }

    /// <summary>
    /// Drag the object along the plane.
    /// </summary>

    protected override void OnDragDropMove(Vector3 delta)
    {
        mTrans.localPosition += delta;

		// True for any nonzero movement, so even a tiny drag counts as a move and closes the info
		// dialog.
		if ( Vector3.Distance(Vector3.zero, delta) > 0 ) {
			DragDropRoot.mSkillIconButtonMove = true;

			// スキルセットシーンターンのダイアログの表示をオフにする
			if( CheckSkillInfoDialogActiveSelf() ) {
				mDragDropRoot.setSkillInfoDialog(false);
			}
		}
    }

    /// <summary>
    /// Drop the object onto the surface.
    /// </summary>

    protected override void OnDragDropRelease(GameObject surface)
    {
		// Both stay null unless a UIDragDropContainer is found; the slot logic after the base call
		// runs only when they are set.
		Transform ParentTransform = null;
		Transform ReparentTarget = null;

		// スキルセットシーンのスキル説明ダイアログ表示中はダイアログを閉じてからドロップ処理を行う
		if( CheckSkillInfoDialogActiveSelf() ) {
			mDragDropRoot.setSkillInfoDialog(false);
		}

		// ドラッグ関連処理を無効
		DragDropRoot.mSkillIconButtonMove = false;

        if (surface != null)
        {
            UIDragDropContainer container = surface ? NGUITools.FindInParents<UIDragDropContainer>(surface) : null;
            ExampleDragDropSurface dds = surface.GetComponent<ExampleDragDropSurface>();

            if (dds != null)
            {
                // The example surface spawns the prefab at the hit point and destroys the icon,
                // then returns at once, so none of the slot, button, depth, sound or bonus steps
                // below run in this case.
                GameObject clone = NGUITools.AddChild(dds.gameObject, prefab);
                clone.transform.localScale = dds.transform.localScale;

                Transform ct = clone.transform;
                ct.position = UICamera.lastHit.point;
                if (dds.rotatePlacedObject) ct.rotation = Quaternion.LookRotation(UICamera.lastHit.normal) * Quaternion.Euler(90f, 0f, 0f);

                NGUITools.Destroy(gameObject);
                return;
            }
			else if( container != null ) {
				if ( "ItemStorage" == container.name ) {	// カードスロットにドロップした時の処理
					// RemoveObject matches by prefix, so every container clone whose name starts
					// with this icon's name is destroyed.
					RemoveObject ( transform.name );	// アイテムストレージの背景にドロップしたときはクローンを削除

					// カードボックス内でのドラッグ時は、ItemStrageへドロップして終了
					if ( null != mDragSkill ) {
						// A parent name starting with "Box" marks a drag that came from a skill
						// slot and was dropped back into the card box.
						if ( mDragSkill.parent.name.StartsWith("Box") ) {

							// マルチドラッグ対策：同名アイコンがあれば、対象のアイコンだけ削除
							bool IsExistence = false;
							GameObject _IconList = container.transform.FindChild("GridIconList").gameObject;
							// The icon is destroyed only if no grid icon already starts with its
							// name; otherwise it stays for the base class to reparent.
							for ( int n = 0; n < _IconList.transform.childCount; n++ ) {
								if ( _IconList.transform.GetChild(n).name.StartsWith(transform.name) ) {
									IsExistence = true;
									break;
								}
							}
							if ( !IsExistence ) {
								Destroy(gameObject);
							}

							// カードボックス内でドラッグ操作時はスキルスロットのスキル情報を削除する
							for ( int n = 0; n < DragDropRoot.mSkillSetBox[mSceneResources.mDeckIndex - 1].Length; n++ ) {
								if ( null != DragDropRoot.mSkillSetBox[mSceneResources.mDeckIndex - 1][n] ) {
									if ( transform.name == DragDropRoot.mSkillSetBox[mSceneResources.mDeckIndex - 1][n].mTargetPrefabName ) {
										DragDropRoot.mSkillSetBox[mSceneResources.mDeckIndex - 1][n] = null;
									}
								}
							}
						}
					}
				}

				// Saved for after the base call, which places the icon under the container's
				// reparent target.
				ParentTransform = container.transform.parent;
				ReparentTarget = container.reparentTarget;
			}
        }
        else
        {
			// With no drop surface, mGrid comes from the start of the drag; if that grid sits
			// under ItemStorage, the card-box clone is removed.
			Transform _SkillStorage = mGrid.transform.parent ;
			if ( "ItemStorage" == _SkillStorage.name ) {	// Dropフィールドを取得できない場合
				RemoveObject ( transform.name );
			}
        }

        // The checks below read ReparentTarget's children and this icon's new parent, so they
        // depend on this call having moved the icon first.
        base.OnDragDropRelease(surface);

		// スキルスロットへドロップした時のみ実行
		if ( null != surface && null != ParentTransform ) {
			GameObject _DragSkill = gameObject;		// ドラッグしているスキル
			GameObject _PalentSkill = null;			// スキャン時の上書き処理用

			// スキルセットの箱にスキルを設定した時
			if ( "SkillSet" == ParentTransform.name ) {
				// The slot name is a five-character prefix followed by a number; for example
				// "Slot03" gives "3", so the index is 2. A non-numeric suffix makes int.Parse
				// throw.
				int index = int.Parse(ReparentTarget.name.Substring(5)) - 1;
				Debug.Log("スキルボックス" + index + "番目に" + _DragSkill + "を設定");
				
				// スキルスロットに設定したスキルの情報をデッキ情報へ設定
				if( ReparentTarget.transform.childCount < 2 ) {
					if ( null != mDragSkill ) {
						// The source slot's entry is cleared so the skill is not held by two
						// slots.
						int preIndex = int.Parse(mDragSkill.transform.name.Substring(5)) - 1;
						DragDropRoot.mSkillSetBox[mSceneResources.mDeckIndex - 1][preIndex] = null;	// 移動前のスロット情報/センタリングラベルを削除する
						Debug.Log(preIndex + "番目から " + index + "番目に移動");
					}

					// There is no break, so if several entries share the name, the last match is
					// stored.
					foreach ( SkillPrefabInfo _Info in mDragDropRoot.mPrefabInfo ) {
						if ( _Info.mTargetPrefabName == gameObject.name ) {		// 同じ名前を設定(生成時に設定した値なので、これがユニークキーになる)
							DragDropRoot.mSkillSetBox[mSceneResources.mDeckIndex - 1][index] = _Info;
						}
					}
				}
				// すでにスキルセットしているスキルがある場合
				else {
					Debug.Log("スキルボックスに何か入っている");
					if ( null != mDragSkill ) {		// ドラッグ対象がスキルボックス内の場合
						Debug.Log("スキルボックス内の入れ替え.");
						// 一つしか子要素がないはずのオブジェクトだが、実際は複数回まわる(タイミングの問題だと思われる)
						for(int count = 0; count < ReparentTarget.transform.childCount; count++)
						{
							GameObject child = ReparentTarget.transform.GetChild(count).gameObject;		// 生成側からいじっているので子要素の取得方法がおかしい
							if( _DragSkill.name != child.name ) {		// ドラッグしているスキルと違うオブジェクト
								_PalentSkill = child;
								break;
							}
						}

						// 親要素のスキルを交換(親要素と子要素の名前が違うなら、それらを入れ替える)
						_PalentSkill.transform.parent = mDragSkill.transform;
						_PalentSkill.transform.localScale = mDragSkill.localScale;
						_PalentSkill.transform.localPosition = mDragSkill.localPosition;

						// After the exchange, OverSkillIndex is the dragged icon's new slot and
						// UnderSkillIndex is its old slot; swapping the two entries keeps the
						// table in line with the icons.
						int OverSkillIndex = int.Parse(_DragSkill.transform.parent.name.Substring(5)) - 1;		// 上にあるスキルのインデックス
						int UnderSkillIndex = int.Parse(_PalentSkill.transform.parent.name.Substring(5)) - 1;	// 下にあるスキルのインデックス
						Debug.Log("OverSkillIndex: " + OverSkillIndex);
						Debug.Log("UnderSkillIndex:" + UnderSkillIndex);

						// スキル設定入れ替え
						SkillPrefabInfo _Temp = DragDropRoot.mSkillSetBox[mSceneResources.mDeckIndex - 1][OverSkillIndex];
						DragDropRoot.mSkillSetBox[mSceneResources.mDeckIndex - 1][OverSkillIndex] = DragDropRoot.mSkillSetBox[mSceneResources.mDeckIndex - 1][UnderSkillIndex];
						DragDropRoot.mSkillSetBox[mSceneResources.mDeckIndex - 1][UnderSkillIndex] = _Temp;
					}
					// スキルボックス外からドラッグ
					else {
						Debug.Log("カードボックスと入れ替え");
						// ドラッグ対象と入れ替わるスキルを一旦削除
						RemoveSkillCard ( ReparentTarget, DragDropRoot.mSkillSetBox[mSceneResources.mDeckIndex - 1][index] );

						foreach ( SkillPrefabInfo _Info in mDragDropRoot.mPrefabInfo ) {
							if ( _Info.mTargetPrefabName == gameObject.name ) {		// 同じ名前を設定(生成時に設定した値なので、これがユニークキーになる)
								DragDropRoot.mSkillSetBox[mSceneResources.mDeckIndex - 1][index] = _Info;
							}
						}
					}
				}
			}
		}

		// Undoes the button lock from OnDragDropStart.
		SetButtonCollider (true);

        // Undoes the +100 depth raised at drag start.
        SetSpriteDepth ( -100, -10 );
		DragDropRoot.mSkillIconButtonMove = false;
		// カードドロップ時のSE
		AudioToolkitRequest.PlaySE("CALLERO_SE_0030");

		// スキルボーナスの再設定
		mDragDropRoot.SetDeckBonus();
		// 表示もリセットする
		mDragDropRoot.ViewDeckBonusSkillSetting();
    }

	/// <summary>
	/// スキルセットを上書きする場合は、上書きする対象のスキルカードをスロットから除外
	/// </summary>
	private void RemoveSkillCard ( Transform Target, SkillPrefabInfo SkillInfo )
	{
        // Target is the slot. Its first child whose name differs from the dragged icon is the
        // skill being replaced.
        GameObject taregtGameObject = gameObject;
        GameObject child = null;
		
		// やっていることは自分以外の子要素のゲームオブジェクトを探している
        for(int count = 0; count < Target.transform.childCount; count++)
        {
            GameObject check = Target.transform.GetChild(count).gameObject;		// 生成側からいじっているので子要素の取得方法がおかしい
            if(taregtGameObject.name != check.name)
            {
                child = check;
                break;
            }
        }

		// カードボックスのクローンとスキルベースのクローンを削除
		RemoveObject ( child.name );

		// カードボックスグリッド
		GameObject popPanelGrid = mRoot.transform.FindChild("CenterAnchor/SkillSetting/ItemStorage/GridIconList").gameObject;
		foreach ( GameObject _CardObj in DragDropRoot.mCloneConteainer ) {
			if ( null != _CardObj ) {
				// A matching clone means the card came from the box: the old skill is moved back
				// into the grid at the clone's spot with its "Disable" marker hidden.
				if ( _CardObj.name.StartsWith(child.name) ) {
					child.transform.parent = popPanelGrid.transform;
					child.gameObject.transform.localScale = _CardObj.transform.localScale;
					child.gameObject.transform.localPosition = _CardObj.transform.localPosition;
					child.gameObject.transform.FindChild("Disable").gameObject.SetActive(false);
					// Setting the local copy to null records that a clone was found; the caller's
					// value is not changed.
					SkillInfo = null;
					break;
				}
			}
		}

		// スロットから移動したが、Clone更新に成功しなかった時(deckセットから初期表示時のクローンを引く)
		if ( null != SkillInfo ) {
			// No clone matched, so the displaced skill has nowhere to return to and is destroyed.
			Destroy(child);
		}

        Debug.Log(child.name + "設定されて" + taregtGameObject.name + "で上書き");
	}

	/// <summary>
	/// 指定した名前のオブジェクトを削除する
	/// </summary>
	private void RemoveObject ( string name )
	{
		foreach ( GameObject _CardObj in DragDropRoot.mCloneConteainer ) {		// カードボックスのクローン
			// Destroyed objects compare equal to null in Unity, so entries left by earlier
			// removals are skipped.
			if ( null == _CardObj ) { // 一気に上書き時は_CardObjにヌルが入る
				continue;
			}
			// Prefix match: the name "Icon1" would also remove "Icon10" and "Icon1(Clone)".
			if ( _CardObj.gameObject.name.StartsWith(name) ) {
				Destroy(_CardObj);
			}
		}
	}

	/// <summary>
	/// スキル説明ダイアログ表示中かどうかをかえす
	/// </summary>
	public bool CheckSkillInfoDialogActiveSelf()
	{
		// スキルセットシーンで、スキル説明ダイアログ表示中
		GameObject _pop = GameObject.Find ("DialogPanel");
		return _pop.transform.FindChild ("SkillInfoDialog").gameObject.activeSelf;
	}

	/// <summary>
	/// スキルパネル上のレンダーキューとソートをする
	/// </summary>
	private void SetSpriteDepth ( int Render, int Order )
	{
		// 背景
		GetComponent<UIWidget>().depth				+= Render;

		int i=0;
		GameObject check;
		// 子要素の絵
		for(i=0;i<transform.gameObject.transform.childCount;i++)
		{
			check = transform.gameObject.transform.GetChild(i).gameObject;
			if (check != null)
			{
				check.GetComponent<UIWidget>().depth				+= Render;
			}

		}
	}

    /// <summary>
    /// スキルセット上で使うボタンに当たり判定をもたせない
    /// </summary>

	private void SetButtonCollider(bool enabled_)
	{
		// PowerUpButton 
		GameObject topAnchor = mRoot.transform.transform.Find("CenterAnchor/SkillSetting/PowerUpButton/").gameObject;
		BoxCollider PowerUpButtonCollider = topAnchor.GetComponent<BoxCollider>();
		PowerUpButtonCollider.enabled = enabled_;

		// ModeSelect ReturnMenu
		GameObject returnMenu = mRoot.transform.transform.Find("CenterAnchor/SkillSetting/ButtonReturnMenu").gameObject;
		BoxCollider returnMenuCollider = returnMenu.GetComponent<BoxCollider>();
		returnMenuCollider.enabled = enabled_;

		GameObject SkillSet01next = mRoot.transform.transform.Find("CenterAnchor/SkillSetting/SkillSet/ButtonNext").gameObject;
		BoxCollider SkillSet01nextCollider = SkillSet01next.GetComponent<BoxCollider>();
		SkillSet01nextCollider.enabled = enabled_;

		GameObject SkillSet01back = mRoot.transform.transform.Find("CenterAnchor/SkillSetting/SkillSet/ButtonBack").gameObject;
		BoxCollider SkillSet01backCollider = SkillSet01back.GetComponent<BoxCollider>();
		SkillSet01backCollider.enabled = enabled_;

		GameObject infoDialogButton = mRoot.transform.transform.Find("CenterAnchor/SkillSetting/DeckBonus/ButtonInfo").gameObject;
		BoxCollider infoDialogButtonCollider = infoDialogButton.GetComponent<BoxCollider>();
		infoDialogButtonCollider.enabled = enabled_;

		GameObject sortButton1 = mRoot.transform.transform.Find("CenterAnchor/SkillSetting/ItemStorage/SortButton1").gameObject;
		BoxCollider sortButton1Collider = sortButton1.GetComponent<BoxCollider>();
		sortButton1Collider.enabled = enabled_;

		GameObject sortButton2 = mRoot.transform.transform.Find("CenterAnchor/SkillSetting/ItemStorage/SortButton2").gameObject;
		BoxCollider sortButton2Collider = sortButton2.GetComponent<BoxCollider>();
		sortButton2Collider.enabled = enabled_;

		GameObject cardStorageBack = mRoot.transform.transform.Find("CenterAnchor/SkillSetting/ItemStorage/ButtonBack").gameObject;
		BoxCollider cardStorageBackCollider = cardStorageBack.GetComponent<BoxCollider>();
		cardStorageBackCollider.enabled = enabled_;

		GameObject cardStorageFront = mRoot.transform.transform.Find("CenterAnchor/SkillSetting/ItemStorage/ButtonNext").gameObject;
		BoxCollider cardStorageFrontCollider = cardStorageFront.GetComponent<BoxCollider>();
		cardStorageFrontCollider.enabled = enabled_;
		
		// BottomMenu
		GameObject buttonHome = mRoot.transform.transform.Find("BottomAnchor/BottomMenu/ButtonHome/").gameObject;
		BoxCollider buttonHomeCollider = buttonHome.GetComponent<BoxCollider>();
		buttonHomeCollider.enabled = enabled_;

		GameObject buttonChara = mRoot.transform.transform.Find("BottomAnchor/BottomMenu/ButtonCharacter/").gameObject;
		BoxCollider buttonCharaCollider = buttonChara.GetComponent<BoxCollider>();
		buttonCharaCollider.enabled = enabled_;

		GameObject buttonBattle = mRoot.transform.transform.Find("BottomAnchor/BottomMenu/ButtonBattle/").gameObject;
		BoxCollider buttonBattleCollider = buttonBattle.GetComponent<BoxCollider>();
		buttonBattleCollider.enabled = enabled_;

		GameObject buttonLot = mRoot.transform.transform.Find("BottomAnchor/BottomMenu/ButtonLot/").gameObject;
		BoxCollider buttonLotCollider = buttonLot.GetComponent<BoxCollider>();
		buttonLotCollider.enabled = enabled_;

		GameObject buttonShop = mRoot.transform.transform.Find("BottomAnchor/BottomMenu/ButtonShop/").gameObject;
		BoxCollider buttonShopCollider = buttonShop.GetComponent<BoxCollider>();
		buttonShopCollider.enabled = enabled_;

		GameObject buttonFriend = mRoot.transform.transform.Find("BottomAnchor/BottomMenu/ButtonFriend/").gameObject;
		BoxCollider buttonFriendCollider = buttonFriend.GetComponent<BoxCollider>();
		buttonFriendCollider.enabled = enabled_;
	}
}
