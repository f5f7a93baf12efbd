using System.Collections.Generic;
using Game;

public partial class CellController {
	/// <summary>
	/// The same exchange as TileController.drop, over the cells: the two slots of each pair swap
	/// their cells, in list order (a null slot is an erased cell). Then every cell that took part
	/// moves from where it is shown to its new slot. A drop (mode 1) starts after its column's
	/// current delay, the delay that generate goes on to use for the new cells; other modes start
	/// at once.
	/// </summary>
	public void drop(List<TilePointPair> tilePoints, int moveMode) {
		foreach(TilePointPair tilePoint in tilePoints) {
			int xA = tilePoint.mA.mX;
			int yA = tilePoint.mA.mY;
			int xB = tilePoint.mB.mX;
			int yB = tilePoint.mB.mY;

			Cell cell = mCells[xA, yA];
			mCells[xA, yA] = mCells[xB, yB];
			mCells[xB, yB] = cell;
		}

		// A slot can stand in several pairs, so each cell is started once, at its final slot.
		List<Cell> movedCells = new List<Cell>();
		foreach(TilePointPair tilePoint in tilePoints) {
			startMove(tilePoint.mA, moveMode, movedCells);
			startMove(tilePoint.mB, moveMode, movedCells);
		}
	}

	void startMove(TilePoint point, int moveMode, List<Cell> movedCells) {
		Cell cell = mCells[point.mX, point.mY];
		if(cell == null || movedCells.Contains(cell)) {
			return;
		}
		movedCells.Add(cell);

		cell.setMoveTarget(point.mX, point.mY);
		cell.setMoveStart(moveMode, (moveMode == Cell.MOVEMODE_DROP) ? mDelays[point.mX] : 0f);
	}
}
