using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ランキングシーンの各シーン間共有、各シーン遷移時に使用するデータ
/// </summary>
public class RankingSceneData : System.SingletonMonoBehaviour<RankingSceneData>
{
	private RankingSceneData()
	{
	}

	/// <summary>
	/// 現在のシーン状態
	/// </summary>
	public enum StartScene
	{
		Arena,		// アリーナ
		Mission,	// ミッション
	}

	/// <summary>
	/// ランキング系シーンから見た、遷移前のシーンの状態
	/// </summary>
	public enum BeforeScene
	{
		TopMenu,	// トップメニュー
		Arena,		// アリーナ
		BattleSelect,// クエスト選択
		BattleSelectStartConfirm,	// クエスト開始確認
		ArenaRanking,	// アリーナランキング
		MissionRanking,	// ミッション
	}

	/// <summary>
	/// ランキング系シーンから見た、遷移前のランキングサブシーンの状態
	/// </summary>
	public enum BeforeSubScene
	{
		ArenaRankingTotal,			// アリーナ用 総合ランキング
		ArenaRankingCombo,			// アリーナ用 クリアターン数ランキング
		ArenaRankingDamage,			// アリーナ用 ダメージランキング
		MissionRankingTotal,		// ミッション用 総合ランキング
		MissionRankingCombo,		// ミッション用 クリアターン数ランキング
		MissionRankingDamage,		// ミッション用 ダメージランキング

		/// <summary>
		/// Count of sub scenes, not a real sub scene.
		/// </summary>
		Max,
	}

	/// <summary>
	/// ランキング系シーンへ遷移する際に、どのシーンから遷移してきたかを保持しておく
	/// </summary>
	public static List<BeforeScene> mBeforeSceneList = new List<BeforeScene>();	// 前の画面のステータス

	/// <summary>
	/// ランキング系シーンへ遷移する際の、ランキングサブシーン
	/// </summary>
	public static BeforeSubScene mBeforeSubScene {get; set;}	// 前のランキングシーンのステータス

	/// <summary>
	/// アリーナランキングシーンから別の画面へ飛ぶ際に、
	/// アリーナランキングで最初からスタートするか、ミッションランキングに行くかを保持
	/// </summary>
	public static StartScene mStartScene {get; set;}

	/// <summary>
	/// アリーナランキングor ミッションランキングで表示しているページ
	/// 初期化はホーム（TopMenu）で行う
	/// ページのみの制御だと、前のシーンがミッションランキングの場合処理が不要な場合に対応できない
	/// ので1ページ目からスタートさせる
	/// </summary>
	public static long mBeforeCurrentPage = 0;

	/// <summary>
	/// ホームの時にランキング情報を更新するかどうかのフラグ
	/// </summary>
	public static bool mIsInitBeforeData = true;
	
	/// <summary>
	/// アリーナランキング用
	/// 現在表示しているのが最新のランキングかを保持しておく
	/// </summary>
	public static bool mIsNewRanking = true;
}
