using Game;
using Xunit;

// The mission's unique target is judged on what the battle reported of the finishing blow: its colour (type 3) and its skill's fighter (type 13).
[Collection("engine")]
public class UniqueTargetTests
{
	[Fact]
	public void FinishingBlowMeetsOnlyItsOwnColourAndFighter()
	{
		TargetManager target = TargetManager.instance;
		Assert.False(target.checkTarget(3, 0)); // no finish yet is not a red finish

		// BattleManager.applyEnemyDamage on the kill by a green skill of fighter 12 in a combo of 4
		target.finishSkill();
		target.finishSkillFighter(12);
		target.finishAttribute(Tile.Types.GREEN);
		target.finishCombo(4);

		Assert.True(target.checkTarget(3, 1));
		Assert.False(target.checkTarget(3, 0));
		Assert.True(target.checkTarget(13, 12));
		Assert.False(target.checkTarget(13, 13));
	}
}
