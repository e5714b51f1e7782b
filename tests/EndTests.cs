using UnityEngine;
using Xunit;

public class EndTests
{
	static string deathMessage;

	/// <summary>Lets an enemy bring the tower down; ends on the game over screen.</summary>
	static GameOverScreen Die(Main main)
	{
		main.gameLevel.towerHitPoints = 1;
		return GameOver(main);
	}

	/// <summary>Runs on until the game over screen is up; notes the death message on the way.</summary>
	static GameOverScreen GameOver(Main main)
	{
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

	[Fact]
	public void AWordWiderThanTheDialogStandsWholeOnItsOwnLine()
	{
		Main main = Game.Start();
		// The dialog's font (DialogBox.CreateFonts) without its centring pass, which would loop within one frame.
		BitmapFont bf = new BitmapFont();
		bf.Init(main);
		bf.CreateAlphaFont(1, 18*10, 18, 14);
		bf.SetBounds(214, 54);
		bf.typeSpeed = 0.02f;
		bf.textJustify = TextJustify.center;
		bf.DisplayString("a word abcdefghijklmnopqrstuvwxyz ends", 10, 10, Color.white, true);
		Game.Wait(3f);
		Assert.False(bf.rendering);
		Assert.Equal(1 + 4 + 26 + 4, bf.letters.Count);
	}

	/// <summary>Brings the tower down with the enemy's hit. The tower falls 2 px a frame; 10 frames before the
	/// death sequence marks every enemy, the enemy sets off; then the marked go to the level's cleanup.</summary>
	static void TowerFallsWhile(Main main, Baddie enemy, System.Action setOff)
	{
		main.gameLevel.towerHitPoints = 1;
		main.gameLevel.TowerDamage(enemy.baddieType);
		for (int i = 0; i < 600 && main.gameLevel.soTower.texHeight > 20; i++) Program.Run(0);
		setOff();
		for (int i = 0; i < 600 && !enemy.bRemove; i++) Program.Run(0);
		// The cleanup's own 30-frame beat need not fall within a hop or a roll, so it is called here.
		main.Call("LevelCleanup");
		Assert.Null(enemy.soBaddie);
		GameOver(main);
	}

	[Fact]
	public void GameOverWhileAPebblesHopsDownReachesTheGameOverScreen()
	{
		Main main = Battle.StartLevel(31, 31);
		Baddie pebbles = Battle.EnemyAt(main, 450);
		Assert.Equal(BaddieType.rvPebbles, pebbles.baddieType);
		TowerFallsWhile(main, pebbles, () => main.StartCoroutine((System.Collections.IEnumerator)pebbles.Call("HopCR", pebbles.Get<float>("groundYPos"))));
	}

	[Fact]
	public void GameOverWhileRockysBoulderRollsReachesTheGameOverScreen()
	{
		Main main = BossTests.Start(39, true);
		Baddie rocky = Battle.StartBossLevel(main, 40);
		TowerFallsWhile(main, rocky, rocky.AttackRvRocky);
		Assert.DoesNotContain(main.smBaddies.sprites, s => s.client.name == "so_trn_Boulder");
	}
}
