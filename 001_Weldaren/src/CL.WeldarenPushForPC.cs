/*
 * PC push component in which every hook is a no-op, so no token is obtained or sent; GetPlatformID
 * still comes from the base class.
 */
using UnityEngine;

public class WeldarenPushForPC : WeldarenPush
{
	public override void InitFunc()
	{
	}

	public override string GetObjectName()
	{
		return this.gameObject.name;
	}

	public override void RegisterDevice()
	{
	}

	public override void OnRegistered(string deviceToken)
	{
	}

	public override void OnUnregistered(string deviceToken)
	{
	}

	public override void OnMessage(string message)
	{
	}

	public override void OnError(string error)
	{
	}
}
