using UnityEngine;

/// <summary>
/// Player HP gauge; all behaviour comes from ProgressBar.
/// </summary>
public class PlayerHp : ProgressBar {

    /// <summary>
    /// Start this instance.
    /// </summary>
    public override void Start() {

        // It is the same as the function Start ()   ProgressBar class, but is to override the processing content.
        base.Start();
    }

    void Update() {
    }
}
