/*
 * Holds a 7 by 6 puzzle board as a grid of Tile objects indexed [x, y], and answers the queries
 * and applies the edits that game actions need. A board is set up from fixed colour and level
 * lists from NetworkTask<Mission>, or at random with mode-specific tweaks, then reshuffled until
 * some unmasked tile has a match. The check methods read the board and return lists of
 * TilePointAndType or TilePointPair, and they leave the tiles unchanged. The caller then passes
 * those lists to mutators such as erase, generate, levelUp, sorting, sortingPart, shuffle or swap
 * to apply them. An initialize overload must run first, because it creates the tiles and the
 * cached TilePoint objects that the check methods reuse. Refill tiles draw on per-column counters
 * that initialize resets, and checkConnection reuses a shared mark grid and branch stack.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Tools;
using Network;
using UnityEngine;
using System.Linq;

namespace Game {
	public partial class TileController{
		
		/// <summary>
		/// WIDTH and HEIGHT fix the board at 7 columns by 6 rows, 42 cells; the hard-coded index
		/// lists in checkLine assume exactly these sizes.
		/// </summary>
		public const int WIDTH = 7;
		public const int HEIGHT = 6;
		
		/// <summary>
		/// Indexed [x, y] with x as column and y as row; entries stay null until an initialize
		/// overload fills them.
		/// </summary>
		private Tile[,] mTiles;
		/// <summary>
		/// Holds one TilePoint per cell, created in initialize; the check methods put these same
		/// objects into their point and pair lists rather than allocating new ones.
		/// </summary>
		private TilePoint[,] mTilePointBuffer;
		/// <summary>
		/// Scratch state for checkConnection only: visited marks, plus a stack of cells where the
		/// walk had more than one way to go; both are reset at the start of each search.
		/// </summary>
		private bool[,] mCheckMark;
		private Stack<TilePoint> mDivergePoint;

		private int mPuzzleMode;
		/// <summary>
		/// Per-column count of refill tiles already requested, used as the index into the fixed
		/// drop sequence; either initialize resets it to zero.
		/// </summary>
		private int[] mGenerateIndex;
		private bool mIsFixedPuzzle;
		/// <summary>
		/// Cells skipped by checkHint and isNecessaryShuffle; starts as an empty list and is
		/// replaced wholesale by mask.
		/// </summary>
		private List<TilePointAndType> mMaskPoints;

		/// <summary>
		/// Chances on a base of 100000 used by generateOneTile: the rainbow value can lift random
		/// drops to level 3, and mColorRatios holds one value per colour index 0 to 2.
		/// </summary>
		private long mRainbowSpiritRatio;
		private long[] mColorRatios;

		/// <summary>
		/// A row or column index paired with its score, used only to order lines in
		/// checkLineSorted.
		/// </summary>
		private struct PositionAndPoint{
			public int position;
			public int point;
			
			public PositionAndPoint(int pos, int pnt){
				position = pos;
				point = pnt;
			}
		}

		/// <summary>
		/// Allocates storage only; tiles and cached points come from initialize, which must run
		/// before any query.
		/// </summary>
		public TileController(){
			mTiles = new Tile[WIDTH, HEIGHT];
			mTilePointBuffer = new TilePoint[WIDTH, HEIGHT];
			mCheckMark = new bool[WIDTH, HEIGHT];
			mDivergePoint = new Stack<TilePoint>();
			mGenerateIndex = new int[WIDTH];
			mMaskPoints = new List<TilePointAndType>();
			mColorRatios = new long[3];
		}	

		/// <summary>
		/// Fixed data from Mission takes precedence: when both lists exist, the other overload
		/// runs, which stores mode 0 and skips the reshuffle loop.
		/// </summary>
		public void initialize(int puzzleMode){
			mPuzzleMode = puzzleMode;
			mIsFixedPuzzle = false;
			
			if(NetworkTask<Mission>.instance.getFixedPuzzleColors() != null && NetworkTask<Mission>.instance.getFixedPuzzleLevels() != null){
				initialize(NetworkTask<Mission>.instance.getFixedPuzzleColors(), NetworkTask<Mission>.instance.getFixedPuzzleLevels());
				return;
			}

			// Random.Range with int bounds excludes the upper bound, so each tile starts as type
			// 0, 1 or 2 at level 1.
			for(int y=0; y<HEIGHT; ++y){
				for(int x=0; x<WIDTH; ++x){
					mTiles[x,y] = new Tile();
					mTiles[x,y].setType( (Tile.Types)UnityEngine.Random.Range(0, 3) );
					mTiles[x,y].setLevel( 1 );
					mTiles[x,y].setOptional( 0 );
					mTilePointBuffer[x,y] = new TilePoint(x, y);
					mGenerateIndex[x] = 0;
				}
			}
			
			switch(puzzleMode){
			case 0:
				break;
			case 1:
				// lastX lies in 1..5 and lastY in 1..4, one cell in from every edge, so any of the
				// four neighbour offsets stays on the board; the result is an adjacent pair of one
				// colour at level 3.
				int lastX = UnityEngine.Random.Range(1, WIDTH-1);
				int lastY = UnityEngine.Random.Range(1, HEIGHT-1);
				Tile.Types type = (Tile.Types)UnityEngine.Random.Range(0, 3);
				int beforeX = lastX;
				int beforeY = lastY;
				
				switch(UnityEngine.Random.Range(0, 4)){
				case 0:	beforeX++;			break;
				case 1:	beforeY++;			break;
				case 2:	beforeX--;			break;
				case 3:	beforeY--;			break;
				}
				mTiles[lastX, lastY].setType(type);
				mTiles[beforeX, beforeY].setType(type);
				mTiles[lastX, lastY].setLevel(3);
				mTiles[beforeX, beforeY].setLevel(3);
				break;
			case 2:
				// Two distinct random cells become level 3, since checkRandom shuffles all 42
				// cells before taking from the front.
				List<TilePointAndType> visibleJewel = checkRandom(2);
				foreach(TilePointAndType point in visibleJewel){
					mTiles[point.mX, point.mY].setLevel(3);
				}
				break;
			case 3:
				// Every tile of one randomly chosen colour becomes level 2.
				Tile.Types lv5Type = (Tile.Types)UnityEngine.Random.Range(0, 3);
				for(int y=0; y<HEIGHT; ++y){
					for(int x=0; x<WIDTH; ++x){
						if(mTiles[x,y].mType != lv5Type){
							continue;
						}
						mTiles[x,y].setLevel(2);
					}
				}
				break;
			case 4:
				// Removes the chosen colour from the list and recolours each of its tiles to one
				// of the two others, so that colour is absent from the starting board.
				List<Tile.Types> types = new List<Tile.Types>{Tile.Types.BLUE, Tile.Types.GREEN, Tile.Types.RED};
				Tile.Types changeBeforeType = (Tile.Types)UnityEngine.Random.Range(0, 3);
				types.Remove(changeBeforeType);
				for(int y=0; y<HEIGHT; ++y){
					for(int x=0; x<WIDTH; ++x){
						if(mTiles[x,y].mType != changeBeforeType){
							continue;
						}
						mTiles[x,y].setType( types[UnityEngine.Random.Range(0, 2)] );
					}
				}
				break;
			case 8:
				// The top and bottom rows get colours cycling 0,1,2,0,1,2,0 at level 2.
				for(int i=0; i<WIDTH; ++i){
					int type2 = i % 3;
					mTiles[i, 0].setType( (Tile.Types)type2 );
					mTiles[i, 0].setLevel(2);
				}
				for(int i=0; i<WIDTH; ++i){
					int type3 = i % 3;
					mTiles[i, HEIGHT-1 ].setType( (Tile.Types)type3 );
					mTiles[i, HEIGHT-1].setLevel(2);
				}
				break;
			case 11:
				// lv2_3 is the colour sought next. The row-major scan raises the first colour-0
				// tile to level 2, then the first colour-1 tile after it, then colour 2; if a
				// colour is not found, the chain stops there. checkSort then regroups the board by
				// colour.
				int lv2_3 = 0;
				for(int y=0; y<HEIGHT; ++y){
					for(int x=0; x<WIDTH; ++x){
						if((int)mTiles[x,y].mType == lv2_3 && lv2_3 < 3 ){
							mTiles[x,y].setLevel(2);
							lv2_3++;
							continue;
						}
					}
				}
				sorting( checkSort(true) );
				break;
			case 14:
				// Ten distinct random cells become level 2.
				List<TilePointAndType> visibleLv2 = checkRandom(10);
				foreach(TilePointAndType point in visibleLv2){
					mTiles[point.mX, point.mY].setLevel(2);
				}
				break;
			case 15:
				mTiles[0, 0].setLevel(3);
				mTiles[WIDTH-1, 0].setLevel(3);
				mTiles[0, HEIGHT-1].setLevel(3);
				mTiles[WIDTH-1, HEIGHT-1].setLevel(3);
				break;
			case 16:
				// Fills the board with one colour and puts a level-3 tile at (3,3).
				Tile.Types colType3 = (Tile.Types)UnityEngine.Random.Range(0, 3);
				for(int y=0; y<HEIGHT; ++y){
					for(int x=0; x<WIDTH; ++x){
						mTiles[x,y].setType(colType3);
					}
				}
				mTiles[3,3].setLevel(3);
				break;
			}
			// Repeats random shuffles until at least one unmasked tile is a special type or has a
			// matching neighbour, so the opening board has a move.
			while( isNecessaryShuffle() ){
				shuffle( checkShuffle() );
			}
		}
		
		/// <summary>
		/// Needs at least 42 entries in row-major order, index = y*WIDTH + x, so (2,1) reads entry
		/// 9. Each entry must be a boxed long, because the cast unboxes to long before narrowing to
		/// int.
		/// </summary>
		public void initialize(IList colors, IList levels){
			int index = 0;
			mPuzzleMode = 0;
			mIsFixedPuzzle = true;
			
			for(int y=0; y<HEIGHT; ++y){
				for(int x=0; x<WIDTH; ++x){
					mTiles[x,y] = new Tile();
					mTiles[x,y].setType( (Tile.Types)(int)(long)colors[index] );
					mTiles[x,y].setLevel( (int)(long)levels[index] );
					mTiles[x,y].setOptional( 0 );
					mTilePointBuffer[x,y] = new TilePoint(x, y);
					mGenerateIndex[x] = 0;
					index++;
				}
			}
		}

		/// <summary>
		/// Builds type, level and optional for one refill tile in column x as a dictionary of ints
		/// keyed by name; it changes no tile, only the column's counter.
		/// </summary>
		public IDictionary generateOneTile(int x, int puzzleMode, int skillMode){
			IDictionary prm = new Dictionary<string, int>();
			
			//玉色決定
			Tile.Types type = NetworkTask<Mission>.instance.generateFixedPuzzleDropColor(x, mGenerateIndex[x]);
			
			//玉レベル決定
			int level = NetworkTask<Mission>.instance.generateFixedPuzzleDropLevel(x, mGenerateIndex[x]);
			mGenerateIndex[x]++;	//MEMO:降ってくることを決定したので、処理とかカスってでもそのインデックスは使われたことにしておく
			// A fixed level of -1 means the slot has no fixed level. Mode 9 then gives level 3 on
			// a 1 in 50 draw, mode 18 gives level 2 on a 1 in 25 draw, and other modes give 1. A
			// positive rainbow ratio can then override any of these to 3.
			if(level == -1){
				if(puzzleMode == 9){
					prm["level"] = UnityEngine.Random.Range(0, 50) == 0 ? 3 : 1;
				}else if(puzzleMode == 18){
					prm["level"] = UnityEngine.Random.Range(0, 25) == 0 ? 2 : 1;
				}else{
					prm["level"] = 1;
				}
				
				if(0 < mRainbowSpiritRatio){
					prm["level"] = Misc.ratio(mRainbowSpiritRatio, 100000) ? 3 : prm["level"];
				}
			}else{
				prm["level"] = level;
			}
			
			// A fixed colour of EMPTY means the slot has no fixed colour. Skill modes 3, 4 and 5
			// force colours 0, 2 and 1; otherwise the colour ratios are used when any is positive,
			// else a uniform pick.
			if(type == Tile.Types.EMPTY){
				bool isColorRatio = false;
				foreach(long ratio in mColorRatios){
					if(ratio <= 0){
						continue;
					}
					isColorRatio = true;
					break;
				}
				if(skillMode == 3){
					prm["type"] = 0;
				}else if(skillMode == 4){
					prm["type"] = 2;
				}else if(skillMode == 5){
					prm["type"] = 1;
				}else if(isColorRatio){
						// A cumulative draw. Each colour is tried against the remaining base, so
						// colour i ends up with an overall chance of about ratio[i]/100000. With
						// ratios {30000, 30000, 0}, a draw that misses both keeps the uniform colour set here.
						prm["type"] = UnityEngine.Random.Range(0, 3);
						long baseRatio = 100000;
						for(int i=0; i<mColorRatios.Length; ++i){
							if(mColorRatios[i] <= 0){
								continue;
							}
							if(Misc.ratio(mColorRatios[i], baseRatio)){
								prm["type"] = i;
								break;
							}
							baseRatio -= mColorRatios[i];
						}
					}else{					
						prm["type"] = UnityEngine.Random.Range(0, 3);
					}
			}else{
				prm["type"] = (int)type;
			}
			// optional is 0 or 1 with equal odds, even for fixed slots.
			prm["optional"] = UnityEngine.Random.Range(0, 2);
			
			return prm;
		}

		/// <summary>
		/// Empties each listed cell; coordinates must be on the board because the grid is indexed
		/// directly.
		/// </summary>
		public void erase(List<TilePointAndType> tilePoints){
			foreach(TilePointAndType tilePoint in tilePoints){
				int x = tilePoint.mX;
				int y = tilePoint.mY;
				mTiles[x,y].empty();
			}
		}

		/// <summary>
		/// Writes each entry's type, level and optional into its cell, which is how checkGenerate
		/// results are applied.
		/// </summary>
		public void generate(List<TilePointAndType> tilePoints){
			foreach(TilePointAndType tilePoint in tilePoints){
				int x = tilePoint.mX;
				int y = tilePoint.mY;
				mTiles[x,y].setType( tilePoint.mType );
				mTiles[x,y].setLevel( tilePoint.mLevel );
				mTiles[x,y].setOptional( tilePoint.mOptional );
			}
		}

		/// <summary>
		/// Keeps the caller's list object itself, so later edits to that list change the mask.
		/// </summary>
		public void mask(List<TilePointAndType> tilePoints){
			mMaskPoints = tilePoints;
		}

		/// <summary>
		/// shuffle and swap both pass their pairs straight to drop.
		/// </summary>
		public void shuffle(List<TilePointPair> tilePoints){
			drop(tilePoints);
		}

		/// <summary>
		/// Builds a fresh grid where each pair's A cell receives the Tile currently at its B cell.
		/// The new grid starts all null, so every cell must appear as some pair's A to stay filled.
		/// </summary>
		public void sorting(List<TilePointPair> tilePoints){
			Tile[,] tiles = new Tile[WIDTH,HEIGHT];
			foreach(TilePointPair point in tilePoints){
				int xA = point.mA.mX;
				int yA = point.mA.mY;

				int xB = point.mB.mX;
				int yB = point.mB.mY;
				tiles[xA, yA] = mTiles[xB, yB];
			}
			mTiles = tiles;
		}
		
		/// <summary>
		/// Works like sorting, but copies back from the old grid every column left of the first
		/// pair's A column and right of the last pair's A column. The list needs at least one pair,
		/// and its first and last entries must mark the ends of the sorted range, as vertical
		/// checkPartSort output does.
		/// </summary>
		public void sortingPart(List<TilePointPair> tilePoints){
			Tile[,] tiles = new Tile[WIDTH,HEIGHT];
			// Keeps the old grid so the untouched columns can be restored after mTiles is
			// replaced.
			Tile[,] beforeTiles = mTiles;
			int beforeMin = tilePoints[0].mA.mX;
			int beforeMax = tilePoints[tilePoints.Count-1].mA.mX;

			foreach(TilePointPair point in tilePoints){
				int xA = point.mA.mX;
				int yA = point.mA.mY;
				
				int xB = point.mB.mX;
				int yB = point.mB.mY;
				tiles[xA, yA] = mTiles[xB, yB];
			}

			mTiles = tiles;
			
			for(int y=0; y<HEIGHT; ++y){
				for(int x=0; x<beforeMin; ++x){
					mTiles[x, y] = beforeTiles[x, y];
				}
			}
			
			for(int y=0; y<HEIGHT; ++y){
				for(int x=beforeMax+1; x<WIDTH; ++x){
					mTiles[x, y] = beforeTiles[x, y];
				}
			}
		}

		public void typeChange(TilePointAndType tilePoint, Tile.Types destType){
			int x = tilePoint.mX;
			int y = tilePoint.mY;
			mTiles[x,y].setType(destType);
		}

		/// <summary>
		/// The new level is the entry's recorded level plus subLevel, not the tile's current level,
		/// so the entries should reflect the board as it is now.
		/// </summary>
		public void levelChange(List<TilePointAndType> tilePoints, int subLevel){
			foreach(TilePointAndType tilePoint in tilePoints){
				int x = tilePoint.mX;
				int y = tilePoint.mY;
				mTiles[x,y].setLevel( tilePoint.mLevel + subLevel);
			}
		}

		public void swap(List<TilePointPair> tilePoints){
			drop(tilePoints);
		}
		
		public void levelUp(List<TilePointAndType> tilePoints){
			foreach(TilePointAndType tilePoint in tilePoints){
				int x = tilePoint.mX;
				int y = tilePoint.mY;
				mTiles[x, y].setType( tilePoint.mType );
				mTiles[x, y].setLevel( tilePoint.mLevel );
				mTiles[x, y].setOptional( tilePoint.mOptional );
			}
		}

		/// <summary>
		/// Off-board coordinates give false.
		/// </summary>
		public bool isMaxLevel(int x, int y){
			if(checkBoardArea(x, y) == false){
				return false;
			}
			return mTiles[x, y].isMaxLevel();
		}

		public bool checkBoardArea(int x, int y){
			if(x < 0 || WIDTH <= x){
				return false;
			}
			if(y < 0 || HEIGHT <= y){
				return false;
			}
			return true;
		}

		/// <summary>
		/// Off-board reads return fallbacks: index -1 here, EMPTY type, level 1 and optional 1
		/// below; isEmpty reports true and setTileLevel does nothing.
		/// </summary>
		public int getTileIndex(int x, int y){
			if(checkBoardArea(x, y) == false){
				return -1;
			}
			return mTiles[x,y].getIndex();
		}

		public Tile.Types getTileType(int x, int y){
			if(checkBoardArea(x, y) == false){
				return Tile.Types.EMPTY;
			}
			return mTiles[x, y].mType;
		}
		
		public int getTileLevel(int x, int y){
			if(checkBoardArea(x, y) == false){
				return 1;
			}
			return mTiles[x, y].mLevel;
		}

		public int getTileOptional(int x, int y){
			if(checkBoardArea(x, y) == false){
				return 1;
			}
			return mTiles[x, y].mOptional;
		}

		public void setTileLevel(int x, int y, int level){
			if(checkBoardArea(x, y) == false){
				return;
			}
			mTiles[x, y].setLevel(level);
		}

		public void setRainbowSpiritRatio(long ratio){
			mRainbowSpiritRatio = ratio;
		}

		/// <summary>
		/// Copies the given values into the three colour slots by index; the input should hold at
		/// most three entries, and slots past its length keep their old values.
		/// </summary>
		public void setColorRatios(long[] ratios){
			for(int i=0; i<ratios.Length; ++i){
				mColorRatios[i] = ratios[i];
			}
		}

		public TilePointAndType getTilePointAndType(int x, int y){
			return new TilePointAndType(x, y, getTileType(x, y), getTileLevel(x, y), getTileOptional(x, y));
		}

		public int getPuzzleMode(){
			return mPuzzleMode;
		}

		public bool isFixedPuzzle(){
			return mIsFixedPuzzle;
		}
		
		public List<TilePointAndType> getMask(){
			return mMaskPoints;
		}

		public bool isEmpty(int x, int y){
			if(checkBoardArea(x,y) == false){
				return true;
			}
			return mTiles[x,y].isEmpty();
		}

		/// <summary>
		/// Scans each column from y = HEIGHT-1 down to 0 and requests a tile for each empty cell,
		/// so within a column the larger y takes the earlier fixed-drop index. The board changes
		/// only when the result is passed to generate.
		/// </summary>
		public List<TilePointAndType> checkGenerate(int skillMode){
			List<TilePointAndType> tilePoints = new List<TilePointAndType>();
			
			for(int x=0; x<WIDTH; ++x){
				for(int y=HEIGHT-1; 0<=y; --y){
					if(mTiles[x,y].isEmpty() == false){
						continue;
					}
					IDictionary prm = generateOneTile(x, mPuzzleMode, skillMode);
					tilePoints.Add( 
						new TilePointAndType(
							x, y, 
							(Tile.Types)(int)prm["type"], 
							(int)prm["level"], 
							(int)prm["optional"] ) 
					);
				}
			}
			
			return tilePoints;
		}

		/// <summary>
		/// Returns num distinct random cells with their current contents; num must not exceed 42.
		/// </summary>
		public List<TilePointAndType> checkRandom(int num){
			List<TilePoint> points = new List<TilePoint>();
			List<TilePointAndType> tilePoints = new List<TilePointAndType>();
			
			for(int y=0; y<HEIGHT; ++y){
				for(int x=0; x<WIDTH; ++x){
					points.Add(mTilePointBuffer[x, y]);
				}
			}
			
			Misc.shuffle<TilePoint>(ref points);
			
			for(int i=0; i<num; ++i){
				tilePoints.Add( getTilePointAndType(points[i].mX, points[i].mY) );
			}
			
			return tilePoints;
		}
		
		/// <summary>
		/// Keeps only targets that are on the board and returns up to num of them in random order,
		/// reading the current board rather than the targets' stored values; a target listed twice
		/// can be returned twice.
		/// </summary>
		public List<TilePointAndType> checkSameTypeRandom(List<TilePointAndType> targets, int num){
			List<TilePoint> points = new List<TilePoint>();
			List<TilePointAndType> tilePoints = new List<TilePointAndType>();
			
			foreach(TilePointAndType target in targets){
				for(int y=0; y<HEIGHT; ++y){
					for(int x=0; x<WIDTH; ++x){
						if(target.mX == x && target.mY == y){
							points.Add(mTilePointBuffer[x, y]);
						}
					}
				}
			}
			
			Misc.shuffle<TilePoint>(ref points);
			
			if(num > points.Count){
				num = points.Count;
			}
			
			for(int i=0; i<num; ++i){
				tilePoints.Add( getTilePointAndType(points[i].mX, points[i].mY) );
			}
			
			return tilePoints;
		}

		/// <summary>
		/// At level 3 and above, tiles match on level alone, across colours; lower levels need both
		/// colour and level to match. Off-board cells read as EMPTY at level 1.
		/// </summary>
		public bool isSame(int x, int y, Tile.Types type, int level){
			if(3 <= level){
				if(getTileLevel(x, y) == level){
					return true;
				}
			}else if(getTileType(x, y) == type && getTileLevel(x, y) == level){
					return true;
			}
			
			return false;
		}
		
		/// <summary>
		/// True for a special type, or when any of the four orthogonal neighbours matches under
		/// isSame; hints, max-level checks and the reshuffle test all rely on it.
		/// </summary>
		public bool isConnected(int x, int y){
			Tile.Types type = getTileType(x, y);
			int level = getTileLevel(x, y);
			if(Tile.isSp(type)){
				return true;
			}
			if(isSame(x+1, y, type, level)){
				return true;
			}
			if(isSame(x-1, y, type, level)){
				return true;
			}
			if(isSame(x, y+1, type, level)){
				return true;
			}
			if(isSame(x, y-1, type, level)){
				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns one entry a level higher with optional reset to 0, or an empty list when the
		/// tile is already level 3 or more.
		/// </summary>
		public List<TilePointAndType> checkLevelUp(int x, int y){
			List<TilePointAndType> tilePoints = new List<TilePointAndType>();
			if(3 <= getTileLevel(x, y)){
				return tilePoints;
			}
			tilePoints.Add( new TilePointAndType(x, y, getTileType(x, y), getTileLevel(x, y) + 1, 0) );
			return tilePoints;
		}
		
		/// <summary>
		/// Both lists hold each of the 42 cells once and are shuffled separately, so pairing them
		/// by position sends each cell's tile to a random cell.
		/// </summary>
		public List<TilePointPair> checkShuffle(){
			List<TilePoint> pointsA = new List<TilePoint>();
			List<TilePoint> pointsB = new List<TilePoint>();
			List<TilePointPair> tilePointPairs = new List<TilePointPair>();
			
			for(int y=0; y<HEIGHT; ++y){
				for(int x=0; x<WIDTH; ++x){
					pointsA.Add(mTilePointBuffer[x, y]);
					pointsB.Add(mTilePointBuffer[x, y]);
				}
			}
			
			Misc.shuffle<TilePoint>(ref pointsA);
			Misc.shuffle<TilePoint>(ref pointsB);
			
			for(int i=0; i<WIDTH*HEIGHT; ++i){
				tilePointPairs.Add( new TilePointPair(pointsA[i], pointsB[i]) );
			}
			
			return tilePointPairs;
		}

		/// <summary>
		/// Assigns each block, in order, to the next target cell starting at positions, and returns
		/// the cell after the last one so the next colour continues from there. Vertical mode fills
		/// a column from bottom row HEIGHT-1 upward and then moves one column right. Horizontal
		/// mode fills a row from startCol to endCol and then moves up one row.
		/// </summary>
		int[] sortReplace(List<TilePointPair> checkPoint, int[] positions, List<TilePointAndType> blocks, bool vertical, int startCol = 0, int endCol = WIDTH-1){
			int x = positions[0];
			int y = positions[1];
			// Vertical example from (0,5) with 7 blocks: the first six fill (0,5) down to (0,0),
			// then y drops below 0 so x becomes 1 and y 5, the seventh goes to (1,5), and (1,4) is
			// returned. Horizontal from (2,5) with columns 2..4 and 4 blocks fills
			// (2,5),(3,5),(4,5),(2,4) and returns (3,4).
			for(int i=0; i<blocks.Count; ++i){
				// A is the destination cell and B the block's current cell, the order that sorting
				// and sortingPart expect.
				checkPoint.Add( new TilePointPair(mTilePointBuffer[x, y], mTilePointBuffer[ blocks[i].mX, blocks[i].mY] ));
				if(vertical){
					// Vertical mode moves to the next column without checking endCol.
					if((y = y-1) < 0){
						x++;
						y = HEIGHT-1;
					}
				}else{
					if((x = x+1) > endCol){
						x = startCol;
						y--;
					}
				}
			}
			positions[0] = x;
			positions[1] = y;
			return positions;
		}

		/// <summary>
		/// Plans a full-board sort packed from cell (0, HEIGHT-1). Colours 0, 1 and 2 come in turn,
		/// each with its level 1 and 2 tiles ascending by level, then all level-3 tiles of any
		/// colour. ignoreLevels lists the levels that are kept.
		/// </summary>
		public List<TilePointPair> checkSort(bool vertical){
			List<TilePointPair> checkPoint = new List<TilePointPair>();
			int[] positions = new int[2];
			int[] ignoreLevels = {1, 2};
			positions[0] = 0;
			positions[1] = HEIGHT-1;
			for(int i=0; i<3; ++i){
				List<TilePointAndType> blocks = checkSameType(new Tile.Types[]{(Tile.Types)i}, ignoreLevels);
				// List.Sort is not stable, so tiles of equal level may come in any order.
				blocks.Sort( delegate(TilePointAndType p0, TilePointAndType p1) {
					return p0.mLevel - p1.mLevel;
				});
				positions = sortReplace(checkPoint, positions, blocks, vertical);
			}
			//レインボー
			List<TilePointAndType> rainbowBlocks = checkSameLevel(3);
			positions = sortReplace(checkPoint, positions, rainbowBlocks, vertical);
			
			return checkPoint;
		}

		/// <summary>
		/// Runs the same plan on columns startCol..endCol only, both inclusive and clamped to the
		/// board, with placement starting at (startCol, HEIGHT-1).
		/// </summary>
		public List<TilePointPair> checkPartSort(int startCol, int endCol, bool vertical){
			List<TilePointPair> checkPoint = new List<TilePointPair>();
			int[] positions = new int[2];
			int[] ignoreLevels = {1, 2};
			startCol = Mathf.Clamp(startCol, 0, WIDTH-1);
			endCol = Mathf.Clamp(endCol, startCol, WIDTH-1);
			positions[0] = startCol;
			positions[1] = HEIGHT-1;
			for(int i=0; i<3; ++i){
				List<TilePointAndType> blocks = checkPartSameType(startCol, endCol, new Tile.Types[]{(Tile.Types)i}, ignoreLevels);
				blocks.Sort( delegate(TilePointAndType p0, TilePointAndType p1) {
					return p0.mLevel - p1.mLevel;
				});
				positions = sortReplace(checkPoint, positions, blocks, vertical, startCol, endCol);
			}
			//レインボー
			List<TilePointAndType> rainbowBlocks = checkPartSameLevel(startCol, endCol, 3);
			positions = sortReplace(checkPoint, positions, rainbowBlocks, vertical, startCol, endCol);
			
			return checkPoint;
		}
		
		public List<TilePointPair> checkRandomColSort(IDictionary colPrm, bool vertical){
			List<TilePointPair> checkPoint = new List<TilePointPair>();
			int[] positions = new int[2];
			int[] ignoreLevels = {1, 2};
			//幅取得
			int width = UnityEngine.Random.Range((int)colPrm["min"]-1, (int)colPrm["max"]);
			
			int startCol = 0;
			// start is 1-based. Without it, the start column is random in 0..WIDTH-width-1, so the
			// range fits on the board. The non-generic IDictionary indexer returns null for a
			// missing key.
			if(colPrm["start"] != null){
				startCol = (int)colPrm["start"]-1;
			}else{
				startCol = UnityEngine.Random.Range(0, WIDTH-width);
			}
			startCol = Mathf.Clamp(startCol, 0, WIDTH-1);
			int endCol = (int)startCol + width;
			endCol = Mathf.Clamp(endCol, startCol, WIDTH-1);
			positions[0] = startCol;
			positions[1] = HEIGHT-1;
			for(int i=0; i<3; ++i){
				List<TilePointAndType> blocks = checkPartSameType(startCol, endCol, new Tile.Types[]{(Tile.Types)i}, ignoreLevels);
				blocks.Sort( delegate(TilePointAndType p0, TilePointAndType p1) {
					return p0.mLevel - p1.mLevel;
				});
				positions = sortReplace(checkPoint, positions, blocks, vertical, startCol, endCol);
			}
			//レインボー
			List<TilePointAndType> rainbowBlocks = checkPartSameLevel(startCol, endCol, 3);
			positions = sortReplace(checkPoint, positions, rainbowBlocks, vertical, startCol, endCol);
			
			return checkPoint;
		}

		
		/// <summary>
		/// Vertical mode picks one column from 0..2 and one from 3..6 and pairs them cell by cell;
		/// horizontal mode does the same with rows 0..2 and 3..5, so the two lines always differ.
		/// </summary>
		public List<TilePointPair> checkSwap(bool vertical){
			List<TilePointPair> checkPoint = new List<TilePointPair>();
			if(vertical){
				int xA = UnityEngine.Random.Range(0, WIDTH/2);
				int xB = UnityEngine.Random.Range(WIDTH/2, WIDTH);
				for(int y=0; y<HEIGHT; ++y){
					checkPoint.Add( new TilePointPair(mTilePointBuffer[xA, y], mTilePointBuffer[xB, y] ));
				}
			}else{
				int yA = UnityEngine.Random.Range(0, HEIGHT/2);
				int yB = UnityEngine.Random.Range(HEIGHT/2, HEIGHT);
				for(int x=0; x<WIDTH; ++x){
					checkPoint.Add( new TilePointPair(mTilePointBuffer[x, yA], mTilePointBuffer[x, yB] ));
				}
			}
			return checkPoint;
		}
		
		/// <summary>
		/// Takes the first num pairs of a random permutation; the count is checked after adding, so
		/// num of zero or less still yields one pair.
		/// </summary>
		public List<TilePointPair> checkRandomSwap(int num){
			List<TilePointPair> tilePoints = new List<TilePointPair>();
			List<TilePointPair> allTilePoints = checkShuffle();
			foreach(TilePointPair tilePoint in allTilePoints){
				tilePoints.Add(tilePoint);
				if(--num <= 0){
					break;
				}
			}
			
			return tilePoints;
		}
		
		/// <summary>
		/// Picks num distinct random columns (vertical) or rows and returns their cells line by
		/// line; num must not exceed 7 columns or 6 rows.
		/// </summary>
		public List<TilePointAndType> checkLine(int num, bool vertical){
			List<TilePointAndType> tilePoints;
			List<int> indexes = new List<int>{0, 1, 2, 3, 4, 5, 6};
			List<int> widthIndexes = new List<int>{0, 1, 2, 3, 4, 5};
			
			Misc.shuffle(ref indexes);
			Misc.shuffle(ref widthIndexes);
			
			tilePoints = new List<TilePointAndType>();
			for(int i=0; i<num; ++i){
				if(vertical){
					for(int y=0; y<HEIGHT; ++y){
						tilePoints.Add(getTilePointAndType(indexes[i], y));
					}
				}else{
					for(int x=0; x<WIDTH; ++x){
						tilePoints.Add(getTilePointAndType(x, widthIndexes[i]));
					}
				}
			}
			
			return tilePoints;
		}
		
		/// <summary>
		/// Scores each row and column as the sum of squared tile levels, so levels 1,1,1,1,1,2,3
		/// give 5+4+9 = 18 and high levels weigh more. sort 0 orders ascending and any other value
		/// descending, then the first num lines are returned; ties have no fixed order.
		/// </summary>
		public List<TilePointAndType> checkLineSorted(int num, bool vertical, int sort){
			List<TilePointAndType> tilePoints;
			// widthPoints holds one score per row, with position as y; heightPoints holds one per
			// column, with position as x.
			List<PositionAndPoint> widthPoints = new List<PositionAndPoint>();
			List<PositionAndPoint> heightPoints = new List<PositionAndPoint>();
			int total;

			//計算
			for(int i=0; i<HEIGHT; ++i){
				total = 0;
				for(int j=0; j<WIDTH; ++j){
					total += mTiles[j, i].mLevel * mTiles[j, i].mLevel;
				}
				widthPoints.Add(new PositionAndPoint(i, total));
			}
			for(int i=0; i<WIDTH; ++i){
				total = 0;
				for(int j=0; j<HEIGHT; ++j){
					total += mTiles[i, j].mLevel * mTiles[i, j].mLevel;
				}
				heightPoints.Add(new PositionAndPoint(i, total));
			}

			if(sort == 0){
				//昇順
				heightPoints.Sort( delegate(PositionAndPoint a, PositionAndPoint b){
					return a.point - b.point;
				});
				widthPoints.Sort( delegate(PositionAndPoint a, PositionAndPoint b){
					return a.point - b.point;
				});
			}else{
				//降順
				heightPoints.Sort( delegate(PositionAndPoint a, PositionAndPoint b){
					return b.point - a.point;
				});
				widthPoints.Sort( delegate(PositionAndPoint a, PositionAndPoint b){
					return b.point - a.point;
				});
			}
			
			tilePoints = new List<TilePointAndType>();
			for(int i=0; i<num; ++i){
				if(vertical){
					for(int y=0; y<HEIGHT; ++y){
						tilePoints.Add(getTilePointAndType(heightPoints[i].position, y));
					}
				}else{
					for(int x=0; x<WIDTH; ++x){
						tilePoints.Add(getTilePointAndType(x, widthPoints[i].position));
					}
				}
			}
			
			return tilePoints;
		}

		/// <summary>
		/// Scans row by row, keeping cells whose type is in tileTypes and whose level is in levels.
		/// </summary>
		public List<TilePointAndType> checkSameType(Tile.Types[] tileTypes, int[] levels){
			List<TilePointAndType> tilePoints = new List<TilePointAndType>();
			
			for(int y=0; y<HEIGHT; ++y){
				for(int x=0; x<WIDTH; ++x){	
					if(tileTypes.Contains(mTiles[x, y].mType) == false){  continue;	}
					if(levels.Contains(mTiles[x, y].mLevel) == false){   continue;		}
					tilePoints.Add(getTilePointAndType(x, y));
				}
			}
			
			return tilePoints;
		}

		/// <summary>
		/// endCol is inclusive, and the caller must keep both bounds on the board.
		/// </summary>
		public List<TilePointAndType> checkPartSameType(int startCol, int endCol, Tile.Types[] tileTypes, int[] levels){
			List<TilePointAndType> tilePoints = new List<TilePointAndType>();
			
			for(int y=0; y<HEIGHT; ++y){
				for(int x=startCol; x<endCol+1; ++x){	
					if(tileTypes.Contains(mTiles[x, y].mType) == false){  continue;	}
					if(levels.Contains(mTiles[x, y].mLevel) == false){   continue;		}
					tilePoints.Add(getTilePointAndType(x, y));
				}
			}
			
			return tilePoints;
		}

		/// <summary>
		/// Matches on level only, so tiles of any colour qualify.
		/// </summary>
		public List<TilePointAndType> checkSameLevel(int level){
			List<TilePointAndType> tilePoints = new List<TilePointAndType>();
			
			for(int y=0; y<HEIGHT; ++y){
				for(int x=0; x<WIDTH; ++x){	
					if(level != mTiles[x, y].mLevel){   continue;		}
					tilePoints.Add(getTilePointAndType(x, y));
				}
			}
			
			return tilePoints;
		}

		public List<TilePointAndType> checkPartSameLevel(int startCol, int endCol, int level){
			List<TilePointAndType> tilePoints = new List<TilePointAndType>();
			
			for(int y=0; y<HEIGHT; ++y){
				for(int x=startCol; x<endCol+1; ++x){	
					if(level != mTiles[x, y].mLevel){   continue;		}
					tilePoints.Add(getTilePointAndType(x, y));
				}
			}
			
			return tilePoints;
		}

		public List<TilePointAndType> checkAll(){
			List<TilePointAndType> tilePoints = new List<TilePointAndType>();
			
			for(int y=0; y<HEIGHT; ++y){
				for(int x=0; x<WIDTH; ++x){	
					tilePoints.Add(getTilePointAndType(x, y));
				}
			}
			
			return tilePoints;
		}
		
		/// <summary>
		/// Collects the group reachable from (x,y) through orthogonal neighbours that match the
		/// start tile's type and level under isSame, the start cell included; a start that is off
		/// the board or empty gives an empty list.
		/// </summary>
		public List<TilePointAndType> checkConnection(int x, int y){
			List<TilePointAndType> tilePoints = new List<TilePointAndType>();
			if(checkBoardArea(x, y) == false){
				return tilePoints;
			}
			if(mTiles[x,y].isEmpty()){
				return tilePoints;
			}
			
			mDivergePoint.Clear();
			
			for(int y2=0; y2<HEIGHT; ++y2){
				for(int x2=0; x2<WIDTH; ++x2){
					mCheckMark[x2, y2] = false;
				}
			}

			Tile.Types type = getTileType(x, y);
			int level = getTileLevel(x, y);
			
			// Iterative depth-first walk: it marks and records the current cell, counts unmarked
			// matching neighbours, and pushes the cell when there is more than one. It then steps
			// toward the last match found in the order +x, -x, +y, -y. At a dead end it pops and
			// re-examines the last branch cell, stopping once the stack is empty. Example: for a
			// run of three started from the middle, the walk pushes the middle, goes left, pops
			// back, then goes right.
			while(true){
				if(mCheckMark[x,y] == false){
					mCheckMark[x,y] = true;
					tilePoints.Add( getTilePointAndType(x, y) );
				}
				int count = 0;
				int index = 0;
				// isSame is tested first, so mCheckMark is read only for a neighbour that matches.
				if(isSame(x+1, y, type, level) && mCheckMark[x+1,y] == false){
					count++;
					index = 0;
				}
				if(isSame(x-1, y, type, level) && mCheckMark[x-1,y] == false){
					count++;
					index = 1;
				}
				if(isSame(x, y+1, type, level) && mCheckMark[x,y+1] == false){
					count++;
					index = 2;
				}
				if(isSame(x, y-1, type, level) && mCheckMark[x,y-1] == false){
					count++;
					index = 3;
				}
				
				if(0 < count){
					if(1 < count){
						mDivergePoint.Push(mTilePointBuffer[ x, y ]);
					}
					switch(index){
					case 0: x++;	break;
					case 1: x--;	break;
					case 2: y++;	break;
					case 3: y--;	break;
					}
					continue;
				}else if(0 < mDivergePoint.Count){
					TilePoint tilePoint = mDivergePoint.Pop();
					x = tilePoint.mX;
					y = tilePoint.mY;
				}else{
					break;
				}
			}
			return tilePoints;
		}
		

		/// <summary>
		/// Scans column by column for unmasked tiles that have a match and returns them in shuffled
		/// order.
		/// </summary>
		public List<TilePointAndType> checkHint(){
			List<TilePointAndType> tilePoints = new List<TilePointAndType>();

			for(int x=0; x<WIDTH; ++x){
				for(int y=0; y<HEIGHT; ++y){
					if(contain(x, y, mMaskPoints)){
						continue;
					}
					if(isConnected(x, y) == false){
						continue;
					}
					tilePoints.Add(getTilePointAndType(x, y));
				}
			}
			Misc.shuffle<TilePointAndType>(ref tilePoints);
			return tilePoints;
		}
		
		/// <summary>
		/// Lists connected tiles at level 3 or more, column by column; the mask is not applied
		/// here.
		/// </summary>
		public List<TilePointAndType> checkMaxLevel(){
			List<TilePointAndType> tilePoints = new List<TilePointAndType>();
			
			for(int x=0; x<WIDTH; ++x){
				for(int y=0; y<HEIGHT; ++y){
					if(isConnected(x, y) == false){
						continue;
					}
					if(getTileLevel(x, y) < 3){
						continue;
					}
					tilePoints.Add(getTilePointAndType(x, y));
				}
			}
			return tilePoints;
		}

		/// <summary>
		/// Walks backward so that removing an entry does not skip the one after it; every entry at
		/// (x,y) is removed.
		/// </summary>
		public void removeCheckPoint(List<TilePointAndType> tilePoints, int x, int y){
			for(int i = tilePoints.Count-1; 0 <= i; --i){
				if(tilePoints[i].mX == x && tilePoints[i].mY == y){
					tilePoints.Remove( tilePoints[i] );
				}
			}
		}

		/// <summary>
		/// True only when no unmasked cell passes isConnected; initialize keeps shuffling while
		/// this holds.
		/// </summary>
		public bool isNecessaryShuffle(){
			for(int y=0; y<HEIGHT; ++y){
				for(int x=0; x<WIDTH; ++x){
					if(contain(x, y, mMaskPoints)){
						continue;
					}
					if(isConnected(x, y)){
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// A null list counts as containing nothing.
		/// </summary>
		public bool contain(int x, int y, List<TilePointAndType> points){
			if(points == null){
				return false;
			}
			return points.Find(p => p.mX == x && p.mY == y) != null;
		}
		
		/// <summary>
		/// Logs one line per row, with the integer type of each tile in column order.
		/// </summary>
		public void dump(){
			string dump = string.Empty;
			for(int y=0; y<TileController.HEIGHT; ++y){
				for(int x=0; x<TileController.WIDTH; ++x){
					dump += (int)mTiles[x,y].mType;
				}
				dump += "\n";
			}
			UnityEngine.Debug.Log(dump);
		}
	}
}
