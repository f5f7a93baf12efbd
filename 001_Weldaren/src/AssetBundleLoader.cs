/*
 * Downloads an asset bundle as a coroutine, through Unity's versioned cache when caching is on,
 * and leaves one asset from it in the public Obj field. Callers run LoadBundle with StartCoroutine
 * and read Obj after it ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AssetBundleLoader  {

    public UnityEngine.Object Obj = null;
    public AssetBundleRequest request;

    public IEnumerator LoadBundle<T>(string url, int version, string assetName, string assetPath = "") where T : UnityEngine.Object
    {
        // Cleared first so that a failed download leaves null here, not the asset from an earlier
        // load.
        Obj = null;

        Debug.Log("URL: " + url);
        Debug.Log("assetName: " + assetName);

        WWW download = null;
        if (Caching.enabled)
        {
            // LoadFromCacheOrDownload needs the cache ready, so this waits one frame at a time.
            while (!Caching.ready)
            {
                yield return null;
            }
            download = WWW.LoadFromCacheOrDownload(url, version);
        }
        else
        {
            download = new WWW(url);
        }
        Debug.Log("DOWNLOAD PROGRESS: " + Mathf.CeilToInt(download.progress * 100));
        
        yield return download;

        if (download.error != null)
        {
            Debug.Log(download.error + "url: " + url);
            download.Dispose();
            yield break;
        }

        AssetBundle assetBundle = download.assetBundle;

        download.Dispose();
        download = null;

        if (assetName == String.Empty || assetName == null)
        {
            Obj = assetBundle.mainAsset;
        }
        else
        {
            Obj = assetBundle.LoadAsync(assetName, typeof(T)).asset;
        }

        // Unload(false) releases the bundle but keeps the asset already loaded into Obj.
        assetBundle.Unload(false);
    }
}
