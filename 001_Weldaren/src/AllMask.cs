/*
 * On any left-button release it tells the puzzle scene manager and then the battle message
 * manager; the release is polled in Update, so where the pointer is does not matter.
 */
using UnityEngine;

public class AllMask : MonoBehaviour
{
    public void OnMouseDown()
    {
        // 使っていない。upで判定する。はず・・・
    }

    public void Update ()
    {
        if (Input.GetMouseButtonUp(0))
        {
            SingletonMonoBehaviour<PuzzleSceneManager>.instance.onAllMaskPress();
            SingletonMonoBehaviour<BattleMessageManager>.instance.onAllMaskPress();
        }
    }
}
