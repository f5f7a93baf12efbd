/*
 * Maps sound-effect names to the string IDs the audio layer plays, as compile-time constants that
 * can be handed to AudioToolkitRequest.PlaySE, which takes a string ID. The entries are not in ID
 * order and the numbering has gaps, so a new value has to be checked against the whole list, not
 * just the last line.
 */
namespace AudioFixedID
{
	/// <summary>
	/// Holds only const strings. C# inlines constants where they are used, so code compiled against
	/// an old value keeps it until rebuilt.
	/// </summary>
	public class SE
	{
		public const string TAP = "CALLERO_SE_0001";
		public const string CANCEL = "CALLERO_SE_0002";
		public const string NG = "CALLERO_SE_0003";
		public const string SLIDE = "CALLERO_SE_0004";
		public const string STAMINA_RECOVERY = "CALLERO_SE_0005";
		public const string ITEM_GET = "CALLERO_SE_0006";
		public const string RARE_ITEM_GET = "CALLERO_SE_0007";
		public const string SKILL_COMPOSITION_SUCCESS = "CALLERO_SE_0008";
		public const string SKILL_COMPOSITION_BIG_SUCCESS = "CALLERO_SE_0009";
		public const string SKILL_COMPOSITION_GREAT_SUCCESS = "CALLERO_SE_0010";
		public const string SKILL_COMPOSITION = "CALLERO_SE_0011";
		public const string SKILL_EVOLVE = "CALLERO_SE_0012";
		public const string LOT = "CALLERO_SE_0013";
		public const string STORY_01 = "CALLERO_SE_0014";
		public const string STORY_02 = "CALLERO_SE_0015";
		public const string CHARA_DOWN_01 = "CALLERO_SE_0016";
		/// <summary>
		/// IDs 0018 to 0021 do not appear anywhere in this list.
		/// </summary>
		public const string CHARA_HIT_RANDAM = "CALLERO_SE_0017";
		public const string CHARA_BREAKDOWN = "CALLERO_SE_0022";
		public const string BLOCK_TAP = "CALLERO_SE_0023";
		public const string SKILL_START_EFFECT_01 = "CALLERO_SE_0024";
		public const string SKILL_START_BUTTON = "CALLERO_SE_0025";
		public const string SOUL_START_EFFECT_01 = "CALLERO_SE_0026";
		public const string SKILL_CUT_IN = "CALLERO_SE_0027";
		public const string CHARA_FINAL_HIT = "CALLERO_SE_0028";
		public const string KO = "CALLERO_SE_0029";
		public const string SKILL_ICON_SET = "CALLERO_SE_0030";
		/// <summary>
		/// After 0033 the list jumps to 0036; 0034 and 0035 are not listed.
		/// </summary>
		public const string GENERAL_COUNT = "CALLERO_SE_0033";
		public const string TITLE_START = "CALLERO_SE_0036";
		public const string BATTLE_FIGHT = "CALLERO_SE_0037";
		public const string HIT_DAMAGE_02 = "CALLERO_SE_0038";
		public const string HIT_DAMAGE_03 = "CALLERO_SE_0039";
		public const string HIT_DAMAGE_04 = "CALLERO_SE_0040";
		public const string HIT_DAMAGE_05 = "CALLERO_SE_0041";
		public const string HIT_DAMAGE_06 = "CALLERO_SE_0042";
		public const string HIT_DAMAGE_07 = "CALLERO_SE_0043";
		public const string BLOCK_LV2_TAP = "CALLERO_SE_0045";
		public const string BLOCK_LV3_TAP = "CALLERO_SE_0046";
		public const string COMBO_TAP_ATTACK = "CALLERO_SE_0052";
		public const string COMBO_TAP_01 = "CALLERO_SE_0053";
		public const string COMBO_TAP_02 = "CALLERO_SE_0054";
		public const string COMBO_TAP_03 = "CALLERO_SE_0055";
		public const string COMBO_TAP_04 = "CALLERO_SE_0056";
		public const string COMBO_TAP_05 = "CALLERO_SE_0057";
		public const string COMBO_TAP_06 = "CALLERO_SE_0058";
		public const string COMBO_TAP_07 = "CALLERO_SE_0059";
		public const string COMBO_TAP_08 = "CALLERO_SE_0060";
		public const string COMBO_TAP_09 = "CALLERO_SE_0061";
		public const string COMBO_TAP_10 = "CALLERO_SE_0062";
		public const string COMBO_START = "CALLERO_SE_0063";
		public const string RESULT_V_FRAME = "CALLERO_SE_0065";
		public const string RESULT_BEST_SCORE = "CALLERO_SE_0067";
		public const string RESULT_POINT = "CALLERO_SE_0068";
		public const string RESULT_GET_ITEM_ICON = "CALLERO_SE_0069";
		public const string TAB = "CALLERO_SE_0070";
		public const string ROUND_START = "CALLERO_SE_0072";
		/// <summary>
		/// UNROCK_ROUND is spelled this way in the code, and every reference must use that exact
		/// name.
		/// </summary>
		public const string UNROCK_ROUND = "CALLERO_SE_0073";
		public const string LEADER_SKILL_BOOT = "CALLERO_SE_0083";
		public const string FIRE_CELL_EXPLODE = "CALLERO_SE_0086";
		public const string FIRE_CELL_ACCUME = "CALLERO_SE_0087";
		public const string FIRE_CELL_LV3 = "CALLERO_SE_0088";
		public const string COMBO_LAST = "CALLERO_SE_0089";
		/// <summary>
		/// The two growth entries use 0094 and 0095 although they appear before the gauge entries
		/// 0090 to 0093, which shows again that line order says nothing about ID order.
		/// </summary>
		public const string GROWUP_LV2 = "CALLERO_SE_0094";
		public const string GROWUP_LV3 = "CALLERO_SE_0095";
		/// <summary>
		/// The gauge names step by 20 while their IDs step by 1: 0, 20, 40 and 60 map to 0090,
		/// 0091, 0092 and 0093.
		/// </summary>
		public const string SKILL_GAUGE_0 = "CALLERO_SE_0090";
		public const string SKILL_GAUGE_20 = "CALLERO_SE_0091";
		public const string SKILL_GAUGE_40 = "CALLERO_SE_0092";
		public const string SKILL_GAUGE_60 = "CALLERO_SE_0093";
		public const string SPIRIT_MERGER = "CALLERO_SE_0076";
		public const string SPIRIT_BLAST = "CALLERO_SE_0078";
		public const string ENEMY_TURN = "CALLERO_SE_0104";
		public const string HP_RECOVER = "CALLERO_SE_0084";
		public const string TUTORIAL_TIPS_OPEN = "CALLERO_SE_0099";
		public const string TUTORIAL_TIPS_ENDOK = "CALLERO_SE_0100";
		public const string TUTORIAL_OK = "CALLERO_SE_0101";
		public const string TUTORIAL_OPEN = "CALLERO_SE_0102";
		public const string LOGINBONUS_OPEN = "CALLERO_SE_0096";
		public const string LOGINBONUS_PUNCH = "CALLERO_SE_0097";
		public const string LOGINBONUS_PRODUCTION = "CALLERO_SE_0098";
		/// <summary>
		/// PRESS_MISS has the same value as SKILL_EVOLVE, so both names resolve to one ID and play
		/// the same effect. Anything keyed by ID cannot tell the two apart.
		/// </summary>
		public const string PRESS_MISS = "CALLERO_SE_0012";
		public const string BOOST_EQUIP = "CALLERO_SE_0105";
		/// <summary>
		/// The arena entries are the one run here that is both consecutive and in order, 0107 to
		/// 0110.
		/// </summary>
		public const string ARENA_VS_START = "CALLERO_SE_0107";
		public const string ARENA_RESULT_WIN = "CALLERO_SE_0108";
		public const string ARENA_RESULT_MOVE_BAR = "CALLERO_SE_0109";
		public const string ARENA_RESULT_RANK_UP = "CALLERO_SE_0110";
	}
}
