using UnityEngine;
using Xunit;

public class MenuTests
{
	[Fact]
	public void NewGameSavesDifficultyShowsStoryAndLoadsLevelOne()
	{
		Main main = Game.Start();
		Flow.NewGame(main, "btnNormal");
		Assert.Equal(2, PlayerPrefs.GetInt("1difficulty"));
		Assert.Equal(MouseState.storyScreen, main.mouseState);
		var pages = Flow.TapUntilLevel(main);
		Assert.Contains("matStory2", pages);
		Assert.Contains("matStory3", pages);
		Assert.Contains("matStoryMountainsVillage", pages);
		Assert.Equal(MouseState.gameLevel, main.mouseState);
		Assert.Equal(1, main.gameLevel.level);
	}

	[Fact]
	public void SkippedIntroSkipsOnlyThatIntro()
	{
		Main main = Game.Start();
		Flow.NewGame(main, "btnEasy");
		Game.Wait(2f);
		main.storyScreen.Get<UIButton>("btnSkip").Press();
		var pages = Flow.TapUntilLevel(main);
		Assert.DoesNotContain("matStory2", pages);
		Assert.False(main.bNewGame);

		Flow.PastLicenceCheck(main);
		main.storyScreen.ShowNewGame();
		pages = Flow.TapUntilLevel(main);
		Assert.Contains("matStory2", pages);
		Assert.True(main.bNewGame);
	}

	[Fact]
	public void DeleteWipesSavedSlotAndCancelClosesPicker()
	{
		Main main = Game.Start(("1highestLevel", 5), ("1gold", 300), ("15score", 1234), ("15rating", 3));
		main.Get<MenuScreen>("menuScreen").btnNewGame.Press();
		Assert.Equal("Delete", main.Get<BitmapFont>("txtSlot1btn").text);
		main.Get<UIButton>("btnSlot1D").Press();
		Assert.Equal("You Sure?", main.Get<BitmapFont>("txtSlot1btn").text);
		Assert.Equal(5, PlayerPrefs.GetInt("1highestLevel"));
		main.Get<UIButton>("btnSlot1D").Press();
		Assert.Equal(-1, PlayerPrefs.GetInt("1highestLevel"));
		Assert.Equal(0, PlayerPrefs.GetInt("1gold"));
		Assert.Equal(-7, PlayerPrefs.GetInt("15score", -7));
		Assert.Equal(-7, PlayerPrefs.GetInt("15rating", -7));
		Assert.Equal("New Game", main.Get<BitmapFont>("txtSlot1btn").text);
		Assert.StartsWith("Empty", main.Get<BitmapFont>("txtSlot1").text);

		main.Get<UIButton>("btnCancel").Press();
		Assert.Null(main.Get<BitmapFont>("txtSelectSlot"));
		Assert.False(main.Get<MenuScreen>("menuScreen").btnNewGame.hidden);
		Assert.Equal(MouseState.menuScreen, main.mouseState);
	}

	[Fact]
	public void ContinueLoadsSlotSettingsAndOpensItsMap()
	{
		Main main = Game.Start(("2highestLevel", 14), ("2gold", 500), ("2fireLevel", 2), ("2difficulty", 3), ("2TowerLevelDunes", 3), ("2bLevelOver10", 1));
		MenuScreen menu = main.Get<MenuScreen>("menuScreen");
		Assert.False(menu.btnContinue.hidden);
		menu.btnContinue.Press();
		Assert.Equal("Play", main.Get<BitmapFont>("txtSlot2btn").text);
		main.Get<UIButton>("btnSlot2D").Press();
		Game.Wait(3f);
		Assert.Equal(MouseState.mapScreen, main.mouseState);
		Assert.Equal(2, main.slot);
		Assert.Equal(500, main.gameLevel.gold);
		Assert.Equal(2, main.gameLevel.fireLevel);
		Assert.Equal(3, main.gameLevel.towerLevelDunes);
		Assert.Equal(3, main.difficulty);
		Assert.False(main.mapScreen.globalMap);
		Assert.Equal(GameLand.dunes, main.mapScreen.Get<GameLand>("gameLand"));
		Assert.Equal("matMapDunes", main.smBackground.material.name);
	}

	[Fact]
	public void OptionsToggleApplySaveAndLoadOnNextStart()
	{
		Main main = Game.Start();
		main.Get<MenuScreen>("menuScreen").btnOptions.Press();
		Assert.Equal(MouseState.options, main.mouseState);
		main.Get<UIButton>("btnOptSound").Press();
		Assert.Equal(0f, main.asSoundFX.volume);
		main.Get<UIButton>("btnOptMusic").Press();
		Assert.Equal(0f, main.asMusic.volume);
		main.Get<UIButton>("btnOptAim").Press();
		main.Get<UIButton>("btnOptStretch").Press();
		Assert.True(main.bReverseAim && main.bFillScreen && !main.bSound && !main.bMusic);
		Assert.Equal(-7, PlayerPrefs.GetInt("OptSound", -7));
		main.Get<UIButton>("btnOptDone").Press();
		Assert.Equal(MouseState.menuScreen, main.mouseState);
		Assert.Equal(0, PlayerPrefs.GetInt("OptSound"));
		Assert.Equal(0, PlayerPrefs.GetInt("OptMusic"));
		Assert.Equal(1, PlayerPrefs.GetInt("OptAim"));
		Assert.Equal(1, PlayerPrefs.GetInt("OptFillScreen"));

		main = Game.Restart();
		Assert.True(main.bReverseAim && main.bFillScreen && !main.bSound && !main.bMusic);
		Assert.Equal(1.5f, Camera.main.aspect);
		Flow.NewGame(main, "btnHard");
		Flow.TapUntilLevel(main);
		Assert.Equal(0f, main.asMusic.volume);
	}

	[Fact]
	public void HowToPlayShowsThreePagesThenMenu()
	{
		Main main = Game.Start();
		main.Get<MenuScreen>("menuScreen").btnHowToPlay.Press();
		Assert.Equal(MouseState.howto, main.mouseState);
		foreach (string page in new[] { "matStory14", "matStory15", "matStory16" })
		{
			Game.Wait(1f);
			Assert.Equal(page, main.smBackground.material.name);
			Game.Click(240, 160);
		}
		Game.Wait(1f);
		Assert.Equal(MouseState.menuScreen, main.mouseState);
		Assert.Equal("matTitleScreen", main.smBackground.material.name);
	}
}
