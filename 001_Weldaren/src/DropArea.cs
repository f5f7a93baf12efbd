/// <summary>
/// 報酬(ログインボーナス等)の object_type。値は Network.Pagedata.OBJECT_TYPE_* と同じ。
/// </summary>
public enum DropArea : long
{
	DROP_ITEM = Network.Pagedata.OBJECT_TYPE_ITEM,			// アイテム
	DROP_GEM = Network.Pagedata.OBJECT_TYPE_GOLD,			// ジェム
	DROP_CARD = Network.Pagedata.OBJECT_TYPE_CARD,			// カード
	DROP_FIGHTER = Network.Pagedata.OBJECT_TYPE_FIGHTER,	// ファイター
}
