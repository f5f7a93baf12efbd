/*
 * Runs the gacha menu scene. Three tabs (campaign, gem, friend) share one MonoBehaviour, and each
 * tab builds its buttons and price labels from master gacha tables read through
 * Network.NetworkTask. Every draw button sets mGachaType, mGachaId and SELECT_ANIMATION, then
 * calls GachaConfirmation, which shows an OK/Cancel dialog. On OK, SetClickGachaAnim runs the
 * lottery request, and GachaAdvance, setResultEffectAnimator and setEffectSkipAnimator play the
 * reveal. A shared mPressButton flag blocks new input while a step runs, and mPageChangeStatus and
 * mRotationBannerSatate guard paging and banner rotation. Awake must run before Start, which wires
 * the gauge gacha only while a gauge schedule is live; Update drives banner rotation, the ticker
 * and the back key.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Child objects such as GachaAnim01, GachaResult05 and GachaMenu are looked up relative to this
/// component's own GameObject, so it must sit at the root of that part of the scene hierarchy.
/// </summary>
public class MenuGachaGachaSceneManager : MonoBehaviour
{
	/// <summary>
	/// Cards per draw. These values select a price row by its card_amount column and, in
	/// GachaConfirmation and checkGachaPoint, are placed in arrays indexed by SELECT_ANIMATION, so
	/// their order must follow ANIMS.
	/// </summary>
	private const int CARD_AMOUNT_TYPE_01 = 1;
	private const int CARD_AMOUNT_TYPE_05 = 5;
	private const int CARD_AMOUNT_TYPE_10 = 10;
	/// <summary>
	/// The gauge draw gives one card, so its amount matches the single draw; it fills the fourth
	/// slot of the GachaConfirmation count array.
	/// </summary>
	private const int CARD_AMOUNT_TYPE_GAUGE = 1;
	/// <summary>
	/// Seconds that the back key stays ignored after Start and after each back-key action, because
	/// setButtonProvision clears mButtonProvision for this long.
	/// </summary>
	private const float PROVISION_WAIT = 0.5f;
	/// <summary>
	/// Seconds that displayAnimation refuses to start another skill effect after one has started.
	/// </summary>
	private const float PROVISION_WAIT_SKILL_ANIMATION = 1f;
	/// <summary>
	/// Spacing in local units between banner slots. A banner whose x reaches -512 has slid fully
	/// off and is wrapped to the end of the row by the rotation coroutines.
	/// </summary>
	private const float SPRIT_WIDTH = 512f;
	/// <summary>
	/// Units each banner moves per frame during auto rotation. Starting at x = 0, it takes 18
	/// frames to pass -512 (17 frames reach -510, the 18th reaches -540).
	/// </summary>
	private const float BANNER_SPEED = 30f;
	/// <summary>
	/// Width budget for one line of the card list text, measured by SumString, where wide
	/// characters count as 2. SetDetailText inserts a line break when a line would exceed it.
	/// </summary>
	private const int GACHA_DETAIL_LINE_MAX = 40;
	/// <summary>
	/// Critical values are stored as parts of this number. The display divides by it and multiplies
	/// by DB_CAMPAINGN_GACHA_ID (100), so 12000 shows as 12%.
	/// </summary>
	private const int CRTICAL_PERCENTAGE = 100000;
	/// <summary>
	/// A schedule whose gacha_type is 100 or more is treated as a campaign gacha. The same constant
	/// also serves as the ×100 factor when critical values are turned into percentages.
	/// </summary>
	private const int DB_CAMPAINGN_GACHA_ID = 100;

    /// <summary>
    /// The order matches the children of the Tabs frame and the first three entries of
    /// mSelectGachFrame. Values are cast to and from MenuGachaGachaSceneData.BeforeScene, so both
    /// enums must keep the same numbering.
    /// </summary>
    public enum TABS
    {
        TAB_CAMPAINGN,
        TAB_GEM,
        TAB_FRIEND,
    }

    /// <summary>
    /// Static, so it can be read without an instance. Every place that changes it then calls
    /// TopMenuHeader.CheckHint.
    /// </summary>
    public static SubScene mSubScene;
    SceneResources mSceneResources;

    public enum SubScene
    {
        CAMPAINGN,
        GEM,
        FRIEND,
        GAUGE
    }

    /// <summary>
    /// Indexes mGachaAnimFrame, the MessageFormat title arrays and the card count arrays.
    /// ANIM_GAUGE (3) is also compared as the literal 3 in GachaConfirmation and the reveal code.
    /// </summary>
    public enum ANIMS
    {
        ANIM_01,
        ANIM_05,
        ANIM_10,
        ANIM_GAUGE
    }

    /// <summary>
    /// gacha_type values that GachaSchedulesAdvance branches on. Campaign types are 100 and up and
    /// are built by getGachaType from a two-digit prefix plus a button digit.
    /// </summary>
    public enum GACHA_TYPE
    {
        FRIEND_ONE = 1,
        FRIEND_FIVE,
        GEM_ONE,
        GEM_FIVE,
        GEM_TEN
    }

    /// <summary>
    /// Feature-tab list rows created by CreateDetailPrefab. UninitFeatureSkill destroys them; super
    /// rare rows are not added here.
    /// </summary>
    List<GameObject> mFeatureSkillList = new List<GameObject>();

    /// <summary>
    /// Row templates loaded once in Start and cloned by CreateDetailPrefab: the first for feature
    /// rows, the second for super rare rows.
    /// </summary>
    UnityEngine.Object mResFeatureSkill;
    UnityEngine.Object mResSuperRare;
    /// <summary>
    /// True once ShowGachaDetail has loaded the card text for the current gacha, so
    /// SetCardListDialog can show the dialog without a network call. UninitFeatureSkill clears it.
    /// </summary>
    bool mLoadGachaList = false;

    GameObject mDialogPanel;
    GameObject mCommonOkDialogFrame;
    GameObject mCardListDialogFrame;
    GameObject mGachaMenuFrame;
    GameObject mTabsFrame;
    GameObject mScrollBarFrame;
    GameObject mButtonNextFrame;
    GameObject mButtonBackFrame;
    GameObject mGemRotationBanner;
    GameObject mCampaignRotationBanner;

    /// <summary>
    /// Tab objects in hierarchy order. Awake and SetTabStatus index them by TABS.
    /// </summary>
    List<GameObject> mSelectTabsFrame;
    /// <summary>
    /// Tab content roots, filled in Start: [0] the campaign scroll view, [1] gem, [2] friend.
    /// </summary>
    List<GameObject> mSelectGachFrame;

    /// <summary>
    /// Default only. Awake replaces it through SetTabStatus before the first frame.
    /// </summary>
    TABS mSelectTab = TABS.TAB_GEM;
    int mSelectAnim = 0;
    /// <summary>
    /// True while MovePageingValue scrolls between campaign pages. Campaign buttons and the paging
    /// buttons ignore presses during that time.
    /// </summary>
    bool mPageChangeStatus = false;

    /// <summary>
    /// Shared input lock. A handler sets it on entry and returns early if it is already set. Dialog
    /// close, cancel and reveal completion clear it; scene changes leave it set.
    /// </summary>
    bool mPressButton;
    /// <summary>
    /// False while the back key is being held off by setButtonProvision.
    /// </summary>
    bool mButtonProvision;
    /// <summary>
    /// True for PROVISION_WAIT_SKILL_ANIMATION seconds after a skill effect starts.
    /// </summary>
    bool mAnimationWait;

    List<GameObject> mGachaAnimFrame;
    GameObject mGachaResultFrame05;
    GameObject mGachaResultFrame10;

    /// <summary>
    /// Cards from the last lottery, in the order the server returned them. The reveal and result
    /// screens read it.
    /// </summary>
    List<GachaGiftInfoEX> mGiftInfo;
    GameObject mTopAnchorFrame;
    GameObject mBottomAnchorFrame;
    GameObject mTickerFrame;

    /// <summary>
    /// Base asset URLs. setCampaingnBannerMaterial picks one by mSceneResources.mDevelopIndex.
    /// </summary>
    private List<string> mDevelopURL = new List<string>();

    private string mTickerText = string.Empty;

    /// <summary>
    /// Seconds between automatic banner rotations, counted by mCallBannerTimer in Update.
    /// </summary>
    private float WAIT_TIME = 10f;

    /// <summary>
    /// Card master records in list-row order. A row's index equals the number in its prefab name,
    /// which lets the preview button map back to its record; mMstCardDatasLegend holds the super
    /// rare rows the same way.
    /// </summary>
    List<object> mMstCardDatasFeature = new List<object>();
    List<object> mMstCardDatasLegend = new List<object>();

    /// <summary>
    /// The gacha that the next confirmation, lottery or card list refers to. Draw handlers set
    /// these; cancel and completed draws reset them to 0.
    /// </summary>
    long mGachaType;
    long mGachaId;
    long mGachaCardId;
    /// <summary>
    /// Schedule rows cached in Start. isGaugeGachaId, setNowGachaType and SetGemBanner search this
    /// copy rather than fetching again.
    /// </summary>
    List<object> mMstGachaSchedule = null;

    /// <summary>
    /// Number of campaign pages, one per distinct two-digit gacha_type prefix. It stays 0 until
    /// CreateCampaignFrame sets it, and GetCampaignBannerNowPage returns 0 while it is 0 or less.
    /// </summary>
    int CAMPAINGN_PAGE_MAX;
    List<Dictionary<string, object>> mCampaingnBannerList = null;

    /// <summary>
    /// Campaign banner rotation state: the banner now in front, the banner the user tapped, and how
    /// many banners the last built page has.
    /// </summary>
    int mCampaignBannerNowIndex = 0;
    int mCampaignBannerSelectButton = 0;
    int mCampaignBannerMax;

    /// <summary>
    /// The same rotation state for the single gem banner strip.
    /// </summary>
    int mGemBannerNowIndex = 0;
    int mGemBannerSelectButton = 0;
    int mGemBannerMax;

    /// <summary>
    /// True while a banner rotation is running, so banner buttons ignore taps. LightingSelectButton
    /// clears it.
    /// </summary>
    bool mRotationBannerSatate = false;
    /// <summary>
    /// Seconds since the last banner rotation or banner tap. Update resets it at WAIT_TIME.
    /// </summary>
    float mCallBannerTimer = 0f;

    /// <summary>
    /// Row counts used by ScrollReset to size the feature and super rare scroll windows.
    /// </summary>
    int mViewFeatureSkillNum;
    int mViewSuperRareNum;

    /// <summary>
    /// Percentage chances for S, A and B rarity of the normal gacha, written by
    /// SetGachaDetailDialog(false). The gauge fields below hold the same values for the gauge
    /// gacha.
    /// </summary>
    float mGachaWeightRareS;
    float mGachaWeightRareA;
    float mGachaWeightRareB;

	/// <summary>
	/// Replaced in Start by isGaugeGachaStatus. Until then it is true, so SetTabStatus during Awake
	/// still calls isGaugeGachaId, which takes its null-schedule path because mMstGachaSchedule is
	/// loaded only in Start.
	/// </summary>
	bool mGaugeGachaStatus = true;

	float mGaugeGachaWeightRareS;
	float mGaugeGachaWeightRareA;
	float mGaugeGachaWeightRareB;

    /// <summary>
    /// Set by SetDetailText when a card group covers every attribute. SetGachaDetailDialog then
    /// adds one attention line and clears it.
    /// </summary>
    bool mIsAllAttributeSkill = false;
    /// <summary>
    /// Two-character gacha_type prefixes, one per campaign page, in schedule order. getGachaType
    /// appends a button digit to rebuild a gacha_type.
    /// </summary>
    List<string> mGachaTypeList = new List<string>();

    GameObject mSkillPreviewDialog;
    GameObject mSkillPanel;

    GameObject mSuperRarePointGaugeFrame;
    GameObject mSuperRareGachaButtonFrame;
    GameObject mGaugeGachaMaxAnimDialogFrame;
    /// <summary>
    /// Set by isGaugeGachaId from the live schedule row. GetMstGachaGauge searches the gauge master
    /// by it.
    /// </summary>
    long mMstGachaGaugeId = 0;

    /// <summary>
    /// Index of the list row whose preview is open. The replay button and setSkillInfo reuse it.
    /// </summary>
    int mSkillPreviewIndex = 0;

    /// <summary>
    /// 1-based page number recorded when a campaign card list was last opened.
    /// </summary>
    int oldPage = 1;

    public int SELECT_ANIMATION
    {
        get { return mSelectAnim; }
        set { mSelectAnim = value; }
    }

    /// <summary>
    /// Sort comparison that puts higher mCardRarelity first. For rarities a = 2 and b = 5 it
    /// returns 3, so the rarity-5 card sorts ahead; GachaAdvance relies on this to read the best
    /// card at index 0.
    /// </summary>
    private static int CompareByID(GachaGiftInfoEX a, GachaGiftInfoEX b)
    {
        return (int)(b.mCardRarelity - a.mCardRarelity);
    }

    /// <summary>
    /// 起動
    /// </summary>
    void Awake()
    {
        mGachaMenuFrame = GameObject.Find("CenterAnchor/GachaMenu");
        mTabsFrame = mGachaMenuFrame.transform.FindChild("Tabs").gameObject;

        mSelectTabsFrame = new List<GameObject>();
        foreach (Transform childTabs in mTabsFrame.transform)
        {
            mSelectTabsFrame.Add(childTabs.gameObject);
        }

        // The cast depends on BeforeScene and TABS sharing numbering. mSubScene is set here, but
        // for the campaign tab it resolves to CAMPAINGN, because isGaugeGachaId finds no schedules
        // yet.
        SetTabStatus((TABS)MenuGachaGachaSceneData.mBeforeScene);

        for (var i = 0; i < mSelectTabsFrame.Count; i++)
        {
            if (i == (int)mSelectTab)
            {
                mSelectTabsFrame[i].GetComponent<UIToggle>().value = true;
            }
            else
            {
                mSelectTabsFrame[i].GetComponent<UIToggle>().value = false;
            }
        }
    }

	private List<SkillPrefabInfo> mPrefabInfo = new List<SkillPrefabInfo>();

    /// <summary>
    /// 初期化
    /// </summary>
    void Start()
    {
        mSceneResources = GameObject.Find("SceneResources").GetComponent<SceneResources>();
        // Cached once. Later schedule lookups in this scene use this list, so schedules that
        // change during the visit are not seen until the scene reloads.
        mMstGachaSchedule = (List<object>)Network.NetworkTask<Network.Gacha>.instance.getMstGachaSchedules() as List<object>;
        mResFeatureSkill = Resources.Load("Gacha/FeatureSkill");
        mResSuperRare = Resources.Load("Gacha/SRareSkillPlate");

        mDevelopURL = ViewCommon.getDevelopURLCode();

        JsonManager.Create("OtherAssetInfo.json", "message");
        // setCampaingnBannerMaterial later reads bannerPath and extension from this dictionary to
        // build banner URLs.
        mSceneResources.BattoleAssetInfo = JsonManager.GetDictionary(mSceneResources.GetAssetID);

        // Each reference is looked up only when it is still null, so a value that is already
        // assigned is kept.
        mDialogPanel = mDialogPanel == null ? GameObject.Find("DialogPanel") : mDialogPanel;
        mCommonOkDialogFrame = mCommonOkDialogFrame == null ? mDialogPanel.transform.FindChild("CommonOkDialog").gameObject : mCommonOkDialogFrame;
        mCardListDialogFrame = mCardListDialogFrame == null ? mDialogPanel.transform.FindChild("CardListDialog").gameObject : mCardListDialogFrame;
        mSkillPreviewDialog = mSkillPreviewDialog == null ? mDialogPanel.transform.FindChild("SkillPreviewDialog").gameObject : mSkillPreviewDialog;
        mSkillPanel = GameObject.Find("SkillPanel");
        mButtonNextFrame = mTabsFrame.transform.FindChild("TabCampaign/Active/Button/ButtonNext").gameObject;
        mButtonBackFrame = mTabsFrame.transform.FindChild("TabCampaign/Active/Button/ButtonBack").gameObject;

        // The page arrows start hidden. Update shows them only when the campaign has two or more
        // pages.
        mButtonNextFrame.SetActive(false);
        mButtonBackFrame.SetActive(false);

        // CreateTabsFrame also resets the saved tab to TAB_GEM. Awake has already used the saved
        // value for this visit.
        CreateTabsFrame();

        // Insertion order must match TABS: campaign, gem, friend.
        mSelectGachFrame = new List<GameObject>();
        mSelectGachFrame.Add(mGachaMenuFrame.transform.FindChild("CampaignScrollView").gameObject);
        mSelectGachFrame.Add(mGachaMenuFrame.transform.FindChild("GemGacha").gameObject);
        mSelectGachFrame.Add(mGachaMenuFrame.transform.FindChild("FriendGacha").gameObject);

        mScrollBarFrame = mSelectGachFrame[0].transform.FindChild("ScrollBar").gameObject;
        mGemRotationBanner = mGemRotationBanner == null ? mSelectGachFrame[1].transform.FindChild("RotationBanner").gameObject : mGemRotationBanner;
        mCampaignRotationBanner = mCampaignRotationBanner == null ? mSelectGachFrame[0].transform.FindChild("RotationBanner").gameObject : mCampaignRotationBanner;

        // Insertion order must match ANIMS, because frames are picked by SELECT_ANIMATION.
        mGachaAnimFrame = new List<GameObject>();
        mGachaAnimFrame.Add(transform.FindChild("GachaAnim01").gameObject);
        mGachaAnimFrame.Add(transform.FindChild("GachaAnim05").gameObject);
        mGachaAnimFrame.Add(transform.FindChild("GachaAnim10").gameObject);
		mGachaAnimFrame.Add (transform.FindChild ("GaugeGachaAnim").gameObject);

        mGachaResultFrame05 = transform.FindChild("GachaResult05").gameObject;
        mGachaResultFrame10 = transform.FindChild("GachaResult10").gameObject;

		mSuperRarePointGaugeFrame = mSuperRarePointGaugeFrame == null ? mSelectGachFrame[0].transform.FindChild ("SuperRarePointGauge").gameObject : mSuperRarePointGaugeFrame;
		mSuperRareGachaButtonFrame = mSuperRareGachaButtonFrame == null ? mSelectGachFrame [0].transform.FindChild ("SuperRareGachaButton").gameObject : mSuperRareGachaButtonFrame;
		mGaugeGachaMaxAnimDialogFrame = mGaugeGachaMaxAnimDialogFrame == null ? mDialogPanel.transform.FindChild ("GaugeGachaMaxAnimDialog").gameObject : mGaugeGachaMaxAnimDialogFrame;

        JsonManager.Create("GachMessage.json", "message");

        // One title key per animation frame, in the same order. index++ moves through them as the
        // loop walks the four frames.
        string[] MessageFormat = new string[] { "GACHA_MSG_GACHA_TITLE", "GACHA_MSG_GACHA5_TITLE", "GACHA_MSG_GACHA10_TITLE", "GACHA_MSG_GACHA_GAUGE_TITLE"};

        int index = 0;
        foreach (GameObject GachaAnimFrame in mGachaAnimFrame)
        {

            UILabel Message1 = GachaAnimFrame.transform.FindChild("GachaMessage1/MessageTap").GetComponent<UILabel>();
            Message1.text = JsonManager.GetDictionary("GACHA_MSG_ANIM_TAP")["jp"].ToString();
            UILabel Header_Label = GachaAnimFrame.transform.FindChild("SimpleTopBottom/Header_Label").GetComponent<UILabel>();
            Header_Label.text = JsonManager.GetDictionary(MessageFormat[index++])["jp"].ToString();
        }
        mTopAnchorFrame = mTopAnchorFrame == null ? GameObject.Find("TopAnchor") : mTopAnchorFrame;
        mBottomAnchorFrame = mBottomAnchorFrame == null ? GameObject.Find("BottomAnchor") : mBottomAnchorFrame;
        mTickerFrame = mTickerFrame == null ? mBottomAnchorFrame.transform.FindChild("BottomManu/Ticker").gameObject : mTickerFrame;
        // The ticker text arrives asynchronously into mTickerText. Update pushes it to the label
        // every frame, so it appears once loaded.
        StartCoroutine(SetTickerMessage("Gacha"));
        // Holds off the back key for PROVISION_WAIT seconds after the scene opens.
        StartCoroutine(setButtonProvision(PROVISION_WAIT));

        // The dialog that ViewSkillInfo uses for result icons. It must be set before Update runs
        // SkillInfoUpdate.
        mSkillInfoDialog = mDialogPanel.transform.FindChild("SkillInfoDialog").gameObject;

		GameObject ButtonReturnMenu = mGachaMenuFrame.transform.FindChild ("ButtonReturnMenu").gameObject;
		UIButton ButtonReturnMenuButton = ButtonReturnMenu.GetComponent<UIButton>();
		EventDelegate.Add(ButtonReturnMenuButton.onClick, new EventDelegate.Callback(onPressButtonReturnMenu));

		TopMenuHeader.CheckHint();

		// The gem tab starts SetGemBanner as a coroutine. Its body has no yield before the end, so
		// the banners are built before CreateGemFrame continues.
		CreateGemFrame();
		CreateFriendFrame();
		// CreateCampaignFrame yields only at its last line, so all campaign pages and
		// CAMPAINGN_PAGE_MAX exist by the time this call returns.
		StartCoroutine( CreateCampaignFrame () );
		// isCampaingn also hides the campaign scroll view when no gacha event is running. Here its
		// result hides or shows the campaign tab button.
		mSelectTabsFrame[0].SetActive(isCampaingn());

		// SuperRareGauge設定
		if ((mGaugeGachaStatus = isGaugeGachaStatus ()) && isGaugeGachaId()) {
			StartCoroutine (SetGachaGaugePoint ());
		}
    }

    /// <summary>
    /// Finds a schedule whose time window contains the pseudo server time and that carries
    /// mst_gacha_gauge_id. If found, it stores that id, sets mSubScene to GAUGE and returns true;
    /// otherwise mSubScene becomes CAMPAINGN. Every call writes mSubScene and calls CheckHint,
    /// whatever tab is showing.
    /// </summary>
    bool isGaugeGachaId()
	{
        var MstGachaSchedules = mMstGachaSchedule;
        if (MstGachaSchedules == null)
        {
            mSubScene = SubScene.CAMPAINGN;
            TopMenuHeader.CheckHint();
            return false;
        }

        foreach (IDictionary mstGachaSchedules in MstGachaSchedules)
        {
            Dictionary<string, object> mstGachaSchedule = mstGachaSchedules as Dictionary<string, object>;
            DateTime startAt = Convert.ToDateTime(mstGachaSchedule["start_at"]);
            DateTime endAt = Convert.ToDateTime(mstGachaSchedule["end_at"]);
            DateTime serverTime = Tools.Misc.getPseudoServerTime();

            // Both comparisons are strict, so a schedule is not live at exactly start_at or
            // exactly end_at.
            if (startAt < serverTime && serverTime < endAt)
            {
                if (mstGachaSchedule.ContainsKey("mst_gacha_gauge_id"))
                {
                    // The stored value must be a boxed long, or the unboxing cast throws
                    // InvalidCastException.
                    mMstGachaGaugeId = (long)mstGachaSchedule["mst_gacha_gauge_id"];

                    mSubScene = SubScene.GAUGE;
                    TopMenuHeader.CheckHint();

                    return true;
                }
            }
        }

        mSubScene = SubScene.CAMPAINGN;
        TopMenuHeader.CheckHint();

        return false;
    }

    /// <summary>
    /// Returns true when any gauge master row's window strictly contains the pseudo server time. A
    /// null gauge list returns false. Unlike isGaugeGachaId, it changes no state.
    /// </summary>
    bool isGaugeGachaStatus () {
		IList mstGachaGauges = Network.NetworkTask<Network.Gacha>.instance.getMstGachaGauges();

		if (mstGachaGauges == null) {
			return false;
		}

		foreach (Dictionary<string, object> mstGachaGauge in mstGachaGauges) {
			DateTime startAt = Convert.ToDateTime (mstGachaGauge["start_at"]);
			DateTime endAt = Convert.ToDateTime (mstGachaGauge["end_at"]);
			DateTime serverTime = Tools.Misc.getPseudoServerTime ();

			if(startAt < serverTime && serverTime < endAt) {
				return true;
			}
		}

		return false;
	}

    /// <summary>
    /// Animates the super rare point gauge on the campaign tab, with the DoNotTouch overlay up
    /// meanwhile. SceneResources keeps GaugeGachaBasePoint (the value before the last draw) and
    /// GaugeGachaPoint (after it) across scene reloads. Equal values make the bar jump to the
    /// server value; a higher GaugeGachaPoint makes it animate up from the base. For example, with
    /// max 100, base 40 and point 55, the bar starts at 0.40 and rises by 0.15.
    /// </summary>
    IEnumerator SetGachaGaugePoint()
    {
		mDialogPanel.transform.FindChild("DoNotTouch").gameObject.SetActive(true);

		mSuperRarePointGaugeFrame.SetActive (true);

		IDictionary gaugeGachaInfo = Network.NetworkTask<Network.Gacha>.instance.getGachaGauge ();
		if (gaugeGachaInfo != null) {
			mSceneResources.GaugeGachaMaxPoint = (long)gaugeGachaInfo ["max_gauge_point"];

			// Bar fraction per point. With max_gauge_point 200, each point is 0.005 of the bar.
			float ratioPoint = 1f / mSceneResources.GaugeGachaMaxPoint;
			float diffGaugePoint = 0;

			SetGaugeGachaRatioPoint (mSceneResources.GaugeGachaBasePoint);

			// 先にシーン遷移して帰ってきた時
			if (mSceneResources.GaugeGachaPoint == mSceneResources.GaugeGachaBasePoint) {
				mSuperRarePointGaugeFrame.GetComponent<UIProgressBar>().value = ratioPoint * (long)gaugeGachaInfo ["gacha_gauge_point"];
				SetGaugeGachaRatioPoint ((long)gaugeGachaInfo ["gacha_gauge_point"]);
			}

			// ピース獲得の時
			if (mSceneResources.GaugeGachaPoint > mSceneResources.GaugeGachaBasePoint) {
				mSuperRarePointGaugeFrame.GetComponent<UIProgressBar>().value = ratioPoint * mSceneResources.GaugeGachaBasePoint;
				diffGaugePoint = mSceneResources.GaugeGachaPoint - mSceneResources.GaugeGachaBasePoint;

				Debug.Log("Gauge Update ");
				float updateGaugePoint = ratioPoint * diffGaugePoint;

				// The 0.3 s pause lets the starting value be seen before the rise begins. yield
				// return StartCoroutine waits for the whole rise.
				yield return new WaitForSeconds(0.3f);
				yield return StartCoroutine( SetGachaGaugePointUp(updateGaugePoint));
			}

			// 超激レアガチャ！
			if ((long)gaugeGachaInfo ["gacha_gauge_point"] >= (long)gaugeGachaInfo ["max_gauge_point"]) {
				StartCoroutine (SetGaugeGachaMaxAnim ("ON"));
			}

			// 初期化
			if (mSceneResources.GaugeGachaPoint == 0) {
				mSceneResources.GaugeGachaPoint = (long)gaugeGachaInfo ["gacha_gauge_point"];
			}
		}
		// Reached even when the server returned no gauge info, so the overlay never stays up.
		mDialogPanel.transform.FindChild("DoNotTouch").gameObject.SetActive(false);

        yield return null;
    }

    /// <summary>
    /// Raises the bar from its current fraction to that fraction plus updateGaugePoint (capped at
    /// 1), at 0.3 of the bar per second. A rise of 0.15 takes about 0.5 s. Afterwards both stored
    /// points are set to the server value, so the next visit takes the equal branch.
    /// </summary>
    IEnumerator SetGachaGaugePointUp(float updateGaugePoint) {
        var gaugeValue = mSuperRarePointGaugeFrame.GetComponent<UIProgressBar> ().value;
        // Caps the target at a full bar, so a gain that would pass 1.0 stops at 1.0.
        var gaugeMax = gaugeValue + updateGaugePoint >= 1f ? 1f : gaugeValue + updateGaugePoint;
        var updateGaugeSpeed = 0.3f;

		IDictionary gaugeGachaInfo = Network.NetworkTask<Network.Gacha>.instance.getGachaGauge ();
        do {
			gaugeValue = gaugeValue >= gaugeMax ? gaugeMax : gaugeValue + Time.deltaTime * updateGaugeSpeed;
            mSuperRarePointGaugeFrame.GetComponent<UIProgressBar> ().value = gaugeValue;
            SetGaugeGachaRatioPoint (gaugeValue * mSceneResources.GaugeGachaMaxPoint);
            yield return null;
		} while (gaugeValue < gaugeMax);

		// シーンを遷移をしているので一応
		mSceneResources.GaugeGachaPoint = mSceneResources.GaugeGachaBasePoint = (long)gaugeGachaInfo ["gacha_gauge_point"];

        yield break;
    }

    /// <summary>
    /// Hides the numeric GaugeValue label on every call, so the bar alone shows progress.
    /// </summary>
    void SetGaugeGachaRatioPoint(float gaugeValue) {

		// 今回は非表示にしていく
		mSuperRarePointGaugeFrame.transform.FindChild ("GaugeValue").gameObject.SetActive (false);
    }

    /// <summary>
    /// With "ON", hides the 1/5/10 draw buttons on every campaign page and shows the super rare
    /// button. Any other value restores the normal buttons and hides the super rare button. The max
    /// dialog appears only while the saved GaugeGachaMaxAnim flag is false; the flag is then set to
    /// true, and GachaConfirmation writes it back to false after a gauge draw.
    /// </summary>
    IEnumerator SetGaugeGachaMaxAnim(string statusAnim) {
        GameObject GridFrame = mSelectGachFrame[0].transform.FindChild("Grid").gameObject;

        foreach (Transform childGrid in GridFrame.transform) {
			// The draw buttons are visible exactly when the gauge is not full.
			bool status = statusAnim == "ON" ? false : true;
			childGrid.FindChild ("ButtonCampaign01").gameObject.SetActive (status);
			childGrid.FindChild ("ButtonCampaign05").gameObject.SetActive (status);
			childGrid.FindChild ("ButtonCampaign10").gameObject.SetActive (status);
        }

		bool gaugeGachaMaxAnim = false;
		// A missing key counts as false, so the first full gauge after install shows the dialog.
		if (SaveData.instance.isExist("GaugeGachaMaxAnim")) {
			gaugeGachaMaxAnim = (bool)SaveData.instance.read("GaugeGachaMaxAnim");
		}

		// Shows the dialog only on the first "ON" since the flag was last cleared, and hides it
		// otherwise.
		mGaugeGachaMaxAnimDialogFrame.SetActive(!gaugeGachaMaxAnim && statusAnim == "ON");
		if (!gaugeGachaMaxAnim && statusAnim == "ON") {
			UIButton MaxAnimDialogButton = mGaugeGachaMaxAnimDialogFrame.transform.FindChild("GacyaOk").GetComponent<UIButton>();
			EventDelegate.Add(MaxAnimDialogButton.onClick, new EventDelegate.Callback(onPushGachaOKButton));
		}

		// The super rare button is visible only with "ON". Its click handler is added only in that
		// case.
		mSuperRareGachaButtonFrame.SetActive (statusAnim == "ON");
		if (statusAnim == "ON") {
			GameObject SRareButton = mSuperRareGachaButtonFrame.transform.FindChild("SRareButton").gameObject;
			UIButton fixedSRareButton = SRareButton.transform.GetComponent<UIButton>();
			EventDelegate.Add(fixedSRareButton.onClick, new EventDelegate.Callback(onPushSuperRareGachaButton));
		}

		if (!gaugeGachaMaxAnim && statusAnim == "ON") {
			SaveData.instance.write ("GaugeGachaMaxAnim", true);
		}
		// Saves even when nothing was written, so the call also flushes any earlier write.
		SaveData.instance.save();

		yield return null;
    }

	/// <summary>
	/// Closes the one-time full-gauge dialog.
	/// </summary>
	public void onPushGachaOKButton() {
		mGaugeGachaMaxAnimDialogFrame.SetActive (false);
	}

	/// <summary>
	/// Starts the super rare gauge draw. It uses the same paging and press locks as the campaign
	/// buttons. Setting ANIM_GAUGE makes GachaConfirmation skip the point check and use the gauge
	/// message.
	/// </summary>
	public void onPushSuperRareGachaButton() {
		if (mPageChangeStatus) {
			return;
		}
		if (mPressButton) {
			return;
		}
		mPressButton = true;
		mGachaType = getGachaType(GetCampaignBannerNowPage(), 3);
		// Type and id end as 3 whatever page is shown. GaugeGachaSchedulesAdvance requests the
		// lottery by the gauge id from getGachaGauge, not by this type.
		mGachaType = 3;
		mGachaId = mGachaType;
		AudioToolkitRequest.PlaySE ("CALLERO_SE_0001");
		SELECT_ANIMATION = (int)ANIMS.ANIM_GAUGE;
		GachaConfirmation ();
	}

    /// <summary>
    /// Adds UICenterOnChild to the campaign grid so a released drag springs to the nearest page. A
    /// spring of 50 sets the snap speed, and a drag beyond 16 units moves to the neighbouring page.
    /// </summary>
    void SetNextPageThreshold()
    {
        Transform TabGrid = mSelectGachFrame[0].transform.FindChild("Grid");
        TabGrid.gameObject.AddComponent<UICenterOnChild>();
        UICenterOnChild TabPageingPower = TabGrid.gameObject.GetComponent<UICenterOnChild>();
        TabPageingPower.springStrength = 50f;
        TabPageingPower.nextPageThreshold = 16f;
    }

    /// <summary>
    /// 更新
    /// </summary>
    void Update()
    {

        if (mSelectTab == TABS.TAB_CAMPAINGN)
        {
            // With one page the arrows stay hidden, as Start left them.
            if (CAMPAINGN_PAGE_MAX >  1)
            {
                int NowPageingValue = GetCampaignBannerNowPage();
                // With 3 pages, page 0 shows only Next, page 2 shows only Back, and page 1 shows
                // both.
                mButtonNextFrame.SetActive(((NowPageingValue < (CAMPAINGN_PAGE_MAX - 1)) ? true : false));
                mButtonBackFrame.SetActive(((NowPageingValue > 0) ? true : false));
            }
        }

        // キャンペーンのBanner回転
        mCallBannerTimer += Time.deltaTime;
        if (mCallBannerTimer >= WAIT_TIME)
        {
            mCallBannerTimer = 0f;
            mRotationBannerSatate = true;

            switch (mSelectTab)
            {
                case TABS.TAB_CAMPAINGN:
                    // A single banner is never rotated, and its timer tick is dropped.
                    if (mCampaignBannerMax >= 2)
                    {
						// The sound plays only when the campaign content is visible; the rotation
						// runs either way.
						if ( mSelectGachFrame[ 0 ].activeInHierarchy) {
							AudioToolkitRequest.PlaySE ("CALLERO_SE_0001");
						}
                        StartCoroutine(UpDateCampaingnBannerRotation(BANNER_SPEED));
                    }
                    break;

                case TABS.TAB_GEM:
                    if (mGemBannerMax >= 2)
                    {
						if ( mSelectGachFrame[ 1 ].activeInHierarchy) {
							AudioToolkitRequest.PlaySE ("CALLERO_SE_0001");
						}
                        StartCoroutine(UpDateGemBannerRotation(BANNER_SPEED));
                    }
                    break;

                case TABS.TAB_FRIEND:
                    break;
            }
        }

        // The ticker label is refreshed each frame with whatever text has arrived so far.
        if (mTickerFrame != null)
        {
            ViewCommon.setTickerLabel(mTickerFrame, mTickerText);
        }

        // Handles held result-icon presses and then the back key.
        SkillInfoUpdate();
        AndroidCallBackReturnButton();
    }

    /* フレンドガチャ */

    public void CreateFriendFrame()
    {
        UIButton ButtonFriend01 = mSelectGachFrame[2].transform.FindChild("Button/ButtonFriend01").gameObject.GetComponent<UIButton>();
        EventDelegate.Add(ButtonFriend01.onClick, new EventDelegate.Callback(OnPushFriendGachaButton_1));
        UIButton ButtonFriend05 = mSelectGachFrame[2].transform.FindChild("Button/ButtonFriend05").gameObject.GetComponent<UIButton>();
        EventDelegate.Add(ButtonFriend05.onClick, new EventDelegate.Callback(OnPushFriendGachaButton_5));
        UIButton ButtonToBattle = mSelectGachFrame[2].transform.FindChild("Button/ButtonToBattle").gameObject.GetComponent<UIButton>();
        EventDelegate.Add(ButtonToBattle.onClick, new EventDelegate.Callback(OnPushButtonToBattle));
        UIButton ButtonToFriend = mSelectGachFrame[2].transform.FindChild("Button/ButtonToFriend").gameObject.GetComponent<UIButton>();
        EventDelegate.Add(ButtonToFriend.onClick, new EventDelegate.Callback(OnPushButtonToFriend));

        JsonManager.Create("GachMessage.json", "message");

        UILabel ButtonFriend01Label = mSelectGachFrame[2].transform.FindChild("Button/ButtonFriend01/Label").GetComponent<UILabel>();
        ButtonFriend01Label.text = JsonManager.GetDictionary("GACHA_MSG_FRIEND_BUTTON")["jp"].ToString();

        // 持ちポイント
        setFriendGachaText("Button/ButtonFriend01", CARD_AMOUNT_TYPE_01);

        // 回数
        UILabel Label5 = mSelectGachFrame[2].transform.FindChild("Button/ButtonFriend05/Label").GetComponent<UILabel>();
        Label5.text = JsonManager.GetDictionary("GACHA_MSG_GACHA5_TITLE")["jp"].ToString();
        // Five-draw price and affordable count.
        setFriendGachaText("Button/ButtonFriend05", CARD_AMOUNT_TYPE_05);

        UILabel ButtonFriendInfoDescriptionVar = mSelectGachFrame[2].transform.FindChild("Button/Info/PriceVar").GetComponent<UILabel>();
        ButtonFriendInfoDescriptionVar.text = JsonManager.GetDictionary("GACHA_MSG_FRIEND_INFO_01")["jp"].ToString();

        UILabel ButtonToBattleLabel = mSelectGachFrame[2].transform.FindChild("Button/ButtonToBattle/Label").GetComponent<UILabel>();
        ButtonToBattleLabel.text = JsonManager.GetDictionary("GACHA_MSG_BATTLE_TO_BUTTON")["jp"].ToString();

        UILabel ButtonToFriendLabel = mSelectGachFrame[2].transform.FindChild("Button/ButtonToFriend/Label").GetComponent<UILabel>();
        ButtonToFriendLabel.text = JsonManager.GetDictionary("GACHA_MSG_FRIEND_TO_BUTTON")["jp"].ToString();

		// フレンドポイント
		setFriendPoint ();
    }

    /// <summary>
    /// Finds the master gacha row with price_object_type 1 and the given card_amount, then writes
    /// its price and how many draws the owned friend points cover. The count uses integer division,
    /// so 1250 points at a price of 200 show 6.
    /// </summary>
    public void setFriendGachaText(string TextPath, int GachCounts)
    {
        long NowFriendPoint = getFriendPoint();

        List<object> ServerMstGacha = (List<object>)Network.NetworkTask<Network.Gacha>.instance.getMstGacha() as List<object>;
        List<object> ServerMstGachaPriceObject = (List<object>)Tools.Misc.recordSearches((IList)ServerMstGacha, "price_object_type", 1L) as List<object>;
        Dictionary<string, object> ServerMstGachaBasePrice = (Dictionary<string, object>)Tools.Misc.recordSearch((IList)ServerMstGachaPriceObject, "card_amount", (long)GachCounts) as Dictionary<string, object>;

        long NowTimes = NowFriendPoint / (long)ServerMstGachaBasePrice["price_object_amount"];

        UILabel ButtonLabelPriceVar = mSelectGachFrame[2].transform.FindChild(TextPath + "/PriceVar").GetComponent<UILabel>();
        string NoString = JsonManager.GetDictionary("GACHA_MSG_NO_1")["jp"].ToString();
        string IchiString = JsonManager.GetDictionary("GACHA_MSG_A_TIME")["jp"].ToString();
        // The first price label is two message strings joined together; only PriceVar2 carries the
        // amount.
        ButtonLabelPriceVar.text = NoString + IchiString;

        UILabel ButtonLabelPriceVar2 = mSelectGachFrame[2].transform.FindChild(TextPath + "/PriceVar2").GetComponent<UILabel>();
        string PointString = JsonManager.GetDictionary("GACHA_MSG_POINT")["jp"].ToString();
        ButtonLabelPriceVar2.text = ServerMstGachaBasePrice["price_object_amount"].ToString() + PointString;

        UILabel ButtonLabelTimesVar = mSelectGachFrame[2].transform.FindChild(TextPath + "/TimesVar").GetComponent<UILabel>();
        string AnotherTimeString = JsonManager.GetDictionary("GACHA_MSG_ANOTHER_TIME")["jp"].ToString();
        // The message is a string.Format template with {0} for the draw count.
        ButtonLabelTimesVar.text = string.Format(AnotherTimeString, NowTimes);
    }

	/// <summary>
	/// Writes the owned friend point total with the point suffix to the friend tab's info label.
	/// </summary>
	private void setFriendPoint()
	{
		JsonManager.Create("GachMessage.json", "message");

		UILabel FriendPointLabel = mSelectGachFrame[2].transform.FindChild("Button/Info/FriendPointVar").GetComponent<UILabel>();
		FriendPointLabel.text = getFriendPoint().ToString() + JsonManager.GetDictionary("GACHA_MSG_POINT")["jp"].ToString();

	}

    /// <summary>
    /// Reads the amount of the owned-item record whose mst_item_id is 1400 from the user's item
    /// list. A null item_amount counts as 0.
    /// </summary>
    long getFriendPoint()
    {
        List<object> mstItems = (List<object>)Network.NetworkTask<Network.Item>.instance.getItems() as List<object>;
        Dictionary<string, object> OwnedFriendPoints = (Dictionary<string, object>)Tools.Misc.recordSearch((IList)mstItems, "mst_item_id", (long)1400) as Dictionary<string, object>;

        if (OwnedFriendPoints["item_amount"] != null)
        {
            return (long)OwnedFriendPoints["item_amount"];
        }

        return 0L;
    }

    /* ガチャ情報生成 */

    public void OnPushFriendGachaButton_1()
    {
        if (mPressButton)
        {
            return;
        }
		mPressButton = true;
        setNowGachaType((long)1, CARD_AMOUNT_TYPE_01);
		AudioToolkitRequest.PlaySE ("CALLERO_SE_0001");
        SELECT_ANIMATION = (int)ANIMS.ANIM_01;
        GachaConfirmation();
    }

    public void OnPushFriendGachaButton_5()
    {
        if (mPressButton)
        {
            return;
        }
		mPressButton = true;
        setNowGachaType((long)1, CARD_AMOUNT_TYPE_05);
		AudioToolkitRequest.PlaySE ("CALLERO_SE_0001");
        SELECT_ANIMATION = (int)ANIMS.ANIM_05;
        GachaConfirmation();
    }

    /// <summary>
    /// Scene changes leave mPressButton set, so no other button reacts before the scene unloads.
    /// </summary>
    public void OnPushButtonToBattle()
    {
        if (mPressButton)
        {
            return;
        }
		mPressButton = true;
		AudioToolkitRequest.PlaySE ("CALLERO_SE_0001");

		mSceneResources.ChangeScene("BattleSelect");
    }

    public void OnPushButtonToFriend()
    {
        if (mPressButton)
        {
            return;
        }
		mPressButton = true;
		AudioToolkitRequest.PlaySE ("CALLERO_SE_0001");

		mSceneResources.ChangeScene("Friend");
    }

    /* ジェムガチャ */

    public void CreateGemFrame()
    {
        StartCoroutine(SetGemBanner());

        UIButton ButtonGemInfo = mSelectGachFrame[1].transform.FindChild("Button/ButtonCardList").gameObject.GetComponent<UIButton>();
        EventDelegate.Add(ButtonGemInfo.onClick, new EventDelegate.Callback(OnPushGemButtonCardList));
        UIButton GemGachaButton_1 = mSelectGachFrame[1].transform.FindChild("Button/ButtonGem01").gameObject.GetComponent<UIButton>();
        EventDelegate.Add(GemGachaButton_1.onClick, new EventDelegate.Callback(OnPushGemGachaButton_1));
        UIButton GemGachaButton_5 = mSelectGachFrame[1].transform.FindChild("Button/ButtonGem05").gameObject.GetComponent<UIButton>();
        EventDelegate.Add(GemGachaButton_5.onClick, new EventDelegate.Callback(OnPushGemGachaButton_5));
        UIButton GemGachaButton_10 = mSelectGachFrame[1].transform.FindChild("Button/ButtonGem10").gameObject.GetComponent<UIButton>();
        EventDelegate.Add(GemGachaButton_10.onClick, new EventDelegate.Callback(OnPushGemGachaButton_10));

        JsonManager.Create("GachMessage.json", "message");

        UILabel ButtonGemInfoLabel = ButtonGemInfo.transform.FindChild("Label").GetComponent<UILabel>();
        ButtonGemInfoLabel.text = JsonManager.GetDictionary("GACHA_MSG_GACHA_INFO")["jp"].ToString();

        UILabel Label1 = mSelectGachFrame[1].transform.FindChild("Button/ButtonGem01/Label").GetComponent<UILabel>();
        Label1.text = JsonManager.GetDictionary("GACHA_MSG_GEM_BUTTON")["jp"].ToString();

        // 持ちポイント
        setGemGachaText("Button/ButtonGem01", CARD_AMOUNT_TYPE_01);

        // 回数
        UILabel Label5 = mSelectGachFrame[1].transform.FindChild("Button/ButtonGem05/Label").GetComponent<UILabel>();
        Label5.text = JsonManager.GetDictionary("GACHA_MSG_GACHA5_TITLE")["jp"].ToString();
        setGemGachaText("Button/ButtonGem05", CARD_AMOUNT_TYPE_05);

        UILabel ButtonGem05DescriptionVar01 = mSelectGachFrame[1].transform.FindChild("Button/ButtonGem05/DescriptionVar").GetComponent<UILabel>();
        string GoodValue01 = JsonManager.GetDictionary("GACHA_MSG_GEM_GOOD_VALUE")["jp"].ToString();
        // The good-value text for the 5-draw is formatted with 1, and the text for the 10-draw
        // (below) with 5.
        ButtonGem05DescriptionVar01.text = string.Format(GoodValue01, 1);

        // 回数
        UILabel Label10 = mSelectGachFrame[1].transform.FindChild("Button/ButtonGem10/Label").GetComponent<UILabel>();
        Label10.text = JsonManager.GetDictionary("GACHA_MSG_GACHA10_TITLE")["jp"].ToString();
        setGemGachaText("Button/ButtonGem10", CARD_AMOUNT_TYPE_10);

        UILabel ButtonGem10DescriptionVar05 = mSelectGachFrame[1].transform.FindChild("Button/ButtonGem10/DescriptionVar").GetComponent<UILabel>();
        string GoodValue10 = JsonManager.GetDictionary("GACHA_MSG_GEM_GOOD_VALUE")["jp"].ToString();
        ButtonGem10DescriptionVar05.text = string.Format(GoodValue10, 5);
    }

    /// <summary>
    /// Finds the master gacha row with price_object_type 2 and the given card_amount, and writes
    /// its price and how many draws the gold amount covers. The count uses integer division, so
    /// 3000 at a price of 250 shows 12.
    /// </summary>
    public void setGemGachaText(string TextPath, int GachCounts)
    {

        List<object> ServerMstGacha = (List<object>)Network.NetworkTask<Network.Gacha>.instance.getMstGacha() as List<object>;
        List<object> ServerMstGachaPriceObject = (List<object>)Tools.Misc.recordSearches((IList)ServerMstGacha, "price_object_type", 2L) as List<object>;
        Dictionary<string, object> ServerMstGachaBasePrice = (Dictionary<string, object>)Tools.Misc.recordSearch((IList)ServerMstGachaPriceObject, "card_amount", (long)GachCounts) as Dictionary<string, object>;

        UILabel ButtonLabelPriceVar = mSelectGachFrame[1].transform.FindChild(TextPath + "/PriceVar").GetComponent<UILabel>();
        string NoString = JsonManager.GetDictionary("GACHA_MSG_NO_1")["jp"].ToString();
        string IchiString = JsonManager.GetDictionary("GACHA_MSG_A_TIME")["jp"].ToString();
        ButtonLabelPriceVar.text = NoString + IchiString;

        UILabel ButtonLabelPriceVar2 = mSelectGachFrame[1].transform.FindChild(TextPath + "/PriceVar2").GetComponent<UILabel>();
        string CountString = JsonManager.GetDictionary("GACHA_MSG_COUNT")["jp"].ToString();
        ButtonLabelPriceVar2.text = ServerMstGachaBasePrice["price_object_amount"].ToString() + CountString;

        long NowGemPoint = Network.NetworkTask<Network.User>.instance.getGoldAmount();
        long NowTimes = NowGemPoint / (long)ServerMstGachaBasePrice["price_object_amount"];

        UILabel ButtonLabelTimesVar = mSelectGachFrame[1].transform.FindChild(TextPath + "/TimesVar").GetComponent<UILabel>();
        string AnotherTimeString = JsonManager.GetDictionary("GACHA_MSG_ANOTHER_TIME")["jp"].ToString();
        ButtonLabelTimesVar.text = string.Format(AnotherTimeString, NowTimes);
    }

    /// <summary>
    /// Picks the first master gacha row with the given card_amount and price_object_type that also
    /// has a schedule row in the cached schedules, and takes gacha_type and mst_gacha_id from that
    /// schedule. When nothing matches, mGachaType and mGachaId keep their previous values.
    /// </summary>
    private void setNowGachaType(long priceType, long cardAmount)
    {

        List<object> ServerMstGacha = (List<object>)Network.NetworkTask<Network.Gacha>.instance.getMstGacha() as List<object>;

        foreach (Dictionary<string, object> ServerGachaInfo in ServerMstGacha)
        {

            if ((long)ServerGachaInfo["card_amount"] == cardAmount &&  (long)ServerGachaInfo["price_object_type"] == priceType)
            {
                Dictionary<string, object> ServerMstGacgaSchedule = (Dictionary<string, object>)Tools.Misc.recordSearch((IList)mMstGachaSchedule, "mst_gacha_id", (long)ServerGachaInfo["mst_gacha_id"]) as Dictionary<string, object>;

                // A master row without a schedule is skipped, and the search goes on to the next
                // matching row.
                if (ServerMstGacgaSchedule != null)
                {
                    mGachaType = (long)ServerMstGacgaSchedule["gacha_type"];
                    mGachaId =(long)ServerMstGacgaSchedule["mst_gacha_id"];
                    return;
                }
            }
        }
    }

    /* カードリストポップアップ */

    public void OnPushGemButtonCardList()
    {
        if (mPressButton)
        {
            return;
        }
		mPressButton = true;
		AudioToolkitRequest.PlaySE ("CALLERO_SE_0001");
        // The gem card list always describes the scheduled one-card gem gacha.
        StartCoroutine(SetCardListDialog(true));

        mCardListDialogFrame.transform.FindChild("Tabs/TabSuperRare").gameObject.SetActive(false);
        mCardListDialogFrame.transform.FindChild("WindowSuperRare").gameObject.SetActive(false);

        UIButton TabFeature = mCardListDialogFrame.transform.FindChild("Tabs/TabFeature").gameObject.GetComponent<UIButton>();
        EventDelegate.Add(TabFeature.onClick, new EventDelegate.Callback(TabFeatureSkill));
        UIButton TabAll = mCardListDialogFrame.transform.FindChild("Tabs/TabAll").gameObject.GetComponent<UIButton>();
        EventDelegate.Add(TabAll.onClick, new EventDelegate.Callback(TabAllSkill));

        // The same close button as the mCardListDialogFrame path used in
        // OnPushButtonCardListClose, since that frame is DialogPanel/CardListDialog.
        UIButton CardListDialogClose = mDialogPanel.transform.FindChild("CardListDialog/ButtonClose").gameObject.GetComponent<UIButton>();
        EventDelegate.Add(CardListDialogClose.onClick, new EventDelegate.Callback(OnPushButtonCardListClose));
    }

    /// <summary>
    /// Closes the card list, sets the toggles so the feature tab is active on the next open, and
    /// removes the four tab and close handlers added when it opened, so reopening adds each handler
    /// again only once.
    /// </summary>
    public void OnPushButtonCardListClose()
    {
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");

        mCardListDialogFrame.transform.FindChild("Tabs/TabSuperRare").GetComponent<UIToggle>().value = false;
        mCardListDialogFrame.transform.FindChild("Tabs/TabAll").GetComponent<UIToggle>().value = false;
        mCardListDialogFrame.transform.FindChild("Tabs/TabFeature").GetComponent<UIToggle>().value = true;

        mDialogPanel.transform.FindChild("CardListDialog").gameObject.SetActive(false);
        UIButton TabSuperRareButton = mCardListDialogFrame.transform.FindChild("Tabs/TabSuperRare").gameObject.GetComponent<UIButton>();
        EventDelegate.Remove(TabSuperRareButton.onClick, new EventDelegate.Callback(TabSuperRare));
        UIButton TabFeature = mCardListDialogFrame.transform.FindChild("Tabs/TabFeature").gameObject.GetComponent<UIButton>();
        EventDelegate.Remove(TabFeature.onClick, new EventDelegate.Callback(TabFeatureSkill));
        UIButton TabAll = mCardListDialogFrame.transform.FindChild("Tabs/TabAll").gameObject.GetComponent<UIButton>();
        EventDelegate.Remove(TabAll.onClick, new EventDelegate.Callback(TabAllSkill));
        UIButton CardListDialogClose = mCardListDialogFrame.transform.FindChild("ButtonClose").gameObject.GetComponent<UIButton>();
        EventDelegate.Remove(CardListDialogClose.onClick, new EventDelegate.Callback(OnPushButtonCardListClose));
    }

    /// <summary>
    /// Shows the super rare window and switches the probability labels to the gauge gacha
    /// percentages. ScrollReset(true) resizes the super rare window after a short wait.
    /// </summary>
    public void TabSuperRare()
    {
        AudioToolkitRequest.PlaySE("CALLERO_SE_0070");

        Debug.Log("TabSuperRare");

        mCardListDialogFrame.transform.FindChild("WindowAll").gameObject.SetActive(false);
        mCardListDialogFrame.transform.FindChild("WindowFeature").gameObject.SetActive(false);
        mCardListDialogFrame.transform.FindChild("WindowSuperRare").gameObject.SetActive(true);

        // These lines reposition and scroll the feature window while it is hidden, leaving it at
        // the top for the next switch back.
        GameObject GridFrame = mCardListDialogFrame.transform.FindChild("WindowFeature/ScrollView/Grid").gameObject;
        GridFrame.GetComponent<UIGrid>().Reposition();
        mCardListDialogFrame.transform.FindChild("WindowFeature/ScrollView").GetComponent<UIScrollView>().ResetPosition();
        mCardListDialogFrame.transform.FindChild("WindowFeature/ScrollBar").GetComponent<UIScrollBar>().value = 0.0F;

        mCardListDialogFrame.transform.FindChild("Tabs/TabFeature").GetComponent<UIToggle>().value = false;
        mCardListDialogFrame.transform.FindChild("Tabs/TabAll").GetComponent<UIToggle>().value = false;
        mCardListDialogFrame.transform.FindChild("Tabs/TabSuperRare").GetComponent<UIToggle>().value = true;

        StartCoroutine( ScrollReset(true));

        SetGachaDetailProbability(true);
    }
    public void TabFeatureSkill()
    {
        AudioToolkitRequest.PlaySE("CALLERO_SE_0070");

        Debug.Log("TabFeatureSkill");
        FeatureSkillSetting();
    }
    /// <summary>
    /// Shows the feature window with its grid repositioned and its scroll bar at the top, sets the
    /// feature toggle, and shows the normal gacha percentages. ViewCardListDialog uses it to open
    /// every list on this tab.
    /// </summary>
    private void FeatureSkillSetting()
    {
        mCardListDialogFrame.transform.FindChild("WindowSuperRare").gameObject.SetActive(false);
        mCardListDialogFrame.transform.FindChild("WindowAll").gameObject.SetActive(false);
        mCardListDialogFrame.transform.FindChild("WindowFeature").gameObject.SetActive(true);

        GameObject GridFrame = mCardListDialogFrame.transform.FindChild("WindowFeature/ScrollView/Grid").gameObject;
        GridFrame.GetComponent<UIGrid>().Reposition();
        mCardListDialogFrame.transform.FindChild("WindowFeature/ScrollView").GetComponent<UIScrollView>().ResetPosition();
        mCardListDialogFrame.transform.FindChild("WindowFeature/ScrollBar").GetComponent<UIScrollBar>().value = 0.0F;


        mCardListDialogFrame.transform.FindChild("Tabs/TabSuperRare").GetComponent<UIToggle>().value = false;
        mCardListDialogFrame.transform.FindChild("Tabs/TabAll").GetComponent<UIToggle>().value = false;
        mCardListDialogFrame.transform.FindChild("Tabs/TabFeature").GetComponent<UIToggle>().value = true;

        SetGachaDetailProbability(false);
    }

    /// <summary>
    /// Shows the all-cards text window built by ShowGachaDetail, scrolled back to its start, with
    /// the normal gacha percentages.
    /// </summary>
    public void TabAllSkill()
    {
        AudioToolkitRequest.PlaySE("CALLERO_SE_0070");

        Debug.Log("TabAllSkill");
        mCardListDialogFrame.transform.FindChild("WindowSuperRare").gameObject.SetActive(false);
        mCardListDialogFrame.transform.FindChild("WindowFeature").gameObject.SetActive(false);
        mCardListDialogFrame.transform.FindChild("WindowAll").gameObject.SetActive(true);

        mCardListDialogFrame.transform.FindChild("WindowAll/ScrollView").GetComponent<UIScrollView>().ResetPosition();

        SetGachaDetailProbability(false);
    }

    /// <summary>
    /// Sets which gacha to describe, then either shows the cached list or loads the card text from
    /// the network and builds the feature rows. When gauge is true it also loads the super rare
    /// rows. ShowGachaFeature and ShowGachaSuperRare each end by calling ViewCardListDialog, so
    /// with gauge the dialog is opened twice.
    /// </summary>
    private IEnumerator SetCardListDialog(bool gem, bool gauge = false)
    {
        if (gem)
        {
            setNowGachaType(2, CARD_AMOUNT_TYPE_01);
        } else {
			// The campaign list describes the current page's single-draw gacha: prefix "12" with
			// button 0 gives type and id 120.
			mGachaType = getGachaType (GetCampaignBannerNowPage (), 0);
			mGachaId = mGachaType;

		}

        // Set only by a successful ShowGachaDetail and cleared by UninitFeatureSkill, so a failed
        // load retries on the next open.
        if (mLoadGachaList)
        {
            ViewCardListDialog();
            yield break;
        }

        yield return StartCoroutine(ShowGachaDetail());
        ShowGachaFeature();

		if (gauge ) {
			yield return StartCoroutine (ShowGachaSuperRareDetail ());
			ShowGachaSuperRare ();
		}
    }

    /// <summary>
    /// Shows the card list on the feature tab, schedules the scroll resize, and clears the press
    /// lock that the list button set.
    /// </summary>
    private void ViewCardListDialog()
    {
        Debug.Log("ViewCardListDialog : Start");
        mDialogPanel.transform.FindChild("CardListDialog").gameObject.SetActive(true);
        FeatureSkillSetting();
        StartCoroutine(ScrollReset());
        mPressButton = false;
    }
    /// <summary>
    /// Waits 0.01 s, then resizes the chosen window's scroll view and grid for the row count stored
    /// when its rows were built.
    /// </summary>
    private IEnumerator ScrollReset( bool gauge = false )
    {
        yield return new WaitForSeconds(0.01f);
        if (!gauge) {
            GameObject scroolWindowFrame = mCardListDialogFrame.transform.FindChild("WindowFeature").gameObject;
            ViewCommon.ScroolViewAndGridWindowReset(scroolWindowFrame, mViewFeatureSkillNum);
        } else {
            GameObject scroolWindowFrameSRare = mCardListDialogFrame.transform.FindChild("WindowSuperRare").gameObject;
            ViewCommon.ScroolViewAndGridWindowReset (scroolWindowFrameSRare, mViewSuperRareNum);
        }

        yield return null;
    }

    /// <summary>
    /// Lists the current gacha's cards that have a priority above 0, sorted by ascending priority,
    /// as one prefab row each. Priorities 3, 1, 2 become rows 000, 001 and 002 holding priorities
    /// 1, 2 and 3. If the grid already has at least as many children, the existing rows are shown
    /// as they are.
    /// </summary>
    private void ShowGachaFeature()
    {
        IList ServerMstGachaCards = Network.NetworkTask<Network.Gacha>.instance.getMstGachaCards();

        Debug.Log("GetGachaCardId : " + GetGachaCardId());
        // GetGachaCardId maps mGachaId to its card set id, and every gacha card row in that set is
        // taken.
        IList MstGachaCardsSearchFirst = Tools.Misc.recordSearches(ServerMstGachaCards, "mst_gacha_card_id", GetGachaCardId ());

        List<object> MstGachaCardsSearchSecond = new List<object>();
        foreach (IDictionary MstGachaCardsSearch in MstGachaCardsSearchFirst)
        {
            if ((long)MstGachaCardsSearch["priority"] > 0)
            {
                MstGachaCardsSearchSecond.Add(MstGachaCardsSearch);
            }
        }

        GameObject GridFrame = mCardListDialogFrame.transform.FindChild("WindowFeature/ScrollView/Grid").gameObject;
        // UninitFeatureSkill detaches destroyed rows first, so after a page or tab change this
        // count is 0 and the rows are rebuilt.
        if (GridFrame.transform.childCount >= MstGachaCardsSearchSecond.Count)
        {
            ViewCardListDialog();
            return;
        }

        /* カード情報Prefab展開 */
        MstGachaCardsSearchSecond.Sort(delegate (object a, object b)
        {

            Dictionary<string, object> MstGachaCardOne = a as Dictionary<string, object>;
            Dictionary<string, object> MstGachaCardTwo = b as Dictionary<string, object>;

            // The priority difference is cast to int; this holds while priorities differ by less
            // than int range.
            return (int)((long)MstGachaCardOne["priority"] - (long)MstGachaCardTwo["priority"]);
        });

        IList ServerMstCards = Network.NetworkTask<Network.Card>.instance.getMstCards();

        int index = 0;
        // Both the row counter and the record list restart, so each row's index matches its record
        // index.
        mViewFeatureSkillNum = 0;
        mMstCardDatasFeature.Clear();
        foreach (IDictionary MstCardsSearch in MstGachaCardsSearchSecond)
        {
            CreateDetailPrefab(GridFrame, ServerMstCards, MstCardsSearch, index, false);
            index++;
        }

        mViewFeatureSkillNum = index;

        ViewCardListDialog();
    }

	/// <summary>
    /// ガチャ情報の取得
    /// </summary>
	long GetGachaCardId( bool gauge = false ) {
		IList ServerMstGacha = Network.NetworkTask<Network.Gacha>.instance.getMstGacha();

		IList ServerMstGachaGauges = gauge ? Network.NetworkTask<Network.Gacha> .instance.getMstGachaGauges () : null;
        IDictionary ServerMstGachaGauge = null;
        if (ServerMstGachaGauges != null)
        {
            // The loop keeps only the last row of the gauge list.
            foreach (IDictionary mstGachaGauge in ServerMstGachaGauges)
            {
                ServerMstGachaGauge = mstGachaGauge;
            }
        }

		IDictionary ServerMstGachaOne = Tools.Misc.recordSearch(ServerMstGacha, "mst_gacha_id", ServerMstGachaGauge == null ? mGachaId : (long)ServerMstGachaGauge ["mst_gacha_id"]);

		return ServerMstGachaOne == null ? 0 : (long)ServerMstGachaOne["mst_gacha_card_id"];
    }

    /// <summary>
    /// Returns the gauge master row for mMstGachaGaugeId, which isGaugeGachaId set.
    /// </summary>
    private IDictionary GetMstGachaGauge()
    {
        var mstGachaGauges = Network.NetworkTask<Network.Gacha>.instance.getMstGachaGauges();
        var mstGachaGauge = Tools.Misc.recordSearch(mstGachaGauges, "mst_gacha_gauge_id", mMstGachaGaugeId);
        return mstGachaGauge;
    }

	/// <summary>
	/// Asks the server for the cards of the gauge gacha and, on success, runs
	/// SetGachaDetailDialog(true) to store the gauge S/A/B percentages; the text it returns is not
	/// displayed here. It polls end each frame until the callback fires, on success or failure.
	/// </summary>
	private IEnumerator ShowGachaSuperRareDetail() {
		IDictionary ServerMstGachaGauge =  GetMstGachaGauge();

		bool end = false;
		StartCoroutine (NetSequence.instance.gachaGetMstGachaCardsByMstGachaId ((long)ServerMstGachaGauge ["mst_gacha_id"], delegate(bool success) {
			if (success) {
				SetGachaDetailDialog(true);
				end = true;
			}
			else {
				end = true;
			}
			return;
		},true));

		while (!end) {
			yield return null;
		}
	}

	/// <summary>
	/// Lists every card of the gauge gacha's card set, with no priority filter, sorted by ascending
	/// priority, into the super rare grid. Records go to mMstCardDatasLegend, so the preview code
	/// can find them by row index.
	/// </summary>
	private void ShowGachaSuperRare() {
		IDictionary ServerMstGachaGauge = GetMstGachaGauge();

		IList ServerMstGacha = Network.NetworkTask<Network.Gacha>.instance.getMstGacha ();
		IDictionary ServerMstGachaOne = Tools.Misc.recordSearch(ServerMstGacha, "mst_gacha_id", (long)ServerMstGachaGauge["mst_gacha_id"]);

		IList ServerMstGachaCards = Network.NetworkTask<Network.Gacha>.instance.getMstGachaCards();
		IList MstGachaCardsSearchFirst = Tools.Misc.recordSearches(ServerMstGachaCards, "mst_gacha_card_id", (long)ServerMstGachaOne["mst_gacha_card_id"]);

		/* ガチャLIST */
		List<object> MstGachaCardsSearchSecond = new List<object>();
		foreach (IDictionary MstGachaCardsSearch in MstGachaCardsSearchFirst)
		{
			MstGachaCardsSearchSecond.Add (MstGachaCardsSearch);
		}

		GameObject GridFrame = mCardListDialogFrame.transform.FindChild("WindowSuperRare/ScrollView/Grid").gameObject;
		if (GridFrame.transform.childCount >= MstGachaCardsSearchSecond.Count)
		{
			ViewCardListDialog();
			return;
		}

		/* カード情報Prefab展開 */
		MstGachaCardsSearchSecond.Sort(delegate (object a, object b)
			{

				Dictionary<string, object> MstGachaCardOne = a as Dictionary<string, object>;
				Dictionary<string, object> MstGachaCardTwo = b as Dictionary<string, object>;

				return (int)((long)MstGachaCardOne["priority"] - (long)MstGachaCardTwo["priority"]);
			});

		IList ServerMstCards = Network.NetworkTask<Network.Card>.instance.getMstCards();

		int index = 0;
		mViewSuperRareNum = 0;
		mMstCardDatasLegend.Clear();
		foreach (IDictionary MstCardsSearch in MstGachaCardsSearchSecond)
		{
			CreateDetailPrefab(GridFrame, ServerMstCards, MstCardsSearch, index, true);
			index++;
		}

		mViewSuperRareNum = index;

		ViewCardListDialog();
	}

	/// <summary>
	/// Builds one list row: it clones the feature or super rare template, names it by its index,
	/// records the card master row, sets the icon, and computes level, attack, spirit cost and
	/// critical from the level, level-gain and grade tables plus the limit-grade bonus.
	/// setSkillInfo repeats this arithmetic for the preview dialog.
	/// </summary>
	private void CreateDetailPrefab(GameObject gridFrame, IList mstCards, IDictionary gacha, int num, bool gauge = false)
	{
		/* 滑らかスクロールバー改良 */
		GameObject CardPrefab = (GameObject)UnityEngine.Object.Instantiate(gauge? mResSuperRare : mResFeatureSkill);
		CardPrefab.transform.parent = gridFrame.transform;
		// Index 7 is named "007", and ButtonPrefabSkillPreview converts the name back to 7 with
		// Convert.ToInt32.
		CardPrefab.name = num.ToString("000");
		CardPrefab.transform.localPosition = gridFrame.transform.localPosition;
		CardPrefab.transform.localRotation = gridFrame.transform.localRotation;
		CardPrefab.transform.localScale = new Vector3(1, 1, 1);

		/* Prefabデータ選択 */
		IDictionary MstCardsSearch = Tools.Misc.recordSearch(mstCards, "mst_card_id", (long)gacha["mst_card_id"]);

		/* カード情報ページ単位描写 */
		SkillPrefabInfo info = new SkillPrefabInfo(string.Empty, 0L, 0L, 0L, 0L, 0L, (long)MstCardsSearch["card_rarelity"], (long)MstCardsSearch["card_attribute_main"], string.Empty, 0L, 0L, (string)MstCardsSearch["card_name"]);
		// Records are appended in row order after the caller cleared the list, so record index and
		// row number stay equal.
		if ( !gauge ) {
			mMstCardDatasFeature.Add (MstCardsSearch);
		} else {
			mMstCardDatasLegend.Add (MstCardsSearch);
		}

		string PrefabName = ViewCommon.getCardPrefabName (MstCardsSearch);

		GameObject SkillIcon01 = CardPrefab.transform.FindChild("SkillIcon").gameObject;
		GameObject SkillIconPic01 = SkillIcon01.transform.FindChild("SkillPic").gameObject;
		// Names containing "Ico" are item icons. They load from itemIconPath and skip the card
		// material setup used for skill icons.
		if (PrefabName.Contains("Ico"))
		{
			ViewCommonMono.instance.SetSkillAssetPath(SkillIconPic01, PrefabName, "itemIconPath", mSceneResources);
		}
		else {
			//テクスチャ読み込み
			ViewCommon.SetCardMaterialParam(info, SkillIcon01);
			ViewCommonMono.instance.SetSkillAssetPath(SkillIconPic01, PrefabName, "skillIconPath", mSceneResources);
		}

		/* レベル・ATK・スピリッツ表示 */
		IDictionary CardGradeLimit = ViewCommonMono.CalcCardGradeLimit(MstCardsSearch, 0);
		int addLevelByLimitGrade = (int)CardGradeLimit["gain_limit_level"];
		int addAttackByLimitGrade = (int)CardGradeLimit["gain_limit_attack"];
		int addCriticalByLimitGrade = (int)CardGradeLimit["gain_limit_critical"];
		int addCostByLimitGrade = (int)CardGradeLimit["gain_limit_cost"];

		List<object> ServerMstCards = Network.NetworkTask<Network.Card>.instance.getMstCards() as List<object>;

		int id = System.Convert.ToInt32(MstCardsSearch["mst_card_level_id"]);

		UnityEngine.Debug.Log("skill id filtererd " + MstCardsSearch["mst_card_id"]);
		UnityEngine.Debug.Log("skill id level " + MstCardsSearch["mst_card_level_id"]);

		List<object> ServerMstCardLevels = Network.NetworkTask<Network.Card>.instance.getMstCardLevels() as List<object>;
		List<object> ServerMstCardLevelIDList = Tools.Misc.recordSearches(ServerMstCardLevels, "mst_card_level_id", (long)id) as List<object>;

		int ServerMstCardLevelsCount = ServerMstCardLevelIDList.Count;

		// Shown level = maximum level for the rarity + limit-grade level bonus. A card whose
		// mst_card_level_id is 0 shows level 1 instead.
		int maxLevel = ViewCommonMono.GetCardLevelMax((int)(long)MstCardsSearch["card_rarelity"]);
		int addLevel = maxLevel + addLevelByLimitGrade;
		if ((long)MstCardsSearch["mst_card_level_id"] == 0)
		{
			addLevel = 1;
		}

		GameObject LevelVar = CardPrefab.transform.FindChild("LevelVar").gameObject;
		LevelVar.GetComponent<UILabel>().text = addLevel.ToString();

		List<object> ServerMstCardLevelGains = Network.NetworkTask<Network.Card>.instance.getMstCardLevelGains() as List<object>;
		IList ServerGainLevelsFirst = Tools.Misc.recordSearches(ServerMstCardLevelGains, "mst_card_level_gain_id", (long)MstCardsSearch["mst_card_level_gain_id"]);

		int addAttack = 0;
		// Adds gain_card_attack for each level row up to maxLevel and stops at the first row above
		// it, so the rows must arrive in ascending card_level order. With maxLevel 30, rows for
		// levels 1–30 are summed.
		foreach (Dictionary<string, object> ServerMstCardLevelGainsList in ServerGainLevelsFirst)
		{
			if (System.Convert.ToInt32(ServerMstCardLevelGainsList["card_level"]) <= maxLevel)
			{
				addAttack += System.Convert.ToInt32(ServerMstCardLevelGainsList["gain_card_attack"]);
			}
			else {
				break;
			}
		}

		int addLevelTotalAttackByLimitGrade = ViewCommonMono.CalcLimitGainLevelAttackTotal(MstCardsSearch, addLevelByLimitGrade);



		int id_grade = System.Convert.ToInt32(MstCardsSearch["mst_card_grade_id"]);

		List<object> ServerMstCardGrades = Network.NetworkTask<Network.Card>.instance.getMstCardGrades() as List<object>;
		List<object> ServerMstCardGradesSearch = Tools.Misc.recordSearches(ServerMstCardGrades, "mst_card_grade_id", (long)id_grade) as List<object>;

		int gradeGainCardAttack = 0;
		bool firstDeducting = true;
		int gradeGainCardCost = 0;
		int gradeGainCardCritical = 0;
		// Attack and critical add up over every grade row. Cost starts from the first row's value,
		// and each later row subtracts its own: rows 10, 2, 1 give 10 − 2 − 1 = 7.
		foreach (Dictionary<string, object> mstCardGradesSearch in ServerMstCardGradesSearch)
		{
			gradeGainCardAttack += System.Convert.ToInt32(mstCardGradesSearch["gain_card_attack"]);

			if (firstDeducting)
			{
				gradeGainCardCost = System.Convert.ToInt32(mstCardGradesSearch["gain_card_cost"]);
				firstDeducting = false;
			}
			else
			{
				gradeGainCardCost -= System.Convert.ToInt32(mstCardGradesSearch["gain_card_cost"]);
			}

			gradeGainCardCritical += System.Convert.ToInt32(mstCardGradesSearch["gain_card_critical"]);
		}

		// The limit-grade reduction is applied, and the result never goes below card_cost_min. For
		// example, 7 − 3 = 4 with a minimum of 5 shows 5.
		gradeGainCardCost -= addCostByLimitGrade;
		if (gradeGainCardCost <= (int)(long)MstCardsSearch["card_cost_min"])
		{
			gradeGainCardCost = (int)(long)MstCardsSearch["card_cost_min"];
		}

		// The limit-grade critical bonus is added, and the result is capped at card_critical_max.
		gradeGainCardCritical += addCriticalByLimitGrade;
		if (gradeGainCardCritical >= (int)(long)MstCardsSearch["card_critical_max"])
		{
			gradeGainCardCritical = (int)(long)MstCardsSearch["card_critical_max"];
		}

		int totalAttack = addAttack + gradeGainCardAttack;
		totalAttack += addAttackByLimitGrade + addLevelTotalAttackByLimitGrade;

		// Cards without a level table show attack 1, matching their level of 1.
		if ((long)MstCardsSearch["mst_card_level_id"] == 0)
		{
			totalAttack = 1;
		}

		GameObject AtkVar = CardPrefab.transform.FindChild("AtkVar").gameObject;
		AtkVar.GetComponent<UILabel>().text = totalAttack.ToString();

		GameObject SpiritsVar = CardPrefab.transform.FindChild("SpiritsVar").gameObject;
		SpiritsVar.GetComponent<UILabel>().text = gradeGainCardCost.ToString();

		/* フィーチャースキル情報表示 */
		GameObject SkillAbilityVar = CardPrefab.transform.FindChild("SkillAbility").gameObject;
		SkillAbilityVar.GetComponent<UILabel>().text = MstCardsSearch["card_explanation"].ToString();

		List<object> ServerLeaderSkills = Network.NetworkTask<Network.Card>.instance.getMstCardLeaderSkills() as List<object>;
		Dictionary<string, object> ChanceLeaderSkill = Tools.Misc.recordSearch(ServerLeaderSkills, "mst_card_leader_skill_id", (long)MstCardsSearch["mst_card_leader_skill_id"]) as Dictionary<string, object>;

		GameObject CriticalVar = CardPrefab.transform.FindChild("CriticalVar").gameObject;
		// The float division keeps fractions: 12500 gives 12500 / 100000 × 100 = 12.5%.
		CriticalVar.GetComponent<UILabel>().text = (gradeGainCardCritical / (float)CRTICAL_PERCENTAGE * DB_CAMPAINGN_GACHA_ID).ToString() + "%";
		Debug.Log("CRITICAL " + gradeGainCardCritical + " / " + (gradeGainCardCritical / CRTICAL_PERCENTAGE * DB_CAMPAINGN_GACHA_ID));

		GameObject SkillName = CardPrefab.transform.FindChild("SkillName").gameObject;
		SkillName.GetComponent<UILabel>().text = (string)MstCardsSearch["card_name"];

		// Only card_type 1 rows get a working preview button; other rows hide it.
		if ((long)MstCardsSearch ["card_type"] == 1) {
			UIButton SkillPreview = ((GameObject)CardPrefab.transform.FindChild ("PreviewButton").gameObject).GetComponent<UIButton> ();
			EventDelegate.Add (SkillPreview.onClick, new EventDelegate.Callback (ButtonPrefabSkillPreview));
		} else {
			((GameObject)CardPrefab.transform.FindChild ("PreviewButton").gameObject).SetActive( false );
		}

		// Only feature rows are tracked, so UninitFeatureSkill destroys only those.
		if (!gauge) {
			mFeatureSkillList.Add(CardPrefab);
		}
	}

    /// <summary>
    /// Opens the skill preview for the list row whose preview button was pressed. It hides the
    /// list, shows the preview dialog, black background and skill camera, and reads the row index
    /// from the button parent's name, which CreateDetailPrefab set.
    /// </summary>
    public void ButtonPrefabSkillPreview()
    {
        mCardListDialogFrame.SetActive(false);
        mSkillPreviewDialog.SetActive(true);

        mSkillPanel.transform.FindChild("SkillBgBlack").gameObject.SetActive(true);
        mSkillPanel.transform.FindChild("SkillCamera").gameObject.SetActive(true);

        // UIButton.current is the NGUI button whose click is being handled.
        mSkillPreviewIndex = System.Convert.ToInt32(UIButton.current.transform.parent.name);

        displayAnimation(mSkillPreviewIndex);
        setSkillInfo();
    }

    /// <summary>
    /// Plays the skill effect and voice for a listed card unless one started in the last second.
    /// The card comes from the feature records when the feature toggle is on, and from the super
    /// rare records otherwise, including while the All tab is selected.
    /// </summary>
    private void displayAnimation(int index)
    {
        if( !mAnimationWait ){
            StartCoroutine( waitAnimation( PROVISION_WAIT_SKILL_ANIMATION ) );
            Dictionary<string, object> MstCardsSearch = null;
            if ( mCardListDialogFrame.transform.FindChild("Tabs/TabFeature").GetComponent<UIToggle>().value )
            {
                MstCardsSearch = mMstCardDatasFeature[index] as Dictionary<string, object>;
            } else {
                MstCardsSearch = mMstCardDatasLegend[index] as Dictionary<string, object>;
            }
            string PrefabName = ViewCommon.getCardPrefabName( MstCardsSearch );
            /* スキルエフェクト */
            mSkillPanel.transform.FindChild("EventPos").gameObject.AddComponent<SignalEvent>();
            SignalEvent skillPrefab = mSkillPanel.transform.FindChild("EventPos").GetComponent(typeof(SignalEvent)) as SignalEvent;
            IDictionary directoryPath = ViewCommon.makeSkillPrefabNames(PrefabName, (int)(long)MstCardsSearch["card_attribute_main"], 6, "1");
            skillPrefab.SetSkillAttack((string)directoryPath["skill_directory_path"], (string)directoryPath["skill_index_prefab_name"], 0.83333f, (long)MstCardsSearch["card_direction"]);

            ViewCommon.skillVoice(PrefabName);
            // Frees assets left unreferenced after the effect prefab was loaded.
            Resources.UnloadUnusedAssets();
        }
    }

    /// <summary>
    /// Holds the mAnimationWait lock for WaitTime seconds, which blocks new effects in
    /// displayAnimation.
    /// </summary>
    public IEnumerator waitAnimation(float WaitTime)
    {
        mAnimationWait = true;

        yield return new WaitForSeconds( WaitTime );

        mAnimationWait = false;
    }

    /// <summary>
    /// Fills the preview dialog for the row at mSkillPreviewIndex, using the same level, attack,
    /// cost and critical rules as CreateDetailPrefab but without the level-id-0 overrides. It also
    /// fills the skill and leader skill text, the header name, the attribute background and the
    /// icon.
    /// </summary>
    private void setSkillInfo()
    {
        GameObject SkillInfoSetFrame = mSkillPreviewDialog.transform.FindChild("SkillInfo/SkillInfoSet").gameObject;
		Dictionary<string, object> MstCardsSearch = null;

        if (mCardListDialogFrame.transform.FindChild("Tabs/TabFeature").GetComponent<UIToggle>().value)
        {
			MstCardsSearch = mMstCardDatasFeature[mSkillPreviewIndex] as Dictionary<string, object>;
        } else {
			MstCardsSearch = mMstCardDatasLegend[mSkillPreviewIndex] as Dictionary<string, object>;
        }

        List<object> ServerMstCards = Network.NetworkTask<Network.Card>.instance.getMstCards() as List<object>;
        int id = System.Convert.ToInt32(MstCardsSearch["mst_card_level_id"]);

        UnityEngine.Debug.Log("skill id filtererd " + MstCardsSearch["mst_card_id"]);
        UnityEngine.Debug.Log("skill id level " + MstCardsSearch["mst_card_level_id"]);

        IDictionary CardGradeLimit = ViewCommonMono.CalcCardGradeLimit(MstCardsSearch, 0);
        int addLevelByLimitGrade = (int)CardGradeLimit["gain_limit_level"];
        int addAttackByLimitGrade = (int)CardGradeLimit["gain_limit_attack"];
        int addCriticalByLimitGrade = (int)CardGradeLimit["gain_limit_critical"];
        int addCostByLimitGrade = (int)CardGradeLimit["gain_limit_cost"];

        List<object> ServerMstCardLevels = Network.NetworkTask<Network.Card>.instance.getMstCardLevels() as List<object>;
        List<object> ServerMstCardLevelIDList = Tools.Misc.recordSearches(ServerMstCardLevels, "mst_card_level_id", (long)id) as List<object>;
        int ServerMstCardLevelsCount = ServerMstCardLevelIDList.Count;

        int maxLevel = ViewCommonMono.GetCardLevelMax((int)(long)MstCardsSearch["card_rarelity"]);
        int addLevel = maxLevel + addLevelByLimitGrade;
        GameObject LevelVar = SkillInfoSetFrame.transform.FindChild("LevelVar").gameObject;
        LevelVar.GetComponent<UILabel>().text = addLevel.ToString();

        List<object> ServerMstCardLevelGains = Network.NetworkTask<Network.Card>.instance.getMstCardLevelGains() as List<object>;
        IList ServerGainLevelsFirst = Tools.Misc.recordSearches(ServerMstCardLevelGains, "mst_card_level_gain_id", (long)MstCardsSearch["mst_card_level_gain_id"]);

        int addAttack = 0;
        foreach (Dictionary<string, object> ServerMstCardLevelGainsList in ServerGainLevelsFirst)
        {
            if (System.Convert.ToInt32(ServerMstCardLevelGainsList["card_level"]) <= maxLevel)
            {
                addAttack += System.Convert.ToInt32(ServerMstCardLevelGainsList["gain_card_attack"]);
            }
            else {
                break;
            }
        }

        int addLevelTotalAttackByLimitGrade = ViewCommonMono.CalcLimitGainLevelAttackTotal(MstCardsSearch, addLevelByLimitGrade);

        int id_grade = System.Convert.ToInt32(MstCardsSearch["mst_card_grade_id"]);
        List<object> ServerMstCardGrades = Network.NetworkTask<Network.Card>.instance.getMstCardGrades() as List<object>;
        List<object> ServerMstCardGradesSearch = Tools.Misc.recordSearches(ServerMstCardGrades, "mst_card_grade_id", (long)id_grade) as List<object>;

        int gradeGainCardAttack = 0;
        bool firstDeducting = true;
        int gradeGainCardCost = 0;
        int gradeGainCardCritical = 0;
        foreach (Dictionary<string, object> mstCardGradesSearch in ServerMstCardGradesSearch)
        {
            gradeGainCardAttack += System.Convert.ToInt32(mstCardGradesSearch["gain_card_attack"]);

            if (firstDeducting)
            {
                gradeGainCardCost = System.Convert.ToInt32(mstCardGradesSearch["gain_card_cost"]);
                firstDeducting = false;
            }
            else
            {
                gradeGainCardCost -= System.Convert.ToInt32(mstCardGradesSearch["gain_card_cost"]);
            }

            gradeGainCardCritical += System.Convert.ToInt32(mstCardGradesSearch["gain_card_critical"]);
        }

        gradeGainCardCost -= addCostByLimitGrade;
        if (gradeGainCardCost <= (int)(long)MstCardsSearch["card_cost_min"])
        {
            gradeGainCardCost = (int)(long)MstCardsSearch["card_cost_min"];
        }

        gradeGainCardCritical += addCriticalByLimitGrade;
        if (gradeGainCardCritical >= (int)(long)MstCardsSearch["card_critical_max"])
        {
            gradeGainCardCritical = (int)(long)MstCardsSearch["card_critical_max"];
        }

        int totalAttack = addAttack + gradeGainCardAttack;
        totalAttack += addAttackByLimitGrade + addLevelTotalAttackByLimitGrade;

        GameObject AtkVar = SkillInfoSetFrame.transform.FindChild("AtkVar").gameObject;
        AtkVar.GetComponent<UILabel>().text = totalAttack.ToString();

        GameObject SpiritsVar = SkillInfoSetFrame.transform.FindChild("SpiritsVar").gameObject;
        SpiritsVar.GetComponent<UILabel>().text = gradeGainCardCost.ToString();

        GameObject SkillAbilityVar = SkillInfoSetFrame.transform.FindChild("SkillAbilityVar").gameObject;
        // The skill and leader skill text get the number of grade rows found for this card.
        ViewCommon.ViewCardSkill(SkillAbilityVar, (long)MstCardsSearch["mst_card_skill_lottery_id"], ServerMstCardGradesSearch.Count);

        GameObject LeaderSkillAbilityVar = SkillInfoSetFrame.transform.FindChild("LeaderSkillAbilityVar").gameObject;
        ViewCommon.ViewLeaderSkill(LeaderSkillAbilityVar, (long)MstCardsSearch["mst_card_leader_skill_id"], ServerMstCardGradesSearch.Count);

        GameObject CriticalVar = SkillInfoSetFrame.transform.FindChild("CriticalVar").gameObject;
        CriticalVar.GetComponent<UILabel>().text = (gradeGainCardCritical / (float)CRTICAL_PERCENTAGE * DB_CAMPAINGN_GACHA_ID).ToString() + "%";
        Debug.Log("CRITICAL " + gradeGainCardCritical + " / " + (gradeGainCardCritical / CRTICAL_PERCENTAGE * DB_CAMPAINGN_GACHA_ID));

        mSkillPreviewDialog.transform.FindChild("SkillInfo/CommonWindow/TiltleBg/HeaderText").GetComponent<UILabel>().text = (string)MstCardsSearch["card_name"];

        GameObject SkillIconBG1 = mSkillPreviewDialog.transform.FindChild("SkillInfo/SkillInfoSet/SkillIcon/BgR").gameObject;
        GameObject SkillIconBG2 = mSkillPreviewDialog.transform.FindChild("SkillInfo/SkillInfoSet/SkillIcon/BgG").gameObject;
        GameObject SkillIconBG3 = mSkillPreviewDialog.transform.FindChild("SkillInfo/SkillInfoSet/SkillIcon/BgB").gameObject;

        // All three backgrounds are hidden first, so only the one chosen below stays visible.
        SkillIconBG1.SetActive(false);
        SkillIconBG2.SetActive(false);
        SkillIconBG3.SetActive(false);

        string SkillBGName;
        // Attributes 0, 1 and 2 map to BgR, BgG and BgB; any other value falls back to BgR.
        switch (System.Convert.ToInt32(MstCardsSearch["card_attribute_main"]))
        {
            case 0:
                SkillBGName = "BgR";
                break;
            case 1:
                SkillBGName = "BgG";
                break;
            case 2:
                SkillBGName = "BgB";
                break;
            default:
                SkillBGName = "BgR";
                break;
        }

        GameObject SkillIconBG = mSkillPreviewDialog.transform.FindChild("SkillInfo/SkillInfoSet/SkillIcon/" + SkillBGName).gameObject;
        SkillIconBG.SetActive(true);

        GameObject SkillIcon = mSkillPreviewDialog.transform.FindChild("SkillInfo/SkillInfoSet/SkillIcon/SkillPic").gameObject;
        ViewCommonMono.instance.SetSkillAssetPath(SkillIcon, ViewCommon.getCardPrefabName(MstCardsSearch), "skillIconPath", mSceneResources);

        JsonManager.Create("DialogMessage.json", "message");

        GameObject Notes = SkillInfoSetFrame.transform.FindChild("Notes").gameObject;
        Notes.GetComponent<UILabel>().text = JsonManager.GetDictionary("SKILL_PREVIEW_NOTES")["jp"].ToString();
    }

    /// <summary>
    /// Closes the preview, hides the skill camera and black background, and shows the card list
    /// again. The back key calls this too.
    /// </summary>
    public void ButtonSkillPreviewReturn()
    {
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");

        mSkillPreviewDialog.SetActive(false);
        mSkillPanel.transform.FindChild("SkillBgBlack").gameObject.SetActive(false);
        mSkillPanel.transform.FindChild("SkillCamera").gameObject.SetActive(false);
        mCardListDialogFrame.SetActive(true);
    }

    /// <summary>
    /// Replays the current preview's effect, subject to the one-second lock in displayAnimation.
    /// </summary>
    public void ButtonSkillPreview()
    {
        displayAnimation (mSkillPreviewIndex);
    }

    /// <summary>
    /// Removes the feature rows, clears the loaded flag so the next card list reloads, and resets
    /// the banner timer. Tab switches, page changes and opening the campaign card list call it.
    /// </summary>
    private void UninitFeatureSkill()
    {
        foreach (GameObject mDeleteFeature in mFeatureSkillList)
        {
            // Entries from earlier calls compare equal to null once Unity has destroyed them, so
            // they are skipped.
            if (mDeleteFeature == null)
                continue;

            // Detaching first removes the row from the grid at once. Destroy takes effect at the
            // end of the frame, and without the detach the Reposition below and the child count
            // check in ShowGachaFeature would still see the row.
            mDeleteFeature.transform.parent = null;
            GameObject.Destroy(mDeleteFeature);
        }
        GameObject GridFrame = mCardListDialogFrame.transform.FindChild("WindowFeature/ScrollView/Grid").gameObject;
        GridFrame.GetComponent<UIGrid>().repositionNow = true;
        GridFrame.GetComponent<UIGrid>().Reposition();

        mLoadGachaList = false;

        mCallBannerTimer = 0f;

        mCampaignRotationBanner.GetComponent<UIGrid>().Reposition();
    }


    /// <summary>
    /// Reads the loaded gacha card rows. It sums their weights per rarity (5 = S down to 1 = D) and
    /// builds a colour-tagged text list grouped by rarity and by fighter plus card file. It then
    /// sets the dialog title and tab labels and stores the S, A and B percentages in the normal or
    /// gauge fields.
    /// </summary>
    private string SetGachaDetailDialog(bool gauge)
    {
        JsonManager.Create("GachMessage.json", "message");

        // カードData取得
        List<object> ServerMstCards = Network.NetworkTask<Network.Card>.instance.getMstCards() as List<object>;
        List<object> ServerMstGachaCards = Network.NetworkTask<Network.Gacha>.instance.getMstGachaCards() as List<object>;

        string skillList = "[fff100]" + JsonManager.GetDictionary("GACHA_MSG_SKILL_LIST")["jp"].ToString() + "[-]";
        string skillText = string.Empty;

        long sumWeight = 0;
        float weightOne = 0;
        float weightTwo = 0;
        float weightThree = 0;
        float weightFour = 0;
        float weightFive = 0;

        // ガチャの確率算出
        foreach (Dictionary<string, object> gachaCard in ServerMstGachaCards)
        {
            Dictionary<string, object> cardMaster = Tools.Misc.recordSearch(ServerMstCards, "mst_card_id", (long)gachaCard["mst_card_id"]) as Dictionary<string, object>;

            sumWeight += (long)gachaCard["weight"];
            long rareLevel = (long)cardMaster["card_rarelity"];

            // A rarity outside 1–5 still adds to sumWeight, which lowers every shown percentage.
            if (rareLevel >= 1
                && rareLevel <= 5)
            {
                // Rarity 5 adds to weightOne (S), 4 to weightTwo (A), 3 to weightThree (B). With
                // weights S 3, A 17, B 80 and a sum of 100, S shows 3%.
                switch (rareLevel - 1)
                {
                case 0:
                    weightFive += (long)gachaCard["weight"];
                    break;
                case 1:
                    weightFour += (long)gachaCard["weight"];
                    break;
                case 2:
                    weightThree += (long)gachaCard["weight"];
                    break;
                case 3:
                    weightTwo += (long)gachaCard["weight"];
                    break;
                case 4:
                    weightOne += (long)gachaCard["weight"];
                    break;
                }
            }
        }

        List<object> copyMstGachaCards = new List<object>();

        foreach (Dictionary<string, object> gachaCard in ServerMstGachaCards)
        {
            copyMstGachaCards.Add(Tools.Misc.recordSearch(ServerMstCards,"mst_card_id", (long)gachaCard["mst_card_id"]));
        }

        // レアリティ、マスタIDでソート
        copyMstGachaCards.Sort(delegate (object a, object b)
            {
                Dictionary<string, object> mstCardOne = a as Dictionary<string, object>;
                Dictionary<string, object> mstCardTwo = b as Dictionary<string, object>;
                int res = (int)((long)mstCardTwo["card_rarelity"] - (long)mstCardOne["card_rarelity"]);
                if (res != 0) return res;
                return (int)((long)mstCardOne["mst_card_id"] - (long)mstCardTwo["mst_card_id"]);
            });

        // Width of the message that stands for all attributes. SetDetailText compares a group's
        // collected attribute width against it.
        int allAttribute = SumString(JsonManager.GetDictionary("GACHA_MSG_BYTE_CHECK_ATTRIBUTE_ALL")["jp"].ToString());

        // ガチャ情報の生成
        string beforeCardFile = string.Empty;
        long beforeCardFighter = 0;
        long beforeCardRarelity = 0;
        string beforeCardFighterName = string.Empty;
        string textRarelity = string.Empty;
        string skillName = string.Empty;
        string attributeAll = " ";
        string attributeAllLenCheck = " ";

        // Cards sharing a fighter and file name form one group. When the next card differs, the
        // previous group is emitted through SetDetailText; otherwise a "/" separates attributes
        // within the group.
        foreach (Dictionary<string, object> mstCard in copyMstGachaCards)
        {
            // 情報の取得
            Dictionary<string, object> cardData = Tools.Misc.recordSearch(ServerMstCards,"mst_card_id", (long)mstCard["mst_card_id"]) as Dictionary<string, object>;

            // Nothing is emitted before the first card, because no group exists yet.
            if (beforeCardFile != string.Empty)
            {
                // 前回と違うカードファイルならば、前回分を文章生成
                if ((long)cardData["mst_equip_fighter_id"] != beforeCardFighter || (string)cardData["card_file_name"] != beforeCardFile)
                {
                    skillText += SetDetailText(skillName, attributeAll, attributeAllLenCheck, beforeCardFighterName, allAttribute);
                    skillName = string.Empty;
                    attributeAll = " ";
                    attributeAllLenCheck = " ";
                }
                else {
                    attributeAll += "/";
                    attributeAllLenCheck += "/";
                }
            }

            // 前回と違うスキルレアリティの場合
            if ((long)cardData["card_rarelity"] != beforeCardRarelity)
            {
                long carRarelity = (long)cardData["card_rarelity"];
                if (carRarelity >= 1
                    && carRarelity <= 5)
                {
                    switch (carRarelity - 1)
                    {
                    case 0:
                        textRarelity = "D";
                        break;
                    case 1:
                        textRarelity = "C";
                        break;
                    case 2:
                        textRarelity = "B";
                        break;
                    case 3:
                        textRarelity = "A";
                        break;
                    case 4:
                        textRarelity = "S";
                        break;
                    }
                }

                skillText += "\n\n[fff100]" + string.Format(JsonManager.GetDictionary("GACHA_MSG_SKILL_RARELITY")["jp"].ToString(), textRarelity) + "[-]\n";
            }

            if ((long)cardData["mst_equip_fighter_id"] != beforeCardFighter || (string)cardData["card_file_name"] != beforeCardFile)
            {
                // The group name is the card name without its last three characters, so a
                // 10-character name keeps its first 7.
                skillName = ((string)cardData["card_name"]).Substring(0, ((string)cardData["card_name"]).Length - 3);
            }

            string localCardAttributeMain = string.Empty;
            long attributeMain = (long)cardData["card_attribute_main"];
            if (attributeMain >= 0
                && attributeMain <= 2)
            {
                switch (attributeMain)
                {
                case 0:
                    // Colour codes use NGUI's [rrggbb]…[-] markup, which UILabel renders as
                    // coloured text.
                    localCardAttributeMain = "[ff4e00]" + JsonManager.GetDictionary("GACHA_MSG_SKILL_RED")["jp"].ToString() + "[-]";
                    break;
                case 1:
                    localCardAttributeMain = "[40ff2f]" + JsonManager.GetDictionary("GACHA_MSG_SKILL_GREEN")["jp"].ToString() + "[-]";
                    break;
                case 2:
                    localCardAttributeMain = "[29c9ff]" + JsonManager.GetDictionary("GACHA_MSG_SKILL_BLUE")["jp"].ToString() + "[-]";
                    break;
                }
            }

            attributeAll += localCardAttributeMain;
            // Takes three characters from after the eight-character colour tag, so the width check
            // adds a fixed slice of the attribute name and not the markup.
            attributeAllLenCheck += localCardAttributeMain.Substring(8, 3);

            beforeCardFile = (string)cardData["card_file_name"];
            beforeCardFighter = (long)cardData["mst_equip_fighter_id"];
            beforeCardRarelity = (long)cardData["card_rarelity"];
            beforeCardFighterName = ViewCommon.GetSkillFighterName(cardData);
        }

        // 生成の終わり一覧
        skillText += SetDetailText(skillName, attributeAll, attributeAllLenCheck, beforeCardFighterName, allAttribute);

        // The attention line is added once per build, and the flag is cleared so the next build
        // starts fresh.
        if (mIsAllAttributeSkill)
        {
            skillList += "\n" + JsonManager.GetDictionary("GACHA_MSG_SKILL_LIST_ATTENTION")["jp"].ToString();
            mIsAllAttributeSkill = false;
        }
        skillList += skillText;

        mCardListDialogFrame.transform.FindChild("CommonWindow/TiltleBg/HeaderText").gameObject.GetComponent<UILabel>().text = JsonManager.GetDictionary("GACHA_MSG_GACHA_INFO")["jp"].ToString();
        mCardListDialogFrame.transform.FindChild("Tabs/TabFeature/Active/Label").gameObject.GetComponent<UILabel>().text = JsonManager.GetDictionary("GACHA_MSG_TAB_FEATURE")["jp"].ToString();
        mCardListDialogFrame.transform.FindChild("Tabs/TabFeature/Disabled/Label").gameObject.GetComponent<UILabel>().text = JsonManager.GetDictionary("GACHA_MSG_TAB_FEATURE")["jp"].ToString();
        mCardListDialogFrame.transform.FindChild("Tabs/TabAll/Active/Label").gameObject.GetComponent<UILabel>().text = JsonManager.GetDictionary("GACHA_MSG_TAB_ALL")["jp"].ToString();
        mCardListDialogFrame.transform.FindChild("Tabs/TabAll/Disabled/Label").gameObject.GetComponent<UILabel>().text = JsonManager.GetDictionary("GACHA_MSG_TAB_ALL")["jp"].ToString();
        // Percentages are weight over total × 100. The gauge build writes separate fields, so the
        // gauge tab and the normal tabs keep their own figures.
        if (! gauge) {
            mGachaWeightRareS = (weightOne / sumWeight) * 100f;
            mGachaWeightRareA = (weightTwo / sumWeight) * 100f;
            mGachaWeightRareB = (weightThree / sumWeight) * 100f;
        } else {
            mGaugeGachaWeightRareS = (weightOne / sumWeight) * 100f;
            mGaugeGachaWeightRareA = (weightTwo / sumWeight) * 100f;
            mGaugeGachaWeightRareB = (weightThree / sumWeight) * 100f;
        }

        return skillList;
    }

    /// <summary>
    /// Measures display width: SumString counts 2 for each wide character and 1 otherwise. For
    /// example, "ab" plus two wide characters gives 2 + 4 = 6.
    /// </summary>
    int SumString(string str)
    {
        int result = 0;
        foreach (char c in str)
        {
            if (IsChar2Byte(c))
            {
                result += 2;
            }
            else {
                result += 1;
            }
        }

        return result;
    }

    /// <summary>
    /// Characters below 0x81 and those in the three listed ranges count as narrow; every other
    /// character counts as wide.
    /// </summary>
    bool IsChar2Byte(char c)
    {
        return !((c >= 0x0000 && c < 0x0081) ||
          (c == 0x00f8f0) ||
          (c >= 0x00ff61 && c < 0x00ffa0) ||
          (c >= 0x00f8f1 && c < 0x00f8f4));
    }

    /// <summary>
    /// Byte length of the string in UTF-8 (code page 65001).
    /// </summary>
    static int LenB(string str)
    {
        int count = System.Text.Encoding.GetEncoding(65001).GetByteCount(str);
        return count;
    }

    /// <summary>
    /// Formats one group line: name, attributes, then the fighter name in parentheses. A line break
    /// goes before the attributes when name plus attribute width exceeds 40, and before the
    /// parentheses when the running width would. If the group covers every attribute, the
    /// attributes are left out and mIsAllAttributeSkill is set. Example: name width 30 + attribute
    /// width 12 = 42, so the attributes start on a new line.
    /// </summary>
    string SetDetailText(string skillName, string attributeAll, string attributeAllLenCheck, string beforeCardFighterName, int allAttribute)
    {
        string detailText = skillName;

        if (SumString(attributeAllLenCheck) == allAttribute) {
            mIsAllAttributeSkill = true;
            attributeAll = string.Empty;
            attributeAllLenCheck = string.Empty;
        }

        string tempText = skillName + attributeAllLenCheck;
        if (SumString(tempText) > GACHA_DETAIL_LINE_MAX)
        {
            detailText += "\n";
            // After a break, the width count restarts from the attributes alone.
            tempText = attributeAllLenCheck;
        }
        tempText += " (" + beforeCardFighterName + ")";
        detailText += attributeAll;

        if (SumString(tempText) > GACHA_DETAIL_LINE_MAX)
        {
            detailText += "\n";
        }
        detailText += " (" + beforeCardFighterName + ")\n";

        return detailText;
    }

    /// <summary>
    /// Writes the S, A and B percentages into the probability labels, from either the normal or the
    /// gauge fields. "0.###" keeps up to three decimals, so 3.33333 shows "3.333" and 5 shows "5".
    /// </summary>
    void SetGachaDetailProbability(bool gauge)
    {
        float RareS = 0.0f;
        float RareA = 0.0f;
        float RareB = 0.0f;
        if (!gauge)
        {
            RareS = mGachaWeightRareS;
            RareA = mGachaWeightRareA;
            RareB = mGachaWeightRareB;
        }
        else {
            RareS = mGaugeGachaWeightRareS;
            RareA = mGaugeGachaWeightRareA;
            RareB = mGaugeGachaWeightRareB;
        }
        JsonManager.Create("GachMessage.json", "message");

        mCardListDialogFrame.transform.FindChild("CommonWindow/CardProbability/S/CardProbabilityMessage01").gameObject.GetComponent<UILabel>().text = string.Format(JsonManager.GetDictionary("GACHA_MSG_SKILL_PROBABILITY")["jp"].ToString(), RareS.ToString("0.###"));
        mCardListDialogFrame.transform.FindChild("CommonWindow/CardProbability/A/CardProbabilityMessage02").gameObject.GetComponent<UILabel>().text = string.Format(JsonManager.GetDictionary("GACHA_MSG_SKILL_PROBABILITY")["jp"].ToString(), RareA.ToString("0.###"));
        mCardListDialogFrame.transform.FindChild("CommonWindow/CardProbability/B/CardProbabilityMessage03").gameObject.GetComponent<UILabel>().text = string.Format(JsonManager.GetDictionary("GACHA_MSG_SKILL_PROBABILITY")["jp"].ToString(), RareB.ToString("0.###"));
    }

    /// <summary>
    /// Asks the server for the cards of mGachaType. On success it builds the full text list into
    /// the All window, resets its scroll position and marks the list as loaded. It then waits each
    /// frame until the callback fires; after a failure the flag stays false, so the next open
    /// retries.
    /// </summary>
    private IEnumerator ShowGachaDetail()
    {
        Debug.Log("mGachaCardId : " + mGachaCardId);
        Debug.Log("mGachaType : " + mGachaType);
        bool end = false;
        StartCoroutine (NetSequence.instance.gachaGetMstGachaCards(mGachaType, delegate(bool success) {
            if (success) {
                string skillList = SetGachaDetailDialog(false);
                mCardListDialogFrame.transform.FindChild("WindowAll/ScrollView/ListAll/Label").gameObject.GetComponent<UILabel>().text = skillList;
                mCardListDialogFrame.transform.FindChild("WindowAll/ScrollView").GetComponent<UIScrollView>().ResetPosition();
                mLoadGachaList = true;
                end = true;
            }
            else {
                end = true;
            }
            return;
        },true));

        while (!end)
        {
            yield return null;
        }
    }

    /* ジェムガチャ */

    public void OnPushGemGachaButton_1()
    {
        if (mPressButton)
        {
            return;
        }
		mPressButton = true;
		AudioToolkitRequest.PlaySE ("CALLERO_SE_0001");
        setNowGachaType((long)2, CARD_AMOUNT_TYPE_01);
        SELECT_ANIMATION = (int)ANIMS.ANIM_01;
        GachaConfirmation();
    }

    public void OnPushGemGachaButton_5()
    {
        if (mPressButton)
        {
            return;
        }
		mPressButton = true;
		AudioToolkitRequest.PlaySE ("CALLERO_SE_0001");
        setNowGachaType((long)2, CARD_AMOUNT_TYPE_05);
        SELECT_ANIMATION = (int)ANIMS.ANIM_05;
        GachaConfirmation();
    }

    public void OnPushGemGachaButton_10()
    {
        if (mPressButton)
        {
            return;
        }
		mPressButton = true;
		AudioToolkitRequest.PlaySE ("CALLERO_SE_0001");
        setNowGachaType((long)2, CARD_AMOUNT_TYPE_10);
        SELECT_ANIMATION = (int)ANIMS.ANIM_10;
        GachaConfirmation();
    }

	/* キャンペーンガチャ */

	private IEnumerator CreateCampaignFrame()
	{
        UIButton ButtonNext = mButtonNextFrame.GetComponent<UIButton>();
		EventDelegate.Add(ButtonNext.onClick, new EventDelegate.Callback(OnPushButtonNext));
		UIButton ButtonBack = mButtonBackFrame.GetComponent<UIButton>();
		EventDelegate.Add(ButtonBack.onClick, new EventDelegate.Callback(OnPushButtonBack));

		GameObject GridFrame = mSelectGachFrame[0].transform.FindChild("Grid").gameObject;
		GridFrame.GetComponent<UIGrid>().repositionNow = true;

		List<object> MstGachaSchedule = (List<object>)Network.NetworkTask<Network.Gacha>.instance.getMstGachaSchedules() as List<object>;

		int i = 0;
		JsonManager.Create("GachMessage.json", "message");
		foreach (Dictionary<string, object> mstCampaignGacha in MstGachaSchedule)
		{
            if ((long)mstCampaignGacha["gacha_type"] >= DB_CAMPAINGN_GACHA_ID)
			{
				long GachaType = (long)mstCampaignGacha["gacha_type"];
				// The prefix groups gacha types: 120, 121 and 122 share page "12", and 130 opens
				// page "13". getGachaType later adds the button digit back.
				string GachaTypeName = GachaType.ToString().Substring(0,2);

				if (!mGachaTypeList.Contains(GachaTypeName))
				{
					mGachaTypeList.Add(GachaTypeName);

					// Called once per new page; besides picking the prefab, it updates mSubScene
					// and mMstGachaGaugeId.
					string prefabName = isGaugeGachaId () ? "Gacha/GaugeGacha" : "Gacha/CampaignGacha";

					GameObject CampaignGacha_Prefab = (GameObject)UnityEngine.Object.Instantiate(Resources.Load (prefabName));
					GameObject Childs = NGUITools.AddChild(GridFrame.transform.gameObject, CampaignGacha_Prefab);

					// Pages are named by index i, and the label lookups below find each page's
					// buttons through that name.
					Childs.name = i.ToString();
					Childs.transform.localPosition = GridFrame.transform.localPosition;
					Childs.transform.localRotation = GridFrame.transform.localRotation;
					Childs.transform.localScale = new Vector3(1, 1, 1);

					GameObject BannerPanel = Childs.transform.FindChild("BannerPanel").gameObject;
                    GameObject CampaignBannerPos = BannerPanel.transform.FindChild("BannerPos").gameObject;

                    // The banner panel stays hidden while it is filled; the layout loop at the end
                    // shows it again.
                    BannerPanel.GetComponent<UIPanel>().gameObject.SetActive(false);

                    string[] gachaImages = new string[0];
                    string[] mstCardIds = new string[0];
                    if (mstCampaignGacha.ContainsKey("gacha_image"))
                    {
                        gachaImages = ((string)mstCampaignGacha["gacha_image"]).Split(',');
                    }

                    if (mstCampaignGacha.ContainsKey("mst_card_id"))
                    {
                        mstCardIds = ((string)mstCampaignGacha["mst_card_id"]).Split(',');
                    }

                    // The banner count is set for each page, also to 0 for a page without images, so
                    // each loop uses its own page's count and rotation uses the last page's.
                    mCampaignBannerMax = gachaImages.Length;
                    for (int index = 0; index < mCampaignBannerMax; ++index)
                    {
                        GameObject GachaBannerTex_Prefab = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Gacha/GachaBannerTex"));
                        GachaBannerTex_Prefab.transform.parent = CampaignBannerPos.transform;
                        GachaBannerTex_Prefab.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
                        GachaBannerTex_Prefab.transform.localRotation = CampaignBannerPos.transform.localRotation;
                        GachaBannerTex_Prefab.transform.localScale = new Vector3(1, 1, 1);

                        StartCoroutine(setCampaingnBannerMaterial("Banner" + gachaImages[index], GachaBannerTex_Prefab));
                        NGUITools.Destroy(CampaignGacha_Prefab);

                        if (mstCardIds.Length > 0)
                        {
                            // Card ids are matched to images by position, so the nth id describes
                            // the nth banner.
                            Dictionary<string, object> mstCardStatus = getCardStatus(System.Convert.ToInt64(mstCardIds[index])) as Dictionary<string, object>;

                            Transform RotationSkillInfoSet = GachaBannerTex_Prefab.transform.FindChild("RotationSkillInfoSet");
                            RotationSkillInfoSet.FindChild("MaxLevel/MaxLevelVar").GetComponent<UILabel>().text = mstCardStatus["max_card_level"].ToString();
                            RotationSkillInfoSet.FindChild("Atk/AtkVar").GetComponent<UILabel>().text = mstCardStatus["card_attack"].ToString();
                            RotationSkillInfoSet.FindChild("Spirits/SpiritsVar").GetComponent<UILabel>().text = mstCardStatus["card_spirit"].ToString();
                            RotationSkillInfoSet.FindChild("Critical/CriticalVar").GetComponent<UILabel>().text = mstCardStatus["card_critical"].ToString();

                            RotationSkillInfoSet.FindChild("SkillInfoVar").GetComponent<UILabel>().text = mstCardStatus["card_explanation"].ToString();
                        }
                        else {
                            GachaBannerTex_Prefab.transform.FindChild("RotationSkillInfoSet").gameObject.SetActive(false);
                        }


                        // 一枚の場合は回転版を無効値
                        if (mCampaignBannerMax > 1)
                        {
                            // Banner dot buttons are named by 1-based position: index 0 uses
                            // BannerBotton01.
                            string BannerButton = "BannerBotton0" + (index + 1).ToString();

                            mCampaignRotationBanner.transform.FindChild(BannerButton).gameObject.SetActive(true);

                            // The first banner starts lit, matching mCampaignBannerNowIndex = 0.
                            mCampaignRotationBanner.transform.FindChild(BannerButton + "/SkillOn").gameObject.SetActive((index == 0) ? true : false);

                            UIButton BannerButtoff = mCampaignRotationBanner.transform.FindChild(BannerButton + "/SkillOff").gameObject.GetComponent<UIButton>();
                            EventDelegate.Add(BannerButtoff.onClick, new EventDelegate.Callback(CampaingnBannerButtonOFF));

                            mCampaignRotationBanner.GetComponent<UIGrid>().Reposition();
                        }
                    }

					UIButton ButtonCardList = Childs.transform.FindChild("ButtonCardList").gameObject.GetComponent<UIButton>();
					EventDelegate.Add(ButtonCardList.onClick, new EventDelegate.Callback(OnPushCampaignButtonCardList));
					UIButton CampaignGachaButton_1 = Childs.transform.FindChild("ButtonCampaign01").gameObject.GetComponent<UIButton>();
					EventDelegate.Add(CampaignGachaButton_1.onClick, new EventDelegate.Callback(OnPushCampaignGachaButton_1));
					UIButton CampaignGachaButton_5 = Childs.transform.FindChild("ButtonCampaign05").gameObject.GetComponent<UIButton>();
					EventDelegate.Add(CampaignGachaButton_5.onClick, new EventDelegate.Callback(OnPushCampaignGachaButton_5));
					UIButton CampaignGachaButton_10 = Childs.transform.FindChild("ButtonCampaign10").gameObject.GetComponent<UIButton>();
					EventDelegate.Add(CampaignGachaButton_10.onClick, new EventDelegate.Callback(OnPushCampaignGachaButton_10));

					UILabel ButtonCardListLabel = ButtonCardList.transform.FindChild("Label").GetComponent<UILabel>();
					ButtonCardListLabel.text = JsonManager.GetDictionary("GACHA_MSG_GACHA_INFO")["jp"].ToString();

					// The page was just named i, so these paths reach the buttons of the page
					// being built.
					UILabel ButtonCampaign01Label = GridFrame.transform.FindChild(i.ToString() + "/ButtonCampaign01/Label").GetComponent<UILabel>();
					ButtonCampaign01Label.text = JsonManager.GetDictionary("GACHA_MSG_CAMPAIGN_BUTTON")["jp"].ToString();

					// 持ちポイント
					setCampaignGachaText(GridFrame , i.ToString() + "/ButtonCampaign01", CARD_AMOUNT_TYPE_01);

					// 回数
					UILabel Label5 = GridFrame.transform.FindChild(i.ToString() + "/ButtonCampaign05/Label").GetComponent<UILabel>();
					Label5.text = JsonManager.GetDictionary("GACHA_MSG_GACHA5_TITLE")["jp"].ToString();
					setCampaignGachaText(GridFrame ,i.ToString() + "/ButtonCampaign05", CARD_AMOUNT_TYPE_05);

					UILabel ButtonCampaign05DescriptionVar01 = GridFrame.transform.FindChild(i.ToString() + "/ButtonCampaign05/DescriptionVar").GetComponent<UILabel>();
					string GoodValue01 = JsonManager.GetDictionary("GACHA_MSG_GEM_GOOD_VALUE")["jp"].ToString();
					ButtonCampaign05DescriptionVar01.text = string.Format(GoodValue01, 1);

					// 回数
					UILabel Label10 = GridFrame.transform.FindChild(i.ToString() + "/ButtonCampaign10/Label").GetComponent<UILabel>();
					Label10.text = JsonManager.GetDictionary("GACHA_MSG_GACHA10_TITLE")["jp"].ToString();
					setCampaignGachaText( GridFrame ,i.ToString() + "/ButtonCampaign10", CARD_AMOUNT_TYPE_10);

					UILabel ButtonCampaign10DescriptionVar05 = GridFrame.transform.FindChild(i.ToString() + "/ButtonCampaign10/DescriptionVar").GetComponent<UILabel>();
					string GoodValue10 = JsonManager.GetDictionary("GACHA_MSG_GEM_GOOD_VALUE")["jp"].ToString();
					ButtonCampaign10DescriptionVar05.text = string.Format(GoodValue10, 5);

					GridFrame.GetComponent<UIGrid>().Reposition();
					mSelectGachFrame[0].GetComponent<UIScrollView>().ResetPosition();

					i++;
				}
			}
		}

		// One page per prefix collected above.
		CAMPAINGN_PAGE_MAX = mGachaTypeList.Count;
		if (CAMPAINGN_PAGE_MAX <= 1)
		{
			mSelectGachFrame[0].GetComponent<UIScrollView>().enabled = false;
		}

		UIScrollBar ScrollBar = mScrollBarFrame.GetComponent<UIScrollBar>();
		ScrollBar.value = 0.0F;

		SetNextPageThreshold();

		//カードを横に並べる
		for (i = 0; i < CAMPAINGN_PAGE_MAX; i++)
		{
			Transform GridFram = mSelectGachFrame[0].transform.FindChild("Grid");
			foreach (Transform Grids in GridFram)
			{
				int index = 0;

				GameObject BannerPanel = Grids.transform.FindChild("BannerPanel").gameObject;
				BannerPanel.GetComponent<UIPanel>().gameObject.SetActive(true);
				Transform BannerPos = BannerPanel.transform.FindChild("BannerPos");

				foreach (Transform Banners in BannerPos)
				{
					Banners.localPosition = new Vector3(SPRIT_WIDTH * index++, 0.0f, 0.0f);
				}
			}
		}

		yield return null;
	}

	/// <summary>
	/// Rotates the campaign banners to the tapped dot. The index comes from the last character of
	/// the dot's parent name, so "BannerBotton03" gives 2. Taps during a rotation are ignored, and
	/// the timer reset delays the next automatic rotation by a full WAIT_TIME.
	/// </summary>
	public void CampaingnBannerButtonOFF()
	{
        if ( mRotationBannerSatate) {
            return;
        }

        mRotationBannerSatate = true;
		string name = UIButton.current.transform.parent.name.ToString ();
		int AllLen = name.Length;
		mCampaignBannerSelectButton = int.Parse( name.Substring ( AllLen -1, 1 ) ) -1;
		if (mCampaignBannerNowIndex == mCampaignBannerSelectButton) {
			return;
		}
		AudioToolkitRequest.PlaySE ("CALLERO_SE_0001");
        mCallBannerTimer = 0f;
        StartCoroutine(SelectCampaignBannerRotation());
	}

	/// <summary>
	/// Fills one campaign button's price and affordable count. It searches price_object_type 2 and
	/// card_amount, like the gem tab, and uses the gold amount.
	/// </summary>
	public void setCampaignGachaText(GameObject GridFrame, string TextPath, int GachCounts)
	{
		List<object> ServerMstGacha = (List<object>)Network.NetworkTask<Network.Gacha>.instance.getMstGacha() as List<object>;
		List<object> ServerMstGachaPriceObject = (List<object>)Tools.Misc.recordSearches((IList)ServerMstGacha, "price_object_type", 2L) as List<object>;
		Dictionary<string, object> ServerMstGachaBasePrice = (Dictionary<string, object>)Tools.Misc.recordSearch((IList)ServerMstGachaPriceObject, "card_amount", (long)GachCounts) as Dictionary<string, object>;

		UILabel ButtonLabelPriceVar = GridFrame.transform.FindChild(TextPath + "/PriceVar").GetComponent<UILabel>();
		string NoString = JsonManager.GetDictionary("GACHA_MSG_NO_1")["jp"].ToString();
		string IchiString = JsonManager.GetDictionary("GACHA_MSG_A_TIME")["jp"].ToString();
		ButtonLabelPriceVar.text = NoString + IchiString;

		UILabel ButtonLabelPriceVar2 = GridFrame.transform.FindChild(TextPath + "/PriceVar2").GetComponent<UILabel>();
		string CountString = JsonManager.GetDictionary("GACHA_MSG_COUNT")["jp"].ToString();
		ButtonLabelPriceVar2.text = ServerMstGachaBasePrice["price_object_amount"].ToString() + CountString;

		long NowGemPoint = Network.NetworkTask<Network.User>.instance.getGoldAmount();
		long NowTimes = NowGemPoint / (long)ServerMstGachaBasePrice["price_object_amount"];

		UILabel ButtonLabelTimesVar = GridFrame.transform.FindChild(TextPath + "/TimesVar").GetComponent<UILabel>();
		string AnotherTimeString = JsonManager.GetDictionary("GACHA_MSG_ANOTHER_TIME")["jp"].ToString();
		ButtonLabelTimesVar.text = string.Format(AnotherTimeString, NowTimes);
	}

	/// <summary>
	/// Rebuilds a campaign gacha_type from a page's prefix and a button digit: page prefix "13"
	/// with button 2 gives 132. Buttons use 0, 1 and 2 for 1, 5 and 10 draws, and the super rare
	/// button passes 3.
	/// </summary>
	public long getGachaType(int NowPage, int ButtonType)
	{
		return long.Parse( mGachaTypeList[ NowPage ].Substring( 0 , 2 ) + ButtonType.ToString() );
	}

	/// <summary>
	/// Opens the card list for the current campaign page. It first discards rows from any earlier
	/// page, then loads this page's single-draw gacha. The super rare tab is shown and wired only
	/// while a gauge gacha is live.
	/// </summary>
	public void OnPushCampaignButtonCardList()
	{
        if (mPageChangeStatus) {
            return;
        }

        if (mPressButton)
        {
            return;
        }
		mPressButton = true;
		AudioToolkitRequest.PlaySE ("CALLERO_SE_0001");

		int NowPageValue = GetCampaignBannerNowPage() + 1;
		UninitFeatureSkill();

		StartCoroutine(SetCardListDialog(false, mGaugeGachaStatus && isGaugeGachaId()) );

        if (mGaugeGachaStatus && isGaugeGachaId()) {
            mCardListDialogFrame.transform.FindChild("Tabs/TabSuperRare").gameObject.SetActive(true);

            UIButton TabSuperRareButton = mCardListDialogFrame.transform.FindChild("Tabs/TabSuperRare").gameObject.GetComponent<UIButton>();
            EventDelegate.Add(TabSuperRareButton.onClick, new EventDelegate.Callback(TabSuperRare));
        } else {
            mCardListDialogFrame.transform.FindChild("Tabs/TabSuperRare").gameObject.SetActive(false);
        }

        UIButton TabFeature = mCardListDialogFrame.transform.FindChild("Tabs/TabFeature").gameObject.GetComponent<UIButton>();
        EventDelegate.Add(TabFeature.onClick, new EventDelegate.Callback(TabFeatureSkill));
        UIButton TabAll = mCardListDialogFrame.transform.FindChild("Tabs/TabAll").gameObject.GetComponent<UIButton>();
        EventDelegate.Add(TabAll.onClick, new EventDelegate.Callback(TabAllSkill));

        UIButton CardListDialogClose = mDialogPanel.transform.FindChild("CardListDialog/ButtonClose").gameObject.GetComponent<UIButton>();
        EventDelegate.Add(CardListDialogClose.onClick, new EventDelegate.Callback(OnPushButtonCardListClose));

		oldPage = NowPageValue;
	}

	/// <summary>
	/// Starts a single draw of the current page's campaign gacha. Type and id are both the rebuilt
	/// gacha_type.
	/// </summary>
	public void OnPushCampaignGachaButton_1()
	{
        if (mPageChangeStatus) {
            return;
        }
        if (mPressButton)
        {
            return;
        }
		mPressButton = true;
		mGachaType = getGachaType(GetCampaignBannerNowPage(), 0);
		mGachaId = mGachaType;
		AudioToolkitRequest.PlaySE ("CALLERO_SE_0001");
		SELECT_ANIMATION = (int)ANIMS.ANIM_01;
		GachaConfirmation();
		Debug.Log("####### id, type : " + mGachaType);
	}

	public void OnPushCampaignGachaButton_5()
	{
        if (mPageChangeStatus) {
            return;
        }
        if (mPressButton)
        {
            return;
        }
		mPressButton = true;
		mGachaType = getGachaType(GetCampaignBannerNowPage(), 1);
		mGachaId = mGachaType;
		AudioToolkitRequest.PlaySE ("CALLERO_SE_0001");
		SELECT_ANIMATION = (int)ANIMS.ANIM_05;
		GachaConfirmation();
		Debug.Log("####### id, type : " + mGachaType);
	}

	public void OnPushCampaignGachaButton_10()
	{
        if (mPageChangeStatus) {
            return;
        }

        if (mPressButton)
        {
            return;
        }
		mPressButton = true;
		mGachaType = getGachaType(GetCampaignBannerNowPage(), 2);
		mGachaId = mGachaType;
		AudioToolkitRequest.PlaySE ("CALLERO_SE_0001");
		SELECT_ANIMATION = (int)ANIMS.ANIM_10;
		GachaConfirmation();
		Debug.Log("####### id, type: " + mGachaType);
	}

	/* 前後ボタン */
	public void OnPushButtonNext()
	{
		if (mPageChangeStatus || CAMPAINGN_PAGE_MAX <= 1) {
			return;
		}
		mPageChangeStatus = true;
		AudioToolkitRequest.PlaySE ("CALLERO_SE_0001");
		StartCoroutine(MovePageingValue(0.05f, true));
		UninitFeatureSkill();
	}

	public void FlickNextPage(float pageSpeed)
	{
		if (mPageChangeStatus || CAMPAINGN_PAGE_MAX <= 1) {
			return;
		}
		mPageChangeStatus = true;
		AudioToolkitRequest.PlaySE ("CALLERO_SE_0001");
		StartCoroutine(MovePageingValue(pageSpeed, true));
		UninitFeatureSkill();
	}

	public void OnPushButtonBack()
	{
		if (mPageChangeStatus || CAMPAINGN_PAGE_MAX <= 1) {
			return;
		}
		mPageChangeStatus = true;
		AudioToolkitRequest.PlaySE ("CALLERO_SE_0001");
		StartCoroutine(MovePageingValue(0.05f, false));
		UninitFeatureSkill();
	}

	public void FlickBackPage(float pageSpeed)
	{
		if (mPageChangeStatus || CAMPAINGN_PAGE_MAX <= 1) {
			return;
		}
		mPageChangeStatus = true;
		AudioToolkitRequest.PlaySE ("CALLERO_SE_0001");
		StartCoroutine(MovePageingValue(pageSpeed, false));
		UninitFeatureSkill();
	}

    /// <summary>
    /// The scroll bar runs from 0 to 1, with pages at multiples of 1/(N−1). The coroutine moves the
    /// bar by pageSpeed per frame toward the neighbouring page and snaps to it exactly. With 3
    /// pages, going forward from page 0 targets 0.5, which takes 10 frames at 0.05. Callers return
    /// early when CAMPAINGN_PAGE_MAX is 1 or less, which keeps N−1 positive.
    /// </summary>
    public IEnumerator MovePageingValue(float pageSpeed, bool stat = false)
	{
		float MoveAddValue = pageSpeed;

		float PageValue = 1.0F / ( CAMPAINGN_PAGE_MAX - 1 );
		UIScrollBar ScrollBar = mScrollBarFrame.GetComponent<UIScrollBar>();

		if (stat)
		{
			int nowPage = GetCampaignBannerNowPage() + 1;
			// On the last page the target stays at the end, so the loop ends after one step and
			// the bar snaps back.
			if (nowPage >= CAMPAINGN_PAGE_MAX - 1) {
				nowPage = CAMPAINGN_PAGE_MAX - 1;
			}
			float GoolValue = nowPage * PageValue;
			do
			{
				ScrollBar.value += MoveAddValue;
				yield return 0;
			} while (ScrollBar.value < GoolValue);

			ScrollBar.value = GoolValue;
		}
		else
		{
			int nowPage = GetCampaignBannerNowPage() - 1;
			if (nowPage <= 0) {
				nowPage = 0;
			}
			float GoolValue = nowPage * PageValue;
			do
			{
				ScrollBar.value -= MoveAddValue;
				yield return 0;
			} while (ScrollBar.value > GoolValue);

			ScrollBar.value = GoolValue;
		}
		// Paging input is released only after the bar has settled on a page.
		mPageChangeStatus = false;

		Debug.Log("Page Index : " + GetCampaignBannerNowPage());

		yield break;
	}

	/// <summary>
	/// Converts the scroll bar value to a page index by rounding. With 4 pages, a value of 0.4
	/// gives round(1.2) = 1. With no pages it returns 0.
	/// </summary>
	public int GetCampaignBannerNowPage()
	{
		if (CAMPAINGN_PAGE_MAX <= 0)
		{
			return 0;
		}

		UIScrollBar ScrollBar = mScrollBarFrame.GetComponent<UIScrollBar>();
		float NowPageValue = Mathf.Round(ScrollBar.value * (CAMPAINGN_PAGE_MAX - 1));

		return ((int)NowPageValue);
	}

	/* シーン切り替え機能 */

	public void CreateTabsFrame()
	{
		JsonManager.Create("GachMessage.json", "message");

		UILabel ButtonFriendActiveLabel = mSelectTabsFrame[2].transform.FindChild("Active/Label").GetComponent<UILabel>();
		UILabel ButtonFriendDisabledLabel = mSelectTabsFrame[2].transform.FindChild("Disabled/Label").GetComponent<UILabel>();
		ButtonFriendActiveLabel.text = JsonManager.GetDictionary("GACHA_MSG_FRIEND_TAITLE")["jp"].ToString();
		ButtonFriendDisabledLabel.text = JsonManager.GetDictionary("GACHA_MSG_FRIEND_TAITLE")["jp"].ToString();

		UILabel ButtonGemActiveLabel = mSelectTabsFrame[1].transform.FindChild("Active/Label").GetComponent<UILabel>();
		UILabel ButtonGemDisabledLabel = mSelectTabsFrame[1].transform.FindChild("Disabled/Label").GetComponent<UILabel>();
		ButtonGemActiveLabel.text = JsonManager.GetDictionary("GACHA_MSG_GEM_TAITLE")["jp"].ToString();
		ButtonGemDisabledLabel.text = JsonManager.GetDictionary("GACHA_MSG_GEM_TAITLE")["jp"].ToString();

		UILabel ButtonCampaignActiveLabel = mSelectTabsFrame[0].transform.FindChild("Active/Label").GetComponent<UILabel>();
		UILabel ButtonCampaignDisabledLabel = mSelectTabsFrame[0].transform.FindChild("Disabled/Label").GetComponent<UILabel>();
		ButtonCampaignActiveLabel.text = JsonManager.GetDictionary("GACHA_MSG_CAMPAIGN_TAITLE")["jp"].ToString();
		ButtonCampaignDisabledLabel.text = JsonManager.GetDictionary("GACHA_MSG_CAMPAIGN_TAITLE")["jp"].ToString();

		MenuGachaGachaSceneData.mBeforeScene = MenuGachaGachaSceneData.BeforeScene.TAB_GEM;
	}

	/// <summary>
	/// Switches to the campaign tab and drops card list rows built for the previous tab.
	/// </summary>
	public void OnPushCampaignTab()
	{
		AudioToolkitRequest.PlaySE ("CALLERO_SE_0070");
		SetTabStatus(TABS.TAB_CAMPAINGN);
		UninitFeatureSkill();
	}

	public void OnPushGemTab()
	{
		AudioToolkitRequest.PlaySE ("CALLERO_SE_0070");
		SetTabStatus(TABS.TAB_GEM);
		UninitFeatureSkill();
	}

	public void OnPushFriendTab()
	{
		AudioToolkitRequest.PlaySE ("CALLERO_SE_0070");
		SetTabStatus(TABS.TAB_FRIEND);
		UninitFeatureSkill();
	}

	/// <summary>
	/// Records the selected tab and derives mSubScene from it. The campaign tab becomes GAUGE only
	/// while a gauge period is live and a schedule carries a gauge id.
	/// </summary>
	private void SetTabStatus(TABS tab)
	{
		mSelectTab = tab;
		switch (mSelectTab)
		{
		case TABS.TAB_CAMPAINGN:
			mSubScene = mGaugeGachaStatus ? (isGaugeGachaId() ? SubScene.GAUGE : SubScene.CAMPAINGN) : SubScene.CAMPAINGN;
			break;
		case TABS.TAB_GEM:
			mSubScene = SubScene.GEM;
			break;
		case TABS.TAB_FRIEND:
			mSubScene = SubScene.FRIEND;
			break;
		}

		TopMenuHeader.CheckHint();
	}

	/* Set Banner & Banner Rotation */

	public IEnumerator SetGemBanner()
	{
		Dictionary<string, object> selectedMstGachaSchedule = new Dictionary<string, object>();

		string[] gachaImages = new string[0];
		string[] mstCardIds = new string[0];

		GameObject GemBannerPos = mSelectGachFrame[1].transform.FindChild("Button/BannerPanel/BannerPos").gameObject;
		selectedMstGachaSchedule = Tools.Misc.recordSearch((IList)mMstGachaSchedule, "gacha_type", 3L) as Dictionary<string, object>;

		if (selectedMstGachaSchedule.ContainsKey("gacha_image")) {
			gachaImages = ((string)selectedMstGachaSchedule["gacha_image"]).Split(',');
			mGemBannerMax = gachaImages.Length;
		}

		if (selectedMstGachaSchedule.ContainsKey("mst_card_id")) {
			mstCardIds = ((string)selectedMstGachaSchedule["mst_card_id"]).Split(',');
		}

		for (int index = 0; index < mGemBannerMax; ++index)
		{
			// Banner生成
            GameObject GemGacha_Prefab = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Gacha/GachaBannerTex"));

			GemGacha_Prefab.name = index.ToString();
			GemGacha_Prefab.transform.parent = GemBannerPos.transform;
			GemGacha_Prefab.transform.localPosition = new Vector3(0.0f + (SPRIT_WIDTH * index), 0.0f, 0.0f);
			GemGacha_Prefab.transform.localScale = new Vector3(1, 1, 1);
			GemGacha_Prefab.transform.localRotation = GemBannerPos.transform.localRotation;

			StartCoroutine(setCampaingnBannerMaterial("Banner" + gachaImages[index],GemGacha_Prefab));

            if (mstCardIds.Length > 0)
            {
                Dictionary<string, object> mstCardStatus = getCardStatus (System.Convert.ToInt64(mstCardIds[index])) as Dictionary<string, object>;

                Transform RotationSkillInfoSet = GemGacha_Prefab.transform.FindChild("RotationSkillInfoSet");
                RotationSkillInfoSet.FindChild("MaxLevel/MaxLevelVar").GetComponent<UILabel>().text = mstCardStatus["max_card_level"].ToString();
                RotationSkillInfoSet.FindChild("Atk/AtkVar").GetComponent<UILabel>().text = mstCardStatus["card_attack"].ToString();
                RotationSkillInfoSet.FindChild("Spirits/SpiritsVar").GetComponent<UILabel>().text = mstCardStatus["card_spirit"].ToString();
                RotationSkillInfoSet.FindChild("Critical/CriticalVar").GetComponent<UILabel>().text = mstCardStatus["card_critical"].ToString();

                RotationSkillInfoSet.FindChild("SkillInfoVar").GetComponent<UILabel>().text = mstCardStatus["card_explanation"].ToString();
            }
            else {
                GemGacha_Prefab.transform.FindChild("RotationSkillInfoSet").gameObject.SetActive(false);
            }

			// 一枚の場合は回転版を無効値
			if (mGemBannerMax > 1)
			{
				string BannerButton = "BannerBotton0" + (index + 1).ToString();

				mGemRotationBanner.transform.FindChild(BannerButton).gameObject.SetActive(true);

				mGemRotationBanner.transform.FindChild( BannerButton + "/SkillOn" ).gameObject.SetActive( ( index == 0 )? true : false );

				UIButton GemBannerButtoff = mGemRotationBanner.transform.FindChild(BannerButton + "/SkillOff").gameObject.GetComponent<UIButton>();
				EventDelegate.Add(GemBannerButtoff.onClick, new EventDelegate.Callback(GemBannerButtonOFF));
			}
		}

		yield break;
	}

    /// <summary>
    /// Computes the banner stat panel for one card. Max level is the first row after recordSort
    /// orders the card's level rows by card_level. Attack sums level gains up to that level plus
    /// all grade gains. Cost adds the grade-1 row and subtracts the others. Critical is formatted
    /// as a percentage string. Limit-grade bonuses are not applied here, unlike the list rows.
    /// </summary>
    private IDictionary getCardStatus(long mstCardId)
    {
        // 初期化
        Dictionary<string, object> retDic =  new Dictionary<string, object>{
            { "max_card_level", 0},
            { "card_attack", 0},
            { "card_spirit", 0},
            { "card_critical", string.Empty},
            { "card_explanation", string.Empty},
        };

        List<object> mstCards = (List<object>)Network.NetworkTask<Network.Card>.instance.getMstCards () as List<object>;
        List<object> mstCardLevels = (List<object>)Network.NetworkTask<Network.Card>.instance.getMstCardLevels() as List<object>;
        List<object> mstCardLevelGains = (List<object>)Network.NetworkTask<Network.Card>.instance.getMstCardLevelGains() as List<object>;
        List<object> mstCardGrades = (List<object>)Network.NetworkTask<Network.Card>.instance.getMstCardGrades () as List<object>;

        // マスタ元データ
        Dictionary<string, object> mstCard = (Dictionary<string, object>)Tools.Misc.recordSearch((IList)mstCards, "mst_card_id", mstCardId) as Dictionary<string, object>;

        // 最大レベルの取得
        List<object> levelList =(List<object>)Tools.Misc.recordSearches ((IList)mstCardLevels, "mst_card_level_id", (long)mstCard [ "mst_card_level_id" ]) as List<object>;
        Tools.Misc.recordSort((IList)levelList, "card_level", true);
        Dictionary<string, object> mstCardLevelOne = levelList[0] as Dictionary<string, object>;

        retDic ["max_card_level"] = mstCardLevelOne["card_level"];
        retDic ["card_explanation"] = mstCard ["card_explanation"];

        // 指定レベルまで獲得する攻撃力の取得
        var mstCardLevelGainsList =(List<object>) Tools.Misc.recordSearches((IList)mstCardLevelGains, "mst_card_level_gain_id", (long)mstCard["mst_card_level_gain_id"]) as List<object>;
        long levelGainsAttack = 0;
        foreach(Dictionary<string , object> mstCardLevelGain in mstCardLevelGainsList) {
            // Every level-gain row at or below the max level is summed, regardless of row order.
            if ((long)mstCardLevelGain["card_level"] <= (long)retDic ["max_card_level"]) {
                levelGainsAttack += (long)mstCardLevelGain["gain_card_attack"];
            }
        }

        // レア度で獲得する攻撃力の取得
        var mstCardGradesList = (List<object>) Tools.Misc.recordSearches((IList)mstCardGrades, "mst_card_grade_id", (long)mstCard["mst_card_grade_id"]) as List<object>;
        long gradeGainCardAttack = 0;
        long gradeGainCardCost = 0;
        long gradeGainCardCritical = 0;
        foreach(Dictionary<string , object> mstCardGradesSearch in mstCardGradesList) {
            gradeGainCardAttack += (long)mstCardGradesSearch["gain_card_attack"];

            // With grade rows 1, 2, 3 costing 10, 2 and 1, the spirit cost is 10 − 2 − 1 = 7.
            if ((long)mstCardGradesSearch["card_grade"] == 1) // 1の場合加算
            {
                gradeGainCardCost += (long)mstCardGradesSearch["gain_card_cost"];
            } else {
                gradeGainCardCost -= (long)mstCardGradesSearch["gain_card_cost"];
            }

            gradeGainCardCritical += (long)mstCardGradesSearch["gain_card_critical"];
        }

        retDic ["card_attack"] = (levelGainsAttack + gradeGainCardAttack);
        retDic ["card_spirit"] = gradeGainCardCost;
        retDic["card_critical"] = (gradeGainCardCritical / (float)CRTICAL_PERCENTAGE * DB_CAMPAINGN_GACHA_ID).ToString() + "%";

        return retDic;
    }

	private void GemRotationBannerButtonON()
	{
	}

	/// <summary>
	/// Rotates the gem banners to the tapped dot, reading the dot index from the last character of
	/// the parent name, as the campaign version does.
	/// </summary>
	private void GemBannerButtonOFF()
	{
        if (mRotationBannerSatate) {
            return;
        }

        mRotationBannerSatate = true;
		string name = UIButton.current.transform.parent.name.ToString ();
		int AllLen = name.Length;
		mGemBannerSelectButton = int.Parse( name.Substring ( AllLen -1, 1 ) ) -1;
		if (mGemBannerNowIndex == mGemBannerSelectButton) {
			return;
		}
		AudioToolkitRequest.PlaySE ("CALLERO_SE_0001");
        mCallBannerTimer = 0f;

        StartCoroutine(SelectGemBannerRotation());
	}

	//Banner処理
	private IEnumerator Download(string url, int version, string assetName, GameObject frameObject)
	{
		AssetBundleLoader assetBundleLoader = new AssetBundleLoader();
		yield return StartCoroutine(assetBundleLoader.LoadBundle<GameObject>(url, version, assetName));

		if (assetBundleLoader.Obj != null)
		{
			GameObject Instantiate = UnityEngine.Object.Instantiate(assetBundleLoader.Obj, new Vector3(1.0f, 1.0f, 1.0f), Quaternion.identity) as GameObject;
			if (Instantiate != null)
			{
				Instantiate.transform.parent = frameObject.transform;
				Instantiate.transform.localPosition = new Vector3(0, 0, 0);
				Instantiate.transform.localScale = new Vector3(1, 1, 1);
				yield break;
			}
		}
	}

	//Banner回転
	public IEnumerator SelectGemBannerRotation()
	{
		int BannerIndex = 0;
		if (mGemBannerSelectButton >= mGemBannerNowIndex)
		{
			BannerIndex = mGemBannerSelectButton - mGemBannerNowIndex;
		}
		else
		{
			BannerIndex = mGemBannerSelectButton + mGemBannerMax - mGemBannerNowIndex;
		}

		for (int index = 0; index < BannerIndex; index++)
		{
			yield return StartCoroutine(UpDateGemBannerRotation(BANNER_SPEED * 2, false));
		}

		LightingSelectButton(mGemRotationBanner, mGemBannerSelectButton, mGemBannerMax);

		yield return null;
	}

	/// <summary>
	/// Moves every gem banner left by BannerSpeed each frame until one reaches −512. Then all
	/// banners snap to the nearest multiple of 512, any at −512 or below jumps to the end at 512 ×
	/// (max − 1), and the front index advances modulo the banner count. With 3 banners at 0, 512
	/// and 1024, one slide ends at 1024, 0 and 512.
	/// </summary>
	public IEnumerator UpDateGemBannerRotation(float BannerSpeed = BANNER_SPEED, bool Light = true)
	{
		//Posの取得
		GameObject BannerPos = mSelectGachFrame[1].transform.FindChild("Button/BannerPanel/BannerPos").gameObject;
		// 移動位置更新
		Vector3 LocalPos = new Vector3(0.0f, 0.0f, 0.0f);

		for (; ; )
		{
			foreach (Transform childs in BannerPos.transform)
			{

				LocalPos = childs.localPosition;

				LocalPos.x -= BannerSpeed;

				childs.localPosition = new Vector3(LocalPos.x, LocalPos.y, LocalPos.z);

				// The check runs while the children are being moved, so the ones after it were not
				// moved this frame. The rounding realigns them, for example a banner at 2 rounds
				// to 0.
				if (LocalPos.x <= -(SPRIT_WIDTH))
				{
					//alpha値がやばいので再設定
					foreach (Transform childs2 in BannerPos.transform)
					{
						Vector3 tempVector = childs2.localPosition;
						float ExtraPos = Mathf.Round(tempVector.x / SPRIT_WIDTH) * SPRIT_WIDTH;
						if (ExtraPos <= -(SPRIT_WIDTH))
						{
							ExtraPos = SPRIT_WIDTH * (mGemBannerMax - 1);
						}
						Debug.Log("Round: " + Mathf.Round(childs2.localPosition.x / SPRIT_WIDTH) + "     ExtraPos: " + ExtraPos);
						childs2.localPosition = new Vector3(ExtraPos, 0.0f, 0.0f);
					}


					//BannerNumの更新
					mGemBannerNowIndex++;
					// The modulo keeps the front index between 0 and mGemBannerMax − 1.
					mGemBannerNowIndex %= mGemBannerMax;

					if (Light)
					{
						LightingSelectButton(mGemRotationBanner, mGemBannerNowIndex, mGemBannerMax);
					}

					yield break;
				}
			}
			yield return 0;
		}
	}

	//Campaingn banner
	public IEnumerator SelectCampaignBannerRotation()
	{

		int BannerIndex = 0;
		if (mCampaignBannerSelectButton >= mCampaignBannerNowIndex)
		{
			BannerIndex = mCampaignBannerSelectButton - mCampaignBannerNowIndex;
		}
		else
		{
			BannerIndex = mCampaignBannerSelectButton + mCampaignBannerMax - mCampaignBannerNowIndex;
		}

		for (int index = 0; index < BannerIndex; index++)
		{
			yield return StartCoroutine(UpDateCampaingnBannerRotation(BANNER_SPEED * 2, false));
		}

		LightingSelectButton(mCampaignRotationBanner, mCampaignBannerSelectButton, mCampaignBannerMax);
        mRotationBannerSatate = false;

        yield return null;
	}

	/// <summary>
	/// Same slide-and-wrap as UpDateGemBannerRotation, applied only to the banners of the campaign
	/// grid child named "0". The wrap position uses mCampaignBannerMax, the banner count of the
	/// last page built.
	/// </summary>
	public IEnumerator UpDateCampaingnBannerRotation( float BannerSpeed = BANNER_SPEED, bool Light = true)
	{

		//Posの取得
		Transform GridFrame = mSelectGachFrame[0].transform.FindChild("Grid");
		Transform BannerPos = GridFrame.FindChild("0/BannerPanel/BannerPos");
		// 移動位置更新
		Vector3 LocalPos = new Vector3(0.0f, 0.0f, 0.0f);

		for (; ; )
		{

			foreach (Transform childs in BannerPos)
			{

				LocalPos = childs.localPosition;

				LocalPos.x -= BannerSpeed;

				childs.localPosition = new Vector3(LocalPos.x, LocalPos.y, LocalPos.z);

				if (LocalPos.x <= -(SPRIT_WIDTH))
				{
					//alpha値がやばいので再設定
					foreach (Transform childs2 in BannerPos)
					{
						Vector3 tempVector = childs2.localPosition;
						float ExtraPos = Mathf.Round(tempVector.x / SPRIT_WIDTH) * SPRIT_WIDTH;
						if (ExtraPos <= -(SPRIT_WIDTH))
						{
							ExtraPos = SPRIT_WIDTH * (mCampaignBannerMax - 1);
						}

						childs2.localPosition = new Vector3(ExtraPos, 0.0f, 0.0f);
					}


					//BannerNumの更新
					mCampaignBannerNowIndex++;
					mCampaignBannerNowIndex %= mCampaignBannerMax;

					if (Light)
					{
						LightingSelectButton(mCampaignRotationBanner, mCampaignBannerNowIndex, mCampaignBannerMax);
					}

					yield break;
				}
			}
			yield return 0;
		}
	}

	/// <summary>
	/// Lights the dot at SelectIndex and dims the rest for the first BannerMax dots, then clears
	/// the rotation lock. Every rotation that lights the dots therefore releases banner taps.
	/// </summary>
	public void LightingSelectButton(GameObject RotationBanner, int SelectIndex, int BannerMax)
	{
		for (int index = 0; index < BannerMax; ++index)
		{
			string tempVar = "BannerBotton0" + (index + 1).ToString();

			Transform BannerButtons = RotationBanner.transform.FindChild(tempVar);

			if (index == SelectIndex)
			{
				BannerButtons.FindChild("SkillOff").gameObject.SetActive(false);
				BannerButtons.FindChild("SkillOn").gameObject.SetActive(true);
			}
			else
			{
				BannerButtons.FindChild("SkillOff").gameObject.SetActive(true);
				BannerButtons.FindChild("SkillOn").gameObject.SetActive(false);
			}
		}
        mRotationBannerSatate = false;
	}

    /// <summary>
    /// Builds the banner URL as the development base URL plus bannerPath plus the banner name, asks
    /// SceneResources for its version, and starts the material load without waiting. Banners
    /// therefore fill in after the layout is built.
    /// </summary>
    public IEnumerator setCampaingnBannerMaterial(string prefabName, GameObject BannerTex)
    {
        string BattleCharacterPath = mSceneResources.BattoleAssetInfo["bannerPath"].ToString();
        string Extension = mSceneResources.BattoleAssetInfo["extension"].ToString();

		string url = mDevelopURL[mSceneResources.mDevelopIndex] + BattleCharacterPath + prefabName;
		int version = mSceneResources.checkAssetVersion(url);

        StartCoroutine(ViewCommonMono.instance.LoadAssetBundleMaterial(url + Extension, version, prefabName, BannerTex));

        yield return null;
    }

    /// <summary>
    /// Fetches a banner list by name. When one arrives, it sets the page count to its length and
    /// builds the campaign pages. A null list leaves everything unchanged.
    /// </summary>
    public IEnumerator setCampaingnBannerList(string bannerName)
	{
		IEnumerator coroutine = ViewCommonMono.instance.GetBanner(bannerName);

		yield return StartCoroutine(coroutine);

		mCampaingnBannerList = coroutine.Current as List<Dictionary<string, object>>;

		if (mCampaingnBannerList == null)
		{
			yield break;
		}
		CAMPAINGN_PAGE_MAX = mCampaingnBannerList.Count;
		StartCoroutine(CreateCampaignFrame());

		yield return null;
	}

	/// <summary>
	/// Reports whether a gacha event is running, and hides the campaign scroll view when none is.
	/// </summary>
	private bool isCampaingn()
	{
		bool flag = MenuButtons.isGachaEvent();
		if (!flag) 
		{
			mGachaMenuFrame.transform.FindChild ("CampaignScrollView").gameObject.SetActive (false);
		}
		return flag;
	}

	/// <summary>
	/// Shows or hides the top and bottom anchors. On non-friend tabs it also switches the
	/// background: the gauge background for a gauge draw, the gem background otherwise.
	/// </summary>
	public void SetAnchorStatus(bool status)
	{
		mTopAnchorFrame.SetActive(status);
		mBottomAnchorFrame.SetActive(status);

		if (mSelectTab != TABS.TAB_FRIEND)
		{
            GameObject UIRoot =GameObject.Find("UI Root");
            if (SELECT_ANIMATION == (int)ANIMS.ANIM_GAUGE) {
                UIRoot.transform.FindChild ("StandardBg").gameObject.SetActive (false);
                UIRoot.transform.FindChild ("StandardBgGem").gameObject.SetActive (false);
                UIRoot.transform.FindChild ("GaugeGachaBG").gameObject.SetActive (true);
            } else {
                UIRoot.transform.FindChild ("StandardBg").gameObject.SetActive (false);
                UIRoot.transform.FindChild ("StandardBgGem").gameObject.SetActive (true);
                UIRoot.transform.FindChild ("GaugeGachaBG").gameObject.SetActive (false);
            }
		}
	}

	/// <summary>
	/// Ends the result screen by reloading the gacha scene, which rebuilds every tab from fresh
	/// data. The tab saved in GachaConfirmation decides which tab opens, and the prefab info for
	/// result icons is cleared first.
	/// </summary>
	public void onPressButtonGachOk()
	{
		if (mPressButton)
		{
			return;
		}
		mPressButton = true;
		AudioToolkitRequest.PlaySE ("CALLERO_SE_0001");

		mPrefabInfo.Clear ();
		mSceneResources.ChangeScene("GachaGacha");

	}

	/// <summary>
	/// Checks that the user can pay (gauge draws skip this) and shows the price in an OK/Cancel
	/// dialog. On OK, a gauge draw resets the stored points, restores the normal buttons and
	/// re-arms the full-gauge dialog; the current tab is saved for the reload, and the draw
	/// animation starts. On Cancel, the selected gacha is cleared.
	/// </summary>
	public void GachaConfirmation()
	{
		// When checkGachaPoint fails it has already shown its own shortage dialog. mPressButton
		// stays set until that dialog closes.
		if (SELECT_ANIMATION != 3 && !checkGachaPoint()) {
			return;
		}

		int[] GachCountsArr = new int[] { CARD_AMOUNT_TYPE_01, CARD_AMOUNT_TYPE_05, CARD_AMOUNT_TYPE_10, CARD_AMOUNT_TYPE_GAUGE };
		// SELECT_ANIMATION picks the card count, so ANIM_10 gives 10 and ANIM_GAUGE gives 1.
		long GachCounts = GachCountsArr[SELECT_ANIMATION];

		List<object> ServerMstGacha = (List<object>)Network.NetworkTask<Network.Gacha>.instance.getMstGacha() as List<object>;
		Dictionary<string, object> ServerGachaInfo = (Dictionary<string, object>)Tools.Misc.recordSearch((IList)ServerMstGacha, "mst_gacha_id", mGachaId) as Dictionary<string, object>;

		JsonManager.Create("GachMessage.json", "message");

		// The message depends on the tab, and a gauge draw overrides it; each message formats the
		// price into {0}.
		string InformationMessage = mSelectTab != TABS.TAB_FRIEND ? "GACHA_DIALOG_MSG_GEM_01" : "GACHA_DIALOG_MSG_FRIEND_01";
		if (SELECT_ANIMATION == (int)ANIMS.ANIM_GAUGE) {
			InformationMessage = "GACHA_DIALOG_MSG_GAUGE_01";
		}

		string InformationTitle = JsonManager.GetDictionary("GACHA_DIALOG_MSG_TITLE")["jp"].ToString();
		string InformationText = string.Format(JsonManager.GetDictionary(InformationMessage)["jp"].ToString(), ServerGachaInfo["price_object_amount"].ToString());

		// The lock is released before the dialog opens, so the dialog's buttons are not blocked.
		// Cancel releases it again.
		mPressButton = false;
		ViewCommonMono.instance.CreateCommonOkCancelDialog(InformationTitle, InformationText, delegate(ViewCommonMono.ButtonResultId buttonId)
			{
				if (buttonId == ViewCommonMono.ButtonResultId.ok)
				{
                    if (SELECT_ANIMATION == (int)ANIMS.ANIM_GAUGE) {
                        // Zeroing both points makes the next SetGachaGaugePoint take the equal
                        // branch and read the fresh server value.
                        mSceneResources.GaugeGachaBasePoint = mSceneResources.GaugeGachaPoint = 0;

						StartCoroutine(SetGaugeGachaMaxAnim ("OFF"));
						SaveData.instance.write ("GaugeGachaMaxAnim", false);
						SaveData.instance.save();
                    }

					// Saves the tab so the scene reload after the result opens on the same tab.
					MenuGachaGachaSceneData.mBeforeScene = (MenuGachaGachaSceneData.BeforeScene)mSelectTab;
					StartCoroutine(SetClickGachaAnim(GachCounts));
				}
				else if (buttonId == ViewCommonMono.ButtonResultId.cancel)
				{
					mGachaId = 0;
					mGachaType = 0;

					mPressButton = false;
				}
				return;
			}, ViewCommonMono.DIALOG_TYPE.DialogOn);
    }

    /// <summary>
    /// Shows an OK/Cancel dialog with fixed literal texts. On OK it starts the draw animation for
    /// the current SELECT_ANIMATION without a point check or price lookup.
    /// </summary>
    public void GachaConfirmationIcon()
    {

        JsonManager.Create("GachMessage.json", "message");

        ViewCommonMono.instance.CreateCommonOkCancelDialog("Title", "Ich000", "Message1", "Message2", delegate (ViewCommonMono.ButtonResultId buttonId) {
            if (buttonId == ViewCommonMono.ButtonResultId.ok)
            {
                int[] GachCountsArr = new int[] { CARD_AMOUNT_TYPE_01, CARD_AMOUNT_TYPE_05, CARD_AMOUNT_TYPE_10, CARD_AMOUNT_TYPE_GAUGE };
                long GachCounts = GachCountsArr[SELECT_ANIMATION];
                StartCoroutine(SetClickGachaAnim(GachCounts));
            }
            else if (buttonId == ViewCommonMono.ButtonResultId.cancel)
            {
                mPressButton = false;
            }
            return;
        });
    }

    /// <summary>
    /// Hides the menu and anchors, shows the animation frame for SELECT_ANIMATION and wires its tap
    /// area, then runs the lottery. A gauge draw uses GaugeGachaSchedulesAdvance, and any other
    /// draw uses GachaSchedulesAdvance. The card list arrives as the iterator's last yielded value.
    /// An achievement check follows, using the owned card count.
    /// </summary>
    public IEnumerator SetClickGachaAnim(long CardAmount)
	{
		SetAnchorStatus(false);

		mGachaMenuFrame.SetActive(false);
		mGachaAnimFrame[SELECT_ANIMATION].SetActive(true);
		UIButton TouchColl = mGachaAnimFrame[SELECT_ANIMATION].transform.FindChild("GacyaTouch/TouchColl").gameObject.GetComponent<UIButton>();
		EventDelegate.Add(TouchColl.onClick, new EventDelegate.Callback(OnPushTouchCollision));

		// GachaType設定
		long gachaType = mSelectTab == TABS.TAB_FRIEND ? (long)1 : (long)2;

		// ガチャカードデータを取得
		IDictionary thisGachaSchedule = Tools.Misc.recordSearch((IList)mMstGachaSchedule, "mst_gacha_id", mGachaId);


		// ガチャ情報を取得
		IEnumerator<List<GachaGiftInfoEX>> coroutine = SELECT_ANIMATION == (int)ANIMS.ANIM_GAUGE ? GaugeGachaSchedulesAdvance (mGiftInfo) : GachaSchedulesAdvance(mGiftInfo);

		// Waits for the whole lottery iterator. Its final yield is the card list, read back
		// through Current.
		yield return StartCoroutine(coroutine);
		mGiftInfo = coroutine.Current;

		//アチーブメント追加
		List<object> ServerCards = (List<object>)Network.NetworkTask<Network.Card>.instance.getCards() as List<object>;

		SingletonMonoBehaviour<GooglePlayGameServiceManagerCommon>.instance.CheckGoogleAcheivementSkill(ServerCards.Count);

		// 値を初期化
		mGachaType = 0;
		mGachaId = 0;

	}

	/// <summary>
	/// Tapping the animation reveals the drawn cards.
	/// </summary>
	public void OnPushTouchCollision()
	{
		AudioToolkitRequest.PlaySE ("CALLERO_SE_0046");
		StartCoroutine(GachaAdvance());
	}

	/// <summary>
	/// Fills the reveal cards. Single and gauge draws use SkillCard01, and multi draws use
	/// SkillCard01, 02 and so on in draw order; NEW badges mark cards not yet in the book. The
	/// highest drawn rarity then picks the animator trigger, and the skip and OK buttons are wired.
	/// Clearing mPressButton at the end re-enables buttons.
	/// </summary>
	private IEnumerator GachaAdvance()
	{
		// Indexed by card rarity: 1–2 use the bronze trigger, 3 silver, 4–5 gold. Index 0 is
		// empty.
		string[] TriggerName = { string.Empty, "Push_Blonze", "Push_Blonze", "Push_Silver", "Push_Gold", "Push_Gold" };

		GameObject GacyaSkillCard = mGachaAnimFrame[SELECT_ANIMATION].transform.FindChild("GacyaSkillCard").gameObject;
		string GetSkillName = string.Empty;
		if (SELECT_ANIMATION == (int)ANIMS.ANIM_01)
		{
			
			GetSkillName = mGiftInfo [ 0 ].mCardName;

			// Card art asset name: "Csk", then the fighter file name, "_" and the card file name.
			string AssetName = "Csk" + mGiftInfo[0].mFighterFileName + "_" + mGiftInfo[0].mCardFileName;
			SkillPrefabInfo SkillInfo = new SkillPrefabInfo( "BgR", 1, 1, 1, 1, 1, mGiftInfo[0].mCardRarelity, mGiftInfo[0].mCardAttribute, string.Empty, 0, 0, AssetName, 0 );

			GameObject SkillCard = GacyaSkillCard.transform.FindChild("SkillCard01").gameObject;
			GameObject SkillPic = SkillCard.transform.FindChild("SkillPic").gameObject;
			StartCoroutine(setGachaEffectSkill(1, SkillInfo, SkillCard, SkillPic, AssetName, GetSkillName));

			if (mGiftInfo[0].mNewCard)
			{
				GameObject NewFrame = SkillCard.transform.FindChild("New01").gameObject;
				NewFrame.SetActive(true);
			}
		}
        else if (SELECT_ANIMATION == (int)ANIMS.ANIM_GAUGE)
        {

            GetSkillName = mGiftInfo[0].mCardName;

            GameObject SkillCard = GacyaSkillCard.transform.FindChild("SkillCard01").gameObject;
            GameObject SkillPic = SkillCard.transform.FindChild("SkillPic").gameObject;

            string itemName = JsonManager.GetDictionary("GACHA_ITEM_NAME_SHINKA_NO_KAGAMI")["jp"].ToString();
            // When the gauge reward's name equals the item name message, the item card message is
            // shown in place of skill art.
            if (itemName.Equals(mGiftInfo[0].mCardName))
            {
                JsonManager.Create("GachMessage.json", "message");
                UILabel Message01 = mGachaAnimFrame[SELECT_ANIMATION].transform.FindChild("GacyaItemCard/SkillCard01/Message01").GetComponent<UILabel>();
                Message01.text = string.Format(JsonManager.GetDictionary("GACHA_MSG_GET_SKILL")["jp"].ToString(), GetSkillName);
            } else {
                string AssetName = "Csk" + mGiftInfo[0].mFighterFileName + "_" + mGiftInfo[0].mCardFileName;
                SkillPrefabInfo SkillInfo = new SkillPrefabInfo( "BgR", 1, 1, 1, 1, 1, mGiftInfo[0].mCardRarelity, mGiftInfo[0].mCardAttribute, string.Empty, 0, 0, AssetName, 0 );

                StartCoroutine(setGachaEffectSkill(1, SkillInfo, SkillCard, SkillPic, AssetName, GetSkillName));
            }

            if (mGiftInfo[0].mNewCard)
            {
                GameObject NewFrame = SkillCard.transform.FindChild("New01").gameObject;
                NewFrame.SetActive(true);
            }

        }
        else {
			int index = 1;

			foreach (GachaGiftInfoEX info in mGiftInfo)
			{
				GetSkillName = info.mCardName;
				string AssetName = "Csk" + info.mFighterFileName + "_" + info.mCardFileName;
				SkillPrefabInfo SkillInfo = new SkillPrefabInfo( "BgR", 1, 1, 1, 1, 1, info.mCardRarelity, info.mCardAttribute, string.Empty, 0, 0, AssetName, 0 );

				// The format gives paths such as "SkillCard03/"; the trailing slash is part of the
				// FindChild path.
				string SkillCardFormat = "SkillCard" + string.Format("{0:D2}/", index);
				GameObject SkillCard = GacyaSkillCard.transform.FindChild(SkillCardFormat).gameObject;

				GameObject SkillPic = SkillCard.transform.FindChild("SkillPic").gameObject;

				StartCoroutine(setGachaEffectSkill(index, SkillInfo, SkillCard, SkillPic, AssetName, GetSkillName));

				if (info.mNewCard)
				{
					string NewFormat = "New" + string.Format("{0:D2}", index);
					GameObject NewFrame = SkillCard.transform.FindChild(NewFormat).gameObject;
					NewFrame.SetActive(true);
				}

				index++;
			}
		}



		// 高い場合に下によってしまうのでレベルで比較してSortした状態を作ります
		List<GachaGiftInfoEX> copyGiftInfo = new List<GachaGiftInfoEX>(mGiftInfo);
		copyGiftInfo.Sort(CompareByID);
		StartCoroutine(setResultEffectAnimator(mGachaAnimFrame[SELECT_ANIMATION], TriggerName[copyGiftInfo[0].mCardRarelity]));

		GameObject GacyaSkipFrame = mGachaAnimFrame[SELECT_ANIMATION].transform.FindChild("GacyaSkip").gameObject;
		UIButton SkipButton = GacyaSkipFrame.GetComponent<UIButton>();
		EventDelegate.Add(SkipButton.onClick, new EventDelegate.Callback(onPressButtonGacyaSkip));

		GameObject GachOkButtonFrame = mGachaAnimFrame[SELECT_ANIMATION].transform.FindChild("GacyaOk").gameObject;
		UIButton GachOkButton = GachOkButtonFrame.GetComponent<UIButton>();
		EventDelegate.Add(GachOkButton.onClick, new EventDelegate.Callback(onPressButtonGachOk));

		mPressButton = false;
		yield return null;
	}

	/// <summary>
	/// Applies the card's material parameters to the card frame, loads its art from skillCardPath,
	/// and shows the message label numbered by index with the obtained card's name.
	/// </summary>
	private IEnumerator setGachaEffectSkill(int index, SkillPrefabInfo SkillInfo, GameObject SkillCard, GameObject SkillPic, string AssetName, string GetSkillName)
	{
		//アイコンのテクスチャ読み込み
		ViewCommon.SetCardMaterialParam(SkillInfo, SkillPic.transform.parent.gameObject);
		SkillPic.gameObject.SetActive(true);
		ViewCommonMono.instance.SetSkillAssetPath(SkillPic, AssetName, "skillCardPath", mSceneResources);
		string MessageFormat = "Message" + string.Format("{0:D2}/", index);
		GameObject SkillName = SkillCard.transform.FindChild(MessageFormat).gameObject;
		SkillName.SetActive(true);

		JsonManager.Create("GachMessage.json", "message");
		SkillName.GetComponent<UILabel>().text = string.Format(JsonManager.GetDictionary("GACHA_MSG_GET_SKILL")["jp"].ToString(), GetSkillName);

		yield return null;

	}

	/// <summary>
	/// Fires the reveal trigger and its sounds. Single and gauge draws stay on the animator; a
	/// gauge draw uses "Item" or "Skill" depending on the reward. Multi draws open the result grid
	/// after 4.5 s plus 8 s for five cards or 13 s for ten, so a 10-draw grid appears 17.5 s after
	/// the trigger.
	/// </summary>
	private IEnumerator setResultEffectAnimator(GameObject GachaAnim, string TriggerName)
	{
        if (SELECT_ANIMATION == 0 || SELECT_ANIMATION == 3)
        {

            if (SELECT_ANIMATION == 3) {
                string itemName = JsonManager.GetDictionary("GACHA_ITEM_NAME_SHINKA_NO_KAGAMI")["jp"].ToString();
                TriggerName = (itemName.Equals (mGiftInfo [ 0 ].mCardName)) ? "Item" : "Skill";
            }

            Animator Anim = GachaAnim.GetComponent<Animator>();
			Anim.SetTrigger(TriggerName);

			AudioToolkitRequest.PlaySE ("CALLERO_SE_0076");
			yield return new WaitForSeconds(4.5f);
			AudioToolkitRequest.PlaySE ("CALLERO_SE_0078");
		}
		else {

			Animator Anim = GachaAnim.GetComponent<Animator>();
			Anim.SetTrigger(TriggerName);

			AudioToolkitRequest.PlaySE ("CALLERO_SE_0076");
			yield return new WaitForSeconds(4.5f);
			AudioToolkitRequest.PlaySE ("CALLERO_SE_0078");

			float WaitTime = (SELECT_ANIMATION == (int)ANIMS.ANIM_10) ? 13.0F :  8.0F;
			yield return new WaitForSeconds(WaitTime);

			StartCoroutine(setEffectSkipAnimator());
		}

		yield return null;
	}

	/// <summary>
	/// Skips the reveal. StopAllCoroutines stops every coroutine on this component, including the
	/// timed reveal above and any banner, paging or ticker coroutine. Single and gauge draws jump
	/// their animator to "Skip"; multi draws open the result grid at once.
	/// </summary>
	public void onPressButtonGacyaSkip()
	{
		StopAllCoroutines();

		// Stops sound effects before the button sound plays.
		AudioToolkitRequest.StopSE(0.0f);
		AudioToolkitRequest.StopSE(0.0f);
		AudioToolkitRequest.PlaySE ("CALLERO_SE_0001");
        if (SELECT_ANIMATION == 0 || SELECT_ANIMATION == 3)
        {
            Animator Anim = mGachaAnimFrame[SELECT_ANIMATION].GetComponent<Animator>();
			Anim.SetTrigger("Skip");
        }
        else {
            StartCoroutine(setEffectSkipAnimator());
        }
	}

	/// <summary>
	/// Shows the result grid for a multi draw: the 5-card frame when SELECT_ANIMATION is 1,
	/// otherwise the 10-card frame. Each card gets an icon whose press and release call
	/// onPressSkillIconButton with that icon. Its info is collected in mPrefabInfo, which
	/// SkillInfoUpdate uses. OK is wired to reload the scene.
	/// </summary>
	private IEnumerator setEffectSkipAnimator()
	{
		GameObject GachaResultFrame = (SELECT_ANIMATION == 1) ? mGachaResultFrame05 : mGachaResultFrame10;
		GachaResultFrame.SetActive(true);
		mGachaAnimFrame[SELECT_ANIMATION].SetActive(false);

		JsonManager.Create("GachMessage.json", "message");

		string[] MessageFormat = { "GACHA_MSG_GACHA_TITLE", "GACHA_MSG_GACHA5_TITLE", "GACHA_MSG_GACHA10_TITLE", "GACHA_MSG_GACHA_GAUGE_TITLE" };
		UILabel Header_Label = GameObject.Find(GachaResultFrame.name + "/SimpleTopBottom/Header_Label").GetComponent<UILabel>();
		Header_Label.text = JsonManager.GetDictionary(MessageFormat[SELECT_ANIMATION])["jp"].ToString();

		GachaResultFrame.transform.FindChild("SkillResult/MaskColl").gameObject.SetActive(false);

		int index = 1;
        GameObject GridSkill = GachaResultFrame.transform.FindChild("SkillResult/GridSkill").gameObject;

        foreach (GachaGiftInfoEX giftInfo in mGiftInfo)
		{ 
            // Icon asset name: "Isk", then the fighter file name, "_" and the card file name.
            string AssetName = "Isk" + giftInfo.mFighterFileName + "_" + giftInfo.mCardFileName;
            SkillPrefabInfo SkillInfo = new SkillPrefabInfo( AssetName, giftInfo.mCardId, 1, 1, 1, 1, giftInfo.mCardRarelity, giftInfo.mCardAttribute, string.Empty, 0, 0, AssetName );
			mPrefabInfo.Add (SkillInfo);

			string SkillIconPosFormat = "SkillIconPos" + string.Format("{0:D2}/", index);
			GameObject SkillIconPos = GridSkill.transform.FindChild(SkillIconPosFormat).gameObject;

			GameObject SkillIcon = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("CharacterScene/SkillIcon"));
			GameObject SkillPic = SkillIcon.transform.FindChild("SkillPic").gameObject;
			SkillIcon.name = "SkillIcon" + string.Format("{0:D3}", index);
			SkillIcon.transform.parent = SkillIconPos.transform;
			SkillIcon.transform.localPosition = new Vector3(0, 0, 0);
			SkillIcon.transform.localScale = new Vector3(1, 1, 1);

			// ボタンアクションの設定
			{
				// Binds onPressSkillIconButton by name with the icon as its single parameter;
				// EventDelegate passes Parameter.obj as the argument.
				EventDelegate Delegate = new EventDelegate();
				{
					EventDelegate.Parameter Parameter = new EventDelegate.Parameter();
					Parameter.obj = SkillIcon;
					Delegate.Set(this, "onPressSkillIconButton");
					Delegate.parameters.SetValue(Parameter, 0);
				}
				SkillIcon.AddComponent<UIEventTrigger>();
				SkillIcon.GetComponent<UIEventTrigger>().onPress.Add(Delegate);
			}
			{
				EventDelegate Delegate = new EventDelegate();
				{
					EventDelegate.Parameter Parameter = new EventDelegate.Parameter();
					Parameter.obj = SkillIcon;
					Delegate.Set(this, "onPressSkillIconButton");
					Delegate.parameters.SetValue(Parameter, 0);
				}
				SkillIcon.AddComponent<UIEventTrigger>();
				SkillIcon.GetComponent<UIEventTrigger>().onRelease.Add(Delegate);
			}

			//アイコンのテクスチャ読み込み
			ViewCommon.SetCardMaterialParam(SkillInfo, SkillIcon);
			SkillPic.SetActive(true);
			ViewCommonMono.instance.SetSkillAssetPath(SkillPic, AssetName, "skillIconPath", mSceneResources);

			if (giftInfo.mNewCard)
			{
				GameObject NewFrame = SkillIconPos.transform.FindChild("New").gameObject;
				NewFrame.SetActive(true);
			}

			index++;
		}

		GameObject GachOkButtonFrame = GachaResultFrame.transform.FindChild("GacyaOk").gameObject;
		UIButton GachOkButton = GachOkButtonFrame.GetComponent<UIButton>();
		EventDelegate.Add(GachOkButton.onClick, new EventDelegate.Callback(onPressButtonGachOk));

		yield return null;
	}


	/* チケット・パイコイン所持判定 */

	public bool checkGachaPoint()
	{
        // ガチャチケット＆ガチャコインのみで設定
        int[] GachCountsArr = new int[] { CARD_AMOUNT_TYPE_01, CARD_AMOUNT_TYPE_05, CARD_AMOUNT_TYPE_10 };
        long GachCounts = GachCountsArr[SELECT_ANIMATION];

		// Campaign draws are checked against the price type 2 row for the same card count, since
		// the search uses only these two columns.
		long mPriceObjectType = mSelectTab == TABS.TAB_FRIEND ? (long)1 : (long)2;
        List<object> ServerMstGacha = (List<object>)Network.NetworkTask<Network.Gacha>.instance.getMstGacha() as List<object>;
        List<object> ServerMstGachaSearchFirst = (List<object>)Tools.Misc.recordSearches((IList)ServerMstGacha, "price_object_type", mPriceObjectType) as List<object>;
        Dictionary<string, object> ServerMstGachaSearchSecond = (Dictionary<string, object>)Tools.Misc.recordSearch((IList)ServerMstGachaSearchFirst, "card_amount", GachCounts) as Dictionary<string, object>;

        if (mSelectTab == TABS.TAB_FRIEND && getFriendPoint() < (long)ServerMstGachaSearchSecond["price_object_amount"])
        {
			JsonManager.Create("GachMessage.json", "message");

            UILabel DialogHeaderText = mDialogPanel.transform.FindChild("CommonOkDialog/CommonWindow/TiltleBg/HeaderText").GetComponent<UILabel>();
            DialogHeaderText.text = JsonManager.GetDictionary("GACHA_MSG_FRIEND_POINT_SHORT_TITLE")["jp"].ToString();
            UILabel DialogMessage = mDialogPanel.transform.FindChild("CommonOkDialog/Message").GetComponent<UILabel>();
            DialogMessage.text = JsonManager.GetDictionary("GACHA_MSG_FRIEND_POINT_SHORT_MESSAGE")["jp"].ToString();


            GameObject ButtonOk = mCommonOkDialogFrame.transform.FindChild("ButtonOk").gameObject;
            UIButton ButtonOkButton = ButtonOk.GetComponent<UIButton>();
            EventDelegate.Add(ButtonOkButton.onClick, new EventDelegate.Callback(onPressButtonCommonOKDialog));

            mCommonOkDialogFrame.SetActive(true);

            return false;
        }

        if (mSelectTab == TABS.TAB_GEM || mSelectTab == TABS.TAB_CAMPAINGN)
        {
			if (Network.NetworkTask<Network.User>.instance.getGoldAmount() < (long)ServerMstGachaSearchSecond["price_object_amount"])
            {
				setLackGemDialog ();
                return false;
			}
        }

		return true;
	}

	//**********ジェム購入**********

	public void setLackGemDialog()
	{
        mDialogPanel.transform.FindChild("LackGemDialog").gameObject.SetActive(true); 
	}

    /// <summary>
    /// Closes the gem dialog, shows the black overlay and starts the product check for buying gems.
    /// </summary>
    public void onReleaseLackGemDialogButtonOK()
    {
		mDialogPanel.transform.FindChild("BlackDialog").gameObject.SetActive(true);

        mPressButton = false;
        mDialogPanel.transform.FindChild("LackGemDialog").gameObject.SetActive(false);
		ShopData.RequestCheckProduct();

    }

	public void onReleaseLackGemDialogButtonCancel()
	{
		Debug.Log ("onReleaseLackGemDialogButtonCancel ");

		GameObject DialogFrame = mDialogPanel.transform.FindChild("LackGemDialog").gameObject;
		DialogFrame.SetActive(false);

		AudioToolkitRequest.PlaySE ("CALLERO_SE_0001");

		mPressButton = false;
	}

	/// <summary>
	/// Closes the common OK dialog and releases the press lock set by the draw button.
	/// </summary>
	public void onPressButtonCommonOKDialog()
	{
		GameObject DialogFrame = mDialogPanel.transform.FindChild("CommonOkDialog").gameObject;
		DialogFrame.SetActive(false);

		AudioToolkitRequest.PlaySE ("CALLERO_SE_0001");

		mPressButton = false;
	}

	/// <summary>
	/// Writes the current gold amount to the Jewel label in TopAnchor under this object's parent.
	/// </summary>
	private void refreshGem()
	{
		long NowGemPoint = Network.NetworkTask<Network.User>.instance.getGoldAmount();

		UILabel JewelPoint = transform.parent.transform.FindChild("TopAnchor/TopMenu/Jewel").gameObject.GetComponent<UILabel>();
		JewelPoint.text = NowGemPoint.ToString();

	}


	/// <summary>
	/// Sends the lottery for mGachaType and waits until the callback builds the card list. One-card
	/// friend and gem draws read only the first returned card. Five- and ten-card draws and
	/// campaign draws read them all and add each new card id to the book list, so a second copy in
	/// the same draw is not marked NEW. On a campaign draw during a gauge period, the stored points
	/// move forward for the bar animation after reload. The wait loop ends only when the callback
	/// assigns GiftInfo, which relies on it starting null.
	/// </summary>
	private IEnumerator<List<GachaGiftInfoEX>> GachaSchedulesAdvance(List<GachaGiftInfoEX> GiftInfo )
	{
        Debug.Log("@@@@@@@@@@@@@@@@@@gachatype  :  " + mGachaType);
        // The callback builds a new list only on success. On failure the gacha scene is reloaded.
        StartCoroutine(NetSequence.instance.gachaLottery((long)mGachaType, delegate(bool success) {
            if (success) {
                refreshGem();
				setFriendPoint();

                List <object> ServerGachaCards = (List<object>)Network.NetworkTask<Network.Gacha> .instance.getLotteryCards() as List<object>;
                Debug.Log(ServerGachaCards);
                GiftInfo = new List<GachaGiftInfoEX>();

                IList mstBooks = Network.NetworkTask<Network.Gacha>.instance.getBooks();
                List<object> mstFighter = (List<object>)Network.NetworkTask<Network.Fighter>.instance.getMstFighters() as List<object>;

                // Base takes the previous point and point takes the server value, so
                // SetGachaGaugePoint animates the gain after the scene reloads.
                if (mSelectTab == TABS.TAB_CAMPAINGN && mGaugeGachaStatus) {
                    IDictionary gaugeGachaInfo = Network.NetworkTask<Network.Gacha>.instance.getGachaGauge();
                    if (gaugeGachaInfo != null) {
                        mSceneResources.GaugeGachaBasePoint = mSceneResources.GaugeGachaPoint;
                        mSceneResources.GaugeGachaPoint = (long)gaugeGachaInfo ["gacha_gauge_point"];
                        mSceneResources.GaugeGachaMaxPoint = (long)gaugeGachaInfo ["max_gauge_point"];


                        float ratioPoint = 1f / mSceneResources.GaugeGachaMaxPoint;

                        mSuperRarePointGaugeFrame.GetComponent<UIProgressBar>().value = ratioPoint * mSceneResources.GaugeGachaBasePoint;
                    }
                }

                if (mGachaType == (long)GACHA_TYPE.FRIEND_ONE)
                {
                    Dictionary<string, object> mstCardOne = ServerGachaCards[0] as Dictionary<string, object>;

                    bool newCard = false;
                    IDictionary FoundCard = Tools.Misc.recordSearch(mstBooks, "mst_card_id", (long)mstCardOne["mst_card_id"]);
                    if (FoundCard == null)
                    {
                        newCard = true;
                    }

                    Dictionary<string, object> TempFighterFileName = Tools.Misc.recordSearch((IList)mstFighter, "mst_fighter_id", (long)mstCardOne["mst_equip_fighter_id"]) as Dictionary<string, object>;
                    GachaGiftInfoEX Infos = new GachaGiftInfoEX((long)mstCardOne["mst_equip_fighter_id"], (string)TempFighterFileName["fighter_file_name"], (string)mstCardOne["card_file_name"], (string)mstCardOne["card_name"], (long)mstCardOne["card_rarelity"], (long)mstCardOne["card_attribute_main"], newCard, (long)mstCardOne["card_id"]);
                    GiftInfo.Add(Infos);
                }
                else if (mGachaType == (long)GACHA_TYPE.FRIEND_FIVE)
                {
                    foreach (Dictionary<string, object> mstCardFive in ServerGachaCards)
                    {
                        bool newCard = false;
                        IDictionary FoundCard = Tools.Misc.recordSearch(mstBooks, "mst_card_id", (long)mstCardFive["mst_card_id"]);
                        if (FoundCard == null)
                        {
                            Dictionary<string, object> AddBooks = new Dictionary<string, object>
                            {
                                { "mst_card_id", (long)mstCardFive["mst_card_id"] }
                            };
                            // Adding the id here makes later copies of the same card in this draw
                            // find it in the book.
                            mstBooks.Add(AddBooks);
                            newCard = true;
                        }

                        Dictionary<string, object> TempFighterFileName = Tools.Misc.recordSearch((IList)mstFighter, "mst_fighter_id", (long)mstCardFive["mst_equip_fighter_id"]) as Dictionary<string, object>;
                        GachaGiftInfoEX Infos = new GachaGiftInfoEX((long)mstCardFive["mst_equip_fighter_id"], (string)TempFighterFileName["fighter_file_name"], (string)mstCardFive["card_file_name"], (string)mstCardFive["card_name"], (long)mstCardFive["card_rarelity"], (long)mstCardFive["card_attribute_main"], newCard, (long)mstCardFive["card_id"]);
                        GiftInfo.Add(Infos);
                    }
                } else if (mGachaType == (long)GACHA_TYPE.GEM_ONE) {
                    Dictionary<string, object> mstCardOne = ServerGachaCards[0] as Dictionary<string, object>;

                    bool newCard = false;
                    IDictionary FoundCard = Tools.Misc.recordSearch(mstBooks, "mst_card_id", (long)mstCardOne["mst_card_id"]);
                    if (FoundCard == null)
                    {
                        newCard = true;
                    }

                    Dictionary<string, object> TempFighterFileName = Tools.Misc.recordSearch((IList)mstFighter, "mst_fighter_id", (long)mstCardOne["mst_equip_fighter_id"]) as Dictionary<string, object>;
                    GachaGiftInfoEX Infos = new GachaGiftInfoEX((long)mstCardOne["mst_equip_fighter_id"], (string)TempFighterFileName["fighter_file_name"], (string)mstCardOne["card_file_name"], (string)mstCardOne["card_name"], (long)mstCardOne["card_rarelity"], (long)mstCardOne["card_attribute_main"], newCard, (long)mstCardOne["card_id"]);
                    GiftInfo.Add(Infos);
                }
                else if (mGachaType == (long)GACHA_TYPE.GEM_FIVE || mGachaType == (long)GACHA_TYPE.GEM_TEN || mGachaType >= DB_CAMPAINGN_GACHA_ID)
                {
                    Debug.Log("####GACHA TYPE : " + mGachaType);

                    foreach (Dictionary<string, object> mstCardFive in ServerGachaCards)
                    {
                        bool newCard = false;
                        IDictionary FoundCard = Tools.Misc.recordSearch(mstBooks, "mst_card_id", (long)mstCardFive["mst_card_id"]);
                        if (FoundCard == null)
                        {
                            Dictionary<string, object> AddBooks = new Dictionary<string, object>
                            {
                                { "mst_card_id", (long)mstCardFive["mst_card_id"] }
                            };
                            mstBooks.Add(AddBooks);
                            newCard = true;
                        }

                        Dictionary<string, object> TempFighterFileName = Tools.Misc.recordSearch((IList)mstFighter, "mst_fighter_id", (long)mstCardFive["mst_equip_fighter_id"]) as Dictionary<string, object>;

                        GachaGiftInfoEX Infos = new GachaGiftInfoEX((long)mstCardFive["mst_equip_fighter_id"], (string)TempFighterFileName["fighter_file_name"], (string)mstCardFive["card_file_name"], (string)mstCardFive["card_name"], (long)mstCardFive["card_rarelity"], (long)mstCardFive["card_attribute_main"], newCard, (long)mstCardFive["card_id"]);
                        GiftInfo.Add(Infos);
                    }
                }
            }
            else {
                mSceneResources.ChangeScene("GachaGacha");
            }
            return;
        },true));

        while (GiftInfo == null) {
            yield return null;
        }


		// Clears the selected gacha once the list is ready. SetClickGachaAnim clears it again
		// after the iterator finishes.
		mGachaType = 0;
		mGachaId = 0;

        // The final yield passes the list to the caller through Current.
        yield return GiftInfo;
	}

    /// <summary>
    /// Sends the gauge lottery using the gauge id reported by getGachaGauge and builds a one-card
    /// list from the first returned card. A card with no matching fighter row gets an empty fighter
    /// file name. As in GachaSchedulesAdvance, the loop waits until the callback assigns GiftInfo.
    /// </summary>
    private IEnumerator<List<GachaGiftInfoEX>> GaugeGachaSchedulesAdvance(List<GachaGiftInfoEX> GiftInfo )
    {
        IDictionary gaugeGachaInfo = Network.NetworkTask<Network.Gacha>.instance.getGachaGauge();

        StartCoroutine(NetSequence.instance.gachaLotteryGauge((long)gaugeGachaInfo["mst_gacha_gauge_id"], delegate(bool success) {
            if (success) {
                refreshGem();
			setFriendPoint();
                IList ServerGachaCards = (List<object>)Network.NetworkTask<Network.Gacha> .instance.getLotteryCards() as List<object>;
                GiftInfo = new List<GachaGiftInfoEX>();

                IList mstBooks = Network.NetworkTask<Network.Gacha>.instance.getBooks();
                IList mstFighter = (List<object>)Network.NetworkTask<Network.Fighter>.instance.getMstFighters() as List<object>;

                Dictionary<string, object> mstCardOne = ServerGachaCards[0] as Dictionary<string, object>;

                bool newCard = false;
                IDictionary FoundCard = Tools.Misc.recordSearch(mstBooks, "mst_card_id", (long)mstCardOne["mst_card_id"]);
                if (FoundCard == null)
                {
                    newCard = true;
                }

                Dictionary<string, object> TempFighterFileName = Tools.Misc.recordSearch(mstFighter, "mst_fighter_id", (long)mstCardOne["mst_equip_fighter_id"]) as Dictionary<string, object>;
                GachaGiftInfoEX Infos = new GachaGiftInfoEX((long)mstCardOne["mst_equip_fighter_id"], (string)((TempFighterFileName == null)? string.Empty : TempFighterFileName["fighter_file_name"]), (string)mstCardOne["card_file_name"], (string)mstCardOne["card_name"], (long)mstCardOne["card_rarelity"], (long)mstCardOne["card_attribute_main"], newCard, (long)mstCardOne["card_id"]);

                GiftInfo.Add(Infos);
            }
            else {
                mSceneResources.ChangeScene("GachaGacha");
            }
            return;
        },true));


        while (GiftInfo == null) {
            yield return null;
        }


        mGachaType = 0;
        mGachaId = 0;

        yield return GiftInfo;
    }

	/// <summary>
	/// Leaves for the top menu. The press lock stays set so no other button reacts before the scene
	/// changes.
	/// </summary>
	public void onPressButtonReturnMenu()
	{
		if (mPressButton)
		{
			return;
		}
		mPressButton = true;
		mSceneResources.ChangeScene("TopMenu");
		AudioToolkitRequest.PlaySE ("CALLERO_SE_0001");
        
	}

	/// <summary>
	/// Fetches the ticker text for messageName into mTickerText, which Update displays.
	/// </summary>
	private IEnumerator SetTickerMessage(string messageName)
	{
		IEnumerator coroutine = ViewCommonMono.instance.GetTickerMessage(messageName);
		yield return StartCoroutine(coroutine);
		mTickerText = (string)coroutine.Current;
	}

    /// <summary>
    /// Blocks the back key for WaitTime seconds.
    /// </summary>
    private IEnumerator setButtonProvision(float WaitTime)
    {
        mButtonProvision = false;
        yield return new WaitForSeconds(WaitTime);
        mButtonProvision = true;
    }

    /// <summary>
    /// Handles the back key while the gacha menu is showing. The first open dialog under
    /// DialogPanel is closed: the loading dialog blocks the key, the skill preview returns to the
    /// card list, and SideWall is passed over. With no dialog open, the scene returns to the top
    /// menu. Input.GetKey reports a held key every frame, so the PROVISION_WAIT hold-off keeps one
    /// press from acting repeatedly.
    /// </summary>
    void AndroidCallBackReturnButton()
    {
        if (!mButtonProvision)
        {
            return;
        }

        // During the draw animation GachaMenu is inactive, so the back key does nothing.
        if (!transform.FindChild("GachaMenu").gameObject.activeSelf)
        {
            return;
        }

        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WindowsEditor)
        {
			if (Input.GetKey (KeyCode.Home) || Input.GetKey (KeyCode.Escape) || Input.GetKey(KeyCode.Menu))
            {
                Debug.Log("Back Key Button...");

                foreach (Transform child in GameObject.Find("DialogPanel").transform)
                {
                    GameObject checkActiveObj = child.gameObject;
                    // A dialog counts as open when its own active flag is set, even if a parent is
                    // hidden.
                    if (checkActiveObj.activeInHierarchy || checkActiveObj.activeSelf)
                    {

                        StartCoroutine(setButtonProvision(PROVISION_WAIT));

                        switch (checkActiveObj.name)
                        {
                        case "SideWall":
                            break;
                        case "LoadingDialog":
                            return;
                        case "SkillPreviewDialog":
                            ButtonSkillPreviewReturn();
                            StartCoroutine(setButtonProvision(PROVISION_WAIT));
                            return;
                        default:
                            AudioToolkitRequest.PlaySE ("CALLERO_SE_0001");
                            mPressButton = false;
                            checkActiveObj.SetActive(false);
                            return;
                        }
                    }
                }


                mPressButton = true;
                StartCoroutine(setButtonProvision(PROVISION_WAIT));
                AudioToolkitRequest.PlaySE ("CALLERO_SE_0001");
                mSceneResources.ChangeScene("TopMenu");
            }
        }
    }

	/// <summary>
	/// Runs each frame so ViewSkillInfo can open or close the info dialog for a result icon being
	/// held.
	/// </summary>
	private void SkillInfoUpdate()
	{
        ViewSkillInfo.CheckPressSkillIcon(mSkillInfoDialog, mSceneResources, mPrefabInfo);
	}

    /// <summary>
    /// The skill info dialog found in Start; both result-icon handlers pass it to ViewSkillInfo.
    /// </summary>
    public GameObject mSkillInfoDialog;
	/// <summary>
	/// Result icons bind this by name through EventDelegate.Set, so its name and single GameObject
	/// parameter must stay as they are.
	/// </summary>
	public void onPressSkillIconButton(GameObject go) {
        ViewSkillInfo.onPressSkillIconButton(mSkillInfoDialog, go);
    }
}
