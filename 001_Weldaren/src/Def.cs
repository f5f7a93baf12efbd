/// <summary>
/// 共通定義
/// </summary>
public class Def
{
	/// <summary>
	/// ダイアログセット(mst_dialog_set / ニュース詳細)の set_type
	/// </summary>
	public enum DIALOG_SET_TYPE
	{
		LABEL = 1,		// 文字
		PICTURE_S = 2,	// Sサイズ画像
		PICTURE_M = 3,	// Mサイズ画像
		PICTURE_L = 4,	// Lサイズ画像
	}

	/// <summary>
	/// カードのレアリティ(card_rarelity)
	/// </summary>
	public enum RANK_LEVEL
	{
		D = 1,
		C = 2,
		B = 3,
		A = 4,
		S = 5,
	}
}
