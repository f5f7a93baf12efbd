/// <summary>
/// Plays a chain of fire cells across connected puzzle tiles. fireworkStart or
/// fireworkStartForComboItem resets all static state, fills the connection and erase grids, and
/// spawns the first cell on the pressed tile; each cell's Update then runs a timed state machine
/// that spawns cells on its connected up, down, left and right neighbours, so the fire spreads one
/// generation per step. Cells erase tiles through CellController where the erase grid has an entry,
/// set ComboArea markers and raise the shared level-up and suction flags. Callers poll checkFinish,
/// which turns true once every spawned cell has died, and then call fireworkEnd to destroy the
/// cells.
/// </summary>
public class FireCell : CellBase {
	// The direction constants
	private const int DIRECTION_LEFT = 1;
	/// <summary>
	/// Bit flags combined by checkDirection.
	/// </summary>
	private const int DIRECTION_RIGHT = 2;
	private const int DIRECTION_TOP = 4;
	private const int DIRECTION_BOTTOM = 8;

	private static UnityEngine.GameObject mPrefab;

	/// <summary>
	/// Tile that started the current run; its level selects the rainbow setup in fireworkStart.
	/// </summary>
	private static Game.TilePointAndType mPressPoint;

	/// <summary>
	/// Tiles the fire may spread over; checkFull and getMaxGeneration only look at these.
	/// </summary>
	private static System.Collections.Generic.List<Game.TilePointAndType> mConnectionPoints;
	/// <summary>
	/// Tiles that are actually erased when a cell on them finishes.
	/// </summary>
	private static System.Collections.Generic.List<Game.TilePointAndType> mErasePoints;

	/// <summary>
	/// One cell per tile, null where no cell has been spawned; a new grid is made at each start.
	/// </summary>
	private static FireCell[,] mFireCells;

	private static Game.TileController mTileController;
	private static CellController mCellController;

	/// <summary>
	/// Shared flags raised by any cell and read through checkLevelUp and checkSuction; they are
	/// cleared only when a run starts.
	/// </summary>
	private static bool mLevelUp;
	private static bool mSuction;
	private static bool mComboMode;

	/// <summary>
	/// Grid forms of the two lists, indexed [x, y], so neighbour and erase checks are direct
	/// lookups.
	/// </summary>
	private static Game.TilePointAndType[,] mConnectionMap;
	private static Game.TilePointAndType[,] mEraseMap;

	/// <summary>
	/// Counts cells spawned in the current run and gives each its index; rainbow cells use it to
	/// pick which tiles get an absorb effect.
	/// </summary>
	private static int mGenerateIndex;

	/// <summary>
	/// Current state of the Update state machine, starting at 0.
	/// </summary>
	private int mMoveMode;
	/// <summary>
	/// Spawn distance from the pressed tile, which has 1; set to -1 once a cell has finished.
	/// </summary>
	private int mGeneration;
	private int mIndex;

	private Game.TilePointAndType mPoint;

	/// <summary>
	/// mSpan at the moment the current state was entered, used to time the next step.
	/// </summary>
	private float mSpanPrev;
	
	private bool mDie;

	private bool mLast;

	public static void initResource() {
		mPrefab = UnityEngine.Resources.Load("Prefab/FireCell") as UnityEngine.GameObject;
	}

	/// <summary>
	/// Bounds-checked grid read that returns null outside the board; e.g. x = -1 yields null, so an
	/// edge tile has no left neighbour.
	/// </summary>
	public static Game.TilePointAndType map(int x, int y, Game.TilePointAndType[,] mapDatas) {
		if (x < 0) {
			return null;
		}

		if (y < 0) {
			return null;
		}

		if (x >= GameDefine.NUM_TILE_COLUMN) {
			return null;
		}

		if (y >= GameDefine.NUM_TILE_ROW) {
			return null;
		}

		return mapDatas[x, y];
	}

	/// <summary>
	/// Keeps at most one cell per tile: a tile reached from two neighbours returns its existing
	/// cell and keeps the generation and index from its first spawn.
	/// </summary>
	public static FireCell instantiate(FireCell parent, Game.TilePointAndType position) {
		UnityEngine.GameObject newObject;
		FireCell fireCell;

		int x = position.mX;
		int y = position.mY;

		if (mFireCells[x, y] == null) {
			newObject = PrefabPoolManager.instantiate(mPrefab);

			fireCell = newObject.GetComponent<FireCell>();

			fireCell.setPosition(position);

			fireCell.setArm(checkDirection(x, y), true);

			// A parentless cell gets generation 1 and each child gets its parent's plus one, e.g.
			// pressed tile 1, its neighbours 2, theirs 3.
			fireCell.setGeneration(parent != null ? parent.getGeneration() + 1 : 1);

			fireCell.setIndex(mGenerateIndex++);

			mFireCells[x, y] = fireCell;
		} else {
			fireCell = mFireCells[x, y];
		}

		return fireCell;
	}

	public static void fireworkStart(Game.TileController tileController, CellController cellController, Game.TilePointAndType pressPoint, System.Collections.Generic.List<Game.TilePointAndType> connectionPoints, bool comboMode) {
		mPressPoint = pressPoint;

		mConnectionPoints = new System.Collections.Generic.List<Game.TilePointAndType>();

		mErasePoints = new System.Collections.Generic.List<Game.TilePointAndType>();

		mTileController = tileController;
		mCellController = cellController;

		mFireCells = new FireCell[GameDefine.NUM_TILE_COLUMN, GameDefine.NUM_TILE_ROW];

		mLevelUp = false;
		mSuction = false;

		mComboMode = comboMode;

		mConnectionMap = new Game.TilePointAndType[GameDefine.NUM_TILE_COLUMN, GameDefine.NUM_TILE_ROW];
		mEraseMap = new Game.TilePointAndType[GameDefine.NUM_TILE_COLUMN, GameDefine.NUM_TILE_ROW];

		mGenerateIndex = 0;

		// Rainbow press: the fire spreads over every tile from checkAll, all recoloured as
		// rainbow, but only the given points and the pressed tile are erased. Otherwise the fire
		// covers the given points plus the pressed tile, and the pressed tile is not erased.
		if (mPressPoint.mLevel == GameDefine.LV_RAINBOW) {
			mConnectionPoints = mTileController.checkAll();

			foreach(Game.TilePointAndType connectionPoint in mConnectionPoints) {
				connectionPoint.mLevel = GameDefine.LV_RAINBOW;
			}

			mErasePoints = new System.Collections.Generic.List<Game.TilePointAndType>();

			foreach(Game.TilePointAndType connectionPoint in connectionPoints) {
				mErasePoints.Add(connectionPoint);
			}

			mErasePoints.Add(mPressPoint);
		} else {
			foreach(Game.TilePointAndType connectionPoint in connectionPoints) {
				mConnectionPoints.Add(connectionPoint);
				mErasePoints.Add(connectionPoint);
			}

			mConnectionPoints.Add(mPressPoint);
		}

		// The grids are filled only after both lists are final.
		foreach(Game.TilePointAndType connectionPoint in mConnectionPoints) {
			mConnectionMap[connectionPoint.mX, connectionPoint.mY] = connectionPoint;
		}

		foreach(Game.TilePointAndType erasePoint in mErasePoints) {
			mEraseMap[erasePoint.mX, erasePoint.mY] = erasePoint;
		}

		// The first cell has no parent, so it starts at generation 1.
		instantiate(null, pressPoint);
	}

	/// <summary>
	/// Spreads rainbow fire over every tile from checkAll with combo mode on. The erase list stays
	/// empty, so no cell erases a tile, and mPressPoint keeps its previous value.
	/// </summary>
	public static void fireworkStartForComboItem(Game.TileController tileController, CellController cellController, Game.TilePointAndType pressPoint) {
		mConnectionPoints = new System.Collections.Generic.List<Game.TilePointAndType>();

		mErasePoints = new System.Collections.Generic.List<Game.TilePointAndType>();

		mTileController = tileController;
		mCellController = cellController;

		mFireCells = new FireCell[GameDefine.NUM_TILE_COLUMN, GameDefine.NUM_TILE_ROW];

		mLevelUp = false;
		mSuction = false;

		mComboMode = true;

		mConnectionMap = new Game.TilePointAndType[GameDefine.NUM_TILE_COLUMN, GameDefine.NUM_TILE_ROW];
		mEraseMap = new Game.TilePointAndType[GameDefine.NUM_TILE_COLUMN, GameDefine.NUM_TILE_ROW];

		mGenerateIndex = 0;

		mConnectionPoints = mTileController.checkAll();

		foreach(Game.TilePointAndType connectionPoint in mConnectionPoints) {
			connectionPoint.mLevel = GameDefine.LV_RAINBOW;
		}

		foreach(Game.TilePointAndType connectionPoint in mConnectionPoints) {
			mConnectionMap[connectionPoint.mX, connectionPoint.mY] = connectionPoint;
		}

		instantiate(null, pressPoint);
	}

	/// <summary>
	/// Cells are destroyed instead of returned to the pool. The cell grid and connection list are
	/// nulled, so the static queries need a new start before they are used again.
	/// </summary>
	public static void fireworkEnd() {
		for (int y = 0; y < GameDefine.NUM_TILE_ROW; ++y) {
			for (int x = 0; x < GameDefine.NUM_TILE_COLUMN; ++x) {
				if (mFireCells[x, y] != null) {
					Destroy(mFireCells[x, y].gameObject);

					mFireCells[x, y] = null;
				}
			}
		}

		mPressPoint = null;

		mConnectionPoints = null;

		mCellController = null;

		mFireCells = null;
	}

	/// <summary>
	/// True once every connection point has a cell; an empty list gives true.
	/// </summary>
	public static bool checkFull() {
		foreach(Game.TilePointAndType connectionPoint in mConnectionPoints) {
			if (mFireCells[connectionPoint.mX, connectionPoint.mY] == null) {
				return false;
			}
		}

		return true;
	}

	public static bool checkLevelUp() {
		return mLevelUp;
	}

	public static bool checkSuction() {
		return mSuction;
	}

	/// <summary>
	/// Tiles that never got a cell are skipped, so this is true when every spawned cell has died
	/// even if some connection points were never reached.
	/// </summary>
	public static bool checkFinish() {
		foreach(Game.TilePointAndType connectionPoint in mConnectionPoints) {
			if (mFireCells[connectionPoint.mX, connectionPoint.mY] == null) {
				continue;
			}

			if (mFireCells[connectionPoint.mX, connectionPoint.mY].mDie == false) {
				return false;
			}
		}

		return true;
	}

	public static void levelUp() {
		mLevelUp = true;
	}

	public static void suction() {
		mSuction = true;
	}

	/// <summary>
	/// Returns -1 when no cell exists. Because finished cells set their generation to -1, the
	/// result falls as the outer generations finish.
	/// </summary>
	public static int getMaxGeneration() {
		int maxGeneration = -1;
		int currentGeneration;

		foreach(Game.TilePointAndType connectionPoint in mConnectionPoints) {
			if (mFireCells[connectionPoint.mX, connectionPoint.mY] == null) {
				continue;
			}

			currentGeneration = mFireCells[connectionPoint.mX, connectionPoint.mY].getGeneration();

			if (currentGeneration > maxGeneration) {
				maxGeneration = currentGeneration;
			}
		}

		return maxGeneration;
	}

	/// <summary>
	/// Example: connected tiles to the left and below give 1 | 8 = 9.
	/// </summary>
	public static int checkDirection(int x, int y) {
		int flag = 0;

		if (map(x - 1, y, mConnectionMap) != null) {
			flag |= FireCell.DIRECTION_LEFT;
		}

		if (map(x + 1, y, mConnectionMap) != null) {
			flag |= FireCell.DIRECTION_RIGHT;
		}

		if (map(x, y - 1, mConnectionMap) != null) {
			flag |= FireCell.DIRECTION_TOP;
		}

		if (map(x, y + 1, mConnectionMap) != null) {
			flag |= FireCell.DIRECTION_BOTTOM;
		}

		return flag;
	}

	/// <summary>
	/// Returns the connected neighbours in left, right, top, bottom order.
	/// </summary>
	public static System.Collections.Generic.List<Game.TilePointAndType> checkPosition(int x, int y) {
		System.Collections.Generic.List<Game.TilePointAndType> positions = new System.Collections.Generic.List<Game.TilePointAndType>();

		if (map(x - 1, y, mConnectionMap) != null) {
			positions.Add(mConnectionMap[x - 1, y]);
		}

		if (map(x + 1, y, mConnectionMap) != null) {
			positions.Add(mConnectionMap[x + 1, y]);
		}

		if (map(x, y - 1, mConnectionMap) != null) {
			positions.Add(mConnectionMap[x, y - 1]);
		}

		if (map(x, y + 1, mConnectionMap) != null) {
			positions.Add(mConnectionMap[x, y + 1]);
		}

		return positions;
	}

	public override void Awake() {
		base.Awake();
	}

	public override void onIssue() {
		mGeneration = 0;

		mMoveMode = 0;

		mSpan = 0.0f;

		mDie = false;

		mLast = false;
	}

	public override void onRetrieve() {
		mGeneration = 0;

		mMoveMode = 0;
		
		mSpan = 0.0f;

		mLast = false;
	}

	public void setGeneration(int generation) {
		mGeneration = generation;
	}

	public int getGeneration() {
		return mGeneration;
	}

	/// <summary>
	/// Must be called before the first Update, which reads mPoint; instantiate does this on spawn.
	/// Tile types other than red, green and blue get no colour trigger.
	/// </summary>
	public void setPosition(Game.TilePointAndType point) {
		mAnimator.SetTrigger("Fire_Start");

		base.setViewPosition(PuzzleView.tilePointToViewX(point.mX), PuzzleView.tilePointToViewY(point.mY));

		if (point.mLevel == GameDefine.LV_RAINBOW) {
			mAnimator.SetTrigger("Color_Rainbow");
		} else {
			switch (point.mType) {
			case Game.Tile.Types.RED:
				mAnimator.SetTrigger("Color_Red");
				break;
			case Game.Tile.Types.GREEN:
				mAnimator.SetTrigger("Color_Green");
				break;
			case Game.Tile.Types.BLUE:
				mAnimator.SetTrigger("Color_Blue");
				break;
			}
		}

		mPoint = point;
	}

	public void setIndex(int index) {
		mIndex = index;
	}

	/// <summary>
	/// last selects the suction animation, which only the generation-1 cell uses.
	/// </summary>
	public void setFinish(bool last) {
		if (last) {
			mAnimator.SetTrigger("Fire_Suction");
		} else {
			mAnimator.SetTrigger("Fire_End");
		}
	}

	public void setArm(int directionFlag, bool isActive) {
	}

	// Update is called once per frame
	public void Update() {
		// Rainbow timeline: at 0.083 s the cell spawns its neighbours, 0.033 s later it sets a
		// combo marker, and 0.1 s after that it erases its tile if listed, plays the end
		// animation, raises both shared flags and on the next frame dies. It does not wait for
		// checkFull.
		if (mPoint.mLevel == GameDefine.LV_RAINBOW) {
			if (mMoveMode == 0) {
				mMoveMode = 1;
			}

			if (mMoveMode == 1) {
				if (mSpan >= 0.083333335f) {
					System.Collections.Generic.List<Game.TilePointAndType> connectionPoints = checkPosition(mPoint.mX, mPoint.mY);

					foreach(Game.TilePointAndType connectionPoint in connectionPoints) {
						instantiate(this, connectionPoint);
					}

					mMoveMode = 2;

					mSpanPrev = mSpan;
				}
			}

			if (mMoveMode == 2) {
				if (mSpan - mSpanPrev >= 0.033333335f) {
					ComboArea.set(mPoint);

					mMoveMode = 3;

					mSpanPrev = mSpan;
				}
			}

			if (mMoveMode == 3) {
				if (mSpan - mSpanPrev >= 0.1f) {
					if (map(mPoint.mX, mPoint.mY, mEraseMap) != null) {
						mCellController.erase(mPoint);
					}

					// Only indices whose low three bits are 1 get an absorb effect, e.g. 1, 9, 17;
					// index 9 gives 9 & 7 = 1.
					if ((mIndex & 0x7) == 0x1) {
						AbsorbEffect.instantiate(mPoint);
					}

					setFinish(false);

					levelUp();

					suction();

					mMoveMode = 4;

					mSpanPrev = mSpan;
				}
			}

			if (mMoveMode == 4) {
				mMoveMode = 5;

				mSpanPrev = mSpan;

				mDie = true;

				base.setActive(false);
			}
		} else {
		
			if (mMoveMode == 0) {
				mMoveMode = 1;
			}
		
			if (mMoveMode == 1) {
				if (mSpan >= 0.033333335f) {
					System.Collections.Generic.List<Game.TilePointAndType> connectionPoints = checkPosition(mPoint.mX, mPoint.mY);

					foreach(Game.TilePointAndType connectionPoint in connectionPoints) {
						instantiate(this, connectionPoint);
					}

					mMoveMode = 2;

					mSpanPrev = mSpan;
				}
			}
		
			if (mMoveMode == 2) {
				// Waits until every connection point has a cell, so no cell finishes while the
				// fire is still spreading.
				if (checkFull()) {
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
				// Only the highest live generation finishes at a time. With generations 1 to 3,
				// the generation-3 cells go first; once they reach state 5 and set their
				// generation to -1, generation 2 becomes the maximum, so the fire finishes from
				// the outside in toward the pressed tile.
				if (mGeneration == getMaxGeneration()) {
					// The pressed-tile cell plays suction and is marked last so it stays visible
					// in state 6; generation-2 cells raise the level-up flag.
					if (mGeneration == 1) {
						setFinish(true);

						suction();

						mLast = true;
					} else if (mGeneration == 2) {					
						setFinish(false);

						levelUp();
					} else {
						setFinish(false);
					}

					if (map(mPoint.mX, mPoint.mY, mEraseMap) != null) {
						mCellController.erase(mPoint);

						AbsorbEffect.instantiate(mPoint);
					}
		
					if (mComboMode) {
						ComboArea.set(mPoint);
					}
		
					mMoveMode = 5;
		
					mSpanPrev = mSpan;
				}
			}
		
			if (mMoveMode == 5) {
				if (mSpan - mSpanPrev >= 0.06666667f) {
					// Drops this cell out of getMaxGeneration so the next inner generation can
					// finish.
					mGeneration = -1;
		
					mMoveMode = 6;

					mSpanPrev = mSpan;

					// Cells other than the last die here; the last one waits a further 0.267 s in
					// state 6.
					if (mLast == false) {
						mDie = true;

						base.setActive(false);
					}
				}
			}
		
			if (mMoveMode == 6) {
				if (mSpan - mSpanPrev >= 0.26666668f) {
					mMoveMode = 7;
		
					mSpanPrev = mSpan;

					mDie = true;
		
					base.setActive(false);
				}
			}
		}
		
		// Time is added after the checks, so a single frame can pass through several states that
		// need no wait, such as 0 to 1.
		mSpan += UnityEngine.Time.deltaTime;
	}
}
