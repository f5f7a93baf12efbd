/*
 * Holds game-wide state that lives across scene loads: the selected player and enemy, a 5×5 card
 * slot grid, gacha gauge points, server asset versions and session fields. Scene changes go
 * through SceneChangeManager_. On Start it resets the card grid, records platform and device
 * identifiers in WeldarenCommon, then calls setEnvironment with PRODUCTION. setEnvironment sets
 * the network environment, loads and re-saves save data, sends the log folder, applies saved
 * volumes, picks the API host, optionally changes scene, and finally derives mAssetBundleID.
 * SimpleLoader fetches a path by blocking until a WWW request finishes. SkillPrefabInfo and
 * ItemPrefabInfo are plain data holders.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;
using System.Threading;

/// スペシャルアーツ：シーンリソース（SceneResources）
public class SceneResources : MonoBehaviour
{

    /// <summary>
    /// Must be assigned before IsFading or ChangeScene run, because both call into it without a
    /// null check; Start reaches ChangeScene through setEnvironment, so it has to be set by then.
    /// </summary>
    public SceneChangeManager SceneChangeManager_ = null;

    /// <summary>
    /// SelectPlayer and SelectEnemy wrap the private PlayerType and EnemyType fields declared
    /// further down, and both start as string.Empty.
    /// </summary>
    public string SelectPlayer {
        get {
            return this.PlayerType;
        }
        set {
            this.PlayerType = value;
        }
    }
    public string SelectEnemy {
        get {
            return this.EnemyType;
        }
        set {
            this.EnemyType = value;
        }
    }

    /// <summary>
    /// Scene names passed to ChangeScene; the same 23 constants, in the same order, make up
    /// sceneNameList at the end of the class.
    /// </summary>
    public const string SceneTitle = "Title";
    public const string SceneDownLoad = "DownLoad";
    public const string SceneCreateUser = "CreateUser";
    public const string SceneTopMenu = "TopMenu";
    public const string SceneCharacter = "Character";
    public const string ScenePowerUpItem = "PowerUpItem";
    public const string SceneBattleSelect = "BattleSelect";
    public const string SceneTutorial = "Tutorial";
    public const string SceneShop = "Shop";
    public const string SceneGacha = "Gacha";
    public const string SceneGachaGacha = "GachaGacha";
    public const string SceneFriend = "Friend";
    public const string ScenePuzzle = "Puzzle";
    public const string SceneResult = "Result";
    public const string SceneWeldaRen = "WeldaRen";
    public const string SceneNews = "News";
    public const string ScenePresent = "Present";
    public const string SceneSetting = "Setting";
    public const string SceneFriendHome = "FriendHome";
    public const string SceneBBS = "BBS";
    public const string SceneArena = "Arena";
    public const string SceneSkillInfo = "SkillInfo";
    public const string SceneRanking = "Ranking";


    /// <summary>
    /// Has no initializer, so checkAssetVersion throws until something assigns this dictionary.
    /// </summary>
    public Dictionary<string ,int> mServerVersionList;

    private int EnemyClearCount_ = 0;
    public int EnemyClearCount {
        get {
            return this.EnemyClearCount_;
        }
        set {
            this.EnemyClearCount_ = value;
        }
    }

    /// <summary>
    /// Stays null until a caller sets BattoleAssetInfo.
    /// </summary>
    private Dictionary<string,object> BattoleAssetInfo_ = null;
    public Dictionary<string,object> BattoleAssetInfo {
        get {
            return this.BattoleAssetInfo_;
        }
        set {
            this.BattoleAssetInfo_ = value;
        }
    }

    /// <summary>
    /// setEnvironment finds entries by the exact string mModels + "_" + suffix, so each entry must
    /// keep that form; for example QC builds ASSETBUNDLE_ANDROID_QC, which is found at index 1.
    /// </summary>
    private string[] mAssetEnvironment = {
    "ASSETBUNDLE_ANDROID_DEVELOP",  //DEVELOP
    "ASSETBUNDLE_ANDROID_QC",       //QC
    "ASSETBUNDLE_ANDROID_STAGING",  //STAGING
    "ASSETBUNDLE_ANDROID_PRODUCTION",// PRODUCTIOn
    "ASSETBUNDLE_ANDROID_QCAUTO",
    };
    /// <summary>
    /// Starts at 0. If the first setEnvironment call is EXAM, or an env that matches no case,
    /// mAssetBundleID resolves to entry 0, the DEVELOP name.
    /// </summary>
    public int mDevelopIndex = 0;


    /// <summary>
    /// This is the bare prefix, and GetAssetID returns it. AssetBundleID returns the full
    /// environment-specific name built from it.
    /// </summary>
    private string mModels = "ASSETBUNDLE_ANDROID";
    /// <summary>
    /// Start seeds the backing field with the DEVELOP name, and the setEnvironment call at the end
    /// of Start then overwrites it.
    /// </summary>
    public string AssetBundleID {
        get {
            return mAssetBundleID;
        }
    }

    public string GetAssetID {
        get {
            return mModels;
        }
    }

    /// <summary>
    /// These texture and material caches are keyed by string; nothing in this class fills or clears
    /// them.
    /// </summary>
    public Dictionary<string, Texture> mTextureHashList = new Dictionary<string, Texture>();
    public Dictionary<string, Material> mMateriaHashlList = new Dictionary<string, Material>();

    // Use this for initialization
    void Awake()
    {
        // Keeps this component's GameObject alive across scene loads, which is what lets later
        // scenes read the state held here.
        DontDestroyOnLoad(this);
    }

    void Start()
    {
        Debug.Log("SceneResouce : Start");

        // プレハブ格納場所の初期化
        InitSkillBoxConteainer();

        // アセットバンドルIDセット
        mAssetBundleID = "ASSETBUNDLE_ANDROID_DEVELOP";

        // プラットフォームID：Androidをセット
        WeldarenCommon.weldarenPlatformId = 2;

        WeldarenCommon.weldarenDeviceId = SystemInfo.deviceUniqueIdentifier;

        Debug.Log("UI:  " + SystemInfo.deviceUniqueIdentifier);

        // Start always ends here with PRODUCTION and the default arguments, so it changes to the
        // Title scene and sets mAssetBundleID to the entry at index 3, replacing the DEVELOP value
        // set above.
        setEnvironment((int)Network.WeldarenEnv.PRODUCTION);
	}

    void Update()
    {
    }

    /// フェード中かを判定する
	public bool IsFading()
    {
        return SceneChangeManager_.IsFading();
    }

    /// <summary>
    /// GameObject.Find only returns active objects, so the socket is closed only while that chat
    /// window path is active in the current hierarchy.
    /// </summary>
    public void ChangeScene(string SceneName)
    {
        // WELDARENシーンを抜ける時にウェブソケット切断
        if (GameObject.Find("UI Root/CenterAnchor/FriendList/ScrollWindowCapTalkChat") != null) {
            // The CenterAnchor object is expected to carry a WeldarenMenu component, whose
            // getWeldaren() result owns the socket that is closed.
            WeldarenMenu weldaren = GameObject.Find("UI Root/CenterAnchor").GetComponent<WeldarenMenu>();
            weldaren.getWeldaren().WebSocketClose();
        }

        // The transition itself, including the fade, is left to SceneChangeManager_; 0.5f is the
        // second argument it receives.
        SceneChangeManager_.loadLevel(SceneName, 0.5f);
    }

    /// <summary>
    /// Returns the stored version for an exact URL match; any URL not in the dictionary yields 0
    /// rather than throwing.
    /// </summary>
    public int checkAssetVersion(string assetUrl)
    {
        if (mServerVersionList.ContainsKey(assetUrl))
        {
            return mServerVersionList[assetUrl];
        }
        return 0;
    }

    /// <summary>
    /// The folder name ends with the current environment from NetworkCommon, so the path depends on
    /// setEnvironment having called setEnv first, as it does.
    /// </summary>
    public void sendUnityLog() {
        // ログのディレクトリ
        string dataDir = Application.persistentDataPath + "/sflocaldata" + Network.NetworkCommon.getEnv();
        string serialCode = SystemInfo.deviceUniqueIdentifier;

        // Runs as a coroutine on this component, so the upload spans frames; the callback only
        // logs whether it succeeded.
        StartCoroutine(NetSequence.instance.unityLog(dataDir, serialCode,
        (bool success) =>
        {
            if (success) {
                Debug.Log("unity log success!");
            }
            else
            {
                Debug.Log("unity log fail!");
            }
        }, false));
    }

    // ゲーム全体の音を読み込んで設定する
    public void setGameSound()
    {
        // Each of the three channels reads its saved string and parses it as a float, falling back
        // to 100 when the key is absent. float.Parse throws a FormatException if a stored value is
        // not numeric.
        if (System.SaveData.instance.isExist("bgm_sound_setting")) {
            float bgm_volume = float.Parse((string)System.SaveData.instance.read("bgm_sound_setting"));
            AudioToolkitRequest.SetVolume("BGM", bgm_volume);
        }
        else {
            AudioToolkitRequest.SetVolume("BGM", 100f);
        }

        if (System.SaveData.instance.isExist("se_sound_setting")) {
            float bgm_volume = float.Parse((string)System.SaveData.instance.read("se_sound_setting"));
            AudioToolkitRequest.SetVolume("SE", bgm_volume);
        }
        else {
            AudioToolkitRequest.SetVolume("SE", 100f);
        }

        if (System.SaveData.instance.isExist("voice_sound_setting")) {
            float bgm_volume = float.Parse((string)System.SaveData.instance.read("voice_sound_setting"));
            AudioToolkitRequest.SetVolume("VOICE", bgm_volume);
        }
        else {
            AudioToolkitRequest.SetVolume("VOICE", 100f);
        }
    }

    /// <summary>
    /// Backing field for AssetBundleID. setEnvironment rewrites it from mAssetEnvironment on every
    /// call.
    /// </summary>
    public string mAssetBundleID = string.Empty;
    // カード情報配列
    public SkillPrefabInfo[][] mSkillBoxConteainer = new SkillPrefabInfo[5][];
    // 味方エリアの前詰めように判定用の方スキル配列
    public SkillPrefabInfo mFriendSkillBox = new SkillPrefabInfo();
    // エリアカードリスト格納する配列
    public List<string> mAssetControllerName = new List<string>();

    /// プレハブ格納場所の初期化
    public void InitSkillBoxConteainer()
    {
        Debug.Log("InitSkillBoxConteainer : Start");

        // Array.Clear only nulls the five row references. The loop then gives each row a fresh
        // 5-slot array whose entries are null until cards are placed.
        Array.Clear(mSkillBoxConteainer, 0, mSkillBoxConteainer.Length);
        // The row count 5 has to match the outer array size of 5 declared above.
        for (int i = 0; i < 5; i++)
        {
            mSkillBoxConteainer[i] = new SkillPrefabInfo[5];
        }
    }

    private string PlayerType  = string.Empty;
    private string EnemyType  = string.Empty;

    /// <summary>
    /// Starts true, and setEnvironment clears it.
    /// </summary>
    private bool mOnGui = true;   //!< OnGuiを有効にするフラグ

    /// Android用
    public void setEnvironment(int env, string nextScene = SceneTitle, bool isChangeScene = true)
    {
        // This must come before sendUnityLog, which builds its log folder from
        // NetworkCommon.getEnv().
        Network.NetworkCommon.setEnv(env);

        // データロード確認 -> セーブ
        if (System.SaveData.instance.load())
        {
            // Saves again only when the load reports success, so a failed load writes nothing
            // here.
            System.SaveData.instance.save();
        }

        sendUnityLog();

        setGameSound();

        mOnGui = false;

        // Each case sets the API host, optionally changes scene, then looks up its asset index.
        // DEVELOP, QC, STAGING and QCAUTO share one host, while PRODUCTION and EXAM share another.
        switch ((Network.WeldarenEnv)env)
        {
            // DEVELOP
            case Network.WeldarenEnv.DEVELOP:
                {
                    // WELDAREN
                    WeldarenCommon.weldarenHost = "stage-frontapi.weldaren.jp";
                    // 画面遷移
                    if (isChangeScene)
                    {
                        // Passing isChangeScene as false switches the environment without leaving
                        // the current scene; nextScene defaults to the Title scene.
                        ChangeScene(nextScene);
                    }
                    // アセットバンドル
                    mDevelopIndex = Array.IndexOf(mAssetEnvironment, mModels + "_DEVELOP");
                    break;
                }
            // QC
            case Network.WeldarenEnv.QC:
                {
                    // WELDAREN
                    WeldarenCommon.weldarenHost = "stage-frontapi.weldaren.jp";
                    // 画面遷移
                    if (isChangeScene)
                    {
                        ChangeScene(nextScene);
                    }
                    // アセットバンドル
                    mDevelopIndex = Array.IndexOf(mAssetEnvironment, mModels + "_QC");
                    break;
                }
            // STAGING
            case Network.WeldarenEnv.STAGING:
                {
                    // WELDAREN
                    WeldarenCommon.weldarenHost = "stage-frontapi.weldaren.jp";
                    // 画面遷移
                    if(isChangeScene)
                    {
                        ChangeScene(nextScene);
                    }
                    // アセットバンドル
                    mDevelopIndex = Array.IndexOf(mAssetEnvironment, mModels + "_STAGING");
                    break;
                }
            // PRODUCTION
            case Network.WeldarenEnv.PRODUCTION:
                {
                    // WELDAREN
                    WeldarenCommon.weldarenHost = "frontapi.weldaren.jp";
                    // 画面遷移
                    if (isChangeScene)
                    {
                        ChangeScene(nextScene);
                    }
                    // アセットバンドル
                    mDevelopIndex = Array.IndexOf(mAssetEnvironment, mModels + "_PRODUCTION");
                    // With mModels "ASSETBUNDLE_ANDROID" this looks up
                    // ASSETBUNDLE_ANDROID_PRODUCTION, which is index 3.
                    break;
                }
            // EXAM
            case Network.WeldarenEnv.EXAM:
                {
                    // WELDAREN
                    WeldarenCommon.weldarenHost = "frontapi.weldaren.jp";
                    // 画面遷移
                    if (isChangeScene)
                    {
                        ChangeScene(nextScene);
                    }
                    // アセットバンドル
                    int examIndex = Array.IndexOf(mAssetEnvironment, mModels + "_EXAM");
                    if (examIndex >= 0)
                    {
                        mDevelopIndex = examIndex;
                    }
                    break;
                }
            // QCAUTO
            case Network.WeldarenEnv.QCAUTO:
                {
                    // WELDAREN
                    WeldarenCommon.weldarenHost = "stage-frontapi.weldaren.jp";
                    // 画面遷移
                    if (isChangeScene)
                    {
                        ChangeScene(nextScene);
                    }
                    // アセットバンドル
                    mDevelopIndex = Array.IndexOf(mAssetEnvironment, mModels + "_QCAUTO");
                    break;
                }
        }

        // mDevelopIndex comes from Array.IndexOf, which returns -1 when the built name is not in
        // mAssetEnvironment. With mModels "ASSETBUNDLE_ANDROID", the EXAM case builds
        // "ASSETBUNDLE_ANDROID_EXAM", which the list does not hold, so that case keeps the earlier
        // index. Any env value that matches no case also leaves the earlier index in place.
        mAssetBundleID = mAssetEnvironment[mDevelopIndex];
    }

    // weldaren関連
    public Weldaren.WeldarenApi weldaren = null;
    public string weldarenAccessKey; // WELDARENアクセスキー
    public string weldarenContentUserId = "";

    /// <summary>
    /// Stays null until assigned; nothing in this class sets it.
    /// </summary>
    public byte[] weldarenCommonKey = null; // WELDAREN共通鍵
    public string cogKey; // 暗号化callオブジェクト

    public string weldarenUniqueId; // WELDARENのデバイスID。2015.9.7時点ではiPhone：IDFV、Android：ANDROID_ID
    /// <summary>
    /// Start writes the device identifier to WeldarenCommon.weldarenDeviceId, not to this field.
    /// </summary>
    public string weldarenDeviceId = "xxxxxxxx";

    // weldaren用：マイルームのリトライトリガー
    public bool weldarenTrophyDirectAccess = false;

    // スキルコレクション：詳細で表示している味方カード
    public int skillCollectionUsingFighterIndex = 0;

    //enemy_enemygroup_id
    public int mDeckIndex = 0;

    //属性
    public int    skillCollectionUsingAttribute = 0;
    
    //スキルコレクション：詳細で表示しているスキル
    public int skillCollectionSkillId = 0;

    //スキルコレクション：詳細から戻ってきたフラグ
    public bool returnFromSkillInfo = false;

    // ガチャガチャ
    public long GaugeGachaBasePoint {
        get {
            return this.gaugeGachaBasePoint;
        }
        set {
            this.gaugeGachaBasePoint = value;
        }
    }
    /// <summary>
    /// All three gauge values start at 0, and the setters store whatever they are given; nothing
    /// here keeps GaugeGachaPoint within GaugeGachaMaxPoint.
    /// </summary>
    private long gaugeGachaBasePoint = 0; // バトル開始時の基本獲得ポイント
    public long GaugeGachaPoint {
        get {
            return this.gaugeGachaPoint;
        }
        set {
            this.gaugeGachaPoint = value;
        }
    }
    private long gaugeGachaPoint = 0; // ガチャガチャポイント
    public long GaugeGachaMaxPoint {
        get {
            return this.gaugeGachaMaxPoint;
        }
        set {
            this.gaugeGachaMaxPoint = value;
        }
    }
    private long gaugeGachaMaxPoint = 0; // ガチャガチャ最大ポイント

    /// <summary>
    /// Builds the static table only while it is null, so repeated calls are no-ops. Each value is
    /// the "jp" entry of the matching MISSION_UNIQUE_TARGET_n key in BattleSelectMessage.json. Keys
    /// run from 1 to 23 with no 7.
    /// </summary>
    public void initUniqueTargetMessage()
    {
        if (Network.Mission.MISSION_UNIQUE_TARGET == null) {
            JsonManager.Create("BattleSelectMessage.json", "message");
            Network.Mission.MISSION_UNIQUE_TARGET = new Dictionary<long, string>()
            {
                { 1, JsonManager.GetDictionary("MISSION_UNIQUE_TARGET_1")["jp"].ToString() },
                { 2, JsonManager.GetDictionary("MISSION_UNIQUE_TARGET_2")["jp"].ToString() },
                { 3, JsonManager.GetDictionary("MISSION_UNIQUE_TARGET_3")["jp"].ToString() },
                { 4, JsonManager.GetDictionary("MISSION_UNIQUE_TARGET_4")["jp"].ToString() },
                { 5, JsonManager.GetDictionary("MISSION_UNIQUE_TARGET_5")["jp"].ToString() },
                { 6, JsonManager.GetDictionary("MISSION_UNIQUE_TARGET_6")["jp"].ToString() },
                { 8, JsonManager.GetDictionary("MISSION_UNIQUE_TARGET_8")["jp"].ToString() },
                { 9, JsonManager.GetDictionary("MISSION_UNIQUE_TARGET_9")["jp"].ToString() },
                { 10, JsonManager.GetDictionary("MISSION_UNIQUE_TARGET_10")["jp"].ToString() },
                { 11, JsonManager.GetDictionary("MISSION_UNIQUE_TARGET_11")["jp"].ToString() },
                { 12, JsonManager.GetDictionary("MISSION_UNIQUE_TARGET_12")["jp"].ToString() },
                { 13, JsonManager.GetDictionary("MISSION_UNIQUE_TARGET_13")["jp"].ToString() },
                { 14, JsonManager.GetDictionary("MISSION_UNIQUE_TARGET_14")["jp"].ToString() },
                { 15, JsonManager.GetDictionary("MISSION_UNIQUE_TARGET_15")["jp"].ToString() },
                { 16, JsonManager.GetDictionary("MISSION_UNIQUE_TARGET_16")["jp"].ToString() },
                { 17, JsonManager.GetDictionary("MISSION_UNIQUE_TARGET_17")["jp"].ToString() },
                { 18, JsonManager.GetDictionary("MISSION_UNIQUE_TARGET_18")["jp"].ToString() },
                { 19, JsonManager.GetDictionary("MISSION_UNIQUE_TARGET_19")["jp"].ToString() },
                { 20, JsonManager.GetDictionary("MISSION_UNIQUE_TARGET_20")["jp"].ToString() },
                { 21, JsonManager.GetDictionary("MISSION_UNIQUE_TARGET_21")["jp"].ToString() },
                { 22, JsonManager.GetDictionary("MISSION_UNIQUE_TARGET_22")["jp"].ToString() },
                { 23, JsonManager.GetDictionary("MISSION_UNIQUE_TARGET_23")["jp"].ToString() },
            };
        }
    }

    /// <summary>
    /// Static, so it is shared by every instance and is available before any SceneResources exists.
    /// </summary>
    public static System.Collections.Generic.List<string> sceneNameList = new System.Collections.Generic.List<string>
    {
        SceneTitle,
        SceneDownLoad,
        SceneCreateUser,
        SceneTopMenu,
        SceneCharacter,
        ScenePowerUpItem,
        SceneBattleSelect,
        SceneTutorial,
        SceneShop,
        SceneGacha,
        SceneGachaGacha,
        SceneFriend,
        ScenePuzzle,
        SceneResult,
        SceneWeldaRen,
        SceneNews,
        ScenePresent,
        SceneSetting,
        SceneFriendHome,
        SceneBBS,
        SceneArena,
        SceneSkillInfo,
        SceneRanking,
    };
}

// 画像読み込みクラス
public static class SimpleLoader
{
    /// <summary>
    /// Blocks the calling thread, checking isDone and sleeping 16 ms between checks until the
    /// request finishes. The caller owns the returned WWW and must dispose it, as the three helpers
    /// below do after copying out their result.
    /// </summary>
    public static WWW loadWWW(string path)
    {
        string readPath = path;

        WWW w = new WWW(readPath);

        while (!w.isDone)
        {
            System.Threading.Thread.Sleep(16);
        }

        return w;
    }

    public static string loadText(string path)
    {
        WWW w = loadWWW(path);

        // The text is read into a local before Dispose, so the result does not depend on the
        // request object afterwards.
        string ret = w.text;

        w.Dispose();

        return ret;
    }

    public static byte[] loadBinary(string path)
    {
        WWW w = loadWWW(path);

        // The byte array is read before Dispose, in the same order as loadText.
        byte[] ret = w.bytes;

        w.Dispose();

        return ret;
    }

    public static Texture2D loadTexture(string path)
    {
        WWW w = loadWWW(path);

        // The texture is taken before the request is disposed, following the same pattern.
        Texture2D ret = w.texture;

        w.Dispose();

        return ret;
    }
}

/// スキルプレハブ情報クラス
public class SkillPrefabInfo
{
    /// <summary>
    /// The parameterless constructor leaves the string fields null and the numbers 0, which is the
    /// state mFriendSkillBox starts in.
    /// </summary>
    public string mPrefabName;
    public long mCardId;
    public long mGrade;
    public long mLevel;
    public long mCost;
    public long mAttack;
    public long mCardRarelity;
    public long mAttribute;
    public string mCreatedAt;
    public long mIsTwinkle;
    public long mIsProtected;
    public string mTargetPrefabName;
    public long mSkillIconNo;

    public SkillPrefabInfo()
    {
    }

    /// <summary>
    /// Arguments map to fields in the order given: cardLevel goes to mLevel and card_cost to mCost.
    /// skillIconNo defaults to 0 when omitted.
    /// </summary>
    public SkillPrefabInfo(string prefabName, long cardId, long grade
            , long cardLevel, long card_cost, long cardAttack, long card_rarelity
            , long attribute, string createdAt, long is_twinkle
            , long is_protected, string targetPrefabName, long skillIconNo = 0)
    {
        this.mPrefabName = prefabName;
        this.mCardId = cardId;
        this.mGrade = grade;
        this.mLevel = cardLevel;
        this.mCost = card_cost;
        this.mAttack = cardAttack;
        this.mCardRarelity = card_rarelity;
        this.mAttribute = attribute;
        this.mCreatedAt = createdAt;
        this.mIsTwinkle = is_twinkle;
        this.mIsProtected = is_protected;
        this.mTargetPrefabName = targetPrefabName;
        this.mSkillIconNo = skillIconNo;
    }
}

/// アイテムプレハブ情報クラス
public class ItemPrefabInfo
{
    /// <summary>
    /// Holds only the item id; the parameterless constructor leaves it at 0.
    /// </summary>
    public long mItemId;

    public ItemPrefabInfo()
    {
    }

    public ItemPrefabInfo(long itemId)
    {
        this.mItemId = itemId;
    }
}
