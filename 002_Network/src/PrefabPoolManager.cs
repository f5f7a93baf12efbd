/*
 * Keeps one PrefabPool per prefab, keyed by the prefab's name, inside a singleton that persists
 * across scene loads. onInitialize must run before any other call because it creates the
 * dictionary, and it then loads the inspector-configured preloadPrefabs. Callers issue objects by
 * name and hand them back through retrieve, which finds the pool from the object's GameObject
 * name, so an issued object that is renamed can no longer be returned. release disposes one pool
 * or all of them and then unloads unused assets.
 */
using UnityEngine;
using System.Collections.Generic;

public class PrefabPoolManager : System.SingletonMonoBehaviour<PrefabPoolManager>
{
	[System.Serializable]
	public class PrefabInfo
	{
		public GameObject prefab = null;
		public int maxInstanceAmount = 0;
	}

	/// <summary>
	/// Set in the inspector; each entry is passed to load during onInitialize, and a null array
	/// skips preloading.
	/// </summary>
	public PrefabInfo[] preloadPrefabs = null;

	/// <summary>
	/// Null until onInitialize, so any lookup made before it throws.
	/// </summary>
	private Dictionary<string, PrefabPool> mPrefabPools = null;

	/// <summary>
	/// Clones the prefab under the singleton's transform and gives the clone the prefab's name, so
	/// name-based lookups such as retrieve can map it back to its pool.
	/// </summary>
	public static GameObject instantiate( GameObject prefab )
	{
		GameObject newGO = Instantiate( prefab, new Vector3( 1, 1, 1 ), Quaternion.identity ) as GameObject;
		newGO.name = prefab.name;
		newGO.transform.parent = instance.transform;
		newGO.transform.parent.localScale = new Vector3( 1, 1, 1 );
		newGO.transform.localScale = new Vector3( 1, 1, 1 );
		return newGO;
	}

	/// <summary>
	/// The duplicate check uses the name derived from the path, but the stored key is the loaded
	/// prefab's own name.
	/// </summary>
	public bool load( string path, int maxAmount )
	{
		string name = Tools.Misc.getPathToName( path );
		PrefabPool findPrefabPool;
		if( mPrefabPools.TryGetValue( name, out findPrefabPool ) )
		{
			Debug.LogWarning( "prefab is already loaded (" + path + ")" );
			return false;
		}

		findPrefabPool = new PrefabPool( path, transform, maxAmount );
		mPrefabPools.Add( findPrefabPool.mPrefab.name, findPrefabPool );
		return true;
	}

	public bool load( GameObject prefab, int maxAmount )
	{
		string name = prefab.name;
		PrefabPool findPrefabPool;
		if( mPrefabPools.TryGetValue( name, out findPrefabPool ) )
		{
			Debug.LogWarning( "prefab is already loaded(" + name + ")" );
			return false;
		}

		findPrefabPool = new PrefabPool( prefab, transform, maxAmount ); 
		mPrefabPools.Add( findPrefabPool.mPrefab.name, findPrefabPool );
		return true;
	}

	/// <summary>
	/// A repeated entry is rejected by load with a warning, so the first pool for that name is
	/// kept.
	/// </summary>
	public void preload( PrefabInfo[] prefabInfos )
	{
		if( prefabInfos == null ) return;

		foreach( PrefabInfo prefabInfo in prefabInfos )
		{
			load( prefabInfo.prefab, prefabInfo.maxInstanceAmount );
		}
	}

	/// <summary>
	/// With null, every pool is released and the dictionary is replaced. An unknown name only logs
	/// a warning and returns before assets are unloaded.
	/// </summary>
	public void release( string name = null )
	{
		if( name == null )
		{
			foreach( KeyValuePair<string, PrefabPool> obj in mPrefabPools )
			{
				obj.Value.release();
			}
			mPrefabPools = new Dictionary<string, PrefabPool>();
		}
		else
		{
			PrefabPool findPrefabPool;
			if( mPrefabPools.TryGetValue( name, out findPrefabPool ) == false )
			{
				Debug.LogWarning( "release : prefab is not found(" + name + ")" );
				return;
			}
			findPrefabPool.release();
			mPrefabPools.Remove( name );
		}
		Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// An unknown name gives null with a warning; otherwise the pool decides which object to hand
	/// out.
	/// </summary>
	public System.ObjectBehaviour issue( string name, bool updateActive = true )
	{
		PrefabPool findPrefabPool;
		if( mPrefabPools.TryGetValue( name, out findPrefabPool ) == false )
		{
			Debug.LogWarning( "issue : prefab is not found(" + name + ")" );
			return null;
		}
		return findPrefabPool.issue( updateActive );
	}
	
	public void retrieve( System.ObjectBehaviour monoBehaviour, bool updateActive = true )
	{
		PrefabPool findPrefabPool;
		if( mPrefabPools.TryGetValue( monoBehaviour.gameObject.name, out findPrefabPool ) == false )
		{
			Debug.LogWarning( "free : prefab is not found(" + monoBehaviour.gameObject.name + ")" );
			return;
		}
		findPrefabPool.retrieve( monoBehaviour, updateActive );
	}
	
	public LinkedList<System.ObjectBehaviour> getActiveObjects( string name )
	{
		PrefabPool findPrefabPool;
		if( mPrefabPools.TryGetValue( name, out findPrefabPool ) == false )
		{
			Debug.LogWarning( "free : prefab is not found(" + name + ")" );
			return null;
		}
		return findPrefabPool.getActiveObjects();
	}
	
	/// <summary>
	/// The dictionary must exist before preload calls load.
	/// </summary>
	public override void onInitialize()
	{
		DontDestroyOnLoad( gameObject );
		mPrefabPools = new Dictionary<string, PrefabPool>();
		preload( preloadPrefabs );
	}

	public override void onFinalize()
	{
		release();
		Resources.UnloadUnusedAssets();
	}

}
