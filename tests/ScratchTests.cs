using System;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class ScratchTests
{
	readonly ITestOutputHelper o;
	public ScratchTests(ITestOutputHelper o) { this.o = o; }

	[Fact]
	public void Explore()
	{
		Main main = Battle.StartLevel(4, 4, ("1gold", 100));
		GameLevel level = main.gameLevel;
		Baddie enemy = Battle.EnemyAt(main, 450);
		enemy.hitpoints = 1;
		Battle.Hit(main, enemy);
		o.WriteLine("gold " + level.gold + " start " + level.startgold);
		level.towerHitPoints = 1;
		for (int i = 0; i < 40; i++)
		{
			Game.Wait(0.5f);
			var dlg = Battle.Dialog(main);
			o.WriteLine(i + " state " + main.mouseState + " tower " + level.towerHitPoints + " died " + level.died + " gold " + level.gold + " bf " + (dlg?.bf?.text) + " pct " + level.percentcomplete);
			if (main.mouseState == MouseState.gameOverScreen) break;
			if (dlg?.bf != null && i % 3 == 0) Game.Click(240, 160);
		}
	}
}
