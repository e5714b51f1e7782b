/*
 * Runs the game's modal screens as coroutines hosted on Main. These are the boss intro talks,
 * enemy intro cards, help bubbles, the death message, the end-of-level score screen, the upgrade
 * shop and the village story scenes after every tenth level. Each entry point builds its own
 * sprites and bitmap fonts, starts a coroutine through main.StartCoroutine, and tears those
 * objects down again, so fields such as bf, bf2, soDialog and the buttons are shared and rebuilt
 * by whichever sequence is running. Screens hand off through flags: CloseScore sets closescore to
 * end the score loop and either opens the shop or sets bUpgradeDone, and WaitUpgradeDone polls
 * that flag before resetting level stats and choosing a village scene or the map. Dialogue steps
 * pair a Dialog* call with DialogWaitCR, which waits for typing to finish and then for a click or
 * a timeout. Init must run first because it caches the sprite managers the other methods use.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DialogBox
{
	/// <summary>
	/// Host for every coroutine in this class and the source of game state, audio and sprite
	/// managers. It is set only by Init.
	/// </summary>
	public Main		main;
	/// <summary>
	/// Cached from main in Init. Dialog bubbles, shop buttons, upgrade panels and the skip button
	/// are all created on this manager.
	/// </summary>
	private SpriteManager smGameObjects;
	private SpriteManager smBaddies;
	/// <summary>
	/// Timeout in seconds for WaitForClickCR, counted from the start of that wait. WaitForClickCR
	/// sets it back to 8 when it returns, so a lower value set just before a wait (the death
	/// sequence uses 6) lasts for that one wait only.
	/// </summary>
	public float	waitsecs = 8;
	/// <summary>
	/// Main typing font. CreateFonts, ShowUpgradeScreen, the death sequence and the help bubble
	/// each build a new one into this field. DialogText and the boss, panda and village bubbles
	/// draw through it, and most DialogWaitCR calls wait on it.
	/// </summary>
	public BitmapFont 	bf;
	/// <summary>
	/// Second font, used for the pet bubble and the shop's item description. UpgradeBuyClick
	/// rebuilds it only when it is null, so it survives between item picks until
	/// DestroyUpgradeScreen or DestroyFonts removes it.
	/// </summary>
	public BitmapFont 	bf2;
	/// <summary>
	/// Shared speech bubble. DialogBoss, DialogPanda and the village helpers move and tint it for
	/// each line instead of creating a new bubble.
	/// </summary>
	public SpriteObject soDialog;
	/// <summary>
	/// Boss sprite shown during an intro. It is created by the land's boss sequence and removed by
	/// BossIntroCleanup, which null-checks it.
	/// </summary>
	public SpriteObject soBoss;
	public SpriteObject soDialog2;
	/// <summary>
	/// Bubble tails. Each Dialog* helper places its tail relative to its bubble, so the tail
	/// follows the bubble to either side of the screen.
	/// </summary>
	public SpriteObject soArrow;
	public SpriteObject soArrow2;

	//--------------score stuff-----------------
	private SpriteObject soCongrats;
	/// <summary>
	/// Star-rating sprite built in ShowScoreNums from the rating value. CloseScore hides it rather
	/// than destroying it, and the next score screen creates a new one.
	/// </summary>
	private SpriteObject soStars;
	public UIButton		btnScoreDone;
	public UIButton		btnToggle;
	public UIButton		btnRank;
	public BitmapFont 	txtToggle;
	public BitmapFont	txtTmp1;
	/// <summary>
	/// Fraction from 0 to 1 of hits over hits plus misses. SequenceLevelEndCR sets it, and
	/// ShowScoreNums and ToggleScore read it again to print a percentage.
	/// </summary>
	float			accuracy = 0;
	/// <summary>
	/// Fraction from 0 to 1 of tower hit points left at level end, shown as a percentage.
	/// </summary>
	float			healthLeft = 0;
	/// <summary>
	/// Star count from 1 to 4, chosen from bestScorePercent.
	/// </summary>
	int 			rating = 0;
	
	/// <summary>
	/// Per-category points, set in SequenceLevelEndCR after scaling by levelModifier. ToggleScore
	/// prints them with a leading plus sign.
	/// </summary>
	int				highesthitScore = 0;
	int				hitscore = 0;
	int				missedscore = 0;
	int				accuracyScore = 0;
	int				goldScore = 0;
	int				pandamaniascore = 0;
	int				healthScore = 0;
	int				bullseyeScore = 0;
	int				airtimeScore = 0;
	int				runningScore = 0;
	int				shotdownScore = 0;
	int				shieldhitScore = 0;
	int				towerdamageScore = 0;
	/// <summary>
	/// This level's total points. It is saved to PlayerPrefs only when it beats the stored best for
	/// the same slot and level.
	/// </summary>
	int				score = 0;
	/// <summary>
	/// Sum of the stored best scores for levels 1 to 50 in the current slot, recomputed on every
	/// level end.
	/// </summary>
	int				totalscore = 0;
	/// <summary>
	/// Level-group multiplier applied to every category score; see the worked example in
	/// SequenceLevelEndCR.
	/// </summary>
	float			levelModifier = 0;
	/// <summary>
	/// Level score as a fraction of 1052742 × levelModifier, clamped at 0 from below. It is used
	/// only to choose the star rating.
	/// </summary>
	float			bestScorePercent = 0;
	
	/// <summary>
	/// Not assigned anywhere in this class.
	/// </summary>
	string	strLevelEnd;
	
	/// <summary>
	/// The ten score lines in screen order: total, level score, then four left-column and four
	/// right-column values. ToggleScore rebuilds bfScore3 to bfScore10, and DestroyScoreNums needs
	/// all ten to exist.
	/// </summary>
	BitmapFont bfScore1;
	BitmapFont bfScore2;
	BitmapFont bfScore3;
	BitmapFont bfScore4;
	BitmapFont bfScore5;
	BitmapFont bfScore6;
	BitmapFont bfScore7;
	BitmapFont bfScore8;
	BitmapFont bfScore9;
	BitmapFont bfScore10;
	
	/// <summary>
	/// False while the next ToggleScore press will show per-category points; true while it will
	/// show the raw stats again.
	/// </summary>
	bool			togglescore = false;
	/// <summary>
	/// Set by CloseScore. The polling loop at the end of ShowScoreNums checks it every 3 seconds to
	/// end the score coroutine.
	/// </summary>
	public bool		closescore = false;
	
	//---------------upgde screen stuff---------------
	public UIButton			btnNormalBuy;
	/// <summary>
	/// Shop buy buttons, one per arrow type plus the tower. InitUpgradeScreen creates them,
	/// GreyOutUpgradeBuy swaps their sprite when an item is maxed, and DestroyUpgradeScreen removes
	/// them.
	/// </summary>
	public UIButton			btnFireBuy;
	public UIButton			btnIceBuy;
	public UIButton			btnLightningBuy;
	public UIButton			btnVolleyBuy;
	public UIButton			btnTowerBuy;
	public UIButton			btnDoneUpgrade;
	public UIButton			btnSellAll;
	
	SpriteObject			soUpgrade;
	SpriteObject			soUpgradeBackground;
	BitmapFont 				txtSellAll;
	/// <summary>
	/// Tower icon on the UI manager, placed at the same x as btnTowerBuy.
	/// </summary>
	public UIButton			btnTower;
	
	/// <summary>
	/// Picture of the enemy on the intro card. It is created in SequenceBaddieIntroCR and destroyed
	/// in CloseBaddieIntro.
	/// </summary>
	SpriteObject			soPic;

	/// <summary>
	/// Skip button for boss intros, created by InitSkipBossIntro. BossIntroCleanup destroys it and
	/// expects it to exist.
	/// </summary>
	public UIButton			btnSkipBossIntro;
	
	/// <summary>
	/// Detail pane for the chosen upgrade: item icon, coin, cost number and confirm button.
	/// UpgradeBuyClick creates all four together, which is why DestroyUpgradeScreen tests only
	/// soUpgradeArrowType.
	/// </summary>
	SpriteObject			soUpgradeArrowType;
	SpriteObject			soUpgradeCoin;
	public UIButton			btnUpgradeConfirmBuy;
	BitmapFont				bfCost;
	/// <summary>
	/// Item last picked in the shop. ConfirmBuy buys this one, and the sell-all path sets it to
	/// ArrowType.none.
	/// </summary>
	public ArrowType 		atUpgradeType;
	/// <summary>
	/// Price of the next level of atUpgradeType, from GetUpgradePrice(at, 0). ConfirmBuy compares
	/// gold against it.
	/// </summary>
	public int				iUpgradePrice;
	
	/// <summary>
	/// Hand-off flag polled by WaitUpgradeDone every 15 ms. CloseScore sets it to skip the shop;
	/// WaitUpgradeDone clears it once it wakes.
	/// </summary>
	public bool 			bUpgradeDone = false;
	
    /// <summary>
    /// Step counter and per-step distance for MoveInXCR, kept as class fields rather than locals,
    /// so one slide runs at a time. moveSteps sets how many 20 ms steps a slide takes.
    /// </summary>
    int 					i = 0;
    float 					iStep = 0;
    int 					moveSteps = 15;
	
	/// <summary>
	/// Village scene sprites. Each village sequence creates them on the background manager and
	/// destroys them before it ends.
	/// </summary>
	SpriteObject			soVillage;
	SpriteObject			soPanda;
	SpriteObject			soBubble;
	SpriteObject			soTapContinue;
	/// <summary>
	/// Single stop flag read by every running fireworkCR. Setting it ends all of them, and each new
	/// fireworkCR clears it when it starts.
	/// </summary>
	private bool 			bStopFireWorks = false;
	
	//-----------------------------------
	// setup
	//-----------------------------------
	public void Init(Main csMain)
	{
		// Caches the two sprite managers that the other methods use through fields. Every sequence
		// depends on these fields, so Init must run before any of them.
		main		= csMain;
		smGameObjects = main.smGameObjects;
		smBaddies	= main.smBaddies;
	}
	
	public void ShowHelpBubble(string str)
	{
		// Returns at once. The bubble lives in SequenceHelpBubbleCR, which keeps main.helpbubble
		// true while it is on screen.
		main.StartCoroutine(SequenceHelpBubbleCR(str));
	}
	
	public void ShowBossSequence()
	{
		// Maps the current land to its boss intro. A land not listed here starts no sequence and
		// leaves the level as it is.
		switch( main.gameLevel.gameLand )
		{
		case GameLand.mountains:
			ShowSequence(DialogSequence.mountainBoss);
			break;
		case GameLand.dunes:
			ShowSequence(DialogSequence.duneBoss);
			break;
		case GameLand.ice:
			ShowSequence(DialogSequence.iceBoss);
			break;
		case GameLand.rockvalley:
			ShowSequence(DialogSequence.rockvalleyBoss);
			break;
		case GameLand.lava:
			ShowSequence(DialogSequence.lavaBoss);
			break;
		}
	}
	
	public void StopAllCoroutines()
	{
		// Every coroutine in this class is started through main, so this stops all of them, along
		// with any coroutine Main itself started.
		main.StopAllCoroutines();
	}
	
	public void ShowSequence(DialogSequence ds)
	{
		// Shows the sprite managers and border before the switch, so they are visible even for a
		// sequence value not listed below, which starts nothing.
		main.ShowSpriteManagers();
		main.ShowBorder();
		switch(ds)
		{
		case DialogSequence.mountainBoss:
			main.StartCoroutine(SequenceMountainBossCR());
			break;
		case DialogSequence.mountainVillage:
			main.StartCoroutine(SequenceMountainVillageEndCR());
			break;
		case DialogSequence.duneBoss:
			main.StartCoroutine(SequenceDuneBossCR());
			break;
		case DialogSequence.duneVillage:
			main.StartCoroutine(SequenceDuneVillageEndCR());
			break;
		case DialogSequence.iceBoss:
			main.StartCoroutine(SequenceIceBossCR());
			break;
		case DialogSequence.iceVillage:
			main.StartCoroutine(SequenceIceVillageEndCR());
			break;
		case DialogSequence.rockvalleyBoss:
			main.StartCoroutine(SequenceRockValleyBossCR());
			break;
		case DialogSequence.rockvalleyVillage:
			main.StartCoroutine(SequenceRockValleyVillageEndCR());
			break;
		case DialogSequence.lavaBoss:
			main.StartCoroutine(SequenceLavaBossCR());
			break;
		case DialogSequence.lavaVillage:
			main.StartCoroutine(SequenceLavaVillageEndCR());
			break;
		case DialogSequence.levelEnd:
			main.StartCoroutine(SequenceLevelEndCR());
			break;
		case DialogSequence.levelDeath:
			main.StartCoroutine(SequenceLevelDeathCR());
			break;
		}
	}
	
	/// <summary>
	/// Waits for one line of dialogue to be read. It polls every 0.2 s until font f stops typing,
	/// then waits for a click through WaitForClickCR. gameLevel.mouseDown is cleared before and
	/// after, so the press that advanced the line is not left set when control returns.
	/// </summary>
	IEnumerator DialogWaitCR(BitmapFont f)
	{
		main.gameLevel.mouseDown = false;
		while (f.rendering)
		{
			yield return new WaitForSeconds(0.2f);	
		}

		// WaitForClickCR also ends after waitsecs, so a line advances by itself if the player
		// never taps.
		yield return main.StartCoroutine(WaitForClickCR());
		
		main.gameLevel.mouseDown = false;
	}
	
	//-----------------------------------
	// dialog stuff
	//-----------------------------------	
	private void DialogBoss(string str, int height)
	{
		// Places the boss bubble 5 px in from the right edge at the given height and tints it red.
		// The tail sits 70 px in from the bubble's left edge and overlaps its bottom by 8 px. Text
		// starts 10 px right and 8 px down inside the bubble, the same inset all the bubble
		// helpers use.
		soDialog.MoveXYScreenInt(main.screenWidth-soDialog.texWidth-5, height, true);
		soArrow.MoveXYScreenInt(soDialog.screenX+70,soDialog.screenY+soDialog.screenHeight-8, true);
		soDialog.sprMain.SetColor(new Color(0.7f,0,0));
		soArrow.RotateY(0f, true);
		bf.DisplayString(str, soDialog.screenX+10, soDialog.screenY+8, new Color(1,1,1), true);
	}

	private void DialogPanda(string str, int height)
	{
		// Places the panda bubble 5 px from the left edge, with its tail 58 px in and flipped
		// horizontally, and tints it green. The boss and panda helpers move the same soDialog, so
		// only one of the two speakers is visible at a time.
		soDialog.MoveXYScreenInt(5, height, true);
		soArrow.MoveXYScreenInt(soDialog.screenX+58,soDialog.screenY+soDialog.screenHeight-8, true);
		soArrow.FlipHorizontal(true);
		soDialog.sprMain.Transform();
		soDialog.sprMain.SetColor(new Color(0,0.6f,0));
		bf.DisplayString(str, soDialog.screenX+10, soDialog.screenY+8, new Color(1,1,1), true);
	}

	public void DialogText(string str, float x, float y, bool clear)
	{
		// Truncates the coordinates to int (for example 12.9 becomes 12) and draws in white
		// through bf. The typeSpeed, bounds and justification are whatever the code that last
		// built bf set.
		bf.DisplayString(str, (int)x, (int)y, new Color(1,1,1), clear);	
	}
	
	private void DialogText2(string str, float x, float y, bool clear)
	{
		// Same as DialogText but through bf2, which the shop uses for item descriptions and the
		// not-enough-gold message.
		bf2.DisplayString(str, (int)x, (int)y, new Color(1,1,1), clear);	
	}
	
	private void DialogPet(string str)
	{
		// Shows the pet bubble in the lower right, 5 px from the right edge and 10 px above the
		// bottom, tinted yellow. Its tail is placed above the bubble (screenY minus the tail's
		// height plus 8), and the boss sequences flip soArrow2 vertically to match. bf2 is built
		// with typeSpeed 0, so the line appears at once.
		soDialog2.Show();
		soArrow2.Show();
		bf2.Show();
		soDialog2.MoveXYScreenInt(main.screenWidth-soDialog2.texWidth-5, main.screenHeight-soDialog2.texHeight-10, true);
		soArrow2.MoveXYScreenInt(soDialog2.screenX+35,soDialog2.screenY-soArrow2.screenHeight+8, true);
		soDialog2.sprMain.SetColor(new Color(0.7f,0.7f,0));
		bf2.DisplayString(str, soDialog2.screenX+10, soDialog2.screenY+8, new Color(1,1,1), true);
	}
	
	//-----------------------------------
	// end level 
	//-----------------------------------
	public void CloseScore()
	{
		//gameplay
		closescore = true;
		// Setting closescore lets the polling loop in ShowScoreNums exit on its next 3-second
		// check. The destroys below need all ten score fonts plus the done, rank and toggle
		// objects, which exist only once ShowScoreNums has finished drawing.
		DestroyScoreNums();
		
		//sprite objects
		soCongrats.DestroySprite();
		soCongrats = null;
		// Only hidden here; ShowScoreNums builds a fresh star sprite for each score screen.
		soStars.Hide();
		
		//buttons
		btnScoreDone.Destroy();
		btnScoreDone = null;
		btnRank.Destroy();
		btnRank = null;
		
		//toggle
		btnToggle.Destroy();
		btnToggle = null;
		txtToggle.Destroy();
		txtToggle = null;
		txtTmp1.Destroy();
		txtTmp1 = null;

		//show arrow bar
		main.gameLevel.arrowBar.Show();

		//clean up pandamania
		if (main.gameLevel.soPandamaniaLevel != null)
		{
			// Both pandamania objects may already be gone, so each is null-checked before it is
			// destroyed and cleared.
			main.gameLevel.soPandamaniaLevel.DestroySprite();
			main.gameLevel.soPandamaniaLevel	= null;	
		}
		if (main.gameLevel.btnPandamania != null)
		{
			main.gameLevel.btnPandamania.Destroy();
			main.gameLevel.btnPandamania		= null;
		}
		
		//clean up overlay sprite manager
		main.smOverlay.transform.position	= new Vector3(1000f, 1000f, 1000f);
		// Moves the overlay manager far off screen to (1000, 1000, 1000) and loads the "matEmpty"
		// material. This undoes SequenceLevelEndCR, which placed the overlay at z -14 with the
		// congrats material.
		main.smOverlay.material = (Material)Resources.Load("matEmpty");
		main.smOverlay.renderer.material = main.smOverlay.material;
		
		//get ready for next level
		main.gameAudio.StopSound();
		// Clearing bLoaded and re-enabling the UI prepares gameLevel for the next level before the
		// shop or the next scene takes over.
		main.gameLevel.bLoaded = false;
		main.gameLevel.EnableUI();
		
		//
		//show upgrades only for non-boss levels past the first
		//
		if (!main.gameLevel.bossLevel && main.gameLevel.highestLevel > 1)
		{ 
			//show upgrades
			ShowUpgradeScreen();
		}
		else
		{
			//bypass upgrades
			bUpgradeDone = true;
			// The shop is skipped on boss levels and while highestLevel is 1 or less. Because
			// bUpgradeDone is already true when WaitUpgradeDone starts, its loop exits on the
			// first check, and the stat reset and choice of next scene follow at once.
			main.StartCoroutine(WaitUpgradeDone());
		}
		
	}
		
	//-----------------------------------
	// show upgrade screen
	//-----------------------------------
	public void ShowUpgradeScreen()
	{
		//setup font
		bf = new BitmapFont();
		// bf is rebuilt left-aligned with 230 × 131 bounds for the shop's text; InitUpgradeScreen
		// then sets its typing speed. The shop stays open until bUpgradeDone becomes true, after
		// which WaitUpgradeDone tears it down.
		bf.Init(main);
		bf.CreateAlphaFont(1, 18*10, 18, 14);
		bf.textJustify	= TextJustify.left;
		bf.VCenter	= true;
		bf.SetBounds(230, 131);
		
		//init upgrade screen
		InitUpgradeScreen();
		
		//start upgrades
		main.StartCoroutine(WaitUpgradeDone());

	}
	/// <summary>
	/// Builds the end-of-level score screen. It hides the gameplay UI, fades in a backdrop on the
	/// overlay manager while applause plays, adds the Scores/Totals toggle, computes and saves the
	/// score, and sums the slot's total. It then hands off to ShowScoreNums, which stays running
	/// until CloseScore sets closescore.
	/// </summary>
	IEnumerator SequenceLevelEndCR()
	{
		//put tower and panda behind UI
		if (main.playMode == PlayMode.HD)
		{
			// In HD mode only, the tower and panda managers are pushed behind the UI.
			main.HideSpriteManagers(2);
		}
		main.ShowBorder();
		
		//put new default on overlay layer
		main.smOverlay.transform.position	= new Vector3(0f, 0f, -14f);
		// Brings the overlay manager forward to z -14 and gives it the congrats material.
		// CloseScore later moves it away again.
		main.smOverlay.material = (Material)Resources.Load("matCongrats");
		main.smOverlay.renderer.material = main.smOverlay.material;

		//hide UI components
		main.gameLevel.btnPause.Hide();
		if (main.gameLevel.btnPandamania != null)
		{
			main.gameLevel.btnPandamania.Hide();
		}
		if (main.gameLevel.soPandamaniaLevel != null)
		{
			main.gameLevel.soPandamaniaLevel.Hide();
		}
		main.gameLevel.soHealthBar.Hide();
		main.gameLevel.soHealthBarBG.Hide();
		main.gameLevel.arrowBar.Hide();
		main.gameLevel.arrowBar.soMeterBG.Hide();
		main.gameLevel.arrowBar.soMeterFG.Hide();
		main.gameLevel.arrowBar.soMeterStar.Hide();
		
		//create bg overlay
		soCongrats = new SpriteObject();
		soCongrats.Init(main, main.smOverlay);
		soCongrats.CreateSprite("soUpgradeBackground", 480, 320, 0, 0, 0, 0, 1);
		soCongrats.RemoveAlpha(1f, true);
		
		//start applause
		main.gameAudio.asMusic.volume = 0f;
		// Music is muted by setting its volume to 0 rather than stopped. InitUpgradeScreen and the
		// village sequences restore the volume from bMusic.
		main.gameAudio.PlaySoundWithStop(SoundFX.applause);
		
		//fade in bg
		main.storyScreen.fadeSteps = 50;
		// Sets storyScreen.fadeSteps to 50 before this fade. The value stays on storyScreen for
		// any later fade that does not set it.
		yield return main.StartCoroutine(main.storyScreen.FadeInCR(soCongrats));

		//score toggle
		btnToggle = new UIButton();
		btnToggle.Init(main, main.smUI, "btnslot1");
		// The toggle reuses the "btnslot1" button art, scaled 1.2 × 0.7. Its label is a separate
		// font, txtToggle, which ToggleScore rewrites.
		btnToggle.CreateNormal(83,36,223,2,75,240, 3);
		btnToggle.soNormal.SetSize2(1.2f, 0.7f);
	
		txtToggle = new BitmapFont();
		txtToggle.Init(main);
		txtToggle.CreateAlphaFont(1, 18*10, 18, 14);
		txtToggle.typeSpeed	= 0f;
		txtToggle.textJustify	= TextJustify.center;
		txtToggle.VCenter	= true;
		txtToggle.DisplayString("Scores", 112, 259, new Color(0,0,0), true);
		
		//disable ui
		main.gameLevel.DisableUI();
		
		//calculate score
		levelModifier	= 0.5f + Mathf.Abs(main.gameLevel.level / 10) *  0.15f;
		// Hits over all shots: 30 hits and 10 misses give 30/40 = 0.75.
		accuracy 		= main.gameLevel.totalhits / ((float)main.gameLevel.misses+(float)main.gameLevel.totalhits);
		healthLeft 		= (float)main.gameLevel.towerHitPoints / (float)main.gameLevel.towerHitPointsMax;
		// Only a streak longer than 1 earns points: a best streak of 1 gives (1-1) × 1032 = 0.
		highesthitScore = (main.gameLevel.highesthits-1) * 1032;
		hitscore 		= main.gameLevel.totalhits * 343;
		missedscore 	= main.gameLevel.misses * 343;
		// The fraction is scaled to a percentage first: accuracy 0.75 gives 10321 × 75 = 774075
		// before the level multiplier.
		accuracyScore 	= (int)(10321 * (accuracy*100));
		healthScore 	= (int)(312 * (healthLeft*100));
		// Earns 52 points per gold gained during the level. It goes negative when gold ends below
		// startgold, which is why bestScorePercent is clamped below.
		goldScore 		= (main.gameLevel.gold - main.gameLevel.startgold) * 52;
		pandamaniascore = main.gameLevel.pandamaniaused * 5000;
		bullseyeScore 	= main.gameLevel.totalbullseye * 832;
		airtimeScore 	= main.gameLevel.totalairtimes * 932;
		runningScore 	= main.gameLevel.totalrunning * 731;
		shotdownScore 	= main.gameLevel.totalshotdown * 532;
		shieldhitScore 	= main.gameLevel.totalshieldhits * 632;
		// Earns 211 per hit point the tower lost, from max minus current.
		towerdamageScore= (main.gameLevel.towerHitPointsMax - main.gameLevel.towerHitPoints) * 211;
		
		// Accuracy and health get the full multiplier. The other categories are scaled, cast to
		// int, and then halved with integer division. For example, 10 hits give 3430, which × 0.8
		// = 2744, and /2 = 1372.
		accuracyScore	= (int)(accuracyScore * levelModifier);
		healthScore 	= (int)(healthScore * levelModifier);
		highesthitScore	= (int)(highesthitScore * levelModifier)/2;
		hitscore 		= (int)(hitscore * levelModifier)/2;
		missedscore 	= (int)(missedscore * levelModifier)/2;
		goldScore 		= (int)(goldScore * levelModifier)/2;
		pandamaniascore = (int)(pandamaniascore * levelModifier)/2;
		bullseyeScore 	= (int)(bullseyeScore * levelModifier)/2;
		airtimeScore 	= (int)(airtimeScore * levelModifier)/2;
		runningScore 	= (int)(runningScore * levelModifier)/2;
		shotdownScore 	= (int)(shotdownScore * levelModifier)/2;
		shieldhitScore 	= (int)(shieldhitScore * levelModifier)/2;
		towerdamageScore= (int)(towerdamageScore * levelModifier)/2;
		
		// The level score adds exactly the ten terms named here.
		score = highesthitScore + hitscore + accuracyScore + goldScore + pandamaniascore +
				bullseyeScore + airtimeScore + runningScore + shotdownScore + healthScore;
		
		// The reference scales with the level group: with multiplier 0.8 it is 842193.6, so a
		// score of 600000 gives about 0.712.
		bestScorePercent = (float)score / (1052742*levelModifier);
		if (bestScorePercent < 0)
		{
			bestScorePercent = 0;	
		}
		
		//stars
		rating = 1;
		// Truncates the percentage and keeps the highest threshold passed: 71 gives 3 stars, 90 or
		// more gives 4, and anything below 40 (0 included) gives 1.
		if ((int)(bestScorePercent*100) >= 0)
		{
			rating = 1;
		}
		if ((int)(bestScorePercent*100) >= 40)
		{
			rating = 2;
		}
		if ((int)(bestScorePercent*100) >= 70)
		{
			rating = 3;
		}
		if ((int)(bestScorePercent*100) >= 90)
		{
			rating = 4;
		}
		
		//random tmp text field
		txtTmp1 = new BitmapFont();
		txtTmp1.Init(main);
		txtTmp1.CreateAlphaFont(1, 18*10, 18, 14);
		txtTmp1.typeSpeed		= 0f;
		txtTmp1.textJustify	= TextJustify.center;
		txtTmp1.VCenter	= true;

		//save if better score
		int prevScore = PlayerPrefs.GetInt(""+main.slot+main.gameLevel.level+"score");
		if (score > prevScore)
		{			
			// Every stat below is stored only together with a better score, so the saved set
			// always describes the best run.
			PlayerPrefs.SetInt(""+main.slot+main.gameLevel.level+"highesthit",main.gameLevel.highesthits);
			PlayerPrefs.SetInt(""+main.slot+main.gameLevel.level+"totalhits",main.gameLevel.totalhits);
			PlayerPrefs.SetInt(""+main.slot+main.gameLevel.level+"totalmisses",main.gameLevel.misses);
			PlayerPrefs.SetInt(""+main.slot+main.gameLevel.level+"hits",main.gameLevel.totalhits);
			PlayerPrefs.SetInt(""+main.slot+main.gameLevel.level+"accuracy",(int)(accuracy*100));
			PlayerPrefs.SetInt(""+main.slot+main.gameLevel.level+"healthLeft",(int)(healthLeft*100));
			PlayerPrefs.SetInt(""+main.slot+main.gameLevel.level+"gold",main.gameLevel.gold - main.gameLevel.startgold);
			PlayerPrefs.SetInt(""+main.slot+main.gameLevel.level+"pandamanias",main.gameLevel.pandamaniaused);
			PlayerPrefs.SetInt(""+main.slot+main.gameLevel.level+"totalbullseyes",main.gameLevel.totalbullseye);
			PlayerPrefs.SetInt(""+main.slot+main.gameLevel.level+"totalairtimes",main.gameLevel.totalairtimes);
			PlayerPrefs.SetInt(""+main.slot+main.gameLevel.level+"totalrunning",main.gameLevel.totalrunning);
			PlayerPrefs.SetInt(""+main.slot+main.gameLevel.level+"totalshotdown",main.gameLevel.totalshotdown);
			PlayerPrefs.SetInt(""+main.slot+main.gameLevel.level+"totalblocked",main.gameLevel.totalshieldhits);
			// Stores the percentage of tower health lost: 45 of 60 hit points left is 75 %, stored
			// as 25.
			PlayerPrefs.SetInt(""+main.slot+main.gameLevel.level+"towerdamage",100 - (int)((float)main.gameLevel.towerHitPoints / (float)main.gameLevel.towerHitPointsMax*100));
			PlayerPrefs.SetInt(""+main.slot+main.gameLevel.level+"score",score);
			PlayerPrefs.SetInt(""+main.slot+main.gameLevel.level+"rating",rating);
		}
		
		//get total score
		totalscore = 0;
		// Reads levels 1 to 50 with a default of -1 and skips missing entries. It runs after the
		// save above, so the total already includes this level's new best.
		for (int i=1; i <= 50; i++)
		{
			int ts = PlayerPrefs.GetInt(""+main.slot+i+"score", -1);
			if (ts != -1)
			{
				totalscore += ts;
			}
		}
		
		//show values
		yield return main.StartCoroutine(ShowScoreNums(1));
	}
	
	/// <summary>
	/// Reveals the ten score lines one after another, each animated by ScorePulse, so the reveal
	/// takes about three 5 ms steps per character. It then adds the star rating, the done and rank
	/// buttons and the leaderboard submission. The closing loop polls closescore every 3 s, so the
	/// coroutine ends up to 3 s after CloseScore.
	/// </summary>
	IEnumerator ShowScoreNums(int page)
	{
		//clean up score
		if (bfScore1 != null)
		{
			// Fonts from an earlier pass are cleared only when a set already exists, and only
			// bfScore1 is tested for that.
			bfScore1.ClearLetters();
			bfScore2.ClearLetters();		
			bfScore3.ClearLetters();
			bfScore4.ClearLetters();
			bfScore5.ClearLetters();
			bfScore6.ClearLetters();
			bfScore7.ClearLetters();
			bfScore8.ClearLetters();
			bfScore9.ClearLetters();
			bfScore10.ClearLetters();
		}
			
		//total
		bfScore1 = CreateScoreFont();
		// The total and level score are drawn in yellow in the right column; the stat lines below
		// are green in two columns at x 245 and 415.
		bfScore1.DisplayString(""+AddCommas(totalscore), 395, 95, new Color(1,1,0), true);
		yield return main.StartCoroutine(ScorePulse(bfScore1, 3));
		
		//level score
		bfScore2 = CreateScoreFont();
		bfScore2.DisplayString(""+AddCommas(score), 395, 122, new Color(1,1,0), true);
		yield return main.StartCoroutine(ScorePulse(bfScore2, 3));
		
		//accuracy
		bfScore3 = CreateScoreFont();
		// The percentage is truncated: accuracy 0.756 prints as 75%.
		bfScore3.DisplayString(""+AddCommas((int)(accuracy*100))+"%", 245, 182, new Color(0,1,0), true);
		yield return main.StartCoroutine(ScorePulse(bfScore3, 3));
		
		//health left
		bfScore4 = CreateScoreFont();
		bfScore4.DisplayString(""+AddCommas((int)(healthLeft*100))+"%", 245, 199, new Color(0,1,0), true);
		yield return main.StartCoroutine(ScorePulse(bfScore4, 3));

		//highest hit streak
		bfScore5 = CreateScoreFont();
		bfScore5.DisplayString(""+AddCommas(main.gameLevel.highesthits), 245, 216, new Color(0,1,0), true);
		yield return main.StartCoroutine(ScorePulse(bfScore5, 3));
		
		//pandamanias
		bfScore6 = CreateScoreFont();
		bfScore6.DisplayString(""+AddCommas(main.gameLevel.pandamaniaused), 245, 234, new Color(0,1,0), true);
		yield return main.StartCoroutine(ScorePulse(bfScore6, 3));
		
		//bullseyes
		bfScore7 = CreateScoreFont();
		bfScore7.DisplayString(""+AddCommas(main.gameLevel.totalbullseye), 415, 182, new Color(0,1,0), true);
		yield return main.StartCoroutine(ScorePulse(bfScore7, 3));

		//airtime
		bfScore8 = CreateScoreFont();
		bfScore8.DisplayString(""+AddCommas(main.gameLevel.totalairtimes), 415, 199, new Color(0,1,0), true);
		yield return main.StartCoroutine(ScorePulse(bfScore8, 3));
		
		//running
		bfScore9 = CreateScoreFont();
		bfScore9.DisplayString(""+AddCommas(main.gameLevel.totalrunning), 415, 216, new Color(0,1,0), true);
		yield return main.StartCoroutine(ScorePulse(bfScore9, 3));
		
		//shot down
		bfScore10 = CreateScoreFont();
		bfScore10.DisplayString(""+AddCommas(main.gameLevel.totalshotdown), 415, 234, new Color(0,1,0), true);
		yield return main.StartCoroutine(ScorePulse(bfScore10, 3));
				
		//wait for a hot sec
		yield return new WaitForSeconds(0.1f);

		//star rating sprite object
		soStars = new SpriteObject();
		soStars.Init(main, main.smUI);
		switch (rating)
		{
		case 1:
			// The source x moves by 59, the sprite's width, for each extra star: 337 for one star,
			// 278, 219, and 160 for four. A rating outside 1 to 4 would leave soStars without a
			// sprite.
			soStars.CreateSprite("star",59,26,337,456,335,137,10);
			break;
		case 2:
			soStars.CreateSprite("star",59,26,278,456,335,137,10);
			break;
		case 3:
			soStars.CreateSprite("star",59,26,219,456,335,137,10);
			break;
		case 4:
			soStars.CreateSprite("star",59,26,160,456,335,137,10);
			break;
		}		
		// Reports the star rating through main's event logger with the rating as text.
		main.logFlurryEvnt("StarRating", ""+rating);
		main.gameLevel.gameFeedback.Pulsate(soStars,3,100000,true,true);
		
		//done button
		btnScoreDone  = new UIButton();
		btnScoreDone.Init(main, main.smUI, "done");
		// The done button is the control that leads to CloseScore, whose teardown needs everything
		// created in this coroutine.
		btnScoreDone.CreateNormal(118,45,374,327,305,250, 10);
		
		//leaderboard button
		btnRank = new UIButton();
		btnRank.Init(main,main.smOverlay, "btnRank");
		btnRank.CreateNormal(118, 50, 0, 320, 178, 250, 10);
		// The leaderboard button is created everywhere but stays visible only on the iPhone player
		// runtime.
		if (Application.platform != RuntimePlatform.IPhonePlayer)
		{
			btnRank.Hide();
		}
		
		// Both managers are re-sorted after sprites were added to them, so the new buttons and
		// stars draw in order.
		main.smOverlay.SortDrawingOrder();
		main.smUI.SortDrawingOrder();
		
		// Submit a high score
		OpenFeint.SubmitHighScore((long)score, (long)(main.GetLeaderBoardID(main.gameLevel.level)));		
		
		//button callback
		while(!closescore)
		{
			// Holds the coroutine open until closescore is set; this loop is what keeps
			// SequenceLevelEndCR waiting.
			yield return new WaitForSeconds(3.0f);
		}
	}
	
	public void ToggleScore()
	{
		//make sure scores are there
		if (bfScore1 == null)
		{
			// Does nothing until ShowScoreNums has created the first score font.
			return;	
		}
		
		//switch string
		if (txtToggle.text == "Scores")
		{
			// The label swaps on each press. After the first press it reads "Totals" while
			// category points are shown, so it always names the view the next press will bring
			// back.
			txtToggle.DisplayString("Totals", 112, 259, new Color(0,0,0), true);
		}
		else
		{
			txtToggle.DisplayString("Scores", 112, 259, new Color(0,0,0), true);
		}

		//clean up all scores
		bfScore3.ClearLetters();
		bfScore4.ClearLetters();
		bfScore5.ClearLetters();
		bfScore6.ClearLetters();
		bfScore7.ClearLetters();
		bfScore8.ClearLetters();
		bfScore9.ClearLetters();
		bfScore10.ClearLetters();
		
		// When true, shows the raw stats (percentages and counts). When false, shows the scaled
		// category points with a plus sign. The flag flips at the end of each call.
		if (togglescore)
		{
			//accuracy
			bfScore3 = CreateScoreFont();
			bfScore3.DisplayString(""+AddCommas((int)(accuracy*100))+"%", 245, 182, new Color(0,1,0), true);

			//health left
			bfScore4 = CreateScoreFont();
			bfScore4.DisplayString(""+AddCommas((int)(healthLeft*100))+"%", 245, 199, new Color(0,1,0), true);

			//highest hit streak
			bfScore5 = CreateScoreFont();
			bfScore5.DisplayString(""+AddCommas(main.gameLevel.highesthits), 245, 216, new Color(0,1,0), true);

			//pandamanias
			bfScore6 = CreateScoreFont();
			bfScore6.DisplayString(""+AddCommas(main.gameLevel.pandamaniaused), 245, 234, new Color(0,1,0), true);

			//bullseyes
			bfScore7 = CreateScoreFont();
			bfScore7.DisplayString(""+AddCommas(main.gameLevel.totalbullseye), 415, 182, new Color(0,1,0), true);

			//airtime
			bfScore8 = CreateScoreFont();
			bfScore8.DisplayString(""+AddCommas(main.gameLevel.totalairtimes), 415, 199, new Color(0,1,0), true);
			
			//running
			bfScore9 = CreateScoreFont();
			bfScore9.DisplayString(""+AddCommas(main.gameLevel.totalrunning), 415, 216, new Color(0,1,0), true);
			
			//shot down
			bfScore10 = CreateScoreFont();
			bfScore10.DisplayString(""+AddCommas(main.gameLevel.totalshotdown), 415, 234, new Color(0,1,0), true);
		}
		else
		{
			//accuracy score
			bfScore3 = CreateScoreFont();
			bfScore3.DisplayString("+"+AddCommas(accuracyScore), 245, 182, new Color(0,1,0), true);

			//health score
			bfScore4 = CreateScoreFont();
			bfScore4.DisplayString("+"+AddCommas(healthScore), 245, 199, new Color(0,1,0), true);

			//highest score
			bfScore5 = CreateScoreFont();
			bfScore5.DisplayString("+"+AddCommas(highesthitScore), 245, 216, new Color(0,1,0), true);

			//pandamanias
			bfScore6 = CreateScoreFont();
			bfScore6.DisplayString("+"+AddCommas(pandamaniascore), 245, 234, new Color(0,1,0), true);

			//bullseyes
			bfScore7 = CreateScoreFont();
			bfScore7.DisplayString("+"+AddCommas(bullseyeScore), 415, 182, new Color(0,1,0), true);

			//airtime
			bfScore8 = CreateScoreFont();
			bfScore8.DisplayString("+"+AddCommas(airtimeScore), 415, 199, new Color(0,1,0), true);
			
			//running
			bfScore9 = CreateScoreFont();
			bfScore9.DisplayString("+"+AddCommas(runningScore), 415, 216, new Color(0,1,0), true);
			
			//shot down
			bfScore10 = CreateScoreFont();
			bfScore10.DisplayString("+"+AddCommas(shotdownScore), 415, 234, new Color(0,1,0), true);
		}
		
		//toggle variable
		togglescore = !togglescore;
	}
	
	/// <summary>
	/// Adds thousands separators by walking the digits from the right, putting a comma before every
	/// fourth, seventh, tenth and later digit, then reversing the result. For 1234567 the reversed
	/// build is "765,432,1", which reverses to "1,234,567".
	/// </summary>
	public string AddCommas(int integer)
	{
		string intString = ""+integer;
		string str = "";
		for (int i=0; i < intString.Length; i++)
		{
			// Positions up to 15 are covered, enough for the ten digits an int can have.
			if (i == 3 || i == 6 || i == 9 || i == 12 || i == 15)
			{
				str += ",";
			}
			str += intString[intString.Length-i-1];
		}
		
		intString = "";
		for (int i=0; i < str.Length; i++)
		{
			intString += str[str.Length-i-1];
		}
		
		return intString;
	}
	
	private void DestroyScoreNums()
	{
		// Needs all ten score fonts to be non-null, so it runs only after ShowScoreNums has
		// created all of them.
		bfScore1.Destroy();
		bfScore2.Destroy();		
		bfScore3.Destroy();
		bfScore4.Destroy();
		bfScore5.Destroy();
		bfScore6.Destroy();
		bfScore7.Destroy();
		bfScore8.Destroy();
		bfScore9.Destroy();
		bfScore10.Destroy();
	}

	/// <summary>
	/// Hides every letter of f, then shows them one at a time with a click sound. Each letter grows
	/// in pulseLevel steps to double size, one step every 5 ms, and then snaps back to normal size.
	/// </summary>
	public IEnumerator		ScorePulse(BitmapFont f, int pulseLevel)
	{
		//hide all
		for (int i=0; i < f.letters.Count; i++)
		{
			SpriteObject s = (SpriteObject)f.letters[i];
			s.Hide();
		}
		for (int i=0; i < f.letters.Count; i++)
		{
			SpriteObject s = (SpriteObject)f.letters[i];
			s.Show();
			main.gameAudio.PlaySound(SoundFX.arrowClick);
			for (int j=1; j <= pulseLevel; j++)
			{
				// The scale is 1 + j/pulseLevel: with pulseLevel 3 the sizes go 1.33, 1.67 and 2.0
				// before the reset to 1.
				s.SetSize2(1+j*(1f/pulseLevel), 1+j*(1f/pulseLevel));
				yield return new WaitForSeconds(0.005f);
			}
			s.SetSize2(1f,1f);
		}
	}
	
	private BitmapFont CreateScoreFont()
	{
		// Score fonts are right-justified and have typeSpeed 0, so the text is placed at once and
		// ScorePulse can animate its letters straight away.
		BitmapFont b = new BitmapFont();
		b.Init(main);
		b.CreateAlphaFont(1, 18*10, 18, 14);
		b.typeSpeed	= 0f;
		b.textJustify	= TextJustify.right;
		b.VCenter	= true;
		
		return b;
	}

	//-----------------------------------
	// upgrades
	//-----------------------------------	
	void InitUpgradeScreen()
	{
		//bg border to top
		main.ShowSpriteManagers(2);

		//tower move up
		if (main.playMode == PlayMode.HD)
		{
			// In HD mode the shop moves the tower to (0, 100) and shrinks the background manager
			// to half scale at y 320. ConfirmBuy repeats the tower move after rebuilding the
			// tower.
			main.gameLevel.soTower.MoveXYScreenInt(0, 100, true);
			main.smBackground.transform.localScale = new Vector3(0.5f, 0.5f, 1);
			main.smBackground.transform.position = new Vector3(0, 320, 10);
		}
		
		//sound
		main.gameAudio.asMusic.volume = main.bMusic ? 0.7f : 0f;
		
		//disable gameplay
		main.gameLevel.bUpgrading = true;
		
		//remove panda from upgrades
		main.gameLevel.aimArrow.HidePanda();
		
		//hide UI items
		main.gameLevel.btnPause.Hide();
		main.gameLevel.soHealthBarBG.Hide();
		main.gameLevel.soHealthBar.Hide();
		main.gameLevel.arrowBar.soMeterStar.Hide();
		main.gameLevel.arrowBar.soMeterBG.Hide();
		main.gameLevel.arrowBar.soMeterFG.Hide();
		main.gameLevel.arrowBar.soMeterCap.Hide();
		main.fpsFont.Hide();
		
		//make sure arrow icons are normal
		main.gameLevel.arrowBar.ResetStates(true);
		
		//show standard
		for (int i=0; i < 5; i++)
		{
			// All five arrow buttons are forced unhidden and unselected with their normal sprite
			// showing. In HD mode they move up to screenHeight - 295, the same height the arrow
			// bar background moves to below.
			main.gameLevel.arrowBar.btnArrows[i].hidden = false;
			main.gameLevel.arrowBar.btnArrows[i].soSelected.Hide();
			main.gameLevel.arrowBar.btnArrows[i].soNormal.Show();
			main.gameLevel.arrowBar.btnArrows[i].soNormal.sprMain.Transform();
			if (main.playMode == PlayMode.HD)
			{
				main.gameLevel.arrowBar.btnArrows[i].soNormal.MoveYInt(main.screenHeight-295, true);
			}
		}
		
		//move arrow bar up
		if (main.playMode == PlayMode.HD)
		{
			main.gameLevel.arrowBar.soArrowBG.MoveYInt(main.screenHeight-295, true);
		}
		
		//create buy buttons
		btnNormalBuy = new UIButton();
		btnNormalBuy.Init(main,smGameObjects,"btnNormalBuy");
		// Every arrow buy button starts with the same sprite cell at (931, 184). GreyOutUpgradeBuy
		// recreates each one, switching to the cell at x 977 for maxed items.
		btnNormalBuy.CreateNormal(46,32,931,184,9,main.screenHeight-70,3);
		btnNormalBuy.soNormal.IncreaseMouseRect(0.1f);
		
		btnFireBuy = new UIButton();
		btnFireBuy.Init(main,smGameObjects,"btnFireBuy");
		btnFireBuy.CreateNormal(46,32,931,184,57,main.screenHeight-70,3);
		btnFireBuy.soNormal.IncreaseMouseRect(0.1f);
		
		btnIceBuy = new UIButton();
		btnIceBuy.Init(main,smGameObjects,"btnIceBuy");
		btnIceBuy.CreateNormal(46,32,931,184,105,main.screenHeight-70,3);
		btnIceBuy.soNormal.IncreaseMouseRect(0.1f);
		
		btnLightningBuy = new UIButton();
		btnLightningBuy.Init(main,smGameObjects,"btnLightningBuy");
		btnLightningBuy.CreateNormal(46,32,931,184,152,main.screenHeight-70,3);
		btnLightningBuy.soNormal.IncreaseMouseRect(0.1f);
		
		btnVolleyBuy = new UIButton();
		btnVolleyBuy.Init(main,smGameObjects,"btnVolleyBuy");
		btnVolleyBuy.CreateNormal(46,32,931,184,202,main.screenHeight-70,3);
		btnVolleyBuy.soNormal.IncreaseMouseRect(0.1f);
		
		btnTowerBuy = new UIButton();
		btnTowerBuy.Init(main,smGameObjects,"btnTowerBuy");
		// The tower buy button and tower icon take their x from the arrow bar background's
		// position plus 145, so they follow wherever that bar has been moved.
		btnTowerBuy.CreateNormal(46,32,931,184,(int)main.gameLevel.arrowBar.soArrowBG.trnMain.position.x+145,main.screenHeight-70,3);
		btnTowerBuy.soNormal.IncreaseMouseRect(0.2f);
	
		btnTower = new UIButton();
		btnTower.Init(main, main.smUI, "btnTower");
		btnTower.CreateNormal(42,38,439,1,(int)main.gameLevel.arrowBar.soArrowBG.trnMain.position.x+145,main.screenHeight-44, 10);
		btnTower.soNormal.IncreaseMouseRect(0.2f);
	
		//move arrow bar up
		if (main.playMode == PlayMode.HD)
		{
			btnTower.soNormal.MoveYInt(main.screenHeight-295, true);
			
			// In HD mode the gold coin moves to (445, 3), and the gold text is cleared and redrawn
			// through GoldUpdate.
			main.gameLevel.soGoldCoin.MoveXYScreenInt(445,3,true);
			main.gameLevel.bitmapFont.currentNum = "";
			main.gameLevel.GoldUpdate();
		}
		
		//upgrade panel
        soUpgrade = new SpriteObject();
        soUpgrade.Init(main,main.smUI);
        soUpgrade.CreateSprite("soUpgradeText",187,30,322,141,148,23,3);
		
		soUpgradeBackground = new SpriteObject();
		soUpgradeBackground.Init(main,smGameObjects);
		// The panel backdrop sits on smGameObjects, while the title text sprite sits on the UI
		// manager.
		soUpgradeBackground.CreateSprite("soUpgradeBackground",243,154,252,334,120,75,1);

		//create done button
		btnDoneUpgrade  = new UIButton();
		btnDoneUpgrade.Init(main, smGameObjects, "btnDoneUpgrades");
		// The done button is the control that leads to bUpgradeDone being set for WaitUpgradeDone.
		btnDoneUpgrade.CreateNormal(120,46,1,465,355,270, 3);
		
		//set speed of  bf
		bf.typeSpeed	= 0.02f;
		
		//sell all
		//sell all button
		btnSellAll = new UIButton();
		btnSellAll.Init(main, main.smUI, "btnslot1");
		// Sell All reuses the toggle art ("btnslot1" at 1.2 × 0.7) in the top-left corner.
		btnSellAll.CreateNormal(83,36,223,2,15,0, 3);
		btnSellAll.soNormal.SetSize2(1.2f, 0.7f);
	
		txtSellAll = new BitmapFont();
		txtSellAll.Init(main);
		txtSellAll.CreateAlphaFont(1, 18*10, 18, 14);
		txtSellAll.typeSpeed	= 0.02f;
		txtSellAll.textJustify	= TextJustify.left;
		txtSellAll.VCenter	= true;
		// The label text also stores the sell-all state: "Sell All" means idle and "You Sure?"
		// means armed. GetUpgradeDesc and UpgradeBuyClick compare this text to decide what to do.
		txtSellAll.DisplayString("Sell All", 17, 17, new Color(0,0,0), true);

		//default text
		DialogText("Touch the icon of the item you would like to upgrade.", 135, 85, true);
		
		//hide no money upgrades
		GreyOutUpgradeBuy();
	}
		
	/// <summary>
	/// Removes everything InitUpgradeScreen created, then the optional detail pane. It needs the
	/// shop to have been opened, since every button here is destroyed without a null check.
	/// </summary>
	void DestroyUpgradeScreen()
	{
		//destroy sell all		
		btnSellAll.Destroy();
		btnSellAll = null;
		txtSellAll.Destroy();
		txtSellAll = null;

		//destroy item screen
		btnNormalBuy.Destroy();
		btnNormalBuy = null;
		btnIceBuy.Destroy();
		btnIceBuy = null;
		btnFireBuy.Destroy();
		btnFireBuy = null;
		btnLightningBuy.Destroy();
		btnLightningBuy = null;
		btnVolleyBuy.Destroy();
		btnVolleyBuy = null;
		btnTowerBuy.Destroy();
		btnTowerBuy = null;
		btnDoneUpgrade.Destroy();
		btnDoneUpgrade = null;
		btnTower.Destroy();
		btnTower = null;
		//destroy upgrade area
        soUpgrade.DestroySprite();
        soUpgrade = null;
        soUpgradeBackground.DestroySprite();
		soUpgradeBackground = null;

        // The detail pane exists only after an item has been picked. bf2 is destroyed with it
        // because UpgradeBuyClick set it up for the description.
        if (soUpgradeArrowType != null)
        {
        	soUpgradeArrowType.DestroySprite();
        	soUpgradeArrowType = null;
			soUpgradeCoin.DestroySprite();
			soUpgradeCoin = null;
			bf2.Destroy();
			bf2 = null;
			bfCost.Destroy();
			bfCost = null;
			btnUpgradeConfirmBuy.Destroy();
			btnUpgradeConfirmBuy = null;
        }		
	}
	//-----------------------------------
	// level sequences
	//-----------------------------------	
	IEnumerator SequenceLevelDeathCR()
	{
		//prevent player clicks
		main.gameLevel.DisableUI();
		
		//stop game music, play game over
		main.gameAudio.MusicStop();
		// Death sequence: stops the music, plays the game-over sound, clears baddies and arrows,
		// shows a percentage message in a centered bubble, waits up to 6 s or for a click, removes
		// the pandamania UI, and then calls main.ShowGameOver.
		main.gameAudio.PlaySoundWithStop(SoundFX.gameOver);
		
		//clean baddies and arrows
		main.BaddiesClear(false);
		main.ArrowsClear(false);
		
		//setup font
		bf = new BitmapFont();
		bf.Init(main);
		// Built like CreateFonts (the width 180 is the same 18 × 10), but typing at 0.05 s per
		// character, which is slower.
		bf.CreateAlphaFont(1, 180, 18, 14);
		bf.SetBounds(214, 54);
		bf.typeSpeed	= 0.05f;
		bf.textJustify	= TextJustify.center;
		bf.VCenter	= true;
		
		//dialog sprites
		soDialog = new SpriteObject();
		soDialog.Init(main, smGameObjects);
		// Centers the 244 × 74 bubble by subtracting half its size (122 and 37) from the screen
		// center.
		soDialog.CreateSprite("soDialogBox", 244,74,252,185,main.screenWidth/2-122,main.screenHeight/2-37, 10);

		//sort drawing
		smGameObjects.SortDrawingOrder();
		
		//color
		soDialog.sprMain.SetColor(new Color(0f, 0.6f, 0f));
		
		//show text
		if (!main.gameLevel.bossLevel)
		{
			DialogText("After a valiant effort, your tower falls "+main.gameLevel.percentcomplete+"% into the battle...", 
				soDialog.screenX+10, soDialog.screenY+8, true);
		}
		else
		{
			// On boss levels the percentage is the damage dealt to the last boss found in
			// baddieList. A boss with 30 of 120 hit points left gives 100 - 25 = 75; with no boss
			// in the list it stays 0.
			int percent	= 0;
			for (int i=0; i < main.baddieList.Count; i++)
			{
				Baddie b = (Baddie)main.baddieList[i];
				if (b.boss)
				{
					percent	= 100 - (int)(1.0f*b.hitpoints/b.maxhitpoints * 100);
				}
			}
			
			DialogText("After a valiant effort, your tower falls "+percent+
				"% into the battle...", soDialog.screenX+10, soDialog.screenY+8, true);
		}
		
		//wait for click
		waitsecs = 6;
		yield return main.StartCoroutine(DialogWaitCR(bf));
		yield return new WaitForSeconds(0.05f);
	
		//clean up pandamania
		if (main.gameLevel.soPandamaniaLevel != null)
		{
			main.gameLevel.soPandamaniaLevel.DestroySprite();
			main.gameLevel.soPandamaniaLevel	= null;	
		}
		if (main.gameLevel.btnPandamania != null)
		{
			main.gameLevel.btnPandamania.Destroy();
			main.gameLevel.btnPandamania		= null;
		}
		
		//get ready for next level
		bf.Destroy();
		bf = null;
		main.gameAudio.StopSound();
		main.gameLevel.bLoaded = false;
		main.gameLevel.EnableUI();
		
		//show game over
		main.ShowGameOver();
		
		//wait a sec
		yield return new WaitForSeconds(0.05f);
	}
	
	/// <summary>
	/// Shows an enemy intro card while gameplay is paused. It builds the backdrop, done button,
	/// picture and typed description, then yields a single frame and ends, leaving the card on
	/// screen. CloseBaddieIntro removes it and unpauses.
	/// </summary>
	public IEnumerator SequenceBaddieIntroCR(BaddieType bt)
	{
		int	xOff = 0;
		if (main.playMode == PlayMode.HD)
		{
			// In HD mode every element of the card shifts 220 px to the right.
			xOff = 220;
		}
		
		//pause game
		main.gameLevel.paused = true;
		main.gameLevel.soCloud1.Hide();
		main.gameLevel.soCloud2.Hide();
		main.gameLevel.soCloud3.Hide();
		main.gameLevel.btnPause.Hide();
		// Brings the baddie and UI managers forward and pushes game objects back so the card draws
		// above the level. CloseBaddieIntro restores -7, -9 and -15.
		smBaddies.transform.position	= new Vector3(0f, 0f, -9f);
		smGameObjects.transform.position= new Vector3(0f, 0f, -15f);
		main.smUI.transform.position	= new Vector3(0f, 0f, -7f);
		
		//dialog sprites
		soUpgradeBackground = new SpriteObject();
		// Reuses the shop's soUpgradeBackground and btnDoneUpgrade fields for the card, so this
		// card and the shop cannot be open at the same time.
		soUpgradeBackground.Init(main,main.smUI);
		soUpgradeBackground.CreateSprite("soUpgradeBackground",368,188,
			0,214,95+xOff,50,0);

		//create done button
		btnDoneUpgrade  = new UIButton();
		btnDoneUpgrade.Init(main, smGameObjects, "btnDoneUpgrades");
		btnDoneUpgrade.CreateNormal(119,46,1,465,300+xOff,195,20);
		
		//pic sprite
		soPic = new SpriteObject();
		soPic.Init(main, smBaddies);
		
		//sort drawing
		smGameObjects.SortDrawingOrder();
		
		//info based on type
		string txt = "";
		// A baddie type not listed leaves txt empty and soPic without a sprite.
		switch(bt)
		{
		case BaddieType.mtnSnake:
			txt = "Grass Vipers! These snakes are a bit slow, but if they reach your tower they have a vicious bite.";
			soPic.CreateSprite("baddiepic",64,32,580,203,115+xOff,130,10);
			break;
		case BaddieType.mtnHunchy:
			txt = "Spear Grunt! Target these enemies first or their long range spears will wreak havoc on your tower.";
			soPic.CreateSprite("baddiepic",52,50,0,100,115+xOff,125,10);
			break;
		case BaddieType.mtnKnight:
			txt = "Valley Knights! Even with their solid armor these knights are fast on their feet and wield deadly swords.";
			soPic.CreateSprite("baddiepic",52,50,0,0,115+xOff,120,10);
			break;
		case BaddieType.mtnKnightBig:
			txt = "Heavy Knights! With heavy armor and a large shield, these slow enemies block arrows. Take careful aim!";
			soPic.CreateSprite("baddiepic",72,70,0,203,105+xOff,110,10);
			// Large enemy pictures are drawn at 0.8 scale.
			soPic.SetSize(0.8f);
			break;
		case BaddieType.dnSandChick:
			txt = "Dune Ninjas! These ninjas are fast and deadly. It will take careful aim to hit them!";
			soPic.CreateSprite("baddiepic",52,50,0,0,115+xOff,125,10);
			break;
		case BaddieType.dnVulture:
			txt = "War Vultures! Aim high to hit these angry birds. They will rain sharp bones on your head!";
			soPic.CreateSprite("baddiepic",63,30,0,809,110+xOff,140,10);
			break;
		case BaddieType.dnMummy:
			txt = "Dune Mummies! Expect these guys to take a beating. It is hard to kill what's already dead!";
			soPic.CreateSprite("baddiepic",52,50,0,100,115+xOff,130,10);
			break;
		case BaddieType.dnBigRed:
			txt = "Sand Assassins! Careful, this assassin can swing blades so quickly that they block your arrows!";
			soPic.CreateSprite("baddiepic",53,52,0,203,115+xOff,125,10);
			break;
		case BaddieType.iceSnowman:
			txt = "Snowmen Hunters! These dual wielding snowballs have a bad attitude. I hope you bought fire arrows?";
			soPic.CreateSprite("baddiepic",52,50,0,100,115+xOff,130,10);
			break;
		case BaddieType.icePenguin:
			txt = "Belly Sliders! These penguins can belly slide all the way to your tower... with some TNT!";
			soPic.CreateSprite("baddiepic",52,50,0,0,115+xOff,115,10);
			break;
		case BaddieType.iceFox:
			txt = "Arctic Fox! Watch out for this ice samurai. They can't wait to show you how well they swing that sword! ";
			soPic.CreateSprite("baddiepic",52,50,0,807,115+xOff,120,10);
			break;
		case BaddieType.iceSnowmanBig:
			txt = "Armored Snowmen! These huge snowballs are no joke. Their armored heads will block your arrows!";
			soPic.CreateSprite("baddiepic",72,70,0,203,115+xOff,115,10);
			soPic.SetSize(0.8f);
			break;
		case BaddieType.rvPebbles:
			txt = "Pebble Soldiers! They may be cute, but those axes are sharp! You will have to "+
				"take careful aim to hit these jumpers!";
			soPic.CreateSprite("baddiepic",40,38,0,0,125+xOff,130,10);
			break;
		case BaddieType.rvBatty:
			txt = "Canyon Bats! These bats don't like Pandas. They are quick and deadly with their arrows!";
			soPic.CreateSprite("baddiepic",64,32,641,0,115+xOff,130,10);
			break;
		case BaddieType.rvCyclops:
			txt = "Rock Cyclops! They may only have one eye, but they see well enough to bash you with their huge club!";
			soPic.CreateSprite("baddiepic",52,50,0,80,115+xOff,125,10);
			break;
		case BaddieType.rvCyclopsBig:
			txt = "Giant Cyclops! These one-eyed tower thumpers have rock-hard skin! Eye bet you can't "+
				"guess where to shoot them?";
			soPic.CreateSprite("baddiepic",72,70,0,182,100+xOff,110,10);
			break;
		case BaddieType.lvDevil:
			txt = "Lava Minions! My what big halberds they carry. Maybe some ice arrows will cool them down!";
			soPic.CreateSprite("baddiepic",52,50,0,0,115+xOff,125,10);
			break;
		case BaddieType.lvLich:
			txt = "Skeleton Mages! These mages are here to ensure you join them in the afterlife!";
			soPic.CreateSprite("baddiepic",52,50,0,100,115+xOff,130,10);
			break;
		case BaddieType.lvDevilBat:
			txt = "Fire Bats! These devil pets will fill the sky with their fire breath. Is that grilled panda I smell?";
			soPic.CreateSprite("baddiepic",64,32,0,808,115+xOff,130,10);
			break;
		case BaddieType.lvLichBig:
			txt = "Undead Master Mages! Watch out panda, these well trained magic slingers are ghostly!";
			soPic.CreateSprite("baddiepic",72,70,0,203,105+xOff,110,10);
			break;
		}
		
		//show text with type wait
		CreateFonts();
		bf.textJustify	= TextJustify.left;
		bf.typeSpeed	= 0.01f;
		// For the card, bf is switched to left-aligned, 270 × 100 bounds and 0.01 s per character.
		bf.SetBounds(270, 100);
		bf.DisplayString(txt, 170+xOff, 100, new Color(0,0,0), true);
		
		// Yields once; the coroutine then ends with the card still shown.
		yield return true;
	}
	
	public void	CloseBaddieIntro()
	{
		//stop bf
		bf.bStop = true;
		// bf.bStop is set just before this line to halt any typing still in progress before the
		// fonts are destroyed below.
		main.gameLevel.paused = false;
		
		//destroy dialog sprites
		btnDoneUpgrade.Destroy();
		btnDoneUpgrade = null;
		soUpgradeBackground.DestroySprite();
		// The picture and backdrop are destroyed, but their fields keep their references.
		soPic.DestroySprite();
		
		//show ui
		smBaddies.transform.position	= new Vector3(0f, 0f, -7f);
		smGameObjects.transform.position= new Vector3(0f, 0f, -9f);
		main.smUI.transform.position	= new Vector3(0f, 0f, -15f);
		main.gameLevel.soCloud1.Show();
		main.gameLevel.soCloud2.Show();
		main.gameLevel.soCloud3.Show();
		main.gameLevel.btnPause.Show();
		
		//start text fade
		DestroyFonts();
		CreateFonts();
		bf.typeSpeed	= 0f;
		bf.textJustify	= TextJustify.center;
		// Starts fading the freshly built, centered bf over 80 steps of 40 ms (about 3.2 s), then
		// destroys it. FadeBF first waits until this font has a letters list and has stopped
		// typing.
		main.StartCoroutine(FadeBF(bf, 80, true));
		
		//play intro gong
		main.gameLevel.LevelStartGong();		
	}

	public void	InitSkipBossIntro()
	{
		btnSkipBossIntro  = new UIButton();
		btnSkipBossIntro.Init(main, smGameObjects, "skip");
		// The skip button goes on smGameObjects at (400, 255). BossIntroCleanup destroys it
		// without checking, so every boss sequence creates it.
		btnSkipBossIntro.CreateNormal(80,65,148,423,400,255, 5);		
	}
	
	/// <summary>
	/// Mountain boss intro: pauses play, hides the UI, adds the boss sprite and skip button, then
	/// plays a scripted exchange between the boss, its pet and the panda, one click per line.
	/// BossIntroCleanup ends it.
	/// </summary>
	public IEnumerator SequenceMountainBossCR()
	{
		//clean up
		main.gameLevel.paused = true;
		main.gameLevel.HideUI();

		//add in boss object
		soBoss = new SpriteObject();
		soBoss.Init(main, smBaddies);
		// The boss stands at x 300, and its y comes from the terrain height at column screenWidth
		// - 20, plus 30. terrainHeights must cover that index.
		soBoss.CreateSprite("bossRider", 146, 160, 0, 488, 300, 
			main.terrainHeights[main.screenWidth-20]+30,2);
		
		//skip
		InitSkipBossIntro();
		
		//create fonts
		yield return new WaitForSeconds(0.2f);
		// Fonts and bubbles are created only after the 0.2 s wait.
		CreateFonts();
		CreateDialogBubbles();
		soDialog2.Hide();
		// soArrow2 is flipped on both axes once here so it points up from the pet bubble at the
		// bottom of the screen; both pet sprites start hidden.
		soArrow2.FlipVertical(true);
		soArrow2.FlipHorizontal(true);
		soArrow2.Hide();
		
		//sprite manager sorting
		smGameObjects.SortDrawingOrder();
		
		// Vertical screen positions for the two speakers' bubbles; each boss sequence picks its
		// own pair.
		int pandaDialogHeight = 25;
		int bossDialogHeight = 40;
		
		DialogBoss("You dare to enter my land Panda?!!", bossDialogHeight);
		yield return main.StartCoroutine(DialogWaitCR(bf));

		main.gameAudio.PlaySound(SoundFX.sheepBah);
		DialogPet("BAAAAAH!!!!!!!!!!!!!");
		yield return main.StartCoroutine(DialogWaitCR(bf));
		// The pet bubble, tail and font are hidden after each pet line, so only one bubble is
		// visible at a time.
		soDialog2.Hide();
		soArrow2.Hide();
		bf2.Hide();
		
		DialogPanda("Wow...really? Listen Bo Peep, all I want is my Fu Manchu.", pandaDialogHeight);
		yield return main.StartCoroutine(DialogWaitCR(bf));
		DialogBoss("You dare threaten me with your little bow? Your arrows will never penetrate my armor!", bossDialogHeight);
		yield return main.StartCoroutine(DialogWaitCR(bf));

		main.gameAudio.PlaySound(SoundFX.sheepBah);
		DialogPet("BAAAAAH!!!!!!!!!!!!!");
		yield return main.StartCoroutine(DialogWaitCR(bf));
		soDialog2.Hide();
		soArrow2.Hide();
		bf2.Hide();

		DialogPanda("Ha, you'd be nothing without your little sheep!", pandaDialogHeight);
		yield return main.StartCoroutine(DialogWaitCR(bf));
		DialogBoss("We'll see about that!", bossDialogHeight);
		yield return main.StartCoroutine(DialogWaitCR(bf));
		
		//clean up
		yield return new WaitForSeconds(0.0f);
		// BossIntroCleanup unpauses and loads the level's baddies, so the wave starts only after
		// the intro ends.
		BossIntroCleanup();		
	}	
	
	/// <summary>
	/// Ends a boss intro from any point. It expects the skip button, both bubbles, both tails and
	/// both fonts to exist, as every boss sequence creates them. soBoss is the only object checked
	/// for null.
	/// </summary>
	public void BossIntroCleanup()
	{
		if (soBoss != null)
		{
			soBoss.DestroySprite();
			soBoss = null;
		}

		btnSkipBossIntro.Destroy();
		btnSkipBossIntro = null;
		DestroyDialogBubbles();
		DestroyFonts();

		main.gameLevel.ShowUI();
		main.gameLevel.paused = false;
		// Baddies are loaded last, after unpausing and showing the UI.
		main.gameLevel.BaddiesLoad();		
	}
	
	IEnumerator SequenceDuneBossCR()
	{
		//clean up
		main.gameLevel.paused = true;
		main.gameLevel.HideUI();
		
		// A zero-second wait defers the rest of the sequence by one frame after the UI is hidden.
		yield return new WaitForSeconds(0.0f);
		
		//create fonts
		CreateFonts();
		CreateDialogBubbles();
		InitSkipBossIntro();
		soDialog2.Hide();
		soArrow2.FlipVertical(true);
		soArrow2.FlipHorizontal(true);
		soArrow2.Hide();
		int pandaDialogHeight = 5;
		int bossDialogHeight = 20;
		
		//sprite manager sorting
		smGameObjects.SortDrawingOrder();

		//text
		DialogPanda("Dunes of Doom eh? This place isn't that bad...", pandaDialogHeight);
		yield return main.StartCoroutine(DialogWaitCR(bf));

		//add in boss object
		soBoss = new SpriteObject();
		soBoss.Init(main, smBaddies);
		// In this land the boss appears only after the panda's first line, and 0.2 s passes before
		// the next line.
		soBoss.CreateSprite("Dusty", 144, 124, 146, 530, 300, 
			main.terrainHeights[main.screenWidth-20]+50,2);

		yield return new WaitForSeconds(0.2f);

		DialogPanda("!!! Spoke too soon...", pandaDialogHeight);
		yield return main.StartCoroutine(DialogWaitCR(bf));
		
		DialogBoss("Prepare for total annihilation!!", bossDialogHeight);
		yield return main.StartCoroutine(DialogWaitCR(bf));
		
		DialogPanda("Drama much?", pandaDialogHeight);
		yield return main.StartCoroutine(DialogWaitCR(bf));
		DialogBoss("You'll learn to respect me in time.", bossDialogHeight);
		yield return main.StartCoroutine(DialogWaitCR(bf));
		
		DialogPanda("Riiight.. so, do you know where I can find a little guy", pandaDialogHeight);
		yield return main.StartCoroutine(DialogWaitCR(bf));
		DialogPanda("running around with a Fu Manchu taped to his face?", pandaDialogHeight);
		yield return main.StartCoroutine(DialogWaitCR(bf));

		DialogBoss("ATTACK!!!", bossDialogHeight);		
		yield return main.StartCoroutine(DialogWaitCR(bf));
		
		DialogPanda("Sigh...", pandaDialogHeight);
		yield return main.StartCoroutine(DialogWaitCR(bf));
		
		//clean up
		BossIntroCleanup();
	}
	
	IEnumerator SequenceIceBossCR()
	{
		//clean up
		main.gameLevel.paused = true;
		main.gameLevel.HideUI();
		yield return new WaitForSeconds(0.0f);
		
		//create fonts
		CreateFonts();
		CreateDialogBubbles();
		InitSkipBossIntro();
		soDialog2.Hide();
		soArrow2.FlipVertical(true);
		soArrow2.FlipHorizontal(true);
		soArrow2.Hide();
		int pandaDialogHeight = 10;
		int bossDialogHeight = 20;
		
		//sprite manager sorting
		smGameObjects.SortDrawingOrder();

		//add in boss object
		soBoss = new SpriteObject();
		soBoss.Init(main, smBaddies);
		// The ice boss is placed before the first line, 50 px above the terrain height sample.
		soBoss.CreateSprite("Abominable", 121, 134, 25, 524, 300, 
			main.terrainHeights[main.screenWidth-20]+50,2);
		
		yield return new WaitForSeconds(0.2f);
		
		//dialog
		DialogPanda("Hey there.. umm, Yeti. Have you seen a  little guy sporting an enormous mustache?", 
			pandaDialogHeight);
		yield return main.StartCoroutine(DialogWaitCR(bf));

		DialogBoss("What? Speak up boy! A conformist dust rash?", bossDialogHeight);
		yield return main.StartCoroutine(DialogWaitCR(bf));
		
		DialogPanda("I said, I am looking for my mustache!", pandaDialogHeight);
		yield return main.StartCoroutine(DialogWaitCR(bf));
		DialogBoss("No, I don't have any bus cash.", bossDialogHeight);
		yield return main.StartCoroutine(DialogWaitCR(bf));
		DialogPanda("I SAID MY MUSTACHE!", pandaDialogHeight);
		yield return main.StartCoroutine(DialogWaitCR(bf));

		//dialog
		DialogBoss("That's it, get off my lawn or I will have to teach you a lesson boy!", bossDialogHeight);
		yield return main.StartCoroutine(DialogWaitCR(bf));

		DialogPanda("Sigh...", pandaDialogHeight);
		yield return main.StartCoroutine(DialogWaitCR(bf));
				
		//clean up
		BossIntroCleanup();
	}
	
	IEnumerator SequenceRockValleyBossCR()
	{
		//clean up
		main.gameLevel.paused = true;
		main.gameLevel.HideUI();
		
		yield return new WaitForSeconds(0.0f);
		
		//create fonts
		CreateFonts();
		CreateDialogBubbles();
		InitSkipBossIntro();
		soDialog2.Hide();
		soArrow2.FlipVertical(true);
		soArrow2.FlipHorizontal(true);
		soArrow2.Hide();
		int pandaDialogHeight = 20;
		int bossDialogHeight = 50;
		
		//sprite manager sorting
		smGameObjects.SortDrawingOrder();

		//go in boss
		//add in boss object
		soBoss = new SpriteObject();
		soBoss.Init(main, smBaddies);
		// The rock valley boss sits 60 px above the terrain sample, and its bubble is lower than
		// the others, at height 50.
		soBoss.CreateSprite("Rocky", 120, 137, 311, 657, 300, 
			main.terrainHeights[main.screenWidth-20]+60,2);
				
		yield return new WaitForSeconds(0.2f);
		
		//dialog
		DialogPanda("Hey guy, rock, thing, can you help me?", pandaDialogHeight);
		yield return main.StartCoroutine(DialogWaitCR(bf));

		DialogBoss("I can help you...", bossDialogHeight);
		yield return main.StartCoroutine(DialogWaitCR(bf));

		DialogBoss("be CRUSHED!", bossDialogHeight);
		yield return main.StartCoroutine(DialogWaitCR(bf));

		DialogPanda("Naturally...", pandaDialogHeight);
		yield return main.StartCoroutine(DialogWaitCR(bf));
				
		//clean up
		BossIntroCleanup();
	}
	IEnumerator SequenceLavaBossCR()
	{
		//clean up
		main.gameLevel.paused = true;
		main.gameLevel.HideUI();
		
		yield return new WaitForSeconds(0.0f);
		
		//create fonts
		CreateFonts();
		CreateDialogBubbles();
		InitSkipBossIntro();
		soDialog2.Hide();
		soArrow2.FlipVertical(true);
		soArrow2.FlipHorizontal(true);
		soArrow2.Hide();
		int pandaDialogHeight = 15;
		// A boss bubble height of 0 puts the lava boss's bubble against the top edge.
		int bossDialogHeight = 0;
		
		//sprite manager sorting
		smGameObjects.SortDrawingOrder();

		//go in boss
		//add in boss object
		soBoss = new SpriteObject();
		soBoss.Init(main, smBaddies);
		soBoss.CreateSprite("LavaPig", 131, 149, 164, 662, 300, 
			main.terrainHeights[main.screenWidth-20]+30,2);
				
		yield return new WaitForSeconds(0.2f);
		
		//dialog
		DialogPanda("Are you the one that's been causing all of this trouble?", pandaDialogHeight);
		yield return main.StartCoroutine(DialogWaitCR(bf));
		DialogBoss("YOU are the trouble maker!", bossDialogHeight);
		yield return main.StartCoroutine(DialogWaitCR(bf));
		DialogBoss("My entire horde has been defeated and my plans have been foiled!", bossDialogHeight);
		yield return main.StartCoroutine(DialogWaitCR(bf));
		DialogBoss("Now you must pay!", bossDialogHeight);
		yield return main.StartCoroutine(DialogWaitCR(bf));
		DialogPanda("All I want is my Fu Manchu,  now hand it over.", pandaDialogHeight);
		yield return main.StartCoroutine(DialogWaitCR(bf));
		
		DialogBoss("I will make you a deal.", bossDialogHeight);
		yield return main.StartCoroutine(DialogWaitCR(bf));
		DialogBoss("If I give you your mustache, I will let you leave without killing you.", bossDialogHeight);
		yield return main.StartCoroutine(DialogWaitCR(bf));

		DialogPanda("And let you keep terrorizing these people?", pandaDialogHeight);
		yield return main.StartCoroutine(DialogWaitCR(bf));
		DialogPanda("Think again! I will defeat you AND take my mustache back!", pandaDialogHeight);
		yield return main.StartCoroutine(DialogWaitCR(bf));

		DialogBoss("You'll pay for this, little Panda! Die!", bossDialogHeight);
		yield return main.StartCoroutine(DialogWaitCR(bf));
				
		//clean up
		BossIntroCleanup();
	}
	
	/// <summary>
	/// Fades every letter of txt to transparent over the given number of steps, one every 40 ms,
	/// and destroys the font when cleanup is true. It waits first, because the letters must exist
	/// and typing must be finished before their colors can be changed.
	/// </summary>
	public IEnumerator FadeBF(BitmapFont txt, int steps, bool cleanup)
	{
		// Polls every 0.3 s until the font has stopped typing and has a letters list.
		while(txt.rendering || txt.letters == null)
		{
			yield return new WaitForSeconds(0.3f);	
		}
		
		//fade
		for (int i=0; i < steps; i++)
		{
			if (txt != null)
			{
				for (int j=0; j < txt.letters.Count; j++ )
				{
					if ( txt != null )
					{
						SpriteObject f = (SpriteObject)txt.letters[j];
						Color clr = f.sprMain.color;
						// Each step subtracts 1/(steps-1) from every letter's alpha. With 80 steps
						// that is 1/79, so alpha reaches 0 by the last step, with only a small
						// amount below 0.
						clr.a -= 1f/(steps-1);
						f.sprMain.SetColor(clr);
					}
				}
			}
			yield return new WaitForSeconds(0.04f);
		}
		
		//cleanup
		if (cleanup)
		{
			// Destroys the faded font. Setting txt to null only clears this method's parameter.
			txt.Destroy();
			txt = null;
		}
	}
	
	public void CreateFonts()
	{
		// bf types at 0.02 s per character while bf2 shows text at once. Both are centered with
		// 214 × 54 bounds, so text wraps inside the 244 × 74 bubble drawn at a 10, 8 inset.
		bf = new BitmapFont();
		bf.Init(main);
		bf.CreateAlphaFont(1, 18*10, 18, 14);
		bf.SetBounds(214, 54);
		bf.typeSpeed	= 0.02f;
		bf.textJustify	= TextJustify.center;
		bf.VCenter	= true;
		
		bf2 = new BitmapFont();
		bf2.Init(main);
		bf2.CreateAlphaFont(1, 18*10, 18, 14);
		bf2.SetBounds(214, 54);
		bf2.typeSpeed	= 0f;
		bf2.textJustify	= TextJustify.center;
		bf2.VCenter	= true;
	}
	
	public void DestroyFonts()
	{
		// Both fonts must exist. Each is destroyed and its field cleared, so a later check for
		// null, as in UpgradeBuyClick and WaitUpgradeDone, sees it as gone.
		bf.Destroy();
		bf = null;
		bf2.Destroy();
		bf2 = null;
	}
	
	private void CreateDialogBubbles()
	{
		// Both bubbles start at (5, 25) and both tails at the origin. The Dialog* helpers move
		// them into place before each line.
		soDialog = new SpriteObject();
		soDialog.Init(main,smGameObjects);
		soDialog.CreateSprite("soDialogBox",244,74,252,185,5,25, 10);
		
		soDialog2 = new SpriteObject();
		soDialog2.Init(main,smGameObjects);
		soDialog2.CreateSprite("soDialogBox",244,74,252,185,5,25, 10);
		
		soArrow = new SpriteObject();
		soArrow.Init(main,smGameObjects);
		soArrow.CreateSprite("soDlgArrow",64,44,321,278,0,0, 9);
		
		soArrow2 = new SpriteObject();
		soArrow2.Init(main,smGameObjects);
		soArrow2.CreateSprite("soDlgArrow2",64,44,321,278,0,0, 9);
	}
	
	private void DestroyDialogBubbles()
	{
		soDialog.DestroySprite();
		soDialog = null;
		
		soDialog2.DestroySprite();
		soDialog2 = null;
		
		soArrow.DestroySprite();
		soArrow = null;
		
		soArrow2.DestroySprite();
		soArrow2 = null;
	}
	
	//-----------------------------------
	// upgrading
	//-----------------------------------
	public void ConfirmBuy()
	{
		//gold check
		if (main.gameLevel.gold < iUpgradePrice)
		{
			// Not enough gold leaves every state unchanged and shows a message through bf2 where
			// the description sits.
			main.gameAudio.PlaySound(SoundFX.error);
			DialogText2("Not Enough Gold", 130, 80, true);	
			return;
		}
		
		//reduce gold
		main.gameLevel.gold -= iUpgradePrice;
		// Gold is deducted and saved under the key slot + "gold" before the level increase below.
		main.gameLevel.GoldUpdate();
		main.gameAudio.PlaySoundWithStop(SoundFX.buy);
		PlayerPrefs.SetInt(""+main.slot+"gold", main.gameLevel.gold);
		
		switch(atUpgradeType)
		{
		case ArrowType.normal:
			main.gameLevel.normalLevel++;
			// Arrow level keys join only the slot and the item name (slot 1 gives "1normalLevel"),
			// so upgrades apply across all levels in a slot.
			PlayerPrefs.SetInt(main.slot+"normalLevel", main.gameLevel.normalLevel);
			main.logFlurryEvnt("NormalBuy", ""+main.gameLevel.normalLevel);			
			break;
		case ArrowType.fire:
			main.gameLevel.fireLevel++;
			PlayerPrefs.SetInt(main.slot+"fireLevel", main.gameLevel.fireLevel);
			main.logFlurryEvnt("FireBuy", ""+main.gameLevel.fireLevel);			
			break;
		case ArrowType.frost:
			main.gameLevel.frostLevel++;
			PlayerPrefs.SetInt(main.slot+"frostLevel", main.gameLevel.frostLevel);
			main.logFlurryEvnt("IceBuy", ""+main.gameLevel.frostLevel);			
			break;
		case ArrowType.lightning:
			main.gameLevel.lightningLevel++;
			PlayerPrefs.SetInt(main.slot+"lightningLevel", main.gameLevel.lightningLevel);
			main.logFlurryEvnt("LightningBuy", ""+main.gameLevel.lightningLevel);			
			break;
		case ArrowType.volley:
			main.gameLevel.volleyLevel++;
			PlayerPrefs.SetInt(main.slot+"volleyLevel", main.gameLevel.volleyLevel);
			main.logFlurryEvnt("VolleyBuy", ""+main.gameLevel.volleyLevel);			
			break;
		case ArrowType.pandamonium:
			// Tower upgrades are counted per land, each with its own counter and save key.
			switch( main.gameLevel.gameLand )
			{
			case GameLand.mountains:
				main.gameLevel.towerLevelMtn++;
				PlayerPrefs.SetInt(main.slot+"TowerLevelMtn", main.gameLevel.towerLevelMtn);
				main.logFlurryEvnt("TowerBuy(Mountains)", ""+main.gameLevel.towerLevelMtn);			
				break;
			case GameLand.dunes:
				main.gameLevel.towerLevelDunes++;
				PlayerPrefs.SetInt(main.slot+"TowerLevelDunes", main.gameLevel.towerLevelDunes);
				main.logFlurryEvnt("TowerBuy(Dunes)", ""+main.gameLevel.towerLevelDunes);			
				break;
			case GameLand.ice:
				main.gameLevel.towerLevelIce++;
				PlayerPrefs.SetInt(main.slot+"TowerLevelIce", main.gameLevel.towerLevelIce);
				main.logFlurryEvnt("TowerBuy(Ice)", ""+main.gameLevel.towerLevelIce);			
				break;
			case GameLand.rockvalley:
				main.gameLevel.towerLevelRv++;
				PlayerPrefs.SetInt(main.slot+"TowerLevelRv", main.gameLevel.towerLevelRv);
				main.logFlurryEvnt("TowerBuy(RockValley)", ""+main.gameLevel.towerLevelRv);			
				break;
			case GameLand.lava:
				main.gameLevel.towerLevelLava++;
				PlayerPrefs.SetInt(main.slot+"TowerLevelLava", main.gameLevel.towerLevelLava);
				main.logFlurryEvnt("TowerBuy(Lava)", ""+main.gameLevel.towerLevelLava);			
				break;
			}
				
			//tower changes
			main.gameLevel.LoadTower();
			// The tower is rebuilt for its new level and shown on its own, without the panda. In
			// HD mode it gets the same (0, 100) placement the shop uses.
			main.gameLevel.HideTowerAndPanda();
			main.gameLevel.soTower.Show();
			
			if (main.playMode == PlayMode.HD)
			{
				main.gameLevel.soTower.MoveXYScreenInt(0, 100, true);
			}
			break;
		}
		
		// Refreshing the pane shows the new level and the next price. GetUpgradeTitle hides the
		// confirm button once the item reaches its maximum, which is what stops further buys.
		UpgradeBuyClick(atUpgradeType);
		GreyOutUpgradeBuy();
	}
	
	//-----------------------------------
	// upgrades
	//-----------------------------------
	void GreyOutUpgradeBuy()
	{
		//tower
		if (main.gameLevel.GetTowerLevel() == 3)
		{
			// Each button is rebuilt from the sprite cell at x 977 when its item is maxed (tower
			// at 3, arrows at 5) and from the cell at 931 otherwise, always at y 250. All six buy
			// buttons must exist.
			btnTowerBuy.soNormal.DestroySprite();
			btnTowerBuy.CreateNormal(46,32,977,184,(int)main.gameLevel.arrowBar.soArrowBG.trnMain.position.x+145,250,3);
		}
		else
		{
			btnTowerBuy.soNormal.DestroySprite();
			btnTowerBuy.CreateNormal(46,32,931,184,(int)main.gameLevel.arrowBar.soArrowBG.trnMain.position.x+145,250,3);
		}
		
		//standard
		if (main.gameLevel.normalLevel == 5)
		{
			btnNormalBuy.soNormal.DestroySprite();
			btnNormalBuy.CreateNormal(46,32,977,184,9,250,3);
		}
		else
		{
			btnNormalBuy.soNormal.DestroySprite();
			btnNormalBuy.CreateNormal(46,32,931,184,9,250,3);
		}
		
		//fire
		if (main.gameLevel.fireLevel == 5)
		{
			btnFireBuy.soNormal.DestroySprite();
			btnFireBuy.CreateNormal(46,32,977,184,57,250,3);
		}
		else
		{
			btnFireBuy.soNormal.DestroySprite();
			btnFireBuy.CreateNormal(46,32,931,184,57,250,3);
		}
		
		//ice
		if (main.gameLevel.frostLevel == 5)
		{
			btnIceBuy.soNormal.DestroySprite();
			btnIceBuy.CreateNormal(46,32,977,184,105,250,3);
		}
		else
		{
			btnIceBuy.soNormal.DestroySprite();
			btnIceBuy.CreateNormal(46,32,931,184,105,250,3);
		}

		//lightning
		if (main.gameLevel.lightningLevel == 5)
		{
			btnLightningBuy.soNormal.DestroySprite();
			btnLightningBuy.CreateNormal(46,32,977,184,152,250,3);
		}
		else
		{
			btnLightningBuy.soNormal.DestroySprite();
			btnLightningBuy.CreateNormal(46,32,931,184,152,250,3);
		}

		//volley
		if (main.gameLevel.volleyLevel == 5)
		{
			btnVolleyBuy.soNormal.DestroySprite();
			btnVolleyBuy.CreateNormal(46,32,977,184,202,250,3);
		}
		else
		{
			btnVolleyBuy.soNormal.DestroySprite();
			btnVolleyBuy.CreateNormal(46,32,931,184,202,250,3);
		}
	}
	
	public void UpgradeBuyClick(ArrowType at)
	{
		// Picking an item rebuilds the whole detail pane: any earlier confirm button, icon, coin
		// and cost font are destroyed first and then created again.
		main.gameAudio.PlaySound(SoundFX.btnClick);
		//destroy upgradeArrowTypes
		if (btnUpgradeConfirmBuy != null)
		{
			btnUpgradeConfirmBuy.Destroy();
			btnUpgradeConfirmBuy = null;
			soUpgradeArrowType.DestroySprite();
			soUpgradeArrowType = null;
			soUpgradeCoin.DestroySprite();
			soUpgradeCoin = null;
			
			
			bfCost.ClearNumbers();
			bfCost.Destroy();
			bfCost = null;
		}

		//create upgrade button
		btnUpgradeConfirmBuy  = new UIButton();
		btnUpgradeConfirmBuy.Init(main, smGameObjects, "btnUpgradeConfirmBuy");
		btnUpgradeConfirmBuy.CreateNormal(63,45,931,216,315,190, 10);
		
		//small icon type
		soUpgradeArrowType = new SpriteObject();
		soUpgradeArrowType.Init(main,main.smUI);
		
		//coin
		soUpgradeCoin  = new SpriteObject();
		soUpgradeCoin.Init(main,main.smUI);
		soUpgradeCoin.CreateSprite("soUpgradeCoin",32,32,130,90,130,185, 1);
		
		//setup font
		if (bfCost == null)
		{
			// bfCost is always null at this point, because the teardown above clears it. bf2 is
			// reused when it already exists.
			bfCost = new BitmapFont();
			bfCost.Init(main);
			bfCost.CreateNumberFont(4);
			bfCost.textJustify	= TextJustify.right;
		}
		if (bf2 == null)
		{
			bf2 = new BitmapFont();
			bf2.Init(main);
			bf2.CreateAlphaFont(1, 18*10, 18, 14);
			bf2.SetBounds(230, 131);
		}
		bf2.typeSpeed	= 0.002f;
		// Both fonts type at 0.002 s per character in the shop, so the title and description
		// appear almost at once.
		bf.typeSpeed	= 0.002f;
		bf2.textJustify	= TextJustify.left;
		bf2.VCenter	= true;
		
		smGameObjects.SortDrawingOrder();
		
		//item
		switch(at)
		{
		case ArrowType.normal:
			// The icon source x depends on the item type; the tower uses the same cell as the
			// tower icon button (439, 1).
			soUpgradeArrowType.CreateSprite("soUpgradeArrowType",42,38,2,1,110,65,1);
			break;
		case ArrowType.fire:
			soUpgradeArrowType.CreateSprite("soUpgradeArrowType",42,38,47,1,110,65,1);
			break;
		case ArrowType.frost:
			soUpgradeArrowType.CreateSprite("soUpgradeArrowType",42,38,91,1,110,65,1);
			break;
		case ArrowType.lightning:
			soUpgradeArrowType.CreateSprite("soUpgradeArrowType",42,38,135,0,110,65,1);
			break;
		case ArrowType.volley:
			soUpgradeArrowType.CreateSprite("soUpgradeArrowType",42,38,179,0,110,65,1);
			break;
		case ArrowType.pandamonium:
			soUpgradeArrowType.CreateSprite("soUpgradeArrowType",42,38,439,1,110,65,1);
			break;
		}
		
		//tttle
		DialogText(GetUpgradeTitle(at), 155, 25, true);
		
		//text
		DialogText2(GetUpgradeDesc(at), 130, 80, true);
		
		//arrow type
		atUpgradeType = at;
		// Shows the cost only when the coin is still visible and an item was picked. The title and
		// description calls run first because GetUpgradeTitle hides the coin at maximum and the
		// none case in GetUpgradeDesc hides it too.
		if (!soUpgradeCoin.hidden && atUpgradeType != ArrowType.none)
		{
			bfCost.DisplayNumber(""+GetUpgradePrice(at,0), 165, 193);
		}

		//upgrade price
		iUpgradePrice = GetUpgradePrice(at,0);
		
		//reset dialog sell all
		if (txtSellAll.text == "You Sure?"  && at != ArrowType.none)
		{
			// Picking any real item while Sell All is armed disarms it and restores the white
			// button and black label.
			btnSellAll.soNormal.sprMain.SetColor(new Color(1f,1f,1f));
			txtSellAll.DisplayString("Sell All", 15, 17, new Color(0,0,0), true);
		}
	}
	
	//-----------------------------------
	// get strings
	//-----------------------------------
	string	GetUpgradeTitle(ArrowType at)
	{
		// Builds the shop title from the item's current level. GetRomanLevel adds one, so the
		// numeral names the level being offered: fireLevel 2 gives "Fire Arrow III".
		int level		=0;
		string strTitle = "";
		
		switch(at)
		{
		case ArrowType.normal:
			level = main.gameLevel.normalLevel;
			strTitle = "Standard Arrow "+GetRomanLevel(level);
			break;
		case ArrowType.fire:
			level = main.gameLevel.fireLevel;
			strTitle = "Fire Arrow "+GetRomanLevel(level);
			break;
		case ArrowType.frost:
			level = main.gameLevel.frostLevel;
			strTitle = "Ice Arrow "+GetRomanLevel(level);
			break;
		case ArrowType.lightning:
			level = main.gameLevel.lightningLevel;
			strTitle = "Lightning Arrow "+GetRomanLevel(level);
			break;
		case ArrowType.volley:
			level = main.gameLevel.volleyLevel;
			strTitle = "Volley Arrows "+GetRomanLevel(level);
			break;
		case ArrowType.pandamonium:
			level = main.gameLevel.GetTowerLevel();
			strTitle = "Tower "+GetRomanLevel(level);
			break;
		}

		// At level 5 for arrows or level 3 for the tower, the title changes to the maximum message
		// and the confirm button and coin are hidden. Both must already exist, which
		// UpgradeBuyClick ensures.
		if ((level >= 5 && at!=ArrowType.pandamonium) || (level >= 3 && at == ArrowType.pandamonium))
		{
			strTitle					= "At Maximum Level";
			btnUpgradeConfirmBuy.Hide();
			soUpgradeCoin.Hide();
		}
		return strTitle;
	}
	string GetRomanLevel(int level)
	{
		// Shows the level after the given one: 0 gives "I" and 4 gives "V". Results outside 1 to
		// 10 fall back to "I".
		level++;
		switch (level)
		{
		case 1:
			return "I";
		case 2:
			return "II";
		case 3:
			return "III";
		case 4:
			return "IV";
		case 5:
			return "V";
		case 6:
			return "VI";
		case 7:
			return "VII";
		case 8:
			return "VIII";
		case 9:
			return "IX";
		case 10:
			return "X";
		default:
			return "I";
		}
	}
	
	string	GetUpgradeDesc(ArrowType at)
	{
		// Chooses the description text for the item. ArrowType.none drives the two-step Sell All:
		// the first call arms it and the second sells. The level variable is declared in the first
		// case and reused by the others.
		switch(at)
		{
		case ArrowType.normal:
			int level = main.gameLevel.normalLevel;
			return GetNormalDesc(level);
		case ArrowType.fire:
			level = main.gameLevel.fireLevel;
			return GetFireDesc(level);
		case ArrowType.frost:
			level = main.gameLevel.frostLevel;
			return GetIceDesc(level);
		case ArrowType.lightning:
			level = main.gameLevel.lightningLevel;
			return GetLightningDesc(level);
		case ArrowType.volley:
			level = main.gameLevel.volleyLevel;
			return GetVolleyDesc(level);
		case ArrowType.pandamonium:
			level = main.gameLevel.GetTowerLevel();
			return GetTowerDesc(level);
		case ArrowType.none:
			btnUpgradeConfirmBuy.Hide();
			soUpgradeCoin.Hide();
			
			// The first press turns the button red, changes the label to "You Sure?" and returns
			// the confirmation text without changing anything else.
			if (txtSellAll.text == "Sell All")
			{
				//switch to you sure?
				btnSellAll.soNormal.sprMain.SetColor(new Color(1f,0f,0f));
				txtSellAll.DisplayString("You Sure?", 10, 17, new Color(1f, 1f, 1f), true);
				return "Touch the button again to confirm you want to sell all your arrow upgrades? You will receive the same amount as you paid for them.";
			}
			else
			{
				//take gold
				int refund	= 0;
				// Refunds every level owned: with fireLevel 3 it adds 800 + 1800 + 2500 = 5100.
				// Normal arrows start refunding at level 2, since their level-1 price is 0 and
				// they reset to 1.
				for (int i=1; i <=5; i++)
				{
					if (i > 1)
					{
						if (main.gameLevel.normalLevel >= i)
							refund += GetUpgradePrice(ArrowType.normal,i);
					}
					if (main.gameLevel.fireLevel >= i)
						refund += GetUpgradePrice(ArrowType.fire,i);
					if (main.gameLevel.frostLevel >= i)
						refund += GetUpgradePrice(ArrowType.frost,i);
					if (main.gameLevel.lightningLevel >= i)
						refund += GetUpgradePrice(ArrowType.lightning,i);
					if (main.gameLevel.volleyLevel >= i)
						refund += GetUpgradePrice(ArrowType.volley,i);
				}
				
				//reset arrow types
				main.gameLevel.normalLevel = 1;
				// After the sale, normal arrows go back to 1 and every other arrow type to 0.
				main.gameLevel.fireLevel = 0;
				main.gameLevel.frostLevel = 0;
				main.gameLevel.lightningLevel = 0;
				main.gameLevel.volleyLevel = 0;
				
				//add cash back
				main.gameLevel.gold += refund;
				main.gameLevel.GoldUpdate();
				
				//send to player prefs
				PlayerPrefs.SetInt(main.slot+"normalLevel", main.gameLevel.normalLevel);
				// The new levels and gold are saved under the same slot keys that ConfirmBuy
				// writes.
				PlayerPrefs.SetInt(main.slot+"fireLevel", main.gameLevel.fireLevel);
				PlayerPrefs.SetInt(main.slot+"frostLevel", main.gameLevel.frostLevel);
				PlayerPrefs.SetInt(main.slot+"lightningLevel", main.gameLevel.lightningLevel);
				PlayerPrefs.SetInt(main.slot+"volleyLevel", main.gameLevel.volleyLevel);
				PlayerPrefs.SetInt(main.slot+"gold", main.gameLevel.gold);
				// Logs the sale through main's event logger.
				main.logFlurryEvnt("SellAll", "1");
				
				//reset to normal item
				main.gameLevel.arrowBar.arrowType = ArrowType.normal;
				
				//play sound
				main.gameAudio.PlaySoundWithStop(SoundFX.buy);
				
				//reset
				btnSellAll.soNormal.sprMain.SetColor(new Color(1f,1f,1f));
				txtSellAll.DisplayString("Sell All", 15, 17, new Color(0,0,0), true);

				//regrey
				GreyOutUpgradeBuy();
				
				// The message depends only on whether anything was refunded.
				if (refund > 0)
				{
					return "Upgrades have been sold.";	
				}
				else
				{
					return "No Upgrades to sell.";
				}
			}
		default:
			return " ";
		}
	}
	
	string GetNormalDesc(int level)
	{
		// After adding one, levels 1 to 5 get the same description, above 5 the maximum message,
		// and anything below 1 a single space.
		level++;
		switch (level)
		{
		case 1:
			return "Standard arrows are used while waiting for more powerful arrows to recharge, so upgrading these arrows is a must!";
		case 2:
			return "Standard arrows are used while waiting for more powerful arrows to recharge, so upgrading these arrows is a must!";
		case 3:
			return "Standard arrows are used while waiting for more powerful arrows to recharge, so upgrading these arrows is a must!";
		case 4:
			return "Standard arrows are used while waiting for more powerful arrows to recharge, so upgrading these arrows is a must!";
		case 5:
			return "Standard arrows are used while waiting for more powerful arrows to recharge, so upgrading these arrows is a must!";
		default:
			if (level > 5)
			{
				return "You have upgraded this item to the maximum level.";	
			}
			else
			{
				return " ";	
			}
		}
	}
	
	string GetFireDesc(int level)
	{
		level++;
		switch (level)
		{
		case 1:
			return "Burn Baby Burn! Light enemies on fire. These arrows do the most damage but fire takes time to burn.";
		case 2:
			return "Burn Baby Burn! Light enemies on fire. These arrows do the most damage but fire takes time to burn.";
		case 3:
			return "Burn Baby Burn! Light enemies on fire. These arrows do the most damage but fire takes time to burn.";
		case 4:
			return "Burn Baby Burn! Light enemies on fire. These arrows do the most damage but fire takes time to burn.";
		case 5:
			return "Burn Baby Burn! Light enemies on fire. These arrows do the most damage but fire takes time to burn.";
		default:
			if (level > 5)
			{
				return "You have upgraded this item to the maximum level.";	
			}
			else
			{
				return " ";	
			}
		}
	}
	
	string GetIceDesc(int level)
	{
		level++;
		switch (level)
		{
		// Describes the next level: the freeze time comes from frostLevel + 1 rather than from the
		// level argument. Only the first case truncates it to a whole number of seconds.
		case 1:
			return "Brrrrr. Freeze enemies in a block of ice for "+(int)(main.gameLevel.GetDPSTotalDuration(
				ArrowType.frost,main.gameLevel.frostLevel+1))+" seconds, making them an easy target.";
		case 2:
			return "Brrrrr. Freeze enemies in a block of ice for "+main.gameLevel.GetDPSTotalDuration(
				ArrowType.frost,main.gameLevel.frostLevel+1)+" seconds, making them an easy target.";
		case 3:
			return "Brrrrr. Freeze enemies in a block of ice for "+main.gameLevel.GetDPSTotalDuration(
				ArrowType.frost,main.gameLevel.frostLevel+1)+" seconds, making them an easy target.";
		case 4:
			return "Brrrrr. Freeze enemies in a block of ice for "+main.gameLevel.GetDPSTotalDuration(
				ArrowType.frost,main.gameLevel.frostLevel+1)+" seconds, making them an easy target.";
		case 5:
			return "Brrrrr. Freeze enemies in a block of ice for "+main.gameLevel.GetDPSTotalDuration(
				ArrowType.frost,main.gameLevel.frostLevel+1)+" seconds, making them an easy target.";
		default:
			if (level > 5)
			{
				return "You have upgraded this item to the maximum level.";	
			}
			else
			{
				return " ";	
			}
		}
	}
	
	string GetLightningDesc(int level)
	{
		level++;
		switch (level)
		{
		case 1:
			return "Zap Zap! Make their hair stand on end. While these arrows do a little less damage than fire, "+
				"they do it instantly!";
		case 2:
			return "Zap Zap! Make their hair stand on end. While these arrows do a little less damage than fire, "+
				"they do it instantly!";
		case 3:
			return "Zap Zap! Make their hair stand on end. While these arrows do a little less damage than fire, "+
				"they do it instantly!";
		case 4:
			return "Zap Zap! Make their hair stand on end. While these arrows do a little less damage than fire, "+
				"they do it instantly!";
		case 5:
			return "Zap Zap! Make their hair stand on end. While these arrows do a little less damage than fire, "+
				"they do it instantly!";
		default:
			if (level > 5)
			{
				return "You have upgraded this item to the maximum level.";	
			}
			else
			{
				return " ";	
			}
		}
	}
	
	string GetVolleyDesc(int level)
	{
		level++;
		switch (level)
		{
		case 1:
			// The count comes from the current volley level plus 2: volleyLevel 1 gives "3
			// arrows".
			return "Shoot a volley of "+(main.gameLevel.volleyLevel+2)+" arrows! Volley shoots standard arrows,"+
				" so be sure to upgrade them too.";
		case 2:
			return "Shoot a volley of "+(main.gameLevel.volleyLevel+2)+" arrows! Volley shoots standard arrows,"+
				" so be sure to upgrade them too.";
		case 3:
			return "Shoot a volley of "+(main.gameLevel.volleyLevel+2)+" arrows! Volley shoots standard arrows,"+
				" so be sure to upgrade them too.";
		case 4:
			return "Shoot a volley of "+(main.gameLevel.volleyLevel+2)+" arrows! Volley shoots standard arrows,"+
				" so be sure to upgrade them too.";
		case 5:
			return "Shoot a volley of "+(main.gameLevel.volleyLevel+2)+" arrows! Volley shoots standard arrows,"+
				" so be sure to upgrade them too.";
		default:
			if (level > 5)
			{
				return "You have upgraded this item to the maximum level.";	
			}
			else
			{
				return " ";	
			}
		}
	}
	
	string GetTowerDesc(int level)
	{
		// After adding one, tower level 1 gets "twice as strong", level 2 gets "three times", and
		// level 3 or higher gets the maximum message.
		level++;
		switch (level)
		{
		case 2:
			return "A stronger tower keeps enemies at bay. This upgraded tower is twice as strong as "+
				"your starting tower!";
		case 3:
			return "A stronger tower keeps enemies at bay. This upgraded tower is three times as strong as "+
				"your starting tower!";
		default:
			if (level > 3)
			{
				return "You have upgraded this item to the maximum level.";	
			}
			else
			{
				return " ";	
			}
		}
	}
	
	int		GetUpgradePrice(ArrowType at, int iLevel)
	{
		// Returns the price of a given level. An iLevel of 0 means the next level: fireLevel 2
		// makes it 3, which costs 2500. Levels not listed cost 0, and normal level 1 is always
		// free.
		switch(at)
		{
		case ArrowType.normal:
			if (iLevel == 0)
				iLevel = main.gameLevel.normalLevel+1;
			switch (iLevel)
			{
			case 1:
				return 0;
			case 2:
				return 500;
			case 3:
				return 1600;	
			case 4:
				return 3000;
			case 5:
				return 4500;
			}
			break;
		case ArrowType.fire:
			if (iLevel == 0)
				iLevel = main.gameLevel.fireLevel+1;
			switch (iLevel)
			{
			case 1:
				return 800;
			case 2:
				return 1800;
			case 3:
				return 2500;	
			case 4:
				return 5500;
			case 5:
				return 8000;
			}
			break;
		case ArrowType.frost:
			if (iLevel == 0)
				iLevel = main.gameLevel.frostLevel+1;
			switch (iLevel)
			{
			case 1:
				return 800;
			case 2:
				return 1800;
			case 3:
				return 2500;	
			case 4:
				return 5500;
			case 5:
				return 8000;
			}
			break;
		case ArrowType.lightning:
			if (iLevel == 0)
				iLevel = main.gameLevel.lightningLevel+1;
			switch (iLevel)
			{
			case 1:
				return 800;
			case 2:
				return 1800;
			case 3:
				return 2500;	
			case 4:
				return 5500;
			case 5:
				return 8000;
			}
			break;
		case ArrowType.volley:
			if (iLevel == 0)
				iLevel = main.gameLevel.volleyLevel+1;
			switch (iLevel)
			{
			case 1:
				return 800;
			case 2:
				return 1800;
			case 3:
				return 2500;	
			case 4:
				return 5500;
			case 5:
				return 8000;
			}
			break;
		// The tower has prices only for levels 2 and 3, so any other tower level returns 0.
		case ArrowType.pandamonium:
			if (iLevel == 0)
				iLevel = main.gameLevel.GetTowerLevel()+1;
			switch (iLevel)
			{
			case 2:
				return 250;
			case 3:
				return 650;	
			}
			break;
		}
		return 0;
	}
	
	/// <summary>
	/// Waits for bUpgradeDone, then leaves the upgrade state, tears down the shop if it was shown,
	/// resets the level's counters, and moves to a village scene or the map screen.
	/// </summary>
	private IEnumerator WaitUpgradeDone()
	{
		while(!bUpgradeDone)
		{
			// Polls every 15 ms.
			yield return new WaitForSeconds(0.015f);	
		}
		
		//get out of upgrading
		bUpgradeDone = false;
		main.gameLevel.bUpgrading = false;
		main.gameLevel.arrowBar.ResetStates(false);
		
		//not sure this always happens
		if (btnDoneUpgrade != null)
		{
			// The shop objects exist only if ShowUpgradeScreen ran; on the bypass path
			// btnDoneUpgrade is null and the teardown is skipped.
			DestroyUpgradeScreen();
		}
		
		//get out of upgrading
		if (bf!=null)
		{
			// bf is reset to the usual typing speed and then destroyed, so no shop font is left
			// over.
			bf.typeSpeed	= 0.02f;
			bf.Destroy();
			bf = null;
		}

		//reset level streak if any
		main.gameLevel.iBonusLevel		= 0;
		// Zeroes every counter SequenceLevelEndCR reads, so the next level's score starts clean.
		// UpdateCombo is then called with combo at 0.
		main.gameLevel.combo			= 0;
		main.gameLevel.hits				= 0;
		main.gameLevel.totalhits		= 0;
		main.gameLevel.misses			= 0;
		main.gameLevel.bullseyes		= 0;
		main.gameLevel.totalbullseye	= 0;
		main.gameLevel.totalairtimes	= 0;
		main.gameLevel.totalrunning		= 0;
		main.gameLevel.totalshieldhits	= 0;
		main.gameLevel.totalshieldhits	= 0;
		main.gameLevel.totalshotdown	= 0;
		main.gameLevel.pandamaniaused	= 0;
		main.gameLevel.pLevel			= 0;
		main.gameLevel.iPandamaniaLevel = 0;
		main.gameLevel.UpdateCombo();

		// After a death the map opens and the level number steps back by one.
		if (main.gameLevel.died)
		{
			main.LoadMapScreen(0);
			main.gameLevel.level--;
		}
		else
		{		
			//get next level ready
			switch (main.gameLevel.level)
			{
			// After levels 10, 20, 30, 40 and 50 the land's village scene plays; every other level
			// goes straight to the map.
			case 10:
				ShowSequence(DialogSequence.mountainVillage);
				break;
			case 20:
				ShowSequence(DialogSequence.duneVillage);
				break;
			case 30:
				ShowSequence(DialogSequence.iceVillage);
				break;
			case 40:
				ShowSequence(DialogSequence.rockvalleyVillage);
				break;
			case 50:
				ShowSequence(DialogSequence.lavaVillage);
				break;
			default:
				//show map screen
				main.LoadMapScreen(0);
				break;
			}
		}
		// Cleared on both paths so the next level starts alive.
		main.gameLevel.died = false;
	}
	
	public IEnumerator WaitForClickCR()
	{
		//stay unclickable for 0.3 secs
		float time = main.time;
		// Ignores input for the first 0.3 s of main.time. WaitForSeconds(0) resumes on the next
		// frame, so each loop checks once per frame.
		while(main.time-time < 0.3f)
		{
			yield return new WaitForSeconds(0f);
		}
		
		//wait for mouse down and up
		while(!Input.GetMouseButtonDown(0) && (main.time-time<waitsecs))
		{
			// Waits for a press and then a release. Both loops stop when waitsecs have passed
			// since the start, so the whole wait lasts at most waitsecs.
			yield return new WaitForSeconds(0f);
		}
		while(!Input.GetMouseButtonUp(0) && (main.time-time<waitsecs))
		{
			yield return new WaitForSeconds(0f);
		}
		// Restores the default timeout after every wait.
		waitsecs = 8;
	}





//------------------------------------
// villages end coroutines
//------------------------------------
	
	private void DialogPandaVillage(string str)
	{
		// Village panda bubble at a fixed (32, 120), tinted green, with its tail flipped, like
		// DialogPanda.
		soDialog.MoveXYScreenInt(32f, 120f, true);
		soArrow.MoveXYScreenInt(soDialog.screenX+58,soDialog.screenY+soDialog.screenHeight-8, true);
		soArrow.FlipHorizontal(true);
		soDialog.sprMain.Transform();
		soDialog.sprMain.SetColor(new Color(0,0.6f,0));
		bf.DisplayString(str, soDialog.screenX+10, soDialog.screenY+8, new Color(1,1,1), true);
	}
	
	private void DialogVillage(string str)
	{
		// Villager bubble 10 px from the right edge at y 40, tinted yellow, with its tail 70 px in
		// from the bubble's left edge.
		soDialog.MoveXYScreenInt(main.screenWidth-soDialog.texWidth-10, 40f, true);
		soArrow.MoveXYScreenInt(soDialog.screenX+70,soDialog.screenY+soDialog.screenHeight-8, true);
		soDialog.sprMain.SetColor(new Color(0.7f,0.7f,0));
		soArrow.RotateY(0f, true);
		bf.DisplayString(str, soDialog.screenX+10, soDialog.screenY+8, new Color(1,1,1), true);
	}
	
	    /// <summary>
	    /// Slides so horizontally from xFrom to xTo in moveSteps steps of 20 ms, then places it
	    /// exactly at xTo. With moveSteps 15, going from -100 to 50 moves 10 px per step over about
	    /// 0.3 s.
	    /// </summary>
	    public IEnumerator MoveInXCR(SpriteObject so, float xFrom, float xTo)
    {
        // start offscreen
        so.MoveXScreenInt(xFrom, true);

        // move into place
        iStep = (xTo - xFrom) / moveSteps;
        i = 0;
        while (i < moveSteps)
        {
            // Steps are fractional, so the final move to xTo removes any rounding drift.
            so.MoveXScreen(so.screenX + iStep, true);
            yield return new WaitForSeconds(0.02f);
            i++;
        }

        // make sure it's in the right location
        so.MoveXScreenInt(xTo, true);

        yield return new WaitForSeconds(0.1f);
    }
	
	/// <summary>
	/// Mountain village opening scene: fades in the village, the panda, a story bubble and a tap
	/// prompt, waits for a tap, then runs a short exchange. It destroys its sprites, switches the
	/// background material, and ends on one more click.
	/// </summary>
	public IEnumerator SequenceMountainVillageStartCR()
	{
		//setup
		CreateFonts();
		CreateDialogBubbles();
		
		//hide
		soDialog2.Hide();
		soArrow2.Hide();
		soDialog.Hide();
		soArrow.Hide();
		
		//setup villages
		soVillage = new SpriteObject();
		soVillage.Init(main, main.smBackground);
		soVillage.CreateSprite("village",224,136,0,321,255,140, 1);
		soVillage.RemoveAlpha(1f, false);
		
		//setup panda
		soPanda = new SpriteObject();
		soPanda.Init(main, main.smBackground);
		soPanda.CreateSprite("pandaVillage",46,46,0,466,55,220, 1);
		soPanda.FlipHorizontal(true);
		soPanda.RemoveAlpha(1f, false);
		
		//story dlg
		soBubble = new SpriteObject();
		soBubble.Init(main, main.smBackground);
		soBubble.CreateSprite("comicBubble",286,54,223,457,
			0,0,2);	
		soBubble.MoveXYInt(main.screenWidth/2, main.screenHeight-40, true);
		soBubble.RemoveAlpha(1f, false);
		
		//tap to continue
		soTapContinue = new SpriteObject();
		soTapContinue.Init(main, main.smBackground);
		soTapContinue.CreateSprite("comicBubble",178,48,44,460,
			0,0,3);	
		soTapContinue.MoveXYInt(main.screenWidth/2, 25, true);
		soTapContinue.RemoveAlpha(1f, false);
		
		//sprite manager to front
		main.smBackground.SortDrawingOrder();
		smGameObjects.SortDrawingOrder();

		// The panda and village fade in at the same time. The sequence waits only for the bubble's
		// fade before adding the tap prompt.
		main.StartCoroutine( main.storyScreen.FadeInCR(soPanda) );
		main.StartCoroutine( main.storyScreen.FadeInCR(soVillage) );
		yield return main.StartCoroutine( main.storyScreen.FadeInCR(soBubble) );
		yield return new WaitForSeconds(0.5f);
		yield return main.StartCoroutine( main.storyScreen.FadeInCR(soTapContinue) );

		// Uses storyScreen's click wait rather than this class's WaitForClickCR.
		yield return main.StartCoroutine( main.storyScreen.WaitForClickCR() );

		//fade out
		yield return main.StartCoroutine( main.storyScreen.FadeOutCR(soBubble) );

		//dialog sprites
		soDialog.Show();
		soArrow.Show();
		
		//dialogue
		bf.typeSpeed	= 0.1f;
		// The villager's shout types at 0.1 s per character; the lines after it go back to 0.02.
		DialogVillage("Heeeelllp!!!");
		yield return main.StartCoroutine(DialogWaitCR(bf));

		bf.typeSpeed	= 0.02f;
		DialogPandaVillage("Huh?!");
		yield return main.StartCoroutine(DialogWaitCR(bf));

		DialogVillage("Our valley is under attack, please help!");
		yield return main.StartCoroutine(DialogWaitCR(bf));
		
		DialogVillage("and uhhh.. there's some little guy running around with a huge Fu Manchu?!");
		yield return main.StartCoroutine(DialogWaitCR(bf));
		
		DialogPandaVillage("Ah ha! I have you now thief.");
		yield return main.StartCoroutine(DialogWaitCR(bf));
		
		//done with bubbles
		yield return new WaitForSeconds(0f);
		DestroyDialogBubbles();
		DestroyFonts();
		
		//destroy stuff
		soVillage.DestroySprite();
		soVillage = null;
		soPanda.DestroySprite();
		soPanda= null;
		soBubble.DestroySprite();
		soBubble= null;
		soTapContinue.DestroySprite();
		soTapContinue = null;

		//move to next bg
		main.smBackground.material = (Material)Resources.Load("matStory14");
		// The background material is swapped only after the village sprites are destroyed, and the
		// final click wait follows it.
		main.smBackground.renderer.material = main.smBackground.material;
		
		//done with sequence
		yield return main.StartCoroutine(WaitForClickCR());
	}
	
	/// <summary>
	/// Draws repeated firework bursts on the background manager until bStopFireWorks is set, then
	/// destroys its sprites. Each burst grows while it fades, pauses briefly, and moves to a new
	/// random position with a new color.
	/// </summary>
	public IEnumerator fireworkCR()
	{
		// Clears the shared flag, so any firework started later undoes an earlier stop request.
		bStopFireWorks = false;
		yield return new WaitForSeconds(1.0f);
		// The integer Random.Range excludes its maximum, so x is 50 to 449 and the first burst's y
		// is 0 to 119.
		int x = Random.Range(50, 450);
		int y = Random.Range(0, 120);
		
		//glow
		SpriteObject soFireGlow = new SpriteObject();
		soFireGlow.Init(main, main.smBackground);
		soFireGlow.CreateSprite("fireglow",125,115,370,340,x,y, 10);
		
		//firework
		Color cl = this.GetFireWorkColor(soFireGlow.sprMain.color);
		soFireGlow.sprMain.SetColor(cl);
		
		SpriteObject soFirework = new SpriteObject();
		soFirework.Init(main, main.smBackground);
		soFirework.CreateSprite("firework",116,105,250,347,x,y, 12);
		soFirework.sprMain.SetColor(cl);

		//do fireworks until stopped
		while(!bStopFireWorks)
		{
			main.gameAudio.PlaySound(SoundFX.firework);
			for (int i=0; i < 20; i++)
			{
				if (bStopFireWorks)
				{
					break;	
				}
				// Over 20 frames of 15 ms the scale grows from 0 to 2.09 while alpha drops by 0.05
				// each frame, reaching 0 at the end.
				soFireGlow.SetSize(i*0.11f);
				soFirework.SetSize(i*0.11f);
				cl.a -= 0.05f;
				soFirework.sprMain.SetColor(cl);
				soFireGlow.sprMain.SetColor(cl);
				yield return new WaitForSeconds(0.015f);	
			}
			cl.a = 0;
			soFirework.sprMain.SetColor(cl);
			soFireGlow.sprMain.SetColor(cl);
			// Waits a random 0.1 to 0.6 s between bursts.
			yield return new WaitForSeconds(Random.Range(0.1f, 0.6f));
			
			//move
			x				 = Random.Range(50, 450);
			// Later bursts use y 270 to 309, unlike the first.
			y				 = Random.Range(270, 310);
			soFireGlow.MoveXY(x, y, true);
			soFirework.MoveXY(x, y, true);
			
			//change color
			cl.a = 1f;
			cl = GetFireWorkColor(cl);
			soFireGlow.sprMain.SetColor(cl);
			soFirework.sprMain.SetColor(cl);
		}
		
		// The sprites are destroyed only after the loop sees the stop flag.
		soFireGlow.DestroySprite();
		soFirework.DestroySprite();
	}
	
	Color GetFireWorkColor(Color cl)
	{
		// Sets one random channel (red, green or blue) to full and the other two to random values
		// from 0 to 0.3. Alpha is left as passed in.
		switch(Random.Range(0,3))
		{
		case 0:
			cl.r = 1f;
			cl.g = Random.Range(0f, 0.3f);
			cl.b = Random.Range(0f, 0.3f);
			break;
		case 1:
			cl.g = 1f;
			cl.r = Random.Range(0f, 0.3f);
			cl.b = Random.Range(0f, 0.3f);
			break;
		case 2:
			cl.b = 1f;
			cl.g = Random.Range(0f, 0.3f);
			cl.r = Random.Range(0f, 0.3f);
			break;
		}
		return cl;
	}
	
	/// <summary>
	/// Mountain village ending: restarts level music, hides the level, shows the village and panda
	/// with three firework loops, plays the dialogue, stops the fireworks, cleans up, and plays
	/// story screens 4 and then 17.
	/// </summary>
	public IEnumerator SequenceMountainVillageEndCR()
	{
		//setup
		main.gameAudio.MusicStop();
		main.gameAudio.MusicPlay(GameMusic.musicLevel);
		CreateFonts();
		CreateDialogBubbles();
		main.gameLevel.HideUI();
		main.gameLevel.HideTowerAndPanda();
		
		//hide
		soDialog2.Hide();
		soArrow2.Hide();
		soDialog.Hide();
		soArrow.Hide();
		
		//setup villages
		soVillage = new SpriteObject();
		soVillage.Init(main, main.smBackground);
		soVillage.CreateSprite("village",224,136,0,321,255,140, 1);
		soVillage.RemoveAlpha(1f, false);
		
		//setup panda
		soPanda = new SpriteObject();
		soPanda.Init(main, main.smBackground);
		soPanda.CreateSprite("pandaVillage",46,46,0,466,55,220, 1);
		soPanda.FlipHorizontal(true);
		soPanda.RemoveAlpha(1f, false);
		
		//tap to continue
		soTapContinue = new SpriteObject();
		soTapContinue.Init(main, main.smBackground);
		soTapContinue.CreateSprite("comicBubble",178,48,44,460,
			0,0,3);	
		soTapContinue.MoveXYInt(main.screenWidth/2, 25, true);
		soTapContinue.RemoveAlpha(1f, false);
		
		//sprite manager to front
		main.smBackground.SortDrawingOrder();
		smGameObjects.SortDrawingOrder();

		main.StartCoroutine( main.storyScreen.FadeInCR(soPanda) );
		main.StartCoroutine( main.storyScreen.FadeInCR(soVillage) );

		//dialog sprites
		soDialog.Show();
		soArrow.Show();
		// Three firework loops run at once and all share bStopFireWorks, so one assignment stops
		// all of them.
		main.StartCoroutine(fireworkCR());
		main.StartCoroutine(fireworkCR());
		main.StartCoroutine(fireworkCR());
		
		// Restores the music volume from bMusic, after the score screen set it to 0.
		main.gameAudio.asMusic.volume	= main.bMusic ? 0.7f : 0f;
		
		//dialogue
		DialogVillage("Yay!! You have defeated our enemies and kept our valley safe!");
		yield return main.StartCoroutine(DialogWaitCR(bf));

		bf.typeSpeed	= 0.02f;
		DialogPandaVillage("Yeah yeah, whatever. Did you see where that little guy with the Fu Manchu went?");
		yield return main.StartCoroutine(DialogWaitCR(bf));

		DialogVillage("Some said they saw him head towards the Dunes of Doom...");
		yield return main.StartCoroutine(DialogWaitCR(bf));
		
		DialogPandaVillage("Great, just great...");
		yield return main.StartCoroutine(DialogWaitCR(bf));
		
		//done with bubbles
		yield return new WaitForSeconds(0f);
		// Sets the stop flag, then waits 0.2 s so the running fireworks can see it before the
		// bubbles and fonts are destroyed.
		bStopFireWorks	= true;
		yield return new WaitForSeconds(0.2f);
		DestroyDialogBubbles();
		DestroyFonts();
		
		//destroy stuff
		soVillage.DestroySprite();
		soVillage = null;
		soPanda.DestroySprite();
		soPanda= null;
		soTapContinue.DestroySprite();
		soTapContinue = null;
		
		// Plays the story screens one after the other; each must finish before the next starts.
		yield return main.StartCoroutine(main.storyScreen.ShowStoryNumberCR(4));
		yield return main.StartCoroutine(main.storyScreen.ShowStoryNumberCR(17));
	}
	
	/// <summary>
	/// Dunes village ending, with the same setup, fireworks and cleanup as the mountain ending. It
	/// plays story screens 5 and then 17.
	/// </summary>
	public IEnumerator SequenceDuneVillageEndCR()
	{
		main.gameAudio.MusicStop();
		main.gameAudio.MusicPlay(GameMusic.musicLevel);
		CreateFonts();
		CreateDialogBubbles();
		main.gameLevel.HideUI();
		main.gameLevel.HideTowerAndPanda();
		
		//hide
		soDialog2.Hide();
		soArrow2.Hide();
		soDialog.Hide();
		soArrow.Hide();
		
		//setup villages
		soVillage = new SpriteObject();
		soVillage.Init(main, main.smBackground);
		soVillage.CreateSprite("village",224,136,0,321,255,140, 1);
		soVillage.RemoveAlpha(1f, false);
		
		//setup panda
		soPanda = new SpriteObject();
		soPanda.Init(main, main.smBackground);
		soPanda.CreateSprite("pandaVillage",46,46,0,466,55,220, 1);
		soPanda.FlipHorizontal(true);
		soPanda.RemoveAlpha(1f, false);
		
		//tap to continue
		soTapContinue = new SpriteObject();
		soTapContinue.Init(main, main.smBackground);
		soTapContinue.CreateSprite("comicBubble",178,48,44,460,
			0,0,3);	
		soTapContinue.MoveXYInt(main.screenWidth/2, 25, true);
		soTapContinue.RemoveAlpha(1f, false);
		
		//sprite manager to front
		main.smBackground.SortDrawingOrder();
		smGameObjects.SortDrawingOrder();

		main.StartCoroutine( main.storyScreen.FadeInCR(soPanda) );
		main.StartCoroutine( main.storyScreen.FadeInCR(soVillage) );

		//dialog sprites
		soDialog.Show();
		soArrow.Show();
		main.StartCoroutine(fireworkCR());
		main.StartCoroutine(fireworkCR());
		main.StartCoroutine(fireworkCR());
		
		//dialogue
		DialogVillage("All hail Panda! You've saved this land.");
		yield return main.StartCoroutine(DialogWaitCR(bf));

		DialogVillage("We shall rename it the Dunes of Panda Joy in your honor. You are truly a hero!");
		yield return main.StartCoroutine(DialogWaitCR(bf));

		DialogPandaVillage("Panda Joy?! Seriously guys? Uhh.. that's cool I guess..");
		yield return main.StartCoroutine(DialogWaitCR(bf));
		
		DialogPandaVillage("But I'm just trying to find the thief who stole my Fu Manchu.");
		yield return main.StartCoroutine(DialogWaitCR(bf));
		
		DialogVillage("We watched him escape to the Mountains of Eternal Ice");
		yield return main.StartCoroutine(DialogWaitCR(bf));
		
		DialogPandaVillage("Just once, can it be something like, the Island of Eternal Bliss?");
		yield return main.StartCoroutine(DialogWaitCR(bf));
		
		DialogPandaVillage("Ugh, Mountains of Ice, here I come.");
		yield return main.StartCoroutine(DialogWaitCR(bf));
		
		//done with bubbles
		yield return new WaitForSeconds(0f);
		bStopFireWorks	= true;
		yield return new WaitForSeconds(0.2f);
		DestroyDialogBubbles();
		DestroyFonts();
		
		//destroy stuff
		soVillage.DestroySprite();
		soVillage = null;
		soPanda.DestroySprite();
		soPanda= null;
		soTapContinue.DestroySprite();
		soTapContinue = null;
		
		yield return main.StartCoroutine(main.storyScreen.ShowStoryNumberCR(5));
		yield return main.StartCoroutine(main.storyScreen.ShowStoryNumberCR(17));
	}

	/// <summary>
	/// Ice village ending, with the same steps. The village sprite is placed at (305, 123) instead
	/// of (255, 140), and story screens 6 and 17 follow.
	/// </summary>
	public IEnumerator SequenceIceVillageEndCR()
	{
		main.gameAudio.MusicStop();
		main.gameAudio.MusicPlay(GameMusic.musicLevel);
		CreateFonts();
		CreateDialogBubbles();
		main.gameLevel.HideUI();
		main.gameLevel.HideTowerAndPanda();
		
		//hide
		soDialog2.Hide();
		soArrow2.Hide();
		soDialog.Hide();
		soArrow.Hide();
		
		//setup villages
		soVillage = new SpriteObject();
		soVillage.Init(main, main.smBackground);
		soVillage.CreateSprite("village",224,136,0,321,305,123, 1);
		soVillage.RemoveAlpha(1f, false);
		
		//setup panda
		soPanda = new SpriteObject();
		soPanda.Init(main, main.smBackground);
		soPanda.CreateSprite("pandaVillage",46,46,0,466,55,220, 1);
		soPanda.FlipHorizontal(true);
		soPanda.RemoveAlpha(1f, false);
		
		//tap to continue
		soTapContinue = new SpriteObject();
		soTapContinue.Init(main, main.smBackground);
		soTapContinue.CreateSprite("comicBubble",178,48,44,460,
			0,0,3);	
		soTapContinue.MoveXYInt(main.screenWidth/2, 25, true);
		soTapContinue.RemoveAlpha(1f, false);
		
		//sprite manager to front
		main.smBackground.SortDrawingOrder();
		smGameObjects.SortDrawingOrder();

		main.StartCoroutine( main.storyScreen.FadeInCR(soPanda) );
		main.StartCoroutine( main.storyScreen.FadeInCR(soVillage) );

		//dialog sprites
		soDialog.Show();
		soArrow.Show();
		main.StartCoroutine(fireworkCR());
		main.StartCoroutine(fireworkCR());
		main.StartCoroutine(fireworkCR());
		
		//dialogue
		DialogVillage("Panda, you have warmed our hearts with your heroism.");
		yield return main.StartCoroutine(DialogWaitCR(bf));

		DialogVillage("How can we ever repay you?");
		yield return main.StartCoroutine(DialogWaitCR(bf));

		DialogPandaVillage("No thanks necessary, I'm glad that I could help. Oh wait,");
		yield return main.StartCoroutine(DialogWaitCR(bf));
		
		DialogPandaVillage("I almost forgot. Did you see a little guy with a stolen Fu Manchu?");
		yield return main.StartCoroutine(DialogWaitCR(bf));
		
		DialogVillage("I think I saw him heading towards the Rock Valley of Ruin.");
		yield return main.StartCoroutine(DialogWaitCR(bf));
		
		DialogPandaVillage("Ruin eh? I guess I should be used to this by now...");
		yield return main.StartCoroutine(DialogWaitCR(bf));
		
		//done with bubbles
		yield return new WaitForSeconds(0f);
		bStopFireWorks	= true;
		yield return new WaitForSeconds(0.2f);
		DestroyDialogBubbles();
		DestroyFonts();
		
		//destroy stuff
		soVillage.DestroySprite();
		soVillage = null;
		soPanda.DestroySprite();
		soPanda= null;
		soTapContinue.DestroySprite();
		soTapContinue = null;
		
		yield return main.StartCoroutine(main.storyScreen.ShowStoryNumberCR(6));
		yield return main.StartCoroutine(main.storyScreen.ShowStoryNumberCR(17));
	}

	/// <summary>
	/// Rock valley village ending, with the same steps; story screens 7 and 17 follow.
	/// </summary>
	public IEnumerator SequenceRockValleyVillageEndCR()
	{
		main.gameAudio.MusicStop();
		main.gameAudio.MusicPlay(GameMusic.musicLevel);
		CreateFonts();
		CreateDialogBubbles();
		main.gameLevel.HideUI();
		main.gameLevel.HideTowerAndPanda();
		
		//hide
		soDialog2.Hide();
		soArrow2.Hide();
		soDialog.Hide();
		soArrow.Hide();
		
		//setup villages
		soVillage = new SpriteObject();
		soVillage.Init(main, main.smBackground);
		soVillage.CreateSprite("village",224,136,0,321,255,140, 1);
		soVillage.RemoveAlpha(1f, false);
		
		//setup panda
		soPanda = new SpriteObject();
		soPanda.Init(main, main.smBackground);
		soPanda.CreateSprite("pandaVillage",46,46,0,466,55,220, 1);
		soPanda.FlipHorizontal(true);
		soPanda.RemoveAlpha(1f, false);
		
		//tap to continue
		soTapContinue = new SpriteObject();
		soTapContinue.Init(main, main.smBackground);
		soTapContinue.CreateSprite("comicBubble",178,48,44,460,
			0,0,3);	
		soTapContinue.MoveXYInt(main.screenWidth/2, 25, true);
		soTapContinue.RemoveAlpha(1f, false);
		
		//sprite manager to front
		main.smBackground.SortDrawingOrder();
		smGameObjects.SortDrawingOrder();

		main.StartCoroutine( main.storyScreen.FadeInCR(soPanda) );
		main.StartCoroutine( main.storyScreen.FadeInCR(soVillage) );

		//dialog sprites
		soDialog.Show();
		soArrow.Show();
		main.StartCoroutine(fireworkCR());
		main.StartCoroutine(fireworkCR());
		main.StartCoroutine(fireworkCR());
		
		//dialogue
		DialogVillage("This valley has been terrorized for years by that monster!");
		yield return main.StartCoroutine(DialogWaitCR(bf));

		DialogVillage("You've freed us from fear. We are throwing a huge party in your honor.");
		yield return main.StartCoroutine(DialogWaitCR(bf));

		DialogPandaVillage("Sweet.. Party! But first, do you know if anyone else needs my help?");
		yield return main.StartCoroutine(DialogWaitCR(bf));
		
		DialogVillage("The leader of the horde lives at the Lava Mountain of No Return.");
		yield return main.StartCoroutine(DialogWaitCR(bf));
		
		DialogVillage("You should find your Fu Manchu there as well.");
		yield return main.StartCoroutine(DialogWaitCR(bf));
		
		DialogPandaVillage("Oh right, my Fu Manchu.. I'm going to put an end to this once and for all!");
		yield return main.StartCoroutine(DialogWaitCR(bf));
		
		//done with bubbles
		yield return new WaitForSeconds(0f);
		bStopFireWorks	= true;
		yield return new WaitForSeconds(0.2f);
		DestroyDialogBubbles();
		DestroyFonts();
		
		//destroy stuff
		soVillage.DestroySprite();
		soVillage = null;
		soPanda.DestroySprite();
		soPanda= null;
		soTapContinue.DestroySprite();
		soTapContinue = null;
		
		yield return main.StartCoroutine(main.storyScreen.ShowStoryNumberCR(7));
		yield return main.StartCoroutine(main.storyScreen.ShowStoryNumberCR(17));
	}
	
	/// <summary>
	/// Lava village ending: no dialogue or fireworks. It restarts the music, hides the level and
	/// hands over to storyScreen.ShowEndGame.
	/// </summary>
	public IEnumerator SequenceLavaVillageEndCR()
	{
		//setup
		main.gameAudio.MusicStop();
		main.gameAudio.MusicPlay(GameMusic.musicLevel);
		main.gameLevel.HideUI();
		main.gameLevel.HideRest();
		main.storyScreen.ShowEndGame();
		
		yield return new WaitForSeconds(0f);
	}
	
	
	
	
	
    /// <summary>
    /// Shows one help message in a green bubble at (118, 123) and waits for a click or timeout. It
    /// then destroys the bubble and font. main.helpbubble is true for the whole time the bubble is
    /// shown.
    /// </summary>
    IEnumerator SequenceHelpBubbleCR(string str)
    {
       	main.helpbubble = true;
		//dialog banner
		bf = new BitmapFont();
		bf.Init(main);
		bf.CreateAlphaFont(1, 18*10, 18, 14);
		bf.SetBounds(214, 54);
		bf.typeSpeed	= 0.02f;
		bf.textJustify	= TextJustify.center;
		bf.VCenter	= true;
		
		//dialog sprites
		soDialog = new SpriteObject();
		soDialog.Init(main, smGameObjects);
		// Builds its own soDialog and bf, replacing whatever those shared fields held, and clears
		// both again at the end.
		soDialog.CreateSprite("soDialogBox", 244,74,252,185,118,123, 10);

		//sort drawing
		smGameObjects.SortDrawingOrder();
		
		//color
		soDialog.sprMain.SetColor(new Color(0f, 0.6f, 0f));
		
		DialogText(str, soDialog.screenX+10, soDialog.screenY+8, true);
		yield return main.StartCoroutine(DialogWaitCR(bf));
		soDialog.DestroySprite();
		soDialog = null;
		bf.Destroy();
		bf = null;
		main.helpbubble = false;
	}
}
