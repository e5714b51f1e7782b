/*
 * Builds and runs the title menu. Init loads the title background material, starts the level
 * music, creates the background sprite and creates the buttons, whose layout and visibility depend
 * on saved progress, build mode, build version and platform. OnMouseDown plays a click sound for
 * pressed buttons, and OnMouseUp turns a release into a MenuClick for the caller or opens an
 * external screen. Init must run first, because both input methods ignore input until it sets
 * bLoaded; Destroy clears that flag and releases the buttons, the version label and the background
 * sprite.
 */
using UnityEngine;

public class MenuScreen
{
	public Main main;
	
	private SpriteManager smBackground;
	private SpriteObject soBackground;
	private bool bLoaded;
	/// <summary>
	/// Starts true and is cleared only in Init when saved progress is found; it decides whether
	/// Continue is shown and which layout New Game and Options use.
	/// </summary>
	public bool bNoSave = true;
	
	public UIButton btnNewGame;
	public UIButton btnContinue;
	public UIButton btnOptions;
	public UIButton btnHowToPlay;
	public UIButton btnOpenF;
	public UIButton btnMoreLevels;
	public UIButton btnMoreGames;
	public BitmapFont ver;
	
	public void Init(Main csMain)
	{
		main = csMain;
		smBackground = csMain.smBackground;
		
		smBackground.material = (Material) Resources.Load("matTitleScreen");
		smBackground.renderer.material = smBackground.material;
	
		main.gameAudio.MusicPlay(GameMusic.musicLevel);
		
		soBackground = new SpriteObject();
		soBackground.Init(main, smBackground);
		
		soBackground.CreateSprite("titleScreen", 480, 320, 0, 0, 0, 0, 0);
		
		if (main.buildMode == BuildMode.Debug)
		{
			ver = new BitmapFont();
			ver.Init(main);
			ver.CreateAlphaFont(1, 180,18, 14);
			ver.typeSpeed = 0;
			ver.textJustify = TextJustify.left;
			// The x position works out to the sprite width minus 50, since screenWidth cancels;
			// with a 480-wide sprite the label starts at x = 430.
			ver.DisplayString("v" + main.version1.ToString()+"."+ main.version2.ToString(), main.screenWidth - 50 - (main.screenWidth - (int)soBackground.sprMain.width), 3, new Color(.0f,.0f,.0f), true);
		}

		// A -1 default means the key is absent, so a stored value in any one of the three slots
		// counts as a save.
		if (PlayerPrefs.GetInt("1highestLevel", -1) != -1 || PlayerPrefs.GetInt("2highestLevel", -1) != -1 || PlayerPrefs.GetInt("3highestLevel", -1) != -1)
		{
			bNoSave = false;
		}
		
		btnNewGame = new UIButton();
		btnNewGame.Init(main, smBackground, "btnNewGame");
		if (bNoSave)
		{
			btnNewGame.CreateNormal(202,46,3,463,248,124,1);		
		}
		else
		{
			btnNewGame.CreateNormal(162,38,210,325,270,103,1);		
		}
		
		btnOptions = new UIButton();
		btnOptions.Init(main, smBackground, "btnOptions");
		if (bNoSave)
		{
			btnOptions.CreateNormal(162,38,5,378,270,195,1);	
		}
		else
		{
			btnOptions.CreateNormal(162,38,5,378,270,210,1);
		}
		
		btnHowToPlay = new UIButton();
		btnHowToPlay.Init(main, smBackground, "btnHowToPlay");
		btnHowToPlay.CreateNormal(162,38,5,422,270,254,1);

		btnContinue = new UIButton();
		btnContinue.Init(main, smBackground, "btnContinue");
		// Continue is always created and only hidden when there is no save, so HideButtons can
		// call Hide on it without a null check.
		btnContinue.CreateNormal(202,46,3,326,250,151,1);
		if (bNoSave)
		{
			btnContinue.Hide();
		}

		btnOpenF = new UIButton();
		btnOpenF.Init(main, smBackground, "btnOpenF");
		// The y position reduces to the sprite height minus 62; with a 320-high sprite that gives
		// 258.
		btnOpenF.CreateNormal(72,62, 440,450,0,main.screenHeight-62-(main.screenHeight-(int)soBackground.sprMain.height),3);

		btnMoreGames = new UIButton();
		btnMoreGames.Init(main, smBackground, "btnMoreGames");
		btnMoreGames.CreateNormal(124,30,219,377,47,293,1);

		if (Application.platform != RuntimePlatform.IPhonePlayer)
		{
			btnOpenF.Hide();
			btnMoreGames.Hide();
		}
		
		if (main.buildVersion == BuildVersion.Lite)
		{
			// This button exists only in Lite builds, so Destroy and both input methods must check
			// it for null.
			btnMoreLevels = new UIButton();
			btnMoreLevels.Init(main, smBackground, "btnMoreLevels");
			btnMoreLevels.CreateNormal(62,52,420,326,420,270,1);	
		}
		
		// Sorting runs after every sprite has been created, so the buttons' draw order is set
		// relative to the background.
		smBackground.SortDrawingOrder();
		bLoaded = true;
	}

	public void Destroy()
	{
		bLoaded = false;
		
		btnNewGame.Destroy();
		btnNewGame = null;
		
		if (btnContinue != null)
		{
			btnContinue.Destroy();
			btnContinue = null;
		}
		
		btnOpenF.Destroy();
		btnOpenF = null;
	
		btnOptions.Destroy();
		btnOptions = null;
	
		btnHowToPlay.Destroy();
		btnHowToPlay = null;
		
		btnMoreGames.Destroy();
		btnMoreGames=null;
		
		if (btnMoreLevels != null)
		{
			btnMoreLevels.Destroy();
			btnMoreLevels = null;
		}

		if (ver != null)
		{
			ver.Destroy();
			ver = null;
		}
		
		soBackground.DestroySprite();
		soBackground = null;
	}
	
	public void OnMouseDown(Vector3 xy)
	{
		if(!bLoaded)
			return;

		if (btnOpenF.OnMouseDown(xy))
				main.gameAudio.PlaySound(SoundFX.btnClick);

		if (btnNewGame.OnMouseDown(xy))
			main.gameAudio.PlaySound(SoundFX.btnClick);
		
		if (bNoSave == false)
		{
			if (btnContinue.OnMouseDown(xy))
				main.gameAudio.PlaySound(SoundFX.btnClick);
		}

		if(btnMoreGames.OnMouseDown(xy))
			main.gameAudio.PlaySound(SoundFX.btnClick);

		if (btnOptions.OnMouseDown(xy))
			main.gameAudio.PlaySound(SoundFX.btnClick);
		// The else means More Levels is only tested when How To Play was not pressed.
		if (btnHowToPlay.OnMouseDown(xy))
			main.gameAudio.PlaySound(SoundFX.btnClick);
		else if (btnMoreLevels != null && btnMoreLevels.OnMouseDown(xy))
			main.gameAudio.PlaySound(SoundFX.btnClick);
		
	}

	public MenuClick OnMouseUp(Vector3 xy)
	{
		if(!bLoaded)
			return MenuClick.none;

		// Unlike the later buttons, this one and More Games return nothing, so checking continues
		// to the next buttons.
		if(btnOpenF.OnMouseUp(xy))
		{
			OpenFeint.LaunchDashboard();
		}
		
		if(btnNewGame.OnMouseUp(xy))
		{
			return MenuClick.newgame;
		}
		
		// The bNoSave test comes first, so a hidden Continue is never asked about the release.
		if (!bNoSave && btnContinue.OnMouseUp(xy))
		{
			return MenuClick.continuegame;
		}
		
		if(btnMoreGames.OnMouseUp(xy))
		{
			main.LaunchAppCircle();
		}

		if (btnOptions.OnMouseUp(xy))
		{
			return MenuClick.options;
		}
		
		if (btnHowToPlay.OnMouseUp(xy))
		{
			return MenuClick.howtoplay;
		}
		else if (btnMoreLevels != null && btnMoreLevels.OnMouseUp(xy))
		{
			main.LiteUpgradeShow();
			return MenuClick.none;
		}

		return MenuClick.none;
	}
	
	public void HideButtons()
	{
		btnContinue.Hide();
		btnHowToPlay.Hide();
		btnNewGame.Hide();
		btnOptions.Hide();
		// The build version check must match Init, which creates btnMoreLevels only for Lite.
		if (main.buildVersion == BuildVersion.Lite)
			btnMoreLevels.Hide();
		btnMoreGames.Hide();
		btnOpenF.Hide();
	}
	
	public void ShowButtons()
	{
		if (bNoSave == false) 
			btnContinue.Show();
		btnHowToPlay.Show();
		btnNewGame.Show();
		btnOptions.Show();
		if (main.buildVersion == BuildVersion.Lite)
			btnMoreLevels.Show();
		// Repeats Init's platform rule, so these two buttons reappear only on iPhone.
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			btnMoreGames.Show();
			btnOpenF.Show();
		}
	}
}
