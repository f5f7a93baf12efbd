/// <summary>
/// ObjectBehaviour subclass that only runs the base Awake; its other hooks are empty.
/// </summary>
public class PuzzleBg : System.ObjectBehaviour {
	public override void Awake() {
		base.Awake();
	}

	public void Start() {

	}

	public override void onIssue() {
	}

	public override void onRetrieve() {
	}

	public void Update() {

	}
}
