/// <summary>
/// カードマスタの定義
/// </summary>
public class CardMaster
{
	/// <summary>
	/// カード種別(card_type)
	/// </summary>
	public enum CARD_TYPE
	{
		SKILL = 1,			// スキル
		DISABLE_ITEM = 2,	// サポート
		RECOVER_ITEM = 3,	// 回復
		ATTACK_ITEM = 4,	// アタック
	}
}
