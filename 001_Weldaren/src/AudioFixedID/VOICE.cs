/*
 * Maps voice-line names to string IDs of the form MV_xx_yyy. The middle part is 00 for shared
 * lines, 11 for the RYU set and 13 for the CHU set. The two character sets are laid out in
 * parallel, so a given last part means the same role in both. For example, 007 is SKILL_01 and 034
 * is GENERAL_ATTACK_01 for each character.
 */
namespace AudioFixedID
{
	public class VOICE
	{
		/// <summary>
		/// These three shared-group entries sit ahead of the character sets, while the rest of the
		/// 00 group is listed at the end of the class.
		/// </summary>
		public const string CONTINUE_GAME_START = "MV_00_011";
		public const string CONTINUE_GAME_OVER = "MV_00_012";
		public const string SYSTEM_VOICE_KO = "MV_00_016";
		/// <summary>
		/// The RYU block runs MV_11_001 to MV_11_038 with no gaps. 001 is puzzle start, 002 to 003
		/// are wins, 004 is the KO, 005 to 006 are damage, 007 to 021 are fifteen skills, 022 to
		/// 033 are COMMUNI lines and 034 to 038 are GENERAL lines.
		/// </summary>
		public const string RYU_PUZZLE_START = "MV_11_001";
		public const string RYU_WIN_01 = "MV_11_002";
		public const string RYU_WIN_02 = "MV_11_003";
		public const string RYU_LOSE_KO = "MV_11_004";
		public const string RYU_DAMAGE_01 = "MV_11_005";
		public const string RYU_DAMAGE_02 = "MV_11_006";
		public const string RYU_SKILL_01 = "MV_11_007";
		public const string RYU_SKILL_02 = "MV_11_008";
		public const string RYU_SKILL_03 = "MV_11_009";
		public const string RYU_SKILL_04 = "MV_11_010";
		public const string RYU_SKILL_05 = "MV_11_011";
		public const string RYU_SKILL_06 = "MV_11_012";
		public const string RYU_SKILL_07 = "MV_11_013";
		public const string RYU_SKILL_08 = "MV_11_014";
		public const string RYU_SKILL_09 = "MV_11_015";
		public const string RYU_SKILL_10 = "MV_11_016";
		public const string RYU_SKILL_11 = "MV_11_017";
		public const string RYU_SKILL_12 = "MV_11_018";
		public const string RYU_SKILL_13 = "MV_11_019";
		public const string RYU_SKILL_14 = "MV_11_020";
		public const string RYU_SKILL_15 = "MV_11_021";
		public const string RYU_COMMUNI_RANKING_TOP = "MV_11_022";
		public const string RYU_COMMUNI_RANKING_UP = "MV_11_023";
		public const string RYU_COMMUNI_LOGIN = "MV_11_024";
		public const string RYU_COMMUNI_EVENT = "MV_11_025";
		public const string RYU_COMMUNI_WIN_PAUSE_01 = "MV_11_026";
		public const string RYU_COMMUNI_WIN_PAUSE_02 = "MV_11_027";
		public const string RYU_COMMUNI_BLOW_OUT_01 = "MV_11_028";
		public const string RYU_COMMUNI_BLOW_OUT_02 = "MV_11_029";
		public const string RYU_COMMUNI_STANDBY_01 = "MV_11_030";
		public const string RYU_COMMUNI_STANDBY_02 = "MV_11_031";
		public const string RYU_COMMUNI_ATTACK_01 = "MV_11_032";
		public const string RYU_COMMUNI_ATTACK_02 = "MV_11_033";
		public const string RYU_GENERAL_ATTACK_01 = "MV_11_034";
		public const string RYU_GENERAL_ATTACK_02 = "MV_11_035";
		public const string RYU_GENERAL_SKILL_01 = "MV_11_036";
		public const string RYU_GENERAL_SKILL_02 = "MV_11_037";
		public const string RYU_GENERAL_SKILL_03 = "MV_11_038";
		/// <summary>
		/// The CHU block mirrors the RYU block entry for entry under MV_13. Adding or moving a role
		/// here keeps the two sets aligned only if the same last part is used in both.
		/// </summary>
		public const string CHU_PUZZLE_START = "MV_13_001";
		public const string CHU_WIN_01 = "MV_13_002";
		public const string CHU_WIN_02 = "MV_13_003";
		public const string CHU_LOSE_KO = "MV_13_004";
		public const string CHU_DAMAGE_01 = "MV_13_005";
		public const string CHU_DAMAGE_02 = "MV_13_006";
		public const string CHU_SKILL_01 = "MV_13_007";
		public const string CHU_SKILL_02 = "MV_13_008";
		public const string CHU_SKILL_03 = "MV_13_009";
		public const string CHU_SKILL_04 = "MV_13_010";
		public const string CHU_SKILL_05 = "MV_13_011";
		public const string CHU_SKILL_06 = "MV_13_012";
		public const string CHU_SKILL_07 = "MV_13_013";
		public const string CHU_SKILL_08 = "MV_13_014";
		public const string CHU_SKILL_09 = "MV_13_015";
		public const string CHU_SKILL_10 = "MV_13_016";
		public const string CHU_SKILL_11 = "MV_13_017";
		public const string CHU_SKILL_12 = "MV_13_018";
		public const string CHU_SKILL_13 = "MV_13_019";
		public const string CHU_SKILL_14 = "MV_13_020";
		public const string CHU_SKILL_15 = "MV_13_021";
		/// <summary>
		/// The COMMUNI entries come in pairs for pause, blow-out, standby and attack, e.g. 026 and
		/// 027 for WIN_PAUSE.
		/// </summary>
		public const string CHU_COMMUNI_RANKING_TOP = "MV_13_022";
		public const string CHU_COMMUNI_RANKING_UP = "MV_13_023";
		public const string CHU_COMMUNI_LOGIN = "MV_13_024";
		public const string CHU_COMMUNI_EVENT = "MV_13_025";
		public const string CHU_COMMUNI_WIN_PAUSE_01 = "MV_13_026";
		public const string CHU_COMMUNI_WIN_PAUSE_02 = "MV_13_027";
		public const string CHU_COMMUNI_BLOW_OUT_01 = "MV_13_028";
		public const string CHU_COMMUNI_BLOW_OUT_02 = "MV_13_029";
		public const string CHU_COMMUNI_STANDBY_01 = "MV_13_030";
		public const string CHU_COMMUNI_STANDBY_02 = "MV_13_031";
		public const string CHU_COMMUNI_ATTACK_01 = "MV_13_032";
		public const string CHU_COMMUNI_ATTACK_02 = "MV_13_033";
		public const string CHU_GENERAL_ATTACK_01 = "MV_13_034";
		public const string CHU_GENERAL_ATTACK_02 = "MV_13_035";
		public const string CHU_GENERAL_SKILL_01 = "MV_13_036";
		public const string CHU_GENERAL_SKILL_02 = "MV_13_037";
		public const string CHU_GENERAL_SKILL_03 = "MV_13_038";
		/// <summary>
		/// The shared group 00 uses 001 to 009 here plus 011, 012, 013 and 016 elsewhere in the
		/// class; 010, 014 and 015 are not listed.
		/// </summary>
		public const string TITLE_CALL = "MV_00_001";
		public const string ROUND_CALL = "MV_00_002";
		public const string GAME_OVER = "MV_00_003";
		public const string PERFECT = "MV_00_004";
		public const string YOU_WIN = "MV_00_005";
		public const string YOU_LOSE = "MV_00_006";
		public const string COMBO_01 = "MV_00_007";
		public const string COMBO_02 = "MV_00_008";
		public const string COMBO_03 = "MV_00_009";
		public const string STAMINA_RECOVERY_VOICE = "MV_00_013";
	}
}
