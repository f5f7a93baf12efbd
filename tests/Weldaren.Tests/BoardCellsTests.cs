using System.Collections.Generic;
using Game;
using UnityEngine;
using Xunit;

// The board's cells follow its tiles: after the same drop pairs go to the tiles and the cells, each tile's cell stands, and moves to, the tile's slot.
[Collection("engine")]
public class BoardCellsTests
{
	static void LoadPool<T>(string name, int amount) where T : Component
	{
		// the puzzle's prefab: its view component, with the animator the cell plays
		var prefab = new GameObject(name);
		prefab.SetActive(false);
		prefab.AddComponent<Animator>();
		prefab.AddComponent<T>();
		PrefabPoolManager.instance.load(prefab, amount);
	}

	[Fact]
	public void DroppedCellsStandWhereTheirTilesFell()
	{
		// a red chain at the bottom left; the tiles above it differ in colour or level within each column
		string[] rows = {
			"G1 B1 G1 B1 G1 B1 G1",
			"B1 G1 B1 G1 B1 G1 B1",
			"G2 B2 G1 B1 G1 B1 G1",
			"B2 G2 B1 G1 B1 G1 B1",
			"R1 R2 G1 B1 G1 B1 G1",
			"R1 R1 B1 G1 B1 G1 B1",
		};
		var colors = new List<object>();
		var levels = new List<object>();
		foreach (string row in rows)
			foreach (string t in row.Split(' ')) { colors.Add((long)"RGB".IndexOf(t[0])); levels.Add((long)(t[1] - '0')); }
		var board = new TileController();
		board.initialize(colors, levels);
		LoadPool<Cell>("SpiritCell", 42);
		LoadPool<CellMask>("SpiritMask", 42);
		LoadPool<Hint>("Hint", 1);
		var cells = new CellController(board);
		cells.initialize();

		List<TilePointAndType> chain = board.checkConnection(0, 5);
		Assert.Equal(3, chain.Count);
		board.erase(chain);
		cells.erase(chain);
		var shown = new Dictionary<Cell, TilePointAndType>();
		for (int y = 0; y < TileController.HEIGHT; y++)
			for (int x = 0; x < TileController.WIDTH; x++)
				if (cells.getCell(x, y) != null) shown[cells.getCell(x, y)] = board.getTilePointAndType(x, y);

		cells.initDelay();
		List<TilePointPair> pairs = board.checkDrop();
		board.drop(pairs);
		cells.drop(pairs, Cell.MOVEMODE_DROP);

		for (int y = 0; y < TileController.HEIGHT; y++)
			for (int x = 0; x < TileController.WIDTH; x++)
			{
				Cell cell = cells.getCell(x, y);
				if (board.isEmpty(x, y)) { Assert.Null(cell); continue; }
				Assert.NotNull(cell);
				Assert.Equal(board.getTileType(x, y), shown[cell].mType);
				Assert.Equal(board.getTileLevel(x, y), shown[cell].mLevel);
				Assert.Equal(new TilePoint(x, y), cell.getTilePoint());
			}
	}
}
