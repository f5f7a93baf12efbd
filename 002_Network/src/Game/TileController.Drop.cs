using System.Collections.Generic;

namespace Game {
	public partial class TileController{

		/// <summary>
		/// Gravity moves. Row HEIGHT-1 is the bottom. For each column, left to right, the tiles are
		/// taken bottom-up and each one that has an empty cell below it gets a pair from its cell (mA)
		/// to the lowest empty cell of the column (mB). Exchanging the pairs in list order (drop) lands
		/// every tile with the empty cells left at the top, where checkGenerate fills them.
		/// </summary>
		public List<TilePointPair> checkDrop(){
			List<TilePointPair> tilePointPairs = new List<TilePointPair>();

			for(int x=0; x<WIDTH; ++x){
				// The lowest cell not yet holding a landed tile.
				int landingY = HEIGHT-1;
				for(int y=HEIGHT-1; 0<=y; --y){
					if(mTiles[x,y].isEmpty()){
						continue;
					}
					if(y != landingY){
						tilePointPairs.Add( new TilePointPair(mTilePointBuffer[x, y], mTilePointBuffer[x, landingY]) );
					}
					landingY--;
				}
			}

			return tilePointPairs;
		}

		/// <summary>
		/// Exchanges the tiles at the two points of each pair, in list order. With an empty cell on one
		/// side this is a fall; shuffle and swap use it for full exchanges.
		/// </summary>
		public void drop(List<TilePointPair> tilePoints){
			foreach(TilePointPair point in tilePoints){
				int xA = point.mA.mX;
				int yA = point.mA.mY;

				int xB = point.mB.mX;
				int yB = point.mB.mY;

				Tile tile = mTiles[xA, yA];
				mTiles[xA, yA] = mTiles[xB, yB];
				mTiles[xB, yB] = tile;
			}
		}
	}
}
