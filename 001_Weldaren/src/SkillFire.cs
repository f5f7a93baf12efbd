/// <summary>
/// Spreads a fire effect across the six skill gauge icons. fireworkStart clears the per-slot flags
/// and places a fire under gauge useIndex; after 0.083 s each fire's Update lights the neighbouring
/// slots (index minus and plus one) whose IconRoot is active and that are not yet lit, so the
/// effect runs outward in both directions. After a further 0.033 s and 0.1 s the fire marks itself
/// dead and destroys the SkillFire(Clone) child of its own gauge. mCreateFire is shared, so each
/// slot is lit at most once per start.
/// </summary>
public class SkillFire : UnityEngine.MonoBehaviour {
	private static UnityEngine.GameObject mPrefab;

	/// <summary>
	/// One flag per slot 0 to 5, matching SkillGauge01 to SkillGauge06.
	/// </summary>
	private static bool[] mCreateFire;
	
	private int mMoveMode;

	protected float mSpan;
	private float mSpanPrev;

	private int mIndex;

	private bool mDie;

	private void Start() {

	}

	public static void initResource() {
		mPrefab = UnityEngine.Resources.Load("Prefab/SkillFire") as UnityEngine.GameObject;
	}

	public static void fireworkStart(int useIndex) {
		// A new array clears every slot's flag before the first fire is placed.
		mCreateFire = new bool[6];
		SetSkillFire(useIndex);
	}

	private static void SetSkillFire(int index) {
		// The format pads to two digits, e.g. index 0 finds "SkillGauge01".
		UnityEngine.GameObject SkillGauge = UnityEngine.GameObject.Find("UIRoot/SkillGaugeManager/SkillGauge" + string.Format("{0:D2}", index + 1));
		UnityEngine.GameObject Obj = Instantiate(UnityEngine.Resources.Load("Prefab/SkillFire")) as UnityEngine.GameObject;
		
		Obj.transform.parent = SkillGauge.transform;
		Obj.transform.localScale = new UnityEngine.Vector3(1.0f, 1.0f, 1.0f);
		Obj.transform.localPosition = new UnityEngine.Vector3(0.0f, 0.0f, 0.0f);
		
		SkillFire skillFire = Obj.GetComponent<SkillFire>();

		skillFire.setIndex(index);
		
		// Marking the slot keeps neighbouring fires from lighting it again.
		mCreateFire[index] = true;
	}

	public void setIndex(int index) {
		mIndex = index;
	}

	private System.Collections.Generic.List<int> checkSkill(int baseIndex) {
		System.Collections.Generic.List<int> positions = new System.Collections.Generic.List<int>();

		UnityEngine.GameObject SkillGauge;

		// Slot 0 has no left neighbour.
		if (baseIndex != 0 && mCreateFire[baseIndex - 1] == false) {
			// (baseIndex + 1) - 1 is the name number of the left slot, e.g. base 2 finds
			// SkillGauge02, which is slot 1.
			SkillGauge = UnityEngine.GameObject.Find("UIRoot/SkillGaugeManager/SkillGauge" + string.Format("{0:D2}", (baseIndex + 1) - 1));
		
			if (SkillGauge.transform.FindChild("IconRoot").gameObject.activeSelf == true) {
				positions.Add(baseIndex - 1);
			}
		}
		
		// Slot 5 has no right neighbour.
		if (baseIndex != 5 && mCreateFire[baseIndex + 1] == false) {
			SkillGauge = UnityEngine.GameObject.Find("UIRoot/SkillGaugeManager/SkillGauge" + string.Format("{0:D2}", (baseIndex + 1) + 1));
			
			if (SkillGauge.transform.FindChild("IconRoot").gameObject.activeSelf == true) {
				positions.Add(baseIndex + 1);
			}
		}

		return positions;
	}

	void CheckFinish() {
		if (mDie) {
			fireworkEnd();
		}
	}

	public void fireworkEnd() {
		UnityEngine.GameObject SkillGauge = UnityEngine.GameObject.Find("UIRoot/SkillGaugeManager/SkillGauge" + string.Format("{0:D2}", (mIndex + 1)));
		
		// The fire is found by its clone name under its own gauge, and is destroyed only if it is
		// still there.
		if (SkillGauge.transform.FindChild("SkillFire(Clone)") != null) {			
			Destroy(SkillGauge.transform.FindChild("SkillFire(Clone)").gameObject);
		}
	}

	void Update() {
		if (mMoveMode == 0) {
			mMoveMode = 1;
		}
		
		if (mMoveMode == 1) {
			// Neighbours are lit about 0.083 s after this fire appears, so the spread moves one
			// slot per step.
			if (mSpan >= 0.083333336f) {
				System.Collections.Generic.List<int> skillIndexs = checkSkill(mIndex);
				
				foreach(int skillIndex in skillIndexs) {
					SetSkillFire(skillIndex);
				}
				
				mMoveMode = 2;
				
				mSpanPrev = mSpan;
			}
		}
		
		if (mMoveMode == 2) {
			if (mSpan - mSpanPrev >= 0.033333335f ) {
				mMoveMode = 3;
				
				mSpanPrev = mSpan;
			}
		}
		
		if (mMoveMode == 3) {
			if (mSpan - mSpanPrev >= 0.1f) {
				mMoveMode = 4;
				
				mSpanPrev = mSpan;
			}
		}
		
		if (mMoveMode == 4) {
			mMoveMode = 5;
			
			mSpanPrev = mSpan;

			// The dead flag is set just before CheckFinish, which removes the fire in the same
			// frame.
			mDie = true;
			
			CheckFinish();
		}
		
		// Time is added after the checks, so state 0 moves to 1 within the first frame.
		mSpan += UnityEngine.Time.deltaTime;
	}
}
