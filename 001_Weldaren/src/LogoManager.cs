/*
 * Hooks for the logo screen: LogoSkip sets the tap trigger on AnimRoot's animator, and
 * TitleStartSetting forwards to the title scene singleton.
 */
using UnityEngine;



public class LogoManager : MonoBehaviour
{
	void Start()
	{
	}
	
	void Update()
	{
	}
	
	public void LogoSkip()
	{
		GameObject UIRootFrame = GameObject.Find("UIRoot");
		GameObject AnimRootFrame = UIRootFrame.transform.FindChild ("AnimRoot").gameObject;
		Animator AnimSystem	  = AnimRootFrame.GetComponent<Animator> ();
		AnimSystem.SetTrigger ("tap");
	}
	
	public void  TitleStartSetting()
	{
		TitleSceneManager.instance.TitleStartSetting ();
	}
}
