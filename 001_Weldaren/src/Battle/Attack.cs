/*
 * Groups the battle animation and attack kinds and the shared skill attack timing constants.
 */
namespace Battle {
	public class Attack {
		public enum AnimType {
			ATTACKR = 0,
			ATTACKG,
			ATTACKB,
			DAMAGE,
			STOP_DAMAGE,
			DOWN,
			WIN,
			HIDE,
			RESET
		}

		public enum AttackType {
			EMPTY = 0,
			PLAYER_ATTACK,
			ENEMY_ATTACK,
			PLAYER_SKILL_ATTCK,
			ENEMY_SKILL_ATTACK
		}

		//enemyGauge.csと数値を合わせる
		public const int ENEMY_SKILL_ATTCK_DAMAGE = 100;

		public const float SKILL_ATTACK_ANIM_TIME = 0.83333f;	//! スキル攻撃アニメ時間を何秒で再生し終えるか
		/// <summary>
		/// Uses the same 0.83333 value as SKILL_ATTACK_ANIM_TIME.
		/// </summary>
		public const float SKILL_ATTACK_DAMAGE_TIME = 0.83333f;
	}
}
