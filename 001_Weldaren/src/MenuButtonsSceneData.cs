/*
 * Static flags shared across scenes: the menu press guard and the cached friend-pending state.
 */
using UnityEngine;

public class MenuButtonsSceneData : System.SingletonMonoBehaviour<MenuButtonsSceneData>
{
	public MenuButtonsSceneData()
	{
		mPushEntryButton = false;
	}

	public static bool mPushEntryButton { get; set;}
	public static bool mIsPending { get; set; }
}
