/*
 * Holds fixed screen settings and the small value types for the tile puzzle board: grid
 * coordinates, pairs of coordinates, coordinates with a tile's type, level and extra value, and
 * the tile itself. TilePoint and TilePointAndType compare by their stored fields, so separate
 * instances with the same values count as equal. Tile keeps its level clamped between 1 and the
 * per-type maximum and maps type and level to one index through calcIndex.
 */
namespace Game {
	public class Const {
		// screen transform setting and scale setting
		public const int SCREEN_WIDTH	= 640;
		public const int SCREEN_HEIGHT	= 960;
		public const int FPS = 60;
	}

	public class TilePoint : System.IEquatable<TilePoint>{
		public TilePoint(int x, int y)
		{
			mX	= x;
			mY	= y;
		}
		public int mX{get;set;}
		public int mY{get;set;}

		public bool Equals(TilePoint tgt) 
		{
			return (tgt.mX == mX) && (tgt.mY == mY);
		}

		/// <summary>
		/// A null argument goes to object.Equals, which gives false, and any object that is not a
		/// TilePoint is also unequal.
		/// </summary>
		public override bool Equals(object obj) {
			if (obj == null) {
				return base.Equals(obj);
			}
			
			if(obj is TilePoint)
				return Equals (obj as TilePoint);
				else
					return false;
		}
	}

	public class TilePointAndType: System.IEquatable<TilePointAndType>{
		public TilePointAndType(int x, int y, Tile.Types type, int level, int optional)
		{
			mX			= x;
			mY			= y;
			mType		= type;
			mLevel		= level;
			mOptional	= optional;
		}
		public int mX{get;set;}
		public int mY{get;set;}
		public Tile.Types mType{get;set;}
		public int mLevel{get;set;}
		public int mOptional{get;set;}
		
		/// <summary>
		/// Equal only when position, type, level and optional value all match.
		/// </summary>
		public bool Equals(TilePointAndType tgt) 
		{
			return (tgt.mX == mX) && (tgt.mY == mY) && (tgt.mType == mType) && (tgt.mLevel == mLevel) && (tgt.mOptional == mOptional);
		}
		
		public override bool Equals(object obj) {
			if (obj == null) {
				return base.Equals(obj);
			}
			
			if(obj is TilePointAndType)
				return Equals (obj as TilePointAndType);
			else
				return false;
		}
	}

	public class TilePointPair
	{
		public TilePointPair(int x0, int y0, int x1, int y1)
		{
			mA	= new TilePoint(x0, y0);
			mB	= new TilePoint(x1, y1);
		}
		/// <summary>
		/// Stores the given points themselves, so later changes to a or b show through mA and mB.
		/// </summary>
		public TilePointPair(TilePoint a, TilePoint b)
		{
			mA	= a;
			mB	= b;
		}
		public TilePoint mA{get;set;}
		public TilePoint mB{get;set;}
	}

	public class Tile
	{
		public enum Types
		{
			EMPTY		= -1,
			RED			= 0,
			GREEN		= 1,
			BLUE		= 2,
			/// <summary>
			/// KEY takes the first value after the colour types, so with COLORS = 3 it is 3, SP1 is
			/// 4 and HEART is 5.
			/// </summary>
			KEY			= COLORS,
			SP1			= COLORS + 1,
			HEART		= COLORS + 2,
		};
		
		public const int COLORS					= 3;
		public const int FLICK_COLORS			= 0;
		public const int LEVEL					= 3;
		public const int FLICK_COLORS_LEVEL		= 1;
		public const int COLOR_RANGE			= 3;
		
		public Tile()
		{
			
		}
		public Types mType{get;set;}
		public int mLevel{get;set;}
		public int mOptional{get;set;}

		public bool isEmpty()
		{
			return (mType == Types.EMPTY);
		}
		public void empty()
		{
			mType		= Types.EMPTY;
			mLevel		= 1;
			mOptional	= 0;
		}
		public void setType(Types type)
		{
			mType	= type;
		}
		/// <summary>
		/// Clamps into 1..getMaxLevel(mType): with a maximum of 3, a request of 5 stores 3, and 0
		/// or a negative value stores 1.
		/// </summary>
		public void setLevel(int level)
		{
			if(level > getMaxLevel(mType))
			{
				mLevel	= getMaxLevel(mType);
			}
			else if(level <= 0)
			{
				mLevel	= 1;
			}
			else
			{
				mLevel	= level;
			}
		}
		public void setOptional(int optional)
		{
			mOptional	= optional;
		}
		public void addLevel(int level)
		{
			// Goes through setLevel so the sum is clamped too; level 3 plus 1 stays 3.
			setLevel(mLevel + level);
		}

		public bool isMaxLevel()
		{
			return (mLevel >= getMaxLevel(mType));
		}

		public bool isKey()
		{
			return isKey(mType);
		}

		public bool isSp()
		{
			return isSp(mType);
		}

		public int getIndex()
		{
			return calcIndex(mType, mLevel);
		}
		
		public static bool isFlickColor(Types type)
		{
			return false;
		}
		
		public static bool isKey(Types type)
		{
			return (type == Types.KEY);
		}
		
		public static bool isSp(Types type)
		{
			return (type == Types.SP1);
		}
		
		public static int getMaxLevel(Types type)
		{
			// Every branch returns LEVEL, so all types share a maximum of 3.
			switch(type)
			{
			case Types.EMPTY:
				return LEVEL;
			case Types.RED:
			case Types.GREEN:
			case Types.BLUE:
				return LEVEL;
			case Types.KEY:
			case Types.SP1:
				return LEVEL;
			}
			return LEVEL;
		}
		
		public static int calcIndex(Types type, int level)
		{
			// Colour tiles take three consecutive slots each, type times max level plus level
			// minus one: RED covers 0–2, GREEN 3–5 and BLUE 6–8, so GREEN level 2 gives 1*3+1 = 4.
			// KEY and SP1 follow the colour block at 9 and 10, EMPTY gives 0, and any other type
			// such as HEART falls through to LEVEL.
			switch(type)
			{
			case Types.EMPTY:
				return 0;
			case Types.RED:
			case Types.GREEN:
			case Types.BLUE:
				{
					return (int)type * getMaxLevel(type) + (level - 1);
				}
			case Types.KEY:
				{
					return (COLORS * LEVEL) + 0;
				}
			case Types.SP1:
				{
					return (COLORS * LEVEL) + 1;
				}
			}
			return LEVEL;
		}
	}
}
