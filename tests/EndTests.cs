using UnityEngine;
using Xunit;

public class EndTests
{
	static string deathMessage;

	/// <summary>Lets an enemy bring the tower down; ends on the game over screen.</summary>
	static GameOverScreen Die(Main main)
	{
		main.gameLevel.towerHitPoints = 1;
		for (int i = 0; i < 120 && main.mouseState != MouseState.gameOverScreen; i++)
		{
			Game.Wait(0.5f);
			string text = main.gameLevel.dlg?.bf?.text;
			if (text != null && text.Contains("tower falls")) deathMessage = text;
		}
		Assert.Equal(MouseState.gameOverScreen, main.mouseState);
		return main.Get<GameOverScreen>("gameOverScreen");
	}

	[Fact]
	public void TowerFallsToGameOverWhereYesLeadsToShopAndMapAndNoToMenu()
	{
		Main main = Battle.StartLevel(4, 4, ("1gold", 100));
		GameLevel level = main.gameLevel;
		Baddie enemy = Battle.EnemyAt(main, 450);
		enemy.hitpoints = 1;
		Battle.Hit(main, enemy);
		Assert.True(level.gold > 100);
		GameOverScreen over = Die(main);
		Assert.True(level.died);
		Assert.Equal(100, level.gold);
		Assert.Contains("tower falls " + level.percentcomplete + "% into the battle", deathMessage);
		Assert.False(string.IsNullOrEmpty(level.dlg.bf.text));

		over.Get<UIButton>("btnYes").Press();
		Assert.Equal(MouseState.gameLevel, main.mouseState);
		Assert.NotNull(level.dlg.btnNormalBuy);
		level.dlg.btnDoneUpgrade.Press();
		Game.Wait(4f);
		Assert.Equal(MouseState.mapScreen, main.mouseState);
		Assert.Equal(3, level.level);

		main = Battle.StartLevel(4, 4);
		Die(main).Get<UIButton>("btnNo").Press();
		Assert.Equal(MouseState.menuScreen, main.mouseState);
	}
}
