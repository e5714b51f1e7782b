using UnityEngine;
using Xunit;

public class BattleTests
{
	[Fact]
	public void ArrowHitsKnocksBackAndKillsForGoldMissCutsComboEnemyHitsTower()
	{
		Main main = Battle.StartLevel(2, 4);
		GameLevel level = main.gameLevel;
		Baddie enemy = Battle.EnemyAt(main, 390);
		enemy.hitpoints = 50;
		int damage = level.GetArrowDamage(ArrowType.normal, level.normalLevel);
		Battle.Shoot(20, 150);
		float x = 0;
		for (int i = 0; i < 90 && enemy.hitpoints == 50; i++) { x = enemy.soBaddie.trnMain.position.x; Program.Run(0); }
		Assert.Equal(50 - damage, enemy.hitpoints);
		Assert.True(enemy.soBaddie.trnMain.position.x > x);
		Assert.Single(enemy.arrowsInMe);

		int gold = level.gold;
		enemy.hitpoints = 1;
		Game.Wait(1f);
		Battle.Shoot(20, 150);
		Game.Wait(1.5f);
		Assert.True(enemy.dead);
		Assert.Equal(gold + enemy.gold, level.gold);

		level.combo = 10;
		Battle.Shoot(-60, 100);
		Game.Wait(1.5f);
		Assert.Equal(7, level.combo);
		Assert.Equal(1, level.misses);

		int tower = level.towerHitPoints;
		for (int i = 0; i < 60 && level.towerHitPoints == tower; i++) Game.Wait(0.5f);
		Assert.True(level.towerHitPoints < tower);
	}
}
