/*
 * Android push component that hands registration to WeldarenPushForAndroidIF and turns its token
 * callbacks into server register and remove requests.
 */
using UnityEngine;

public class WeldarenPushForAndroid : WeldarenPush
{
	private WeldarenPushForAndroidIF _interface;

	public override void InitFunc()
	{
		if (null == _interface)
		{
			_interface = new WeldarenPushForAndroidIF();
		}
		// The listener is identified by this GameObject's name, and SetListener runs on every
		// InitFunc call, even when the interface already exists.
		_interface.SetListener(this.GetObjectName());

	}

	public override string GetObjectName()
	{
		Debug.Log ("WeldarenPushForAndroid#GetObjectName Dump Start");
		Debug.Log ("WeldarenPushForAndroid#GetObjectName this=" + this);
		Debug.Log ("WeldarenPushForAndroid#GetObjectName this.gameObject=" + this.gameObject);
		Debug.Log ("WeldarenPushForAndroid#GetObjectName this.gameObject.name=" + this.gameObject.name);
		Debug.Log ("WeldarenPushForAndroid#GetObjectName Dump End");
		return this.gameObject.name;
	}

	public override void RegisterDevice()
	{
		// Does nothing until InitFunc has created the interface.
		if (null != _interface)
		{
			_interface.RegisterDevice();
		}
	}

	public override void OnRegistered(string deviceToken)
	{
		Debug.Log("WeldarenPushForAndroid#OnRegistered deviceToken=" + deviceToken );
		this.CallPushRegister (deviceToken);
	}

	public override void OnUnregistered(string deviceToken)
	{
		Debug.Log("WeldarenPushForAndroid#OnUnregistered deviceToken=" + deviceToken );
		// Unlike the iOS component, an unregister here also sends a server removal and clears
		// pushRegistered on success.
		this.CallPushRemove (deviceToken);
	}

	public override void OnMessage(string message)
	{
		Debug.Log("WeldarenPushForAndroid#OnMessage message=" + message );
	}

	public override void OnError(string error)
	{
	}
}
