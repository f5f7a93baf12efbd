/*
 * Runs several parts of the character menu: selling the selected skill cards, the paged grid of
 * skill icons, switching the displayed deck, and opening the skill collection screen. To sell,
 * cards picked in the grid go into mBuleSaleList. onPressSaleButton checks that list against the
 * deck's skill boxes, setSaleDialog shows the cards and a price from CalcSale, and
 * onPressSaleDialogOkButton sends the sale and then restarts the scene. The grid is built one page
 * at a time by LoadGridIconList. Turning a page loads the new page beside the current one, and
 * SkillListUpdate slides both pages each frame until the new one reaches x = 0. The skill
 * collection screen loads its master data and this fighter's card history through coroutines that
 * wait on NetSequence callbacks.
 */
using UnityEngine;
using Network;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

public partial class MenuCharacterSceneManager : MonoBehaviour
{
    /// <summary>
    /// Refuses the sale with a warning dialog if any selected card sits in a skill box of the
    /// current deck. It also refuses if the selection holds a card with mIsProtected == 1.
    /// Otherwise it plays the confirm sound and opens the sale dialog.
    /// </summary>
    public void onPressSaleButton()
    {
        Debug.Log("onPressSaleButton");

        ///-------------------------
        /// 売却できるスキルかどうかの判定
        Dictionary<string,object> user = NetworkTask<User>.instance.getUser() as Dictionary<string,object>;
        int DeckId = (int)(long)user["active_deck_id"];
        
        //現在のデッキからスキルIDを抽出
        for (int i = 0; i < mSceneResources.mSkillBoxConteainer.Length; i++)
        {
            if (mSceneResources.mSkillBoxConteainer[i] != null)
            {
                // Each non-null entry of mSkillBoxConteainer is a collection of deck slots, and
                // each slot's card is checked against every card picked for sale.
                foreach (SkillPrefabInfo skill in mSceneResources.mSkillBoxConteainer[i])
                {
                    if (skill != null)
                    {
                        //現在のデッキに入っていたらはじく
                        foreach (SkillPrefabInfo bulk in mBuleSaleList)
                        {
                            // A card match means the card is still equipped, so the method returns
                            // at once and no sale dialog opens.
                            if (skill.mCardId == bulk.mCardId)
                            {
                                setWorningDialog();
                                return;
                            }
                            //隠しスキルもはじく
                            if (bulk.mIsProtected == 1)
                            {
                                setWorningDialog();
                                return;
                            }
                        }
                    }
                }
            }
        }
        //------------------------

        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");

        setSaleDialog();

    }
    /// <summary>
    /// Tears down the icon grid before leaving this list for the skill setting or power-up screen.
    /// Any menuName other than "SkillSetting" goes to power-up.
    /// </summary>
    public void moveSkillListorSkillPowerUp(string menuName)
    {
        
        // The page containers hold the icons as children, so destroying each container removes its
        // icons too. Clearing the list afterwards keeps later code from reaching destroyed
        // objects.
        foreach (GameObject icon in mGridIconList)
        {
            GameObject.Destroy(icon);
        }
        mGridIconList.Clear();
        
        RootChildSetActive("SkillList", false);

        mSkillInfoButtonDialog.SetActive(false);
        if (menuName == "SkillSetting")
        {
            PushSKillSetting();
        }
        else
        {
            PushSkillPowerUp();
        }
    }
    /// <summary>
    /// Reuses the shared OK dialog to tell the player the selection can't be sold. The title and
    /// text are looked up in the character menu message file.
    /// </summary>
    private void setWorningDialog()
    {
        mSkillInfoButtonDialog.SetActive(false);
        mCommonOkDialog.SetActive(true);

        // JsonManager appears to keep one active message file, so Create must run before the
        // GetDictionary lookups that follow.
        JsonManager.Create("CharacterMenuMessage.json", "message", null);

        string windowTitle = JsonManager.GetDictionary("CHARA_MENU_MSG_BUY_TITLE")["jp"].ToString();
        NGUIMisc.setLabel("CommonOkDialog/CommonWindow/TiltleBg/HeaderText", windowTitle);

        string windowMessage = JsonManager.GetDictionary("CHARA_MENU_MSG_BUY_ERROR")["jp"].ToString();
        NGUIMisc.setLabel("CommonOkDialog/Message", windowMessage);
        
        GameObject MessageWorningOkBtn = mCommonOkDialog.transform.FindChild("ButtonOk").gameObject;
        UIButton OkBtnScript = MessageWorningOkBtn.GetComponent<UIButton>();
        // Closing the dialog is left to onPressWorningOkButton, which hides it and plays the
        // confirm sound.
        EventDelegate.Add(OkBtnScript.onClick, onPressWorningOkButton);
    }
    public void onPressWorningOkButton()
    {
        mCommonOkDialog.SetActive(false);
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
    }

    /// <summary>
    /// Fills the sale confirmation dialog with one non-interactive icon per selected card, the
    /// summed price, and a warning text that depends on the rarity and twinkle flags of the cards.
    /// It then wires the OK and Cancel buttons.
    /// </summary>
    public void setSaleDialog()
    {
        mSkillInfoButtonDialog.SetActive(false);
        mSaleDialog.SetActive(true);

        ///---------------------
        ///売却するアイテム一覧
        long Total = 0;
        GameObject itemGrid = mSaleDialog.transform.FindChild("GridItem").gameObject;
        foreach (SkillPrefabInfo prefab in mBuleSaleList)
        {
            // Each icon is parented to the grid at local origin with unit scale. Setting
            // repositionNow makes the UIGrid lay them out on its next update.
            GameObject skillIcon = (GameObject)Instantiate(Resources.Load("CharacterScene/SkillIcon"));
            skillIcon.transform.parent = itemGrid.transform;
            skillIcon.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
            skillIcon.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

            ViewCommon.SetCardMaterialParam( prefab, skillIcon, null, false , 0 ) ;
            StartCoroutine(SetSkillAssetPath(skillIcon, prefab.mPrefabName, "skillIconPath"));
            // These icons are kept in mSaleDialogIcon so onPressSaleDialogCancelButton can destroy
            // them.
            mSaleDialogIcon.Add(skillIcon);

            itemGrid.GetComponent<UIGrid>().repositionNow = true;
            
            // The collider is turned off so tapping an icon in the confirmation dialog does
            // nothing.
            skillIcon.GetComponent<BoxCollider>().enabled = false;

            //依頼内容： card_grade
            List<object> cards = NetworkTask<Card>.instance.getCards() as List<object>;
            // The player's card record is found by card_id and gives card_grade and card_level.
            // Its mst_card_id then finds the master record, which holds card_sale_price.
            Dictionary<string,object> myCard = Tools.Misc.recordSearch(cards, "card_id", prefab.mCardId) as Dictionary<string, object>;

            //依頼内容： base_sale_price
            List<object> mstCards = NetworkTask<Card>.instance.getMstCards() as List<object>;
            Dictionary<string,object> mstCard = Tools.Misc.recordSearch(mstCards, "mst_card_id", Convert.ToInt64( myCard["mst_card_id"] )) as Dictionary<string,object>;

            // The running total is passed in and returned, adding one card's price on each pass.
            Total = CalcSale( Total , myCard , mstCard );
        }

        JsonManager.Create("CharacterMenuMessage.json", "message", null);

        ///----------------
        string windowTitle = JsonManager.GetDictionary("CHARA_MENU_MSG_BUY_TITLE")["jp"].ToString();
        NGUIMisc.setLabel("SaleDialog/CommonWindow/TiltleBg/HeaderText", windowTitle);

        // The gem/price prefix comes from the shop message file, so the character menu file must
        // be loaded again before the warning message lookups below.
        JsonManager.Create("ShopMessage.json", "message", null);
        ///----------------
        string gemText = JsonManager.GetDictionary("SHOP_MSG_GEM_BUYGEMDIALOG_21")["jp"].ToString();
        // The label shows the prefix followed by the total as a plain number.
        NGUIMisc.setLabel("SaleDialog/Price", gemText + Total);
        ///-----------------


        JsonManager.Create("CharacterMenuMessage.json", "message", null);

        ///----------------
        //売却への警告メッセージ
        string windowMessage = JsonManager.GetDictionary("CHARA_MENU_MSG_BUY_00")["jp"].ToString();
        foreach (SkillPrefabInfo prefab in mBuleSaleList)
        {
            if (prefab.mCardRarelity >= 4)
            {
                windowMessage = JsonManager.GetDictionary("CHARA_MENU_MSG_BUY_01")["jp"].ToString();
            }
            if (prefab.mIsTwinkle > 0)
            {
                windowMessage = JsonManager.GetDictionary("CHARA_MENU_MSG_BUY_02")["jp"].ToString();
            }
            if (prefab.mCardRarelity >= 4 && prefab.mIsTwinkle > 0)
            {
                windowMessage = JsonManager.GetDictionary("CHARA_MENU_MSG_BUY_10")["jp"].ToString();
                break;
            }
        }
        NGUIMisc.setLabel("SaleDialog/CommonWindow/TiltleBg/Message", windowMessage);

        ///--------------------

        GameObject MessageSaleDialogOkBtn = mSaleDialog.transform.FindChild("ButtonOk").gameObject;
        UIButton OkBtnScript = MessageSaleDialogOkBtn.GetComponent<UIButton>();
        // The handlers are attached on every call to setSaleDialog.
        EventDelegate.Add(OkBtnScript.onClick, onPressSaleDialogOkButton);

        GameObject MessageSaleDialogCancelBtn = mSaleDialog.transform.FindChild("ButtonCancel").gameObject;
        UIButton CancelBtnScript = MessageSaleDialogCancelBtn.GetComponent<UIButton>();
        EventDelegate.Add(CancelBtnScript.onClick, onPressSaleDialogCancelButton);
    }

    /// <summary>
    /// Price of one card: master card_sale_price, plus 100 for each level above 1, times a
    /// multiplier chosen by card_grade, truncated to a whole number and added to Total. For
    /// example, grade 3 (multiplier 2.0), sale price 500 and level 11 give (500 + 1000) × 2.0 =
    /// 3000. Grade 2 with price 333 at level 1 gives 499.5, which becomes 499.
    /// </summary>
    private long CalcSale( long Total , Dictionary<string,object> myCard , Dictionary<string,object> mstCard )
    {
        //レアリティ(card_grade)ごとに倍率を変更する
        List<double> Multipliers = new List<double>() {
            1.0,
            1.5,
            2.0,
            2.5,
            3.0,
            3.5
        };
        // Grade 1 maps to index 0. Grades above 6 are clamped to the last multiplier, 3.5. A grade
        // below 1 gives a negative index, which List indexing rejects with an exception.
        int grade = Convert.ToInt32( myCard["card_grade"] ) - 1;
        if (grade >= Multipliers.Count)
        {
            grade = Multipliers.Count - 1;
        }

        //card_sale_price
        double sale = Convert.ToDouble( mstCard["card_sale_price"] );
        
        //レベル(card_level)×100の加算後、倍率をかける
        sale += 100 * ( Convert.ToInt32( myCard["card_level"] ) - 1 );//レベルが１～１００であると信じての処理
        sale *= Multipliers[grade];
        
        Total += (long)sale;
        
        return Total;
    }
    /// <summary>
    /// Works out the sale total again from current card data, collects the card ids, and starts the
    /// sale request. The zeny amount is read beforehand so the callback can tell whether the sale
    /// went past the cap.
    /// </summary>
    public void onPressSaleDialogOkButton()
    {
        Debug.Log("onPressSaleDialogOkButton");

        mSaleDialog.SetActive(false);
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");

        //ゼニー数取得
        List<object> items        = NetworkTask<Item>.instance.getItems() as List<object>;
        // Master item id 1300 is the record read here as the player's zeny. Its item_amount is
        // captured before the request changes it.
        IDictionary zenyInfo      = Tools.Misc.recordSearch(items,     "mst_item_id",1300L);
        long        beforeZeny    = (long)zenyInfo["item_amount"];

        ///--------------
        //依頼内容： card_grade
        List<object> cards = NetworkTask<Card>.instance.getCards() as List<object>;
        
        //依頼内容： base_sale_price
        List<object> mstCards = NetworkTask<Card>.instance.getMstCards() as List<object>;
        
        // The total is rebuilt with CalcSale rather than taken from the dialog label, so the
        // figure compared with the cap matches the prices used for the dialog.
        long Total = 0;
        
        List<long> mIdSkills = new List<long>();

        foreach (SkillPrefabInfo  prefab in mBuleSaleList)
        {
            if (prefab != null)
            {
                Dictionary<string,object> myCard = Tools.Misc.recordSearch(cards, "card_id", prefab.mCardId) as Dictionary<string, object>;
                Dictionary<string,object> mstCard = Tools.Misc.recordSearch(mstCards, "mst_card_id", Convert.ToInt64(myCard["mst_card_id"])) as Dictionary<string,object>;
                Total = CalcSale( Total , myCard , mstCard );
                
                mIdSkills.Add( prefab.mCardId );
            }
        }

        // On failure nothing happens here, and the dialog is already closed. On success the scene
        // restarts so the deck view is built from fresh data, and the zeny header is refreshed.
        Action<bool> callback = (bool success)=>{
            //売却成功
            if (success)
            {
                //一括売却完了----------------------------------------------------
                IList itemList              = NetworkTask<Item>.instance.getMstItems();
                IDictionary zenyMstInfo     = Tools.Misc.recordSearch(itemList,     "mst_item_id",1300L);
                // If the old amount plus the sale exceeds max_item_amount, a gold-max notice is
                // shown first, and the restart and header refresh wait for its OK button. For
                // example, 9,999,000 held, a 5,000 sale and a cap of 10,000,000: 10,004,000 is
                // over the cap, so the notice appears.
                if (beforeZeny + Total > (long)zenyMstInfo["max_item_amount"])
                {
                    {
                        JsonManager.Create("DialogMessage.json", "message", null);
                        string titleMessage = JsonManager.GetDictionary("DIALOG_MSG_GOLD_MAX_TITLE")["jp"].ToString();
                        string contentsMessage = JsonManager.GetDictionary("DIALOG_MSG_GOLD_MAX_MESSAGE")["jp"].ToString();
                        System.SingletonMonoBehaviour<ViewCommonMono>.instance.CreateCommonOkDialog( titleMessage , contentsMessage , ( ViewCommonMono.ButtonResultId buttonId ) =>{
                            if( buttonId  == ViewCommonMono.ButtonResultId.ok ) {
                                //セッティング画面に戻ったとき、ミスマッチを避けるためにデッキを展開しなおす。
                                setReStart();
                                TopMenuHeader.UpdateZeny();
                            }
                        });
                    }
                }
                else
                {
                    //セッティング画面に戻ったとき、ミスマッチを避けるためにデッキを展開しなおす。
                    setReStart();
                    TopMenuHeader.UpdateZeny();
                }
                //----------------------------------------------------------------
            }
        };

        // The last argument to saleCards is passed as true. How NetSequence uses it is not visible
        // from this code.
        StartCoroutine( System.SingletonMonoBehaviour<NetSequence>.instance.saleCards( mIdSkills , callback , true ) );
    }
    /// <summary>
    /// Backs out of the sale: hides the dialog and destroys the icons setSaleDialog made.
    /// mBuleSaleList is left as it is, so the selection survives.
    /// </summary>
    public void onPressSaleDialogCancelButton()
    {
        Debug.Log("onPressSaleDialogCancelButton");
        mSaleDialog.SetActive(false);
        
        foreach (GameObject icon in mSaleDialogIcon)
        {
            GameObject.Destroy(icon);
        }
        mSaleDialogIcon.Clear();
        AudioToolkitRequest.PlaySE("CALLERO_SE_0002");
    }

    /// <summary>
    /// Builds one page container holding ICON_MAX icons. The icons are numbered from OffsetCount +
    /// 1 and show the cards of mPrefabInfo starting at index OffsetCount. Slots past the end of the
    /// list stay hidden. StartOffset sets the container's starting x, so a page can be placed
    /// beside the visible one for sliding.
    /// </summary>
    IEnumerator LoadGridIconList(int OffsetCount, float StartOffset = 0f)
    {
        GameObject GridIcon = (GameObject)Instantiate(Resources.Load("CharacterScene/GridIconList"));
        // CreateGridIconList also re-filters and re-sorts mPrefabInfo, so the card data read below
        // comes from the new order.
        CreateGridIconList(mGridPosFream, GridIcon, StartOffset);

        for (int i = 0; i < ICON_MAX; i++)
        {
            GameObject SkillIcon = (GameObject)Instantiate(Resources.Load("CharacterScene/SkillIcon"));
            // The number in the name is the card's absolute position in mPrefabInfo plus one.
            // onPressIconButton parses it back with int.Parse, so mExchangeName must produce a
            // name that is only that number.
            SkillIcon.name = string.Format(mExchangeName, (i + 1 + OffsetCount));
            SkillIcon.transform.parent = GridIcon.transform;
            SkillIcon.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            SkillIcon.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);

            UIButton buttonIcon = SkillIcon.AddComponent<UIButton>();
            // A tap goes to onPressIconButton. Press and release both go to onPressSkillIconButton
            // with this icon as the argument, which drives the long-press info display.
            EventDelegate.Add(buttonIcon.onClick, onPressIconButton);

            GridIcon.GetComponent<UIGrid>().repositionNow = true;

            EventDelegate Delegate = new EventDelegate();
            {
                EventDelegate.Parameter Parameter = new EventDelegate.Parameter();
                Parameter.obj = SkillIcon;
                Delegate.Set(this, "onPressSkillIconButton");
                Delegate.parameters[0] = Parameter;
            }
            SkillIcon.AddComponent<UIEventTrigger>();
            SkillIcon.GetComponent<UIEventTrigger>().onPress.Add(Delegate);

            EventDelegate pressDelegate = new EventDelegate();
            {
                EventDelegate.Parameter Parameter = new EventDelegate.Parameter();
                Parameter.obj = SkillIcon;
                pressDelegate.Set(this, "onPressSkillIconButton");
                pressDelegate.parameters[0] = Parameter;
            }
            SkillIcon.AddComponent<UIEventTrigger>();
            SkillIcon.GetComponent<UIEventTrigger>().onRelease.Add(pressDelegate);


            // For example, with OffsetCount 30 and 40 cards, slots 0 to 9 show cards 30 to 39 and
            // slots 10 and up are hidden.
            if (i + OffsetCount < mPrefabInfo.Count)
            {
                Dictionary<string, object> user = NetworkTask<User>.instance.getUser() as Dictionary<string,object>;
                int DeckId = (int)(long)user["active_deck_id"];

                // The skill box of the user's active deck is passed, so active_deck_id must be
                // between 1 and the number of skill boxes.
                ViewCommon.SetCardMaterialParam( mPrefabInfo[i + OffsetCount] , SkillIcon , mSceneResources.mSkillBoxConteainer[DeckId - 1] , false , 0 ) ;

                StartCoroutine(SetSkillAssetPath(SkillIcon, mPrefabInfo[i + OffsetCount].mPrefabName, "skillIconPath"));

                Transform Check = SkillIcon.transform.FindChild("Check");

                // In bulk mode, cards already picked for sale keep their check mark when their
                // page is rebuilt.
                foreach(SkillPrefabInfo CheckInfo in mBuleSaleList)
                {
                    if( mBulkStatus && CheckInfo.mCardId == mPrefabInfo[i + OffsetCount].mCardId) {
                        Check.gameObject.SetActive(true) ;
                    }
                }
            }
            else
            {
                SkillIcon.SetActive(false);
            }
        }

        // The new page is added at the end of mGridIconList. SkillListUpdate relies on that order:
        // index 0 is the outgoing page and index 1 the incoming one.
        mGridIconList.Add(GridIcon);

        mBulkSaleProvision = false ;

        yield break;
    }
    /// <summary>
    /// Attaches a page container to the grid frame at the given x offset. It re-filters and
    /// re-sorts mPrefabInfo for the selected character, shows the next-page button only if a page
    /// follows mSkillBuyPage, and writes each card's mTargetPrefabName with its 1-based position.
    /// </summary>
    void CreateGridIconList(GameObject ItemStorage, GameObject GridIcon, float OffSet)
    {
        GridIcon.name = "GridIconList";
        GridIcon.transform.parent = ItemStorage.transform;
        GridIcon.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        GridIcon.transform.localPosition = new Vector3(0.0f + OffSet, 0.0f, 0.0f);

        Debug.Log("CreateGridIconList   mCharSelcetID : " + mCharSelcetID);

        ViewCommon.setFilteringCharacter(ref mPrefabInfo, mFilteringList, mCharSelcetID , mSortType , mSortOrder );

        //次のページの有無
        mButtonNextFream.SetActive(ViewCommon.IsNextPage( mPrefabInfo ,
                                                          ICON_MAX    ,
                                                          mSkillBuyPage ) );
        
        {
            int Listnumber = 1 ;
            
            foreach(SkillPrefabInfo setinfo in mPrefabInfo)
            {
                setinfo.mTargetPrefabName = string.Format(mExchangeName, (Listnumber++)) ;
            }
        }

    }

    /// <summary>
    /// Handles a tap on a grid icon. It does nothing if the info dialog is open, if a press timer
    /// is still running, or if a long press has just shown info. With bulk mode off, the tapped
    /// card becomes the only entry in the sale list and the skill's button dialog opens. With bulk
    /// mode on, the tapped card's check mark and its place in the sale list are toggled.
    /// </summary>
    public void onPressIconButton()
    {
        Debug.Log(UIButton.current.name);

        if (mSkillInfoDialog.activeInHierarchy == true)
        {
            return;
        }

        // A running counter means the press-and-hold logic in onPressSkillIconButton and
        // SkillListUpdate owns this touch. The counter is reset and the tap is dropped.
        if (mSkillIconButtonCounter > 0.0f)
        {
            mSkillIconButtonCounter = 0.0f;
            return ;
        }

        // The flag is set once a hold passes 0.25 s. It swallows the one tap that ends that hold
        // and is then cleared.
        if(mSkillInfoDialogON == true)
        {
            mSkillInfoDialogON = false ;
            return;
        }

        // The icon name holds a 1-based absolute index, so subtracting 1 gives the card's index in
        // mPrefabInfo. For example, icon "16" is mPrefabInfo[15].
        int SkillIcon = int.Parse(UIButton.current.name) - 1;

        if (mBulkStatus == false)
        {
            mBuleSaleList.Clear() ;
            mBuleSaleList.Add( mPrefabInfo[ SkillIcon ] ) ;

            setSkillInfoButtonDialog(SkillIcon);
        }
        else
        {
            Transform gridIconList = mGridPosFream.transform.FindChild("GridIconList");
            // An icon showing its "Key" child is treated as locked and can't be picked.
            if( gridIconList.transform.FindChild( UIButton.current.name ).transform.FindChild("Key").gameObject.activeInHierarchy == true )
            {
                return ;
            }

            Transform Check = gridIconList.transform.FindChild( UIButton.current.name ).transform.FindChild("Check");

            if( Check.gameObject.activeInHierarchy == false)
            {
                // At most TOTAL_PAGE_REWARD cards can be picked. A further pick plays the refusal
                // sound and changes nothing.
                if (mBuleSaleList.Count < TOTAL_PAGE_REWARD)
                {
                    Check.gameObject.SetActive(true);

                    mBuleSaleList.Add(mPrefabInfo[SkillIcon]);
                }
                else
                {
                    AudioToolkitRequest.PlaySE("CALLERO_SE_0003");
                    return;
                }
            }
            else
            {
                // Unchecking removes the first entry with the same card id. The loop breaks right
                // after RemoveAt, so the list is not walked again after it changes.
                int Number = 0 ;
                
                foreach(SkillPrefabInfo info in mBuleSaleList)
                {
                    if(info.mCardId == mPrefabInfo[SkillIcon].mCardId)
                    {
                        mBuleSaleList.RemoveAt(Number);
                        
                        Check.gameObject.SetActive(false);
                        
                        break ;
                    }
                    
                    Number++;
                }
            }
        }
        
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");

    }

    /// <summary>
    /// mButtonStatus stays true until SkillListUpdate finishes the slide, so taps during an
    /// animation are ignored.
    /// </summary>
    public void onPressNextButton()
    {
        Debug.Log(UIButton.current.name);
        if (mButtonStatus == true)
        {
            return;
        }

        mButtonStatus = true;
        StartCoroutine(setButtonNextStart());
    }

    public void onPressBackButton()
    {
        Debug.Log(UIButton.current.name);
        if (mButtonStatus == true)
        {
            return;
        }

        mButtonStatus = true;
        StartCoroutine(setButtonBackStart());
    }

    /// <summary>
    /// Steps back one page and starts the slide. The back button hides once page 0 is reached, and
    /// the next button always shows again.
    /// </summary>
    IEnumerator setButtonBackStart()
    {
        mSkillBuyPage--;
        StartCoroutine(SlideGridIconList(SlideType.BACK));

        mPageUpdate = true;

        mButtonNextFream.SetActive(true);
        if (mSkillBuyPage <= 0) { mButtonBackFream.SetActive(false); }

        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");

        yield break;
    }
    /// <summary>
    /// Steps forward one page and starts the slide. Whether another page follows is worked out from
    /// the new page number.
    /// </summary>
    IEnumerator setButtonNextStart()
    {
        mSkillBuyPage++;
        StartCoroutine(SlideGridIconList(SlideType.NEXT));

        mPageUpdate = true;

        mButtonNextFream.SetActive( ViewCommon.IsNextPage( mPrefabInfo ,
                                                           ICON_MAX    ,
                                                           mSkillBuyPage ) );

        mButtonBackFream.SetActive(true);

        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");

        yield break;
    }
    /// <summary>
    /// Loads the target page with OffsetCount = page × ICON_MAX and starts the motion. Going
    /// forward, the page starts at START_POS and moves with negative speed. Going back, it starts
    /// at -640 and moves with positive speed. mMaskCllider is shown to block input until
    /// SkillListUpdate hides it.
    /// </summary>
    IEnumerator SlideGridIconList(SlideType type)
    {
        mMaskCllider.SetActive(true) ;

        // mSkillBuyPage has already been changed by the caller, so this offset is for the page
        // being shown. Page 2 starts at card index 2 × ICON_MAX.
        int SKILL_ICON_MAX = mSkillBuyPage * ICON_MAX;
        float START_OFFSET = (type == SlideType.NEXT) ? START_POS : -640.0f;

        StartCoroutine(LoadGridIconList(SKILL_ICON_MAX, START_OFFSET));
        mSpeedAdd = (type == SlideType.NEXT) ? -MOVE_SPEED : MOVE_SPEED;

        yield return null;
    }

    /// <summary>
    /// Runs every frame. It moves all page containers during a slide, and ends the slide when the
    /// incoming page reaches x = 0. It also times how long a skill icon has been held.
    /// </summary>
    public void SkillListUpdate( )
    {
        if (mPageUpdate == true)
        {
            foreach (GameObject GridIconList in mGridIconList)
            {
                Vector3 MovePos = GridIconList.transform.localPosition;
                MovePos.x += mSpeedAdd * Time.deltaTime;

                GridIconList.transform.localPosition = MovePos;

                // mGridIconList[1] is the incoming page. When GetEntPosition reports it has
                // reached or passed 0, it snaps to 0, the outgoing page at index 0 is destroyed,
                // and paging and input open again.
                if (GetEntPosition(mGridIconList[1].transform.localPosition) == true)
                {
                    mGridIconList[1].transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
                    mPageUpdate = false;
                    mButtonStatus = false ;
                    GameObject.Destroy(mGridIconList[0]);
                    Resources.UnloadUnusedAssets();
                    // After this removal the new page is at index 0, ready to be the outgoing page
                    // of the next slide.
                    mGridIconList.Remove(mGridIconList[0]);

                    mMaskCllider.SetActive(false) ;

                    break;
                }
            }
        }

        // While an icon is held and no info dialog is showing, the counter grows each frame. Once
        // it reaches 0.25 s, mSkillInfoDialogON is raised so that the tap ending the hold is
        // ignored by onPressIconButton.
        if (mSkillIconButtonDialog == true)
        {
            if (mSkillInfoDialog.activeSelf == false )
            {
                if (mSkillIconButtonCounter >= 0.25f)
                {
                    mSkillInfoDialogON = true;
                }
                mSkillIconButtonCounter += Time.deltaTime;
            }
        }
        ViewSkillInfo. CheckPressSkillIcon( mSkillInfoDialog ,
                                            mSceneResources ,
                                            mPrefabInfo ) ;
    }

    /// <summary>
    /// Called on both press and release of an icon. A press finds the counter at 0, so it starts
    /// the hold timer with the current frame time, making it positive. A release finds the counter
    /// positive, so it clears the counter and stops the timer.
    /// </summary>
    public void onPressSkillIconButton(GameObject go)
    {
        ViewSkillInfo.onPressSkillIconButton(mSkillInfoDialog, go);

        if (mSkillIconButtonCounter > 0.0f)
        {
            mSkillIconButtonCounter = 0.0f;
            mSkillIconButtonDialog = false;
            return;
        }
        mSkillIconButtonDialog = true;
        mSkillIconButtonCounter = Time.deltaTime ;
    }
    /// <summary>
    /// Decides whether a sliding page has reached its rest point, using mSpeedAdd for the
    /// direction. Moving right (back), it has arrived at x &gt;= 0. Moving left (next), it has
    /// arrived at x &lt;= 0. For example, with positive speed, x = 3.2 counts as arrived.
    /// </summary>
    public bool GetEntPosition( Vector3 pos )
    {
        bool iPosEnd = false ;

        if( mSpeedAdd > 0.0f )
        {
            if( pos.x >= 0.0f)
            {
                iPosEnd = true ;
            }
        }
        else
        {
            if( pos.x <= 0.0f)
            {
                iPosEnd = true ;
            }
        }
        return iPosEnd ;
    }

    /// <summary>
    /// Destroys every page container still in the grid, empties the list, and asks Unity to unload
    /// assets nothing refers to any more.
    /// </summary>
    public void onDestroy()
    {
        Debug.Log("onDestroy") ;

        foreach(GameObject GridIconList in mGridIconList)
        {
            GameObject.Destroy(GridIconList);
        }

        mGridIconList.Clear();

        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Shows the given deck in the drag-and-drop slots. The slots are cleared first, then filled
    /// with that deck's skills. Its bonus is computed before the bonus display and active icons are
    /// set.
    /// </summary>
    private void setSlotPlayerCard(long deckId)
    {

        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        mDragDropRoot.clearSlot();
        mDragDropRoot.ReSetSkillSlot(deckId);
        mDragDropRoot.SetDeckBonus();

        mDragDropRoot.ViewDeckBonusSkillSetting();

        mDragDropRoot.SetActiveSkillIcon((int)deckId);

    }
    /// <summary>
    /// Cycles down through decks 1 to 5, wrapping from 1 to 5.
    /// </summary>
    public void buttonLeftDeck()
    {

        if (mSceneResources.mDeckIndex > 1)
        {
            mSceneResources.mDeckIndex--;
        }
        else
        {
            mSceneResources.mDeckIndex = 5;
        }
        setSlotPlayerCard((long)mSceneResources.mDeckIndex);
    }
    /// <summary>
    /// Cycles up through decks 1 to 5, wrapping from 5 to 1.
    /// </summary>
    public void buttonRightDeck()
    {

        if (mSceneResources.mDeckIndex < 5)
        {
            mSceneResources.mDeckIndex++;
        }
        else
        {
            mSceneResources.mDeckIndex = 1;
        }
        setSlotPlayerCard((long)mSceneResources.mDeckIndex);
    }
    /// <summary>
    /// Sets up the skill collection screen. It looks up its UI nodes, restores the fighter and
    /// attribute tab when coming back from skill info, and reads the player's fighters and the
    /// master data. It then starts loading the chosen fighter's skills and the ticker.
    /// </summary>
    public IEnumerator startSkillCollection()
    {
        //各テキストの初期化
        mSkillCollection                 = transform.FindChild("SkillCollection").gameObject;
        mCharacterInfo                   = mSkillCollection.transform.FindChild("CharacterInfo").gameObject;
        mCharacterIcon                   = mCharacterInfo.transform.FindChild("CharacterIconPos/CharacterIcon").gameObject;
        mCharacterName                   = mCharacterInfo.transform.FindChild("CharacterName").gameObject;
        mSkillBox                        = mSkillCollection.transform.FindChild("SkillBox").gameObject;
        mCharacterRedSkill               = mCharacterInfo.transform.FindChild("Number/RedVar").gameObject.GetComponent<UILabel>();
        mCharacterGreenSkill             = mCharacterInfo.transform.FindChild("Number/GreenVar").gameObject.GetComponent<UILabel>();
        mCharacterBlueSkill              = mCharacterInfo.transform.FindChild("Number/BlueVar").gameObject.GetComponent<UILabel>();
        mSkillMessage                    = mSkillCollection.transform.FindChild("Message").gameObject.GetComponent<UILabel>();
        mSkillCollectionReceive          = transform.FindChild("SkillCollectionReceive").gameObject;
        mSkillRewardGrid                 = mSkillCollectionReceive.transform.FindChild("ScrollWindow/ScrollView/GridRewardPanel").gameObject;
        mGetAllRewardsButton             = mSkillCollectionReceive.transform.FindChild("ButtonReward/ButtonRewardDis").gameObject;
        mPageButtonFirst                 = mSkillCollectionReceive.transform.FindChild("ButtonBottom/ButtonFirst/ButtonFirstDis").gameObject;
        mPageButtonBack                  = mSkillCollectionReceive.transform.FindChild("ButtonBottom/ButtonBack/ButtonBackDis").gameObject;
        mPageButtonNext                  = mSkillCollectionReceive.transform.FindChild("ButtonBottom/ButtonNext/ButtonNextDis").gameObject;
        mPageButtonLast                  = mSkillCollectionReceive.transform.FindChild("ButtonBottom/ButtonLast/ButtonLastDis").gameObject;
        mNowPage                         = mSkillCollectionReceive.transform.FindChild("ButtonBottom/NowPage").GetComponent<UILabel>();
        GameObject mDialogPanel          = GameObject.Find("DialogPanel");
        mLoadingDialog                   = mDialogPanel.transform.FindChild("LoadingDialog").gameObject;
        mHeaderLabel                     = GameObject.Find("TopAnchor/TopMenuButtonBg/Header_Label").GetComponent<UILabel>();

        JsonManager.Create("DialogMessage.json", "message", null);
        string skillcolleLabel = JsonManager.GetDictionary("DIALOG_MSG_SKILL_COLLECTION")["jp"].ToString();
        mHeaderLabel.text                = skillcolleLabel;

        mChangingScene = false;
        // The saved fighter index and attribute apply only once. They are copied and then reset
        // along with the flag, so a later visit starts from the stored defaults.
        if (mSceneResources.returnFromSkillInfo == true)
        {
            mUsingFighterIndex = mSceneResources.skillCollectionUsingFighterIndex;
            mUsingAttribute    = mSceneResources.skillCollectionUsingAttribute;

            mSceneResources.skillCollectionUsingFighterIndex = 0;
            mSceneResources.skillCollectionUsingAttribute    = 0;

            mSceneResources.returnFromSkillInfo = false;
        }

        //userの所持ファイター取得
        List<object> userFighterListTemp = NetworkTask<Fighter>.instance.getFighters() as List<object>;
        mUserFighterList = new List<int>();

        foreach (object u in userFighterListTemp)
        {
            Dictionary<string, object> userFighter = u as Dictionary<string, object>;
            mUserFighterList.Add(Convert.ToInt32(userFighter["mst_fighter_id"]));

        }


        //↓スキル表示リセット
        for (int i = 1; i <= TOTAL_PAGE_SKILL; i++)
        {
            // Box names are two-digit and 1-based: i = 3 gives "Box03". All boxes are hidden until
            // setFighterAndSkill fills them.
            mSkillBox.transform.FindChild("Box" + string.Format("{0:D2}", i)).gameObject.SetActive(false);
        }
        getMstFigthers();

        mMstItemList         = NetworkTask<Item>.instance.getMstItems() as List<object>;
        mMstSkillList        = NetworkTask<Card>.instance.getMstCards() as List<object>;

        // The attribute tab is set only after this short wait, not on the same frame as the node
        // lookups.
        yield return new WaitForSeconds(0.1f);

        if(mUsingAttribute != 0) 
        {
            setAttribute();                               
        }

        //通信エラーチェック用
        mAccessing = false;

		mMstBookRewards      = NetworkTask<Book>.instance.getMstBookRewards() as List<object>;

        StartCoroutine(setFighterAndSkill());                    //ファイター、スキル一覧を反映
        StartCoroutine(SetTickerMessage("SkillCollection"));
    }
    /// <summary>
    /// Picks the attribute tab: 1 selects green, and any other value selects blue. The caller skips
    /// this method when the value is 0.
    /// </summary>
    public void setAttribute()
    {
        UIToggle GreenSkill = mSkillCollection.transform.FindChild("Tabs/TabGreen").GetComponent<UIToggle>();
        UIToggle BlueSkill  = mSkillCollection.transform.FindChild("Tabs/TabBlue" ).GetComponent<UIToggle>();

        if (mUsingAttribute == 1 ) 
        { 
            GreenSkill.value = true; 
        }
        else
        {
            BlueSkill.value = true; 
        }
    }
    /// <summary>
    /// Shows the loading dialog, displays the fighter at mUsingFighterIndex, and gathers the master
    /// skills equipped by that fighter. It then waits for the fighter's card history from the
    /// server and, on success, builds the skill and reward data. The loading dialog is hidden on
    /// every path: after the reward callback whether or not that succeeds, and directly when the
    /// history fetch fails.
    /// </summary>
    public IEnumerator setFighterAndSkill()
    {
        mLoadingDialog.SetActive(true);                                                   //通信開始
        // mUsingFighterIndex indexes the master fighter list, so it must be below mMaxFighters.
        Dictionary<string,object> displayingFighter = mMstFighterList[mUsingFighterIndex] as Dictionary<string,object>;

        //アイコン反映
        StartCoroutine(SetSkillAssetPath(mCharacterIcon, "Ich" + displayingFighter["fighter_file_name"], "characterIconPath"));
        //ファイター名反映
        mCharacterName.GetComponent<UILabel>().text = (string)displayingFighter["fighter_name"];

        //スキルの一覧を作る
        mMstFigtherSkills = Tools.Misc.recordSearches(mMstSkillList , "mst_equip_fighter_id", (long)displayingFighter["mst_fighter_id"]) as List<object>;

        //選択中のファイターのスキル履歴一覧を取得。
         bool success = false;                                                        //NetSequenceからの通信成功・失敗判定用
        yield return StartCoroutine(getUserHistorySkillByFighter((long)displayingFighter["mst_fighter_id"] , (bool functionSuccess) => {
                                     if( functionSuccess) {
                                         success = true;
                                     }
                                 }
        ));
        if(success)
        {
            //スキルの所持リストを作る
            setSkillData();
            //mst_bookから報酬アイテムリストとを作る                                            
            getMstRewardData();
            //結果の反映
            yield return StartCoroutine(getHistoryRewardData(  (bool functionSuccess) => {
                                    if( functionSuccess) {
                                        getToGetPrizeAchievementCount();  //受領処理が必要な達成数を数える
                                        if(mToGetPrizeAchievementCount > 0)
                                        {
                                            mSkillCollection.transform.FindChild("ButtonAllReceive/TipMark").gameObject.SetActive(true);
                                        }
                                        else
                                        {
                                            mSkillCollection.transform.FindChild("ButtonAllReceive/TipMark").gameObject.SetActive(false);
                                        }
                                        // Rewards are shown ten to a page, rounded up. For
                                        // example, 23 rewards give 3 pages and 20 give 2.
                                        mRewardTotalPages = (int)Math.Ceiling(mTotalMstRewards / 10f);
                                    }
                                    mLoadingDialog.SetActive(false);                                  //通信終了
                                }
            ));
        }
        else
        {
            mLoadingDialog.SetActive(false);                                                          //通信終了
        }
    }
    public void getMstFigthers( )
    {
        mMstFighterList          = NetworkTask<Fighter>.instance.getMstFighters() as List<object>;
        mMaxFighters             = mMstFighterList.Count;
    }
    /// <summary>
    /// Turns the callback-based bookCardList request into a coroutine. The caller can yield on it
    /// and receives success or failure through callbackSuccess after the request finishes.
    /// </summary>
    public IEnumerator getUserHistorySkillByFighter(long fighterID , Action<bool> callbackSuccess)
    {
        bool loop        = true;
        bool resSuccess  = false;
               
        //ここからサーバー通信
        mFighterHistorySkillList = new List<long>();
        StartCoroutine(System.SingletonMonoBehaviour<NetSequence>.instance.bookCardList( fighterID , (bool success) =>{
            if(success)
            {
                //ファイターが持っているスキルのリスト
                List<object> skills = NetworkTask<Book>.instance.getBookCards() as List<object>;
                foreach (object s in skills)
                {
                    Dictionary<string, object> skill = s as Dictionary<string, object>;
                    mFighterHistorySkillList.Add((long)skill["mst_card_id"]);
                }

                resSuccess = true;
            }
            loop       = false;
        },false) );

        // The callback clears loop whether or not the request succeeded. The coroutine checks once
        // per frame and reports resSuccess when it ends.
        while (loop)
        {
            yield return null;
        }

        callbackSuccess( resSuccess );
    }
}
