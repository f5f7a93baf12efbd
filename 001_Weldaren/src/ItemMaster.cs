/// <summary>
/// アイテムマスタの定義
/// </summary>
public class ItemMaster
{
	/// <summary>
	/// アイテムジャンル(item_genre)
	/// </summary>
	public enum ITEM_GENRE : long
	{
		SKILL_CARD = (long)MstManager.Item.Genre.VARIETY,		// アイコン画像(item_file_name)を持つアイテム
	}

	/// <summary>
	/// オブジェクトタイプ(object_type)
	/// </summary>
	public enum OBJECT_TYPE : long
	{
		ITEM = Network.Pagedata.OBJECT_TYPE_ITEM,		// アイテム
	}
}
