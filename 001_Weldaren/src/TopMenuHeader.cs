/*
 * Fills the shared top header of a menu scene from the user, item and arena data held by the
 * NetworkTask singletons. Start reads that data once, sets the experience bar, and finds both
 * progress bars. It then starts a coroutine that redraws stamina every second, and calls
 * setHeaderInfo, which also sets the arena grade icon. Static methods let other code refresh
 * single labels, found by hierarchy path, without an instance. The hint-button methods show the
 * button and its exclamation mark according to whether a dialog exists for the current scene and
 * sub-scene, and whether SaveData holds a true flag for it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Network;

public class TopMenuHeader : MonoBehaviour
{
	/// <summary>
	/// Item records fetched in Start; the header's Cash value is the item_amount of the record
	/// whose mst_item_id is 1300, or 0 when there is none.
	/// </summary>
	private IList mItem = null;
	private UIProgressBar mStaminaBar;
	private UIProgressBar mExpBar;
	private string mSceneName;
	private long zeny = 0;
	private long mUserGold = 0;
	private GameObject mTopAnchorObject = null;
	private SceneResources	mSceneResources = null;

	
    /// <summary>
    /// Runs for the component's lifetime, redrawing the stamina bar and labels once per second. For
    /// example, 30 of 60 stamina gives a bar value of 0.5 and the label "30/60". The countdown is
    /// built only from the span's Minutes and Seconds, and shows "--:--" once stamina reaches the
    /// maximum.
    /// </summary>
    IEnumerator updateTime()
    {
        while (true)
        {
            //残りスタミナの取得
            long userStamina = NetworkTask<User>.instance.getUserStamina();
            long maxUserStamina = NetworkTask<User>.instance.getMaxUserStamina();
            TimeSpan span = NetworkTask<User>.instance.getUserStaminaSpan();

            //残り時間の表示用文字列の取得
            mStaminaBar.value = (float)userStamina / (float)maxUserStamina;
            string restString = userStamina >= maxUserStamina ? "--:--" : span.Minutes.ToString("00") + ":" + span.Seconds.ToString("00");
            string staminaString = userStamina.ToString() + "/" + maxUserStamina.ToString(); 
            //Set
            NGUIMisc.setLabel("TopAnchor/TopMenu/TimeCount", restString);
            NGUIMisc.setLabel("TopAnchor/TopMenu/StaminaCount", staminaString);

            yield return new WaitForSeconds(1.0f);
        }
    }

    void Update (){
    }
    
	// Use this for initialization
	void Start()
	{
		// Both lookups go by object name, so the scene must contain objects named SceneResources
		// and TopAnchor.
		mSceneResources = GameObject.Find("SceneResources").GetComponent(typeof(SceneResources)) as SceneResources;
		mTopAnchorObject = GameObject.Find("TopAnchor").gameObject;
		Dictionary<string, object> user = NetworkTask<User>.instance.getUser() as Dictionary<string, object>;
		mItem = NetworkTask<Item>.instance.getItems();
		mUserGold = NetworkTask<User>.instance.getGoldAmount();
		mSceneName = Application.loadedLevelName;
		Debug.Log("scene NAME:::: " + mSceneName);
		IDictionary rec = Tools.Misc.recordSearch(mItem, "mst_item_id", 1300L);
		zeny = rec == null ? 0 : (long)rec["item_amount"];
			
		//経験値バーの処理
		IDictionary rec2 = Tools.Misc.recordSearch(NetworkTask<User>.instance.getMstUserLevels(), "user_level", (long)user["user_level"] + 1);
		string txt = string.Empty;
		float width = 0.0f;
		
		// rec2 is the level-table row for the next level, and its user_exp is the threshold. For
		// example, user_exp 150 against a next-level user_exp of 300 gives width 0.5 and
		// "150/300". No row means there is no next level, so the bar is shown full with "MAX".
		if(rec2 != null)
		{
			width = (float)(long)user["user_exp"] / (float)(long)rec2["user_exp"];
			txt = ((user["user_exp"]).ToString()) + "/" + ((rec2["user_exp"]).ToString());
		}
		else
		{
			//最大レベルに達したら、まっすぐ表示
			width = 1.0f;
			txt = "MAX";
		}
		
		GameObject obj = GameObject.Find("TopAnchor/TopMenu/StaminaBar");
		mStaminaBar = obj.GetComponent<UIProgressBar>();
		obj = GameObject.Find("TopAnchor/TopMenu/ExpBar");
		mExpBar = obj.GetComponent<UIProgressBar>();
		
		mExpBar.value = width;
		NGUIMisc.setLabel("TopAnchor/TopMenu/ExpCount", txt);

		// Started only after mStaminaBar is assigned, because the coroutine's first pass runs
		// immediately and writes the bar's value.
		StartCoroutine(updateTime());

		setHeaderInfo();
		
	}
	
	void setHeaderInfo()
	{
		Dictionary<string,object> user = NetworkTask<User>.instance.getUser() as Dictionary<string, object>;
		
		// Only the TopMenu scene's message input is overwritten. When user_message is null or
		// empty, it falls back to the jp entry of the default message.
		if(mSceneName == "TopMenu")
		{
			//トップのメッセージの上書き
			JsonManager.Create("TopMenuMessage.json", "message", null);
			string message = string.Empty;
			if(string.IsNullOrEmpty((string)user["user_message"]))
			{
				message = JsonManager.GetDictionary("TOPMENU_MSG_DEFAULT_MESSAGE")["jp"].ToString();
			}
			else
			{
				message = (string)user["user_message"];
			}
			mTopAnchorObject.transform.FindChild("Message/MessengerText").GetComponent<UIInput>().value = message;
		}
				
		//アリーナの段位の表示
		SetArenaDanIcon();
				
		NGUIMisc.setLabel("TopAnchor/TopMenu/UserName", (string)user["user_name"]);
		NGUIMisc.setLabel("TopAnchor/TopMenu/Rank", ((long)user["user_level"]).ToString());
		NGUIMisc.setLabel("TopAnchor/TopMenu/Cash",zeny);
		NGUIMisc.setLabel("TopAnchor/TopMenu/Jewel",mUserGold);
		
	}
	
	
	/// <summary>
	/// アリーナの段位のアイコンをつける
	/// </summary>
	void SetArenaDanIcon()
	{
		// Dan06 is hidden first. With no arena user, Dan06 is shown with the name of grade 1.
		// Grades 7 to 13 each show their own icon and hide only the icon of the grade just below;
		// for example, grade 9 shows Dan09 and hides Dan08. Any other grade shows Dan06 with that
		// grade's name on its label.
		mTopAnchorObject.transform.FindChild("TopMenu/DanIconSmall/Dan06").gameObject.SetActive(false);
		
		IList rec = Network.NetworkTask<Mission>.instance.getMstArenaGrades();
		IDictionary rec2 = null;
		//ユーザー取得
		
		IDictionary user = Network.NetworkTask<Mission>.instance.getArenaUser();
		if(user == null)
		{
			mTopAnchorObject.transform.FindChild("TopMenu/DanIconSmall/Dan06").gameObject.SetActive(true);
			rec2 = Tools.Misc.recordSearch(rec, "arena_grade",1L);
			NGUIMisc.setLabel	("TopAnchor/TopMenu/DanIconSmall/Dan06/Label",		(string)rec2["arena_grade_name"]);
			return;
		}

		rec2 = Tools.Misc.recordSearch(rec, "arena_grade",(long)user["arena_grade"]);
		
		string danName = string.Empty;
		string removeIcon = string.Empty;

		long rank = (long)user["arena_grade"];

		if(7 <= rank && rank <= 13)
		{
			switch (rank)
			{
			case 7:
				danName = "Dan07";
				removeIcon = "Dan06";
				break;
			case 8:
				danName = "Dan08";
				removeIcon = "Dan07";
				break;
			case 9:
				danName = "Dan09";
				removeIcon = "Dan08";
				break;
			case 10:
				danName = "Master";
				removeIcon = "Dan09";
				break;
			case 11:
				danName = "Master02";
				removeIcon = "Master";
				break;
			case 12:
				danName = "Master03";
				removeIcon = "Master02";
				break;
			case 13:
				danName = "Champion";
				removeIcon = "Master03";
				break;
			}
		}
		else
		{
			danName = "Dan06";
			mTopAnchorObject.transform.FindChild("TopMenu/DanIconSmall/Dan06/Label").GetComponent<UILabel>().text = (string)rec2["arena_grade_name"];
		}
		
		if(removeIcon != string.Empty)
		{
			mTopAnchorObject.transform.FindChild("TopMenu/DanIconSmall/" + removeIcon).gameObject.SetActive(false);
		}
		mTopAnchorObject.transform.FindChild("TopMenu/DanIconSmall/" + danName).gameObject.SetActive(true);
	}

	/// <summary>
	/// These static refreshes locate labels by path, so they work in any scene whose UI uses the
	/// same TopAnchor/TopMenu hierarchy.
	/// </summary>
	public static void UpdateName()
	{
		IDictionary user = NetworkTask<User>.instance.getUser();
		string userName = (string)user["user_name"];

		NGUIMisc.setLabel("TopAnchor/TopMenu/UserName", userName);
	}
		
	public static void UpdateGem()
	{
		long userGold = NetworkTask<User>.instance.getGoldAmount();
		NGUIMisc.setLabel("TopAnchor/TopMenu/Jewel",userGold);
	}
	
	/// <summary>
	/// Repeats the lookup from Start so the Cash label matches the current item amounts.
	/// </summary>
	public static void UpdateZeny()
	{
		List<object> mst_item = NetworkTask<Item>.instance.getItems() as List<object>;
		IDictionary rec = Tools.Misc.recordSearch(mst_item, "mst_item_id", 1300L);
		long zeny = rec == null ? 0 : (long)rec["item_amount"];
		NGUIMisc.setLabel("TopAnchor/TopMenu/Cash", zeny);
	}

	/// <summary>
	/// ヒントボタンの「！」を表示するか
	/// </summary>
	/// <param name="isActive"></param>
	public static void SetHintButtonMark(bool isActive)
	{
		GameObject hintButtonObject = GetHintButtonObject();
		if(hintButtonObject != null)
		{
			hintButtonObject.transform.FindChild("Exclamation").gameObject.SetActive(isActive);
		}
	}
	
	/// <summary>
	/// The dialog page passed is sub-scene plus one, the same value CheckHint matches against
	/// order_number.
	/// </summary>
	public void onPressButtonHint()
	{
		System.SingletonMonoBehaviour<ViewCommonMono>.instance.SetCommonPictureDialog(Application.loadedLevelName, mSceneResources, GetSubScene() + 1);
	}

	/// <summary>
	/// Reads the static mSubScene of the manager belonging to the loaded scene. Unknown scenes give
	/// 0, so callers use order_number 1.
	/// </summary>
	private static int GetSubScene()
	{
		int subScene = 0;
		switch (Application.loadedLevelName)
		{
		case "Character":
			subScene = (int)MenuCharacterSceneManager.mSubScene;
			break;
		case "BattleSelect":
			subScene = (int)BattleSelectManager.mSubScene;
			break;
		case "GachaGacha":
			subScene = (int)MenuGachaGachaSceneManager.mSubScene;
			break;
		case "Shop":
			subScene = (int)MenuShopSceneManager.mSubScene;
			break;
		case "Friend":
			subScene = (int)FriendManager.mSubScene;
			break;
		case "WeldaRen":
			subScene = (int)WeldarenMenu.mSubScene;
			break;
		case "Result":
			subScene = (int)ResultSceneManager.mSubScene;
			break;
		case "BBS":
			subScene = (int)BBSManager.mSubScene;
			break;
		case "Arena":
			subScene = (int)ArenaManager.mSubScene;
			break;
		case "Ranking":
			subScene = (int)RankingManager.mSubScene;
			break;
		default:
			break;
		}
		Debug.Log("subSceneNumber : " + subScene);
		return subScene;
	}

		
	/// <summary>
	/// ヒントボタンの！マークをつける必要があるかチェック
	/// </summary>
	public static void CheckHint()
    {
		// Hides the hint button when the scene has no dialogs or none whose order_number equals
		// the sub-scene plus one; otherwise shows it.
		Debug.Log("CheckHint ++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++");
		
        IList items = NetworkTask<Pagedata>.instance.getMstDialogsByTerms(Application.loadedLevelName);

        if (items.Count <= 0)
        {
			SetHintButtonObject(false);
            return;
        }

        IDictionary item = Tools.Misc.recordSearch(items, "order_number", (long)(GetSubScene() + 1));
        if (item == null)
        {
			SetHintButtonObject(false);
            return;
        }
		SetHintButtonObject(true);
    }

	/// <summary>
	/// When showing the button, repeats CheckHint's lookup to set the exclamation mark. The save
	/// key is "mst_dialog_id=" plus the dialog id. A saved true hides the mark, while a saved false
	/// or a missing key shows it.
	/// </summary>
	private static void SetHintButtonObject(bool isActive)
	{
		GameObject hintButtonObject = GetHintButtonObject();
		if (hintButtonObject != null)
		{
			hintButtonObject.SetActive(isActive);
		}
		
		if(!isActive || hintButtonObject == null){ return;}
		
		IList items = NetworkTask<Pagedata>.instance.getMstDialogsByTerms(Application.loadedLevelName); 
		
		if (items.Count <= 0)
        {	
            return;
        }
		
		IDictionary item = Tools.Misc.recordSearch(items, "order_number", (long)(GetSubScene() + 1));
        if (item == null)
        {
            return;
        }
		
		//nowReadされているか（Dialogのページ名で検索）
		
		if(SaveData.instance.isExist("mst_dialog_id="+ (long)item["mst_dialog_id"]))
		
		{
			if((bool)SaveData.instance.read("mst_dialog_id="+ (long)item["mst_dialog_id"]))
			{
				hintButtonObject.transform.FindChild("Exclamation").gameObject.SetActive(false);
			}
			else
			{
				hintButtonObject.transform.FindChild("Exclamation").gameObject.SetActive(true);
			}
			return;
		}
		//なければ立てる
		hintButtonObject.transform.FindChild("Exclamation").gameObject.SetActive(true);
	}
	/// <summary>
	/// Searches only the direct children of TopMenuButtonBg for one named "Hint". Returns null when
	/// the container or that child is missing, which callers check before use.
	/// </summary>
	private static GameObject GetHintButtonObject()
	{
		if (GameObject.Find("UI Root/TopAnchor/TopMenuButtonBg") == null) { return null; }
		foreach (Transform child in GameObject.Find("UI Root/TopAnchor/TopMenuButtonBg").transform)
		{
			GameObject obj = child.gameObject;
			switch(obj.name){
			case "Header_Label":
				break;
			case "Hint":
				return obj;
			default:
				break;
			}
		}
		return null;
	}

}
