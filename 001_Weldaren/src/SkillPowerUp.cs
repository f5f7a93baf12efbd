/*
 * Runs the skill power-up screen. The player puts one base card in the base slot and up to five
 * material cards in the item boxes, and the screen shows projected exp, level, grade and price.
 * After confirmation it calls the server composite, plays an effect and shows a result panel.
 * Start finds the scene objects, clears every slot through onDestroy, and builds a page of owned
 * skill icons through LoadGridIconList and CreateGridIconList, which filter and sort the list by
 * the character ID and the sort settings. setPowerUpInfo, calcPowerUp, CheckMaterialEvolution and
 * calcLimitBreak fill AfterInfo, which PowerUpButton, IsGetExp and ShowResult read later. The
 * selection fields are public static, so code outside the class shares them.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 技能強化画面制御
/// </summary>
public class SkillPowerUp : MonoBehaviour
{
	// 選択したスキル情報
	public List<SkillPrefabInfo> mPrefabInfo = new List<SkillPrefabInfo>();
	/// <summary>
	/// Copy of the first list CreateGridIconList fetches. It is made only while this field is null,
	/// so later sorts and filters leave it unchanged.
	/// </summary>
	public List<SkillPrefabInfo> mPrefabInfoAll;
	/// <summary>
	/// The card in the base slot, or null when the slot is empty. onDestroy sets it to null.
	/// ResetStart keeps it, so the base card stays selected after a composite.
	/// </summary>
	public static SkillPrefabInfo mPowerUpBox                  = null;
	/// <summary>
	/// Five material slots. Entry i belongs to the object ItemBoxs/Box0(i+1)/Grid0(i+1), and a null
	/// entry is an empty slot. Array.Clear in onDestroy and in onDestroySort(true) empties every
	/// slot at once.
	/// </summary>
	public static SkillPrefabInfo[] mMaterialBox               = new SkillPrefabInfo[5];
	/// <summary>
	/// Storage icons that were greyed out because their card sits in the base slot or a material
	/// slot. onDestroy and onDestroySort destroy every object listed here.
	/// </summary>
	public static List<GameObject> mCloneConteainer            = new List<GameObject>();
	/// <summary>
	/// Filled by CreateGridIconList. With the "999" filter or no filter it becomes the displayed
	/// list. With a character filter it holds every fetched entry, while mPrefabInfo holds only the
	/// matching ones. ReSetSkillSlot searches it.
	/// </summary>
	private List<SkillPrefabInfo> mSkillSetBoxList             = new List<SkillPrefabInfo>();
	/// <summary>
	/// Objects spawned for the composite effect and the result panel. Each later successful
	/// composite, onDestroy and onDestroySort destroy them.
	/// </summary>
	private List<GameObject> mDestroyObject                    = new List<GameObject>();
	
	private GameObject mSkillPowerUpScreen         = null;	//Sprite強化画面
	private GameObject mSkillPowerUpFrame          = null;	//配置Object枠
	private GameObject mBaseSkillFrame             = null;	//強化BaseSprite
	private GameObject mItemBoxesFrame             = null;	//素材Box
	private GameObject mItemStorageFrame           = null;	//素材ストレージ		
	private GameObject mDialogPanel                = null;
	/// <summary>
	/// Detail dialog for a pressed icon. FixedUpdate and onPressSkillIconButton hand it to
	/// ViewSkillInfo every time.
	/// </summary>
	public  GameObject mSkillInfoDialog            = null;	//スキル詳細
	private GameObject mSkillPowerUpDialog         = null;	//強化確認ダイアログ
	private GameObject mPowerUpCard                = null;	//強化
	
   	/// <summary>
   	/// Loaded from IconAssetInfo.json in Start. SetSkillAssetPath reads the path keys
   	/// (skillIconPath, skillCardPath, itemIconPath) and "extension" from it, so it must be set
   	/// before any icon picture is requested.
   	/// </summary>
   	private Dictionary<string, object> mAssetIconPath      = null;      //アセットパス参照用
    
	// キャラ選択ID
   	private string mCharSelcetID       = string.Empty;
	/// <summary>
	/// Slide speed in local units per second, because Update multiplies it by Time.deltaTime.
	/// SlideGridIconList turns it into the signed mSpeedAdd.
	/// </summary>
	private float MOVE_SPEED           = 2000.0f;
   	/// <summary>
   	/// Start sets this to -1 to mean that no icon is selected.
   	/// </summary>
   	private static int mSelectSkillIconNo     = 0;
	/// <summary>
	/// Passed to ViewSkillInfo.CheckPressSkillIcon on every FixedUpdate and reset to false in
	/// Start.
	/// </summary>
	public static bool mSkillIconButtonMove     = false;
	public static bool mSkillIconButtonDialog   = false;
	private static float mSkillIconButtonCounter = 0.0f;
	private Vector2 firstPressPos;
	private Vector2 secondPressPos;
	private Rect area;
	private GameObject areaObject;
	/// <summary>
	/// Zero-based page index. Page p shows mPrefabInfo entries p*10 to p*10+9, because ICON_MAX is
	/// 10.
	/// </summary>
	private int mSkillBoxPage                   = 0;
	/// <summary>
	/// Raw grade gain from the last CheckMaterialEvolution call, before it is clamped to
	/// MaxCardGrade. PowerUpGradeLimitDialog adds it to the current grade to decide whether to show
	/// the limit dialog, and ResetStart sets it back to 0.
	/// </summary>
	private int mGainGradeMat                   = 0;

   	/// <summary>
   	/// Icon grids that currently exist. Normally it holds one grid. During a page slide it holds
   	/// two, the old grid at [0] and the new one at [1], and Update relies on that order.
   	/// </summary>
   	private List<GameObject> mGridIconList      = new List<GameObject>();
	private SceneResources mSceneResources      = null;
	
	// スライド関連
	private GameObject mMaskCllider             = null;
	private GameObject mSortListDialog          = null;
	/// <summary>
	/// True while a page slide runs. ButtonNext and ButtonBack return early while it is set, Update
	/// clears it when the slide ends, and ResetStart clears it as well.
	/// </summary>
	private bool mButtonStatus                  = false;
	/// <summary>
	/// Start saves the anchor positions below. SkillPowerUpEffect moves both anchors to y -1000 for
	/// the effect, and ShowResult puts them back at the saved positions.
	/// </summary>
	private GameObject mTopAnchor               = null;
	private GameObject mBottomAnchor            = null;
    private Vector3 mTopAnchorPos               = Vector3.zero;
    private Vector3 mBottomAnchorPos            = Vector3.zero;
    
    /// <summary>
    /// Exp multiplier indexed by material grade minus 1. calcPowerUp treats grades above 6 as 7, so
    /// every grade from 7 up uses the last entry, 2.0. For example, grade 3 uses 1.2.
    /// </summary>
    private List<float> gradeCorrections        = new List<float>{1.0f, 1.1f, 1.2f, 1.4f, 1.6f, 1.8f, 2.0f};
	/// <summary>
	/// Exp multiplier indexed by material rarity minus 1, so it covers rarities 1 to 5. A rarity
	/// outside that range falls outside the table.
	/// </summary>
	private List<float> rarelityCorrections     = new List<float>{1.0f, 1.2f, 1.3f, 1.4f, 1.5f};
	
	/// <summary>
	/// Snapshot of the base card taken just before a composite, in PowerUpGradeLimitDialog and
	/// again in PowerUpOKButton. IsGetExp compares its grade with AfterInfo, and ShowResult
	/// subtracts its level and grade from the updated card.
	/// </summary>
	private Dictionary<string, int> BeforeInfo  = new Dictionary<string, int>
		{
			{"card_id", 0},
			{"card_level", 0},
			{"card_grade", 0}
		};
    /// <summary>
    /// Projected result of the current selection. calcPowerUp writes price and gain_exp,
    /// calcLimitBreak or calcPowerUp writes card_grade, and setGainLevel or PowerUpButton writes
    /// gain_level. ShowResult clears it, so the keys exist again only after calcPowerUp writes
    /// them.
    /// </summary>
    private Dictionary<string, int> AfterInfo = new Dictionary<string, int>
        {
            {"price", 0},
            {"gain_exp", 0},
            {"gain_level", 0},
            {"card_grade", 0}
        };
	
	/// <summary>
	/// Seconds SkillPowerUpEffect waits before its sound effect. The constant on the next line is
	/// the wait SuccessEffect uses before the result sound.
	/// </summary>
	private const float WAIT_POWERUP_SE                         = 0.25f;
	private const float WAIT_SUCCESS_SE                         = 1.25f;
	
	/// <summary>
	/// Direction of a page slide. With NEXT the new grid starts at +START_POS and moves left. With
	/// BACK it starts at -START_POS and moves right.
	/// </summary>
	enum SlideType
	{
		NEXT,
		BACK,
	}
	
	/// <summary>
	/// Horizontal offset of a new page grid from its resting x of -205. A NEXT grid starts at 435
	/// and a BACK grid at -845.
	/// </summary>
	private const float START_POS                          = 640f;
	/// <summary>
	/// Seconds setButtonNextStart and setButtonBackStart wait after starting the slide and before
	/// setting mPageUpdate.
	/// </summary>
	private const float MOVE_WAIT                          = 0f;
	// 中央配置アイコン最大値<サイズ1,2,3~用>
    private const int ICON_MAX                             = 10;
	/// <summary>
	/// card_type value that marks an evolution material. CheckMaterialEvolution and calcLimitBreak
	/// count a grade step for each such material whose rarity is at least the base card's rarity.
	/// </summary>
	private const long CARD_TYPE_MAT_EVOLUTION             = 4;
	/// <summary>
	/// Price factor for each grade step in calcLimitBreak. One step costs min(newGrade, 6) * base
	/// rarity * this value.
	/// </summary>
	private const long EVOLUTION_MATERIAL_PRICE_ADUST      = 3000L;
	/// <summary>
	/// Sort key index 0 to 6. Start maps it to the label of the sort button, and CreateGridIconList
	/// passes it to ViewCommon.SkillInfoSort. It is static, so the choice stays in place when the
	/// screen is rebuilt.
	/// </summary>
	private static int mSortType                           = 0;
    /// <summary>
    /// 0 presets the descending toggle and 1 the ascending toggle in ButtonSortDialog.
    /// CreateGridIconList casts it to MenuCharacterSceneManager.SORT_ORDER.
    /// </summary>
    private static int mSortOrder                          = 0;
    // SkillResult
    private static GameObject mStageEffect                    = null;
    private static GameObject mSkillResult                     = null;
    private static GameObject mSkillResultSkillCardPos         = null;
    // Button
    private static GameObject mPowerUpButton                   = null;
    /// <summary>
    /// The GradeSter object inside the power-up dialog. PowerUpButton sets its Star01 sprite to
    /// show the grade after the composite.
    /// </summary>
    private static GameObject mGradeStar                       = null;
    //
    public static int MaxCardGrade                    = 6;
	/// <summary>
	/// While true, Update moves the grids each frame. setButtonNextStart and setButtonBackStart set
	/// it, and Update clears it when the new grid arrives.
	/// </summary>
	public static bool mPageUpdate                    = false;
	private static GameObject mButtonBack             = null;
    private static GameObject mButtonNext             = null;
    /// <summary>
    /// Both arrays are indexed by the server success level minus 1, so the level must be 1, 2 or 3.
    /// SuccessEffect and ShowResult use the names as animator triggers or grade keys, and the
    /// sounds follow the same order.
    /// </summary>
    public string[] resultName                        = {"Success", "GreatSuccess", "SuperSuccess"};
    public string[] resultSE                          = {"CALLERO_SE_0008", "CALLERO_SE_0009", "CALLERO_SE_0010"};
	public SkillPowerUp() {
	}
	
	private void Awake()
	{
	}
	
    /// <summary>
    /// Reads the amount of the item whose mst_item_id is 1300 from the cached item list and writes
    /// it to the TopMenu/Cash label beside this object. ShowResult calls it after a composite.
    /// </summary>
    private void refreshGem()
    {
        System.Collections.IList itemRecordsPage = Network.NetworkTask<Network.Item>.instance.getItems();
        // recordSearch returns the matching record. Its item_amount is cast straight to long, so
        // the record must exist.
        System.Collections.IDictionary exchangeItemRecord = Tools.Misc.recordSearch(itemRecordsPage, "mst_item_id", 1300L);
        long itemNum                       = (long)exchangeItemRecord["item_amount"];
        
        UILabel ItemAmount                 = (UILabel)this.gameObject.transform.parent.transform.FindChild("TopAnchor/TopMenu/Cash").gameObject.GetComponent<UILabel>();
        ItemAmount.text                    = itemNum.ToString();
    }
    
	/// <summary>
	/// Setup. The frames and shared buttons must be found before they are toggled. mSceneResources
	/// must be found before the icon asset dictionary is read from it. onDestroy must run before
	/// the first grid is built, because onDestroy resets the slots and calls setPowerUpInfo, which
	/// uses mPowerUpButton.
	/// </summary>
	private void Start()
	{
        Debug.Log("<color=yellow>#########start#########</color> [" + GetType().FullName + "]");
		this.mSkillPowerUpFrame           = this.transform.FindChild("SkillPowerUp").gameObject;
        this.mBaseSkillFrame              = this.mSkillPowerUpFrame.transform.FindChild ("BaseSkill").gameObject;
        this.mItemBoxesFrame              = this.mSkillPowerUpFrame.transform.FindChild ("ItemBoxs").gameObject;
        this.mItemStorageFrame            = this.mSkillPowerUpFrame.transform.FindChild ("ItemStorage").gameObject;

		// If no object named SceneResources exists, mSceneResources stays null.
		GameObject sceneResObj            = GameObject.Find("SceneResources");
		if(sceneResObj != null) {
			this.mSceneResources          = sceneResObj.GetComponent(typeof(SceneResources)) as SceneResources;
		}
		
		// The static objects below are looked up only while they compare equal to null, so a later
		// Start reuses objects found earlier.
		this.mButtonStatus = false;
		// スライド
		if ( mButtonBack == null )
			mButtonBack = GameObject.Find("ItemStorage/ButtonBack");
		
		if ( mButtonNext == null )
			mButtonNext = GameObject.Find("ItemStorage/ButtonNext");
		
		if ( mPowerUpButton == null )
			mPowerUpButton = GameObject.Find("SkillPowerUp/PowerUpButton");
			
		if ( this.mMaskCllider == null )
		{
			this.mMaskCllider = this.gameObject.transform.FindChild("MaskCllider").gameObject;
			this.mMaskCllider.SetActive( false );
		}
		
		if ( this.mSortListDialog == null )
		{
			GameObject dialog = GameObject.Find("DialogPanel").gameObject;
			this.mSortListDialog = dialog.transform.FindChild("SortListDialog").gameObject;
		}
		
		mButtonBack.SetActive( false );
		mButtonNext.SetActive( false );
		mPowerUpButton.SetActive( true );
		
		// Showing the Disable child marks the power-up button as unavailable until setPowerUpInfo
		// finds both a base card and materials.
		mPowerUpButton.transform.FindChild("Disable").gameObject.SetActive( true );
		
		if ( this.mTopAnchor == null )
		{
			this.mTopAnchor = GameObject.Find("TopAnchor");
			this.mTopAnchorPos = mTopAnchor.transform.localPosition;
		}
		
		if ( this.mBottomAnchor == null )
		{
			this.mBottomAnchor = GameObject.Find("BottomAnchor");
			this.mBottomAnchorPos = mBottomAnchor.transform.localPosition;
		}
		
        if ( this.mDialogPanel == null )
			this.mDialogPanel                 = GameObject.Find("DialogPanel");

        // Result
        if ( mStageEffect == null )
            mStageEffect                          = this.transform.FindChild("StageEffects").gameObject;

        if ( mSkillResult == null )
            mSkillResult                          = this.transform.FindChild("SkillResult").gameObject;

        if ( mSkillResultSkillCardPos == null )
            mSkillResultSkillCardPos              = this.transform.FindChild("SkillResult/SkillCardPos").gameObject;

		if ( mGradeStar == null )
		{
			GameObject dialog = this.gameObject.GetComponent<MenuCharacterSceneManager>().mSkillPowerUpDialog;
			mGradeStar            = dialog.transform.FindChild("GradeSter").gameObject;
		}
		
        if ( this.mSkillPowerUpDialog == null )
			this.mSkillPowerUpDialog          = this.mDialogPanel.transform.FindChild("SkillPowerUpDialog").gameObject;
		
        // JsonManager.Create loads IconAssetInfo.json. The next line then reads the entry named by
        // the scene's asset ID as the path dictionary.
        JsonManager.Create("IconAssetInfo.json", "message", null);
        this.mAssetIconPath               = (Dictionary<string, object>)JsonManager.GetDictionary(this.mSceneResources.GetAssetID);
        // Clears the base slot, the material slots, the grids and the spawned objects, then
        // refreshes the labels through setPowerUpInfo.
        this.onDestroy();
        ViewCommon.SetSkillPossession(this.mItemStorageFrame);
        mSkillBoxPage  = 0;

        // Builds page 0. The coroutine has no yield before its end, so the whole grid exists when
        // StartCoroutine returns.
        StartCoroutine(LoadGridIconList(0, 0));
        
        this.mSkillInfoDialog             = this.mDialogPanel.transform.FindChild("SkillInfoDialog").gameObject;
        // -1 and the false flags below mean that no icon is pressed and no press is in progress.
        mSelectSkillIconNo                = -1;
        mSkillIconButtonCounter           = 0.0f;
        mSkillIconButtonMove              = false;
        mSkillIconButtonDialog            = false;
		
        // Replaces the default grade cap of 6 with the value ViewCommonMono reports. The
        // limit-break math and the limit dialog compare against this value.
        SkillPowerUp.MaxCardGrade      = ViewCommonMono.GetCardGradeMax();
        
        Destroy(mPowerUpCard);
        // Blanks the base card labels and the price until a base card is chosen.
        NGUIMisc.setLabel("CenterAnchor/SkillPowerUp/BaseSkill/SkillName", string.Empty);
        NGUIMisc.setLabel("CenterAnchor/SkillPowerUp/BaseSkill/LevelVar", string.Empty);
        NGUIMisc.setLabel("CenterAnchor/SkillPowerUp/BaseSkill/ExpVar", string.Empty);
        NGUIMisc.setLabel("CenterAnchor/SkillPowerUp/BaseSkill/NextExp", string.Empty);
        NGUIMisc.setLabel("CenterAnchor/SkillPowerUp/PriceVar", string.Empty);
        
        string sortName                    = string.Empty;
        
        // The sort names are read from DialogMessage.json under the "jp" key. The switch below
        // picks one by mSortType. A value outside 0 to 6 leaves the label empty.
        JsonManager.Create("DialogMessage.json", "message", null);
        string sortNameGetLabel            = JsonManager.GetDictionary("DIALOG_MSG_GET_LABEL")["jp"].ToString();
        string sortNameRareLabel           = JsonManager.GetDictionary("DIALOG_MSG_RARE_LABEL")["jp"].ToString();
        string sortNameAttriLabel          = JsonManager.GetDictionary("DIALOG_MSG_ATTRI_LABEL")["jp"].ToString();
        string sortNameGradeLabel          = JsonManager.GetDictionary("DIALOG_MSG_GRADE_LABEL")["jp"].ToString();
        string sortNameAttackLabel         = JsonManager.GetDictionary("DIALOG_MSG_ATTACK_LABEL")["jp"].ToString();
        string sortNameLevelLabel          = JsonManager.GetDictionary("DIALOG_MSG_LEVEL_LABEL")["jp"].ToString();
        string sortNameSpiritLabel         = JsonManager.GetDictionary("DIALOG_MSG_SPIRIT_LABEL")["jp"].ToString();
	
        switch( mSortType )
        {
			case 0:
				sortName       = sortNameGetLabel;
				break;
			case 1:
				sortName       = sortNameRareLabel;
				break;
			case 2:
				sortName       = sortNameAttriLabel;
				break;
			case 3:
				sortName       = sortNameGradeLabel;
				break;
			case 4:
				sortName       = sortNameAttackLabel;
				break;
			case 5:
				sortName       = sortNameLevelLabel;
				break;
			case 6:
				sortName       = sortNameSpiritLabel;
				break;
        }
        
        // Shows the current sort name on the sort button.
        NGUIMisc.setLabel("CenterAnchor/SkillPowerUp/ItemStorage/SortButton2/Label", sortName);
        
        // Rebuilds page 0 once more. CharacterFiltering destroys the grid built above and loads
        // the grid again under the current filter.
        CharacterFiltering();
		
		Resources.UnloadUnusedAssets();
	}
    
	// Update is called once per frame
	private void FixedUpdate()
	{
		// Press and hold handling runs in ViewSkillInfo on each physics step, using the current
		// list, the slots and the move flag.
		ViewSkillInfo.CheckPressSkillIcon(mSkillInfoDialog, mSceneResources, mPrefabInfo, mPowerUpBox, mMaterialBox, mSkillIconButtonMove);
	}
	
	/// <summary>
	/// Builds one page of ICON_MAX icons. OffsetCount is the index in mPrefabInfo of the first icon
	/// on the page, page * 10. StartOffset is added to the grid's x of -205.
	/// </summary>
	private IEnumerator LoadGridIconList( int OffsetCount, float StartOffset )
	{
        GameObject ItemStorage             = this.mSkillPowerUpFrame.transform.FindChild("ItemStorage").gameObject;
		// A new GridIconList instance is created for each page. During a slide two instances exist
		// with the same name.
		GameObject GridIcon                = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("CharacterScene/GridIconList"));
		// CreateGridIconList has no yield before its end, so it runs to completion here. It
		// replaces mPrefabInfo with the freshly fetched, sorted and filtered list before the loop
		// below reads it.
		StartCoroutine( CreateGridIconList( ItemStorage, GridIcon, StartOffset, OffsetCount + 1 ) );

		// Always creates ICON_MAX icons, so a short last page still has the full grid. The unused
		// icons are disabled below.
		for ( int index = 0; index < ICON_MAX; ++index )
		{
			GameObject SkillIcon           = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("CharacterScene/SkillIcon"));
			// The icon name uses the list position counted from 1. For example, on page 1
			// (OffsetCount 10) the first icon is SkillIcon011. This matches the mTargetPrefabName
			// that CreateGridIconList gave list entry 10, and SetIconInstantiate uses that match
			// to find this icon.
			SkillIcon.name                 = String.Format("SkillIcon{0:D3}", index + 1 + OffsetCount);
			SkillIcon.transform.parent     = GridIcon.transform;
			SkillIcon.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			SkillIcon.transform.localPosition = new  Vector3(0.0f, 0.0f, 0.0f);
            // The drag handler gets a reference back to this screen.
            SkillDragDropPowerUp DragDropPowerUp = SkillIcon.AddComponent<SkillDragDropPowerUp>();
			DragDropPowerUp.mSkillPowerUp  = this;
			// Tells UIGrid to lay the children out again once the icons are parented.
			GridIcon.GetComponent<UIGrid>().repositionNow = true;
            
            // The press delegate and the release delegate below both call onPressSkillIconButton,
            // with the icon itself as the argument.
            EventDelegate OnPress1         = new EventDelegate();
            {
                EventDelegate.Parameter Param = new EventDelegate.Parameter();
                Param.obj                  = SkillIcon;
                OnPress1.Set(this, "onPressSkillIconButton");
                OnPress1.parameters[0]     = Param;
            }
            SkillIcon.AddComponent<UIEventTrigger>();
            SkillIcon.GetComponent<UIEventTrigger>().onPress.Add(OnPress1);
            
            EventDelegate OnRelease        = new EventDelegate();
            {
                EventDelegate.Parameter Param = new EventDelegate.Parameter();
                Param.obj                  = SkillIcon;
                OnRelease.Set(this, "onPressSkillIconButton");
                OnRelease.parameters[0]    = Param;
            }
            SkillIcon.AddComponent<UIEventTrigger>();
            SkillIcon.GetComponent<UIEventTrigger>().onRelease.Add(OnRelease);
			
			// Only positions that exist in the list get card data and a picture.
			if (index + OffsetCount < mPrefabInfo.Count)
			{
                // The deck container is chosen by active_deck_id minus 1, so deck IDs count from
                // 1. Deck 1 uses mSkillBoxConteainer[0].
                Dictionary<string, object> user = Network.NetworkTask<Network.User>.instance.getUser() as Dictionary<string, object>;
                int deckId                 = (int)((long)user["active_deck_id"]);
                ViewCommon.SetCardMaterialParam(mPrefabInfo[index + OffsetCount], SkillIcon, mSceneResources.mSkillBoxConteainer[deckId - 1], false);
				// The picture loads asynchronously. LoadAssetBundle shows SkillPic once the
				// material is available.
				StartCoroutine( SetSkillAssetPath(SkillIcon, mPrefabInfo[index + OffsetCount].mPrefabName, mPrefabInfo[index + OffsetCount].mPrefabName, "skillIconPath") );
			}
			else {
                SkillIcon.GetComponent<BoxCollider>().enabled = false;
                SkillIcon.transform.FindChild("SkillPic").gameObject.SetActive( false );
            }
			
			// Greys out and disables an icon whose card already sits in a material slot. The icon
			// is also recorded in mCloneConteainer so the clear routines destroy it.
			foreach (SkillPrefabInfo SetBoxIcon in mMaterialBox)
			{
                if (mPrefabInfo.Count <= index + OffsetCount)
                {
                    break;
                }

                // Cards are matched by mCardId, so the same card is recognised on every page and
                // after every sort.
                if (SetBoxIcon != null && SetBoxIcon.mCardId == mPrefabInfo[index + OffsetCount].mCardId)
                {
                    Debug.Log("skillPowerUp Disable : true");
                    SkillIcon.transform.FindChild("Disable").gameObject.SetActive( true );
					SkillPowerUp.mCloneConteainer.Add( SkillIcon );
					SkillIcon.GetComponent<BoxCollider>().enabled = false;
                }
			}
			
            // The same greying applies when the icon's card is the base card.
            if ( mPrefabInfo.Count > index + OffsetCount &&
                 SkillPowerUp.mPowerUpBox       != null &&
                 SkillPowerUp.mPowerUpBox.mCardId == mPrefabInfo[index + OffsetCount].mCardId )
				{
                SkillIcon.transform.FindChild("Disable").gameObject.SetActive( true );
					SkillPowerUp.mCloneConteainer.Add( SkillIcon );
                    SkillIcon.GetComponent<BoxCollider>().enabled = false;
			}
		}
		
		// Added last, so during a slide the new grid is at index 1 and the old one at index 0.
		this.mGridIconList.Add( GridIcon );
        
        // Renames the icons in the slots so their names match the list positions of the new grid.
        SortRenameObject();
        
		yield break;
	}
	
	
    /// <summary>
    /// 30オブジェクト分の名称を変更する
    /// Perfabから生成したとき名称に数字がダブルため
    /// 名称を01から030まで並び換えし重複を回避する
    /// </summary>
    private void SortRenameObject()
    {
        // Renames the icons in the base slot and the material slots. The material loop skips null
        // slots.
        if (mPowerUpBox != null)
			RenameObjectBaseCard();
		
		if (mMaterialBox != null)
			RenameObjectMaterialCard();
    }
    
    
    /// <summary>
    /// 生成していたオブジェクトの名称を変更する
    /// 強化するオブジェクト
    /// </summary>
    private void RenameObjectBaseCard()
    {
        // Precondition: mPowerUpBox is not null and Box00/Grid00 has at least one child, because
        // GetChild(0) is read when the base card is found.
        Debug.Log("mCardId : " + mPowerUpBox.mCardId);
		// index is counted from 1 and is raised before the comparison. For example, a base card
		// third in mPrefabInfo renames the slot icon to SkillIcon003.
		int index                         = 0;

        // 3D  mBaseSkillFrame 3
		foreach (SkillPrefabInfo info in mPrefabInfo)
		{
            index++;
			// If the base card is not in the current filtered list, no rename happens here.
			if (mPowerUpBox.mCardId == info.mCardId)
				{
                GameObject baseSkill   = this.mBaseSkillFrame.transform.FindChild("Box00/Grid00").transform.GetChild(0).gameObject;
                Debug.Log("baseSkill.name before : " + baseSkill.name);
                // Writing the same name into mTargetPrefabName keeps the list entry and the slot
                // icon paired for later name-based lookups.
                baseSkill.name         = "SkillIcon" + index.ToString("000");
                info.mTargetPrefabName = baseSkill.name;
                Debug.Log("baseSkill.name after  : " + baseSkill.name);
            }
		}

        // 2D  mCharSelcetID
        Debug.Log("mCharSelcetID : " + mCharSelcetID);
        // "000" or an empty ID means no character filter, so the list-based name above is kept.
        if (mCharSelcetID == "000" || mCharSelcetID == string.Empty)
        {
            return;
        }

        // Follows card_id to mst_card_id to mst_equip_fighter_id, to find the fighter file name
        // the base card belongs to.
        System.Collections.IList cardRecordsPage     = Network.NetworkTask<Network.Card>.instance.getCards();
        System.Collections.IDictionary cardRecord    = Tools.Misc.recordSearch(cardRecordsPage, "card_id", mPowerUpBox.mCardId);
        
        System.Collections.IList mstCardRecordsPage  = Network.NetworkTask<Network.Card>.instance.getMstCards();
        System.Collections.IDictionary mstCardRecord = Tools.Misc.recordSearch(mstCardRecordsPage, "mst_card_id", (long)cardRecord["mst_card_id"]);

        List<object> mstFighter            = Network.NetworkTask<Network.Fighter>.instance.getMstFighters() as List<object>;
        // recordSearch may return null here when the fighter is missing, and the condition below
        // treats that like a different character.
        System.Collections.IDictionary mstFighterInfo = Tools.Misc.recordSearch(mstFighter, "mst_fighter_id", (long)mstCardRecord["mst_equip_fighter_id"]);
        // キャラ違う
        if (mstFighterInfo == null || ((string)mstFighterInfo["fighter_file_name"]) != mCharSelcetID)
        {
            // Under a character filter, a base card belonging to another fighter gets the fixed
            // name SkillIconBase, which matches no SkillIcon### icon in the grid.
            GameObject baseSkill   = this.mBaseSkillFrame.transform.FindChild("Box00/Grid00").transform.GetChild(0).gameObject;
            Debug.Log("materialSkill.name before : " + baseSkill.name);
            baseSkill.name         = "SkillIconBase";
            mPowerUpBox.mTargetPrefabName = baseSkill.name;
            Debug.Log("materialSkill.name after  : " + baseSkill.name);
        }
    }
    
    
    /// <summary>
    /// 生成していたオブジェクトの名称を変更する
    /// 素材するオブジェクト
    /// </summary>
    private void RenameObjectMaterialCard()
    {
        // 3D  mItemBoxesFrame 5
		for (int index = 0; index < SkillPowerUp.mMaterialBox.Length; index++)
		{
			// Only occupied slots are renamed. The slot index i selects the object
			// Box0(i+1)/Grid0(i+1).
			if ( SkillPowerUp.mMaterialBox[index] != null )
			{
                Debug.Log("mMaterialBox != null : " + index);
                Debug.Log("mCardId : " + SkillPowerUp.mMaterialBox[index].mCardId);
                // indexName counts from 1 over mPrefabInfo, like index in RenameObjectBaseCard.
                int indexName          = 0;
                foreach (SkillPrefabInfo info in mPrefabInfo)
                {
                    indexName++;
                    if ( SkillPowerUp.mMaterialBox[index].mCardId == info.mCardId )
                    {
                        Debug.Log("info.mCardId : " + info.mCardId);
                        // A slot object may have no child yet. The rename and the early break
                        // happen only when an icon is present.
                        if (this.mItemBoxesFrame.transform.FindChild("Box" + (index + 1).ToString("00") + "/Grid" + (index + 1).ToString("00")).transform.childCount > 0)
                        {
                            GameObject materialSkill = this.mItemBoxesFrame.transform.FindChild("Box" + (index + 1).ToString("00") + "/Grid" + (index + 1).ToString("00")).transform.GetChild(0).gameObject;
                            Debug.Log("materialSkill.name before : " + materialSkill.name);
                            // For example, a material that is fifth in mPrefabInfo makes the icon
                            // in its slot SkillIcon005.
                            materialSkill.name     = "SkillIcon" + indexName.ToString("000");
                            SkillPowerUp.mMaterialBox[index].mTargetPrefabName = materialSkill.name;
                            Debug.Log("materialSkill.name after  : " + materialSkill.name);
                            break;
                        }
                    }
                }

                // 2D  mCharSelcetID
                Debug.Log("mCharSelcetID : " + mCharSelcetID);
                // The fighter check repeats the base card logic for each occupied material slot.
                if (mCharSelcetID != "000" && mCharSelcetID != string.Empty)
                {
                    Debug.Log("mCardId : " + SkillPowerUp.mMaterialBox[index].mPrefabName);
                    
                    System.Collections.IList cardRecordsPage     = Network.NetworkTask<Network.Card>.instance.getCards();
                    System.Collections.IDictionary cardRecord    = Tools.Misc.recordSearch(cardRecordsPage, "card_id", SkillPowerUp.mMaterialBox[index].mCardId);
                    
                    System.Collections.IList mstCardRecordsPage  = Network.NetworkTask<Network.Card>.instance.getMstCards();
                    System.Collections.IDictionary mstCardRecord = Tools.Misc.recordSearch(mstCardRecordsPage, "mst_card_id", (long)cardRecord["mst_card_id"]);

                    List<object> mstFighter            = Network.NetworkTask<Network.Fighter>.instance.getMstFighters() as List<object>;
                    System.Collections.IDictionary mstFighterInfo = Tools.Misc.recordSearch(mstFighter, "mst_fighter_id", (long)mstCardRecord["mst_equip_fighter_id"]);
                    //キャラ違う
                    if (mstFighterInfo == null || ((string)mstFighterInfo["fighter_file_name"]) != mCharSelcetID)
                    {
                        if (this.mItemBoxesFrame.transform.FindChild("Box" + (index + 1).ToString("00") + "/Grid" + (index + 1).ToString("00")).transform.childCount > 0)
                        {
                            GameObject materialSkill = this.mItemBoxesFrame.transform.FindChild("Box" + (index + 1).ToString("00") + "/Grid" + (index + 1).ToString("00")).transform.GetChild(0).gameObject;
                            Debug.Log("materialSkill.name before : " + materialSkill.name);
                            // A material card of another fighter gets a per-slot name. Slot 0
                            // becomes SkillIconMat001 and slot 4 becomes SkillIconMat005.
                            materialSkill.name     = "SkillIconMat" + (index + 1).ToString("000");
                            SkillPowerUp.mMaterialBox[index].mTargetPrefabName = materialSkill.name;
                            Debug.Log("materialSkill.name after  : " + materialSkill.name);
                        }
                    }
                }
            }
        }
    }
    
    
	/// <summary>
	/// Places the new grid, fetches and sorts the owned skills, applies the character filter, and
	/// sets the Next button. offsetCount is the page's first position counted from 1 and is passed
	/// on to getSkillIconPrefabNames.
	/// </summary>
	private IEnumerator CreateGridIconList(GameObject ItemStorage, GameObject GridIcon, float OffSet, int offsetCount)
	{
		GridIcon.name                      = "GridIconList";
		GridIcon.transform.parent          = ItemStorage.transform;
		GridIcon.transform.localScale      = new Vector3(1,1,1);
		// Resting position is x = -205 and y = 27. A sliding page starts START_POS to the left or
		// right of it.
		GridIcon.transform.localPosition   = new Vector3(-205 + OffSet, 27, 0);
		// Dropped items are reparented into the grid created most recently.
		ItemStorage.GetComponent<UIDragDropContainer>().reparentTarget = GridIcon.transform;
		// 選択したスキル情報
		this.mPrefabInfo                   = ViewCommon.getSkillIconPrefabNames("Isk", offsetCount);
		   
		// Keeps a copy of the first fetched list only. Later calls leave mPrefabInfoAll as it is.
		if (mPrefabInfoAll == null ) 
			mPrefabInfoAll                 = new List<SkillPrefabInfo>(this.mPrefabInfo);
		
		// Sorting happens before filtering, so the filtered lists keep the sorted order.
		ViewCommon.SkillInfoSort(mPrefabInfo, mSortType, (MenuCharacterSceneManager.SORT_ORDER)mSortOrder);
		
		// 所持スキル一覧
		if ( this.mCharSelcetID == "999" )
		{
			// The "999" ID keeps every entry whose prefab name starts with neither "Isk" nor
			// "Ico6".
			mSkillSetBoxList.Clear();
			foreach ( SkillPrefabInfo info in mPrefabInfo )
				if ( !info.mPrefabName.StartsWith("Isk") && !info.mPrefabName.StartsWith("Ico6") )
					mSkillSetBoxList.Add( info );
			
			this.mPrefabInfo.Clear();
			this.mPrefabInfo               = mSkillSetBoxList;
		}
		// キャラ名が一致するスキルを抽出する
		else if ( this.mCharSelcetID != "000" && this.mCharSelcetID != string.Empty )
		{
            // Other IDs keep only the entries whose prefab name starts with "Isk" followed by the
            // ID, while mSkillSetBoxList keeps every entry.
            List<SkillPrefabInfo> FilteringCharacterList = new List<SkillPrefabInfo>();
            mSkillSetBoxList.Clear();
			// キャラ別スキルフィルタリング
			string CharactorID             = "Isk" + mCharSelcetID;
			foreach ( SkillPrefabInfo charNameInfo in mPrefabInfo )
            {
                if (charNameInfo.mPrefabName.StartsWith(CharactorID))
                {
                    FilteringCharacterList.Add(charNameInfo);
                }
                // Added for every entry, so ReSetSkillSlot can find slot cards that the filter
                // hides.
                mSkillSetBoxList.Add( charNameInfo );
            }
            
			this.mPrefabInfo.Clear();
			// From here on the grid shows only this character's skills.
			this.mPrefabInfo               = FilteringCharacterList;
		}
		// 全スキル（Ico6除く）
		else  {
            // With no filter, only names starting with "Ico6" are dropped.
            mSkillSetBoxList.Clear();
            foreach (SkillPrefabInfo info in mPrefabInfo)
                if (!info.mPrefabName.StartsWith("Ico6"))
                {
                    mSkillSetBoxList.Add( info );
                }
            
            this.mPrefabInfo.Clear();
            // After this assignment mPrefabInfo and mSkillSetBoxList refer to the same list
            // object.
            this.mPrefabInfo               = mSkillSetBoxList;
        }
		
		// Sets Next from the filtered list and the current page. setButtonNextStart checks again
		// after each page change.
		mButtonNext.SetActive(ViewCommon.IsNextPage(this.mPrefabInfo, ICON_MAX, mSkillBoxPage));
		// Numbers every entry in display order as SkillIcon001, SkillIcon002 and so on. These are
		// the same names LoadGridIconList gives the icons.
		int index                          = 1;
		foreach ( SkillPrefabInfo info in this.mPrefabInfo )
            info.mTargetPrefabName         = String.Format("SkillIcon{0:D3}", index++);
         
		yield break;
	}
	
	/// <summary>
	/// Target of both the press and the release delegates on each storage icon. It forwards the
	/// icon to ViewSkillInfo with this screen's dialog.
	/// </summary>
	public void onPressSkillIconButton( GameObject go )
	{
		ViewSkillInfo.onPressSkillIconButton(mSkillInfoDialog, go, false);
	}

	/// <summary>
	/// スキル詳細ダイアログ表示・非表示
	/// </summary>
	/// <param name="Status">表示：ON　非表示：OFF</param>
	/// <param name="SelectNo">選択したスプライトのリスト番号</param>
	public void setSkillInfoDialog( bool Status, int SelectNo = -1 )
	{
		// The dialog is toggled first. When hiding it, nothing else runs, so the default SelectNo
		// of -1 is valid only for hiding.
		this.mSkillInfoDialog.SetActive( Status );
		if (!Status)
			return;
		
        // SelectNo indexes mPrefabInfo, so it must be a position in the current filtered list. The
        // card is followed to its master record to get the name.
        List<object> cards                 = Network.NetworkTask<Network.Card>.instance.getCards() as List<object>;
		Dictionary<string, object> cardData = Tools.Misc.recordSearch(cards, "card_id", mPrefabInfo[SelectNo].mCardId) as Dictionary<string, object>;
		
        List<object> mstCards               = Network.NetworkTask<Network.Card>.instance.getMstCards() as List<object>;
		Dictionary<string, object> mstCard  = Tools.Misc.recordSearch(mstCards, "mst_card_id", Convert.ToInt64(cardData["mst_card_id"])) as Dictionary<string, object>;
		
        JsonManager.Create("BattleSelectMessage.json", "message", null);
		
		string SkillInfomationCaption      = JsonManager.GetDictionary("BATTLE_SELECT_MSG_SKILL_INFO_TITLE")["jp"].ToString();
		NGUIMisc.setLabel("SkillInfoDialog/CommonWindow/TiltleBg/HeaderText", SkillInfomationCaption);
		NGUIMisc.setLabel("SkillInfoDialog/SkillInfoSet/SkillName", (string)mstCard["card_name"]);
		// Level, attack and cost come from the list entry, not from the server record.
		NGUIMisc.setLabel("SkillInfoDialog/SkillInfoSet/LevelVar",  mPrefabInfo[SelectNo].mLevel);
		NGUIMisc.setLabel("SkillInfoDialog/SkillInfoSet/AtkVar",    mPrefabInfo[SelectNo].mAttack);
		NGUIMisc.setLabel("SkillInfoDialog/SkillInfoSet/SpiritsVar",mPrefabInfo[SelectNo].mCost);
		
		string ShowTextSkillAbility        = JsonManager.GetDictionary("BATTLE_SELECT_MSG_SKILL_EFFECT")["jp"].ToString();
		NGUIMisc.setLabel("SkillInfoDialog/SkillInfoSet/SkillAbility", ShowTextSkillAbility);
		// The skill text depends on the card's grade, which is passed along with the skill ID. The
		// leader skill below works the same way.
		ViewCommon.ViewCardSkill(mSkillInfoDialog.transform.FindChild("SkillInfoSet/SkillAbilityVar").gameObject, (long)cardData["mst_card_skill_id"], (long)cardData["card_grade"]);
		
		string ShowTextLeaderSkillAbility  = JsonManager.GetDictionary("BATTLE_SELECT_MSG_LEADER_EFFECT")["jp"].ToString();
		NGUIMisc.setLabel("SkillInfoDialog/SkillInfoSet/LeaderSkillAbility", ShowTextLeaderSkillAbility);
		ViewCommon.ViewLeaderSkill(mSkillInfoDialog.transform.FindChild("SkillInfoSet/LeaderSkillAbilityVar").gameObject, (long)cardData["mst_card_leader_skill_id"], (long)cardData["card_grade"]);
		
		string FileName                    = mPrefabInfo[SelectNo].mPrefabName; // ファイル名取得
		GameObject SkillInfoIcon           = this.mDialogPanel.transform.FindChild("SkillInfoDialog/SkillInfoSet/SkillIcon").gameObject;
		GameObject Pic                     = SkillInfoIcon.transform.FindChild("SkillPic").gameObject;
		// Passing null instead of a deck container means no deck is used for the dialog icon.
		ViewCommon.SetCardMaterialParam(mPrefabInfo[SelectNo], SkillInfoIcon, null, false );
        ViewCommonMono.instance.SetSkillAssetPath(Pic, FileName, "skillIconPath", this.mSceneResources);
	}
	
	// ドラッグ＆ドロップで入れ替えた際にスキルスロットを再設定
	private void ReSetSkillSlot()
	{
		Debug.Log("ReSetSkillSlot : start");
		// indexName counts every slot, null or not, so a card in mMaterialBox[2] returns to
		// Box03/Grid03.
		int indexName                      = 0;

		// Rebuilds the base icon from the matching entry in mSkillSetBoxList and replaces
		// mPowerUpBox with that entry.
		foreach ( SkillPrefabInfo info in this.mSkillSetBoxList )
		{
            // 強化先
            if ( mPowerUpBox != null && mPowerUpBox.mCardId == info.mCardId )
            {
                // GameObject.Find searches the scene by path, so this needs the BaseSkill
                // hierarchy to be active.
                GameObject BoxGrid         = GameObject.Find("BaseSkill/Box00/Grid00");
                SetIconInstantiate(info, BoxGrid);
                mPowerUpBox                = info;
				break;
			}
		}
		
        // 素材
        foreach ( SkillPrefabInfo Material in mMaterialBox )
        {
            // For each material slot, finds its card in mSkillSetBoxList by mCardId and recreates
            // the icon in that slot.
            foreach ( SkillPrefabInfo info in this.mSkillSetBoxList )
            {
                if ( Material != null && Material.mCardId == info.mCardId )
                {
                    GameObject ItemBoxs        = GameObject.Find("ItemBoxs");
                    // For example, indexName 0 gives the path Box01/Grid01.
                    string SetBoxName          = string.Format("Box{0:D2}", (indexName + 1));
                    string SetGridName         = string.Format("Grid{0:D2}", (indexName + 1));
                    GameObject BoxGrid         = ItemBoxs.transform.FindChild(SetBoxName + "/" + SetGridName).gameObject;
                    
                    SetIconInstantiate(info, BoxGrid);
                    
                    Debug.Log("mMaterialBox : writing");
					// The slot now refers to the list entry, which carries the current
					// mTargetPrefabName.
					mMaterialBox[indexName]    = info;
					break;
				}
			}
			// Raised for every slot, so slot positions never shift.
			indexName++;
		}
	}
	
	/// <summary>
	/// Spawns a slot icon for SkillInfo inside BoxGrid, then greys out the storage icon for the
	/// same card.
	/// </summary>
	private void SetIconInstantiate(SkillPrefabInfo SkillInfo, GameObject BoxGrid)
	{
		GameObject SetMatIcon              = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("CharacterScene/SkillIcon"));
		// The icon takes the card's mTargetPrefabName. The loop below relies on that name to find
		// the matching storage icon.
		SetMatIcon.name                    = SkillInfo.mTargetPrefabName;
		SetMatIcon.transform.parent        = BoxGrid.transform;
		SetMatIcon.transform.localScale    = new Vector3(1.0f, 1.0f, 1.0f);
		SetMatIcon.transform.localPosition = new  Vector3(0.0f, 0.0f, 0.0f);
		SkillDragDropPowerUp DragDropPowerUp  = SetMatIcon.AddComponent<SkillDragDropPowerUp>();
		DragDropPowerUp.mSkillPowerUp      = this;
		
        Dictionary<string, object> user = Network.NetworkTask<Network.User>.instance.getUser() as Dictionary<string, object>;
        int deckId                         = (int)((long)user["active_deck_id"]);
        // Uses the active deck's container, as LoadGridIconList does.
        ViewCommon.SetCardMaterialParam(SkillInfo, SetMatIcon, mSceneResources.mSkillBoxConteainer[deckId - 1], false);
        StartCoroutine( SetSkillAssetPath(SetMatIcon,
                             SkillInfo.mPrefabName,
                             SkillInfo.mPrefabName,
                             "skillIconPath") );
                             
        //強化orマテで使用したら選択不可にする
        GameObject BoxSkillIconList        = GameObject.Find("ItemStorage/GridIconList").gameObject;
        // Scans the first GridIconList under ItemStorage that GameObject.Find returns. At most one
        // icon is disabled because of the break.
        for ( int index = 0; index < BoxSkillIconList.transform.childCount; ++index )
        {
            GameObject SelectBoxIcon       = BoxSkillIconList.transform.GetChild(index).gameObject;
            
            // A match disables the storage icon and records it in mCloneConteainer, so the clear
            // routines destroy it.
            if ( SelectBoxIcon.name == SkillInfo.mTargetPrefabName )
            {
                SelectBoxIcon.transform.FindChild("Disable").gameObject.SetActive( true );
                SkillPowerUp.mCloneConteainer.Add( SelectBoxIcon );
                SelectBoxIcon.GetComponent<BoxCollider>().enabled = false;
                break;
            }
        }
    }
    
	// <<ボタン
	public void ButtonNext()
	{
		// Ignores presses while a slide is still running. Update clears mButtonStatus when the
		// slide ends.
		if ( this.mButtonStatus )
			return;
		
		this.mButtonStatus = true;
		
		StartCoroutine( setButtonNextStart() );
	}

	/// <summary>
	/// Moves one page forward. The page index must change before SlideGridIconList reads it to
	/// compute the new page's first index.
	/// </summary>
	private IEnumerator setButtonNextStart()
	{
		// For example, going from page 0 to page 1 builds the grid for positions 10 to 19.
		++mSkillBoxPage;

		StartCoroutine( SlideGridIconList( SkillPowerUp.SlideType.NEXT ) );

		// The new grid already exists when this wait starts, because the slide coroutine ran up to
		// its first yield.
		yield return new WaitForSeconds ( MOVE_WAIT );

		// Starts the grid movement in Update. The Back button is always valid after moving
		// forward.
		mPageUpdate = true;
		mButtonBack.SetActive( true );
		// Next is checked against the new page.
		mButtonNext.SetActive(ViewCommon.IsNextPage(mPrefabInfo, ICON_MAX, mSkillBoxPage));
		AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
		
		yield break;
	}
	
	// >>ボタン
	public void ButtonBack()
	{
		// Same guard as ButtonNext.
		if ( this.mButtonStatus )
			return;
		
		this.mButtonStatus = true;
		
		StartCoroutine( setButtonBackStart() );
	}
	
	/// <summary>
	/// Moves one page back. The Back button hides once page 0 is reached.
	/// </summary>
	private IEnumerator setButtonBackStart()
	{
		--mSkillBoxPage;

		StartCoroutine( SlideGridIconList( SkillPowerUp.SlideType.BACK ) );
		
		yield return new WaitForSeconds ( MOVE_WAIT );
		
		mPageUpdate = true;
		mButtonNext.SetActive( true );
		
		// Page 0 has nothing before it, so Back is hidden there.
		if ( mSkillBoxPage <= 0 )
			mButtonBack.SetActive( false );
		
		AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
		
		yield break;
	}
	
	/// <summary>
	/// Shows the mask, builds the grid for the new page off screen, and sets the speed sign. Update
	/// then moves both grids.
	/// </summary>
	private IEnumerator SlideGridIconList( SkillPowerUp.SlideType type )
	{
		// The mask stays on until Update ends the slide.
		mMaskCllider.SetActive( true );
		// 中央オブジェクトに配置する最大数を求める
		int SKILL_ICON_MAX             = mSkillBoxPage * ICON_MAX;
		// For example, NEXT from page 0 to page 1 gives a first index of 10 and places the new
		// grid at x = -205 + 640 = 435.
		float START_OFFSET             = type == SkillPowerUp.SlideType.NEXT ? SkillPowerUp.START_POS : -SkillPowerUp.START_POS;
		
		// LoadGridIconList runs fully inside this call, so the new grid is in mGridIconList[1]
		// before the next line runs.
		StartCoroutine( LoadGridIconList( SKILL_ICON_MAX, START_OFFSET ) );
		// NEXT moves left at -2000 units per second and BACK moves right at +2000. GetEntPosition
		// reads the sign to pick the arrival test.
		this.mSpeedAdd                 = type == SkillPowerUp.SlideType.NEXT ? -MOVE_SPEED : MOVE_SPEED;
		
		yield return null;
	}

	/// <summary>
	/// Signed slide velocity, set by SlideGridIconList and read by Update and GetEntPosition.
	/// </summary>
	private float mSpeedAdd                     = 0.0f;
	
	/// <summary>
	/// Moves every grid by the same amount each frame while mPageUpdate is set. At 60 fps a grid
	/// moves about 33.3 units per frame, so 640 units take about 20 frames.
	/// </summary>
	private void Update()
	{
		if ( mPageUpdate )
		{
			// Precondition: the list holds the old grid at [0] and the new grid at [1] for as long
			// as mPageUpdate is true.
			foreach ( GameObject obj in mGridIconList )
			{
				Vector3 PosUp          = obj.transform.localPosition;
				PosUp.x               += mSpeedAdd * Time.deltaTime;
				obj.transform.localPosition = PosUp;
				
				// Only the new grid's position decides the end, and the check runs after each grid
				// is moved.
				if ( GetEntPosition( mGridIconList[1].transform.localPosition ) )
				{
					// Snaps the new grid to x = -205 exactly, because the last frame may
					// overshoot.
					mGridIconList[1].transform.localPosition = new Vector3(-205, mGridIconList[1].transform.localPosition.y, mGridIconList[1].transform.localPosition.z);
					mPageUpdate        = false;
					this.mButtonStatus = false;
					// The old grid is destroyed and removed, which leaves the new grid at index 0
					// for the next slide. The loop breaks because the list changed.
					Destroy( mGridIconList[0] );
					Resources.UnloadUnusedAssets();
					mGridIconList.Remove( mGridIconList[0] );
					mMaskCllider.SetActive( false );
					break;
				}
			}
		}
	}
    
    
    /// <summary>
    /// スライド先の位置に到達したか判定する
    /// </summary>
    /// <returns>到達していれば true</returns>
    public bool GetEntPosition( Vector3 pos )
    {
		// With a positive speed (BACK) the grid has arrived once x >= -205. Otherwise it has
		// arrived once x <= -205. A speed of zero uses the second test.
		int ret                        = 0;
		if( mSpeedAdd > 0 )
		{
			ret                            = pos.x >= -205 ? 1 : 0;
		}
		else
			ret                            = pos.x <= -205 ? 1 : 0;
		
		return ret == 1;
    }
    
    
    /// <summary>
    /// True only when card_level equals max_card_level. Both values must be boxed longs for the
    /// casts to succeed.
    /// </summary>
    private bool CheckLvMax(Dictionary<string, object> baseCardInfo)
    {
        if ((long)baseCardInfo["card_level"] == (long)baseCardInfo["max_card_level"])
        {
            return true;
        }
        return false;
    }
    
    
    /// <summary>
    /// Counts how many grades the materials would add. It stores the raw total in mGainGradeMat and
    /// returns the total clamped to MaxCardGrade.
    /// </summary>
    private long CheckMaterialEvolution(Dictionary<string, object> baseCardInfo, List<object> materialCards)
    {
        long gainGradeMat           = 0L;
        bool extraEvoFlag           = false;
        foreach (Dictionary<string, object> card in materialCards)
        {
            Debug.Log("baseCardInfo mst_card_id : " + (long)baseCardInfo["mst_card_id"]);
            Debug.Log("mat mst_card_id : " + (long)card["mst_card_id"]);
            // A material with the base card's mst_card_id adds its own card_grade.
            if ((long)baseCardInfo["mst_card_id"] == (long)card["mst_card_id"]) {
                gainGradeMat       += (long)card["card_grade"];
            }

            // Any evolution material in the set turns on the second counting pass below.
            if ((long)card["card_type"] == SkillPowerUp.CARD_TYPE_MAT_EVOLUTION)
            {
                extraEvoFlag        = true;
            }
        }

        // Each evolution material whose rarity is at least the base card's rarity adds one grade.
        if (extraEvoFlag)
        {
            long rareMin            = (long)baseCardInfo["card_rarelity"];
            foreach (Dictionary<string, object> card in materialCards)
            {// ベース以上のレアリティの進化素材を数える
                if ((long)card["card_type"] == SkillPowerUp.CARD_TYPE_MAT_EVOLUTION
                 && rareMin <= (long)card["card_rarelity"]) {
                    ++gainGradeMat;
                }
            }

        }
        // Stored before clamping. For example, a grade-4 base with same-card materials of grade 1
        // and 2 and one evolution material of equal rarity stores 4.
        mGainGradeMat               = (int)gainGradeMat;
        // The same example returns 2, because 4 + 4 exceeds a cap of 6 and the value is cut to 6 -
        // 4.
        if ((long)baseCardInfo["card_grade"] + gainGradeMat > SkillPowerUp.MaxCardGrade)
        {
            gainGradeMat            = SkillPowerUp.MaxCardGrade - (long)baseCardInfo["card_grade"];
        }
        return gainGradeMat;
    }
    
    
	/// <summary>
	/// 強化確認ダイアログ情報設定
	/// </summary>
	public void setPowerUpInfo()
	{
        // Refreshes the main screen from the slots. It builds the material records, then the base
        // labels, bars, price and button state, then blanks everything if there are no materials.
        List<object> cards                     = Network.NetworkTask<Network.Card>.instance.getCards() as List<object>;
		List<object> materialCards             = new List<object>();
		// Material records follow slot order and skip empty slots.
		foreach ( SkillPrefabInfo material in mMaterialBox )
		{
			if ( material != null )
			{
				Debug.Log ( "materialCards.Add : " );
				materialCards.Add(Tools.Misc.recordSearch(cards, "card_id", material.mCardId));
			}
		}
		
		// Without a base card, the else branch below blanks the labels and disables the power-up
		// button.
		if ( mPowerUpBox != null )
		{
            long baseCardId                    = mPowerUpBox.mCardId;
            Dictionary<string, object> baseCardInfo  = Tools.Misc.recordSearch(cards, "card_id", baseCardId) as Dictionary<string, object>;
            
            // check MAX Level
            string showBeforeLabel             = "";
            if (CheckLvMax(baseCardInfo))
            {
                showBeforeLabel = "[493200]" + Convert.ToString(baseCardInfo["card_level"]) + "[-][FF0000](MAX)[-]";
            }
            else
            {
                showBeforeLabel = "[493200]" + Convert.ToString(baseCardInfo["card_level"]) + "[-]";
            }
            // Exp still needed before the next level. The limit-break branch below may recompute
            // it.
            long nextExp                       = (long)baseCardInfo["max_card_exp"] - (long)baseCardInfo["card_exp"];
			// Exp of 0 short-circuits to 0. For example, 150 of 600 gives 0.25.
			float beforeBar                    = (long)baseCardInfo["card_exp"] == 0 ? 0 : (float)(long)baseCardInfo["card_exp"] / (long)baseCardInfo["max_card_exp"];
            float afterBar                     = 0.0f;

			// 素材なし時は「NaN」になることを防ぐ。
			if (materialCards.Count > 0)
			{// 素材あり
                // Fills AfterInfo with price, gain_exp and card_grade. The price label reads it
                // right after.
                calcPowerUp(baseCardInfo, materialCards);
                NGUIMisc.setLabel("CenterAnchor/SkillPowerUp/PriceVar", (long)AfterInfo["price"]);

                // This makes a second CheckMaterialEvolution call on the same inputs, so it
                // returns the same value calcPowerUp saw.
                long gainGradeMat          = CheckMaterialEvolution(baseCardInfo, materialCards);

                // Below max level the after bar is (exp + gain) / max_card_exp and can exceed 1.
                // For example, 150 + 900 over 600 gives 1.75.
                if ((long)baseCardInfo["card_level"] != (long)baseCardInfo["max_card_level"]) {
                    afterBar               = ((long)baseCardInfo["card_exp"] + AfterInfo["gain_exp"]) / (float)(long)baseCardInfo["max_card_exp"];
                }
                else if (0 < gainGradeMat)
                {// checked lv max and exceeding exp
                    // At max level with a grade gain, each new grade's gain_max_card_level is
                    // summed from the grade table to see whether the level cap rises.
                    System.Collections.IList mstCardGradeRecordsPage = Network.NetworkTask<Network.Card>.instance.getMstCardGrades();
                    System.Collections.IList mstCardGradeRecords     = Tools.Misc.recordSearches(mstCardGradeRecordsPage, "mst_card_grade_id", (long)baseCardInfo["mst_card_grade_id"]);
                    long calcNeedExpMax        = (long)baseCardInfo["max_card_exp"];
                    long addMaxCardLevel       = 0L;
                    long exceedFromLimit       = 0L;

                    // Walks the grades current+1 up to current+gain.
                    for (int i = 0; i < gainGradeMat; ++i)
                    {
                        // Grades without a table record fall through to the limit calculation.
                        System.Collections.IDictionary gradeRecord = Tools.Misc.recordSearch(mstCardGradeRecords, "card_grade", (long)baseCardInfo["card_grade"] + (i + 1));
                        if (gradeRecord != null)
                        {
                            addMaxCardLevel += (long)gradeRecord["gain_max_card_level"];
                        }
                        else if (gradeRecord == null && (long)baseCardInfo["card_grade"] + (i + 1) > 6)
                        {
                            // For grades above 6 that have no record, CalcCardGradeLimit supplies
                            // gain_limit_level. The value is assigned, not added, so only the last
                            // such grade counts.
                            System.Collections.IDictionary item = ViewCommonMono.CalcCardGradeLimit(baseCardInfo, (int)(long)baseCardInfo["card_grade"] + (i + 1));
                            exceedFromLimit        = (int)item["gain_limit_level"];
                        }
                    }
                    // The limit value is added once after the loop.
                    addMaxCardLevel                += exceedFromLimit;
                    // When the cap rises, the next level's card_exp replaces max_card_exp as the
                    // bar's denominator, if that record exists.
                    if (1 <= addMaxCardLevel)
                    {
                        List<object> cardLevels      = Network.NetworkTask<Network.Card>.instance.getMstCardLevels() as List<object>;
                        List<object> mstCardLevelRecords   = Tools.Misc.recordSearches(cardLevels, "mst_card_level_id", (long)baseCardInfo["mst_card_level_id"]) as List<object>;
                        System.Collections.IDictionary nextLvRecord    = Tools.Misc.recordSearch(mstCardLevelRecords, "card_level", (long)baseCardInfo["card_level"] + 1);
                        if (nextLvRecord != null && nextLvRecord.Contains("card_exp"))
                        {
                            calcNeedExpMax     = (long)nextLvRecord["card_exp"];
                        }
                    }
                    // Bar and remaining exp are measured against the next level's requirement.
                    afterBar                       = ((float)(long)baseCardInfo["card_exp"] + AfterInfo["gain_exp"]) / calcNeedExpMax;
                    nextExp                        = calcNeedExpMax - (long)baseCardInfo["card_exp"];
                }
                else
                {
                    // At max level with no grade gain, no exp can be gained, so the after bar
                    // stays empty.
                    afterBar                       = 0.0f;
                }
                // Materials and a base card are present, so the button becomes usable.
                mPowerUpButton.transform.FindChild("Disable").gameObject.SetActive( false );
			}
			
            NGUIMisc.setLabel("CenterAnchor/SkillPowerUp/BaseSkill/SkillName", (string)baseCardInfo["card_name"]);
            // The MAX label already shows the cap, so only non-max levels get "/ max_card_level".
            if (showBeforeLabel.Contains("MAX"))
            {
                NGUIMisc.setLabel("CenterAnchor/SkillPowerUp/BaseSkill/LevelVar", showBeforeLabel);
            }
            else 
            {
                NGUIMisc.setLabel("CenterAnchor/SkillPowerUp/BaseSkill/LevelVar", showBeforeLabel + " / " + (long)baseCardInfo["max_card_level"]);
            }
            NGUIMisc.setLabel("CenterAnchor/SkillPowerUp/BaseSkill/ExpVar", (long)baseCardInfo["card_exp"] + " / " + (long)baseCardInfo["max_card_exp"]);
            NGUIMisc.setLabel("CenterAnchor/SkillPowerUp/BaseSkill/NextExp", nextExp);
			NGUIMisc.setBar ("CenterAnchor/SkillPowerUp/BeforeExpBar", beforeBar);
			NGUIMisc.setBar ("CenterAnchor/SkillPowerUp/AfterExpBar", afterBar);
		}
		else
		{
            NGUIMisc.setLabel("CenterAnchor/SkillPowerUp/BaseSkill/SkillName", string.Empty);
            NGUIMisc.setLabel("CenterAnchor/SkillPowerUp/BaseSkill/LevelVar", string.Empty);
            NGUIMisc.setLabel("CenterAnchor/SkillPowerUp/BaseSkill/ExpVar", string.Empty);
            NGUIMisc.setLabel("CenterAnchor/SkillPowerUp/BaseSkill/NextExp", string.Empty);
            NGUIMisc.setLabel("CenterAnchor/SkillPowerUp/PriceVar", string.Empty);
			NGUIMisc.setBar ("CenterAnchor/SkillPowerUp/BeforeExpBar", 0.0f);
			NGUIMisc.setBar ("CenterAnchor/SkillPowerUp/AfterExpBar", 0.0f);
			mPowerUpButton.transform.FindChild("Disable").gameObject.SetActive( true );
		}

		// Applies after both branches. With no materials the price is blank, the after bar is
		// empty and the button is disabled, whatever the base state.
		if (materialCards.Count == 0)
		{
            NGUIMisc.setLabel("CenterAnchor/SkillPowerUp/PriceVar", string.Empty);
			NGUIMisc.setBar ("CenterAnchor/SkillPowerUp/AfterExpBar", 0.0f);
			mPowerUpButton.transform.FindChild("Disable").gameObject.SetActive( true );
		}
	}
	
	/// <summary>
	/// 強化ボタン処理
	/// </summary>
	public void PowerUpButton()
	{
		// Does nothing without a base card.
		if ( SkillPowerUp.mPowerUpBox == null )
		{
			Debug.Log ( "mPowerUpBox == null : " );
			return;
		}
		
		//スキルが対象かチェック
		for ( int index = 0; index < mMaterialBox.Length; index++ )
		{
			// Every occupied slot is checked. One material that is set in a deck or protected
			// blocks the whole composite.
			if ( mMaterialBox[index] != null )
			{
				// CheckDeckSetting reports whether the card is used in a deck. mIsProtected equal
				// to 1 marks a protected card.
				if ( ViewCommon.CheckDeckSetting(mMaterialBox[index]) || mMaterialBox[index].mIsProtected == 1 )
				{
					JsonManager.Create("CharacterMenuMessage.json", "message", null);
					string DialogError         = JsonManager.GetDictionary("CHARA_MENU_MSG_DIALOG_DECK_MATERIAL_ERROR_TITLE")["jp"].ToString();
					string DialogMsgError      = JsonManager.GetDictionary("CHARA_MENU_MSG_DIALOG_DECK_MATERIAL_ERROR_MSG")  ["jp"].ToString();
					ViewCommonMono.instance.CreateCommonOkDialog( DialogError, DialogMsgError, delegate(ViewCommonMono.ButtonResultId buttonId) {
                        });
					return;
				}
			}
		}

		// The confirmation dialog opens before it is filled in.
		this.mSkillPowerUpDialog.SetActive( true );

		//強化後Sprite名作り
		
		//表示物生成
		string InstantiateSpriteName       = "Csk" + SkillPowerUp.mPowerUpBox.mPrefabName.Substring(3);
		GameObject SkillPowerUpInfo        = GameObject.Find("DialogPanel/SkillPowerUpDialog/SkillCardPos/SkillCard2");
		
        // Reads the current server record of the base card and its level table.
        List<object> cards                     = Network.NetworkTask<Network.Card>.instance.getCards() as List<object>;
		Dictionary<string, object> baseCardInfo  = Tools.Misc.recordSearch(cards, "card_id", SkillPowerUp.mPowerUpBox.mCardId) as Dictionary<string, object>;
        List<object> cardLevels                  = Network.NetworkTask<Network.Card>.instance.getMstCardLevels() as List<object>;
		List<object> mstCardLevelRecords         = Tools.Misc.recordSearches(cardLevels, "mst_card_level_id", (long)baseCardInfo["mst_card_level_id"]) as List<object>;
		
		// Precondition: AfterInfo holds a projection from calcPowerUp for this selection, which
		// setPowerUpInfo produces. The difference is the projected number of grade steps.
		long additionGradeMat            = this.AfterInfo["card_grade"] - (long)baseCardInfo["card_grade"];
		// Grade minus 1 selects the star sprite below.
		int gradeMat                     = this.AfterInfo["card_grade"] - 1;
		long calcNeedExpMax              = (long)baseCardInfo["max_card_exp"];
		long calcMaxLevel                = (long)baseCardInfo["max_card_level"];
		long addMaxCardLevel             = 0L;
		{// 限界突破積算
			// Same limit-break sum as setPowerUpInfo. Here the sum also raises calcMaxLevel, which
			// setGainLevel uses as its stop level.
			if (additionGradeMat > 0)
			{
				System.Collections.IList mstCardGradeRecordsPage  = Network.NetworkTask<Network.Card>.instance.getMstCardGrades();
				System.Collections.IList mstCardGradeRecords      = Tools.Misc.recordSearches(mstCardGradeRecordsPage, "mst_card_grade_id", (long)baseCardInfo["mst_card_grade_id"]);
				long exceedFromLimit              = 0;
				
				// Walks the grades current+1 up to the projected grade.
				for ( int i = 0; i < additionGradeMat; ++i )
				{
					System.Collections.IDictionary gradeRecord = Tools.Misc.recordSearch(mstCardGradeRecords, "card_grade", (long)baseCardInfo["card_grade"] + (i + 1) );
					if ( null != gradeRecord )
					{
						// 限界突破
						addMaxCardLevel += (long)gradeRecord["gain_max_card_level"];
					}
					else if ( null == gradeRecord && (long)baseCardInfo["card_grade"] + (i + 1) > 6 )
					{// 上限突破
						// Grades above 6 without a record use CalcCardGradeLimit. The assignment
						// keeps only the last value.
						System.Collections.IDictionary item   = ViewCommonMono.CalcCardGradeLimit(baseCardInfo, (int)(long)baseCardInfo["card_grade"] + (i + 1));
						exceedFromLimit           = (int)item["gain_limit_level"];
					}
				}
				// The limit value is added once after the loop.
				addMaxCardLevel                     += exceedFromLimit;
				if ( 1 <= addMaxCardLevel )
				{
					// For example, a max level of 40 with a sum of 10 gives a new cap of 50.
					calcMaxLevel                   += addMaxCardLevel;
					
					System.Collections.IDictionary nextLvRecord    = Tools.Misc.recordSearch(mstCardLevelRecords, "card_level", (long)baseCardInfo["card_level"] + 1);
					if ( null != nextLvRecord && nextLvRecord.Contains("card_exp") )
					{
						calcNeedExpMax                 = (long)nextLvRecord["card_exp"];
					}
				}
			}
		}
		// For example, exp 100 against a requirement of 300 gives 200.
		long nextExp                     = calcNeedExpMax - (long)baseCardInfo["card_exp"];
		
		// Bars are relative to calcNeedExpMax, the next level's requirement when the cap rises.
		float beforeExp                  = (long)baseCardInfo["card_exp"] == 0 ? 0 : (float)(long)baseCardInfo["card_exp"] / calcNeedExpMax;
		float afterExp                   = ((float)(long)baseCardInfo["card_exp"] + AfterInfo["gain_exp"]) / calcNeedExpMax;
		long gainExp                     = 0;

		// Level gain is computed only when the card is below max level or the grade rises.
		if ( !this.CheckLvMax(baseCardInfo) || 0 < additionGradeMat )
		{// 獲得EXP,獲得Lvを求める
			gainExp                      = AfterInfo["gain_exp"];
			// setGainLevel runs only when the gained exp reaches the next level. For example, gain
			// 250 against nextExp 200 calls it, and gain 150 leaves gain_level at 0.
			if ( AfterInfo["gain_exp"] >= nextExp )
				setGainLevel( baseCardInfo, calcMaxLevel, mstCardLevelRecords );
			else
				AfterInfo["gain_level"]  = 0;
		}
		else
			AfterInfo["gain_level"]      = 0;
		
		// An unchanged max-level card shows an empty after bar. Otherwise the bar is capped at
		// full.
		if ( (long)baseCardInfo["card_level"] == calcMaxLevel && additionGradeMat <= 0 )
			afterExp                     = 0.0f;
		else if ( afterExp > 1.0f )
			afterExp                     = 1.0f;
		
		NGUIMisc.setBar ( "DialogPanel/SkillPowerUpDialog/BeforeExpBar", beforeExp );
		NGUIMisc.setBar ( "DialogPanel/SkillPowerUpDialog/AfterExpBar",  afterExp );
		
		NGUIMisc.setLabel ( "DialogPanel/SkillPowerUpDialog/SkillName",        (string)baseCardInfo["card_name"] );
        NGUIMisc.setLabel ( "DialogPanel/SkillPowerUpDialog/LevelBeforeVar",   (long)baseCardInfo["card_level"] );
        // Projected level is the current level plus gain_level.
        NGUIMisc.setLabel ( "DialogPanel/SkillPowerUpDialog/LevelAfterVar",    (long)((int)(long)baseCardInfo["card_level"] + AfterInfo["gain_level"]) );
        NGUIMisc.setLabel ( "DialogPanel/SkillPowerUpDialog/ExpValue",         "+" + gainExp );
        NGUIMisc.setLabel ( "DialogPanel/SkillPowerUpDialog/PriceVer",         (long)AfterInfo["price"] );
        
        JsonManager.Create("CharacterMenuMessage.json", "message", null);
        
		//Grade表示
		if ( 0 < gradeMat )
		{
			// Grades 1 to 15 use sprites Star01 to Star15. From 16 up, the Star16 sprite gets an
			// "x" count label. For example, gradeMat 17 shows Star16 with "x17".
			GameObject starObject          = mGradeStar.transform.FindChild("Star01").gameObject;
			// Below 16 the sprite alone shows the grade, so the count label is hidden.
			if ( gradeMat < 16 )
			{
				string StarSpriteName          = string.Format("Star{0:D2}", gradeMat);
				starObject.GetComponent<UISprite>().spriteName  = StarSpriteName;
				starObject.transform.FindChild("Label").gameObject.SetActive ( false );
			}
			else
			{
				string StarSpriteName          = string.Format("Star{0:D2}", gradeMat);
				starObject.GetComponent<UISprite>().spriteName  = "Star16";
				starObject.transform.FindChild("Label").gameObject.SetActive ( true );
				starObject.transform.FindChild("Label").GetComponent<UILabel>().text = "x" + gradeMat.ToString();
			}
			starObject.SetActive ( true );
		}
		
        // ダイアログメッセージ
		if ( 0 < additionGradeMat )
		{// 限界突破時
            // A grade increase selects the evolution message. Otherwise the plain power-up message
            // is shown.
            string DialogMessage = JsonManager.GetDictionary("CHARA_MENU_MSG_POWER_UP_EVOLUTION")["jp"].ToString();
			NGUIMisc.setLabel ( "DialogPanel/SkillPowerUpDialog/CommonWindow/TiltleBg/Message", DialogMessage);
      	}
		else
		{// 経験値、限界突破以外
            string DialogMessage = JsonManager.GetDictionary("CHARA_MENU_MSG_POWER_UP")["jp"].ToString();
			NGUIMisc.setLabel ( "DialogPanel/SkillPowerUpDialog/CommonWindow/TiltleBg/Message", DialogMessage);
		}
		// 強化後スキルカードを生成
        Dictionary<string, object> user = Network.NetworkTask<Network.User>.instance.getUser() as Dictionary<string, object>;
        // Deck container chosen by active_deck_id minus 1, as in the icon grid.
        int deckId                         = (int)((long)user["active_deck_id"]);
        // Draws the card art named above on the dialog's SkillCard2.
        ViewCommon.SetCardMaterialParam(SkillPowerUp.mPowerUpBox, SkillPowerUpInfo, mSceneResources.mSkillBoxConteainer[deckId - 1], false);
        StartCoroutine( SetSkillAssetPath ( SkillPowerUpInfo,
                                InstantiateSpriteName,
                                InstantiateSpriteName,
                                "skillCardPath"
                              ) );
	}
	
    /// <summary>
    /// 強化により上昇するカードレベルを算出します。
    /// </summary>
    /// <param name="baseCardInfo">対象カードの情報。</param>
    /// <param name="maxCardLevel">対象カードの最大レベル。</param>
    /// <param name="baseMstLevelInfo">対象カードの全てのレベル情報。</param>
    public void setGainLevel(Dictionary<string, object> baseCardInfo, long maxCardLevel, List<object> baseMstLevelInfo)
    {
        // Simulates levelling the base card with AfterInfo["gain_exp"] and stores the number of
        // levels gained in AfterInfo["gain_level"].
        int gainLevel                      = 0;
        int gainexp                        = AfterInfo["gain_exp"];
        int cardexp                        = (int)(long)baseCardInfo["card_exp"];
        int cardLv                         = (int)(long)baseCardInfo["card_level"];
        
        // subMat is the exp still needed for the next level. Only the first step subtracts the
        // card's current exp, because cardexp is set to 0 after each level.
        int subMat                         = 0;
        do
        {
            // Needs a level record for cardLv + 1 on every pass, so the table must cover every
            // level up to maxCardLevel.
            Dictionary<string, object> mstLvInfo = Tools.Misc.recordSearch(baseMstLevelInfo, "card_level", (long)(cardLv + 1)) as Dictionary<string, object>;
            // Example: exp 100 at level 3, gain 700, level 4 needs 300 and level 5 needs 400. The
            // first pass costs 200 and leaves 500. The second costs 400 and leaves 100.
            subMat                         = (int)(long)mstLvInfo["card_exp"] - cardexp;
            
            if (gainexp >= subMat)
            {
                ++gainLevel;
                gainexp                   -= subMat;
                // After a level-up the card starts the new level with 0 exp.
                cardexp                    = 0;
                ++cardLv;
            }
            
            // Stops as soon as the remaining exp cannot pay the last step. In the example, 100 <
            // 400 stops at level 5, so gain_level is 2.
            if (gainexp < subMat)
			{
                break;
			}
            // Never goes past maxCardLevel, which includes any limit-break increase.
            if (cardLv >= (int)maxCardLevel)
			{
                break;
			}
        } while (true);
		
        // Written only here. Callers that skip this method set gain_level to 0 themselves.
        AfterInfo["gain_level"]            = gainLevel;
    }
    
    
    /// <summary>
	/// 強化上限値ダイアログ処理
	/// </summary>
	public void PowerUpGradeLimitDialog()
	{
        // Saves the base card's current state into BeforeInfo, then checks whether the materials
        // push the grade past the cap.
        List<object> cards                   = Network.NetworkTask<Network.Card>.instance.getCards() as List<object>;
		Dictionary<string, object> baseCardInfo  = Tools.Misc.recordSearch(cards, "card_id", SkillPowerUp.mPowerUpBox.mCardId) as Dictionary<string, object>;
		
		// mCardId, card_level and card_grade are narrowed to int for BeforeInfo.
		this.BeforeInfo["card_id"]         = (int)SkillPowerUp.mPowerUpBox.mCardId;
		this.BeforeInfo["card_level"]      = (int)(long)baseCardInfo["card_level"];
		this.BeforeInfo["card_grade"]      = (int)(long)baseCardInfo["card_grade"];
		// mGainGradeMat is the unclamped total from CheckMaterialEvolution. For example, grade 5
		// plus 3 against a cap of 6 triggers the dialog.
		if (this.BeforeInfo["card_grade"] + mGainGradeMat > SkillPowerUp.MaxCardGrade)
		{
			GameObject.Find("DialogPanel/SkillPowerUpDialog").SetActive(false);
			//Limit
            JsonManager.Create("CharacterMenuMessage.json", "message", null);
			string PowerUpDialogLimitTitle     = JsonManager.GetDictionary("CHARA_MENU_MSG_POWER_UP_LIMIT_DIALOG_TITLE")["jp"].ToString();
			string PowerUpDialogLimitMessage   = JsonManager.GetDictionary("CHARA_MENU_MSG_POWER_UP_LIMIT_DIALOG_MESSAGE_0")["jp"].ToString();
			// OK continues with PowerUpOKButton. Cancel only closes the dialog, because the
			// callback ignores other buttons.
			ViewCommonMono.instance.CreateCommonOkCancelDialog(PowerUpDialogLimitTitle, PowerUpDialogLimitMessage, delegate(ViewCommonMono.ButtonResultId buttonId) {
                    if (buttonId == ViewCommonMono.ButtonResultId.ok)
                    {
                        PowerUpOKButton();
                    }
                }
            );
		}
		else 
		{
			// Within the cap the composite proceeds without asking.
			PowerUpOKButton();
		}
	}
    
	/// <summary>
	/// OK-only dialog that reuses the deck-material error title with the level-limit message.
	/// PowerUpOKButton shows it when IsGetExp is false.
	/// </summary>
	private void SetPowerUpLevelLimitDialog()
	{
		JsonManager.Create("CharacterMenuMessage.json", "message", null);
		string DialogTitle                 = JsonManager.GetDictionary("CHARA_MENU_MSG_DIALOG_DECK_MATERIAL_ERROR_TITLE")["jp"].ToString();
		string DialogMsg                   = JsonManager.GetDictionary("CHARA_MENU_MSG_SKILL_LEVEL_LIMIT")["jp"].ToString();
		ViewCommonMono.instance.CreateCommonOkDialog( DialogTitle, DialogMsg, delegate(ViewCommonMono.ButtonResultId buttonId) {
		});
	}
	
	/// <summary>
	/// True if the composite changes anything for the base card. Reads AfterInfo and BeforeInfo, so
	/// both must be filled for the current selection first.
	/// </summary>
	private bool IsGetExp( System.Collections.IDictionary baseCardInfo )
	{
		// A projected level gain is enough.
		if ( this.AfterInfo["gain_level"] > 0 )
			return true;
		
		// A grade rise up to grade 6 counts when the grade table gives the new grade a positive
		// gain_max_card_level.
		if ( this.AfterInfo["card_grade"] - this.BeforeInfo["card_grade"] > 0 && this.AfterInfo["card_grade"] <= 6 )
		{
            System.Collections.IList mstCardGradeRecordsPage  = Network.NetworkTask<Network.Card>.instance.getMstCardGrades();
            System.Collections.IList mstCardGradeRecords      = Tools.Misc.recordSearches(mstCardGradeRecordsPage, "mst_card_grade_id", (long)baseCardInfo["mst_card_grade_id"]);
            System.Collections.IDictionary gradeRecord = Tools.Misc.recordSearch(mstCardGradeRecords, "card_grade", (long)this.AfterInfo["card_grade"]);
			
			if ( (long)gradeRecord["gain_max_card_level"] > 0 )
				return true;
		}
		
		// 上限突破値増加
		if ( (int)ViewCommonMono.CalcCardGradeLimit(baseCardInfo, this.AfterInfo["card_grade"])["gain_limit_level"] > 0 )
			return true;
		
		// A card below max level can still take exp, so it also counts.
		if ( (long)baseCardInfo["card_level"] != (long)baseCardInfo["max_card_level"] )
			return true;
		
		return false;
	}
	
	/// <summary>
	/// 強化確認ダイアログ OKボタン処理
	/// </summary>
	public void PowerUpOKButton()
	{
        // Refreshes BeforeInfo, resets the stars, closes the dialog, checks IsGetExp, then sends
        // the composite. The effect and result objects are built only in the success callback.
        List<object> cards                   = Network.NetworkTask<Network.Card>.instance.getCards() as List<object>;
		Dictionary<string, object> baseCardInfo   = Tools.Misc.recordSearch(cards, "card_id", SkillPowerUp.mPowerUpBox.mCardId) as Dictionary<string, object>;
		
		// BeforeInfo must be current before IsGetExp and before ShowResult compute differences.
		BeforeInfo["card_id"]              = (int)SkillPowerUp.mPowerUpBox.mCardId;
		BeforeInfo["card_level"]           = (int)(long)baseCardInfo["card_level"];
		BeforeInfo["card_grade"]           = (int)(long)baseCardInfo["card_grade"];
		
        // Every child of the GradeSter object is hidden, so the next dialog starts without stars.
        GameObject SpriteStar              = mSkillPowerUpDialog.transform.FindChild("GradeSter").gameObject;
		foreach ( GameObject go in ViewCommon.getChildren(SpriteStar, true) )
		{
			go.SetActive( false );
		}
		
		this.mSkillPowerUpDialog.SetActive( false );
		
		// When nothing would change, an explanatory dialog is shown and no request is sent.
		if ( !IsGetExp( baseCardInfo ) )
		{
			SetPowerUpLevelLimitDialog();
			return;
		}
		
		
        // Material IDs in slot order, skipping empty slots.
        List<long> materialCards             = new List<long>();
        foreach ( SkillPrefabInfo info in mMaterialBox )
        {
            if (info != null)
            {
                materialCards.Add( info.mCardId );
            }
        }
        // NetSequence.compositeCards calls this delegate with the result. Everything below runs
        // only when it reports success.
        StartCoroutine( NetSequence.instance.compositeCards(mPowerUpBox.mCardId, materialCards, delegate(bool success)
        {
            // On failure nothing is rebuilt, and the confirmation dialog stays closed.
            if( success ) {
                string InstantiateSpriteName       = "Csk" + SkillPowerUp.mPowerUpBox.mPrefabName.Substring(3);
                // Hides the main power-up panel and shows the stage effect. The Ok button stays
                // hidden until SuccessEffect enables it.
                mSkillPowerUpScreen           = GameObject.Find("SkillPowerUp");
                mSkillPowerUpScreen.SetActive( false );
                mStageEffect.SetActive( true );
                mStageEffect.transform.FindChild("Ok").gameObject.SetActive( false );
                                
                // Effect objects from an earlier composite are destroyed before new ones are
                // created.
                foreach ( GameObject go in mDestroyObject )
                {
                    Destroy(go);
                }
                // Forces collection and unloads unused assets before the effect objects are
                // created.
                System.GC.Collect();
                System.GC.WaitForPendingFinalizers();
                System.GC.Collect();
                Resources.UnloadUnusedAssets();

                GameObject SkillCardPos             = mStageEffect.transform.FindChild("SkillGousei/SkillCard/SkillCardPos").gameObject;
                GameObject SkillCard                = UnityEngine.Object.Instantiate(Resources.Load("SkillCard/SkillCard")) as GameObject;
                SkillCard.transform.parent          = SkillCardPos.transform;
                SkillCard.transform.localScale      = new Vector3(1.0f, 1.0f, 1.0f);
                SkillCard.transform.localPosition   = new Vector3(0.0f, 0.0f, 0.0f);
                
                // The card list is read again here, after the composite call, to update the base
                // entry's level and grade for display.
                List<object> card2                  = Network.NetworkTask<Network.Card>.instance.getCards() as List<object>;
                Dictionary<string, object> rec      = Tools.Misc.recordSearch(card2, "card_id", SkillPowerUp.mPowerUpBox.mCardId) as Dictionary<string, object>;
                mPowerUpBox.mLevel                  = (int)(long)rec["card_level"];
                mPowerUpBox.mGrade                  = (int)(long)rec["card_grade"];

                Dictionary<string, object> user     = Network.NetworkTask<Network.User>.instance.getUser() as Dictionary<string, object>;
                int deckId                          = (int)((long)user["active_deck_id"]);
                ViewCommon.SetCardMaterialParam(SkillPowerUp.mPowerUpBox, SkillCard, mSceneResources.mSkillBoxConteainer[deckId - 1], false);
                StartCoroutine( SetSkillAssetPath ( SkillCard,
                                        InstantiateSpriteName,
                                        InstantiateSpriteName,
                                        "skillCardPath"
                                      )
                              );
                              
                mDestroyObject.Add( SkillCard );
                
                // Material icons go to sacrifice slots in slot order, skipping empty slots. For
                // example, materials in slots 0 and 3 fill sukill_Sacrifice01 and
                // sukill_Sacrifice02.
                int index                        = 0;
                foreach ( SkillPrefabInfo Icon in mMaterialBox )
                {
                    if (Icon != null)
                    {
                        // index counts only occupied slots. The numbering uses one digit after
                        // "0", so it fits up to five materials.
                        string SetSkillIconName           = "sukill_Sacrifice0" + (1 + index++);
                        GameObject StageEffect            = mStageEffect.transform.FindChild("SkillGousei/sukill_Sacrifice_All/sukill_Sacrifice_Rotation").gameObject;
                        GameObject SaclificeIcon          = StageEffect.transform.FindChild(SetSkillIconName).gameObject;
                        GameObject SaclificeInstantiate   = UnityEngine.Object.Instantiate(Resources.Load("CharacterScene/SkillIcon")) as GameObject;
                        GameObject SaclificeInstantiatePos= SaclificeIcon.transform.FindChild("SkillIconPos").gameObject;
                        SaclificeInstantiate.transform.parent         = SaclificeInstantiatePos.transform;
                        SaclificeInstantiate.transform.localScale     = new Vector3(1.0f, 1.0f, 1.0f);
                        SaclificeInstantiate.transform.localPosition  = new Vector3(0.0f, 0.0f, 0.0f);
                        ViewCommon.SetCardMaterialParam(Icon, SaclificeInstantiate, null, false);
                        StartCoroutine( SetSkillAssetPath(SaclificeInstantiate,
                                             Icon.mPrefabName,
                                             Icon.mPrefabName,
                                             "skillIconPath") );
                        mDestroyObject.Add( SaclificeInstantiate );
                    }
				}
                
                // Starts the coroutines by name, which starts them as methods of this component.
                StartCoroutine("SkillPowerUpEffect");
                StartCoroutine("SuccessEffect");


                // 強化後リザルト画面
                GameObject SetSkillCard            = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("SkillCard/SkillCard")) as GameObject;
                // A second card is built under SkillResult/SkillCardPos for the result panel that
                // ShowResult opens.
                SetSkillCard.transform.parent      = SkillPowerUp.mSkillResultSkillCardPos.transform;
                SetSkillCard.transform.localScale  = new Vector3(1.0f, 1.0f, 1.0f);
				SetSkillCard.transform.localPosition  = new Vector3(0.0f, 0.0f, 0.0f);
				mDestroyObject.Add( SetSkillCard );
 
                // Reads the card again and applies level and grade to mPowerUpBox before drawing
                // the result card.
                System.Collections.IList cards2               = (List<object>)Network.NetworkTask<Network.Card>.instance.getCards() as List<object>;
                System.Collections.IDictionary baseCardInfo2  = Tools.Misc.recordSearch(cards2, "card_id", SkillPowerUp.mPowerUpBox.mCardId) as Dictionary<string, object>;
                SkillPowerUp.mPowerUpBox.mLevel    = (int)(long)baseCardInfo2["card_level"];
                SkillPowerUp.mPowerUpBox.mGrade    = (int)(long)baseCardInfo2["card_grade"];
                
                Dictionary<string, object> user2                    = Network.NetworkTask<Network.User>.instance.getUser() as Dictionary<string, object>;
                int deckId2                         = (int)((long)user2["active_deck_id"]);
                ViewCommon.SetCardMaterialParam(SkillPowerUp.mPowerUpBox, SetSkillCard, mSceneResources.mSkillBoxConteainer[deckId2 - 1], false);
                StartCoroutine( SetSkillAssetPath ( SetSkillCard,
                                        InstantiateSpriteName,
                                        InstantiateSpriteName,
                                        "skillCardPath"
                                      )
                              );
            }
		}, true ) );
	}
	
	// 強化演出を開始するコルーチン
	private IEnumerator SkillPowerUpEffect()
	{
		// Moves both anchors to y -1000 for the effect. ShowResult restores the saved positions.
		mTopAnchor.transform.localPosition = new Vector3(0, -1000, 1);
		mBottomAnchor.transform.localPosition = new Vector3(0, -1000, 1);
		
		GameObject SkillCardObject         = GameObject.Find("StageEffects/SkillGousei/SkillCard");
		Animator SkillCardAnimator         = SkillCardObject.GetComponent<Animator>();
		// Starts the card animation and then the material animation, which depends on how many
		// materials were used.
		SkillCardAnimator.SetTrigger("Start");

		GameObject MaterialObject          = GameObject.Find("StageEffects/SkillGousei/sukill_Sacrifice_All");
		Animator MaterialAnimator          = MaterialObject.GetComponent<Animator>();
		int index                          = 0;
		string Sacrifice                   = string.Empty;
		// Counts the occupied slots. The last assignment wins, so three materials give the trigger
		// "Sacrifice03".
		foreach ( SkillPrefabInfo Icon in mMaterialBox )
		{
            if (Icon != null)
            {
                Sacrifice                      = "Sacrifice0" + (1 + index++ );
            }
		}
		
		// The power-up sound plays WAIT_POWERUP_SE seconds after the triggers.
		MaterialAnimator.SetTrigger(Sacrifice);
		yield return new WaitForSeconds ( WAIT_POWERUP_SE );
		AudioToolkitRequest.PlaySE("CALLERO_SE_0011");
	}
	
    /// <summary>
    /// 強化成功後のリザルト画面
    /// </summary>
    /// <returns>The effect.</returns>
	private IEnumerator SuccessEffect()
	{
		GameObject SkillResultObject       = mStageEffect.transform.FindChild("SkillGousei/SkillResult").gameObject;
		Animator SkillResultAnimator       = SkillResultObject.GetComponent<Animator>();
		// getSuccessLevel must return 1, 2 or 3, because it indexes resultName and resultSE after
		// subtracting 1.
		long resultSuccess                 = Network.NetworkTask<Network.Card>.instance.getSuccessLevel();
        // For example, level 2 fires the trigger "GreatSuccess" and later plays the second sound.
        SkillResultAnimator.SetTrigger( resultName[ (int)resultSuccess - 1 ] );
		
		yield return new WaitForSeconds ( WAIT_SUCCESS_SE );
		AudioToolkitRequest.PlaySE( resultSE[ (int)resultSuccess - 1 ] );
		// The Ok button appears only after the success sound, which lets the player move on to
		// ShowResult.
		mStageEffect.transform.FindChild("Ok").gameObject.SetActive( true );
	}
	
    /// <summary>
    /// 演出終了後に強化リザルトを表示
    /// </summary>
    public void ShowResult()
    {
        // Opens the result panel, the parent of the card position, and fills it from the updated
        // card record.
        GameObject ResultObject            = mSkillResultSkillCardPos.transform.parent.gameObject;
        ResultObject.SetActive( true );
        List<object> user                      = Network.NetworkTask<Network.Card>.instance.getCards() as List<object>;
		long resultLevel                   = Network.NetworkTask<Network.Card>.instance.getSuccessLevel();
		
		Dictionary<string, object> cardRecord  = Tools.Misc.recordSearch(user, "card_id", mPowerUpBox.mCardId) as Dictionary<string, object>;
		// The remaining exp is computed from the updated record.
		long NextExp                       = (long)cardRecord["max_card_exp"] - (long)cardRecord["card_exp"];
		// A max-level card shows an empty before bar. Otherwise the bar is exp / max_card_exp.
		float BeforeBar                    = CheckLvMax(cardRecord) ? 0 : (float)(long)cardRecord["card_exp"] / (long)cardRecord["max_card_exp"];
		string Level                       = CheckLvMax(cardRecord) ? Convert.ToString(cardRecord["card_level"]) + "[FF0000](MAX)[-]" : Convert.ToString(cardRecord["card_level"] + " / " + (long)cardRecord["max_card_level"]);
		// The differences against BeforeInfo give the level and grade increases. For example,
		// level 12 before and 15 after gives 3.
		int addLevel                       = (int)(long)cardRecord["card_level"] - this.BeforeInfo["card_level"];
		int addGradeCard                   = (int)(long)cardRecord["card_grade"] - this.BeforeInfo["card_grade"];
		
        // Reaching max level or grade 6 reports a completed achievement to the platform service.
        if (CheckLvMax(cardRecord))
        {
            GooglePlayGameServiceManagerCommon.instance.GooglePlayGamesSetAchievement((int)GooglePlayGameServiceManagerCommon.GOOGLE_ACHIEVEMENT_ID.SKILL_LV_MAX, 100.0f);
        }
        if ((long)cardRecord["card_grade"] == 6)
        {
            GooglePlayGameServiceManagerCommon.instance.GooglePlayGamesSetAchievement((int)GooglePlayGameServiceManagerCommon.GOOGLE_ACHIEVEMENT_ID.SKILL_GRADE_MAX, 100.0f);
        }

        // Any level increase selects the LevelUp grade label.
        if ( addLevel > 0 )
        {
			NGUIMisc.setGrade ( "UI Root/CenterAnchor/SkillResult/LabelSuccess", "LevelUp" );
		}
        
        // A grade increase fires a Grade animator trigger named after the new grade. For example,
        // grade 3 to 5 fires "Grade5". An increase of 17 or more uses "Grade16".
        if ( addGradeCard > 0 )
        {
            Animator GradeAnimator         = mSkillResult.transform.FindChild("LabelSuccess").GetComponent<Animator>();
            
            // The test is on the increase, while the trigger name uses the new grade.
            if ( addGradeCard < 17 )
				GradeAnimator.SetTrigger("Grade" + Convert.ToString(cardRecord["card_grade"]));
			else
				GradeAnimator.SetTrigger("Grade16");
        }
		
		// Success level 1 to 3 picks the label key.
		NGUIMisc.setGrade ( "UI Root/CenterAnchor/SkillResult/LabelSuccess", resultName[(int)resultLevel -  1] );
        NGUIMisc.setLabel ( "UI Root/CenterAnchor/SkillResult/Labels/SkillName",    (string)cardRecord["card_name"] );
        NGUIMisc.setLabel ( "UI Root/CenterAnchor/SkillResult/Labels/LevelVar",     Level );
        NGUIMisc.setLabel ( "UI Root/CenterAnchor/SkillResult/Labels/AtkVar",       (long)cardRecord["card_attack"] );
        NGUIMisc.setLabel ( "UI Root/CenterAnchor/SkillResult/Labels/ExpVar",       (long)cardRecord["card_exp"] + " / " + (long)cardRecord["max_card_exp"] );
        NGUIMisc.setLabel ( "UI Root/CenterAnchor/SkillResult/Labels/NextExpVar",   NextExp );

        ViewCommon.ViewCardSkill(ResultObject.transform.FindChild("Labels/SkillInfo").gameObject, (long)cardRecord["mst_card_skill_id"], (long)cardRecord["card_grade"]);

		// Rounds to two decimals with banker's rounding. For example, 0.125 becomes 0.12.
		NGUIMisc.setBar   ( "UI Root/CenterAnchor/SkillResult/BeforeExpBar", (float)Math.Round(BeforeBar, 2, MidpointRounding.ToEven) );
		NGUIMisc.setBar   ( "UI Root/CenterAnchor/SkillResult/AfterExpBar",  0.0f );
		
		// The projection is no longer valid after the composite. calcPowerUp writes the keys again
		// on the next selection.
		AfterInfo.Clear();
        this.refreshGem();
        // Puts the anchors back where Start found them.
        mTopAnchor.transform.localPosition = mTopAnchorPos;
        mBottomAnchor.transform.localPosition = mBottomAnchorPos;
    }
	
	/// <summary>
	/// 結果ダイアログ OKボタン
	/// スキル強化が完全に終わったらスキル画面のボタン操作をユーザーに戻す
	/// </summary>
	public void ResultButton()
	{
		// Hides the success and level-up labels of the result, then rebuilds the screen.
		GameObject PowerUpEffect           = mSkillResult.transform.FindChild("LabelSuccess").gameObject;
		
		foreach ( GameObject go in ViewCommon.getChildren(PowerUpEffect, true) )
		{
			// Any child whose name contains "Success" is hidden, which covers all three result
			// names.
			if ( go.name.IndexOf("Success") >= 0 || go.name == "Success" )
			{
				go.SetActive(false);
			}
            
            if ( go.name == "LevelUp" )
			{
				go.SetActive(false);
			}
		}
		Debug.Log ( "ResultButton : " );
		// ResetStart keeps the base card and clears the materials.
		ResetStart();
	}
	
	private void ResetStart()
    {
		Debug.Log ( "ResetStart : start" );
		// Resets the paging state and disables the power-up button until new materials are placed.
		this.mButtonStatus = false;
		mButtonBack.SetActive ( false );
		mButtonNext.SetActive ( false );
		mPowerUpButton.SetActive( true );
		mPowerUpButton.transform.FindChild("Disable").gameObject.SetActive( true );

        // Passing true also clears the material slots. The base slot and mPowerUpBox are left
        // alone.
        this.onDestroySort(true);
        ViewCommon.SetSkillPossession(this.mItemStorageFrame);
		mSkillBoxPage                      = 0;
		
		// Rebuilds page 0, which also renames the base icon to match its list position.
		StartCoroutine(LoadGridIconList(0, 0));
		
		Destroy(mPowerUpCard);
		mGainGradeMat = 0;
        NGUIMisc.setLabel("CenterAnchor/SkillPowerUp/PriceVar", string.Empty);
        NGUIMisc.setBar ( "CenterAnchor/SkillPowerUp/AfterExpBar", 0.0f );
		// Redraws the base card labels and bar from the updated server record.
		if ( mPowerUpBox != null )
		{
            long baseCardId                    = mPowerUpBox.mCardId;
            List<object> cards                     = Network.NetworkTask<Network.Card>.instance.getCards() as List<object>;
            Dictionary<string, object> baseCardInfo = Tools.Misc.recordSearch(cards, "card_id", baseCardId) as Dictionary<string, object>;
				
            // Remaining exp for the updated card.
            long nextExp                       = (long)baseCardInfo["max_card_exp"] - (long)baseCardInfo["card_exp"];
            string showBeforeLabel             = "";
			
            if (CheckLvMax(baseCardInfo))
            {
                showBeforeLabel = Convert.ToString(baseCardInfo["card_level"]) + "[FF0000](MAX)[-]";
            }
            else
            {
                showBeforeLabel = Convert.ToString(baseCardInfo["card_level"] + " / " + (long)baseCardInfo["max_card_level"]);
            }
			
            NGUIMisc.setLabel("CenterAnchor/SkillPowerUp/BaseSkill/SkillName", (string)baseCardInfo["card_name"]);
            NGUIMisc.setLabel("CenterAnchor/SkillPowerUp/BaseSkill/LevelVar", showBeforeLabel);
            NGUIMisc.setLabel("CenterAnchor/SkillPowerUp/BaseSkill/ExpVar", (long)baseCardInfo["card_exp"] + " / " + (long)baseCardInfo["max_card_exp"]);
            NGUIMisc.setLabel("CenterAnchor/SkillPowerUp/BaseSkill/NextExp", nextExp);

            float beforeBar                = (long)baseCardInfo["card_exp"] == 0 ? 0 : (float)(long)baseCardInfo["card_exp"] / (long)baseCardInfo["max_card_exp"];
            NGUIMisc.setBar ( "CenterAnchor/SkillPowerUp/BeforeExpBar", beforeBar );
			
            GameObject BoxBaseSkillIcon        = this.mBaseSkillFrame.transform.FindChild("Box00/Grid00").gameObject;
            GameObject BaseSkillIcon           = null;
            // GetComponentInChildren<Transform> returns the grid's own transform, and iterating it
            // visits the grid's children. The last child is kept as the base icon.
            Transform transform                = BoxBaseSkillIcon.GetComponentInChildren<Transform>();
			foreach (Transform item in transform)
            {
                BaseSkillIcon                  = item.gameObject;
            }
			
			if (BaseSkillIcon != null)
			{
                ViewCommon.SetCardMaterialParam(mPowerUpBox, BaseSkillIcon, mSceneResources.mSkillBoxConteainer[0], false);
                BaseSkillIcon.transform.FindChild("SkillPic").gameObject.SetActive( true );
            }
        }
		Resources.UnloadUnusedAssets();
	}
    
	/// <summary>
	/// 強化確認ダイアログ キャンセルボタン処理
	/// 選択したスキルのエクスポインタ表示に戻る
	/// </summary>
	public void PowerUpCancelButton()
	{
		int gradeMat                       = AfterInfo["card_grade"] - 1;
		if (gradeMat > 0)
		{
		}
		// Closes the confirmation dialog and leaves the slots and AfterInfo as they are.
		GameObject.Find("DialogPanel/SkillPowerUpDialog").SetActive( false );
	}
	
	/// <summary>
	/// キャラ選択画面へ戻る
	/// </summary>
	public void ButtonReturnMenu()
	{
	}
	
	/// <summary>
	/// 削除と表示更新
	/// </summary>
	public void onDestroy()
	{
		// ベーススキル
        GameObject BaseSkill               = this.mBaseSkillFrame.transform.FindChild("Box00/Grid00").gameObject;
        // Destroys every icon in the base slot.
        for (int index = 0; index < BaseSkill.transform.childCount; ++index)
        {
			Transform childBaseSkill       = BaseSkill.transform.GetChild(index);
			Destroy(childBaseSkill.gameObject);
		}

		// アイテムボックススキル
        for (int index = 0; index < 5; ++index)
       	{
            // The path is built with a single digit after "0", so it covers boxes 1 to 5. For
            // example, index 0 gives ItemBoxs/Box01/Grid01.
            string IndexMat                    = (index + 1).ToString();
			// Each material box has its own Grid child, and every icon under it is destroyed.
			string Box                         = "ItemBoxs/Box0" + IndexMat + "/Grid0" + IndexMat;

            GameObject MaterialSkill           = this.mSkillPowerUpFrame.transform.FindChild(Box).gameObject;
            for (int indexSkill = 0; indexSkill < MaterialSkill.transform.childCount; ++indexSkill)
            {
                Transform childMaterilSkill    = MaterialSkill.transform.GetChild(indexSkill);
				Destroy(childMaterilSkill.gameObject);
            }
		}
		
		// グリッド
		foreach ( GameObject go in mGridIconList )
			Destroy( go );
		
		mGridIconList.Clear();
		// The base card is deselected, unlike in onDestroySort.
		SkillPowerUp.mPowerUpBox           = null;
		
		// 削除オブジェクト
		foreach ( GameObject go in mDestroyObject )
			Destroy( go );
		
		// 素材オブジェクト
		foreach ( GameObject go in mCloneConteainer )
			Destroy( go );
		
		// Empties every material slot.
		Array.Clear( SkillPowerUp.mMaterialBox, 0, SkillPowerUp.mMaterialBox.Length );
		
        // With no base card and no materials, setPowerUpInfo blanks the labels and bars and
        // disables the button.
        this.setPowerUpInfo();
        // Collects twice around the finalizer wait, then unloads unused assets, to free the
        // destroyed icons' resources.
        System.GC.Collect();
        System.GC.WaitForPendingFinalizers();
        System.GC.Collect();
        Resources.UnloadUnusedAssets();
	}
	
	/// <summary>
	/// Destroys the icon grids and spawned objects so a page can be rebuilt after a sort or filter.
	/// resultAfter true also empties the material slots.
	/// </summary>
	public void onDestroySort( bool resultAfter )
	{
		// The grids are always destroyed. The caller builds a new one right after.
		foreach ( GameObject go in mGridIconList )
			Destroy( go );
		
		mGridIconList.Clear();
		
		// アイテムボックススキル　リザルト後はボックスもクリアー
        if ( resultAfter )
        {
            // Same five-box clear as onDestroy.
            for (int index = 0; index < 5; ++index)
            {
                string IndexMat                    = (index + 1).ToString();
                string Box                         = "ItemBoxs/Box0" + IndexMat + "/Grid0" + IndexMat;

                GameObject MaterialSkill           = this.mSkillPowerUpFrame.transform.FindChild(Box).gameObject;
                for (int indexSkill = 0; indexSkill < MaterialSkill.transform.childCount; ++indexSkill)
                {
                    Transform childMaterilSkill    = MaterialSkill.transform.GetChild(indexSkill);
                    Destroy(childMaterilSkill.gameObject);
                }
            }
            
            // Material slots are emptied only after a result. The base card stays.
            Array.Clear( SkillPowerUp.mMaterialBox, 0, SkillPowerUp.mMaterialBox.Length );
        }
		
        // 削除オブジェクト
		foreach ( GameObject go in mDestroyObject )
			Destroy( go );
		
		// 素材オブジェクト
		foreach ( GameObject go in mCloneConteainer )
			Destroy( go );
		
        // Collects and unloads unused assets as onDestroy does.
        System.GC.Collect();
        System.GC.WaitForPendingFinalizers();
        System.GC.Collect();
        Resources.UnloadUnusedAssets();
	}
    
    /// <summary>
    /// Builds the asset URL for an icon or a card picture and starts the download.
    /// </summary>
    private IEnumerator SetSkillAssetPath( GameObject SkillIcon, string PrefabName, string Assetname, string Path )
	{
		// Path chooses the dictionary key: skillIconPath for icons and skillCardPath for cards.
		string SkillIconPath               = (string)this.mAssetIconPath[Path];
		// Asset names starting with "Ico" load from itemIconPath instead.
		if ( Assetname.StartsWith ( "Ico" ) )
            SkillIconPath                  = (string)this.mAssetIconPath["itemIconPath"];
		
        // The extension is appended only for the download, after the version lookup.
        string Extension                   = (string)this.mAssetIconPath["extension"];
		
        List<string> DevelopURL            = ViewCommon.getDevelopURLCode();
		// The base URL is chosen by mSceneResources.mDevelopIndex from
		// ViewCommon.getDevelopURLCode.
		string url                         = DevelopURL[mSceneResources.mDevelopIndex] + SkillIconPath + PrefabName;
		// The version is looked up on the URL without the extension.
		int version                        = mSceneResources.checkAssetVersion(url);
		
		// The download continues in LoadAssetBundle after this coroutine ends.
		StartCoroutine( LoadAssetBundle( url + Extension, version, Assetname, SkillIcon ) );

		yield break;
	}
	
	/// <summary>
	/// アセットバンドルのロード
	/// </summary>
	/// <returns>The asset bundle.</returns>
	/// <param name="url">URL.</param>
	/// <param name="version">Version.</param>
	/// <param name="assetName">Asset name.</param>
	private IEnumerator LoadAssetBundle( string url, int version, string assetName, GameObject skillIcon )
	{
		// 取りあえず重複ロードを防ぐ対応
		if ( !mSceneResources.mMateriaHashlList.ContainsKey( assetName ) )
		{
			// Loads a material only when it is not yet in mMateriaHashlList, keyed by asset name.
			// Otherwise the cached material is applied at once.
			AssetBundleLoader assetBundleLoader = new AssetBundleLoader();
			// Waits for the bundle. Other loads may fill the cache in the meantime.
			yield return StartCoroutine( assetBundleLoader.LoadBundle<Material>(url, version, assetName, string.Empty ) );
			// A loaded material is shown on SkillPic and cached.
			if ( assetBundleLoader.Obj != null )
			{
				Material Material_         = (Material)(assetBundleLoader.Obj);
				// The icon may have been destroyed during the download. A destroyed Unity object
				// compares equal to null, so this check skips it.
				if ( skillIcon != null )
				{
					GameObject SkillPic    = skillIcon.transform.FindChild("SkillPic").gameObject;
					SkillPic.SetActive( true );
					UITexture texture      = SkillPic.GetComponent<UITexture>();
					texture.material       = Material_;
					
					// A material is cached only when an icon was present to receive it.
					mSceneResources.mMateriaHashlList[assetName] = Material_;
				}
			}
			else if ( skillIcon != null && mSceneResources.mMateriaHashlList.ContainsKey(assetName) )
			{
				// If this load failed but another load cached the same asset meanwhile, the cached
				// material is used.
				GameObject SkillPic        = skillIcon.transform.FindChild("SkillPic").gameObject;
				SkillPic.SetActive( true );
				UITexture texture          = SkillPic.GetComponent<UITexture>();
				texture.material           = mSceneResources.mMateriaHashlList[assetName];
			}
		}
		else if ( skillIcon != null )
		{
			// Cache hit: no download, the stored material is applied.
			GameObject SkillPic            = skillIcon.transform.FindChild("SkillPic").gameObject;
			SkillPic.SetActive( true );
			UITexture texture              = SkillPic.GetComponent<UITexture>();
			texture.material               = mSceneResources.mMateriaHashlList[assetName];
		}
	}
	
	/// <summary>
	/// Opens the character selection and registers a callback that stores the chosen character ID
	/// for filtering.
	/// </summary>
	public void SelectCharacterDialog()
	{
		GameObject Anchor                  = GameObject.Find("CenterAnchor").gameObject;
		MenuCharacterSceneManager character = Anchor.GetComponent(typeof(MenuCharacterSceneManager)) as MenuCharacterSceneManager;
		// Opens the character change UI on the CenterAnchor scene manager.
		character.GetComponent<MenuCharacterSceneManager>().onClickCharacterChangeButton();
		character.onSkillIconButton (delegate (string SelectCharacter) {
			// Only stores the ID. It takes effect the next time CreateGridIconList runs, for
			// example through CharacterFiltering.
			mCharSelcetID              = SelectCharacter;
		});
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
	}
	
	/// <summary>
	/// キャラでフィルタリングした時の初期化
	/// </summary>
	public void CharacterFiltering()
	{
		Debug.Log ( "SkillPowerUp : CharacterFiltering : " );
		// Goes back to page 0 and rebuilds the grid under the current filter.
		this.mSkillBoxPage                 = 0;
		// PrefabCountDivMax is 1 when the count is an exact multiple of ICON_MAX.
		int PrefabCountDivMax              = this.mPrefabInfo.Count % SkillPowerUp.ICON_MAX > 0 ? 0 : 1;
		// Next shows when 0 < count / 10 - PrefabCountDivMax. For example, 25 entries give 2 and
		// 20 give 1, so Next shows, while 10 give 0 and 0 give -1, so Next hides.
		// CreateGridIconList sets it again from the refreshed list.
		mButtonNext.SetActive( mSkillBoxPage  <  ( this.mPrefabInfo.Count / SkillPowerUp.ICON_MAX ) - PrefabCountDivMax );
		mButtonBack.SetActive( false );
		// false keeps the material slots.
		onDestroySort( false );
		int SKILL_ICON_MAX                 = mSkillBoxPage * ICON_MAX;
		// SKILL_ICON_MAX is 0 here, because the page was reset to 0.
		StartCoroutine( LoadGridIconList( SKILL_ICON_MAX, 0 ) );
	}
	
    
    // 限界突破の費用を算出し、突破後のグレードを設定する
    public int calcLimitBreak(Dictionary<string, object> targetCard, List<object> materialCards)
    {
        // Walks the materials in order and raises the grade one step at a time up to MaxCardGrade.
        // Each step adds to the price, and the final grade goes into AfterInfo. The price is built
        // up in matGrade.
        float matGrade                     = 0;
        // beforeGrade marks where the next same-card material starts its steps. afterGrade is the
        // running grade.
        int beforeGrade                    = (int)(long)targetCard["card_grade"];
        int afterGrade                     = (int)(long)targetCard["card_grade"];
        // Processing stops at the first material that finds the grade already at the cap.
        foreach (Dictionary<string, object> item in materialCards)
        {
            // A same-card material gives as many steps as its own card_grade.
            if ( (long)item["mst_card_id"] == (long)targetCard["mst_card_id"] ) {
                if ( afterGrade < MaxCardGrade ) {
                    // The loop runs card_grade times. The check inside stops it at MaxCardGrade.
                    for (int i = beforeGrade; i < beforeGrade + (int)(long)item["card_grade"]; ++i)
                    {
                        if ( afterGrade >= MaxCardGrade ) {
                            break;
                        }
                        ++afterGrade;
                        // Step price is min(newGrade, 6) * base rarity * 3000. For example, grade
                        // 2 to 4 at rarity 3 costs 3*3*3000 + 4*3*3000 = 63000.
                        matGrade                += (afterGrade > 6 ? 6 : afterGrade) * (int)(long)targetCard["card_rarelity"] * SkillPowerUp.EVOLUTION_MATERIAL_PRICE_ADUST;
                    }
                    // The next same-card material continues from the grade reached.
                    beforeGrade                 = afterGrade;
                }
                else {
                    // A same-card material arriving at the cap ends the whole scan.
                    break;
                }
            }
            else if ( (long)item["card_type"] == SkillPowerUp.CARD_TYPE_MAT_EVOLUTION
                  && (long)item["card_rarelity"] >= (long)targetCard["card_rarelity"] ) {
                      // An evolution material of at least the base rarity gives exactly one step.
                      if ( afterGrade < MaxCardGrade ) {
                          ++afterGrade;
                          matGrade                  += (afterGrade > 6 ? 6 : afterGrade) * (int)(long)targetCard["card_rarelity"] * SkillPowerUp.EVOLUTION_MATERIAL_PRICE_ADUST;
                      }
                      else {
                          break;
                      }
                  }
        }
        // This method is the only place that writes card_grade when limit-break materials are
        // present.
        AfterInfo["card_grade"]            = afterGrade;
        // The fractional part of the float total is dropped.
        return (int)matGrade;
    }

	/// <summary>
	/// Writes the projected grade, gained exp and price for the base card and materials into
	/// AfterInfo.
	/// </summary>
	public void calcPowerUp(Dictionary<string, object> targetCard, List<object> materialCards)
    {
        int additionalGrade                 = 0;
        int price                           = 0;
        int exceedingExp                    = 0;

        // A card at or above MaxCardGrade keeps its grade and pays no limit-break cost.
        if ((long)targetCard["card_grade"] < SkillPowerUp.MaxCardGrade)
        {
            // CheckMaterialEvolution decides whether calcLimitBreak is needed. It also updates
            // mGainGradeMat.
            long gainGradeMat               = CheckMaterialEvolution(targetCard, materialCards);
            // 限界突破対象
            if (0 < gainGradeMat)
            {
                // additionalGrade holds the limit-break price returned by calcLimitBreak.
                additionalGrade            += calcLimitBreak(targetCard, materialCards);
            }
            else
            {
                // Without grade materials, the grade stays as it is.
                AfterInfo["card_grade"]     = (int)(long)targetCard["card_grade"];
            }
        }
        else
        {
            AfterInfo["card_grade"]        = (int)(long)targetCard["card_grade"];
        }

		// Each material adds exp and price on its own.
		foreach ( Dictionary<string, object> material in materialCards )
        {
			float matExp                   = 0.0f;
			
            // The grade index is counted from 1, and anything above 6 uses the seventh multiplier.
            int materialGradeIndex         = (int)(long)material["card_grade"];

            // Grades above 6 become 7, so gradeCorrections[6] (2.0) is used.
            if ( materialGradeIndex > 6 )
            {
                materialGradeIndex         = 7;
            }
            // Exp is (card_material_exp + 20% of totalExp) times the grade and rarity multipliers,
            // then rounded. For example, (100 + 500*0.2) * 1.1 * 1.3 = 286.
            matExp                         = (int)Math.Round( ((long)material["card_material_exp"] + totalExp(material) * 0.2f) *
															gradeCorrections[materialGradeIndex - 1] * rarelityCorrections[(int)(long)material["card_rarelity"] - 1] );
            // The price uses the exp before the attribute bonus. In the example, 286 * 1.2 =
            // 343.2, truncated to 343.
            price                         += (int)( matExp * 1.2f );

            // A material with the same main attribute as the base gives 1.5 times the exp but
            // costs the same. The example becomes 429.
            if ( (long)targetCard["card_attribute_main"] == (long)material["card_attribute_main"] )
            {
                matExp                    *= 1.5f;
            }

            // The float is truncated as each material is added.
            exceedingExp                  += (int)matExp;
        }

        AfterInfo["gain_exp"]              = exceedingExp;

        // Total price is the limit-break cost plus the per-material prices.
        AfterInfo["price"]                 = additionalGrade + price;
    }
	
	/// <summary>
	/// Total exp a card has accumulated: the card_exp of every level record up to its level, plus
	/// its current exp.
	/// </summary>
	private int totalExp(Dictionary<string, object> card)
	{
		long cumulativeExp = 0;
        List<object> cardLevels             = Network.NetworkTask<Network.Card>.instance.getMstCardLevels() as List<object>;
		List<object> mstCardLevelRecords    = Tools.Misc.recordSearches(cardLevels, "mst_card_level_id", (long)card["mst_card_level_id"]) as List<object>;
		
		// The records must be in ascending card_level order, because the loop stops at the first
		// level above the card's level.
		foreach ( Dictionary<string, object> mstCardLevelInfo in mstCardLevelRecords)
		{
			// For example, a level-3 card with records of 0, 100 and 250 for levels 1 to 3 sums
			// 350.
			if ( (long)card["card_level"] < (long)mstCardLevelInfo["card_level"] )
				break;
			
			cumulativeExp += (long)mstCardLevelInfo["card_exp"];
		}
		
		// Adding the current exp of 40 gives 390. The result is narrowed to int.
		cumulativeExp += (long)card["card_exp"];
		return (int)cumulativeExp;
	}
    
    /// <summary>
    /// ソート画面表示
    /// </summary>
    public void ButtonSortDialog()
    {
        // Opens the sort dialog and checks the toggle that matches the stored order.
        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        mSortListDialog.SetActive( true );

        // デフォルト選択初期化
        UIToggle ToggleTarget      = null;

        // Order 0 checks the descending toggle and order 1 the ascending toggle.
        if (SkillPowerUp.mSortOrder == 0) {
            ToggleTarget           = mSortListDialog.transform.FindChild("ToggleButton/ButtonDescend").GetComponent<UIToggle>();
        }
        else if (SkillPowerUp.mSortOrder == 1) {
            ToggleTarget           = mSortListDialog.transform.FindChild("ToggleButton/ButtonAscend").GetComponent<UIToggle>();
        }
        // Precondition: mSortOrder is 0 or 1, otherwise ToggleTarget is still null here.
        ToggleTarget.value         = true;
    }
	
	/// <summary>
	/// Stores the new sort key and rebuilds page 0 sorted by it. The Next and Back buttons are
	/// recomputed first, as in CharacterFiltering.
	/// </summary>
	public void ButtonSortType( MenuCharacterSceneManager.SORT_TYPE SortType )
	{
		AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        mSkillBoxPage          = 0;
        int PrefabCountDivMax  = this.mPrefabInfo.Count % SkillPowerUp.ICON_MAX > 0 ? 0 : 1;
        mButtonNext.SetActive( mSkillBoxPage  <  ( this.mPrefabInfo.Count / SkillPowerUp.ICON_MAX ) - PrefabCountDivMax );
        mButtonBack.SetActive( false );

		// Static, so the key is kept when the screen is rebuilt, and Start shows its label.
		SkillPowerUp.mSortType                = (int)SortType;

		onDestroySort( false );
        int SKILL_ICON_MAX     = mSkillBoxPage * ICON_MAX;

        // CreateGridIconList applies the new key and sets Next again from the sorted list.
        StartCoroutine( LoadGridIconList( SKILL_ICON_MAX, 0 ) );
	}
	
	/// <summary>
	/// Same steps as ButtonSortType, but for the sort direction.
	/// </summary>
	public void ButtonSortOrder( MenuCharacterSceneManager.SORT_ORDER sortOrder )
	{
		AudioToolkitRequest.PlaySE("CALLERO_SE_0001");
        mSkillBoxPage          = 0;
        int PrefabCountDivMax  = this.mPrefabInfo.Count % SkillPowerUp.ICON_MAX > 0 ? 0 : 1;
        mButtonNext.SetActive( mSkillBoxPage  <  ( this.mPrefabInfo.Count / SkillPowerUp.ICON_MAX ) - PrefabCountDivMax );
        mButtonBack.SetActive( false );

		// The stored value is the enum cast to int. CreateGridIconList casts it back when sorting.
		SkillPowerUp.mSortOrder                = (int)sortOrder;

		onDestroySort( false );
        int SKILL_ICON_MAX     = mSkillBoxPage * ICON_MAX;

        StartCoroutine( LoadGridIconList( SKILL_ICON_MAX, 0 ) );
	}
}
