/*
 * Maps each PREFAB entry to a prefab name and a pool size, and issues instances from
 * PrefabPoolManager. load must run before issuePrefab so that every pool is created under its
 * "Prefab/" path.
 */
using UnityEngine;
using Game;

public class PuzzleResources{
	public const int CELL_WIDTH = 90;
	public const int CELL_HEIGHT = 90;
	public enum PREFAB {
		ABSORB_EFFECT,
		PUZZLE_BG,
		PUZZLE_SKILL,
		HINT,
		SPIRIT_CELL,
		SPIRIT_MASK
	}
	static string[] mPrefabs = new string[] {
		"AbsorbEffect",
		"PuzzleBg",
		"PuzzleSkill",
		"Hint",
		"SpiritCell",
		"SpiritMask"
	};
	/// <summary>
	/// Pool sizes pair by position with mPrefabs; 42 gives one instance for every slot of the 7 by
	/// 6 grid.
	/// </summary>
	static int[] mPrefabAmount = new int[] {
		42,
		1,
		1,
		1,
		42,
		42
	};
	public enum SPRITE {
		R1, R2, R3,
		G1, G2, G3,
		B1, B2, B3,
		KEY,
		SP1,
		BG,
		SKILL,
		ABSORB,
		HEART
	}
	public static System.ObjectBehaviour issuePrefab(PREFAB index) {
		return PrefabPoolManager.instance.issue(mPrefabs[(int)index], true);
	}
	public static void load() {
		for(int i=0; i<mPrefabs.Length; ++i) {
			PrefabPoolManager.instance.load("Prefab/" + mPrefabs[i], mPrefabAmount[i]);
		}
		FireCell.initResource();
		ComboArea.initResource();
	}
}
