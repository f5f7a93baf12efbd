/// <summary>
/// パズル盤面の定数。TileController と Tile の値をそのまま使うので、盤面の大きさは一か所で決まる。
/// </summary>
public static class GameDefine
{
	// 盤面の列数（横）
	public const int NUM_TILE_COLUMN	= Game.TileController.WIDTH;
	// 盤面の行数（縦）
	public const int NUM_TILE_ROW		= Game.TileController.HEIGHT;
	// 虹色ジェムのレベル（最大レベル）
	public const int LV_RAINBOW			= Game.Tile.LEVEL;
}

/// <summary>
/// mission_is_arena の値。
/// </summary>
public enum MissionIsArena
{
	ON	= 1,
}

/// <summary>
/// mission_is_tutorial の値（練習ラウンド）。
/// </summary>
public enum MissionIsTutorial
{
	ON	= 1,
}

/// <summary>
/// きらめき（twinkle）フラグの値。サーバーの server_twinkles とクライアントのフラグが両方 ON のときだけ獲得。
/// </summary>
public enum MissionGetGem
{
	ON	= 1,
}

/// <summary>
/// 勝敗。SignalEvent.conclusion は 0 を負け、1 を勝ちとして扱う。
/// </summary>
public enum RoundClear
{
	LOOSE	= 0,
	CLEAR	= 1,
}

/// <summary>
/// 敵スキルの盤面効果（enemy_skill_puzzle）。BattleManager は同じ値を 12-20 と 22-27 で攻撃・回復・バフとして
/// 読むので、盤面効果はその値を避ける。5 は回復エフェクト用（PuzzleSceneManager の反撃回復が渡す値）で、盤面は変えない。
/// </summary>
public enum PuzzleSkillMode
{
	NONE										= 0,	// 効果なし
	SAME_TYPE_LEVEL_UP							= 1,	// 同種タイルのレベル+1
	SAME_TYPE_LEVEL_DOWN						= 2,	// 同種タイルのレベル-1
	CHANGE_TYPE									= 3,	// タイル種別変更
	SWAP_POSITION								= 4,	// ランダムに位置を入れ替え
	SHUFFLE										= 6,	// シャッフル
	SORT										= 7,	// ソート
	SORT_ORDER									= 8,	// ソート（左右入れ替え）
	BLOCK										= 9,	// ブロック化
	ERASE_LINE									= 10,	// ライン消去
	ERASE_RANDOM								= 11,	// ランダム消去
	FIXED										= 21,	// 固定
	REDUCE_SPIRITS_IN_SLOT						= 28,	// スロットのスピリット減少
	REDUCE_SPIRITS_IN_SLOT_BY_SELECTING_TYPE	= 29,	// 属性指定でスロットのスピリット変化
	CAUSE_SLOT_INVALIED							= 30,	// リーダースキル使用不能
	SEAL_SLOT									= 31,	// スキル封印
	RESIST_SPIRITS_GAIN							= 32,	// 毒（スピリット獲得量ダウン）
	RESIST_LEADER_SKILL							= 33,	// 拘束（攻撃力ダウン）
	RESIST_SKILL								= 34,	// 呪い（防御力ダウン）
	COMBO_TIMER									= 35,	// 麻痺（コンボ時間ダウン）
	MAX_HP_DOWN									= 36,	// 苦痛（最大HPダウン）
	INVALID										= 37,	// 無効化
}

/// <summary>
/// スキルのグレード効果のうち盤面やターンに働くもの（card_skill_target）。BattleManager.applySkillAttackActiveSkill が
/// 攻撃計算で何もしない値（17, 18, 24）と扱わない値（21, 27）、敵ターン追加の 22 を使う。
/// </summary>
public enum SkillGradeMode
{
	SORT				= 17,	// ソート
	SORT_RANDOM			= 18,	// シャッフル
	SAME_TYPE			= 21,	// 同種タイルの種別変更
	ADDITIONAL_TURN		= 22,	// 敵ターン追加
	SWAP				= 24,	// 左右入れ替え
	MOVE_RAINBOW_SPIRIT	= 27,	// 虹色スピリット化
}

/// <summary>
/// 敵の counter（スキルへの反応）の値。
/// </summary>
public enum SkillDirectionMode
{
	GUARD_PLAYER	= 1,	// スキル効果を無効化
	HEAL_ENEMY		= 2,	// 回復で反撃
	ATTACK			= 3,	// 攻撃で反撃
}
