/*
 * Converts grid coordinates to view positions with 90 units per cell: x grows right from -270 and
 * y grows downward from -69. Example: tile (0,0) sits at (-270, -69) and tile (6,5) at (270,
 * -519).
 */
using UnityEngine;

using Game;

public static class PuzzleView{
	public const int PUZZLE_ORG_X = -270;
	public const int PUZZLE_ORG_Y = -69;
	public const int BG_ORG_X = 0;
	public const int BG_ORG_Y = -296;
	public const int SKILL_ORG_X = 0;
	public const int SKILL_ORG_Y = 30;
	public const int PUZZLE_VIEWABLE_AREA = 21; // y方向に21番目のセルまで見れればＯＫ

	public static float tilePointToViewX(int x) {
		return PUZZLE_ORG_X + x * 90;
	}
	public static float tilePointToViewY(int y) {
		return PUZZLE_ORG_Y - y * 90;
	}
	public static float tilePointToViewX(float x) {
		return PUZZLE_ORG_X + x * 90f;
	}
	public static float tilePointToViewY(float y) {
		return PUZZLE_ORG_Y - y * 90f;
	}
	public static Vector3 tilePointToView(int x, int y) {
		return new Vector3(tilePointToViewX(x), tilePointToViewY(y));
	}
}
