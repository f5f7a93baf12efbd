/*
 * Handles the button events of the character menu and its skill screens, and passes most of them
 * on to whichever screen controller is active. The left and right buttons step through the fighter
 * list with wrap-around, and mButtonStatus locks them until WaitRotation clears it after a fixed
 * delay. The skill setting and skill power-up buttons are passed to mDragDropRoot and
 * mSkillPowerUp; each return button tears its controller down and sets mSubScene back to Home. The
 * character dialog builds one icon per prefab name, and each icon loads its image from an asset
 * bundle, reusing cached images by name in mSceneResources. Picking an icon stores its file name
 * in mSelectCharacterName, which the CallBack coroutine polls each frame, hands to the waiting
 * responder, uses to refilter the current skill screen, and then clears.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Tools;
using Network;

public partial class MenuCharacterSceneManager : MonoBehaviour
{
    #region キャラクター画面(メニュー)

    /// <summary>
    /// キャラクター選択左ボタンを押した時
    /// キャラクター情報を再描画する
    /// </summary>
    public void onCharacterSelectLeftButton()
    {
        // カードを回転中は、表示切り替えしない
        if (mButtonStatus)
        {
            // A press while mButtonStatus is set is dropped, so a rotation that is already running
            // is not interrupted.
            return ;
        }
        // Taken before anything else so a second press in the following frames is ignored;
        // WaitRotation releases it.
        mButtonStatus = true;

        // The sound plays before the single-fighter check, so even a press that moves nothing is
        // heard.
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        
        // １枚しか所持してない場合には、回転しない
        List<object> fighters = NetworkTask<Fighter>.instance.getFighters() as List<object>;
        // With exactly one fighter there is no neighbour to move to, so no redraw and no rotation
        // timer start.
        if ( fighters.Count == 1 )
        {
            return ;
        }
        
        // Finds where the currently selected fighter sits in the list by matching mst_fighter_id.
        int index = Tools.Misc.recordIndex( fighters, "mst_fighter_id", mMstSelectFighterId );
        Dictionary<string, object> fighter;
        // Wraps to the end: with 5 fighters, index 0 selects fighters[4].
        if( index == 0 )
        {
            fighter = fighters[fighters.Count-1] as Dictionary<string, object>;  
        }
        else
        {
            // For index 1 to Count-1 the modulo leaves index-1 unchanged, e.g. index 3 of 5
            // selects fighters[2].
            fighter = fighters[(index-1)%(fighters.Count)] as Dictionary<string, object>;
        }
        // The id is unboxed as long, so the record must hold a boxed long; any other numeric type
        // throws InvalidCastException.
        mMstSelectFighterId = (long)fighter["mst_fighter_id"];
        // 再描画する
        setCharacters( mMstSelectFighterId );
        // Starts the delay that clears mButtonStatus again.
        StartCoroutine(WaitRotation());
    }
    /// <summary>
    /// キャラクター選択右ボタンを押した時
    /// キャラクター情報を再描画する
    /// </summary>
    public void onCharacterSelectRightButton()
    {
        // カードを回転中は、表示切り替えしない
        if (mButtonStatus)
        {
            // Same rotation lock as the left button; both directions share mButtonStatus.
            return ;
        }
        mButtonStatus = true;

        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        
        // １枚しか所持してない場合には、回転しない
        List<object> fighters = NetworkTask<Fighter>.instance.getFighters() as List<object>;
        // With exactly one fighter the right button also does nothing beyond the sound.
        if ( fighters.Count == 1 )
        {
            return ;
        }
        
        // The current position is found the same way as for the left button, so both directions
        // move relative to the same record.
        int index = Tools.Misc.recordIndex( fighters, "mst_fighter_id", mMstSelectFighterId );
        Dictionary<string, object> fighter;
        // Wraps to the start: with 5 fighters, index 4 selects fighters[0].
        if( index == fighters.Count-1 )
        {
            fighter = fighters[0] as Dictionary<string, object>;  
        }
        else
        {
            // For index 0 to Count-2 the modulo leaves index+1 unchanged, e.g. index 2 of 5
            // selects fighters[3].
            fighter = fighters[(index+1)%(fighters.Count)] as Dictionary<string, object>;
        }
        mMstSelectFighterId = (long)fighter["mst_fighter_id"];
        // 再描画する
        setCharacters( mMstSelectFighterId );
        // Starts the same shared delay before another left or right press is accepted.
        StartCoroutine(WaitRotation());
    }
    /// <summary>
    /// カード回転の終了を待つ
    /// </summary>
    private IEnumerator WaitRotation()
    {
        // A fixed delay of about a third of a second stands in for the card rotation time, so the
        // lock lasts this long whatever the animation does.
        yield return new WaitForSeconds( 0.33333f );
        // Releases the lock, so both left and right buttons respond again.
        mButtonStatus = false;
    }
    #endregion

    #region キャラスキル設定画面(メニュー)

    /// <summary>
    /// スキル設定メニューボタンを押した時に表示
    /// </summary>
    public void startSkillSetting()
    {
        Debug.Log("######  startSkillSetting   ####### ");
        
        // Clears any earlier pick so CallBack waits for a new choice made on this screen.
        mSelectCharacterName = string.Empty;
        
        // Loaded before the DIALOG_MSG_DECK lookup below; the header block loads a different
        // message file before its own lookups.
        JsonManager.Create( "DialogMessage.json", "message", null);
        
        // ユーザー情報の取得
        Dictionary<string, object> user = NetworkTask<User>.instance.getUser() as Dictionary<string,object>;
        
        // GameObject.Find returns null when no active object has this name, and the next line
        // would then throw.
        GameObject skillSet = GameObject.Find("SkillSet");
        
        UILabel skillLabel    = skillSet.transform.FindChild("LabelSkillSet").GetComponent<UILabel>();  
        // Every message lookup in this file reads the "jp" entry of the keyed dictionary.
        string  skillSetLabel = JsonManager.GetDictionary("DIALOG_MSG_DECK")["jp"].ToString();
        // active_deck_id is unboxed as long, so the label reads as the deck text, a space, and the
        // id, e.g. "<deck text> 3".
        long dcikId = (long)user["active_deck_id"];
        
        skillLabel.text = skillSetLabel + " " + dcikId.ToString();
        
        #region ヘッダー
        // Switches to the character menu messages, which the header title and the bonus dialog
        // labels below both read from.
        JsonManager.Create( "CharacterMenuMessage.json", "message", null);
        UILabel header_Label = GameObject.Find("TopAnchor/TopMenuButtonBg/Header_Label").GetComponent<UILabel>();
        header_Label.text = JsonManager.GetDictionary("CHARA_MENU_MSG_SETTING_HEADER_TITLE")["jp"].ToString();
        #endregion
        // Fills the ticker for the skill setting screen asynchronously, keyed by the screen name.
        StartCoroutine(SetTickerMessage( "SkillSetting" ) );
        
        // デッキボーナス情報ダイアログのラベル設定
        mDialogPanel.transform.FindChild("BonusInfoDialog/CommonWindow/TiltleBg/HeaderText").GetComponent<UILabel>().text = JsonManager.GetDictionary("CHARA_MENU_MSG_DECK_BONUS_INFO")["jp"].ToString();
        // This line, the one above and the one below read keys loaded from
        // CharacterMenuMessage.json in the header block, so they must stay after it.
        mDialogPanel.transform.FindChild("BonusInfoDialog/SkillInfoSet/BonusAbility").GetComponent<UILabel>().text = JsonManager.GetDictionary("CHARA_MENU_MSG_DECK_BONUS_EFFECT")["jp"].ToString();
        mDialogPanel.transform.FindChild("BonusInfoDialog/SkillInfoSet/Conditions").GetComponent<UILabel>().text = JsonManager.GetDictionary("CHARA_MENU_MSG_DECK_BONUS_CONDITION")["jp"].ToString();
    }
    /// <summary>
    /// キャラクター選択画面次ボタンを押した時
    /// </summary>
    public void onSkillSettingNextButton()
    {
        // Paging is done entirely by mDragDropRoot; this class only passes the button event on.
        mDragDropRoot.ButtonNext();
    }
    /// <summary>
    /// キャラクター選択画面前ボタンを押した時
    /// </summary>
    public void onSkillSettingBackButton()
    {
        mDragDropRoot.ButtonBack();
    }
    /// <summary>
    /// キャラクター画面に戻るボタンを押した時
    /// </summary>
    public void onSkillSettingReturnButton()
    {
        // Brings the character menu back before the skill setting view is hidden and its
        // controller destroyed.
        gameObject.SetActive( true );
        MenuSetActive( true );
        // Lets the controller do its own cleanup before its component is removed at the Destroy
        // call below.
        mDragDropRoot.onDestroy();
        GameObject scene = transform.FindChild( "SkillSetting" ).gameObject;
        scene.SetActive(false);
        // Unity removes the component at the end of the frame; mDragDropRoot still refers to it
        // afterwards, so no other skill setting handler should be reached once this has run.
        Destroy( mDragDropRoot );

        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        
        // Restores the character screen title that startSkillSetting replaced with the skill
        // setting header.
        SetCharacterTitle();
        // Sort, dialog and callback dispatch all switch on mSubScene, so resetting it stops them
        // targeting the closed screen.
        mSubScene = SubScene.Home;
        
        TopMenuHeader.CheckHint();
    }
    /// <summary>
    /// ソートダイアログ表示ボタンを押した時(左)
    /// </summary>
    public void onSkillSettingCharSortButton()
    {
        mDragDropRoot.SelectCharacterDialog();
    }
    /// <summary>
    /// ソートダイアログ表示ボタンを押した時(右 上側)
    /// </summary>
    public void onSkillSettingSortDialogButton()
    {
        mDragDropRoot.ButtonSortDialog();
    }
    /// <summary>
    /// 設定ボタンを押した時
    /// </summary>
    public void onSkillSettingDecisionButton()
    {
        // The deck to save into comes from mSceneResources.mDeckIndex, not from the active_deck_id
        // shown in the label.
        mDragDropRoot.ButtonSkillDecision( mSceneResources.mDeckIndex );
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
    }
    /// <summary>
    /// キャラクター選択画面の情報ボタンを押した時
    /// </summary>
    public void onSkillSettingInfoButton()
    {
        // ボタンの処理を行っていない
        if (mPushBackButton)
        {
            // While mPushBackButton is set, the info and sort tab buttons do nothing and nothing
            // is forwarded to mDragDropRoot.
            return ;
        }
        mDragDropRoot.ButtonInfo();
    }
    /// <summary>
    /// キャラクター選択画面の情報の閉じるボタンを押した時
    /// </summary>
    public void onSkillSettingInfoCloseButton()
    {
        if (mPushBackButton)
        {
            return ;
        }
        // Closing the info view is gated by the same mPushBackButton flag as opening it.
        mDragDropRoot.ButtonInfoClose();
    }
    /// <summary>
    /// キャラクター選択画面の(レアリティ)ソートボタンを押した時
    /// </summary>
    public void onSkillSettingInfoRarelityButton()
    {
        // ボタンの処理を行っていない
        if (mPushBackButton)
        {
            return ;
        }
        // Each sort tab handler here forwards to its own mDragDropRoot method and shares the
        // mPushBackButton guard.
        mDragDropRoot.ButtonTabRarelity();
    }
    /// <summary>
    /// キャラクター選択画面の(属性)ソートボタンを押した時
    /// </summary>
    public void onSkillSettingInfoAttributeButton()
    {
        // ボタンの処理を行っていない
        if (mPushBackButton)
        {
            return ;
        }
        mDragDropRoot.ButtonTabAttribute();
    }
    /// <summary>
    /// キャラクター選択画面の(ファイター別)ソートボタンを押した時
    /// </summary>
    public void onSkillSettingInfoFighterButton()
    {
        // ボタンの処理を行っていない
        if (mPushBackButton)
        {
            return ;
        }
        mDragDropRoot.ButtonTabFighter();
    }
    /// <summary>
    /// キャラクター選択画面の(等級順)ソートボタンを押した時
    /// </summary>
    public void onSkillSettingInfoGradeButton()
    {
        // ボタンの処理を行っていない
        if (mPushBackButton)
        {
            return ;
        }
        mDragDropRoot.ButtonTabGrade();
    }
    /// <summary>
    /// キャラクター選択画面の(レベル順)ソートボタンを押した時
    /// </summary>
    public void onSkillSettingInfoLevelButton()
    {
        // ボタンの処理を行っていない
        if (mPushBackButton)
        {
            return ;
        }
        mDragDropRoot.ButtonTabLevel();
    }
    #endregion

    #region キャラスキル強化画面(メニュー)
    
    /// <summary>
    /// スキル強化メニューボタンを押した時に表示
    /// </summary>
    public void startSkillPowerUp()
    {
        #region ヘッダー
        // Loads the character menu messages so the power-up header title can be read.
        JsonManager.Create( "CharacterMenuMessage.json", "message", null);
        UILabel header_Label = GameObject.Find("TopAnchor/TopMenuButtonBg/Header_Label").GetComponent<UILabel>();
        header_Label.text = JsonManager.GetDictionary("CHARA_MENU_MSG_POWER_UP_HEADER_TITLE")["jp"].ToString();
        #endregion
        // Same ticker routine as the skill setting screen, keyed by this screen's name.
        StartCoroutine(SetTickerMessage( "SkillPowerUp" ) );
    }
    /// <summary>
    /// キャラクター選択画面次ボタンを押した時
    /// </summary>
    public void onSkillPowerUpNextButton()
    {
        // Paging on the power-up screen is handled by mSkillPowerUp.
        mSkillPowerUp.ButtonNext();
    }
    /// <summary>
    /// キャラクター選択画面前ボタンを押した時
    /// </summary>
    public void onSkillPowerUpBackButton()
    {
        mSkillPowerUp.ButtonBack();
    }
    /// <summary>
    /// キャラクター画面に戻るボタンを押した時
    /// </summary>
    public void onSkillPowerUpReturnButton()
    {
        // Runs in the same order as the skill setting return: menu back, controller cleanup, views
        // hidden, component destroyed.
        gameObject.SetActive( true );
        MenuSetActive( true );
        
        mSkillPowerUp.onDestroy();
        
        #region Result画面非表示
        // The result view is a separate child and is hidden too, so neither power-up view stays
        // visible after returning.
        GameObject skillResult = transform.FindChild( "SkillResult" ).gameObject;
        skillResult.SetActive(false);
        #endregion
        
        // スキル強化処理シーン
        GameObject scene = transform.FindChild( "SkillPowerUp" ).gameObject;
        scene.SetActive(false);
        // Deferred to the end of the frame like the other Destroy call; mSkillPowerUp keeps
        // referring to the removed component.
        Destroy( mSkillPowerUp );

        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        
        SetCharacterTitle();
        // Resets the sub-screen so later dispatches no longer go to mSkillPowerUp.
        mSubScene = SubScene.Home;
        
        TopMenuHeader.CheckHint();
    }
    /// <summary>
    /// ソートダイアログ表示ボタンを押した時(左)
    /// </summary>
    public void onSkillPowerUpCharSortButton()
    {
        mSkillPowerUp.SelectCharacterDialog();
    }
    /// <summary>
    /// ソートダイアログ表示ボタンを押した時(右 上側)
    /// </summary>
    public void onSkillPowerUpSortDialogButton()
    {
        mSkillPowerUp.ButtonSortDialog();
    }
    
    /// <summary>
    /// 強化ボタンを押した時
    /// </summary>
    public void onSkillPowerUpDecisionButton()
    {
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        
        // Re-arms the dialog OK button: clearing the flag allows exactly one OK press to go
        // through.
        mPowerUpButtonStatus = false;
        mSkillPowerUp.PowerUpButton();
    }
    /// <summary>
    /// 強化ダイアログ→強化ボタンを押した時
    /// </summary>
    public void onSkillPowerUpDialogOkButton()
    {
        // Only the first OK after the decision button goes on to the grade limit dialog; repeated
        // taps are ignored until onSkillPowerUpDecisionButton clears the flag again.
        if( !mPowerUpButtonStatus )
        {
            mPowerUpButtonStatus = true;
            mSkillPowerUp.PowerUpGradeLimitDialog();
            AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        }
    }
    /// <summary>
    /// 強化ダイアログ→戻るボタンを押した時
    /// </summary>
    public void onSkillPowerUpDialogCancelButton()
    {
        mSkillPowerUp.PowerUpCancelButton();
        // Cancel and close actions in this file use CALLERO_SE_0002, while other presses use
        // CALLERO_SE_0001.
        AudioToolkitRequest.PlaySE("CALLERO_SE_0002");
    }
    /// <summary>
    /// 強化→戻るボタンを押した時
    /// </summary>
    public void onSkillPowerUpSkillResultButton()
    {
        // Calls the same ResultButton as onSkillResultReturnButton; the two differ only in playing
        // the sound after rather than before.
        mSkillPowerUp.ResultButton();
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
    }
    /// <summary>
    /// 強化結果
    /// </summary>
    public void onSkillPowerUpResult()
    {
        // Shows the result view through mSkillPowerUp and then plays the press sound.
        mSkillPowerUp.ShowResult();
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
    }
    /// <summary>
    /// 強化結果→戻るボタン
    /// </summary>
    public void onSkillResultReturnButton()
    {
        Debug.Log("onSkillPowerUpReturnButonn");
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        // Shares ResultButton with onSkillPowerUpSkillResultButton, so both buttons leave the
        // result view the same way.
        mSkillPowerUp.ResultButton();
    }
    #endregion
    #region キャラ変更ダイアログ
    /// <summary>
    /// キャラ変更ボタンを押した時
    /// </summary>
    public void onClickCharacterChangeButton()
    {
        // The dialog is activated first because GameObject.Find below only finds active objects,
        // and the grid lies inside the dialog.
        mCharacterListDialog.SetActive( true );
        
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        GameObject grid = GameObject.Find( "DialogPanel/CharacterListDialog/Grid").gameObject;
        
        List<string> skillIconPath = null;
        // スキル関連画面
        if( mSubScene == SubScene.SkillList || mSubScene == SubScene.SkillSetting || mSubScene == SubScene.SkillPowerUp )
        {
            skillIconPath = ViewCommon.getFighterIconPrefabNames("Ich", true);
            // "Ich000" always goes first in the skill screens' list.
            skillIconPath.Insert(0, "Ich000" );
            if( mSubScene == SubScene.SkillList || mSubScene == SubScene.SkillPowerUp )
            {
                // Inserting at Count appends, so "Ich999" goes last, for the skill list and
                // power-up screens only, not for skill setting.
                skillIconPath.Insert(skillIconPath.Count, "Ich999" );
            }
        }
        else
        {
            skillIconPath = ViewCommon.getFighterIconPrefabNames("Ich", false);
        }
        // Integer division truncates toward zero: 10 names give 9/4 = 2 extra rows, 4 names give
        // 0, and an empty list gives -1/4 = 0.
        int line = (skillIconPath.Count-1)/4;
        
        GameObject board = mCharacterListDialog.transform.FindChild("CommonWindow/Board").gameObject;
        UIWidget widget = board.GetComponent<UIWidget>();
        // Board height is a 300 base plus 120 per extra row; for 10 names, 2*120+300 = 540.
        widget.height = line * 120 + 300;
        
        foreach( string name in skillIconPath )
        {
            // Each pass loads the prefab and makes a temporary instance, which AddChild clones
            // into the grid; the temporary copy is destroyed at the end of the loop.
            GameObject SkillIcon = Instantiate( Resources.Load( "CharacterIcon/CharacterIcon"))as GameObject;
            GameObject obj = NGUITools.AddChild(grid, SkillIcon );
            // Asks UIGrid to lay out its children again on its next update, so every new icon is
            // placed.
            grid.GetComponent<UIGrid>().repositionNow = true;
            // The icon's name carries the prefab name; onPressCharacterDialog reads it back from
            // the clicked button, so it must be set.
            obj.name = name;
            obj.transform.localPosition = grid.transform.localPosition;
            obj.transform.localRotation = grid.transform.localRotation;
            obj.transform.localScale = grid.transform.localScale;
            
            // The image loads asynchronously, so each icon appears before its picture is applied.
            StartCoroutine(SetSkillAssetPath(obj, name, "characterIconPath"));
            
            #region イベント 押した時
            UIButton button = obj.GetComponent<UIButton>();
            // Every icon uses the same handler, which tells icons apart only by GameObject name.
            EventDelegate.Add( button.onClick, onPressCharacterDialog );
            #endregion
            // Removes only the temporary instance; the grid child created by AddChild remains.
            Destroy(SkillIcon);
        }
    }
    /// <summary>
    /// 選べるキャラを押した時に飛んでくる
    /// </summary>
    public void onPressCharacterDialog()
    {
        Debug.Log( UIButton.current.name );
        // UIButton.current is the button whose onClick is firing, so its name is the prefab name
        // assigned when the icon was built.
        onClickCharacterChangeDecisionButton( UIButton.current.name );
    }
  
    #region JSON情報からスキルアイコン情報を取得し設定する
    /// <summary>
    /// Jsonからスキルアイコン情報を取得する
    /// </summary>
    /// <param name="SkillIcon"></param>
    /// <param name="PrefabName"></param>
    /// <param name="Path"></param>
    /// <returns></returns>
    IEnumerator SetSkillAssetPath( GameObject SkillIcon, string PrefabName, string Path )
    {
        // シーンリソース取得
        GameObject sceneObject  = GameObject.Find("SceneResources");
        // The asset ID key is read from this looked-up SceneResources, while the URL index,
        // version check and caches below use the mSceneResources field.
        SceneResources sceneResources = sceneObject.GetComponent(typeof(SceneResources)) as SceneResources;

        // The base URL list is indexed by mSceneResources.mDevelopIndex when building the URL.
        List<string> DevelopURL = ViewCommon.getDevelopURLCode();

        JsonManager.Create(  "IconAssetInfo.json", "message", null);
        // Selects the asset info entry keyed by the current asset ID; its keys give the folder
        // path and the extension.
        Dictionary<string,object> AssetIconPath  = JsonManager.GetDictionary( sceneResources.GetAssetID );
        
        // Path names the folder key; a prefab name starting with "Ico" overrides it with
        // itemIconPath whatever Path was.
        string SkillIconPath = AssetIconPath[Path].ToString();
        if( PrefabName.StartsWith("Ico") )
        {
            SkillIconPath = AssetIconPath["itemIconPath"].ToString();
        }
        
        string Extension     = AssetIconPath["extension"].ToString();
        // The URL is base, folder and prefab name; e.g. base "B/", folder "F/", name "Ich012"
        // gives "B/F/Ich012", and the version is looked up for that URL without the extension.
        string url = DevelopURL[mSceneResources.mDevelopIndex] + SkillIconPath + PrefabName;
        int version = mSceneResources.checkAssetVersion(url);
        
        // スキルアイコンはマテリアル、それ以外はテクスチャ
        if( Path == "skillIconPath" )
        {
            StartCoroutine(LoadAssetBundleMaterial( url + Extension, version, PrefabName, SkillIcon ));
        }
        else
        {
            StartCoroutine(LoadAssetBundleTexture( url + Extension, version, PrefabName, SkillIcon ));
        }
        
        // Nothing here waits; the coroutine ends as soon as the loader coroutine has started.
        yield break;
    }
    /// <summary>
    /// バンドルからマテリアルでロードする
    /// </summary>
    /// <param name="url"></param>
    /// <param name="version"></param>
    /// <param name="assetName"></param>
    /// <param name="skillIcon"></param>
    /// <returns></returns>
    IEnumerator LoadAssetBundleMaterial( string url, int version, string assetName, GameObject skillIcon)
    {
        // Materials are cached in mSceneResources.mMateriaHashlList by asset name, so a name
        // loaded once is reused without another download.
        if( !mSceneResources.mMateriaHashlList.ContainsKey(assetName) )
        {
            AssetBundleLoader assetBundleLoader = new AssetBundleLoader();
            {
                // Waits until the bundle load finishes; other loads for the same name may run in
                // the meantime.
                yield return StartCoroutine(assetBundleLoader.LoadBundle<Material>( url, version, assetName ));
                // 画像有り
                if( assetBundleLoader.Obj != null )
                {
                    Material Material_ = (Material)assetBundleLoader.Obj;
        
                    // 読み込んだ画像をセットする
                    if( skillIcon != null )
                    {
                        // Materials go on the icon's "SkillPic" child, which is activated here,
                        // not on the icon root.
                        var SkillPic = skillIcon.transform.FindChild("SkillPic").gameObject;
                        SkillPic.SetActive(true);
                        UITexture texture = SkillPic.GetComponent<UITexture>();
                        texture.material = Material_;

                        // 使いまわし用に保存しておく
                        mSceneResources.mMateriaHashlList[assetName] = Material_;
                    }
                }
                // 画像の指定なし
                else
                {
                    // If the load gave nothing, uses a material that another load for the same
                    // name may have cached during the wait; otherwise the icon stays unchanged.
                    if( skillIcon != null && mSceneResources.mMateriaHashlList.ContainsKey(assetName) )
                    {
                        var SkillPic = skillIcon.transform.FindChild("SkillPic").gameObject;
                        SkillPic.SetActive(true);
                        UITexture texture = SkillPic.GetComponent<UITexture>();
                        texture.material = mSceneResources.mMateriaHashlList[assetName];
                    }
                }
            }
        }
        else
        {
            // Cache hit: the material is applied in the same frame without yielding.
            Material Material_ = (Material)mSceneResources.mMateriaHashlList[assetName];
        
            // 読み込んだ画像をセットする
            if( skillIcon != null )
            {
                var SkillPic = skillIcon.transform.FindChild("SkillPic").gameObject;
                SkillPic.SetActive(true);
                UITexture texture = SkillPic.GetComponent<UITexture>();
                texture.material = Material_;
            }
        }
    }
    /// <summary>
    /// バンドルからテクスチャでロードする
    /// </summary>
    /// <param name="url"></param>
    /// <param name="version"></param>
    /// <param name="assetName"></param>
    /// <param name="skillIcon"></param>
    /// <returns></returns>
    IEnumerator LoadAssetBundleTexture(string url, int version, string assetName, GameObject skillIcon)
    {
        // Textures use their own cache, mSceneResources.mTextureHashList, also keyed by asset
        // name.
        if( !mSceneResources.mTextureHashList.ContainsKey(assetName) )
        {
            AssetBundleLoader assetBundleLoader = new AssetBundleLoader();
            {
                yield return StartCoroutine(assetBundleLoader.LoadBundle<Texture>(url, version, assetName));
                // 画像有り
                if( assetBundleLoader.Obj != null )
                {
                    Texture Texture_ = (Texture)assetBundleLoader.Obj;
        
                    // 読み込んだ画像をセットする
                    UITexture texture = skillIcon.GetComponent<UITexture>();
                    // Unlike the material path, the texture goes on the UITexture of the icon
                    // itself, not on a child.
                    texture.mainTexture = Texture_;

                    // 使いまわし用に保存しておく
                    mSceneResources.mTextureHashList[assetName] = Texture_;
                }
                // 画像の指定なし
                else if( mSceneResources.mTextureHashList.ContainsKey(assetName) )
                {
                    // If the load gave nothing, falls back to a texture another load may have
                    // cached for this name during the wait.
                    Texture Texture_ = mSceneResources.mTextureHashList[assetName];
                
                    // 読み込んだ画像をセットする
                    UITexture texture = skillIcon.GetComponent<UITexture>();
                    texture.mainTexture = Texture_;
                }
            }
        }
        else
        {
            Texture Texture_ = mSceneResources.mTextureHashList[assetName];
            // 読み込んだ画像をセットする
            UITexture texture = skillIcon.GetComponent<UITexture>();
            // Cache hit: the texture is set right away, with no bundle load.
            texture.mainTexture = Texture_;
        }
    }
    #endregion
    
    /// <summary>
    /// キャラを選ぶ
    /// </summary>
    public void onClickCharacterChangeDecisionButton( string characterName )
    {
        // Takes characters 4 to 6 of the icon name, e.g. "Ich012" gives "012"; a name shorter than
        // 6 characters throws ArgumentOutOfRangeException.
        string fileName = characterName.Substring(3,3);
        mSelectFighterFileName = characterName.Substring(3,3);
        List<object>         fighters       = NetworkTask<Fighter>.instance.getFighters() as List<object>;

        // Finds the fighter record whose fighter_file_name equals that three-character code; only
        // the CharacterSelect and CharacterPowerUp cases use it.
        Dictionary<string, object> fighter = Tools.Misc.recordSearch( fighters, "fighter_file_name", fileName ) as Dictionary<string, object>;

        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        
        switch (mSubScene)
        {
            // キャラクター換装/ドレス
            case SubScene.CharacterSelect:
                // Unboxed as long, as in the left and right handlers.
                mMstSelectFighterId = (long)fighter["mst_fighter_id"];
                // 再描画する
                setCharacters( mMstSelectFighterId );
                break;
            // 進化
            case SubScene.CharacterEvolution:
                // Evolution takes no action on a pick; the dialog is still closed below.
                break;
            // キャラクター強化
            case SubScene.CharacterPowerUp:
                SetBoostCharacter(fighter);
                break;
            // スキル設定-装備画面
            case SubScene.SkillList:
                // The three skill screens only store the code; the waiting CallBack coroutine
                // picks it up on its next frame.
                mSelectCharacterName = fileName;
                break;
            // スキル設定画面
            case SubScene.SkillSetting:
                mSelectCharacterName = fileName;
                break;
            // スキル強化画面
            case SubScene.SkillPowerUp:
                mSelectCharacterName = fileName;
                break;
        }
        // オブジェクトの生存確認して破棄作業
        CharacterListDestroy();
    }
    /// <summary>
    /// キャラを選ぶ閉じる
    /// </summary>
    public void onClickCharacterChangeCloseButton()
    {
        // Closing without a pick leaves mSelectCharacterName empty, so a waiting CallBack keeps
        // waiting.
        CharacterListDestroy();
        AudioToolkitRequest.PlaySE("CALLERO_SE_0002");
    }
    
    /// <summary>
    /// キャラクターアイコン破棄処理
    /// </summary>
    public void CharacterListDestroy()
    {
        // Must run while the dialog is still active, since GameObject.Find does not find inactive
        // objects; the dialog is hidden only afterwards.
        GameObject[] gameObject = ViewCommon.getChildren(GameObject.Find( "DialogPanel/CharacterListDialog/Grid").gameObject, false);
        foreach( GameObject _name in gameObject )
        {
            // Removes every icon built by onClickCharacterChangeButton, so the next opening starts
            // with an empty grid.
            Destroy( _name );
        }
        // キャラクターダイアログ非表示
        mCharacterListDialog.SetActive(false);
        // 不要なアイコンを開放する
        Resources.UnloadUnusedAssets();
    }
    #endregion
    #region キャラスキル強化、設定共通(ソート)
    /// <summary>
    /// キャラクター(ソート)レアリティボタンを押した時
    /// </summary>
    public void onSkillSortRarelityButton()
    {
        // Each sort type handler sets the shared SortButton2 label on the current skill screen and
        // then passes the sort type on.
        Debug.Log("onSkillSortRarelityButton() ");
        
        JsonManager.Create( "DialogMessage.json", "message", null);
        
        // The label text is read before the switch, so it is looked up even when the sub-screen
        // matches no case.
        string labelName = JsonManager.GetDictionary("DIALOG_MSG_RARE_LABEL")["jp"].ToString();
        
        // The skill list is sorted by this class's own ButtonSortType, the other two by their
        // controllers; any other sub-screen gets no label and no sort.
        switch( mSubScene )
        {
            case SubScene.SkillList:
                // ラベルのセット
                NGUIMisc.setLabel( "CenterAnchor/SkillList/ItemStorage/SortButton2/Label", labelName );
                // ソート順を変更しスキル情報を再取得する skillListのcharacterの順番になる
                ButtonSortType(SORT_TYPE.Rarelity);
                break;
            case SubScene.SkillSetting:
                // ラベルのセット
                NGUIMisc.setLabel( "CenterAnchor/SkillSetting/ItemStorage/SortButton2/Label", labelName );
                // ソート順を変更しスキル情報を再取得する
                mDragDropRoot.ButtonSortType(SORT_TYPE.Rarelity);
                break;
            case SubScene.SkillPowerUp:
                // ラベルのセット
                NGUIMisc.setLabel( "CenterAnchor/SkillPowerUp/ItemStorage/SortButton2/Label", labelName );
                // ソート順を変更しスキル情報を再取得する
                mSkillPowerUp.ButtonSortType(SORT_TYPE.Rarelity);
                break;
        }
    }
    /// <summary>
    /// キャラクター(ソート)属性ボタンを押した時
    /// </summary>
    public void onSkillSortAttributeButton()
    {
        Debug.Log("onSkillSortAttributeButton() ");
        
        JsonManager.Create( "DialogMessage.json", "message", null);
        
        // Attribute label key; this handler also plays the press sound after the switch, for every
        // sub-screen.
        string labelName = JsonManager.GetDictionary("DIALOG_MSG_ATTRI_LABEL")["jp"].ToString();
        
        switch( mSubScene )
        {
            case SubScene.SkillList:
                // ラベルのセット
                NGUIMisc.setLabel( "CenterAnchor/SkillList/ItemStorage/SortButton2/Label", labelName );
                // ソート順を変更しスキル情報を再取得する skillListのcharacterの順番になる
                ButtonSortType(SORT_TYPE.Attribute);
                break;
            case SubScene.SkillSetting:
                // ラベルのセット
                NGUIMisc.setLabel( "CenterAnchor/SkillSetting/ItemStorage/SortButton2/Label", labelName );
                // ソート順を変更しスキル情報を再取得する
                mDragDropRoot.ButtonSortType(SORT_TYPE.Attribute);
                break;
            case SubScene.SkillPowerUp:
                // ラベルのセット
                NGUIMisc.setLabel( "CenterAnchor/SkillPowerUp/ItemStorage/SortButton2/Label", labelName );
                // ソート順を変更しスキル情報を再取得する
                mSkillPowerUp.ButtonSortType(SORT_TYPE.Attribute);
                break;
        }
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
    }
    /// <summary>
    /// キャラクター(ソート)等級ボタンを押した時
    /// </summary>
    public void onSkillSortGradeButton()
    {
        Debug.Log("onSkillSortGradeButton() ");
        
        JsonManager.Create( "DialogMessage.json", "message", null);
        
        // Grade label key paired with SORT_TYPE.Grade; no sound is played here.
        string labelName = JsonManager.GetDictionary("DIALOG_MSG_GRADE_LABEL")["jp"].ToString();
        
        switch( mSubScene )
        {
            case SubScene.SkillList:
                // ラベルのセット
                NGUIMisc.setLabel( "CenterAnchor/SkillList/ItemStorage/SortButton2/Label", labelName );
                // ソート順を変更しスキル情報を再取得する skillListのcharacterの順番になる
                ButtonSortType(SORT_TYPE.Grade);
                break;
            case SubScene.SkillSetting:
                // ラベルのセット
                NGUIMisc.setLabel( "CenterAnchor/SkillSetting/ItemStorage/SortButton2/Label", labelName );
                // ソート順を変更しスキル情報を再取得する
                mDragDropRoot.ButtonSortType(SORT_TYPE.Grade);
                break;
            case SubScene.SkillPowerUp:
                // ラベルのセット
                NGUIMisc.setLabel( "CenterAnchor/SkillPowerUp/ItemStorage/SortButton2/Label", labelName );
                // ソート順を変更しスキル情報を再取得する
                mSkillPowerUp.ButtonSortType(SORT_TYPE.Grade);
                break;
        }
    }
    /// <summary>
    /// キャラクター(ソート)攻撃ボタンを押した時
    /// </summary>
    public void onSkillSortAttackButton()
    {
        Debug.Log("onSkillSortAttackButton() ");
        
        JsonManager.Create( "DialogMessage.json", "message", null);
        
        // Attack label key paired with SORT_TYPE.Attack.
        string labelName = JsonManager.GetDictionary("DIALOG_MSG_ATTACK_LABEL")["jp"].ToString();
        
        switch( mSubScene )
        {
            case SubScene.SkillList:
                // ラベルのセット
                NGUIMisc.setLabel( "CenterAnchor/SkillList/ItemStorage/SortButton2/Label", labelName );
                // ソート順を変更しスキル情報を再取得する skillListのcharacterの順番になる
                ButtonSortType(SORT_TYPE.Attack);
                break;
            case SubScene.SkillSetting:
                // ラベルのセット
                NGUIMisc.setLabel( "CenterAnchor/SkillSetting/ItemStorage/SortButton2/Label", labelName );
                // ソート順を変更しスキル情報を再取得する
                mDragDropRoot.ButtonSortType(SORT_TYPE.Attack);
                break;
            case SubScene.SkillPowerUp:
                // ラベルのセット
                NGUIMisc.setLabel( "CenterAnchor/SkillPowerUp/ItemStorage/SortButton2/Label", labelName );
                // ソート順を変更しスキル情報を再取得する
                mSkillPowerUp.ButtonSortType(SORT_TYPE.Attack);
                break;
        }
    }
    /// <summary>
    /// キャラクター(ソート)レベルボタンを押した時
    /// </summary>
    public void onSkillSortLevelButton()
    {
        Debug.Log("onSkillSortLevelButton() ");
        
        JsonManager.Create( "DialogMessage.json", "message", null);
        
        // Level label key paired with SORT_TYPE.Level.
        string labelName = JsonManager.GetDictionary("DIALOG_MSG_LEVEL_LABEL")["jp"].ToString();
        
        switch( mSubScene )
        {
            case SubScene.SkillList:
                // ラベルのセット
                NGUIMisc.setLabel( "CenterAnchor/SkillList/ItemStorage/SortButton2/Label", labelName );
                // ソート順を変更しスキル情報を再取得する skillListのcharacterの順番になる
                ButtonSortType(SORT_TYPE.Level);
                break;
            case SubScene.SkillSetting:
                // ラベルのセット
                NGUIMisc.setLabel( "CenterAnchor/SkillSetting/ItemStorage/SortButton2/Label", labelName );
                // ソート順を変更しスキル情報を再取得する
                mDragDropRoot.ButtonSortType(SORT_TYPE.Level);
                break;
            case SubScene.SkillPowerUp:
                // ラベルのセット
                NGUIMisc.setLabel( "CenterAnchor/SkillPowerUp/ItemStorage/SortButton2/Label", labelName );
                // ソート順を変更しスキル情報を再取得する
                mSkillPowerUp.ButtonSortType(SORT_TYPE.Level);
                break;
        }
    }
    /// <summary>
    /// キャラクター(ソート)精霊ボタンを押した時
    /// </summary>
    public void onSkillSortSpiritButton()
    {
        Debug.Log("onSkillSortSpiritButton() ");
        
        JsonManager.Create( "DialogMessage.json", "message", null);
        
        // Spirit label key paired with SORT_TYPE.Spirit.
        string labelName = JsonManager.GetDictionary("DIALOG_MSG_SPIRIT_LABEL")["jp"].ToString();
        
        switch( mSubScene )
        {
            case SubScene.SkillList:
                // ラベルのセット
                NGUIMisc.setLabel( "CenterAnchor/SkillList/ItemStorage/SortButton2/Label", labelName );
                // ソート順を変更しスキル情報を再取得する skillListのcharacterの順番になる
                ButtonSortType(SORT_TYPE.Spirit);
                break;
            case SubScene.SkillSetting:
                // ラベルのセット
                NGUIMisc.setLabel( "CenterAnchor/SkillSetting/ItemStorage/SortButton2/Label", labelName );
                // ソート順を変更しスキル情報を再取得する
                mDragDropRoot.ButtonSortType(SORT_TYPE.Spirit);
                break;
            case SubScene.SkillPowerUp:
                // ラベルのセット
                NGUIMisc.setLabel( "CenterAnchor/SkillPowerUp/ItemStorage/SortButton2/Label", labelName );
                // ソート順を変更しスキル情報を再取得する
                mSkillPowerUp.ButtonSortType(SORT_TYPE.Spirit);
                break;
        }
    }
    /// <summary>
    /// キャラクター(ソート)取得順ボタンを押した時
    /// </summary>
    public void onSkillSortGetButton()
    {
        Debug.Log("onSkillSortGetButton() ");
 
        JsonManager.Create( "DialogMessage.json", "message", null);
        
        // The DIALOG_MSG_GET_LABEL text is paired with SORT_TYPE.CardID, not with a sort type of a
        // matching name.
        string labelName = JsonManager.GetDictionary("DIALOG_MSG_GET_LABEL")["jp"].ToString();
        
        switch( mSubScene )
        {
            case SubScene.SkillList:
                // ラベルのセット
                NGUIMisc.setLabel( "CenterAnchor/SkillList/ItemStorage/SortButton2/Label", labelName );
                // ソート順を変更しスキル情報を再取得する skillListのcharacterの順番になる
                ButtonSortType(SORT_TYPE.CardID);
                break;
            case SubScene.SkillSetting:
                // ラベルのセット
                NGUIMisc.setLabel( "CenterAnchor/SkillSetting/ItemStorage/SortButton2/Label", labelName );
                // ソート順を変更しスキル情報を再取得する
                mDragDropRoot.ButtonSortType(SORT_TYPE.CardID);
                break;
            case SubScene.SkillPowerUp:
                // ラベルのセット
                NGUIMisc.setLabel( "CenterAnchor/SkillPowerUp/ItemStorage/SortButton2/Label", labelName );
                // ソート順を変更しスキル情報を再取得する
                mSkillPowerUp.ButtonSortType(SORT_TYPE.CardID);
                break;
        }
    }
    
    /// <summary>
    /// キャラクター(ソート)昇順ボタンを押した時
    /// </summary>
    public void onSkillSortOrderAsc()
    {
        // Acts only when UIToggle.current is checked, so a call made for an unchecked toggle does
        // not re-sort.
        if( UIToggle.current.value )
        {
            switch (mSubScene)
            {
                case SubScene.SkillList:
                    // ソート順を変更しスキル情報を再取得する skillListのcharacterの順番になる
                    ButtonSortOrder(SORT_ORDER.Asc);
                    break;
                case SubScene.SkillSetting:
                    // ソート順を変更しスキル情報を再取得する
                    mDragDropRoot.ButtonSortOrder(SORT_ORDER.Asc);
                    break;
                case SubScene.SkillPowerUp:
                    // ソート順を変更しスキル情報を再取得する
                    mSkillPowerUp.ButtonSortOrder(SORT_ORDER.Asc);
                    break;
            }
        }
    }
    /// <summary>
    /// キャラクター(ソート)降順ボタンを押した時
    /// </summary>
    public void onSkillSortOrderDesc()
    {
        // Same check as the ascending handler; only a checked toggle applies descending order.
        if( UIToggle.current.value )
        {
            switch (mSubScene)
            {
                case SubScene.SkillList:
                    // ソート順を変更しスキル情報を再取得する skillListのcharacterの順番になる
                    ButtonSortOrder(SORT_ORDER.Desc);
                    break;
                case SubScene.SkillSetting:
                    // ソート順を変更しスキル情報を再取得する
                    mDragDropRoot.ButtonSortOrder(SORT_ORDER.Desc);
                    break;
                case SubScene.SkillPowerUp:
                    // ソート順を変更しスキル情報を再取得する
                    mSkillPowerUp.ButtonSortOrder(SORT_ORDER.Desc);
                    break;
            }
        }
    }
    #endregion
    #region キャラスキル強化、設定共通(ソート閉じるボタン)
    /// <summary>
    /// キャラクター(ソート)閉じるボタンを押した時
    /// </summary>
    public void onSkillSortCancelButton()
    {
        // Only plays the close sound; nothing else is done for this button.
        AudioToolkitRequest.PlaySE("CALLERO_SE_0002");
    }
    #endregion
    
    #region スキルアイテム 押した時に
    /// <summary>
    /// キャラ選択を待ち、選択されたキャラ名を通知する
    /// </summary>
    public void onSkillIconButton(Responder responder)
    {
        // StopCoroutine by string only stops coroutines started by string, which is why the next
        // line uses that form; an earlier responder that is still waiting is dropped, so only the
        // latest one is notified.
        StopCoroutine("CallBack");
        StartCoroutine("CallBack", responder );
    }
    IEnumerator CallBack(Responder responder)
    {
        // Polls once per frame (yield return 0) until a pick stores a name; closing the dialog
        // without a pick keeps the loop waiting.
        while( mSelectCharacterName == string.Empty )
        {
            yield return 0;
        }
        
        // The responder receives the three-character file code, e.g. "012", not the full icon
        // name.
        responder(mSelectCharacterName);
        // After the responder runs, the list of the current sub-screen is filtered again.
        switch (mSubScene)
        {
            case SubScene.SkillList:
                CharacterFiltering();
                break;
            case SubScene.SkillSetting:
                mDragDropRoot.CharacterFiltering();
                break;
            case SubScene.SkillPowerUp:
                mSkillPowerUp.CharacterFiltering();
                break;
        }
        // Cleared so the next onSkillIconButton waits for a new pick instead of reusing this one.
        mSelectCharacterName = string.Empty;
    }
    #endregion
}
