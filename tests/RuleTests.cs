using UnityEngine;
using Xunit;

/// <summary>The rules battles rest on, checked in a running level.</summary>
public class RuleTests
{
	static int Damage(Main main, GameLand land, ArrowType type, bool charged)
	{
		// The land is set before Init so the shot reads it.
		main.gameLevel.gameLand = land;
		ArrowShot shot = new ArrowShot();
		shot.Init(-1, -1, main, 0, 60, 100, 5, 5, 1, type, charged);
		shot.Destroy();
		return shot.arrowDmg;
	}

	[Fact]
	public void ElementalDamageDependsOnLandAndChargeDoublesIt()
	{
		Main main = Battle.StartLevel(2, 4, ("1fireLevel", 2), ("1frostLevel", 2));
		Assert.Equal(7, Damage(main, GameLand.mountains, ArrowType.fire, false));
		Assert.Equal(10, Damage(main, GameLand.ice, ArrowType.fire, false));
		Assert.Equal(3, Damage(main, GameLand.lava, ArrowType.fire, false));
		Assert.Equal(4, Damage(main, GameLand.dunes, ArrowType.frost, false));
		Assert.Equal(2, Damage(main, GameLand.ice, ArrowType.frost, false));
		Assert.Equal(10, Damage(main, GameLand.lava, ArrowType.frost, false));
		Assert.Equal(3, Damage(main, GameLand.mountains, ArrowType.normal, false));
		Assert.Equal(6, Damage(main, GameLand.mountains, ArrowType.normal, true));
	}

	[Fact]
	public void ComboThresholdsRaisePandamaniaAndHitStreaksPayGoldOncePerTier()
	{
		Main main = Battle.StartLevel(2, 4);
		GameLevel level = main.gameLevel;
		Baddie enemy = Battle.EnemyAt(main, 450);
		ArrowShot arrow = new ArrowShot();

		// One hit short of both combo3x and 30 hits, so the next hit crosses both thresholds at
		// once.
		level.combo = level.combo3x - 1;
		level.hits = 29;
		int gold = level.gold;
		level.BaddieHit(enemy, 1, arrow);
		Assert.Equal(3, level.iPandamaniaLevel);
		Assert.Equal(30, level.iPandamaniaArrows);
		Assert.Equal(gold + 30, level.gold);

		// Dropping the combo keeps Pandamania at 3, and hit 31 pays nothing.
		level.combo = level.combo1x;
		level.BaddieHit(enemy, 1, arrow);
		Assert.Equal(3, level.iPandamaniaLevel);
		Assert.Equal(gold + 30, level.gold);

		level.hits = 49;
		level.BaddieHit(enemy, 1, arrow);
		Assert.Equal(gold + 30 + 50, level.gold);

		// A hit at combo5x leaves the combo there.
		level.combo = level.combo5x;
		level.BaddieHit(enemy, 1, arrow);
		Assert.Equal(level.combo5x, level.combo);
		Assert.Equal(5, level.iPandamaniaLevel);

		// A miss takes three off the combo and clears the hit streak, so reaching 30 hits again
		// pays the 30 gold a second time.
		level.BaddieMiss(arrow);
		Assert.Equal(level.combo5x - 3, level.combo);
		Assert.Equal(0, level.hits);
		level.hits = 29;
		level.BaddieHit(enemy, 1, arrow);
		Assert.Equal(gold + 30 + 50 + 30, level.gold);
	}
}
