// Stands in for RecordingGUI, the component of the Kamcord gameplay-video recorder that sits on the
// battle scene's "KamcordPrefab" object. The recorder is not in the repo and no package registry serves
// it. Written from its one caller (SignalEvent.OnPushResultScreen, which stops the recording before the
// result screen), not from the original source: there is no video here, so the component keeps only
// whether a recording is running.
using UnityEngine;

public partial class RecordingGUI : MonoBehaviour
{
	private bool mRecording = true;

	/// <summary>
	/// Stops the gameplay recording.
	/// </summary>
	public void onPressRecoveryButton()
	{
		mRecording = false;
	}
}
