/*
 * Runs the news menu scene. Start finds the scene objects and dialog prefabs, builds one plate per
 * record from the News network task, fetches the ticker text and arms a short input delay. Tapping
 * a plate sends a read request, then fills the shared picture dialog from the fetched detail rows.
 * Closing that dialog swaps the plate's "New" badge for the read overlay through refreshNewsList,
 * which finds the plate by mstNewsId, so that field must be set first. The header's bulk-read
 * button collects unread IDs into mNoReadNews, asks for confirmation and, once the server reports
 * success, marks each of those plates as read. A static mButtonProvision flag, reset by
 * setButtonProvision coroutines, gates the back-key handling that Update polls every frame.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Network;

public class MenuNewsSceneManager : MonoBehaviour
{
    /// <summary>
    /// Seconds the back key stays ignored after scene start or after a dialog action; plate taps
    /// and bulk read wait twice this, 1.0 s.
    /// </summary>
    private const float PROVISION_WAIT = 0.5f;

    //宣言部分-------------------------------------------
    //リソース
    private SceneResources mSceneResources;
    GameObject mNewsListFrame;
    GameObject mBottomAnchorFrame;
    GameObject mTickerFrame;
    string mTickerText;
    GameObject mGridNewsPlate;
    GameObject mDialogPanelFrame;
    GameObject mNewsDialogFrame;
    /// <summary>
    /// ID of the plate being marked read: the tapped plate, or each ID in turn during bulk read.
    /// Plates are named after their mst_news_id, so refreshNewsList looks the plate up by this
    /// string.
    /// </summary>
    string mstNewsId;
    /// <summary>
    /// Every plate that setNewsPlate instantiates is appended here.
    /// </summary>
    List<GameObject> mNowObject;
    /// <summary>
    /// Set once the return button has started a scene change, so repeated taps are ignored; Start
    /// clears it.
    /// </summary>
    bool mPressButton;
    /// <summary>
    /// Unread IDs gathered when bulk read is confirmed. The list is cleared only after newsReadAll
    /// reports success, so after a failed call its entries remain.
    /// </summary>
    private List<string> mNoReadNews = new List<string>();

    /// <summary>
    /// Loaded once in setResources and cloned for each content row by SetNewsPictureDialog.
    /// </summary>
    UnityEngine.Object mResCommonLabel;
    UnityEngine.Object mResCommonPictureL;
    UnityEngine.Object mResCommonPictureM;
    UnityEngine.Object mResCommonPictureS;
    enum ICON_TYPE
    {
        SkillIcon,
        GemIcon,
        CoinIcon,
        LogoIcon,
        CharaIcon,
    }
    //------------------------

    //開始部分-------------------------------------------
    void Start()
    {
        Debug.Log("MenuNewsSceneManager");

        // setResources must run first because setNewsPlate parents the plates under
        // mGridNewsPlate, which setResources assigns.
        setResources();
        setNewsPlate();
        StartCoroutine(SetTickerMessage(Application.loadedLevelName));
        TopMenuHeader.CheckHint();
        mPressButton = false;
        // The flag is static and so may still be true from an earlier instance; clearing it here
        // blocks the back key until the coroutine re-arms it after PROVISION_WAIT.
        mButtonProvision = false;
        StartCoroutine(setButtonProvision(PROVISION_WAIT));
    }
    /// <summary>
    /// Clears the flag at once and sets it again after WaitTime seconds of scaled time. When
    /// several calls overlap, the first one to finish re-enables the back key.
    /// </summary>
    private IEnumerator setButtonProvision(float WaitTime)
    {
        mButtonProvision = false;
        yield return new WaitForSeconds(WaitTime);
        mButtonProvision = true;
        yield break;
    }
    //これが無いと、ダイアログの閉じボタンを連打した時にクラッシュする
    private static bool mButtonProvision = false;
    /// <summary>
    /// Called every frame from Update. Input.GetKey stays true while a key is held, so without the
    /// mButtonProvision gate one press would act on many frames; every handled press re-arms the
    /// delay.
    /// </summary>
    private void AndroidCallBackReturnButton()
    {
        if (!mButtonProvision) { return; }

        // The WindowsEditor check lets Escape exercise this path inside the editor.
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WindowsEditor)
        {

            if (Input.GetKey(KeyCode.Home) || Input.GetKey(KeyCode.Escape) || Input.GetKey(KeyCode.Menu))
            {
                Debug.Log("Back Key Button...");
                // Children of DialogPanel are checked in order. The first active dialog that
                // ViewCommon.CheckInvalidDialog does not skip receives the back action and the
                // method returns, so one press closes at most one dialog.
                foreach (Transform child in GameObject.Find("DialogPanel").transform)
                {
                    GameObject Dialog = child.gameObject;
                    if (Dialog.activeInHierarchy || Dialog.activeSelf)
                    {
                        if (ViewCommon.CheckInvalidDialog(Dialog))
                        {
                            continue;
                        }

                        // Known shared dialogs are dismissed through ViewCommonMono so that their
                        // responders run; the OK/Cancel dialog gets Cancel. Any other dialog,
                        // NewsDialog included, is only deactivated, so its own button handler such
                        // as onPressNewsDialogButton does not run.
                        switch (Dialog.name)
                        {
                            //常にOKのみ
                            case "CommonPictureDialog":
                                Debug.Log("CommonPictureDialog : Return");
                                SingletonMonoBehaviour<ViewCommonMono>.instance.onPress_OK_Button();
                                StartCoroutine(setButtonProvision(PROVISION_WAIT));
                                return;
                            //常にキャンセルとOK
                            case "CommonOkCancelDialog":
                                Debug.Log("CommonOkCanselDialog : Return");
                                SingletonMonoBehaviour<ViewCommonMono>.instance.onPress_CANCEL_Button();
                                StartCoroutine(setButtonProvision(PROVISION_WAIT));
                                return;
                            //常にOK
                            case "CommonOkDialog":
                                Debug.Log("CommonOkDialog : Return");
                                SingletonMonoBehaviour<ViewCommonMono>.instance.onPress_OK_Button();
                                StartCoroutine(setButtonProvision(PROVISION_WAIT));
                                return;
                            //何もできない。あくまで注意書き扱い
                            default:
                                AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
                                Dialog.SetActive(false);
                                StartCoroutine(setButtonProvision(PROVISION_WAIT));
                                return;
                        }
                    }
                }
                // Reached only when no open dialog qualified, so the back key leaves the news
                // scene for TopMenu.
                StartCoroutine(setButtonProvision(PROVISION_WAIT));
                AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
                mSceneResources.ChangeScene("TopMenu");
            }
        }
    }
    //------------------------

    //更新部分-------------------------------------------
    void Update()
    {
        // mTickerText stays null until the SetTickerMessage coroutine finishes; the label is
        // pushed again every frame.
        if(mTickerFrame != null)
            ViewCommon.setTickerLabel(mTickerFrame, mTickerText);
        AndroidCallBackReturnButton();
    }
    //------------------------

    //リソースのセット処理-------------------------------------------
    public void setResources()
    {
        // These lookups depend on fixed names in the scene hierarchy; if any named object is
        // absent, the chained .gameObject access throws.
        mSceneResources = GameObject.Find("SceneResources").GetComponent(typeof(SceneResources)) as SceneResources;
        
        mNowObject = new List<GameObject>();
        mNewsListFrame = gameObject.transform.FindChild("NewsList").gameObject;
        mGridNewsPlate = mNewsListFrame.transform.FindChild("WindowNews/ScrollView/GridNewsPlate").gameObject;        
        mBottomAnchorFrame = GameObject.Find("BottomAnchor").gameObject;
        mTickerFrame = mBottomAnchorFrame.transform.FindChild("BottomManu/Ticker").gameObject;
        mDialogPanelFrame = GameObject.Find("DialogPanel");
        mNewsDialogFrame = mDialogPanelFrame.transform.FindChild("NewsDialog").gameObject;

        GameObject ButtonReturnMenu = mNewsListFrame.transform.FindChild("ButtonReturnMenu").gameObject;
        // AddComponent attaches a new UIButton each time this runs, so the method is meant to run
        // once per scene, as Start does.
        UIButton ButtonReturnMenuScript = ButtonReturnMenu.AddComponent<UIButton>();
        EventDelegate.Add(ButtonReturnMenuScript.onClick,onPressReturnButton);

        //ヘッダーからのヘルプ既読ボタン用
        GameObject TopAnchor = GameObject.Find("TopAnchor").gameObject;
        // The header's already-read button is wired to the bulk-read flow in
        // onPressAlreadyReadButton.
        UIButton AlreadyRead = TopAnchor.transform.FindChild("TopMenuButtonBg/AlreadyRead").GetComponent<UIButton>();
        EventDelegate.Add(AlreadyRead.onClick, onPressAlreadyReadButton);
        /////////////

        mResCommonLabel    = Resources.Load("Dialog/CommonLabel");
        mResCommonPictureL = Resources.Load("Dialog/ComonPictureL");
        mResCommonPictureM = Resources.Load("Dialog/ComonPictureM");
        mResCommonPictureS = Resources.Load("Dialog/ComonPictureS");
    }
    //------------------------
    private IEnumerator SetTickerMessage(string messageName)
    {

        // GetTickerMessage is run as a nested coroutine, and after it finishes its Current value
        // is taken as the ticker text.
        var coroutine = SingletonMonoBehaviour<ViewCommonMono>.instance.GetTickerMessage(messageName);
        yield return StartCoroutine(coroutine);
        mTickerText = (string)coroutine.Current;
    }
    /// <summary>
    /// Fills the text-only NewsDialog from a NewsInfo. Its OK button leads to
    /// onPressNewsDialogButton, which hides the dialog and refreshes the plate named by mstNewsId,
    /// so mstNewsId must be set before this dialog is shown.
    /// </summary>
    public void setNewsDetailDialog(NewsInfo newsInfo)
    {
        UIButton ButtonReturnMenuScript = mNewsDialogFrame.transform.FindChild("ButtonOk").gameObject.GetComponent<UIButton>();
        EventDelegate.Add(ButtonReturnMenuScript.onClick,onPressNewsDialogButton);
        mNewsDialogFrame.SetActive(true);
        mNewsDialogFrame.transform.FindChild("ScrollBar").gameObject.SetActive(true);

        //メッセージ（仮）
        JsonManager.Create("TopMenuButtons.json", "message");
        string WindowHeader = JsonManager.GetDictionary("TOP_MENU_NEWS_MSG_TITLE")["jp"].ToString();
        NGUIMisc.setLabel("DialogPanel/NewsDialog/CommonWindow/TiltleBg/HeaderText",WindowHeader);
        
        //ニュース表示
        string Tiltle = newsInfo.mTitle;
        NGUIMisc.setLabel("DialogPanel/NewsDialog/ScrollView/TiltleVar", Tiltle);

        //日付表示
        string Day = newsInfo.mDayVar;
        NGUIMisc.setLabel("DialogPanel/NewsDialog/ScrollView/TiltleVar/DayVar", Day);

        //メッセージ本文
        string message = newsInfo.mMessage;
        NGUIMisc.setLabel("DialogPanel/NewsDialog/ScrollView/TiltleVar/Message", message);
        mNewsDialogFrame.transform.FindChild("ScrollBar").gameObject.SetActive(true);

        // Scrolls the view back to the top so a long message is not shown at the previous news
        // item's scroll position.
        mNewsDialogFrame.transform.FindChild("ScrollView").GetComponent<UIScrollView>().ResetPosition();

    }
    /// <summary>
    /// Opens the shared picture dialog first, then adds one widget per row from getNewsDetails, in
    /// server order. Pressing OK on that dialog refreshes the plate named by mstNewsId.
    /// </summary>
    public void SetNewsPictureDialog(Dictionary<string,object> thisNews)
    {
        JsonManager.Create("TopMenuButtons.json", "message");
        string WindowHeader = JsonManager.GetDictionary("TOP_MENU_NEWS_MSG_TITLE")["jp"].ToString();
        SingletonMonoBehaviour<ViewCommonMono>.instance.CreateCommonPictureDialog(WindowHeader, null, new ViewCommonMono.Responder(buttonId =>
        {
            if (buttonId == ViewCommonMono.ButtonResultId.ok)
            {
                //ニュース一覧更新
                refreshNewsList();
            }
            if (buttonId == ViewCommonMono.ButtonResultId.cancel)
            {
            }
        }));
        
        List<GameObject> PictureList = new List<GameObject>();
        JsonManager.Create("OtherAssetInfo.json","message");
        // Asset-path table for the current asset ID, used by SetSkillAssetPath to resolve the file
        // name of each picture row.
        Dictionary<string,object> mensionStringList = (Dictionary<string,object>)JsonManager.GetDictionary(mSceneResources.GetAssetID);

        int num = 1;

        IList dialogNews = NetworkTask<News>.instance.getNewsDetails();
        foreach (var tempNews in dialogNews)
        {
            GameObject PictureScript = null;
            UIButton Scriptbutton;
            // set_type arrives from the parsed JSON as a long. It is cast to ContentSetType, and
            // only values from Label through Picture_L choose a prefab; label rows turn each
            // "<br/>" into a newline.
            long setType = (long)((Dictionary<string,object>)tempNews)["set_type"];
            if (ViewCommon.ContentSetType.Label <= (ViewCommon.ContentSetType)setType && 
                (ViewCommon.ContentSetType)setType <= ViewCommon.ContentSetType.Picture_L)
            {
                switch ((ViewCommon.ContentSetType)setType)
                {
                    case ViewCommon.ContentSetType.Label:
                        PictureScript = Instantiate(mResCommonLabel) as GameObject;
                        PictureScript.GetComponent<UILabel>().text = ((string)((Dictionary<string, object>)tempNews)["content"]).Replace("<br/>", "\n");
                        break;
                    case ViewCommon.ContentSetType.Picture_S:
                        PictureScript = Instantiate(mResCommonPictureS) as GameObject;
                        break;
                    case ViewCommon.ContentSetType.Picture_M:
                        PictureScript = Instantiate(mResCommonPictureM) as GameObject;
                        break;
                    case ViewCommon.ContentSetType.Picture_L:
                        PictureScript = Instantiate(mResCommonPictureL) as GameObject;
                        break;
                }
            }

            // Widgets are named with two-digit sequence numbers; the third row becomes "03", or
            // "03_" plus next_scene when a scene is given.
            PictureScript.name = num.ToString("00");
            // Only picture types load an image. This happens in a coroutine, so the widget is
            // added to the dialog before its image arrives.
            if ((long)ViewCommon.ContentSetType.Picture_S <= (long)((Dictionary<string,object>)tempNews)["set_type"] &&
                (long)((Dictionary<string,object>)tempNews)["set_type"] <= (long)ViewCommon.ContentSetType.Picture_L)
            {
                StartCoroutine(SingletonMonoBehaviour<ViewCommonMono>.instance.SetSkillAssetPath(PictureScript,mensionStringList,(string)((Dictionary<string, object>)tempNews)["content"],"dialogPicturePath",mSceneResources));
                
                // Rows that carry a next_scene get the scene name appended to their object name
                // and their button wired to onPress_Texture_Button.
                if (((Dictionary<string, object>)tempNews)["next_scene"] != null)
                {
                    PictureScript.name = PictureScript.name + "_" + (string)((Dictionary<string, object>)tempNews)["next_scene"];
                    Scriptbutton = PictureScript.GetComponent<UIButton>();
                    if (Scriptbutton != null)
                    {
                        EventDelegate.Add(Scriptbutton.onClick, SingletonMonoBehaviour<ViewCommonMono>.instance.onPress_Texture_Button);
                    }
                }
            }
            num++;
            PictureList.Add(PictureScript);
        }

        // With no detail rows the dialog stays open and nothing is added to it.
        if (PictureList.Count > 0)
            SingletonMonoBehaviour<ViewCommonMono>.instance.AddCommonPictureDialog(PictureList);

    }

    public void onPressNewsDialogButton()
    {
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001"); //SE差し込み

        // The scroll bar is reset to 0 and hidden so the next opening starts at the top;
        // setNewsDetailDialog turns it back on.
        mDialogPanelFrame.transform.FindChild("NewsDialog/ScrollBar").GetComponent<UIScrollBar>().value = 0;
        mDialogPanelFrame.transform.FindChild("NewsDialog/ScrollBar").gameObject.SetActive(false);
        

        mNewsDialogFrame.SetActive(false);

        refreshNewsList();
    }
    //ニュース一覧更新
    private void refreshNewsList() {
        // Hides the plate's "New" badge and shows its read overlay. mstNewsId must name an
        // existing plate under the grid, otherwise the .gameObject access throws.
        GameObject mobj = mGridNewsPlate.transform.FindChild(mstNewsId).gameObject;
        mobj.transform.FindChild("New").gameObject.SetActive(false);
        mobj.transform.FindChild("NewsPlateDis").gameObject.SetActive(true);
    }

    //一覧表示
    public void setNewsPlate(int nowPage = 1)
    {
        int ViewNum = 20;
        List<object> list = NetworkTask<News>.instance.getNewss() as List<object>;

        if (list.Count < ViewNum)
        { ViewNum = list.Count; }

        // One plate is created per record, in list order, for every record in the list.
        foreach (var tempNews in list)
        {
            GameObject Klon = (GameObject)Instantiate(Resources.Load("News/NewsPlate"));
            // The plate is named after mst_news_id, for example 42 becomes "42".
            // onPressPlateButton reads that name back through UIButton.current.name, and
            // refreshNewsList searches for it.
            Klon.name = ((long)((Dictionary<string, object>)tempNews)["mst_news_id"]).ToString();
            Klon.transform.parent = mGridNewsPlate.transform;
            // Setting parent keeps the world transform, so local scale and position are reset
            // afterwards; the grid positions the plate later.
            Klon.transform.localScale = new Vector3(1f, 1f, 1f);
            Klon.transform.localPosition = new Vector3(0f, 0f, 0f);

            UIButton ButtonReturnMenuScript = Klon.GetComponent<UIButton>();
            EventDelegate.Add(ButtonReturnMenuScript.onClick,onPressPlateButton);


            //一応TopMenuButton.jsonを書く
            JsonManager.Create("TopMenuButtons.json","message");


            //日付を表示
            UILabel labelScript = Klon.transform.FindChild("DayVar").GetComponent<UILabel>();
            // start_at is parsed by Convert.ToDateTime using the current culture and shown as
            // year/month/day joined by slashes.
            labelScript.text = convertDateFormat((string)((Dictionary<string, object>)tempNews)["start_at"]);
            //タイトルを表示
            UILabel labelScript2 = Klon.transform.FindChild("Message").GetComponent<UILabel>();
            labelScript2.text = ((string)((Dictionary<string, object>)tempNews)["news_title"]).Replace("<br/>","\n");

            mNowObject.Add(Klon);

            //既読フラグON
            if (((Dictionary<string, object>)tempNews)["readed_at"] != null)
            {
                GameObject NewsPlateDis = Klon.transform.FindChild("NewsPlateDis").gameObject;
                NewsPlateDis.SetActive(true);
            }
            else if (checkNew((string)((Dictionary<string, object>)tempNews)["start_at"]))
            {
                Klon.transform.FindChild("New").gameObject.SetActive(true);
            }
        }
        // Sorting None keeps the child order, which is the server order, and repositionNow makes
        // the grid lay the plates out on its next update.
        mGridNewsPlate.GetComponent<UIGrid>().sorting = UIGrid.Sorting.None;
        mGridNewsPlate.GetComponent<UIGrid>().repositionNow = true;
    }

    private string convertDateFormat(string date)
    {
        System.DateTime dt = Convert.ToDateTime(date);
        return string.Format("{0:yyyy/MM/dd}", dt);
    }

    /// <summary>
    /// Returns true when the pseudo server time minus start_at is at most 3 days. An item 2.5 days
    /// old gives true and one 3.2 days old gives false; a start in the future gives a negative span
    /// and so also true.
    /// </summary>
    private bool checkNew(string date)
    {
        bool ret = false;

        System.DateTime nowDate = Tools.Misc.getPseudoServerTime();
        System.DateTime dt = Convert.ToDateTime(date);

        if ((nowDate - dt).TotalDays <= 3)
        {
            ret = true;
        }

        return ret;
    }

    public void onPressPlateButton()
    {
        // The list is fetched before the request so that the callback can match the detail rows
        // against it.
        List<object> newsList = NetworkTask<News>.instance.getNewss() as List<object>;
        mstNewsId = UIButton.current.name;
        
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001"); //SE差し込み
        // The back key waits 1.0 s here, which is longer than usual, while the read request runs.
        StartCoroutine(setButtonProvision(PROVISION_WAIT * 2));
        StartCoroutine(SingletonMonoBehaviour<NetSequence>.instance.newsRead(long.Parse(mstNewsId), new System.Action<bool>((success) =>
        {
            // On success only the first detail row is used: its mst_news_id finds the matching
            // record, and SetNewsPictureDialog runs once before the loop breaks. With an empty
            // detail list no dialog opens, and a failure does nothing.
            if (success)
            {
                Debug.Log("News Read  Success");
                List<object> dialogNews = NetworkTask<News>.instance.getNewsDetails() as List<object>;
                foreach (var tempNews in dialogNews)
                {
                    Dictionary<string,object> currentNews = Tools.Misc.recordSearch(newsList,"mst_news_id",(long)((Dictionary<string, object>)tempNews)["mst_news_id"]) as Dictionary<string,object>;
                    SetNewsPictureDialog(currentNews);
                    break;
                }
            }
            else
            {
            }
        }), true));

    }

    public void onPressReturnButton()
    {
        //Return連打禁止の呪文
        if (mPressButton == true)
            return;
        // The flag is never cleared in this method, so only the first tap starts the scene change.
        mPressButton = true;
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        mSceneResources.ChangeScene("TopMenu");
    }

    private void SetSkillAssetPath(GameObject SkillIcon, string PrefabName, string Path)
    {
        List<string> assetPath = ViewCommon.getDevelopURLCode();
        JsonManager.Create("IconAssetInfo.json", "message");
        Dictionary<string, object> mensionStringList = (Dictionary<string, object>)JsonManager.GetDictionary(mSceneResources.GetAssetID);

        string fileName = mensionStringList[Path].ToString();
        string ext = mensionStringList["extension"].ToString();
        string url = assetPath[mSceneResources.mDevelopIndex] + fileName + PrefabName;
        int version = mSceneResources.checkAssetVersion(url);

        if (Path == "skillIconPath")
        {
            StartCoroutine(LoadAssetBundleMaterial(url + ext, version, PrefabName, SkillIcon));
        }
        if (Path == "characterIconPath")
        {
            StartCoroutine(LoadAssetBundleTexture(url+ext, version, PrefabName, SkillIcon));
        }
    }
    private IEnumerator LoadAssetBundleMaterial(string url, int version, string assetName, GameObject skillIcon)
  {
    AssetBundleLoader loader = new AssetBundleLoader();
    yield return StartCoroutine(loader.LoadBundle<Material>(url, version, assetName, string.Empty));
    if (! mSceneResources.mMateriaHashlList.ContainsKey(assetName))
            {
      if (loader.Obj != null)
            {
        Material Material_ = (Material)loader.Obj;
        skillIcon.SetActive(true);
        UITexture uitexture = skillIcon.GetComponent<UITexture>();
        uitexture.material = Material_;
        mSceneResources.mMateriaHashlList[assetName] = Material_;
      }
    }
    else
    {
      Material Material_ = mSceneResources.mMateriaHashlList[assetName];
      skillIcon.SetActive(true);
      UITexture uitexture = skillIcon.GetComponent<UITexture>();
      uitexture.material = Material_;
      mSceneResources.mMateriaHashlList[assetName] = Material_;
    }
  }
    private IEnumerator LoadAssetBundleTexture(string url, int version, string assetName, GameObject skillIcon)
    {
        AssetBundleLoader loader = new AssetBundleLoader();
        yield return StartCoroutine(loader.LoadBundle<Texture>(url, version, assetName, string.Empty));
        if (!mSceneResources.mTextureHashList.ContainsKey(assetName))
        {
            if (loader.Obj != null)
            {
                Texture Texture_ = (Texture)loader.Obj;
                UITexture uitexture = skillIcon.GetComponent<UITexture>();
                uitexture.mainTexture = Texture_;
                mSceneResources.mTextureHashList[assetName] = Texture_;
            }
        }
        else
        {
            Texture Texture_ = mSceneResources.mTextureHashList[assetName];
            UITexture uitexture = skillIcon.GetComponent<UITexture>();
            uitexture.mainTexture = Texture_;
            mSceneResources.mTextureHashList[assetName] = Texture_;
        }
        yield return null;
    }
    //ヘッダーからの一括既読ボタン判定
    public void onPressAlreadyReadButton()
    {
        // Blocks the back key briefly so that the same press cannot also close the confirmation
        // dialog this method opens.
        StartCoroutine(setButtonProvision(PROVISION_WAIT));
        //SE差し込み
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        
        // The list is taken at press time, and the OK responder scans this snapshot later.
        List<object> newsList = NetworkTask<News>.instance.getNewss() as List<object>;
        
        JsonManager.Create("TopMenuButtons.json", "message");
        string HeaderText = JsonManager.GetDictionary("TOP_MENU_NEWS_MSG_TITLE_BULK_R")["jp"].ToString();
        string Message = JsonManager.GetDictionary("TOP_MENU_NEWS_MSG_01")["jp"].ToString();

        SingletonMonoBehaviour<ViewCommonMono>.instance.CreateCommonOkCancelDialog(HeaderText, Message, new ViewCommonMono.Responder(buttonId =>
        {
            if (buttonId == ViewCommonMono.ButtonResultId.ok)
            {
                // Only records with a null readed_at are collected, as strings in the same form as
                // the plate names.
                foreach (var data in newsList)
                {
                    if (((Dictionary<string, object>)data)["readed_at"] == null)
                    {
                        mNoReadNews.Add(((long)((Dictionary<string, object>)data)["mst_news_id"]).ToString());
                        
                    }
                }

                // When there are unread items, AlreadyRead starts the server request and the
                // completion dialog opens immediately, without waiting for the server's answer.
                // When there are none, a "nothing to mark" dialog is shown instead.
                if (mNoReadNews.Count > 0)
                {
                    AlreadyRead();
                    //一括既読完了ダイアログ
                    HeaderText = JsonManager.GetDictionary("TOP_MENU_NEWS_MSG_TITLE_BULK_R")["jp"].ToString();
                    Message = JsonManager.GetDictionary("TOP_MENU_NEWS_MSG_03")["jp"].ToString();
                    SingletonMonoBehaviour<ViewCommonMono>.instance.CreateCommonOkDialog(HeaderText, Message, new ViewCommonMono.Responder(buttonId2 =>
                    {
                        if (buttonId2 == ViewCommonMono.ButtonResultId.ok)
                        {
                        }
                    }));
                }
                else
                { 
                    //一括既読完了ダイアログ
                    HeaderText = JsonManager.GetDictionary("TOP_MENU_NEWS_MSG_TITLE_BULK_R_E")["jp"].ToString();
                    Message = JsonManager.GetDictionary("TOP_MENU_NEWS_MSG_02")["jp"].ToString();
                    SingletonMonoBehaviour<ViewCommonMono>.instance.CreateCommonOkDialog(HeaderText, Message, new ViewCommonMono.Responder(buttonId2 =>
                    {
                        if (buttonId2 == ViewCommonMono.ButtonResultId.ok)
                        {
                        }
                    }));
                }
                
            }
            if (buttonId == ViewCommonMono.ButtonResultId.cancel)
            {
            }
        }), ViewCommonMono.DIALOG_TYPE.Common);

    }
    //神プロシージャー一括既読モード
    public void AlreadyRead()
    {
        // Waits twice PROVISION_WAIT, 1.0 s, before the back key works again.
        StartCoroutine(setButtonProvision(PROVISION_WAIT * 2));
        StartCoroutine(SingletonMonoBehaviour<NetSequence>.instance.newsReadAll(new System.Action<bool>((success) =>
        {

            // On success each collected ID is copied into mstNewsId and its plate refreshed, so
            // mstNewsId is left holding the last ID. The list is then cleared; on failure it is
            // kept.
            if (success)
            {
                //既読NGUI表示変更
                    foreach (var data in mNoReadNews)
                    {
                        mstNewsId = data;
                       refreshNewsList();
                    }
                mNoReadNews.Clear();
                Debug.Log("All Raed Success");
            }
            else
            {
                Debug.Log("All Read  Failed");
            }
        }), true));

    }
}
