using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Network;

public class LoadEnemy : CharacterManager {
    // character model data (to be disassembly)
    private GameObject      mIcon;

    /// <summary>
    /// The m scene resources.
    /// </summary>
    private SceneResources   mSceneResources;
    // ********************************

// do it in start method
    /// <summary>
    /// Start this instance to the character, that if I see character-related objects.
    /// </summary>
    public override void Start() {

      // get SceneResources
        GameObject obj = GameObject.Find("SceneResources");
        if (obj != null) {
            // If SceneResources is not found, mSceneResources stays null and the lines below
            // throw.
            mSceneResources = obj.GetComponent(typeof(SceneResources)) as SceneResources;
        }

      // the value of loaded asset's version.
        int version = 1;
      // get the server url of repository matching Dev, Product value.
      List<string> basePath = ViewCommon.getDevelopURLCode();

      // create a list of battle information.
      JsonManager.Create("BattleAssetInfo.json","message");
      // eachit to list of the battople information.
      mSceneResources.BattoleAssetInfo = JsonManager.GetDictionary(mSceneResources.GetAssetID);

      // get enemy information
      IDictionary enemy = NetworkTask<Mission>.instance.getMaskedMstEnemy();

      // Bundle names are "Cha" plus the enemy file name; the same name is the cache key in
      // CharacterManager.
      string assetName = "Cha" + enemy["enemy_file_name"];
      string assetPath = mSceneResources.BattoleAssetInfo["characterPath"].ToString();
      string extension = mSceneResources.BattoleAssetInfo["extension"].ToString();

      // connect to url server that will get the enemy asset.
      string url = basePath[mSceneResources.mDevelopIndex] + assetPath + assetName;

      // check and get asset version to use.
      version = mSceneResources.checkAssetVersion(url);

      // character asset load. with AssetBundle
      LoadCharacterPrefab(url + extension, version, assetName);
    }

    /// <summary>
    /// Loads the next enemy.
    /// </summary>
    /// 同じ処理
    /// This function loads the character for the destination if it is done for the next enemy party.
    /// <param name="EnemyFileName">EnemyFile name.</param>
    public void LoadEnemyNext(string EnemyFileName) {

        // Loads onto the same object, so a new model is added under it next to the old one.
        string assetName = "Cha" + EnemyFileName;

        List<string> basePath = ViewCommon.getDevelopURLCode();

      // アセットのパス。baseデータから調整はしようと思えば出来るが、今はこのままでいいと
      // 思う。仕様変更があったらここも変更されるかも。
        string assetPath = mSceneResources.BattoleAssetInfo["characterPath"].ToString();
        string extension = mSceneResources.BattoleAssetInfo["extension"].ToString();

        string url = basePath[mSceneResources.mDevelopIndex] + assetPath + assetName;

        int version = mSceneResources.checkAssetVersion(url);

        LoadCharacterPrefab(url + extension, version, assetName);
    }
}
