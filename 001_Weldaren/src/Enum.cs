/// <summary>
/// バトルで使う列挙のまとめ。Enum.ComboGaugeMode のように型名で修飾して使う。
/// グローバル名前空間のクラスなので、このアセンブリでは System.Enum より優先される。
/// </summary>
public class Enum
{
	/// <summary>
	/// コンボゲージの段数。値は虹色ジェムを繋げた数（PuzzleSceneManager.mComboGaugeRainbowCount）で、
	/// BattleManager.calcComboSpan の 2, 3, 4 に合わせてある。5 以上はゲージ4段。
	/// </summary>
	public enum ComboGaugeMode
	{
		ON						= 2,
		ON_AND_OFF				= 3,
		ON_AND_TWO_TIMES_OFF	= 4,
	}

	/// <summary>
	/// mission_type（イベントステージ）。
	/// </summary>
	public enum MissionType
	{
		EVENT_EPISODE	= 2,	// 限定イベント（SignalEvent も 2 を限定として扱う）
	}

	/// <summary>
	/// ドロップアイテムの object_type（1 アイテム、2 ジュエル、3 カード）。
	/// </summary>
	public enum OfferedItemType
	{
		Gold	= 2,
	}

	/// <summary>
	/// チュートリアルシナリオの scenario_type。
	/// </summary>
	public enum ScenarioType
	{
		NONE				= 0,
		FIRST_BATTLE		= 1,
		SECOND_BATTLE		= 2,
		FIRST_BATTLE_LEADER	= 3,
	}
}
