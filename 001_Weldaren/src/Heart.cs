/// <summary>
/// Pooled object that turns its renderer back on each time it is issued.
/// </summary>
public class Heart : System.ObjectBehaviour {
	public override void Awake() {
		base.Awake();
	}

	public override void onIssue() {
        this.gameObject.renderer.enabled = true;
	}
}
