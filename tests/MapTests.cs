using UnityEngine;
using Xunit;

public class MapTests
{
	[Fact]
	public void MapOpensScoreBoxOfOpenLevelAndGoLoadsIt()
	{
		Main main = Game.Start(("1highestLevel", 5), ("13score", 4321), ("13rating", 3));
		MapFlow.Continue(main, 1);
		Assert.Equal(MouseState.mapScreen, main.mouseState);
		Assert.Equal("matMapMountains", main.smBackground.material.name);
		UIButton panda = main.mapScreen.Get<UIButton>("btnPanda");

		MapFlow.Level(main, 2).Press();
		Game.Wait(2f);
		Assert.True(main.mapScreen.Get<bool>("scoreoverlay"));
		Assert.Equal(MapFlow.Level(main, 2).soNormal.trnMain.position.x, panda.soNormal.trnMain.position.x);
		Assert.Equal("3", main.mapScreen.Get<BitmapFont>("bflevel").text);
		Assert.Equal("4,321", main.mapScreen.Get<BitmapFont>("bfscore").text);
		Assert.NotNull(main.mapScreen.Get<SpriteObject>("soStars"));

		main.mapScreen.Get<UIButton>("btnScoreGo").Press();
		Game.Wait(4f);
		Assert.Null(main.mapScreen);
		Assert.Equal(MouseState.gameLevel, main.mouseState);
		Assert.Equal(3, main.gameLevel.level);
		Assert.Equal("Mountains3", main.smBackground.material.mainTexture.name);
	}

	[Fact]
	public void LockedLevelOpensNothingAndUnratedLevelReadsNew()
	{
		Main main = Game.Start(("1highestLevel", 5));
		MapFlow.Continue(main, 1);
		Assert.Equal(3, MapFlow.Level(main, 7).tag2);
		MapFlow.Level(main, 7).Press();
		Game.Wait(1f);
		Assert.False(main.mapScreen.Get<bool>("scoreoverlay"));

		MapFlow.Level(main, 4).Press();
		Game.Wait(1f);
		Assert.Equal("new level", main.mapScreen.Get<BitmapFont>("bfscore").text);
		Assert.Null(main.mapScreen.Get<SpriteObject>("soStars"));
	}

	[Fact]
	public void FirstCrossingOfTenOpensWorldMapOnce()
	{
		Main main = Game.Start(("1highestLevel", 10));
		MapFlow.Continue(main, 1);
		Assert.Equal(1, PlayerPrefs.GetInt("1bLevelOver10"));
		Assert.True(main.mapScreen.globalMap);
		Assert.Equal("matMapGlobal", main.smBackground.material.name);
		Assert.Equal("You have unlocked the next LAND!", main.Get<DialogBox>("dlg").Get<BitmapFont>("bf").text);

		main = Game.Restart();
		MapFlow.Continue(main, 1);
		Assert.False(main.mapScreen.globalMap);
		Assert.Equal("matMapDunes", main.smBackground.material.name);
	}

	[Fact]
	public void BackOpensWorldMapWhereALandOpensItsMap()
	{
		Main main = Game.Start(("1highestLevel", 12), ("1bLevelOver10", 1));
		MapFlow.Continue(main, 1);
		UIButton back = main.mapScreen.btnBack;
		Assert.False(back.hidden);
		back.Press();
		Game.Wait(3f);
		Assert.True(main.mapScreen.globalMap);
		MapFlow.Level(main, 0).Press();
		main.mapScreen.btnGo.Press();
		Game.Wait(3f);
		Assert.False(main.mapScreen.globalMap);
		Assert.Equal("matMapMountains", main.smBackground.material.name);
	}
}

public class LicenceTests
{
	[Fact]
	public void FirstEnemyRunsLicenceCheckThatFreezesPlayAndQuitsOnClick()
	{
		Main main = Game.Start();
		Flow.NewGameSkipped(main, "btnEasy");
		Game.Wait(1f);
		Assert.NotEmpty(main.gameLevel.baddieQueue);
		Assert.Single(main.baddieList);
		Assert.True(main.bFailedLicenseCheck);
		Assert.StartsWith("ERROR:", main.txtLicense.text);
		Assert.Contains("verify your license", main.txtLicense.text);
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal(-10000f, main.smBaddies.transform.position.x);
		Assert.False(Host.quit);
		Game.Click(240, 160);
		Assert.True(Host.quit);
	}
}
