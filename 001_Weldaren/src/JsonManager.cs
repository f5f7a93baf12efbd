/*
 * Loads a message table file from StreamingAssets and parses it with MiniJSON. The object under
 * its "message" key is kept in a static field, which GetDictionary reads by table name. Create
 * must run before GetDictionary, and each call to Create replaces the stored table.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using MiniJSON;

public static class JsonManager
{
    static Dictionary<string, object> dictTble;

    static public void Create(string faileName, string header, MonoBehaviour Parent = null)
    {
        // Only headerId[0] is ever read. With a Parent, StartCoroutine runs ReadJsonData up to its
        // single yield right away, so the table is parsed there and then parsed again below.
        string[] headerId = { "message", "message2" };
        //非同期読み込み
        if (Parent != null)
            Parent.StartCoroutine(ReadJsonData(faileName, header));

        string filePath = Path.Combine(Application.streamingAssetsPath + "/MassegeTable/", faileName + ".txt");
        string json = string.Empty;
        // A path with "://" is a URL that File cannot open, as on Android. It is fetched with WWW
        // instead, and the calling thread sleeps in 16 ms steps until the fetch is done.
        if (filePath.Contains("://"))
        {
            //Android用
            WWW www = new WWW(filePath);
            while (!www.isDone)
            {
                Thread.Sleep(16);
            }
            json = www.text;
        }
        else
        {
            //それ以外
            json = File.ReadAllText(filePath);
        }

        // If the text is not a JSON object, the as-cast gives null and the next line throws.
        var jsonData = Json.Deserialize(json) as Dictionary<string, object>;
        dictTble = jsonData[headerId[0]] as Dictionary<string, object>;

    }

    static private IEnumerator ReadJsonData(string faileName, string header)
    {
        string[] headerId = { "message", "message2" };
        string filePath = Path.Combine(Application.streamingAssetsPath + "/MassegeTable/", faileName+".txt");
        string json = string.Empty;
        if (filePath.Contains("://"))
        {
            //Android用
            WWW www = new WWW(filePath);
            while(!www.isDone)
            {
                Thread.Sleep(16);
            }
            json = www.text;
        }
        else
        {
            //それ以外
            json = File.ReadAllText(filePath);
        }
        
        var jsonData = Json.Deserialize(json) as Dictionary<string, object>;
        dictTble = jsonData[headerId[0]] as Dictionary<string, object>;

       yield return null;
    }

    public static Dictionary<string, object> GetDictionary(string tableName)
    {
        // Throws if Create has not run or tableName is missing. Returns null when the entry is not
        // an object.
        var d = dictTble[tableName] as Dictionary<string, object>;
        return d;
    }

}
