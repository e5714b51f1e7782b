using System.Linq;
using UnityEngine;
using Xunit;

public class LevelTests
{
	[Fact]
	public void ComboThresholdEarnsPandamaniaWhoseButtonFiresTheFan()
	{
		Main main = Battle.StartLevel(2, 4);
		GameLevel level = main.gameLevel;
		Baddie enemy = Battle.EnemyAt(main, 450);
		enemy.hitpoints = 1000;
		level.combo = level.combo1x - 1;
		Battle.Hit(main, enemy);
		Assert.Equal(1, level.iPandamaniaLevel);
		Game.Wait(3f);
		Assert.False(level.btnPandamania.hidden);
		Assert.Equal(10, level.iPandamaniaArrows);
		int arrows = main.arrowList.Count;
		level.btnPandamania.Press();
		Assert.Equal(0, level.combo);
		Game.Wait(1f);
		Assert.Equal(arrows + 10, main.arrowList.Count);
		Game.Wait(3f);
		Assert.False(main.pandaMonium);
		Assert.False(level.Get<bool>("disableUI"));
	}

	[Fact]
	public void PauseButtonFreezesTimeAndMusicThenResumes()
	{
		Main main = Battle.StartLevel(2, 4);
		GameLevel level = main.gameLevel;
		Baddie enemy = Battle.EnemyAt(main, 450);
		level.btnPause.Press();
		Assert.True(level.paused);
		Assert.Equal(0f, Time.timeScale);
		Assert.False(main.asMusic.isPlaying);
		float x = enemy.soBaddie.trnMain.position.x;
		Game.Wait(1f);
		Assert.Equal(x, enemy.soBaddie.trnMain.position.x);
		level.btnPause.Press();
		Assert.False(level.paused);
		Assert.Equal(1f, Time.timeScale);
		Assert.True(main.asMusic.isPlaying);
		Game.Wait(1f);
		Assert.True(enemy.soBaddie.trnMain.position.x < x);
	}

	[Fact]
	public void LevelEndSavesProgressAndStatsShowsScoreAndSubmitsIt()
	{
		Main main = Battle.StartLevel(4, 3, ("1gold", 100));
		DialogBox dlg = Battle.WinLevel(main);
		GameLevel level = main.gameLevel;
		Assert.True(level.levelEnd);
		Assert.Equal(4, PlayerPrefs.GetInt("1highestLevel"));
		Assert.Equal(level.gold, PlayerPrefs.GetInt("1gold"));
		Assert.True(level.gold > 100);
		int score = PlayerPrefs.GetInt("14score", -1), rating = PlayerPrefs.GetInt("14rating", -1);
		Assert.True(score > 0);
		Assert.InRange(rating, 1, 4);
		Assert.Equal(level.gold - level.startgold, PlayerPrefs.GetInt("14gold"));
		Assert.Equal(new System.Collections.Generic.KeyValuePair<long, long>(score, 236263), OpenFeint.submitted.Last());

		BitmapFont toggle = dlg.Get<BitmapFont>("txtToggle");
		dlg.btnToggle.Press();
		Assert.Equal("Totals", toggle.text);
		dlg.btnToggle.Press();
		Assert.Equal("Scores", toggle.text);
		dlg.btnScoreDone.Press();
		Game.Wait(1f);
		Assert.NotNull(dlg.btnNormalBuy);
	}

	[Fact]
	public void UpgradeShopBuysRefusesAndSellsAllThenMap()
	{
		Main main = Battle.StartLevel(4, 3, ("1gold", 5000), ("1volleyLevel", 5));
		DialogBox dlg = Battle.WinLevel(main);
		dlg.btnScoreDone.Press();
		Game.Wait(1f);
		GameLevel level = main.gameLevel;
		int gold = level.gold;

		dlg.btnFireBuy.Press();
		Assert.Equal(800, dlg.Get<int>("iUpgradePrice"));
		dlg.btnUpgradeConfirmBuy.Press();
		Assert.Equal(1, level.fireLevel);
		Assert.Equal(1, PlayerPrefs.GetInt("1fireLevel"));
		Assert.Equal(gold - 800, level.gold);
		Assert.Equal(level.gold, PlayerPrefs.GetInt("1gold"));

		dlg.btnTowerBuy.Press();
		dlg.btnUpgradeConfirmBuy.Press();
		Assert.Equal(2, PlayerPrefs.GetInt("1TowerLevelMtn"));
		Assert.Equal(gold - 800 - 250, level.gold);

		dlg.btnVolleyBuy.Press();
		Assert.True(dlg.btnUpgradeConfirmBuy.hidden);

		level.gold = 0;
		dlg.btnFireBuy.Press();
		dlg.btnUpgradeConfirmBuy.Press();
		Assert.Equal(1, level.fireLevel);
		Assert.Equal("Not Enough Gold", dlg.Get<BitmapFont>("bf2").text);

		dlg.btnSellAll.Press();
		Assert.Equal("You Sure?", dlg.Get<BitmapFont>("txtSellAll").text);
		dlg.btnSellAll.Press();
		Assert.Equal(0, level.fireLevel);
		Assert.Equal(0, level.volleyLevel);
		Assert.Equal(800 + 800 + 1800 + 2500 + 5500 + 8000, level.gold);
		Assert.Equal(0, PlayerPrefs.GetInt("1volleyLevel"));

		dlg.btnDoneUpgrade.Press();
		Game.Wait(4f);
		Assert.Equal(MouseState.mapScreen, main.mouseState);
	}

	[Fact]
	public void NewEnemyStageShowsItsCardAndDoneStartsTheGong()
	{
		Main main = Game.Start(("1highestLevel", 3), ("1hintcharged", 1), ("1hintchamps", 1));
		MapFlow.Continue(main, 1);
		MapFlow.Level(main, 2).Press();
		Game.Wait(2f);
		main.mapScreen.Get<UIButton>("btnScoreGo").Press();
		Flow.PastLicenceCheck(main);
		Assert.True(main.gameLevel.paused);
		DialogBox dlg = Battle.Dialog(main);
		Assert.NotNull(dlg.btnDoneUpgrade);
		dlg.btnDoneUpgrade.Press();
		Assert.False(main.gameLevel.paused);
		Assert.Equal("LevelStart", main.asSoundFX.clip.name);
	}
}
