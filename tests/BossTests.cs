using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class BossTests
{
	internal static Main Start(int highestLevel, bool crossedTen)
	{
		return Game.Start(("1highestLevel", highestLevel), ("1hintcharged", 1), ("1hintchamps", 1), ("1hintpandamania", 1),
			("1bLevelOver10", crossedTen ? 1 : 0), ("1bLevelOver20", 1), ("1bLevelOver30", 1), ("1bLevelOver40", 1));
	}

	/// <summary>Taps (every second) until the condition holds; returns each dialogue line and page seen.</summary>
	static List<string> TapUntil(Main main, System.Func<bool> done)
	{
		var seen = new List<string>();
		for (int i = 0; i < 120 && !done(); i++)
		{
			if (main.gameLevel.dlg?.btnScoreDone != null) main.gameLevel.dlg.btnScoreDone.Press();
			Game.Wait(0.5f);
			string line = main.gameLevel.dlg?.bf?.text;
			if (!string.IsNullOrEmpty(line) && !seen.Contains(line)) seen.Add(line);
			if (!seen.Contains(main.smBackground.material.name)) seen.Add(main.smBackground.material.name);
			if (i % 2 == 1 && !main.bFailedLicenseCheck) Game.Click(240, 160);
		}
		return seen;
	}

	[Fact]
	public void BossLevelFromIntroThroughFightToVillageEndAndNewLand()
	{
		Main main = Start(9, false);
		MapFlow.Continue(main, 1);
		MapFlow.Level(main, 9).Press();
		Game.Wait(2f);
		main.mapScreen.Get<UIButton>("btnScoreGo").Press();
		var intro = TapUntil(main, () => main.bFailedLicenseCheck);
		Assert.True(main.gameLevel.bossLevel);
		Assert.Contains("You dare to enter my land Panda?!!", intro);
		Assert.Contains("We'll see about that!", intro);
		Flow.PastLicenceCheck(main);

		Baddie boss = null, other = null;
		for (int i = 0; i < 3000 && other == null; i++)
		{
			Program.Run(0);
			foreach (Baddie b in main.baddieList) if (b.boss) boss = b; else other = b;
		}
		int hp = boss.hitpoints;
		Battle.Hit(main, boss);
		Assert.True(boss.hitpoints < hp);
		boss.hitpoints = 1;
		Battle.Hit(main, boss);
		Assert.True(boss.dead);
		for (int i = 0; i < 50 && !main.gameLevel.levelEnd; i++) Game.Wait(0.1f);
		Assert.True(other.dead);
		Assert.True(main.gameLevel.levelEnd);

		var end = TapUntil(main, () => main.mouseState == MouseState.mapScreen);
		Assert.Null(main.gameLevel.dlg.btnNormalBuy);
		Assert.Contains("Yay!! You have defeated our enemies and kept our valley safe!", end);
		Assert.Contains("matStory4", end);
		Assert.True(main.mapScreen.globalMap);
		Assert.Equal(1, PlayerPrefs.GetInt("1bLevelOver10"));
		Assert.Equal(10, PlayerPrefs.GetInt("1highestLevel"));
	}

	[Fact]
	public void EveryBossCanBeHit()
	{
		foreach (int level in new[] { 10, 20, 30, 40, 50 })
		{
			Main main = Start(level - 1, true);
			Baddie boss = Battle.StartBossLevel(main, level);
			int hp = boss.hitpoints;
			for (int shot = 0; shot < 8 && boss.hitpoints == hp; shot++) { Battle.Hit(main, boss); Game.Wait(0.5f); }
			Assert.True(boss.hitpoints < hp, boss.baddieType + " was not hit");
		}
	}

	[Fact]
	public void RockyKilledInTheLastStepOfItsSinkingIsGoneAndTheLevelEnds()
	{
		Main main = Start(39, true);
		Baddie rocky = Battle.StartBossLevel(main, 40);
		// Rocky sinks from its done state, its sprite 4 px shorter a step; 4 px high is the last step.
		bool sinking = false;
		for (int i = 0; i < 3000 && !(sinking && rocky.soBaddie.texHeight == 4); i++)
		{
			bool done = rocky.bossState == BossState.done;
			Program.Run(0);
			sinking |= done && rocky.bossState == BossState.emergingGround;
		}
		Assert.Equal((true, 4), (sinking, rocky.soBaddie.texHeight));
		// The level's cleanup destroys the dead on a 30-frame beat that the stand-in's fixed frames never
		// bring into this step, so the dead Rocky is handed to that cleanup here.
		rocky.TakeDamage(rocky.hitpoints);
		rocky.bRemove = true;
		main.Call("LevelCleanup");
		Game.Wait(1.5f);
		Assert.Null(rocky.soBaddie);
		Assert.Empty(main.baddieList);
		Assert.True(main.gameLevel.levelEnd);
	}

	[Fact]
	public void RockysBoulderRollsAlongTheGroundUnderIt()
	{
		Main main = Start(39, true);
		Battle.StartBossLevel(main, 40);
		// The placeholder background gives a flat path; the ground here rises 1 px every 10 px instead.
		for (int x = 0; x < main.terrainHeights.Length; x++) main.terrainHeights[x] += x / 10;
		// Rocky rolls its boulder once it is fully out of the ground; one that rolled before the slope is not watched.
		var before = main.smBaddies.sprites.FindAll(s => s.client.name == "so_trn_Boulder");
		Sprite rock = null;
		for (int i = 0; i < 3000 && rock == null; i++)
		{
			Program.Run(0);
			rock = main.smBaddies.sprites.Find(s => s.client.name == "so_trn_Boulder" && !before.Contains(s));
		}
		Assert.NotNull(rock);
		var heightsAboveGround = new HashSet<float>();
		while (main.smBaddies.sprites.Contains(rock))
		{
			Vector3 p = rock.client.transform.position;
			heightsAboveGround.Add(p.y - main.terrainHeights[(int)p.x]);
			Program.Run(0);
		}
		Assert.Single(heightsAboveGround);
	}

	[Fact]
	public void LastBossEndsTheGameWithEndingPagesThenMenu()
	{
		Main main = Start(49, true);
		Baddie boss = Battle.StartBossLevel(main, 50);
		boss.hitpoints = 1;
		for (int shot = 0; shot < 8 && !boss.dead; shot++) { Battle.Hit(main, boss); Game.Wait(0.5f); }
		var ending = TapUntil(main, () => main.mouseState == MouseState.menuScreen);
		Assert.Contains("matStory8", ending);
		Assert.Contains("matStory13", ending);
		Assert.Equal(MouseState.menuScreen, main.mouseState);
		Assert.Equal("matTitleScreen", main.smBackground.material.name);
	}
}
