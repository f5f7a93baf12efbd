/*
 * iOS counterpart of the Android component, built on WeldarenPushForIOSIF; only OnRegistered
 * reaches the server, while the unregister, message and error callbacks just log.
 */
using UnityEngine;

public class WeldarenPushForIOS : WeldarenPush
{
	private WeldarenPushForIOSIF _interface;

	public override void InitFunc()
	{
		if (null == _interface)
		{
			_interface = new WeldarenPushForIOSIF();
		}
		_interface.SetListener(this.GetObjectName());
	}

	public override string GetObjectName()
	{
		return this.gameObject.name;
	}

	public override void RegisterDevice()
	{
		if (null != _interface)
		{
			_interface.RegisterDevice();
		}
	}

	public override void OnRegistered(string deviceToken)
	{
		// Same path as Android: the token goes to CallPushRegister, which sets pushRegistered on
		// success.
		this.CallPushRegister (deviceToken);
	}

	public override void OnUnregistered(string deviceToken)
	{
		// Logs only, so pushRegistered stays unchanged.
		Debug.Log("WeldarenPushForIOS#OnUnregistered deviceToken=" + deviceToken );
	}

	public override void OnMessage(string message)
	{
		Debug.Log("WeldarenPushForIOS#OnMessage message=" + message );
	}

	public override void OnError(string error)
	{
		Debug.Log("WeldarenPushForIOS#OnError error=" + error );
	}
}
