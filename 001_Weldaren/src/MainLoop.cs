using UnityEngine;

/// <summary>
/// The boot scene's component. mClientVersion goes with every request as the form field client_version.
/// </summary>
public class MainLoop : MonoBehaviour
{
	public static int mClientVersion = 1;
}
