/*
 * Abstract callback pair that reports a yes or no outcome with a string.
 */
using UnityEngine;

public abstract class CallbackMaintenanceYesNo
{
	public abstract void DidFinishedYes(string str);

	public abstract void DidFinishedNo(string str);
}
