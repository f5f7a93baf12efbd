/*
 * Logs its type name on start, and a marker line when onCharacterSelect runs.
 */
using UnityEngine;


public class BoostPage : MonoBehaviour
{
	void Start()
	{
		Debug.Log("<color=yellow>#########start#########</color> [" + this.GetType().FullName + "]");
	}
	
	void Update()
	{
	}
	
	public void onCharacterSelect(){
		Debug.Log("####################button#");
	}
}
