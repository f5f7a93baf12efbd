using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Game;

/// <summary>
/// Character manager.
/// 
/// This part is the content only characters available, the implementation of the original load_player and load_enemy.
/// The following object is to inherit this script.
/// 
/// </summary>
public class CharacterManager : MonoBehaviour {

    /// <summary>
    /// The m motion.
    /// </summary>
    protected CharacterMotion    mMotion ;

    /// <summary>
    /// The ins tan tiated.
    /// </summary>
    public GameObject mInstantiate;

    /// <summary>
    /// The attribute change.
    /// </summary>
    protected GameObject mAttributeChange;

    /// <summary>
    /// Cache of downloaded character assets by asset name.
    /// </summary>
    static Dictionary<string, UnityEngine.Object> DownloadHashSet = new Dictionary<string, UnityEngine.Object>();

    /// <summary>
    /// Start this instance.
    /// </summary>
    public virtual void Start() {

    }

    /// <summary>
    /// Update this instance.
    /// </summary>
    void Update() {

    }

    /// <summary>
    /// Loads the character prefab.
    /// </summary>
    /// <param name="url">URL.</param>
    /// <param name="version">Version.</param>
    /// <param name="assetName">Asset name.</param>
    public void LoadCharacterPrefab(string url, int version, string assetName) {

        // Loading is asynchronous; mInstantiate and mMotion stay unset until Download finishes, so
        // SetAction and SetDamage must not be called before then.
        StartCoroutine(this.Download(url, version, assetName));
    }

    /// <summary>
    /// Download the specified url, version and assetName.
    /// </summary>
    /// Gives the address where the url has been recorded asset bundles, the progress is recorded
    /// version version to register the asset bundle, target character model name to download the
    /// assetName asset bundle.
    /// <param name="url">URL.</param>
    /// <param name="version">Version.</param>
    /// <param name="assetName">Asset name.</param>
    IEnumerator Download(string url, int version, string assetName) {

        AssetBundleLoader assetBundleLoader = new AssetBundleLoader();
        // The bundle is loaded even when assetName is already cached; the cached object is used in
        // that case.
        yield return this.StartCoroutine(assetBundleLoader.LoadBundle<GameObject>(url, version, assetName, string.Empty));

        // not cached yet
        if (!DownloadHashSet.ContainsKey(assetName)) {

          // A failed load leaves nothing cached and no instance, so a later call for this name
          // tries again.
          if (assetBundleLoader.Obj != null) {

            // cache
            DownloadHashSet[assetName] = assetBundleLoader.Obj;


            // A new copy is made from the cached original, so each manager gets its own model.
            mInstantiate = Instantiate(assetBundleLoader.Obj,
                new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
            // syncronization our charactor and characterManager.
            if (mInstantiate != null) {
                // Parenting first and then resetting the local position and scale keeps the model
                // at the manager's origin at unit scale.
                mInstantiate.transform.parent = transform;
                mInstantiate.transform.localPosition = new Vector3(0, 0, 0);
                mInstantiate.transform.localScale = new Vector3(1, 1, 1);
                // addComponent don't accesss GameObject Instatiate
                mMotion = mInstantiate.AddComponent<CharacterMotion>();
                if (mMotion == null) {
                    Debug.Log("error!! character motion error");
                }
            }

          }

        // already cached
        } else {

          // This branch has no null check on the instance, unlike the first load.
          mInstantiate = Instantiate(DownloadHashSet[assetName],
              new Vector3(0, 0, 0), Quaternion.identity) as GameObject;

            // syncronization our charactor and characterManager.
            mInstantiate.transform.parent = transform;
            mInstantiate.transform.localPosition = new Vector3(0, 0, 0);
            mInstantiate.transform.localScale = new Vector3(1, 1, 1);

            // addComponent don't accesss GameObject Instatiate
            mMotion = mInstantiate.AddComponent<CharacterMotion>();
            if (mMotion == null) {
              Debug.Log("error!! character motion error");
            }
        }
    }

    /// <summary>
    /// Sets the action.
    /// </summary>
    /// Order the motion.
    /// index every party can be set to a value that makes sense.
    /// index is 0:attack R, 1:attack G, 2:attack B, 3:Damage,
    /// 4:Stop damage, 5:Down, 6:Win, 7:Hide, 8:Reset
    /// <param name="index">Index.</param>
    public void SetAction(int index) {
        // Index must be 0 to 8 as listed above; CharacterMotion indexes a fixed table with it.
        mMotion.SetAction(index);
    }

    /// <summary>
    /// Sets the damage.
    /// </summary>
    /// The damage of the other side, that the implementation of the calculation formula in the motion mode.
    /// <param name="damage">Damage.</param>
    /// <param name="isSkill">If set to <c>true</c> is skill.</param>
    public void SetDamage (float damage, bool isSkill) {
        // damage is the hit as a fraction; CharacterMotion picks a motion and sound by 0.05-wide
        // bands.
        mMotion.SetDamage(damage, isSkill);
    }
	
    /// <summary>
    /// Sets the speed.
    /// </summary>
    /// <param name="speedScale">Speed scale.</param>
    public void setSpeed(float speedScale) {
      // Scales the speed saved in CharacterMotion.Start rather than the current speed, so repeated
      // calls do not stack.
      mMotion.setSpeed(speedScale);
    }

    /// <summary>
    /// Resets the speed.
    /// </summary>
    public void resetSpeed() {
      mMotion.resetSpeed();
    }

    /// <summary>
    /// Sets the icom of the property.
    /// 
    /// Light of the property icon to be placed near the life gauge is set to lights out.
    /// 
    /// 
    /// </summary>
    public virtual void SetPropertyIcom() {

    }

    /// <summary>
    /// Sets the change of the property icom.
    /// 
    /// Property to AttributeName.  The object you put in the prefab prior.
    /// In our project it is a property icon atlas, parent object of the property.
    /// browsing the actual variation of the attribute, which controls the lighting by animation.
    /// </summary>
    /// <param name="SmallSoulIcon">Small soul icon.</param>
    /// <param name="AttributeName">Attribute name.</param>
    public void SetChangePropertyIcom (GameObject SmallSoulIcon, string AttributeName) {

      // The property that is passed to the prefab Icom   the Animator to find in the property's object scene.
        Animator iconAnimator = SmallSoulIcon.transform.FindChild(AttributeName).gameObject.GetComponent<Animator>();

      // Turn off all other properties at the time of switching attributes
        foreach (GameObject children in ViewCommon.getChildren(SmallSoulIcon, true)) {
          // Only active icons of other attributes are turned off; each child found must have an
          // Animator.
          if ((children.activeSelf == true) && (children.name != AttributeName)) {
            children.GetComponent<Animator>().SetTrigger("OFF");
          }
        }

      // Turn on 
        iconAnimator.SetTrigger("ON");
    }

    /// <summary>
    /// Propertys the index to string.
    /// </summary>
    /// <returns>The index to string.</returns>
    /// <param name="property">Property.</param>
    protected string PropertyToString(int property) {
        // Any value other than Blue, Green or Red gives an empty string.
        switch ((Tile.Types)property) {
        case Tile.Types.BLUE:
            return "B";
        case Tile.Types.GREEN:
            return "G";
        case Tile.Types.RED:
            return "R";

        default:
            return string.Empty;
        }
    }

    /// <summary>
    /// Sets the property animation.
    /// </summary>
    public virtual void SetPropertyAnimation() {

    }

    /// <summary>
    /// Changes the property animation.
    /// </summary>
    public virtual void ChangePropertyAnimation() {

    }
}
