using System.Collections.Generic;
using Game;
using Xunit;

// The refill after a drop: the new tiles fill exactly the gaps the drop left at the top of each column, at level 1
// in the three colours; a skill's refill mode forces one colour. (Without a fixed puzzle the colours are drawn; the
// fixed puzzle's drop columns are asserted in ContinueJobTests. Combo time, the enemy's turn counter, win and loss
// live in the scene's managers and are asserted through the player: ContinueJobTests, TwoEnemyRoundJobTests.)
[Collection("engine")]
public class BattleRuleTests
{
	const int R = 0, G = 1, B = 2;

	static TileController Board()
	{
		// a red chain of four over columns 2 and 3; no other red touches it
		int[,] rows = {
			{ G, B, G, B, G, B, G },
			{ B, G, B, G, B, G, B },
			{ G, B, G, B, G, B, G },
			{ B, G, B, R, B, G, B },
			{ G, B, G, R, G, B, G },
			{ B, G, R, R, B, G, B },
		};
		var colors = new List<object>();
		var levels = new List<object>();
		for (int y = 0; y < TileController.HEIGHT; y++)
			for (int x = 0; x < TileController.WIDTH; x++) { colors.Add((long)rows[y, x]); levels.Add(1L); }
		var board = new TileController();
		board.initialize(colors, levels);
		return board;
	}

	// Erases the chain at (2, 5), lets the tiles fall and returns the refill the board draws in the given mode.
	static List<TilePointAndType> EraseDropAndRefill(TileController board, int skillMode)
	{
		List<TilePointAndType> chain = board.checkConnection(2, 5);
		Assert.Equal(4, chain.Count);
		board.erase(chain);
		board.drop(board.checkDrop());
		return board.checkGenerate(skillMode);
	}

	[Fact]
	public void RefillFillsTheGapsAtTheTopOfEachColumn()
	{
		TileController board = Board();
		List<TilePointAndType> refill = EraseDropAndRefill(board, 0);

		// one new tile in column 2, three in column 3, at the top; none elsewhere
		var at = new HashSet<(int, int)>();
		foreach (TilePointAndType t in refill)
		{
			at.Add((t.mX, t.mY));
			Assert.InRange((int)t.mType, R, B);
			Assert.Equal(1, t.mLevel);
		}
		Assert.Equal(new HashSet<(int, int)> { (2, 0), (3, 0), (3, 1), (3, 2) }, at);
		Assert.Equal(4, refill.Count);

		// generated, the board is full again: the new tiles where the refill put them, the fallen ones below
		board.generate(refill);
		for (int y = 0; y < TileController.HEIGHT; y++)
			for (int x = 0; x < TileController.WIDTH; x++) Assert.False(board.isEmpty(x, y));
		foreach (TilePointAndType t in refill) Assert.Equal(t.mType, board.getTileType(t.mX, t.mY));
		Assert.Equal(Tile.Types.BLUE, board.getTileType(3, 3));	// column 3's top three (B G B) fell three
		Assert.Equal(Tile.Types.GREEN, board.getTileType(3, 4));
		Assert.Equal(Tile.Types.BLUE, board.getTileType(3, 5));
		Assert.Equal(Tile.Types.GREEN, board.getTileType(2, 5));	// column 2's fell one

		// a skill's refill mode forces the colour: 3 red, 4 blue, 5 green
		var forced = new Dictionary<int, Tile.Types> { { 3, Tile.Types.RED }, { 4, Tile.Types.BLUE }, { 5, Tile.Types.GREEN } };
		foreach (var mode in forced)
			foreach (TilePointAndType t in EraseDropAndRefill(Board(), mode.Key)) Assert.Equal(mode.Value, t.mType);
	}
}
