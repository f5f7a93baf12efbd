using System.Collections.Generic;
using Game;
using Xunit;

// The board rules: a chain is the connected tiles of one colour and level; erased tiles leave gaps that the tiles above fall into.
public class TileControllerTests
{
	const int R = 0, G = 1, B = 2;

	internal static TileController Board(int[,] rows)
	{
		var colors = new List<object>();
		var levels = new List<object>();
		for (int y = 0; y < TileController.HEIGHT; y++)
			for (int x = 0; x < TileController.WIDTH; x++) { colors.Add((long)rows[y, x]); levels.Add(1L); }
		var board = new TileController();
		board.initialize(colors, levels);
		return board;
	}

	[Fact]
	public void ErasedChainLetsTheTilesAboveFall()
	{
		var board = Board(new int[,] {
			{ G, B, G, B, G, B, G },
			{ B, G, B, G, B, G, B },
			{ G, B, G, B, G, B, G },
			{ B, G, B, G, B, G, B },
			{ R, B, G, B, G, B, G },
			{ R, R, B, G, B, G, B },
		});

		List<TilePointAndType> chain = board.checkConnection(0, 5);
		Assert.Equal(3, chain.Count);

		board.erase(chain);
		board.drop(board.checkDrop());

		// column 0 fell two cells, column 1 one; the gaps are at the top
		Assert.True(board.isEmpty(0, 0) && board.isEmpty(0, 1) && board.isEmpty(1, 0));
		Assert.Equal(Tile.Types.GREEN, board.getTileType(0, 2));
		Assert.Equal(Tile.Types.BLUE, board.getTileType(0, 5));
		Assert.Equal(Tile.Types.BLUE, board.getTileType(1, 5));
		Assert.Equal(Tile.Types.BLUE, board.getTileType(1, 1));
		Assert.False(board.isEmpty(2, 0));
		Assert.Equal(3, board.checkGenerate(0).Count);
	}
}
