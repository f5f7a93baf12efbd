/// <summary>
/// Holds static values for the user home scene: the selected user id, ids tied to a previous BBS
/// user, and constants naming which kind of scene came before. Every data member is static, so all
/// callers share one copy without needing an instance, and the private constructor stops direct
/// construction.
/// </summary>
public class UserHomeSceneData : System.SingletonMonoBehaviour<UserHomeSceneData>  {
	//===================================================================================
	// 定数.
	//===================================================================================
	//前のシーンがフレンド系
	public const long BEFORE_SCENE_IS_FRIEND = 0;

	//前のシーンがアリーナランキング
	public const long BEFORE_SCENE_IS_ARENA_RANKING = 1;

	//前のシーンがミッションランキング
	public const long BEFORE_SCENE_IS_MISSION_RANKING = 2;

	//===================================================================================
	// データメンバ.
	//===================================================================================
	public static long mSelectUserId { get; set; }
	public static long mBeforeBBSUserId { get; set; }
	/// <summary>
	/// Starts as an empty list rather than null, and being static it keeps its contents until some
	/// code clears it.
	/// </summary>
	public static System.Collections.Generic.List<long> mBeforeBBSUserIds = new System.Collections.Generic.List<long>();

	//===================================================================================
	// 関数.
	//===================================================================================
	//Singletonなクラス変数. 実体化の禁止.
	private UserHomeSceneData () {
	}//Constructor().
}
