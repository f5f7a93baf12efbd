using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Network;

// This class is a class that get the character model of the view side is inherited from CharacterManager
// Both player and enemy character, it is to be handled in LoadPlayer.
public class LoadPlayer : CharacterManager {

  /// <summary>
  /// The m scene resources.
  /// </summary>
  private SceneResources   mSceneResources;
    // Use this for initialization
    public override void Start () {

      GameObject obj = GameObject.Find("SceneResources");
      if (obj != null) {
        // Looked up twice, but both finds return the same object.
        GameObject sceneResources = GameObject.Find ("SceneResources");
        mSceneResources = sceneResources.GetComponent(typeof(SceneResources)) as SceneResources;
      }

      // the value of loaded asset's version.
      int version = 1;
      // get the server url of repository matching Dev, Product value.
      List<string> basePath = ViewCommon.getDevelopURLCode();

      // create a list of battle information.
      JsonManager.Create("BattleAssetInfo.json","message");
      // eachit to list of the battople information.
      mSceneResources.BattoleAssetInfo = JsonManager.GetDictionary(mSceneResources.GetAssetID);

      // get uset's leader information
      IDictionary fighter = NetworkTask<Mission>.instance.getMaskedFighter();

      // Takes the masked fighter from the Mission data, not the user's leader record.
      string assetName = "Cha" + fighter["fighter_file_name"];
      string assetPath = mSceneResources.BattoleAssetInfo["characterPath"].ToString();
      string extension = mSceneResources.BattoleAssetInfo["extension"].ToString();

      // connect to url server that will get the leader asset.
      string url = basePath[mSceneResources.mDevelopIndex] + assetPath + assetName;

      // check and get asset version to use.
      version = mSceneResources.checkAssetVersion(url);

      // character asset load. with AssetBundle
      LoadCharacterPrefab(url + extension, version, assetName);
    }
}
