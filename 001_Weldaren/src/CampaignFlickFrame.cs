/*
 * Converts horizontal drags over the campaign banner into page flicks on
 * MenuGachaGachaSceneManager. Each frame it asks the manager for the current banner page, moves
 * its BoxCollider onto that page, and keeps the UIScrollView disabled. OnDrag stores the latest
 * delta, and OnDragEnd uses its x sign to flick forward or back.
 */
using UnityEngine;

public class CampaignFlickFrame : MonoBehaviour {

	private MenuGachaGachaSceneManager	mMenuGachaGachaSceneManager;
	private GameObject					mCenterAnchor;
	private GameObject					mCampaignScrollView;

	private Vector2						mMoveDelta;
	private bool						mFlickStatus;

	void Start () {
		mFlickStatus = false;
		mCenterAnchor = mCenterAnchor ?? GameObject.Find("UI Root/CenterAnchor");

		mMenuGachaGachaSceneManager = mCenterAnchor.GetComponent<MenuGachaGachaSceneManager>();

		mCampaignScrollView = mCampaignScrollView ?? GameObject.Find("CenterAnchor/GachaMenu/CampaignScrollView");

	}

	void Update () {
		mMenuGachaGachaSceneManager = mCenterAnchor.GetComponent<MenuGachaGachaSceneManager>();

		int NowPage = mMenuGachaGachaSceneManager.GetCampaignBannerNowPage();

		// Pages are 580 units apart, so page 2 puts the collider centre at x = 1160.
		float pos_X = NowPage * 580f;

		GetComponent<BoxCollider>().center = new Vector3(pos_X,0,0);
		GetComponent<BoxCollider>().size = new Vector3(574,574,0);
		mCampaignScrollView.GetComponent<UIScrollView>().enabled = false;
	}

	void OnDrag(Vector2 delta) {
		Debug.Log("OnDrag");
		mMoveDelta = delta;
		mFlickStatus = true;
	}

	void OnDragEnd() {
		Debug.Log("OnDragEnd");
		mFlickStatus = false;
		// A zero x delta flicks neither way.
		if(mMoveDelta.x < 0)
		{
			mMenuGachaGachaSceneManager.FlickNextPage(0.01f);
		}
		else if (mMoveDelta.x > 0)
		{
			mMenuGachaGachaSceneManager.FlickBackPage(0.01f);
		}
	}
}
