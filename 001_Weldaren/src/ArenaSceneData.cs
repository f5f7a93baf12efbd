/// <summary>
/// アリーナシーンの各シーン間共有、各シーン遷移時に使用するデータ
/// </summary>
public class ArenaSceneData : System.SingletonMonoBehaviour<ArenaSceneData>
{
	private ArenaSceneData()
	{
	}

	/// <summary>
	/// アリーナシーンから見た、遷移前のシーンの状態
	/// </summary>
	public enum BeforeScene
	{
		TopMenu,		// トップメニュー
		UserHome,		// ユーザーホーム（ランキングへそのまま進む）
		TopMenuRanking,	// トップメニューのランキング（ランキングへそのまま進む）
		Ranking,		// ランキング
	}

	/// <summary>
	/// アリーナシーンへ遷移する際に、どのシーンから遷移してきたかを保持しておく
	/// </summary>
	public static BeforeScene mArenaBeforeScene {get; set;}

	/// <summary>
	/// 最後に取得したアリーナの段位（arena_grade）
	/// </summary>
	public static long mArenaGrade {get; set;}

	/// <summary>
	/// 最後に取得したアリーナポイント（arena_point）
	/// </summary>
	public static long mArenaPoint {get; set;}
}
