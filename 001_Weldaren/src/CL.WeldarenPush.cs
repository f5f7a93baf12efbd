/*
 * Base push-notification component: platform subclasses override the virtual hooks, and
 * CallPushRegister and CallPushRemove send a device token change to the server through NetSequence
 * coroutines, setting WeldarenCommon.pushRegistered from each response. The hooks here do nothing,
 * so a subclass that overrides none of them never reaches the server.
 */
using UnityEngine;

public class WeldarenPush : MonoBehaviour
{
	private void Start ()
	{
	}

	public virtual void InitFunc()
	{
	}

	public virtual string GetObjectName()
	{ 
		return string.Empty;
	}

	/// <summary>
	/// No subclass shown overrides this, so every platform reports the shared
	/// WeldarenCommon.weldarenPlatformId.
	/// </summary>
	public virtual long GetPlatformID()
	{
		return WeldarenCommon.weldarenPlatformId;
	}

	public virtual void RegisterDevice()
	{
	}

	public virtual void OnRegistered(string deviceToken)
	{
	}

	public virtual void OnUnregistered(string deviceToken)
	{
	}

	public virtual void OnMessage(string message)
	{
	}

	public virtual void OnError(string error)
	{
	}

	protected virtual void CallPushRegister(string deviceToken)
	{
		Debug.Log ("WeldarenPush#CallPushRegister Start!");
		Debug.Log ("WeldarenPush#CallPushRegister deviceToken=[" + deviceToken + "]");
		// The request runs as a coroutine on this component, so the End log below can print before
		// the response arrives; the callback sets pushRegistered only on success.
		StartCoroutine (NetSequence.instance.register (
			WeldarenCommon.weldarenDeviceId,
			deviceToken,
			GetPlatformID (),
			(bool success) => 
			{
				if( success == true )
				{
					Debug.Log ("WeldarenPush#CallPushRegister register Response Success!!!! deviceToken=[" + deviceToken + "]");
					WeldarenCommon.pushRegistered = true;
				}
				else
				{
					Debug.LogError ("WeldarenPush#CallPushRegister register Response Error!!!");
				}
			},
			true));
		Debug.Log ("WeldarenPush#CallPushRegister End!");
	}

	protected virtual void CallPushRemove(string deviceToken)
	{
		Debug.Log ("WeldarenPush#CallPushRemove Start!");
		Debug.Log ("WeldarenPush#CallPushRemove deviceToken=[" + deviceToken + "]");
		// Only the device id is sent for removal; the token appears only in the log text.
		StartCoroutine (NetSequence.instance.remove (
			WeldarenCommon.weldarenDeviceId, 
			(bool success) => 
			{
				if( success == true )
				{
					Debug.Log ("WeldarenPush#CallPushRemove register Response Success!!!! deviceToken=[" + deviceToken + "]");
					WeldarenCommon.pushRegistered = false;
				}
				else
				{
					Debug.LogError ("WeldarenPush#CallPushRemove register Response Error!!!");
				}
			},
			true));
		Debug.Log ("WeldarenPush#CallPushRemove End!");
	}
}
