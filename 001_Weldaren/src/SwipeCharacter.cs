/*
 * Turns horizontal touch swipes over the character scroll view into the same left/right selection
 * calls the scene's buttons make. Start computes a screen rectangle once from the scroll view's
 * BoxCollider. Update then records where each touch inside it begins and, when a touch inside it
 * ends, passes the horizontal distance to swipeCharacter. That method acts only past 80 pixels and
 * only when the overlap dialog grid is empty. Only the Shop and Character scenes are handled.
 */
using UnityEngine;
using System;
using System.Linq;


/// <summary>
/// Character select Swipe to Change Character Class.
/// </summary>
public class SwipeCharacter : MonoBehaviour
{



    Vector2 firstPressPos;
    Vector2 secondPressPos;


    Rect area;

    GameObject areaObject;

    GameObject characterOverlapDialogGrid;

    string NowScene = "CharacterSelect";


    // Use this for initialization
    void Start()
    {
        getSwipeArea();
    }


    /// <summary>
    /// Gets the swipe area.
    /// </summary>
    public void getSwipeArea()
    {
        // NowScene is replaced here, so once Start has run its initial value is never used by
        // swipeCharacter.
        NowScene = Application.loadedLevelName;

        if (NowScene == "Shop")
        {
            areaObject = GameObject.Find("BuyCharacterSelect/CharacterScrollView");
        }
        else if (NowScene == "Character")
        {
            areaObject = GameObject.Find("CharacterSelect/CharacterScrollView");
        }

        characterOverlapDialogGrid = GameObject.Find("DialogPanel").transform.FindChild("CharacterListDialog/Grid").gameObject;

        // エリア座標、エリアの大きさを取得
        BoxCollider box = areaObject.GetComponent<BoxCollider>();
        box.enabled = true;

        // シーン上で設定された値を保存
        Vector3 centerPos = box.center;
        Vector3 sizeOfBox = box.size;

        // ローカル座標からスクリーン座標への変換比を取得
        float modifyByRate = Screen.height / 1136f;

        // スクリーン左上端(0, item_bg.y)からの差分
        float y = Screen.height / 2 - sizeOfBox.y * modifyByRate / 2 + centerPos.y * modifyByRate;

        // The rectangle takes the full screen width and uses the collider's unscaled centre x as
        // its left edge.
        area = new Rect(centerPos.x, y, Screen.width, sizeOfBox.y * modifyByRate);
    }

    // Update is called once per frame
    void Update()
    {


        if (Input.touchCount > 0)
        {

            foreach (Touch touch in Input.touches)
            {
                // Touches outside the rectangle are ignored in every phase, so a swipe that ends
                // outside it triggers nothing.
                if (area.Contains(touch.position))
                {

                    switch (touch.phase)
                    {
                        case TouchPhase.Began:
                            // タッチ開始時のスワイプ座標を格納
                            firstPressPos = touch.position;
                            LogManager.instance.d("Began swipe: " + firstPressPos.y, false);
                            break;

                        case TouchPhase.Ended:
                            // タッチ終了時のスワイプ座標を格納
                            secondPressPos = touch.position;
                            LogManager.instance.d("Ended swipe: " + secondPressPos.y, false);

                            swipeCharacter(secondPressPos.x - firstPressPos.x);
                            break;
                    }
                }
            }
        }




    }

    public void swipeCharacter(float swipeDetect)
    {
        LogManager.instance.d("swipe detected!!", false);
        LogManager.instance.d(swipeDetect.ToString(), false);

        // A non-empty grid means the overlap dialog holds items, and swipes are ignored then.
        if (characterOverlapDialogGrid.transform.childCount == 0)
        {
            // Example: a touch from x 300 to 420 gives 120 and calls the left handler. Anything
            // from -80 to 80 does nothing.
            if (swipeDetect > 80)
            {
                Debug.Log("Swipe Left");

                GameObject CenterAnchor = GameObject.Find("CenterAnchor");

                if (NowScene == "Character")
                {
                    CenterAnchor.GetComponent<MenuCharacterSceneManager>().onCharacterSelectLeftButton();
                }
                else if (NowScene == "Shop")
                {
                    CenterAnchor.GetComponent<MenuShopSceneManager>().onCharacterBuyLeftButton();
                }
            }

            if (swipeDetect < -80)
            {
                Debug.Log("Swipe Right");

                GameObject CenterAnchor = GameObject.Find("CenterAnchor");

                if (NowScene == "Character")
                {
                    CenterAnchor.GetComponent<MenuCharacterSceneManager>().onCharacterSelectRightButton();
                }
                else if (NowScene == "Shop")
                {
                    CenterAnchor.GetComponent<MenuShopSceneManager>().onCharacterBuyRightButton();
                }
            }
        }
    }


}
