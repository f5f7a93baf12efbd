/*
 * Fixed-size pool of prefab instances. The constructor loads or takes a prefab and instantiates
 * maxAmount inactive copies up front under the given parent, on a free stack. issue pops one,
 * activates it, calls onIssue and links its mNode into the in-use list; retrieve reverses those
 * steps. The pool never grows, so issue returns null once it is empty. Every instance needs a
 * System.ObjectBehaviour component, and release destroys all instances.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Prefab のプールクラス.
/// </summary>
class PrefabPool
{
    public GameObject mPrefab;

    private LinkedList<System.ObjectBehaviour> mUses;
    private Stack<System.ObjectBehaviour>       mFrees;
    private int                                 mMaxAmount;
    private Transform                           mTransform;
    private bool                                mGenerated;

    public PrefabPool(string path, Transform transform, int maxAmount)
    {
        mUses      = new LinkedList<System.ObjectBehaviour>();
        mFrees      = new Stack<System.ObjectBehaviour>();

        // Loaded by Resources path; the result is cast to GameObject.
        mPrefab    = (GameObject)Resources.Load(path);
        mMaxAmount = maxAmount;
        mTransform = transform;
        mGenerated = false;
        
        // Zero is accepted and gives a pool whose issue always returns null.
        if (maxAmount < 0) {
            throw new Exception("max amount error");
        }
        
        this.generate ();
    }
    
    public PrefabPool(GameObject prefab, Transform transform, int maxAmount)
    {
        mUses      = new LinkedList<System.ObjectBehaviour>();
        mFrees      = new Stack<System.ObjectBehaviour>();

        mPrefab    = prefab;
        mMaxAmount = maxAmount;
        mTransform = transform;
        mGenerated = false;
        
        if (maxAmount < 0) {
            throw new Exception("max amount error");
        }
        
        this.generate ();
    }

    public void generate() {
        // Only the first call creates instances. release does not reset mGenerated, so calling
        // generate again later does not refill the pool.
        if (mGenerated) {
            return;
        }

        for (int i = 0; i < mMaxAmount; ++i) {
            GameObject gameObject = (GameObject)MonoBehaviour.Instantiate(mPrefab, new Vector3(1, 1, 1), Quaternion.identity);

            gameObject.name  = mPrefab.name;
            gameObject.transform.parent       = mTransform;
            // Also sets the scale of the parent transform passed to the constructor to 1 on every
            // iteration.
            gameObject.transform.parent.localScale = new Vector3(1, 1, 1);
            gameObject.transform.localScale = new Vector3(1, 1, 1);

            System.ObjectBehaviour objectBehaviour = gameObject.GetComponent<System.ObjectBehaviour>();
            // Throws at the first instance lacking the component. Instances created before it stay
            // in the scene and in mFrees.
            if (!objectBehaviour) {
                throw new Exception("please add script component.");
            }
            
            gameObject.SetActive (false);
            
            mFrees.Push(objectBehaviour);
        }

        mGenerated = true;
    }

    /// <summary>
    /// このプレハブプールを削除します
    /// </summary>
    public void release() {
        // 使用中を破棄
        foreach (System.ObjectBehaviour child in mUses) {
            MonoBehaviour.Destroy(child.gameObject);
        }

        // フリーを破棄        
        foreach (System.ObjectBehaviour child in mFrees) {
            MonoBehaviour.Destroy(child.gameObject);
        }

        mUses.Clear();
        mFrees.Clear();

        mTransform = null;
        mPrefab    = null;
    }

    /// <summary>
    /// インスタンスを発行. (フリー状態からインスタンスを取得)
    /// </summary>
    public System.ObjectBehaviour issue(bool updateActive = true)
    {
        if (mFrees.Count <= 0) {
            return null;
        }

        // Stack order: the most recently retrieved instance is issued first.
        System.ObjectBehaviour objectBehaviour = mFrees.Pop();

        if (updateActive) {
            objectBehaviour.gameObject.SetActive (true);
        }


        objectBehaviour.onIssue();
        // LinkedList.AddLast(node) throws if the node already belongs to a list, so issuing an
        // instance that is already in use fails here.
        mUses.AddLast(objectBehaviour.mNode);

        return objectBehaviour;
    }

    /// <summary>
    /// インスタンスを回収. (使用中状態からインスタンスを破棄し、フリー状態に戻す)
    /// </summary>
    public void retrieve(System.ObjectBehaviour objectBehaviour, bool updateActive = true)
    {
        objectBehaviour.onRetrieve();

        // Removal by node is constant time, but LinkedList throws if the node is not in mUses,
        // such as an instance from another pool.
        mUses.Remove(objectBehaviour.mNode);

        // Restores the name and parent, which may have changed while the instance was in use.
        objectBehaviour.gameObject.name = mPrefab.name;
        objectBehaviour.gameObject.transform.parent = mTransform;

        if (updateActive) {
            objectBehaviour.gameObject.SetActive(false);
        }

        mFrees.Push(objectBehaviour);
    }

    /// <summary>
    /// 使用中のインスタンスのリストを取得
    /// </summary>
    public LinkedList<System.ObjectBehaviour> getActiveObjects()
    {
        // Returns the live list. Calling retrieve while enumerating it changes the list and makes
        // the enumeration throw.
        return mUses;
    }
}
