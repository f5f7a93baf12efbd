/*
 * Forces the UIRoot on the same object into fixed-size scaling with a virtual height chosen in
 * Awake from the screen's shape, and opens the root's height limits so that value is used as is.
 * ExecuteInEditMode makes Awake run in the editor as well. The ratio property then reports the
 * chosen base height over the height actually applied to the root.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UIRootScale : MonoBehaviour
{
    public enum ASPECT
    {
        _1x2,
        _9x16,
        _2x3,
        _3x4,
        _1x1,
        _4x3,
        _3x2,
        _16x9,
        _2x1,
    }

    private float screenAspectRatio;
    private float currentAspectRatio;

    public float ratio
    {
        get
        {
            if (!uiRoot_)
            {
                return 1f;
            }
            // Before Awake has found a UIRoot this returns 1; right after Awake it is at most 1,
            // because h only grows from the base height when the screen ratio exceeds 1.
            return (float)manualHeight / (float)uiRoot_.manualHeight;
        }
    }

    private void Awake()
    {
        this.uiRoot_ = base.GetComponent<UIRoot>();

        AndroidRatio = AndroidHeight / AndroidWidth;

        ScreenRatio = (float)Screen.height / (float)Screen.width;

        // A screen taller than the 1776 by 1080 reference gets base height 950, any wider one
        // 1136; an equal ratio takes the first branch.
        if (AndroidRatio <= ScreenRatio)
        {
            // HeightFit
            manualHeight = 1776-826;
        }
        else
        {
            // WidthFit
            manualHeight = 1776 - 640;
        }

        int h = manualHeight;

        // Compares the screen with the 640-wide design at the chosen height: a 1080x1920 screen
        // has base 950, gives about 1.198 here, and h becomes 1137 after truncation.
        ScreenRatio = (float)(Screen.height * manualWidth) / (float)(Screen.width * manualHeight);
        if (ScreenRatio > 1.0f){
            h = (int)((h) * ScreenRatio);
        }

        if(uiRoot_.scalingStyle != UIRoot.Scaling.FixedSize){
            uiRoot_.scalingStyle = UIRoot.Scaling.FixedSize;
        }

        if(uiRoot_.manualHeight != h){
            uiRoot_.manualHeight = h;
        }

        // Opening both limits keeps UIRoot from clamping the computed h.
        if(uiRoot_.minimumHeight > 1){
            uiRoot_.minimumHeight = 1;
        }

        if(uiRoot_.maximumHeight < int.MaxValue){
            uiRoot_.maximumHeight = int.MaxValue;
        }
    }
    
    /// <summary>
    /// Returns the enum's width over height, for example 0.5625 for _9x16, and 1 for any value
    /// outside the listed ones.
    /// </summary>
    private float CalcAspectRatio(ASPECT aspect)
    {
        switch (aspect) {
        case ASPECT._1x2:
            return (1.0f / 2.0f);
        case ASPECT._9x16:
            return (9.0f / 16.0f);
        case ASPECT._2x3:
            return (2.0f / 3.0f);
        case ASPECT._3x4:
            return (3.0f / 4.0f);
        case ASPECT._1x1:
            return (1.0f / 1.0f);
        case ASPECT._4x3:
            return (4.0f / 3.0f);
        case ASPECT._3x2:
            return (3.0f / 2.0f);
        case ASPECT._16x9:
            return (16.0f / 9.0f);
        case ASPECT._2x1:
            return (2.0f / 1.0f);
        default:
            break;
        }
        return 1.0f;
    }

    private UIRoot uiRoot_;
    private int manualWidth = 640;
    private int manualHeight = 960;
    private float ScreenRatio = 1.0f;

    private float AndroidWidth = 1080.0f;
    private float AndroidHeight = 1776.0f;
    private float AndroidRatio;
}
