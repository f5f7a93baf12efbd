/*
 * Keeps the on-screen grid of spirit cells in step with the tile model and plays their animations.
 * The grid is a 7-column by 6-row array indexed [x, y]. initialize must run first: it issues a
 * cell and a mask for every slot from the prefab pool, styles each cell from TileController, and
 * issues one hint marker. Later calls take tile points and set each cell's move target or
 * animation; the sorting calls rebuild the array so cells stay keyed by their new slots. Erased
 * slots become null and are refilled by generate, staggered by the per-column delays that
 * initDelay resets and maxDelay reports.
 */
using UnityEngine;
using System.Collections.Generic;
using Game;

public partial class CellController {
	Cell[,] mCells;
	CellMask[,] mCellMasks;
	TileController mTileController;
	public CellController(TileController tileController) {
		mTileController = tileController;
	}

	public void initialize() {
		mCells = new Cell[7, 6];
		mCellMasks = new CellMask[7, 6];
		mDelays = new float[7];
		for(int y=0; y<6; ++y) {
			for(int x=0; x<7; ++x) {
				Cell cell = PuzzleResources.issuePrefab(PuzzleResources.PREFAB.SPIRIT_CELL) as Cell;
				cell.setStandbyAnimation(mTileController.getTileType(x, y), mTileController.getTileLevel(x, y));
				cell.setViewPosition(PuzzleView.tilePointToViewX(x), PuzzleView.tilePointToViewY(y));
				cell.setMoveTarget(x, y);
				mCells[x, y] = cell;

				CellMask cellMask = PuzzleResources.issuePrefab(PuzzleResources.PREFAB.SPIRIT_MASK) as CellMask;
				cellMask.setViewPosition(cell.getViewPosition());
				mCellMasks[x, y] = cellMask;
			}
		}
		mHint = PuzzleResources.issuePrefab(PuzzleResources.PREFAB.HINT) as Hint;
		mHint.setViewPosition(0f, 0f);
	}
	/// <summary>
	/// Returns the cell to the pool and leaves the slot null, so the methods that check for null
	/// skip it afterwards. Erasing an already empty slot does nothing.
	/// </summary>
	public void erase(TilePointAndType tilePoint) {
		int x = tilePoint.mX;
		int y = tilePoint.mY;
		if(mCells[x, y] == null) {
			return;
		}
		PrefabPoolManager.instance.retrieve(mCells[x, y], true);
		mCells[x, y] = null;
	}
	public void erase(List<TilePointAndType> tilePoints) {
		foreach(TilePointAndType tilePoint in tilePoints) {
			erase(tilePoint);
		}
	}
	/// <summary>
	/// Sends each cell off the board without changing mCells. A vertical break moves it six rows
	/// down (y+6); otherwise it moves seven columns left (x-7).
	/// </summary>
	public void breaking(List<TilePointAndType> tilePoints, bool vertical, int moveMode = 4) {
		foreach(TilePointAndType tilePoint in tilePoints) {
			int x = tilePoint.mX;
			int y = tilePoint.mY;
			if(mCells[x, y] == null) {
				continue;
			}
			if(vertical) {
				mCells[x, y].setMoveTarget(x, y+6);
			} else {
				mCells[x, y].setMoveTarget(x-7, y);
			}
			mCells[x, y].setMoveStart(moveMode, 0f);
		}
	}
	public void shuffle(List<TilePointPair> tilePoints) {
		drop(tilePoints, 2);
	}
	/// <summary>
	/// Each pair holds the new slot in mA and the old slot in mB. Filling a fresh array avoids
	/// overwriting cells that have not been read yet. Any slot not named as a new slot is left
	/// null.
	/// </summary>
	public void sorting(List<TilePointPair> tilePoints) {
		Cell[,] newCells = new Cell[7, 6];
		foreach(TilePointPair tilePoint in tilePoints) {
			int newX = tilePoint.mA.mX;
			int newY = tilePoint.mA.mY;
			int oldX = tilePoint.mB.mX;
			int oldY = tilePoint.mB.mY;
			mCells[oldX, oldY].setMoveTarget(newX, newY);
			mCells[oldX, oldY].setMoveStart(2, 0f);
			newCells[newX, newY] = mCells[oldX, oldY];
		}
		mCells = newCells;
	}
	/// <summary>
	/// Works like sorting, but min and max come from the first and last pairs only. Columns left of
	/// min and right of max keep their old cells. Example: pairs spanning new x 2 to 4 leave
	/// columns 0, 1, 5 and 6 untouched.
	/// </summary>
	public void sortingPart(List<TilePointPair> tilePoints) {
		Cell[,] newCells = new Cell[7, 6];
		Cell[,] oldCells = mCells;
		int min = tilePoints[0].mA.mX;
		int max = tilePoints[tilePoints.Count - 1].mA.mX;
		foreach(TilePointPair tilePoint in tilePoints) {
			int newX = tilePoint.mA.mX;
			int newY = tilePoint.mA.mY;
			int oldX = tilePoint.mB.mX;
			int oldY = tilePoint.mB.mY;
			mCells[oldX, oldY].setMoveTarget(newX, newY);
			mCells[oldX, oldY].setMoveStart(2, 0f);
			newCells[newX, newY] = mCells[oldX, oldY];
		}
		mCells = newCells;
		for(int y=0; y<6; ++y) {
			for(int x=0; x<min; ++x) {
				mCells[x, y] = oldCells[x, y];
			}
		}
		for(int y=0; y<6; ++y) {
			for(int x=max+1; x<7; ++x) {
				mCells[x, y] = oldCells[x, y];
			}
		}
	}
	public void levelUp(List<TilePointAndType> tilePoints) {
		foreach(TilePointAndType tilePoint in tilePoints) {
			int x = tilePoint.mX;
			int y = tilePoint.mY;
			if(mCells[x, y] == null) {
				continue;
			}
			mCells[x, y].setLevelUpAnimation(tilePoint.mType, tilePoint.mLevel);
		}
	}
	public void typeChange(TilePointAndType tilePoint, Tile.Types destType) {
		int x = tilePoint.mX;
		int y = tilePoint.mY;
		if(mCells[x, y] == null) {
			return;
		}
		mCells[x, y].setColorChangeAnimation(tilePoint.mType, destType, tilePoint.mLevel);
	}
	/// <summary>
	/// Each cell animates from its tile's level to that level plus subLevel.
	/// </summary>
	public void levelChange(List<TilePointAndType> tilePoints, int subLevel) {
		foreach(TilePointAndType tilePoint in tilePoints) {
			int x = tilePoint.mX;
			int y = tilePoint.mY;
			if(mCells[x, y] == null) {
				continue;
			}
			mCells[x, y].setLevelChangeAnimation(tilePoint.mType, tilePoint.mLevel, tilePoint.mLevel + subLevel);
		}
	}
	/// <summary>
	/// Pulls every listed cell toward the center tile in mode 3. All of them are passed the same
	/// value: the farthest view-space distance from the center.
	/// </summary>
	public void draw(TilePointAndType centerPoint, List<TilePointAndType> tilePoints) {
		float distance = calcMaxDistance(centerPoint, tilePoints);
		foreach(TilePointAndType tilePoint in tilePoints) {
			int x = tilePoint.mX;
			int y = tilePoint.mY;
			if(mCells[x, y] == null) {
				continue;
			}
			mCells[x, y].setMoveTarget(centerPoint.mX, centerPoint.mY);
			mCells[x, y].setMoveStart(3, distance);
		}
	}
	public void press(TilePointAndType centerPoint) {
		mCells[centerPoint.mX, centerPoint.mY].setPressAnimation(centerPoint.mType, centerPoint.mLevel);
	}
	public void drawAnimation(List<TilePointAndType> tilePoints) {
		foreach(TilePointAndType tilePoint in tilePoints) {
			int x = tilePoint.mX;
			int y = tilePoint.mY;
			if(mCells[x, y] == null) {
				continue;
			}
			mCells[x, y].setDrawAnimation(tilePoint.mType, tilePoint.mLevel);
		}
	}
	public void swap(List<TilePointPair> tilePoints) {
		drop(tilePoints, 2);
	}
	/// <summary>
	/// A null point hides the single hint marker; any other point moves the marker over that tile
	/// and shows it.
	/// </summary>
	public void hint(TilePointAndType tilePoint) {
		if(tilePoint != null) {
			mHint.setViewPosition(PuzzleView.tilePointToView(tilePoint.mX, tilePoint.mY));
			mHint.setActive(true);
		} else {
			mHint.setActive(false);
		}
	}
	/// <summary>
	/// Hides all 42 masks first, then shows only the listed ones; a null list leaves every mask
	/// hidden.
	/// </summary>
	public void mask(List<TilePointAndType> tilePoints) {
		for(int y=0; y<6; ++y) {
			for(int x=0; x<7; ++x) {
				mCellMasks[x, y].setActive(false);
			}
		}
		if(tilePoints != null) {
			foreach(TilePointAndType tilePoint in tilePoints) {
				mCellMasks[tilePoint.mX, tilePoint.mY].setActive(true);
			}
		}
	}
	/// <summary>
	/// Returns the spawn height for a new cell in column x. It takes the highest view y among the
	/// column's cells, starting from row 0's view y, and adds one cell height of 90. Example: row 0
	/// is at -69, so with no higher cell the new cell starts at 21.
	/// </summary>
	public float calcGeneratePositionY(int x) {
		Vector3 position;
		float maxY = PuzzleView.tilePointToViewY(0);
		float y = maxY;
		for(int i=0; i<6; ++i) {
			if(mCells[x, i] == null) {
				continue;
			}
			position = mCells[x, i].getViewPosition();
			if(position.y >= y) {
				y = position.y;
			}
		}
		return y + 90f;
	}
	/// <summary>
	/// Each new cell starts above its column and falls to its slot in mode 1 after its column's
	/// running delay. That delay grows by 0.05 per cell, so cells in the same column arrive one
	/// after another. Rendering starts off.
	/// </summary>
	public void generate(List<TilePointAndType> tilePoints) {
		foreach(TilePointAndType tilePoint in tilePoints) {
			int x = tilePoint.mX;
			int y = tilePoint.mY;
			mCells[x, y] = PuzzleResources.issuePrefab(PuzzleResources.PREFAB.SPIRIT_CELL) as Cell;
			mCells[x, y].setStandbyAnimation(tilePoint.mType, tilePoint.mLevel);
			mCells[x, y].setViewPosition(PuzzleView.tilePointToViewX(x), calcGeneratePositionY(x));
			mCells[x, y].setMoveTarget(x, y);
			mCells[x, y].setMoveStart(1, mDelays[x]);
			mCells[x, y].renderEnable(false);
			mDelays[x] += 0.05f;
		}
	}

	public Cell getCell(int x, int y) {
		return mCells[x, y];
	}

	public Hint getHint()
	{
		return mHint;
	}

	float[] mDelays;
	Hint mHint;
	/// <summary>
	/// Resets the per-column spawn delays, so a new batch of generate calls starts staggering from
	/// zero.
	/// </summary>
	public void initDelay() {
		for(int i=0; i<7; ++i) {
			mDelays[i] = 0f;
		}
	}
	/// <summary>
	/// Returns the largest per-column delay, which is the start delay of the slowest column's next
	/// spawn.
	/// </summary>
	public float maxDelay() {
		float delay = 0f;
		for(int i=0; i<7; ++i) {
			delay = Mathf.Max(delay, mDelays[i]);
		}
		return delay;
	}
	/// <summary>
	/// Measures distances in the view plane with z zeroed; an empty list gives 0.
	/// </summary>
	float calcMaxDistance(TilePointAndType centerPoint, List<TilePointAndType> tilePoints) {
		float distance = 0f;
		Vector3 position0 = PuzzleView.tilePointToView(centerPoint.mX, centerPoint.mY);
		position0.z = 0f;

		foreach(TilePointAndType tilePoint in tilePoints) {
			Vector3 position1 = PuzzleView.tilePointToView(tilePoint.mX, tilePoint.mY);
			position1.z = 0f;
			float distance0 = (position1 - position0).magnitude;
			if(distance < distance0) {
				distance = distance0;
			}
		}
		return distance;
	}

	/// <summary>
	/// Reads every slot without a null check, so all 42 slots must hold a cell. Returns false at
	/// the first cell that is not staying.
	/// </summary>
	public bool checkAllStay() {
		for(int y=0; y<6; ++y) {
			for(int x=0; x<7; ++x) {
				if(!mCells[x, y].isStay()) {
					return false;
				}
			}
		}
		return true;
	}
}
