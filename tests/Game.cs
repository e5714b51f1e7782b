using System;
using System.IO;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the player's scene with a fresh preferences file and plays it as a player would.</summary>
public static class Game
{
	public static Main Start(params (string key, int value)[] prefs)
	{
		string path = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".txt");
		PlayerPrefs.path = path;
		foreach (var p in prefs) PlayerPrefs.SetInt(p.key, p.value);
		return Restart();
	}

	/// <summary>Builds the scene again on the same preferences file, as a new start of the game.</summary>
	public static Main Restart()
	{
		Main main = Program.BuildScene(PlayerPrefs.path);
		Program.Run(0.5f);
		return main;
	}

	public static void Click(float x, float y)
	{
		Input.SetButton(new Vector3(x, y), true);
		Program.Run(0);
		Input.SetButton(new Vector3(x, y), false);
		Program.Run(0.1f);
	}

	public static void Wait(float seconds) { Program.Run(seconds); }
}

public static class GameExtensions
{
	/// <summary>A field of the game's own objects, private ones included.</summary>
	public static T Get<T>(this object owner, string field)
	{
		var f = owner.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
		return (T)f.GetValue(owner);
	}

	/// <summary>Calls a method of the game's own objects, private ones included.</summary>
	public static object Call(this object owner, string method, params object[] args)
	{
		return owner.GetType().GetMethod(method, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic).Invoke(owner, args);
	}

	/// <summary>Taps the middle of a button, as a player would.</summary>
	public static void Press(this UIButton button)
	{
		Rect r = button.soNormal.mouseRect;
		Game.Click(r.x + r.width / 2, r.y + r.height / 2);
	}
}

public static class Flow
{
	/// <summary>Title menu → New Game → slot 1 ("New Game") → the given difficulty button.</summary>
	public static void NewGame(Main main, string difficultyButton)
	{
		main.Get<MenuScreen>("menuScreen").btnNewGame.Press();
		main.Get<UIButton>("btnSlot1D").Press();
		main.Get<UIButton>(difficultyButton).Press();
	}

	/// <summary>A new game in slot 1 whose story is skipped; ends when level 1 is loaded.</summary>
	public static void NewGameSkipped(Main main, string difficultyButton)
	{
		NewGame(main, difficultyButton);
		Game.Wait(2f);
		main.storyScreen.Get<UIButton>("btnSkip").Press();
		TapUntilLevel(main);
	}

	/// <summary>Taps through the story pages until the level is loaded; returns the pages' materials.</summary>
	public static System.Collections.Generic.List<string> TapUntilLevel(Main main)
	{
		var pages = new System.Collections.Generic.List<string>();
		for (int i = 0; i < 60 && !(main.mouseState == MouseState.gameLevel && main.gameLevel.bLoaded); i++)
		{
			Game.Wait(1.5f);
			if (main.smBackground.material != null) pages.Add(main.smBackground.material.name);
			if (main.mouseState == MouseState.storyScreen) Game.Click(240, 160);
		}
		return pages;
	}

	/// <summary>Behind the licence check: puts back what Main.DisableApp took away.</summary>
	public static void PastLicenceCheck(Main main)
	{
		for (int i = 0; i < 600 && !main.bFailedLicenseCheck; i++) Program.Run(0);
		Xunit.Assert.True(main.bFailedLicenseCheck);
		main.bFailedLicenseCheck = false;
		Time.timeScale = 1;
		main.ShowSpriteManagers();
		for (int i = 0; i < 600 && main.Get<LoadingScreen>("loadingScreen").loadItem != LoadItem.none; i++) Program.Run(0);
		Game.Wait(0.5f);
	}
}

public static class MapFlow
{
	/// <summary>Title menu → Continue → "Play" on the given slot; ends when the map is up.</summary>
	public static void Continue(Main main, int slot)
	{
		main.Get<MenuScreen>("menuScreen").btnContinue.Press();
		main.Get<UIButton>("btnSlot" + slot + "D").Press();
		Game.Wait(3f);
	}

	public static UIButton Level(Main main, int index)
	{
		return (UIButton)main.mapScreen.Get<System.Collections.ArrayList>("buttons")[index];
	}
}

public static class Battle
{
	/// <summary>Continue slot 1 (highest level as given, lands crossed, hints seen), pick the level on the map,
	/// Go, and play on behind the licence check; an enemy introduction is closed with Done.</summary>
	public static Main StartLevel(int level, int highestLevel, params (string key, int value)[] prefs)
	{
		var all = new System.Collections.Generic.List<(string, int)>(prefs) { ("1highestLevel", highestLevel), ("1hintcharged", 1), ("1hintchamps", 1), ("1hintpandamania", 1) };
		for (int l = 10; l <= 40; l += 10) all.Add(("1bLevelOver" + l, 1));
		Main main = Game.Start(all.ToArray());
		MapFlow.Continue(main, 1);
		MapFlow.Level(main, (level - 1) % 10).Press();
		Game.Wait(2f);
		main.mapScreen.Get<UIButton>("btnScoreGo").Press();
		Flow.PastLicenceCheck(main);
		if (main.gameLevel.paused) Dialog(main).btnDoneUpgrade.Press();
		return main;
	}

	/// <summary>Waits for an enemy other than the given one, and returns it.</summary>
	public static Baddie OtherEnemy(Main main, Baddie one)
	{
		for (int i = 0; i < 1200; i++)
		{
			foreach (Baddie b in main.baddieList) if (b != one && !b.dead) return b;
			Program.Run(0);
		}
		return null;
	}

	/// <summary>The most arrows added over the given seconds.</summary>
	public static int ArrowsFired(Main main, float seconds)
	{
		int before = main.arrowList.Count, most = 0;
		for (int i = 0; i < seconds * 60; i++) { Program.Run(0); most = System.Math.Max(most, main.arrowList.Count - before); }
		return most;
	}

	/// <summary>Places the enemy where a shot at 20 degrees and power 150 meets it, then shoots; runs
	/// until the arrow is in it, or 2 seconds. The most arrows added at once is returned.</summary>
	public static int Hit(Main main, Baddie enemy, System.Action aim = null)
	{
		enemy.soBaddie.MoveXInt(372 + (enemy.isFrozen > 0 ? 0 : enemy.walkSpeed * 0.4f));
		int arrows = enemy.arrowsInMe.Count, before = main.arrowList.Count, most = 0;
		if (aim == null) Shoot(20, 150); else aim();
		for (int i = 0; i < 120 && enemy.arrowsInMe.Count == arrows && !enemy.dead; i++)
		{
			Program.Run(0);
			most = System.Math.Max(most, main.arrowList.Count - before);
		}
		return most;
	}

	/// <summary>A shot whose aim is held until it is charged, released while the charged aim's wobble
	/// is back on 20 degrees.</summary>
	public static void ShootCharged(Main main)
	{
		Input.SetButton(new Vector3(240, 120), true);
		Program.Run(0);
		Input.mousePosition = new Vector3(240 + Mathf.Cos(20 * Mathf.Deg2Rad) * 75, 120 + Mathf.Sin(20 * Mathf.Deg2Rad) * 75);
		Program.Run(main.gameLevel.aimchargetime + 0.2f);
		Xunit.Assert.True(main.gameLevel.aimcharged);
		for (int i = 0; i < 30 && Mathf.Abs(main.gameLevel.aimArrow.fAng - 20) > 0.01f; i++) Program.Run(0);
		Input.SetButton(Input.mousePosition, false);
		Program.Run(0);
	}

	/// <summary>Continue slot 1 on the map of the boss level's land, Go, skip the boss intro, and play
	/// on behind the licence check until the boss is out; returns the boss.</summary>
	public static Baddie StartBossLevel(Main main, int level)
	{
		MapFlow.Continue(main, 1);
		MapFlow.Level(main, 9).Press();
		Game.Wait(2f);
		main.mapScreen.Get<UIButton>("btnScoreGo").Press();
		Game.Wait(2f);
		main.gameLevel.dlg.btnSkipBossIntro.Press();
		Flow.PastLicenceCheck(main);
		for (int i = 0; i < 600; i++)
		{
			foreach (Baddie b in main.baddieList) if (b.boss) return b;
			Program.Run(0);
		}
		return null;
	}

	/// <summary>Empties the queue and shoots every enemy left; ends when the score screen's Done is up.</summary>
	public static DialogBox WinLevel(Main main)
	{
		Baddie first = EnemyAt(main, 450);
		main.gameLevel.baddieQueue.Clear();
		for (int i = 0; i < 20 && main.baddieList.Count > 0; i++)
		{
			Baddie b = (Baddie)main.baddieList[0];
			b.hitpoints = 1;
			Hit(main, b);
			Game.Wait(0.5f);
		}
		for (int i = 0; i < 600 && (Dialog(main) == null || Dialog(main).btnScoreDone == null); i++) Program.Run(0.1f);
		return Dialog(main);
	}

	public static DialogBox Dialog(Main main) { return main.gameLevel.Get<DialogBox>("dlg"); }

	/// <summary>Waits until an enemy has walked in to x, and returns it.</summary>
	public static Baddie EnemyAt(Main main, float x)
	{
		for (int i = 0; i < 600 && (main.baddieList.Count == 0 || ((Baddie)main.baddieList[0]).soBaddie.trnMain.position.x > x); i++) Program.Run(0);
		return (Baddie)main.baddieList[0];
	}

	/// <summary>Press at a point, drag toward angle (degrees) for power/2 pixels, release: one shot.</summary>
	public static void Shoot(float angle, float power)
	{
		Vector3 from = new Vector3(240, 120);
		float r = angle * Mathf.Deg2Rad, d = power / 2;
		Input.SetButton(from, true);
		Program.Run(0);
		Input.mousePosition = new Vector3(from.x + Mathf.Cos(r) * d, from.y + Mathf.Sin(r) * d);
		Program.Run(0);
		Input.SetButton(Input.mousePosition, false);
		Program.Run(0);
	}
}
