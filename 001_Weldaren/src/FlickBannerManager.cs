/*
 * Shows a horizontal carousel of top-menu banners fetched from the server. The banners slide by
 * drag, by the next/back buttons, or automatically every WAIT_TIME seconds. Start must finish
 * first: it loads the asset info and the base URL list that setTopMenuBannerMaterial reads, gets
 * the banner list, places one frame per banner 544 units apart and wires the buttons. Every slide
 * goes through MovePageingValue, which animates all frames, snaps them to the grid and rotates
 * mSpriteFrame so the list stays in left-to-right screen order. mBannerChangeStatus is held while
 * a slide runs, so drags, buttons and the timer cannot start a second one.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

public class FlickBannerManager : MonoBehaviour
{

    private SceneResources mSceneResources;

    /// <summary>
    /// Index into mTopBannerList of the banner at x = 0, which OnClick reads. It starts at 1
    /// because, with two or more banners, the second frame is placed at the centre.
    /// </summary>
    public int mSlectIndex = 1;

    GameObject mBannerPosFrame;
    GameObject mButtonNextFrame;
    GameObject mButtonBackFrame;
    TopMenuManager mTopMenuManager;

    /// <summary>
    /// Holds only the latest OnDrag delta, not a running total, so OnDragEnd judges the direction
    /// from the last drag step.
    /// </summary>
    Vector2 mMoveDelta;

    private int mSpriteFrameMax;
    /// <summary>
    /// Measured in local units per second; one 544-unit step takes about 544 / 2400 ≈ 0.23 s.
    /// </summary>
    float SLIDE_SPEED = 2400.0f;
    float SPRIT_WIDTH = 544.0f;

    bool mBannerChangeStatus;
    public List<Dictionary<string, object>> mTopBannerList;

    private List<string> mDevelopURL = new List<string>();

    /// <summary>
    /// Frames in left-to-right screen order. Slides rotate this list, so a frame's place in the
    /// list, not its banner, decides where it sits.
    /// </summary>
    private List<GameObject> mSpriteFrame = new List<GameObject>();


    private bool mBannerOnButtonStatus = false;  //バナーのボタン連打を抑止する

    /// <summary>
    /// Reset when it reaches WAIT_TIME and at the end of every slide, so a manual slide postpones
    /// the next automatic one.
    /// </summary>
    private float mCallBannerTimer = 0.0f;  //バナーの情報更新を呼ぶタイマー
    private int[] ary = { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9 };


    private float WAIT_TIME = 10.0f;

    // Use this for initialization
    IEnumerator Start()
    {

        //randomので用意しておく　12/15

        int[] ary2 = ary.OrderBy(a => Guid.NewGuid()).ToArray();


        mSceneResources = GameObject.Find("SceneResources").GetComponent<SceneResources>();
        mDevelopURL = ViewCommon.getDevelopURLCode();

        JsonManager.Create("OtherAssetInfo.json", "message", null);
        // Must be set before the loop below, since each setTopMenuBannerMaterial call reads
        // bannerPath and extension from it.
        mSceneResources.BattoleAssetInfo = JsonManager.GetDictionary(mSceneResources.GetAssetID);


        mBannerPosFrame = mBannerPosFrame ?? GameObject.Find("UI Root/BottomAnchor/BottomObj/BannerPos");

        mBannerChangeStatus = false;
        mBannerOnButtonStatus = false;

        GameObject CenterAnchor = GameObject.Find("UI Root/CenterAnchor");
        mTopMenuManager = CenterAnchor.GetComponent<TopMenuManager>();

        //バナー情報所得後にメニューへ遷移
        IEnumerator coroutine = System.SingletonMonoBehaviour<ViewCommonMono>.instance.GetBanner(Application.loadedLevelName, true);
        yield return StartCoroutine(coroutine);
        // GetBanner hands back its result as the coroutine's last yielded value, which is read
        // from Current once the coroutine has finished.
        mTopBannerList = coroutine.Current as List<Dictionary<string, object>>;

        //エラーが発生していた場合
        if (mTopBannerList == null)
        {
            // Stops with mSpriteFrameMax still 0 and no button handlers, so Update and OnDragEnd
            // never slide.
            yield break;
        }

        mTopMenuManager.WeldaRenBannerCheck(mTopBannerList);




        mSpriteFrameMax = mTopBannerList.Count;


        for (int i = 0; i < mSpriteFrameMax; i++)
        {

            Dictionary<string, object> TopBanner = mTopBannerList[i];

            GameObject clone;
            clone = (GameObject)Instantiate(Resources.Load("Home/TopBannerTex"));

            Debug.Log("############### topBannerList: " + TopBanner["file_name"]);


            // Example with three banners: the frames go to -544, 0 and 544, so frame 1 is centred.
            // A single banner sits at 0 with index 0.
            float StartPos = (mSpriteFrameMax == 1) ? 0 : -SPRIT_WIDTH;


            //１バナーしかいない場合
            mSlectIndex = (mSpriteFrameMax == 1) ? 0 : mSlectIndex;

            clone.transform.parent = mBannerPosFrame.transform;
            clone.transform.localPosition = new Vector3(StartPos + i * SPRIT_WIDTH, 0.0f, 0.0f);
            clone.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

            mSpriteFrame.Add(clone);

            StartCoroutine(setTopMenuBannerMaterial((string)TopBanner["file_name"], clone));

        }

        //１個しかバナーがない場合ボタンは非表示
        mButtonNextFrame = mButtonNextFrame ?? mBannerPosFrame.transform.FindChild("ButtonNext").gameObject;
        mButtonBackFrame = mButtonBackFrame ?? mBannerPosFrame.transform.FindChild("ButtonBack").gameObject;

        // Also covers an empty list, where no frames exist.
        if (mSpriteFrameMax <= 1)
        {
            mButtonNextFrame.SetActive(false);
            mButtonBackFrame.SetActive(false);
        }
        else
        {
            UIButton NextButton = mButtonNextFrame.GetComponent<UIButton>();
            EventDelegate.Add(NextButton.onClick, onPressNextButton);

            UIButton BackButton = mButtonBackFrame.GetComponent<UIButton>();
            EventDelegate.Add(BackButton.onClick, onPressBackButton);
        }
    }


    void Update()
    {
        mCallBannerTimer += Time.deltaTime;

        // Example: when the timer reaches 10 it resets and auto-advances like the next button. If
        // a slide is already running, onPressNextButton returns and the reset still stands.
        if (mCallBannerTimer >= WAIT_TIME)
        {
            Debug.Log("############## : " + mCallBannerTimer);
            mCallBannerTimer = 0;

            //先読み込み型のバナーシステム。バナーが一個にだけの場合は、甩ける必要がなく、タイマーも利用しません。
            if (mSpriteFrameMax > 1)
            {
                onPressNextButton();
            }
        }
    }

    void OnDrag(Vector2 delta)
    {
        mMoveDelta = delta;
    }

    void OnDragEnd()
    {
        // Both early returns also stop a drag that ends during a running slide from changing
        // mSlectIndex.
        if (mSpriteFrameMax <= 1) { return; }

        if (mBannerChangeStatus)
        {
            return;
        }
        mBannerChangeStatus = true;


        // Negative x means a drag to the left, handled like the next button but without the sound.
        // A zero delta releases the lock without moving anything.
        if (mMoveDelta.x < 0)
        {
            //１バナーに対して途中省いた差分　12/15
            if (mSpriteFrameMax == 2) { SwapHeadFram2TailFram(); }

            StartCoroutine(MovePageingValue(false));

            // The index is updated at once, not after the animation, and wraps from 2 to 0 with
            // three banners.
            if (++mSlectIndex >= mSpriteFrameMax)
            {
                mSlectIndex = 0;
            }
        }
        else if (mMoveDelta.x > 0)
        {
            StartCoroutine(MovePageingValue(true));

            if (--mSlectIndex < 0)
            {
                mSlectIndex = mSpriteFrameMax - 1;
            }
        }
        else
        {
            mBannerChangeStatus = false;
        }
    }


    //次へボタン
    void onPressNextButton()
    {
        if (mBannerChangeStatus)
        {
            return;
        }
        mBannerChangeStatus = true;

        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");

        //１バナーに対して途中省いた差分　12/15
        if (mSpriteFrameMax == 2) { SwapHeadFram2TailFram(); }

        // Just before this, with two frames at -544 and 0 there was no frame to the right, so the
        // head was moved to 544. MovePageingValue skips its own swap in that case.
        Debug.Log("          next ");
        //左送り
        StartCoroutine(MovePageingValue(false));

        if (++mSlectIndex >= mSpriteFrameMax)
        {
            mSlectIndex = 0;
        }

    }

    //戻るボタン
    void onPressBackButton()
    {
        if (mBannerChangeStatus)
        {
            return;
        }
        mBannerChangeStatus = true;

        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");

        Debug.Log("          back ");
        //右送り
        StartCoroutine(MovePageingValue(true));

        if (--mSlectIndex < 0)
        {
            mSlectIndex = mSpriteFrameMax - 1;
        }
    }


    /// <summary>
    /// stat false slides left (next) and true slides right (back). The coroutine yields once per
    /// frame until the guard frame passes its end position, then clears the timer and the lock.
    /// </summary>
    public IEnumerator MovePageingValue(bool stat = false)
    {
        int i = 0;
        Vector3[] ContainerPos = new Vector3[mSpriteFrameMax];


        //左送り
        if (!stat)
        {
            //０の位置まで背景が来たら
            //１バナーに対して,途中省いた差分　12/15
            float TerminationPos = (mSpriteFrameMax == 2) ? -SPRIT_WIDTH : -(SPRIT_WIDTH * 2.0f);

            //左にずらす
            while (true)
            {
                i = 0;
                foreach (GameObject sprite in mSpriteFrame)
                {
                    ContainerPos[i] = sprite.transform.localPosition;
                    ContainerPos[i].x -= SLIDE_SPEED * Time.deltaTime;
                    sprite.transform.localPosition = new Vector3(ContainerPos[i].x, ContainerPos[i].y, ContainerPos[i].z);
                    i++;
                }

                // The head stops after moving one width: from -544 to -1088 with three or more
                // frames, or from 0 to -544 with two frames after the pre-swap.
                Vector3 FrameLocalPos = mSpriteFrame[0].transform.localPosition;
                //while内で動作するループ並列で動く中から抜け出すタイミング
                if (FrameLocalPos.x <= TerminationPos)
                {
                    break;
                }

                yield return 0;
            }

            //一番最深部の位置を変えることによって、トリックを使う　ヘッドの位置を訂正
            i = 0;
            foreach (GameObject child in mSpriteFrame)
            {
                // Removes the overshoot of the last frame step. With three frames this gives
                // -1088, -544 and 0, and the swap below moves the head to 544, restoring -544, 0,
                // 544.
                ContainerPos[i].x = TerminationPos + (i * SPRIT_WIDTH);
                child.transform.localPosition = ContainerPos[i++];
            }

            //１バナーに対して途中省いた差分　12/15
            if (mSpriteFrameMax != 2) { SwapHeadFram2TailFram(); }
        }
        //右送り
        else
        {
            //右にずらす
            while (true)
            {
                i = 0;
                foreach (GameObject sprite in mSpriteFrame)
                {
                    ContainerPos[i] = sprite.transform.localPosition;
                    ContainerPos[i].x += SLIDE_SPEED * Time.deltaTime;
                    sprite.transform.localPosition = new Vector3(ContainerPos[i].x, ContainerPos[i].y, ContainerPos[i].z);
                    i++;
                }

                // With three frames the tail moves from 544 to 1088, one width, before the loop
                // ends.
                Vector3 FrameLocalPos = mSpriteFrame[mSpriteFrameMax - 1].transform.localPosition;

                //while内で動作するループ並列で動く中から抜け出すタイミング
                if (FrameLocalPos.x >= SPRIT_WIDTH * (mSpriteFrameMax - 1))
                {
                    break;
                }
                yield return 0;
            }

            i = 0;
            foreach (GameObject child in mSpriteFrame)
            {
                // The snap gives 0, 544 and 1088. The tail is then moved to -544 and put at the
                // front, restoring -544, 0, 544 with the former left frame centred.
                ContainerPos[i].x = i * SPRIT_WIDTH;
                child.transform.localPosition = ContainerPos[i++];
            }

            //最深部の位置を変える
            GameObject TailFrameObj = mSpriteFrame[mSpriteFrameMax - 1];
            Vector3 FramePos = mSpriteFrame[0].transform.localPosition;

            TailFrameObj.transform.localPosition = new Vector3(FramePos.x - SPRIT_WIDTH, FramePos.y, FramePos.z);
            mSpriteFrame.RemoveAt(mSpriteFrameMax - 1);
            mSpriteFrame.Insert(0, TailFrameObj);
        }

        //画面が真っすぐになったら、ヘッド（上段移動終了）とテール（入れ替え終了）の位置修正は完了。
        mCallBannerTimer = 0.0f;   //タイムクリア
        mBannerChangeStatus = false;
        yield break;
    }

    /// <summary>
    /// Moves the first frame to one width right of the last and puts it at the end of the list,
    /// keeping list order equal to screen order.
    /// </summary>
    void SwapHeadFram2TailFram()
    {
        GameObject HeadFrame = mSpriteFrame[0];
        Vector3 TailFrame = mSpriteFrame[mSpriteFrameMax - 1].transform.localPosition;

        //１番上から前の背景に配置してた最下層を配置させる
        HeadFrame.transform.localPosition = new Vector3(TailFrame.x + SPRIT_WIDTH, TailFrame.y, TailFrame.z);

        mSpriteFrame.RemoveAt(0);
        mSpriteFrame.Add(HeadFrame);
    }

    /// <summary>
    /// Builds the bundle URL from the base URL picked by mDevelopIndex, the bannerPath and the
    /// banner file name. It looks up the version using that URL without the extension, then starts
    /// the load for the frame without waiting for it; this coroutine itself ends after one frame.
    /// </summary>
    public IEnumerator setTopMenuBannerMaterial(string prefabName, GameObject BannerTex)
    {
        //AssetType aster_lost で固定
        string BattleCharacterPath = mSceneResources.BattoleAssetInfo["bannerPath"].ToString();
        string Extension = mSceneResources.BattoleAssetInfo["extension"].ToString();

        //開発かリリースの振り分け
        string URL = mDevelopURL[mSceneResources.mDevelopIndex];

        string url = URL + BattleCharacterPath + prefabName;

        int version = mSceneResources.checkAssetVersion(url);


        StartCoroutine(
            System.SingletonMonoBehaviour<ViewCommonMono>.instance.LoadAssetBundleMaterial(
            url + Extension, version, prefabName, BannerTex)
            );



        yield return null;
    }

    //リンク先を出撃
    void OnClick()
    {
        // The index check also rejects clicks when the list is empty or Start stopped early.
        if (mBannerOnButtonStatus || mTopBannerList == null || mSlectIndex >= mTopBannerList.Count)
        {
            return;
        }
        mBannerOnButtonStatus = true;

        //連打抑止
        Dictionary<string, object> data = mTopBannerList[mSlectIndex];
        string nextScene = (string)data["next_scene"];

        // Banners with no next_scene are not clickable, and the lock is released at once.
        if (string.IsNullOrEmpty(nextScene))
        {
            mBannerOnButtonStatus = false;
            return;
        }

        AudioToolkitRequest.PlaySE("CALLERO_SE_0001");

        Debug.Log("######### onClick Select: " + mSlectIndex + "    nextScene : " + nextScene);

        // WaitBannerOnButtonStatus releases the lock after 0.5 s, so further clicks in that time
        // are ignored.
        StartCoroutine(WaitBannerOnButtonStatus());
        mTopMenuManager.onPressBannerButton2();
    }

    //抑止時間
    IEnumerator WaitBannerOnButtonStatus()
    {
        yield return new WaitForSeconds(0.5f);
        mBannerOnButtonStatus = false;
        yield return null;
    }

}
