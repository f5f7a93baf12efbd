namespace MstManager.Box
{
	/// <summary>
	/// プレゼントボックスの種類(box_type)。値は Network.Pagedata.OBJECT_TYPE_* と同じ。
	/// </summary>
	public enum Box : long
	{
		ITEM = Network.Pagedata.OBJECT_TYPE_ITEM,			// アイテム
		GOLD = Network.Pagedata.OBJECT_TYPE_GOLD,			// ジェム
		CARD = Network.Pagedata.OBJECT_TYPE_CARD,			// カード
		FIGHTER = Network.Pagedata.OBJECT_TYPE_FIGHTER,		// ファイター
		FIGHTER_POWERUP_ITEM = 5,							// ファイター強化アイテム
	}

	/// <summary>
	/// アイテムID(mst_item_id)
	/// </summary>
	public enum ItemId : long
	{
		COIN = 1300,			// コイン
		FRIEND_POINT = 1400,	// 助っ人ポイント
		SP_ITEM_1 = 2000,
		SP_ITEM_2 = 2001,
		SP_ITEM_3 = 2002,
		SP_ITEM_4 = 2003,
		SP_ITEM_5 = 2004,
		SP_ITEM_6 = 2005,
		SP_ITEM_7 = 2100,
	}

	/// <summary>
	/// カード種別(card_type)
	/// </summary>
	public enum CardType : long
	{
		SKILL = 1,		// スキル
		SP = 2,
		PARTIAL = 3,
		ALL = 4,
	}

	/// <summary>
	/// 受け取り種別(box_receive_type)
	/// </summary>
	public enum ReceiveType : long
	{
		LOGINBOARD = 4,						// ログインボード
		WELDAREN = 5,						// ウェルダレン
		FULL = 6,							// 所持上限
		ARENA_RANKING = 7,					// アリーナランキング
		COLLECTION = 8,						// コレクション
		ARENA_DAN = 9,						// アリーナ段位
		MISSION_RANKING = 10,				// ミッションランキング
		FULL_BOX_FIGHTER_POWERUP_ITEM = 11,	// ファイター強化アイテム所持上限
	}
}

namespace MstManager.Fighter
{
	/// <summary>
	/// ファイター強化アイテムの使用状態(is_use)
	/// </summary>
	public enum PowerUpItemIsUse : long
	{
		NOT_USED = 0,	// 未使用
	}
}

namespace MstManager.Item
{
	/// <summary>
	/// アイテムジャンル(item_genre)
	/// </summary>
	public enum Genre : long
	{
		VARIETY = 100,	// アイコン画像(item_file_name)を持つアイテム
	}
}
