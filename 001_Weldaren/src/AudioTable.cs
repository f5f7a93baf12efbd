/// <summary>
/// サウンド再生リスト。各IDは AudioFixedID.SE の同じ効果音を指す。
/// </summary>
public class AudioTable
{
	/// <summary>
	/// Only const strings, so each name is fixed at compile time to its AudioFixedID.SE value and
	/// the class needs no instance.
	/// </summary>
	public class PlayLists
	{
		public const string CALLERO_SE_0001 = AudioFixedID.SE.TAP;
		public const string CALLERO_SE_0002 = AudioFixedID.SE.CANCEL;
		public const string CALLERO_SE_0097 = AudioFixedID.SE.LOGINBONUS_PUNCH;
		public const string CALLERO_SE_0098 = AudioFixedID.SE.LOGINBONUS_PRODUCTION;
	}
}
