/*
 * Keeps a character-menu sub-screen choice in a static property that stays set across scene
 * changes.
 */
using UnityEngine;

public class MenuCharacterSceneData : System.SingletonMonoBehaviour<MenuCharacterSceneData>
{
	public enum SubScene
	{
		Home,
		CharacterSelect,
		CharacterEvolution,
		CharacterPowerUp,
		PowerUpItem,
		SkillList,
		SkillSetting,
		SkillPowerUp,
		SkillCollection,
	}

	public static SubScene mSubScene { get; set;}
}
