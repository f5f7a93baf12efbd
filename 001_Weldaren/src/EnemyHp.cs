using UnityEngine;

/// <summary>
/// Enemy HP gauge; all behaviour comes from ProgressBar.
/// </summary>
public class EnemyHp : ProgressBar {

    /// <summary>
    /// Start of the ProgressBar function, you override it
    /// </summary>
    public override void Start() {
        base.Start();
    }

    void Update() {
    }
}
