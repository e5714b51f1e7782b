/*
 * Builds and runs the level-select map. Init picks a background material for the current land, or
 * for the global map of five lands, and creates the fixed buttons. LoadButtons then creates one
 * button per level, SetButtonStates unlocks them from the saved highest level, and LoadStars
 * places the saved ratings. Main forwards touches to OnMouseDown and OnMouseUp, whose return value
 * tells it to launch a level, go back or stay. On a single-land map, choosing an unlocked level
 * moves the panda marker and starts a coroutine that lays a score overlay over the map. While
 * scoreoverlay is set only the overlay's buttons respond, and CloseScoreOverlay restores the map
 * controls.
 */
using UnityEngine;
using System.Collections;

public class MapScreen
{
	public Main			main;
	private SpriteManager smBackground;
	private SpriteObject soBackground;
	
	/// <summary>
	/// Set only at the end of Init, so the SetPandaPos calls made while the buttons are built place
	/// the panda without opening the score overlay; cleared first in Destroy so touches are ignored
	/// during teardown.
	/// </summary>
	private bool		bLoaded = false;													// All done loading? (this is a check from the Update() function)

	/// <summary>
	/// Level buttons, or land buttons on the global map, in map order; each button's tag is its
	/// level number and tag2 its MapButtonState stored as an int, where 3 marks a level that cannot
	/// be entered.
	/// </summary>
	private ArrayList	buttons;															// Where the game starts arrays
	/// <summary>
	/// One star sprite per level button at the same index as buttons; only created on a single-land
	/// map, so it stays null on the global map.
	/// </summary>
	private ArrayList	stars;																// The stars above the levels
	
	private GameLand	gameLand;															// 1 = Mountains, 2 = Sand Dunes, 3 = Ice World, 4 = Rock Valley, 5 = Lava Cave
	
	public UIButton		btnBack;
	public UIButton		btnGo;
	public UIButton		btnPanda;															// Panda pic
	public UIButton		btnOpenF;
	public UIButton		btnMoreLevels;

	/// <summary>
	/// On the global map this holds a land number 1–5 instead, matching the global buttons' tags.
	/// </summary>
	private int			iSelected = 0;														// What level you've selected (relative to all 30)
	
	DialogBox			dlg;
	
	private SpriteObject		soScore;
	private SpriteObject		soStars;
	private UIButton		btnScoreCancel;
	private UIButton		btnScoreGo;
	private UIButton		btnRank;
	private GameFeedback fb;
	private BitmapFont		bfscore,bflevel,bfrating;
	public bool	globalMap = false;														// Is this the gloablMap or single level map?

	/// <summary>
	/// While true the map buttons ignore touches; ShowScoreOverlayCR sets it before the overlay
	/// buttons exist.
	/// </summary>
	private bool		scoreoverlay = false;													// Is the score overlayed on the map
	
	private int			iLevel;
	/// <summary>
	/// Scratch counters and objects shared by several methods; SetStarStates and LoadStars
	/// overwrite i, btn and so, so a loop over these fields must not call them mid-iteration.
	/// </summary>
	private int			i;
	private int			ui;
	private int			si;
	private UIButton	btn;
	private SpriteObject	so;
	private int			starLevel;
	
	// MapScreen ############################################################################################################
	public MapScreen ()
	{
		
	}
	// Init #################################################################################################################
	public void Init (Main csMain)
	{
		main = csMain;
		smBackground = csMain.smBackground;	
		// Reset here because Destroy leaves it as it was, so a map closed from the overlay would
		// otherwise reopen with its map buttons blocked.
		scoreoverlay = false;
		
		// Get the appropriate map we're mostly bothed with
		gameLand = main.gameLevel.GetLevelLand(main.gameLevel.level+1);
		
		// If this is lite and we're past the 1st land, make it the first land
		if(main.buildVersion == BuildVersion.Lite && !globalMap && main.gameLevel.level >= 10)
		{
			// Lite builds pull the player back to the first land: level and highestLevel are both
			// forced to 10 and the mountains map is used; since 10 is a land boundary,
			// SetButtonStates later selects level 11.
			main.gameLevel.level = 10;
			main.gameLevel.highestLevel = 10;
			gameLand = GameLand.mountains;
		}
		
		// Provisional; SetButtonStates overwrites it once the buttons exist, and its
		// ChangeButtonState calls place the panda using the final value.
		iSelected = main.gameLevel.level;
		
		if(globalMap == true)
			smBackground.material = (Material)Resources.Load("matMapGlobal"); 			// Set it's material / background
		else
		{
			switch (gameLand)
			{
				case GameLand.mountains:
					smBackground.material = (Material)Resources.Load("matMapMountains"); 
					break;
				case GameLand.dunes:
					smBackground.material = (Material)Resources.Load("matMapDunes"); 
					break;
				case GameLand.ice:
					smBackground.material = (Material)Resources.Load("matMapIce"); 
					break;
				case GameLand.rockvalley:
					smBackground.material = (Material)Resources.Load("matMapRockValley"); 
					break;
				case GameLand.lava:
					smBackground.material = (Material)Resources.Load("matMapLava"); 
					break;
			}
		}
		// The background manager comes from main, so its renderer keeps the previous material
		// unless the chosen one is copied onto it.
		smBackground.renderer.material = smBackground.material;

		// Main background sprite (also centers the screen)
		soBackground = new SpriteObject();											// 1st
		soBackground.Init(main, smBackground);
		// Full 480×320 backdrop; its sprite width is used below to place the Open Feint button.
		soBackground.CreateSprite("map screen", 480, 320, 0, 0, 0, 0, 0);
		soBackground.Show();
		
		// Create the "Back" button
		btnBack = new UIButton();													// 2nd
		btnBack.Init(main, smBackground, "btnMapBack");		
		btnBack.CreateNormal(122, 52, 0, 424, 5, 4, 2);
		// The global map never shows Back; on a land map it can still be hidden further down while
		// the tutorial level is unfinished.
		if(globalMap)
			btnBack.Hide();
		else
			btnBack.Show();
		
		// Create the "Go" button
		btnGo = new UIButton();														// 3rd
		btnGo.Init(main, smBackground, "btnMapGo");		
		btnGo.CreateNormal(118, 52, 0, 372, 358, 4, 2);			
		// Stays hidden on land maps; LoadButtonsGlobals shows it, so Go appears only on the global
		// map.
		btnGo.Hide();		
		
		// Create the "Open Feint" button
		btnOpenF = new UIButton();													// 4rd
		btnOpenF.Init(main, main.smUI, "btnMapOpenF");
		// The x expression reduces to the backdrop width minus 54, the width given to this button;
		// with a 480-wide backdrop that is 426, whatever the screen width.
		btnOpenF.CreateNormal(54, 48, 970, 0,  main.screenWidth-54 - (main.screenWidth-(int)soBackground.sprMain.width), 0,2);
		// LoadButtons decides visibility: shown on iPhone for a land map, hidden on the global
		// map.
		btnOpenF.Hide();

		// Create the "More Levels" button (Lite only)
		if(main.buildVersion == BuildVersion.Lite)
		{
			// Exists only in Lite builds; every later use of btnMoreLevels sits behind the same
			// build check.
			btnMoreLevels = new UIButton();											// 5th
			btnMoreLevels.Init(main, main.smUI, "btnMoreLevels");
			btnMoreLevels.CreateNormal(62, 52, 962, 87, 420,270,2);

		}
		
		// Create the "Panda" image
		btnPanda = new UIButton();													// 6th
		btnPanda.Init(main, smBackground, "btnMapPanda");		
		btnPanda.CreateNormal(48, 56, 118, 351, 0, 0, 3);
		
		// Must follow the creation of btnGo and btnOpenF, which LoadButtons and LoadButtonsGlobals
		// show or hide; LoadStars reads the buttons' positions and states, so it comes after.
		LoadButtons();																// All 10 levels for the current page
		if(!globalMap)
			LoadStars();
			
		// If the player hasn't completed the 1st level (tutorial) don't let them back out of it
		if(main.gameLevel.highestLevel < 10)
			btnBack.Hide();	

		// Sorted once every background sprite, including level buttons and stars, has been added.
		smBackground.SortDrawingOrder();	
		
		// Only show this at the very beginning of the game
		if(main.bStartedNewGame)
		{
			// Cleared so the help bubble appears only the first time the map opens after a new
			// game.
			main.bStartedNewGame = false;
			dlg = new DialogBox();	
			dlg.Init(main);
			dlg.ShowHelpBubble("You have unlocked the next level! You may select it or replay a previous level.");		
		}
		
		bLoaded = true;
		
		main.ShowSpriteManagers();
		main.ShowBorder();
	}
	// ChangeButtonState ####################################################################################################
	private void ChangeButtonState (UIButton btn, MapButtonState btnState)
	{
		// The panda is moved both before and after the state change: the first call covers a
		// button already in the requested state, which returns below, and the second follows the
		// sprite after its 8-unit shift.
		if(btn.tag == iSelected)
			SetPandaPos(btn);
		
		// Requesting the current state is a no-op, which keeps the 8-unit shift from being applied
		// twice.
		if((MapButtonState)btn.tag2 == btnState)
			return;
		
		switch(btnState)
		{
			case MapButtonState.green:
				switch ((MapButtonState)btn.tag2)
				{
					case MapButtonState.grey:	btn.soNormal.ChangeFrame(25, 321); break;
					// Leaving the locked look swaps in the 24×24 frame, shifts it 8 in y and
					// resets clickState; grey to green only swaps the frame because the grey
					// sprite was already shifted.
					case MapButtonState.locked:	btn.soNormal.ChangeUVMap(24, 24, 25,321); btn.soNormal.MoveYInt(btn.soNormal.trnMain.position.y - 8, true); btn.clickState = ClickState.none; break;
				}
				break;
			// Going grey always swaps the frame and shifts; level 1 is created already showing
			// this grey frame with clickState cleared, so it never passes through the locked look.
			case MapButtonState.grey:	btn.soNormal.ChangeUVMap(24, 24, 25,347); btn.soNormal.MoveYInt(btn.soNormal.trnMain.position.y - 8, true); btn.clickState = ClickState.none; break;
		}
		if(btn.tag == iSelected)
			SetPandaPos(btn);
			
		// Stored last so the checks above compare against the previous state.
		btn.tag2 = (int)btnState;
	}
	// SetPandaPos #################################################################################################################
	private void SetPandaPos (UIButton btn)
	{		
		// Puts the marker 14 above the button's transform, e.g. a button at y 188 puts the panda
		// at 202.
		btnPanda.soNormal.MoveXYInt(btn.soNormal.trnMain.position.x, btn.soNormal.trnMain.position.y+14, true);
		
		// On a land map every selection made after loading opens the score overlay for iSelected.
		if(bLoaded && !globalMap)
			main.StartCoroutine(ShowScoreOverlayCR());
	}
	// ShowScoreOverlayCR ##################################################################################################
	private IEnumerator ShowScoreOverlayCR()
	{
		// Set first so map buttons stop reacting even while the score below is still pulsing.
		scoreoverlay = true;
		
		// Hide these buttons while the overlay is up
		btnOpenF.Hide();
		if(main.buildVersion == BuildVersion.Lite)
			btnMoreLevels.Hide();
		if(btnBack != null)
			btnBack.Hide();
		
		main.smOverlay.transform.position = new Vector3(0,0,-10);
		main.smOverlay.material = (Material)Resources.Load("matScoreBox"); 				// Set it's material / background
		main.smOverlay.renderer.material = main.smOverlay.material;

		soScore = new SpriteObject();														// 1st
		soScore.Init(main, main.smOverlay);
		soScore.CreateSprite("mapscore", 480, 320, 0, 0, 0, 0, 1);
		
		// Keys are plain string concatenations of slot, level and suffix, e.g. slot 1 and level 12
		// read "112rating"; -1 means nothing was saved for the level.
		int rating = PlayerPrefs.GetInt(""+main.slot+iSelected+"rating",-1);
		soStars = null;
		if(rating != -1)
		{
			soStars = new SpriteObject();
			soStars.Init(main, main.smUI);	
			// Frames for ratings 4 down to 1 sit 59 apart in the UI atlas, one frame width each,
			// from x 160 to x 337; other values create no sprite.
			switch (rating)
			{
			case 1:soStars.CreateSprite("star", 59, 26, 337,456,278,118,10);break;
			case 2:soStars.CreateSprite("star", 59, 26, 278,456,278,118,10);break;
			case 3:soStars.CreateSprite("star", 59, 26, 219,456,278,118,10);break;
			case 4:soStars.CreateSprite("star", 59, 26, 160,456,278,118,10);break;				
			}
			
			if(fb == null)
			{
				fb = new GameFeedback();
				fb.Init(main);
			}
			// The stars live on the UI manager rather than the overlay, so CloseScoreOverlay only
			// hides them; the GameFeedback instance is created once and reused by later overlays.
			fb.Pulsate(soStars, 3, 100000, true, true);		
		}
				
		
				
		bflevel = new BitmapFont();														// 2nd
		bflevel.Init(main);
		bflevel.CreateAlphaFont(1, 180, 18, 14);
		bflevel.typeSpeed = 0;
		bflevel.textJustify = TextJustify.center;
		bflevel.VCenter = true;
		// Shows the level number itself, e.g. 12, not its index within the land.
		bflevel.DisplayString(""+iSelected, 260, 103, new Color(0,0,0), true);										
		
		// An unrated level gets a second "new level" label in the rating row.
		if(rating == -1)
		{
			bfrating = new BitmapFont();												// 3nd
			bfrating.Init(main);
			bfrating.CreateAlphaFont(1, 180, 18, 14);
			bfrating.typeSpeed = 0;
			bfrating.textJustify = TextJustify.right;
			bfrating.VCenter = true;
			bfrating.DisplayString("new level", 340, 132, new Color(0,0,0), true);		
			
		}	
		// Get the player's rating and score from PlayerPrefs (saved from BoardScreen when you finish a board
		int score = PlayerPrefs.GetInt(""+main.slot+iSelected+"score",-1);
		

		bfscore = new BitmapFont();														// 2nd (or 3rd)
		bfscore.Init(main);
		bfscore.CreateAlphaFont(1, 180, 18, 14);
		bfscore.typeSpeed = 0;
		bfscore.textJustify = TextJustify.right;
		bfscore.VCenter = true;
			
		DialogBox d = new DialogBox();
		d.Init(main);
		
		// Waiting on ScorePulse delays creation of the overlay buttons; until then btnScoreCancel
		// is null, which both mouse handlers check, so the overlay cannot be dismissed
		// mid-animation.
		if(score != -1)
		{		
			bfscore.DisplayString(""+d.AddCommas(score), 340, 167, new Color(0,0,0), true);										

			yield return main.StartCoroutine(d.ScorePulse(bfscore,3));
		}
		else
		{
			bfscore.DisplayString("new level", 340, 167, new Color(0,0,0), true);										
		}
	
		btnScoreCancel = new UIButton();												// 3rd (or 4th)
		btnScoreCancel.Init(main, main.smOverlay, "btnScoreCancel");		
		btnScoreCancel.CreateNormal(80, 32, 0, 321, 117, 183, 10);
		btnScoreCancel.soNormal.IncreaseMouseRect(0.2f);
		
		
		btnScoreGo = new UIButton();													// 4th (or 5th)
		btnScoreGo.Init(main, main.smOverlay, "btnScoreGo");		
		// Unplayed levels get a different Go frame (atlas x 152 instead of 82).
		if(rating == -1)
			btnScoreGo.CreateNormal(70, 30, 152, 321, 299, 181, 11);
		else
			btnScoreGo.CreateNormal(70, 30, 82, 321, 299, 181, 11);
		btnScoreGo.soNormal.IncreaseMouseRect(0.2f);
		
		
		btnRank = new UIButton();														// 5th (or 6th)
		btnRank.Init(main, main.smOverlay, "btnRank");		
		btnRank.CreateNormal(74, 30, 222, 321, 211, 183, 11);
		btnRank.soNormal.IncreaseMouseRect(0.2f);
		// Rank is offered only for a rated level and only on iPhone.
		if(rating == -1)
			btnRank.Hide();
		if(Application.platform != RuntimePlatform.IPhonePlayer)
			btnRank.Hide();
					
		// Sorted after all overlay sprites exist so their layers take effect.
		main.smOverlay.SortDrawingOrder();
	}
	// SetButtonStates #################################################################################################################
	private void SetButtonStates ()
	{
		// Here we determin which levels are available to access (highest level)
		iLevel = main.gameLevel.highestLevel;		// Max iLevel can be
		
		// GlobalMap version ##################################################################################################################
		if(globalMap == true)
		{
			// Land that holds the next playable level; every land button up to and including it is
			// turned green below.
			int nnewLand = (int)main.gameLevel.GetLevelLand(iLevel+1);	// new land available
			
			// Always display this land's globals as the selected (even on the 1st level of a new land)
			iLevel -= (int)gameLand*10;				
			// The selected land button is the current land's, or the one before it when bNewLand
			// is set, after which the flag is cleared so it applies once.
			iSelected = (int)gameLand+1;
			
			if(main.bNewLand)
			{
				iSelected--;
				main.bNewLand = false;
			}
			
			for(i=0;i<5;i++)
			{
				if(i<= nnewLand)
				{
					ChangeButtonState((UIButton)buttons[i], MapButtonState.green);
				}
			}
		}
			
		// Single level version map #########################################################################################################
		else
		{
			// What level is selected (1st level of the next land)
			if(main.gameLevel.level == 0 || main.gameLevel.level == 10 || main.gameLevel.level == 20 || main.gameLevel.level == 30 || main.gameLevel.level == 40)
				iSelected = main.gameLevel.level+1;
			else
				iSelected = main.gameLevel.level;
	
			// iSelected was chosen just above: a level on a land boundary (0, 10, 20, 30, 40)
			// selects the next one, e.g. 10 → 11. The highest completed level is then turned into
			// a count within this land.
			if(iLevel - (int)gameLand*10 < 10)
				iLevel -= (int)gameLand*10;	// highestLevel = lastlevel completed, they are allowed to play the next level
			else
				iLevel = Mathf.Min(10, iLevel);
			
			// Example with a land offset of 10: highestLevel 13 gives 3, so buttons 1–3 turn green
			// and button 4 grey; highestLevel 25 leaves 15, is capped to 10, and all ten are green
			// with none grey.
			for(i=0;i<iLevel;i++)
			{
				ChangeButtonState((UIButton)buttons[i], MapButtonState.green);
			}
							
			// Show the next level to play (but don't let them click it until they play the level before it)
			if(iLevel < 10 || iLevel == 0)
				ChangeButtonState((UIButton)buttons[iLevel], MapButtonState.grey);
		}
	}
		
	// Destroy #################################################################################################################
	public void Destroy ()
	{
		// Cleared before anything is destroyed so mouse handlers return at once.
		bLoaded = false;
		// Pushes the shared background manager to z 10 now that this map no longer uses it.
		smBackground.transform.position = new Vector3(0,0,10);
		
		btnBack.Destroy(); btnBack = null;
		btnGo.Destroy(); btnGo = null;
		btnOpenF.Destroy(); btnOpenF = null;
		btnPanda.Destroy(); btnPanda = null;
		if(main.buildVersion == BuildVersion.Lite)
		{
			btnMoreLevels.Destroy(); btnMoreLevels = null;
		}
		
		// Each level button is destroyed before the list is emptied; LoadButtons creates a fresh
		// list on the next Init.
		for(ui=0;ui<buttons.Count;ui++)
		{
			btn = (UIButton)buttons[ui];
			btn.Destroy();
		}
		buttons.Clear();
		// Stars exist only on land maps, so this guard skips the null list of the global map.
		if(!globalMap)
		{
			for(si=0;si<stars.Count;si++)
			{
				so = (SpriteObject)stars[si];
				so.DestroySprite();
			}
			stars.Clear();
		}	
		soBackground.DestroySprite(); soBackground = null;
		dlg = null;
	}	
	// OnMouseDown ############################################################################################################
	public void OnMouseDown (Vector3 xy)
	{
		// Touches before Init finishes or after Destroy are ignored.
		if(!bLoaded)
			return;
		
		// Game buttons
		if(!main.helpbubble && !scoreoverlay)
		{
			// || stops at the first button that reports a press, so the later ones are not polled
			// for that touch.
			if(btnGo.OnMouseDown(xy) ||	btnBack.OnMouseDown(xy) || btnOpenF.OnMouseDown(xy))
				main.gameAudio.PlaySound(SoundFX.btnClick);	
			
			if(main.buildVersion == BuildVersion.Lite)
			{
				if(btnMoreLevels.OnMouseDown(xy))	
					main.gameAudio.PlaySound(SoundFX.btnClick);	
			}
			
			// If they click on an unlocked active level
			for(ui=0;ui<buttons.Count;ui++)
			{
				// Every level button is polled; a locked one (tag2 3) gets no click sound here,
				// its error sound plays on release.
				btn = (UIButton)buttons[ui];				
				if(btn.OnMouseDown(xy))
				{
					// Play a click sound if they can access this level
					if(btn.tag2 != 3)
						main.gameAudio.PlaySound(SoundFX.btnClick);
				}
			}
		}
			
		// Score Overlay buttons
		if(scoreoverlay && btnScoreCancel != null)
		{			
			// The overlay buttons are polled only once they exist, i.e. after the score pulse
			// ends.
			if(btnScoreCancel.OnMouseDown(xy) || btnScoreGo.OnMouseDown(xy) || btnRank.OnMouseDown(xy))
				main.gameAudio.PlaySound(SoundFX.btnClick);
		}
	}
	// OnMouseUp ############################################################################################################
	// Returns 0 if idle; the selected level [1 -> 30] to launch it; -1 if Back is pressed
	public int OnMouseUp (Vector3 xy)
	{
		// 0 tells the caller to stay on the map.
		if(!bLoaded)
			return 0;
		
		// Game buttons
		if(!main.helpbubble && !scoreoverlay)
		{
			// Go acts only on the global map; on a land map it is hidden and falls through.
			if(btnGo.OnMouseUp(xy))
			{
				if(globalMap)
				{
					// Lite lets only the first land be entered from the global map; any other
					// shows the upgrade screen instead.
					if(main.buildVersion == BuildVersion.Lite && iSelected > 1)
					{
						main.LiteUpgradeShow();
						return 0;
					}
					
					
					btnGo.Hide();
					// Here the returned value is the land button's tag, 1–5, rather than a level
					// number.
					return iSelected;
				}
			}
			if(main.buildVersion == BuildVersion.Lite)
			{
				if(btnMoreLevels.OnMouseUp(xy))
				{
					main.LiteUpgradeShow();
					return 0;
				}

				
			}
			
			// Launching the dashboard does not return, so the same release is still checked
			// against the remaining buttons.
			if(btnOpenF.OnMouseUp(xy))
				OpenFeint.LaunchDashboard();
				
			if(btnBack.OnMouseUp(xy))
				return -1;
				
				// If they click on an unlocked active level
			for(ui=0;ui<buttons.Count;ui++)
			{
				btn = (UIButton)buttons[ui];
				// The first level button that reports a release ends the call with 0, locked or
				// not.
				if(btn.OnMouseUp(xy))
				{
					// Play an error sound if they can't access this level
					if(btn.tag2 == 3)
						main.gameAudio.PlaySound(SoundFX.error);
					
					if(btn.tag2 != 3)
					{
						// Selection only happens for accessible levels: the panda moves, which on
						// a land map opens the score overlay, and the stars are refreshed so the
						// selected one hides under the panda.
						iSelected = btn.tag;
						SetPandaPos(btn);
						if(!globalMap)
							SetStarStates();
				
					}
					
					return 0;
				}
			}
		}
		
		// Score Overlay buttons
		if(scoreoverlay && btnScoreCancel != null)	
		{
			// Cancel only closes the overlay; the player stays on the map.
			if(btnScoreCancel.OnMouseUp(xy))
			{
				CloseScoreOverlay();
			}
			else if(btnScoreGo.OnMouseUp(xy))
			{
				CloseScoreOverlay();
				// Starts the selected level; the overlay is torn down first so none of it lingers
				// when the board loads.
				return iSelected;
			}
			else if(btnRank.OnMouseUp(xy))
			{
				// The leaderboard is looked up from the selected level number.
				OpenFeint.LaunchDashboardWithLeaderboardID(main.GetLeaderBoardID(iSelected));
			}
		}
		
		return 0;
	}
	// CloseScoreOverlay ######################################################################################################
	public void CloseScoreOverlay()
	{
		// Cleared first so map buttons respond again once this returns.
		scoreoverlay = false;
		soScore.DestroySprite();
		if(soStars != null)
			soStars.Hide();
		
		btnScoreCancel.Destroy(); btnScoreCancel = null;
		btnScoreGo.Destroy(); btnScoreGo = null;
		btnRank.Destroy(); btnRank = null;
		bflevel.Destroy();
		bfscore.Destroy();
		if(bfrating != null)
			bfrating.Destroy();
		
		// Restores the controls hidden by ShowScoreOverlayCR under the same conditions Init and
		// LoadButtons use, e.g. Back only once highestLevel reaches 10.
		if(Application.platform == RuntimePlatform.IPhonePlayer)
			btnOpenF.Show();
		if(main.buildVersion == BuildVersion.Lite)
			btnMoreLevels.Show();
		if(main.gameLevel.highestLevel >= 10)
			btnBack.Show();
	}	
	// LoadButtons ##############################################################################################################
	public void LoadButtons ()
	{
		buttons = new ArrayList();
		
		// Ten level buttons per land, or five land buttons on the global map.
		int nButtons = 10;
		if(globalMap == true)
		{
			nButtons = 5;
			btnOpenF.Hide();
		}
		else if(Application.platform == RuntimePlatform.IPhonePlayer)
			btnOpenF.Show();
		
		// This loop's i is local and shadows the shared field i.
		for(int i=1;i<=nButtons;i++)
		{
			btn = new UIButton();
			btn.Init(main, smBackground, "btnMapLevel"+i);
			
			if(globalMap == true)
			{
				LoadButtonsGlobals(btn, i);	
			}
			else switch (gameLand)
			{
				case GameLand.mountains:
					LoadButtonsMountains(btn, i);
					break;
				case GameLand.dunes:
					LoadButtonsDunes(btn, i);
					break;
				case GameLand.ice:
					LoadButtonsIce(btn, i);
					break;
				case GameLand.rockvalley:
					LoadButtonsRockValley(btn, i);
					break;
				case GameLand.lava:
					LoadButtonsLava(btn, i);
					break;
			}
			
			// The button's value is it's levelIndex [1 - 30]
			if(globalMap == true)
				btn.tag = i;
			else
				btn.tag = i+((int)gameLand*10);
			
			// Tags are 1–5 on the global map; land buttons add land × 10, e.g. button 3 with an
			// offset of 10 holds level 13.
			buttons.Add(btn);
		}
		
		// States can only be set once every button is in the list, since SetButtonStates indexes
		// it directly.
		SetButtonStates();
	}
	// SetStarStates ##################################################################################################################
	private void SetStarStates()
	{
		// Show the levels that have been played, hide otherwise
		for(i = 1; i <= 10; i++)
		{	
			// stars and buttons share indices, so index i-1 pairs each star with its level button.
			so = (SpriteObject)stars[i-1];
			btn = (UIButton)buttons[i-1];
			
			// Hide the selected star as the panda higlights it
			if(btn.tag == iSelected)
			{
				// Only this star is hidden; a star hidden by an earlier selection becomes visible
				// again when another level is chosen.
				so.Hide();
			}
			// Show if it's an active level
			else if(btn.tag2 != 3)
			{
				// Unrated levels' stars were parked at -1000, so showing them has no visible
				// effect.
				so.Show();
			}
		}
	}
	// LoadStars ##############################################################################################################
	private void LoadStars()
	{
		// Reads button positions and tag2, so it needs LoadButtons and SetButtonStates to have
		// run.
		stars = new ArrayList();
		
		for(i = 1; i <= 10; i++)
		{	
			so = new SpriteObject();
			so.Init(main, smBackground);
			
			btn = (UIButton)buttons[i-1];
			
			// Calculate position
			int x = (int)btn.soNormal.trnMain.position.x;
			int y = (int)btn.soNormal.trnMain.position.y;

			
			// SCORING rating
			starLevel = PlayerPrefs.GetInt(""+main.slot+((int)gameLand*10+i)+"rating",-1);
			// Frames for ratings 4 down to 1 step 59 apart in the atlas, x 50 to 227; a missing
			// rating reuses the rating-4 frame but is moved off-screen below.
			switch (starLevel)
			{
			case 4:
				so.CreateSprite("soStarLevel"+i, 60, 32, 50, 321,0,0,4);
				break;				
			case 3:
				so.CreateSprite("soStarLevel"+i, 60, 32, 109, 321,0,0,4);
				break;
			case 2:
				so.CreateSprite("soStarLevel"+i, 60, 32, 168, 321,0,0,4);
				break;
			case 1:
				so.CreateSprite("soStarLevel"+i, 60, 32, 227, 321,0,0,4);
				break;							
			case -1:
				so.CreateSprite("soStarLevel"+i, 60, 32, 50, 321,0,0,4);
				break;
			}

			// Rated stars sit 35 below the button transform, corrected by half the star texture's
			// height; unrated ones go to -1000, -1000.
			if(starLevel == -1)
				so.MoveXYInt(-1000, -1000, true);							
			else
				so.MoveXYInt(x, y+(int)(so.texHeight*.5f)-35, true);			// 35 down from top center of Panda button
			
			// A star is hidden unless its button has tag2 1 and a rating exists.
			if(btn.tag2 != 1 || starLevel == -1)
				so.Hide();
			
			// Added in button order so SetStarStates can pair stars and buttons by index.
			stars.Add(so);
		}		
	}
	// LoadButtonsMountains ###################################################################################################
	private void LoadButtonsMountains (UIButton btn, int i)
	{
		// Every level starts locked (3) except level 1, which is built with the 24×24 grey frame,
		// tag2 2 and clickState cleared, so the first level of a land is always reachable.
		btn.tag2 = 3;						// The buttons initial state
		
		// 2 images
		switch (i)
		{
		case 1:	btn.CreateNormal(24, 24, 25, 347, 69, 188, 1); btn.tag2 = 2; btn.clickState = ClickState.none; break;
		case 2:	btn.CreateNormal(22, 28, 1, 321, 85, 82, 1);  break;
		case 3:	btn.CreateNormal(22, 28, 1, 321, 188, 47, 1);  break;
		case 4:	btn.CreateNormal(22, 28, 1, 321, 159, 160, 1); break;
		case 5:	btn.CreateNormal(22, 28, 1, 321, 222, 184, 1); break;
		case 6:	btn.CreateNormal(22, 28, 1, 321, 240, 81, 1);  break;
		case 7:	btn.CreateNormal(22, 28, 1, 321, 301, 24, 1);  break;
		case 8:	btn.CreateNormal(22, 28, 1, 321, 367, 100, 1); break;
		case 9:	btn.CreateNormal(22, 28, 1, 321, 314, 177, 1); break;
		case 10:btn.CreateNormal(22, 28, 1, 321, 382, 200, 1); break;
		}
		// Enlarges the touch area of each level button by the same 0.7 factor.
		btn.soNormal.IncreaseMouseRect(0.7f);
	}
	// LoadButtonsDunes #######################################################################################################
	private void LoadButtonsDunes (UIButton btn, int i)
	{
		// Same frames and states as the mountains loader; only the last-but-one pair of numbers
		// differs per button.
		btn.tag2 = 3;						// The buttons initial state
		
		// 2 images
		switch (i)
		{
		case 1:	btn.CreateNormal(24, 24, 25, 347, 74, 207, 1); btn.tag2 = 2; btn.clickState = ClickState.none;break;
		case 2:	btn.CreateNormal(22, 28, 1, 321, 143, 182, 1); break;		
		case 3:	btn.CreateNormal(22, 28, 1, 321, 86, 100, 1); break;
		case 4:	btn.CreateNormal(22, 28, 1, 321, 159, 23, 1); break;
		case 5:	btn.CreateNormal(22, 28, 1, 321, 218, 75, 1); break;
		case 6:	btn.CreateNormal(22, 28, 1, 321, 229, 181, 1); break;
		case 7:	btn.CreateNormal(22, 28, 1, 321, 295, 161, 1); break;
		case 8:	btn.CreateNormal(22, 28, 1, 321, 268, 41, 1); break;
		case 9:	btn.CreateNormal(22, 28, 1, 321, 366, 82, 1); break;
		case 10:btn.CreateNormal(22, 28, 1, 321, 383, 181, 1); break;
		}
		btn.soNormal.IncreaseMouseRect(0.7f);
	}
	// LoadButtonsIce ########################################################################################################
	private void LoadButtonsIce (UIButton btn, int i)
	{
		// Same frames and states as the other land loaders, with this land's own button numbers.
		btn.tag2 = 3;						// The buttons initial state
		
		// 2 images
		switch (i)
		{
		case 1:	btn.CreateNormal(24, 24, 25, 347, 86, 173, 1); btn.tag2 = 2; btn.clickState = ClickState.none; break;
		case 2:	btn.CreateNormal(22, 28, 1, 321, 107, 85, 1);  break;
		case 3:	btn.CreateNormal(22, 28, 1, 321, 153, 37, 1);  break;
		case 4:	btn.CreateNormal(22, 28, 1, 321, 191, 88, 1);  break;
		case 5:	btn.CreateNormal(22, 28, 1, 321, 238, 31, 1);  break;
		case 6:	btn.CreateNormal(22, 28, 1, 321, 206, 194, 1); break;
		case 7:	btn.CreateNormal(22, 28, 1, 321, 258, 133, 1); break;
		case 8:	btn.CreateNormal(22, 28, 1, 321, 307, 52, 1);  break;
		case 9:	btn.CreateNormal(22, 28, 1, 321, 317, 178, 1); break;
		case 10:btn.CreateNormal(22, 28, 1, 321, 376, 78, 1);  break;
		}
		btn.soNormal.IncreaseMouseRect(0.7f);
	}
	// LoadButtonsGlobals ########################################################################################################
	private void LoadButtonsGlobals (UIButton btn, int i)
	{
		btn.tag2 = 3;						// The buttons initial state
		
		// The global map is the only place btnGo is shown, once per land button created.
		btnGo.Show();
			
		// 2 images
		switch (i)
		{
		case 1:	btn.CreateNormal(24, 24, 25, 347, 80, 192, 1); btn.tag2 = 2; btn.clickState = ClickState.none;break;
		case 2:	btn.CreateNormal(22, 28, 1, 321, 177, 95, 1); break;		
		case 3:	btn.CreateNormal(22, 28, 1, 321, 229, 195, 1); break;
		case 4:	btn.CreateNormal(22, 28, 1, 321, 322, 89, 1); break;
		case 5:	btn.CreateNormal(22, 28, 1, 321, 382, 171, 1); break;
		}
		btn.soNormal.IncreaseMouseRect(0.7f);
	}
	// LoadButtonsRockValley ##################################################################################################
	private void LoadButtonsRockValley (UIButton btn, int i)
	{
		// Same frames and states as the other land loaders, with this land's own button numbers.
		btn.tag2 = 3;						// The buttons initial state
		
		// 2 images
		switch (i)
		{
		case 1:	btn.CreateNormal(24, 24, 25, 347, 78, 73, 1); btn.tag2 = 2; btn.clickState = ClickState.none;break;
		case 2:	btn.CreateNormal(22, 28, 1, 321, 132, 96, 1); break;		
		case 3:	btn.CreateNormal(22, 28, 1, 321, 207, 59, 1); break;
		case 4:	btn.CreateNormal(22, 28, 1, 321, 179, 141, 1); break;
		case 5:	btn.CreateNormal(22, 28, 1, 321, 170, 201, 1); break;
		case 6:	btn.CreateNormal(22, 28, 1, 321, 242, 228, 1); break;
		case 7:	btn.CreateNormal(22, 28, 1, 321, 301, 196, 1); break;
		case 8:	btn.CreateNormal(22, 28, 1, 321, 257, 126, 1); break;
		case 9:	btn.CreateNormal(22, 28, 1, 321, 292, 74, 1); break;
		case 10:btn.CreateNormal(22, 28, 1, 321, 364, 131, 1); break;
		}
		btn.soNormal.IncreaseMouseRect(0.7f);
	}
	// LoadButtonsLava ########################################################################################################
	private void LoadButtonsLava (UIButton btn, int i)
	{
		// Same frames and states as the other land loaders, with this land's own button numbers.
		btn.tag2 = 3;						// The buttons initial state
		
		// 2 images
		switch (i)
		{
		case 1:	btn.CreateNormal(24, 24, 25, 347, 44, 169, 1); btn.tag2 = 2; btn.clickState = ClickState.none; break;
		case 2:	btn.CreateNormal(22, 28, 1, 321, 101, 147, 1); break;		
		case 3:	btn.CreateNormal(22, 28, 1, 321, 158, 202, 1); break;
		case 4:	btn.CreateNormal(22, 28, 1, 321, 156, 120, 1); break;
		case 5:	btn.CreateNormal(22, 28, 1, 321, 100, 50, 1); break;
		case 6:	btn.CreateNormal(22, 28, 1, 321, 239, 46, 1); break;
		case 7:	btn.CreateNormal(22, 28, 1, 321, 335, 98, 1); break;
		case 8:	btn.CreateNormal(22, 28, 1, 321, 228, 149, 1); break;
		case 9:	btn.CreateNormal(22, 28, 1, 321, 248, 212, 1); break;
		case 10:	btn.CreateNormal(22, 28, 1, 321, 327, 179, 1); break;
		}
		btn.soNormal.IncreaseMouseRect(0.7f);		
	}
}
