using UnityEngine;

/// <summary>
/// A snapshot of the current BGM. When nothing is playing, ID stays null and Time stays 0.
/// </summary>
public class AudioToolkitBgmInfo
{
	// BGM の ID
	public string ID;
	// BGM の再生位置（秒）
	public float Time;
}
