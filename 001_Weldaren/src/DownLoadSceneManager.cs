/*
 * Runs the asset download step before login. It fetches the server's version list, compares it
 * with the list saved on the device, and downloads each bundle whose name or version differs into
 * Unity's cache. Start chains ServerLoadAssetList, ClientLoadAssetList and LoadAssetAdvance; they
 * share static version dictionaries that are cleared on entry because statics survive reloads of
 * this scene. Only after every download completes is the server list written to disk, audio
 * controllers loaded, and loginProcess sent to TopMenu or CreateUser. Errors go through
 * setTimeOutDialog, which stops all coroutines and offers a button to retry or return to the
 * title.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using System;
using System.IO;
using System.Linq;

//ローディング画面
public class DownLoadSceneManager : MonoBehaviour
{
	private SceneResources mSceneResources = null;			//!< シーンリソース

	private GameObject mDialogPanel;
	private	GameObject mDownloadDialog;
	private GameObject mErrorDialog;
	/// <summary>
	/// Original dialog position; Start parks the dialog off-screen and LoadAssetAdvance restores it
	/// only when there is something to download.
	/// </summary>
	private	Vector3 	mDownloadDialogPos;
	private GameObject mLoadingDialog;

	private UISlider	mSlider;

	private static string mListExtension = ".lst";
	private static string mExtension = ".android.unity3d";
	private static string mPlatFormPath = "Android";
	/// <summary>
	/// Environment prefixes indexed by mDevelopIndex; they prefix the saved list file name, the
	/// server list bundle and its version text asset.
	/// </summary>
	private static string[] mDevelopName 
						= {	"Dev_",
							"QC_",
							"Stg_",
							"Pro_",
							"Aut_"};

	private static string mClientListFile = "callero" + mPlatFormPath + mListExtension;

	private	string	mAssetListName	= "AssetsList.unity3d";
	/// <summary>
	/// Device path of the saved version list, rebuilt in Start for the current environment.
	/// </summary>
	private static	string mListFullPath = string.Empty;

	private string DebugError = string.Empty;

	/// <summary>
	/// Version tables keyed by asset path: client comes from the saved file, server from the
	/// downloaded list, and load holds the server entries still to fetch.
	/// </summary>
	private static Dictionary<string, int> mClientVersionList = new Dictionary<string, int>();
	private static Dictionary<string, int> mServerVersionList = new Dictionary<string, int>();
	private static Dictionary<string, int> mLoadVersionList = new Dictionary<string, int>();
	private System.IO.TextReader mServerTextReader;
	/// <summary>
	/// Number of bundles downloaded in this run; LoadAssetAdvance compares it with
	/// mLoadVersionList.Count to tell that all of them completed.
	/// </summary>
	private	int	mAssetFileIndex = 0;

	private float mProgress = 0.0f;
	public  AssetBundleRequest request = null;

	IEnumerator Start()
	{
		// Keeps the screen on during downloads; each path that leaves for CreateUser or TopMenu
		// restores SystemSetting.
		Screen.sleepTimeout =  SleepTimeout.NeverSleep;

		mAssetFileIndex = 0;
		mProgress = 0.0f;

		// The list is static, so entries from an earlier run of this scene must be dropped before
		// the lists are compared again.
		mLoadVersionList.Clear();
		
		mSceneResources = GameObject.Find ("SceneResources").GetComponent (typeof(SceneResources)) as SceneResources;
		// e.g. index 0 gives persistentDataPath + "/Dev_" + mClientListFile.
		mListFullPath = Application.persistentDataPath + "/" + mDevelopName[mSceneResources.mDevelopIndex] + mClientListFile;

		mDialogPanel = GameObject.Find("DialogPanel");
		mDownloadDialog = mDialogPanel.transform.FindChild("DownloadDialog").gameObject;
		mDownloadDialogPos = mDownloadDialog.transform.localPosition;
		mDownloadDialog.transform.localPosition = new Vector3(0.0f, -1000.0f, 0.0f);

		mLoadingDialog	 = mDialogPanel.transform.FindChild("LoadingDialog").gameObject;
		mLoadingDialog.SetActive(false);

		mErrorDialog	 = mDialogPanel.transform.FindChild("CommonOkDialog").gameObject;

		GameObject DownloadBar = mDownloadDialog.transform.FindChild("DownloadBar").gameObject;
		mSlider = DownloadBar.GetComponent<UISlider>();

		// Order is required: the client comparison needs the server list, and LoadAssetAdvance
		// needs the resulting differences.
		yield return StartCoroutine (ServerLoadAssetList()); 

		yield return StartCoroutine (ClientLoadAssetList());

		yield return StartCoroutine (LoadAssetAdvance());

		AudioToolkitRequest.StopBGM(2.5f);
		AudioToolkitRequest.PlayBGM( "MM_002", true);
			
		yield return null;   
	}

	void Update()
	{
		if(mLoadVersionList.Count > 0) {
		}
	}

	IEnumerator LoadAssetAdvance() 
	{
		if(mLoadVersionList.Count > 0) {
			mDownloadDialog.transform.localPosition = mDownloadDialogPos;
		} else {
			mLoadingDialog.SetActive(true);
		}

		foreach (string AssetInfo in mLoadVersionList.Keys) {
			Debug.Log(AssetInfo + "=" + mLoadVersionList[AssetInfo]);
			// The bundle name is the file name up to its first dot; e.g. "Chara/Sch111" gives
			// "Sch111".
			string FullPath = Path.GetFileName(AssetInfo);
			string[] FileName = FullPath.Split('.');
			yield return StartCoroutine(DownloadAndCache(AssetInfo + mExtension, FileName[0], mLoadVersionList[AssetInfo]));
		}

		// True when every download completed, including when nothing was pending; a failed
		// download stops this coroutine before it gets here.
		if(mAssetFileIndex >= mLoadVersionList.Count) {
			// Saved only at this point, so an interrupted run leaves the old list on disk and the
			// missed bundles still differ on the next run.
			SaveAssetListWriteFile();
			mSceneResources.mServerVersionList = new Dictionary<string, int>(mServerVersionList);

			//Audio用のアセットバージョン情報を解析して保存しておく
			foreach (string AudioAssetInfo in mSceneResources.mServerVersionList.Keys) {
				// Keys containing AudioBundleController_ name audio controller bundles; e.g.
				// "Sound/AudioBundleController_BGM" yields AssetName "AudioBundleController_BGM".
				int IndexOf = AudioAssetInfo.IndexOf ("AudioBundleController_");
				if (IndexOf >= 0) {
					string AssetName = AudioAssetInfo.Substring (IndexOf);
					// Skips controllers already recorded on SceneResources, so each one is loaded
					// and registered once.
					if (mSceneResources.mAssetControllerName.Contains(AssetName)) {
						continue;
					}
					mSceneResources.mAssetControllerName.Add(AssetName);
					List<string> DevelopURL = ViewCommon.getDevelopURLCode ();
					
					JsonManager.Create ("AudioAssetInfo.json", "message");
					Dictionary<string, object> AudioAssetInfoPath 	= JsonManager.GetDictionary (mSceneResources.GetAssetID);
					string extension 		= AudioAssetInfoPath ["extension"].ToString ();
					string audio_url 		= DevelopURL [mSceneResources.mDevelopIndex] + AudioAssetInfoPath ["audio01Path"].ToString ();
					int version				= mSceneResources.checkAssetVersion (audio_url + AssetName);
					yield return StartCoroutine (LoadAssetBundleAudioController (audio_url + AssetName + extension, version, AssetName));
				}
			}
			
			// Not awaited; loginProcess changes the scene itself.
			StartCoroutine (loginProcess ());
		}

		yield return null;
	}

	/// <summary>
	/// Overwrites the file with one key=value line per server entry, the format
	/// LeadAssetListWriteFile reads back; a write failure shows the disk-full message with a button
	/// back to the title.
	/// </summary>
	public void SaveAssetListWriteFile() {
		try {
			// 書き込みファイルを開く
			using (StreamWriter writer = new StreamWriter(mListFullPath, false)) {
				foreach (KeyValuePair<string, int> entry in mServerVersionList) {
					writer.WriteLine(entry.Key + "=" + entry.Value);
				}
			}
		} catch(Exception e) {
			Debug.Log("Write Error: " + e.Message);
			setTimeOutDialog("DOWNLOAD_DIALOG_DISK_FULL_MSG", false);
		}
	}

	/// <summary>
	/// Parses the saved list into a new dictionary, splitting each line at its last '='. Lines with
	/// no key, no '=' or a non-integer value are skipped, and a repeated key keeps its last value.
	/// If the file cannot be read, it shows an error dialog and returns null.
	/// </summary>
	public System.Object LeadAssetListWriteFile() {
		try {
			// 読み取りファイルを開く
			Dictionary<string, int> list = new Dictionary<string, int>();
			using (StreamReader reader = new StreamReader(mListFullPath)) {
				string line;
				while ((line = reader.ReadLine()) != null) {
					int len = line.LastIndexOf('=');
					int value;
					if (len > 0 && int.TryParse(line.Substring(len + 1), out value)) {
						list[line.Substring(0, len)] = value;
					}
				}
			}
			return list;
		}
		catch(Exception e) {
			//読み込みエラー
			setTimeOutDialog("DOWNLOAD_DIALOG_ERROR_MSG", false);
			Debug.Log("Lead Error: " + e);
			return null;
		}
	}
		
	IEnumerator ServerLoadAssetList()
	{
		mServerVersionList.Clear();
		string	mPlatFormPath	= "Android";

		int DeveIndex = mSceneResources.mDevelopIndex; 

		List<string> DevelopURL = ViewCommon.getDevelopURLCode ();

		// e.g. index 0 requests Android/DownLoadList/Dev_AssetsList.unity3d under the
		// environment's base URL.
		string url =  DevelopURL[DeveIndex] + mPlatFormPath + "/DownLoadList/" +
					mDevelopName[DeveIndex] + mAssetListName;
		WWW www = new WWW(url);
		float TimeOut = 5.0f;
		// A timeout stops all coroutines, so the code below runs only after the request has
		// finished.
		yield return StartCoroutine(ResponceCheckForTimeOutWWW(www, TimeOut));
		
		if (string.IsNullOrEmpty(www.error) == false) {
			www.Dispose();
			
			setTimeOutDialog("DOWNLOAD_DIALOG_RETRY_MSG", false);
			yield break;
		}
		
		AssetBundle bundle = www.assetBundle;
		
		// e.g. index 0 loads the text asset Dev_Version_Android from the bundle.
		string TextAssetName = mDevelopName[DeveIndex]+ "Version_" + mPlatFormPath;
		TextAsset AssetText = bundle.Load(TextAssetName, typeof(TextAsset)) as TextAsset;
		
		mServerTextReader = new System.IO.StringReader(AssetText.text);
		yield return StartCoroutine(CreateVersionList(mServerVersionList, mServerTextReader));

		// Unload(true) also frees the loaded text asset, which is why the text is parsed before
		// this call.
		bundle.Unload(true);
		Resources.UnloadUnusedAssets();

		mServerTextReader.Close();
	}

	IEnumerator ClientLoadAssetList()
	{
		mClientVersionList.Clear();

		// アセットの変更情報をロード
		if(!System.IO.File.Exists (mListFullPath)){
			foreach (string AssetInfo in mServerVersionList.Keys) {
				mLoadVersionList.Add(AssetInfo, mServerVersionList[AssetInfo]);
			}
			yield break;
		}

		mClientVersionList = (Dictionary<string, int>)LeadAssetListWriteFile();

		// Except compares whole key/value pairs, so both new keys and changed versions are queued;
		// e.g. server {a=2, b=1} against client {a=1, b=1} queues only a=2. Keys present only on
		// the client are ignored.
		var differenceQuery = mServerVersionList.Except(mClientVersionList);
		foreach (var kvp in differenceQuery)
		{
			string differenceMessage = string.Format( "Key = {0}, Value = {1}", kvp.Key, kvp.Value );
			Debug.Log("differenceMessage: " + differenceMessage);
			mLoadVersionList.Add(kvp.Key, kvp.Value);
		}
	}
	

	/// <summary>
	/// Parses name=version lines, splitting at the first '='; a line with no '=' gets version 0.
	/// int.Parse throws on a non-numeric version, and Add throws on a repeated name.
	/// </summary>
	IEnumerator CreateVersionList(Dictionary<string, int> versionList, TextReader textReader) {
		Debug.Log("--- ファイル読み込み開始 ---");

		string line = null;
		int len = 0;
		int value = 0;
		string tempStr = null;
		while ((line = textReader.ReadLine()) != null)
		{
			value = 0;
			len = line.IndexOf("=");
			if(len < 0) {
				tempStr = line;
				value = 0;
			} else {
				tempStr = line.Substring(0, len);
				value = int.Parse(line.Substring(len + 1));
			}
			versionList.Add(tempStr, value);
		}
		Debug.Log("--- ファイル読み込み終了 ---");
		yield return null;
	}
	
	public IEnumerator loginProcess()
	{
		string moveSceneName = "CreateUser";
		// A stored user id goes straight to TopMenu. Otherwise the player goes to CreateUser,
		// after a warning dialog when files starting with sflocaldata exist in persistentDataPath.
		if(SingletonMonoBehaviour<NetSequence>.instance.loadUserId()){
			moveSceneName = "TopMenu";
			Screen.sleepTimeout =  SleepTimeout.SystemSetting;	
			mLoadingDialog.SetActive(false);
			mSceneResources.ChangeScene(moveSceneName);
		} else {
			
			string[] directorys
				= Directory.GetFiles (Application.persistentDataPath, "sflocaldata*");
			
			bool emptyStatus = false;
			foreach (string directory in directorys) {
				if (directory != string.Empty) {
					emptyStatus = true;
					setSaveDataErrorDialog(moveSceneName);
					break;
				}
			}
			if (!emptyStatus) {
				LoadCreateUser(moveSceneName);
			}
		}
		
		yield break;
	}
	
	private void setSaveDataErrorDialog (string moveSceneName) {
		
		JsonManager.Create("ErrorMessage.json", "message");
		string title = JsonManager.GetDictionary("DIALOG_ERROR_MSG_WORNING_TITLE")["jp"].ToString();
		string message = JsonManager.GetDictionary("DIALOG_ERROR_MSG_CRASH_FILE")["jp"].ToString();

		ViewCommonMono.instance.CreateCommonOkDialog(title , message,buttonId =>{
			
			// Only the OK result moves on and changes scene.
			if(buttonId == ViewCommonMono.ButtonResultId.ok) {
				Screen.sleepTimeout = SleepTimeout.SystemSetting;
				mLoadingDialog.SetActive(false);
				mSceneResources.ChangeScene(moveSceneName);
			}
			
		});
	}
	
	private void LoadCreateUser(string moveSceneName){
		Screen.sleepTimeout = SleepTimeout.SystemSetting;
		mLoadingDialog.SetActive(false);
		mSceneResources.ChangeScene(moveSceneName);
	}
	
	/// <summary>
	/// Fetches one bundle to fill the cache; the bundle itself is unloaded at the end.
	/// </summary>
	IEnumerator DownloadAndCache(string BundleURL, string AssetName, int version)
	{
		WWW download;

		if(Caching.enabled) {
			// まだ Caching 準備が終わっていない (= true が返ってくるまで待つ)
			while(!Caching.ready)
				yield return null;
			// Reuses a cached copy when one exists for this URL and version; a new version number
			// causes a fresh download.
			download = WWW.LoadFromCacheOrDownload(BundleURL, version);
		} else {
			download = new WWW(BundleURL);
		}
		
		float TimeOut = 5.0f;
		yield return StartCoroutine(ResponceCheckForTimeOutWWW(download, TimeOut));
		
		// error があればここで処理中断
		if ( !string.IsNullOrEmpty(download.error) ) {
			Debug.Log( download.error + "url: " + BundleURL );
			download.Dispose();
			
			setTimeOutDialog("DOWNLOAD_DIALOG_RETRY_MSG", false);
			yield break;
		}
		
		// アセットバンドルをキャッシュから取得する
		AssetBundle assetBundle = download.assetBundle;
		download.Dispose();
		download = null;

		mAssetFileIndex++;
		// e.g. 3 of 12 bundles done sets the bar to 0.25.
		float Percent = (float) mAssetFileIndex / (float) mLoadVersionList.Count;
		mSlider.value = Percent;
		
		if(AssetName == string.Empty || AssetName == null){
		}
		
		// Unload(true) frees the bundle and its objects, while the cached file stays for later
		// loads.
		assetBundle.Unload (true);
		Resources.UnloadUnusedAssets();
	}

	IEnumerator LoadAssetBundleAudioController(string url, int version, string assetName)
	{
		AssetBundleLoader assetBundleLoader = new AssetBundleLoader();
		yield return StartCoroutine(assetBundleLoader.LoadBundle<GameObject>(url, version, assetName, string.Empty));
		if(assetBundleLoader.Obj != null) {

			GameObject AssetController = (GameObject)assetBundleLoader.Obj;
			AudioToolkitRequest.RegisterAdditionalController(AssetController);
		}
		yield return null;
	}

	/// <summary>
	/// Polls once per frame until the request finishes or timeout seconds have passed since the
	/// call. On timeout it shows the retry dialog, whose StopAllCoroutines halts the calling
	/// coroutines, so they never resume.
	/// </summary>
	IEnumerator ResponceCheckForTimeOutWWW(WWW www, float timeout)
	{
		float requestTime = Time.time;
		while(false == www.isDone){
			if(Time.time - requestTime < timeout ) {
				mProgress = www.uploadProgress;
				Debug.Log("DOWNLOAD PROGRESS: " + mProgress);
				yield return null;
			} else {
				Debug.LogWarning("TimeOut");
				setTimeOutDialog("DOWNLOAD_DIALOG_ERROR_MSG", true);
				break;
			}
		}
		
		yield return null;
	}
	
	/// <summary>
	/// Shows the shared OK dialog with ErrorMess as the message key; ReTry chooses whether the
	/// button reloads the DownLoad scene or returns to the title. StopAllCoroutines halts the whole
	/// download chain, so nothing proceeds behind the dialog.
	/// </summary>
	public void setTimeOutDialog(string ErrorMess, bool ReTry = false){
		mErrorDialog.SetActive(true);
		mDownloadDialog.SetActive(false);
		
		StopAllCoroutines();
		
		JsonManager.Create("DownLoadMessage.json", "message");
		
		UILabel TitleLabel = mErrorDialog.transform.FindChild ("CommonWindow/TiltleBg/HeaderText")
			.GetComponent<UILabel>();
		TitleLabel.text = JsonManager.GetDictionary("DOWNLOAD_DIALOG_MSG_TITLE")["jp"].ToString();
		UILabel Message = mErrorDialog.transform.FindChild ("Message")
			.GetComponent<UILabel>();
		UILabel OkLabel = mErrorDialog.transform.FindChild ("ButtonOk/Label").GetComponent<UILabel>();

		if (!ReTry)	{
			Message.text = JsonManager.GetDictionary(ErrorMess)["jp"].ToString();
			OkLabel.text = JsonManager.GetDictionary("DOWNLOAD_DIALOG_ERROR_BUTTON")["jp"].ToString();
			UIButton ReturnTitle 
				= mErrorDialog.transform.FindChild ("ButtonOk").GetComponent<UIButton>();
			EventDelegate.Add(ReturnTitle.onClick, onPressReturnTitleButton);
		} else {
			Message.text = JsonManager.GetDictionary(ErrorMess)["jp"].ToString();
			OkLabel.text = JsonManager.GetDictionary("DOWNLOAD_DIALOG_RETRY_BUTTON")["jp"].ToString();
			UIButton ReTryButton = mErrorDialog.transform.FindChild ("ButtonOk").GetComponent<UIButton>();
			EventDelegate.Add(ReTryButton.onClick, onPressReTryButton);
		}
	}
	
	public void onPressReturnTitleButton(){
		AudioToolkitRequest.PlaySE( "CALLERO_SE_0001");
		mSceneResources.ChangeScene("Title");
	}
	
	public void onPressReTryButton(){
		AudioToolkitRequest.PlaySE( "CALLERO_SE_0001");
		mSceneResources.ChangeScene("DownLoad");
	}
}
