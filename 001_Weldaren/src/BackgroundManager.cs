/// <summary>
/// Downloads and shows a scrolling battle background. Start builds the asset bundle URL from the
/// develop URL list, the battle asset info and the current mission stage's file name, then runs
/// Download as a coroutine. Once the bundle loads, two copies are placed under this object 1280
/// units apart, starting at a random offset, on the "Bg" layer. SetBackGroundPosition moves both
/// copies left and resets the offset to 0 once it reaches -1280, so the pair repeats as it scrolls.
/// Calls made before the download finishes do nothing, because mBackObjectPrev is still null.
/// </summary>
public class BackgroundManager : UnityEngine.MonoBehaviour {
	/// <summary>
	/// Horizontal gap between the two copies, and also the scroll distance after which the offset
	/// resets to 0.
	/// </summary>
	private const float BACK_GROUND_TAIL = 1280.0f;

	private void Start() {
		mSceneResources = (SceneResources)(UnityEngine.GameObject.Find("SceneResources").GetComponent(typeof(SceneResources)));

		System.Collections.Generic.List<string> developURLCodeList = ViewCommon.getDevelopURLCode();
		JsonManager.Create("BattleAssetInfo.json", "message", null);

		// Read after the BattleAssetInfo.json data is created above; the "background" folder and
		// "extension" entries below come from this dictionary.
		mSceneResources.BattoleAssetInfo = JsonManager.GetDictionary(mSceneResources.GetAssetID);
		System.Collections.IDictionary nowMissionDictionary = Network.NetworkTask<Network.Mission>.instance.getNowPlayMissionStage();
	
		// Asset name is "Bak" plus the stage file name, e.g. "st01" gives "Bakst01".
		string assetName = "Bak" + (string)nowMissionDictionary["mission_stage_file_name"];

		string Folder = mSceneResources.BattoleAssetInfo["background"].ToString();
		string extension = mSceneResources.BattoleAssetInfo["extension"].ToString();

		// mDevelopIndex picks the host entry, and the asset folder is appended to it.
		string baseUrl = developURLCodeList[mSceneResources.mDevelopIndex] + Folder;

		// Version is checked against the URL without the extension, while the download below
		// appends it.
		int version = mSceneResources.checkAssetVersion(baseUrl + assetName);
		
		StartCoroutine(Download(baseUrl + assetName + extension, assetName, version));
	}

	private void Update() {
	}

	private void Awake() {
	}

	private System.Collections.IEnumerator Download(string url, string assetName, int version) {
		var loader = new AssetBundleLoader();
		
		yield return StartCoroutine(loader.LoadBundle<UnityEngine.GameObject>(url, version, assetName, string.Empty));
		
		if (loader.Obj != null) {
			mBackObjectPrev = Instantiate(loader.Obj, new UnityEngine.Vector3(1.0f, 1.0f, 1.0f), UnityEngine.Quaternion.identity) as UnityEngine.GameObject;

			if (mBackObjectPrev != null) {
				mBackObjectPrev.transform.parent = transform;
				// Random start in [-640, 0]; e.g. -300 places the first copy at -300 and the
				// second at 980.
				mBackGroundPos = UnityEngine.Random.Range(-640.0f, 0.0f);
				mBackObjectPrev.transform.localPosition = new UnityEngine.Vector3(mBackGroundPos, 0.0f, 0.0f);
				mBackObjectPrev.transform.localScale = new UnityEngine.Vector3(1.0f, 1.0f, 1.0f);

				//レイヤー（parent）の設定
				int layer = UnityEngine.LayerMask.NameToLayer("Bg");
				// NameToLayer returns -1 when no "Bg" layer is defined, so layer 0 is used
				// instead.
				if (layer == -1)
				{
					layer = 0; // Default
				}
				mBackObjectPrev.layer = layer;

				//レイヤー（children）の設定
				for (int i = 0; i < mBackObjectPrev.transform.childCount; ++i)
				{
					// Only direct children get the layer; deeper descendants keep their own.
					UnityEngine.Transform childTrans = mBackObjectPrev.transform.GetChild(i);
					childTrans.gameObject.layer = layer;
				}

				// Cloned after the layer is set, so the copy already carries the same layers.
				mBackObjectBack = Instantiate(mBackObjectPrev, new UnityEngine.Vector3(1.0f, 1.0f, 1.0f), UnityEngine.Quaternion.identity) as UnityEngine.GameObject;

				mBackObjectBack.transform.parent = transform;
				mBackObjectBack.transform.localPosition = new UnityEngine.Vector3(mBackGroundPos + BACK_GROUND_TAIL, 0.0f, 0.0f);
				mBackObjectBack.transform.localScale = new UnityEngine.Vector3(1.0f, 1.0f, 1.0f);
			}
		}
	}

    //! 背景位置操作
    public void SetBackGroundPosition(float addMove) {
		if (mBackObjectPrev == null) {
			return;
		}

		// Positive addMove scrolls left.
		mBackGroundPos -= addMove;
		
		// Example: at -1275 with addMove 10 the offset is -1285, which is reset to exactly 0; the
		// 5-unit overshoot is dropped.
		if (mBackGroundPos <= -BACK_GROUND_TAIL) {
			mBackGroundPos = 0.0f;
		}
		
		mBackObjectPrev.transform.localPosition = new UnityEngine.Vector3(mBackGroundPos, 0.0f, 0.0f);
		// The second copy always stays 1280 to the right of the first.
		mBackObjectBack.transform.localPosition = new UnityEngine.Vector3(mBackGroundPos + BACK_GROUND_TAIL, 0.0f, 0.0f);		
	}

    private SceneResources mSceneResources;

	private UnityEngine.GameObject mBackObjectPrev;
	private UnityEngine.GameObject mBackObjectBack;

	private float mBackGroundPos = 0.0f;

}
