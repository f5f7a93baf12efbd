/*
 * Starts the loading indicator through Tools.Graphics in loadBegin and stops it in loadEnd, and
 * survives scene loads.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LoadingIndicatorManager : System.SingletonMonoBehaviour<LoadingIndicatorManager>
{
    private IEnumerator load()
    {
        Tools.Graphics.startLoadingIndicator ();
        yield break;
    }

    public void loadBegin()
    {
        // Runs through a coroutine, which needs this component active. The indicator starts on the
        // coroutine's first step, which then ends.
        base.StartCoroutine(this.load());
    }

    public void loadEnd()
    {
        Tools.Graphics.stopLoadingIndicator ();
    }

    /// 
    /// オブジェクトの初期化
    /// 
    public override void onInitialize() {
        DontDestroyOnLoad (gameObject);
    }

    /// 
    /// オブジェクトの終了処理
    /// 
    public override void onFinalize() {
        Resources.UnloadUnusedAssets();
    }
}
