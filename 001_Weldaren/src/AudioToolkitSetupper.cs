using UnityEngine;

/// <summary>AudioToolkitManager と AudioController を生成し、
/// AudioToolkitRequest に AudioToolkitManager を登録します。</summary>
public class AudioToolkitSetupper : MonoBehaviour
{
	public GameObject	PrefabAudioToolkitManager;
	public GameObject	PrefabAudioController;

	/// <summary>
	/// If a second setupper arrives with a later scene, it destroys itself, so only one manager is
	/// ever registered.
	/// </summary>
	void Awake()
	{
		if ( 1 < FindObjectsOfType(typeof(AudioToolkitSetupper)).Length) {
			// すでに1つ存在したら、自己破壊
			Destroy(gameObject);
		} else {
			// この AudioToolkitSetupper はシーン遷移で破棄しない
			DontDestroyOnLoad(gameObject);

			Setup();
		}
	}

	private void	Setup()
	{
		GameObject manager;

		// AudioToolkitManager を生成
		manager = Instantiate(PrefabAudioToolkitManager) as GameObject;
		// Parented to the setupper so DontDestroyOnLoad also keeps the manager and controller
		// across scene loads.
		manager.transform.parent = transform;
		
		// AudioController を生成
		GameObject controller;
		controller = Instantiate(PrefabAudioController) as GameObject;
		controller.transform.parent = transform;
		
		// AudioToolkit の呼び出しクラスに、生成した AudioToolkitManager を登録
		AudioToolkitRequest.Setup(manager.GetComponent<AudioToolkitManager>());
	}

	//! 音波コントローラの追加登録。
	public void	RegisterAdditionalController(GameObject prefab_controller)
	{
		GameObject controller;
		
		// 指定された Controller のインスタンスを生成
		controller = Instantiate(prefab_controller) as GameObject;
		controller.transform.parent = transform;
	}
}
