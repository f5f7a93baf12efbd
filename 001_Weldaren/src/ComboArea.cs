/// <summary>
/// Marks combo tiles on the puzzle board with pooled markers, stored in a static column-by-row grid
/// so each tile holds at most one. initResource must run first: it preloads one pool instance per
/// tile and allocates the grid and point list. set and instantiate issue a marker from
/// PrefabPoolManager, place it on the tile and play its "Start" animation, while clear returns
/// every marker to the pool and empties the list. Each marker's Update plays the "Last" animation
/// once whenever PuzzleSceneManager.mComboAlert is set.
/// </summary>
public class ComboArea : System.ObjectBehaviour {
	private static UnityEngine.GameObject mPrefab;

	private static ComboArea[,] mComboAreas;

	private static System.Collections.Generic.List<Game.TilePointAndType> mComboPoints;

	private int mX, mY;
	private bool mIsAlert;

	public static void initResource() {
		// Preloads NUM_TILE_COLUMN * NUM_TILE_ROW instances, enough for a marker on every tile.
		System.SingletonMonoBehaviour<PrefabPoolManager>.instance.load("Prefab/ComboArea", GameDefine.NUM_TILE_COLUMN * GameDefine.NUM_TILE_ROW);

		mComboAreas = new ComboArea[GameDefine.NUM_TILE_COLUMN, GameDefine.NUM_TILE_ROW];

		mComboPoints = new System.Collections.Generic.List<Game.TilePointAndType>();
	}

	public static ComboArea instantiate(Game.TilePointAndType comboPoint) {
		// A null point is ignored and null is returned.
		if (comboPoint == null) {
			return null;
		}

		int x = comboPoint.mX;
		int y = comboPoint.mY;
		ComboArea comboArea;
		// A repeated point returns the existing marker and is not added to mComboPoints a second
		// time.
		if (mComboAreas[x, y] == null) {
			comboArea = System.SingletonMonoBehaviour<PrefabPoolManager>.instance.issue("ComboArea", true) as ComboArea;

			comboArea.setPosition(x, y);

			mComboAreas[x, y] = comboArea;
			mComboAreas[x, y].start();

			mComboPoints.Add(comboPoint);
		} else {
			comboArea = mComboAreas[x, y];
		}
		return comboArea;
	}

	public static bool contain(int x, int y) {
		// Linear search of the recorded points by coordinates only.
		return mComboPoints.Find(delegate(Game.TilePointAndType p) {
			return p.mX == x && p.mY == y;
		}) != null;
	}

	public static void set(System.Collections.Generic.List<Game.TilePointAndType> comboPoints) {
		// A null list is ignored.
		if (comboPoints == null) {
			return;
		}

		foreach (Game.TilePointAndType comboPoint in comboPoints) {
			set(comboPoint);
		}
	}

	public static void set(Game.TilePointAndType comboPoint) {
		instantiate(comboPoint);
	}

	public static void clear() {
		for (int y = 0; y < GameDefine.NUM_TILE_ROW; ++y) {
			for (int x = 0; x < GameDefine.NUM_TILE_COLUMN; ++x) {
				if (mComboAreas[x, y] == null) {
					continue;
				}

				// Markers go back to the pool rather than being destroyed, and their grid cells
				// are cleared so the same tiles can be marked again.
				System.SingletonMonoBehaviour<PrefabPoolManager>.instance.retrieve(mComboAreas[x, y], true);
				mComboAreas[x, y] = null;
			}
		}

		mComboPoints.Clear();
	}

	public void setPosition(int x, int y) {
		this.mX = x;
		this.mY = y;

		// Converts the tile coordinates into view coordinates through PuzzleView.
		base.setViewPosition(PuzzleView.tilePointToViewX(x), PuzzleView.tilePointToViewY(y));
	}

	public void start() {
		mAnimator.SetTrigger("Start");
	}

	public void alert() {
		// mIsAlert makes the "Last" trigger fire only once per issue, even though Update calls
		// this every frame while the alert is on.
		if (mIsAlert) {
			return;
		}

		mAnimator.SetTrigger("Last");

		mIsAlert = true;
	}

	public override void Awake() {
		base.Awake();
	}

	public void Start() {

	}

	public override void onIssue() {
		// Resets the alert so a reused marker can play "Last" again.
		mIsAlert = false;
	}

	public override void onRetrieve() {
	}

	// Update is called once per frame
	public void Update() {
		if (System.SingletonMonoBehaviour<PuzzleSceneManager>.instance.mComboAlert) {
			alert();
		}
	}
}
