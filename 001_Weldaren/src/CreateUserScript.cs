/*
 * Handles new-user setup. The player picks one of four fighters, then sees a name form filled with
 * a random name, and submits it to create the account. Start fills the fighter texts, caches
 * SceneResources and starts downloading the four fighter models into their frames. Later scene
 * changes and card storage use that SceneResources reference. Submitting runs loginProcess, which
 * creates the user, downloads data, fills the first skill box from the card records and moves to
 * the tutorial. Declining the policy sets a flag that blocks further fighter picks and returns to
 * the title.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CreateUserScript : MonoBehaviour
{
	/// <summary>
	/// Assigned in setLoadCharacter during Start; the scene-change handlers and the card storage in
	/// loginProcess read it afterwards.
	/// </summary>
	private SceneResources mSceneResources = null;			//!< シーンリソース

	/// <summary>
	/// The counts of first and second name parts match LotName's draws: integer Random.Range
	/// excludes its max, so Random.Range(1, 11) gives 1–10 and Random.Range(1, 6) gives 1–5.
	/// </summary>
	private const int NAME_FRONT_MAX = 10;

	private const int NAME_BACK_MAX = 5;

	/// <summary>
	/// Guards buttonInputName so one tap starts only one account creation; loginProcess clears it
	/// when creation fails so the player can submit again.
	/// </summary>
	private bool buttonClicked = false;

	/// <summary>
	/// Fighter number 1–4 set by the onClickFighter handlers and sent with the name to
	/// createUserProcess; it stays 0 until a fighter is picked.
	/// </summary>
	private long mSelectFighter = 0;

	private GameObject mDialogPanel;
	private GameObject mUserPolicyDialog;
	private GameObject mUserNameInput;
	private GameObject mFighterSelect;

	/// <summary>
	/// Set by the createUserProcess callback; loginProcess reads it after that coroutine ends to
	/// decide whether to download data.
	/// </summary>
	private bool mCreateUserFlag = false;
	/// <summary>
	/// Set when the player declines the policy, so fighter taps made while the scene returns to the
	/// title are ignored.
	/// </summary>
	private bool mPushEntryButton = false;

	void Update()
	{
	}

	// Use this for initialization
	void Start()
	{
		// DialogPanel must be active for GameObject.Find to return it; the lookups below use
		// Transform.FindChild, which also reaches inactive children.
		mDialogPanel = GameObject.Find("DialogPanel");
		mUserPolicyDialog = mDialogPanel.transform.FindChild("UserPolicy").gameObject;

		mUserNameInput = this.transform.FindChild("UserNameInput").gameObject;
		mFighterSelect = this.transform.FindChild("FighterSelect").gameObject;

		// The fighter list shows first; setUserNameInput and setCharacterSelect swap the two
		// panels.
		mUserNameInput.SetActive(false);
		
		mCreateUserFlag = false;
		
		// Runs while FighterSelect is still active, since setSelectCharacterText locates its
		// labels with GameObject.Find, which skips inactive objects.
		setSelectCharacterText();
		
		// Must stay in Start: this call is where mSceneResources is assigned.
		setLoadCharacter();
	}


	private IEnumerator setUserPolicy()
	{
		yield break;
	}

	public void OnButtonConsent(){
		AudioToolkitRequest.PlaySE( "CALLERO_SE_0001");
		mUserPolicyDialog.SetActive(false);
	}

	public void OnButtonDisAgree(){
		AudioToolkitRequest.PlaySE( "CALLERO_SE_0002");
		mPushEntryButton = true;
		mUserPolicyDialog.SetActive(false);
		Resources.UnloadUnusedAssets();
		mSceneResources.ChangeScene("Title");
	}

	public void OnButtonUserPolicy(){
		AudioToolkitRequest.PlaySE( "CALLERO_SE_0001");
		Application.OpenURL("http://www.game-terms.example/rule.html");
	}

	
	/// <summary>
	/// Hides the fighter list, shows the name form, fills its labels from the message JSON and puts
	/// a random name in the input; the activeSelf checks leave the state unchanged on repeated
	/// calls.
	/// </summary>
	private void setUserNameInput(){
		if(mFighterSelect.activeSelf){
			mFighterSelect.SetActive(false);
		}

		if (!mUserNameInput.activeSelf){
			mUserNameInput.SetActive(true);
		}


		JsonManager.Create("PartnerSelectMassege.json", "message");
		mUserNameInput.transform.FindChild("SimpleTopBottom/Header_Label")
			.GetComponent<UILabel>().text 
				= JsonManager.GetDictionary("USER_NAME_HEADER_LABEL")["jp"].ToString();
		
		mUserNameInput.transform.FindChild("TiltleBg/HeaderText")
			.GetComponent<UILabel>().text
				= JsonManager.GetDictionary("USER_NAME_HEADER_LABEL")["jp"].ToString();

		mUserNameInput.transform.FindChild("TiltleBg/Message")
			.GetComponent<UILabel>().text 
				= JsonManager.GetDictionary("USER_NAME_DIALOG_INPUT_YOUR_NAME")["jp"].ToString();

		mUserNameInput.transform.FindChild("TiltleBg/Message2")
			.GetComponent<UILabel>().text
				= JsonManager.GetDictionary("USER_NAME_DIALOG_NOTATION_01")["jp"].ToString();
			
		mUserNameInput.transform.FindChild("TiltleBg/Message3")
			.GetComponent<UILabel>().text 
				= JsonManager.GetDictionary("USER_NAME_DIALOG_NOTATION_02")["jp"].ToString();

		mUserNameInput.transform.FindChild("OkButton/Label")
			.GetComponent<UILabel>().text 
				= JsonManager.GetDictionary("USER_NAME_DIALOG_BUTTON_OK")["jp"].ToString();

		// buttonInputName later reads the submitted name back from this label, so the random name
		// is sent unless the player edits it.
		mUserNameInput.transform.FindChild("InputFormBg/InputText")
			.GetComponent<UILabel>().text = LotName();


	}

	/// <summary>
	/// Joins one of ten first parts with one of five second parts; e.g. rndFront 3 and rndBack 5
	/// format as "03" and "05", giving keys USER_NAME_MSG_FRONT_03 and USER_NAME_MSG_BACK_05.
	/// </summary>
	private string LotName()
	{
		int rndFront = Random.Range(1, 11);
		int rndBack  = Random.Range(1, 6);
		JsonManager.Create("PartnerSelectMassege.json", "message");
		string nameFront = JsonManager.GetDictionary("USER_NAME_MSG_FRONT_" + rndFront.ToString("00"))["jp"].ToString();
		string nameBack  = JsonManager.GetDictionary("USER_NAME_MSG_BACK_" + rndBack.ToString("00"))["jp"].ToString();
		return nameFront + nameBack;
	}

	/// <summary>
	/// Returns from the name form to the fighter list; mSelectFighter keeps its old value until
	/// another fighter is tapped.
	/// </summary>
	public void setCharacterSelect()
	{
		if(mUserNameInput.activeSelf){
			mUserNameInput.SetActive(false);
		}
		mFighterSelect.SetActive(true);
	}

	// ユーザー名をつける
	public void buttonInputName()
	{
		if (buttonClicked == false)
		{
			buttonClicked = true;

			// 入力されたユーザー名を作成する
			GameObject inputText = GameObject.Find("InputText");
			// GameObject.Find locates the label by name among active objects, so the name form
			// must be showing when this runs.
			UILabel input = inputText.GetComponent<UILabel>();
			string inputName = input.text;

			// ユーザーを作成する
			StartCoroutine(loginProcess(inputName));
		}
	}



	// ユーザー作成＞カード関連のデータダウンロード
	public IEnumerator loginProcess(string inputName)
	{
		// ゲストとしてログインしてユーザーを作成する
		yield return StartCoroutine(System.SingletonMonoBehaviour<NetSequence>.instance.createUserProcess(inputName, mSelectFighter, (bool success) =>{
			// Callback of createUserProcess: success lets the download step run, and failure
			// reopens the submit button.
			if (success) {
				Debug.Log("ooooo user created ooooo");			
				mCreateUserFlag = true;
			//継続しない場合はボタン解除
			} else {
				buttonClicked = false;
			}
		}));


		// The outer yield waited for createUserProcess to finish, so the flag reflects its
		// callback by this point.
		if(mCreateUserFlag){
			yield return StartCoroutine(System.SingletonMonoBehaviour<NetSequence>.instance.downloadDatas((bool success) => {
				if (success) {
					
					//プレミアムポイントを取得
					PaymentManager paymentManager = (PaymentManager)GameObject.Find("paymentObject").GetComponent(typeof(PaymentManager));
					// Requests the premium point list through the PaymentManager on the
					// paymentObject scene object.
					paymentManager.GetPaymentList();

					// Write index into the first skill box; each card record takes the next slot,
					// starting at 0.
					int cnt = 0;
					List<object> cardDatas = Network.NetworkTask<Network.Card>.instance.getCards() as List<object>;
					List<object> Mstdatas = Network.NetworkTask<Network.Card>.instance.getMstCards() as List<object>;
					List<object> FighterDatas = Network.NetworkTask<Network.Fighter>.instance.getMstFighters() as List<object>;
					
					// 戦士カードの情報をセット
					foreach (Dictionary<string, object> cardData in cardDatas)
					{
						// Each card record is joined to its master card by mst_card_id, then to
						// its equipping fighter by mst_equip_fighter_id; the (long) casts expect
						// boxed long values and throw an InvalidCastException otherwise.
						Dictionary<string, object> MstCard 
							= Tools.Misc.recordSearch(Mstdatas, "mst_card_id", (long)cardData["mst_card_id"]) as Dictionary<string, object>;
						
						Dictionary<string, object> FighterData
							= Tools.Misc.recordSearch(FighterDatas, "mst_fighter_id", (long)MstCard["mst_equip_fighter_id"]) as Dictionary<string, object>;
						
						// Example: fighter_file_name "A" and card_file_name "B" give "IskA_B".
						string fileName = "Isk" + (string)FighterData["fighter_file_name"] + "_" +(string)MstCard["card_file_name"];
						
						
						// UI用の画像情報を取得
						Debug.Log(fileName);
						Debug.Log((long)cardData["card_id"]);
						Debug.Log((long)cardData["card_grade"]);
						Debug.Log((long)cardData["card_level"]);
						Debug.Log((long)cardData["card_cost"]);
						Debug.Log((long)cardData["card_attack"]);
						Debug.Log((long)MstCard["card_rarelity"]);
						Debug.Log((long)MstCard["card_attribute_main"]);
						Debug.Log((string)MstCard["card_name"]);
						Debug.Log((long)cardData["is_twinkle"]);
						
						// Argument order follows the SkillPrefabInfo constructor; the zeros and
						// the empty string fill slots not taken from the card data.
						SkillPrefabInfo info = new SkillPrefabInfo (
							fileName,
							(long)cardData["card_id"],
							(long)cardData["card_grade"],
							(long)cardData["card_level"],
							(long)cardData["card_cost"],
							(long)cardData["card_attack"],
							(long)MstCard["card_rarelity"],
							(long)MstCard["card_attribute_main"],
							string.Empty,
							(long)cardData["is_twinkle"],
							0,
							(string)MstCard["card_name"],0);
						// Slots follow the order in which getCards returns the records.
						mSceneResources.mSkillBoxConteainer[0][cnt++] = info;
					}
					
					
					if (mSceneResources != null)
					{
						// Starts the tutorial at its first sub-scene with friend id 0 before
						// switching scenes.
						TutorialSceneData.mFriendId= 0;
						TutorialSceneData.SubScene subScene = TutorialSceneData.SubScene.Tutorial_01;
						System.SingletonMonoBehaviour<TutorialSceneData>.instance.SetSubScene(subScene);
						
						Resources.UnloadUnusedAssets();
						mSceneResources.ChangeScene("Tutorial");
					}
					
				}
			}));

		}


		yield break;
	}

	//ファイター１選択
	public void onClickFighter1(){
		// Ignored once the policy was declined, so the name form cannot reopen during the move to
		// the title; the other three handlers do the same.
		if(mPushEntryButton){
			return;
		}
		mSelectFighter = 1;
		setUserNameInput();
	}

	//ファイター2選択
	public void onClickFighter2(){
		if(mPushEntryButton){
			return;
		}
		mSelectFighter = 2;
		setUserNameInput();	
	}

	//ファイター3選択
	public void onClickFighter3(){
		if(mPushEntryButton){
			return;
		}
		mSelectFighter = 3;
		setUserNameInput();
	}	

	//ファイター4選択
	public void onClickFighter4(){
		if(mPushEntryButton){
			return;
		}
		mSelectFighter = 4;
		setUserNameInput();
	}

	public void setSelectCharacterText(){
		JsonManager.Create("PartnerSelectMassege.json", "message");
		// These are full hierarchy paths resolved by GameObject.Find, so FighterSelect must be
		// active.
		UILabel titleLabel = GameObject.Find("FighterSelect/SimpleTopBottom/Header_Label").GetComponent<UILabel>();
		titleLabel.text = JsonManager.GetDictionary("PARTNER_SELECT_MSG_TITLE")["jp"].ToString();

		UILabel titleInfoLabel = GameObject.Find("FighterSelect/Label").GetComponent<UILabel>();
		titleInfoLabel.text = JsonManager.GetDictionary("PARTNER_SELECT_MSG_TITLE_INFO")["jp"].ToString();
		
		// i runs 1–4; e.g. i = 2 gives object Character02 and keys PARTNER_SELECT_MSG_NAME_02 and
		// PARTNER_SELECT_MSG_INFO_02.
		for(int i = 1; i <= 4; ++i){			
			string path = string.Format("FighterSelect/Character0{0}/CharaInfo/CharaName", i);
			string json = string.Format("PARTNER_SELECT_MSG_NAME_0{0}", i);
			UILabel nameLabel	= GameObject.Find(path).GetComponent<UILabel>();
			nameLabel.text = JsonManager.GetDictionary(json)["jp"].ToString();

			path = string.Format("FighterSelect/Character0{0}/CharaInfo/CharaStory", i);
			json = string.Format("PARTNER_SELECT_MSG_INFO_0{0}", i);
			var storyLabel	= GameObject.Find(path).GetComponent<UILabel>();
			storyLabel.text = JsonManager.GetDictionary(json)["jp"].ToString();
		
		}

	}



	public void setLoadCharacter(){

		// This is the only place mSceneResources is assigned.
		mSceneResources = GameObject.Find ("SceneResources").GetComponent (typeof(SceneResources)) as SceneResources;
		// Order matters: FighterNo pairs the first name with Character01, the second with
		// Character02, and so on.
		string[] assetNames = {
			"Sch111",
			"Sch121",
			"Sch131",
			"Sch141"
		};

		int FighterNo = 1;
		List<string> DevelopURL = ViewCommon.getDevelopURLCode ();

		JsonManager.Create("IconAssetInfo.json", "message");
		// Picks the asset path entry for GetAssetID from IconAssetInfo.json and keeps it on
		// SceneResources.
		mSceneResources.BattoleAssetInfo = JsonManager.GetDictionary (mSceneResources.GetAssetID);
		string assetPath = mSceneResources.BattoleAssetInfo ["simpleCharacterPath"].ToString();
		string assetExtension = mSceneResources.BattoleAssetInfo ["extension"].ToString();

		foreach (string assetName in assetNames) {
			GameObject Chara = mFighterSelect.transform.FindChild ("Character0"+FighterNo.ToString()).gameObject;
			GameObject charaFrame = Chara.transform.FindChild ("SimpleChaFrame0"+FighterNo.ToString()).gameObject;
			GameObject framePos = charaFrame.transform.FindChild ("CharacterPos").gameObject;
			FighterNo++;
			// The version is checked against the URL without the extension, while the download
			// below uses the URL with it.
			string url = DevelopURL [mSceneResources.mDevelopIndex] + assetPath + assetName;
			int assetVarsion = mSceneResources.checkAssetVersion (url);
			
			// Started without waiting, so the four downloads run side by side and each places its
			// model in its own frame.
			StartCoroutine(LoadAssetBundle(
				url + assetExtension,
				assetVarsion,
				assetName,
				framePos));

		}
	}

	IEnumerator LoadAssetBundle(string url, int version,string assetName, GameObject frameObject)
	{
		yield return StartCoroutine(Download(url, version, assetName, frameObject));
	}

	IEnumerator Download(string url, int version, string assetName, GameObject frameObject)
	{
		AssetBundleLoader assetBundleLoader = new AssetBundleLoader();
		// When the loader yields no object, nothing is placed and the frame stays empty.
		yield return StartCoroutine (assetBundleLoader.LoadBundle<GameObject> (url, version, assetName, string.Empty));
		if(assetBundleLoader.Obj != null) {

		   GameObject Instantiate = Object.Instantiate (assetBundleLoader.Obj,
			                new Vector3 (1.0f, 1.0f, 1.0f),
			                Quaternion.identity) as GameObject;
			if (Instantiate != null) {
				// Assigning parent keeps the world pose, so local position and scale are reset to
				// put the model at the frame's origin at unit scale.
				Instantiate.transform.parent = frameObject.transform;
				Instantiate.transform.localPosition = new Vector3 (0.0f, 0.0f, 0.0f);
				Instantiate.transform.localScale = new Vector3 (1.0f, 1.0f, 1.0f);
				yield break;
			}
		}
	}
}
