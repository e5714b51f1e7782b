using UnityEngine;
using Xunit;

public class ArrowTests
{
	static Main Level()
	{
		return Battle.StartLevel(2, 4, ("1fireLevel", 2), ("1frostLevel", 1), ("1lightningLevel", 1), ("1volleyLevel", 2));
	}

	[Fact]
	public void ArrowBarSwitchesTypesEachWithItsEffectAndRecharge()
	{
		Main main = Level();
		GameLevel level = main.gameLevel;
		UIArrowButton[] bar = level.arrowBar.btnArrows;
		Baddie enemy = Battle.EnemyAt(main, 450);
		enemy.hitpoints = 1000;

		bar[1].Press();
		Assert.Equal(ArrowType.fire, level.arrowType);
		Battle.Hit(main, enemy);
		Assert.True(enemy.onFire > 0);
		Assert.True(bar[1].charging);
		Game.Wait(level.GetArrowRechargeTime(ArrowType.fire, 2) + 0.3f);
		Assert.False(bar[1].charging);

		bar[2].Press();
		Assert.Equal(ArrowType.frost, level.arrowType);
		Battle.Hit(main, enemy);
		Assert.True(enemy.isFrozen > 0);

		bar[3].Press();
		Battle.Hit(main, enemy);
		int hp = enemy.hitpoints;
		Game.Wait(2f);
		Assert.True(enemy.hitpoints < hp);

		bar[4].Press();
		Assert.Equal(ArrowType.volley, level.arrowType);
		Assert.Equal(3, Battle.Hit(main, enemy));
	}

	[Fact]
	public void ChargedAimRainsNormalArrowsAndSplashesFire()
	{
		Main main = Level();
		Baddie enemy = Battle.EnemyAt(main, 450), other = Battle.OtherEnemy(main, enemy);
		foreach (Baddie b in new[] { enemy, other }) { b.hitpoints = 1000; b.walkSpeed = 0; }
		enemy.soBaddie.MoveXInt(318);
		other.soBaddie.MoveXInt(360);
		Battle.ShootCharged(main);
		Assert.True(Battle.ArrowsFired(main, 1.5f) >= 5);
		Assert.Equal(0f, other.onFire);

		main.gameLevel.arrowBar.btnArrows[1].Press();
		Game.Wait(1f);
		// The rain knocked both back; they are put back so the splash reach does not hang on its hits.
		enemy.soBaddie.MoveXInt(318);
		other.soBaddie.MoveXInt(360);
		Battle.ShootCharged(main);
		Game.Wait(1f);
		Assert.True(other.onFire > 0);
	}
}
