/*
 * Builds the game-over overlay on the overlay sprite manager borrowed from Main. Init loads the
 * game-over material, creates a background sprite, a pulsing "try again" sprite and yes/no
 * buttons, brings the manager forward, switches music and writes a random hint into the level's
 * dialog box. Mouse events act only while bLoaded is set. On release, yes tears the screen down
 * and returns to the level's upgrade screen, while no tears it down and shows the menu; Destroy
 * runs first on both paths.
 */
using UnityEngine;

/// <summary>
/// Handles the game over screen
/// </summary>
public class GameOverScreen
{
	/// <summary>
	/// The main instance
	/// </summary>
	public Main main;
	private SpriteManager smBackground;
	private SpriteObject soBackground;
	private SpriteObject soGameOver;
	
	/// <summary>
	/// Set at the end of Init and cleared in Destroy, so mouse events that arrive before setup or
	/// after teardown are ignored.
	/// </summary>
	private bool bLoaded;
	
	private UIButton btnYes;
	private UIButton btnNo;
	
	/// <summary>
	/// Init the specified csMain.
	/// </summary>
	/// <param name='csMain'>
	/// The main class.
	/// </param>
	public void Init(Main csMain)
	{
		this.main = csMain;
		// smOverlay belongs to Main and is only borrowed here; its material is replaced, so
		// anything else drawn through it is also textured from matGameOver.
		smBackground = csMain.smOverlay;
		smBackground.material = (Material)Resources.Load("matGameOver");
		smBackground.renderer.material = smBackground.material;
		
		soBackground = new SpriteObject();
		soBackground.Init(main, smBackground);
		soBackground.CreateSprite("gameOverScreen", 340, 178, 0, 0, 119, 27, (int)SpriteDepth.depthZ);
		
		soGameOver = new SpriteObject();
		soGameOver.Init(main, smBackground);
		soGameOver.CreateSprite("tryAgain", 134, 24, 76, 184, 128, 61, (int)SpriteDepth.depthF);
		soGameOver.Show();
		
		btnNo = new UIButton();
		btnNo.Init(main, smBackground, "btnNo");
		btnNo.CreateNormal(76, 34, 0, 213, 153, 155, (int)SpriteDepth.depthF);
		btnNo.soNormal.IncreaseMouseRect(0.2f);
		
		btnYes = new UIButton();
		btnYes.Init(main, smBackground, "btnYes");
		btnYes.CreateNormal(76, 34, 0, 178, 153, 110, (int)SpriteDepth.depthF);
		btnYes.soNormal.IncreaseMouseRect(0.2f);
		
		// Called after all four sprites exist on the manager, so the sort covers each of them.
		smBackground.SortDrawingOrder();
		// The manager sits at z -19 while this screen is up; Destroy moves it back to z 10.
		smBackground.transform.position = new Vector3(0f, 0f, -19f);
		
		bLoaded = true;
		
		// The coroutine is started on Main because this class is not a MonoBehaviour and cannot
		// run one itself.
		main.StartCoroutine(main.gameLevel.gameFeedback.PulsateCR(soGameOver, 4, 9000000, true, true));
		
		main.gameAudio.MusicPlay(GameMusic.musicBoss);
		
		ShowDeathHint();
		
	}
	
	/// <summary>
	/// Shows the death hint.
	/// </summary>
	private void ShowDeathHint()
	{
		string text;
		// The upper bound is exclusive, so pick is 0 to 22, one value per case; the default label
		// only shares case 0's text.
		int pick = Random.Range(0, 23);
		switch(pick)
		{
			default:
			case 0:
				text = "Need Help? Make sure to upgrade your tower!";
				break;
			
			case 1:
				text = "There's no shame in going back a few levels to earn more gold!";
				break;
			
			case 2:
				text = "If your arrows are bouncing off an enemy, try hitting them where they don't have armor!";
				break;
			
			case 3:
				text = "In a pinch? try to hold out for the next level of pandamania before you use it!";
				break;
			
			case 4:
				text = "Here's a tip. Whenever the battle slows down, charge up an arrow in your spare time!";
				break;
			
			case 5:
				text = "Don't forget to upgrade your standard arrows, they need love too!";
				break;
		
			case 6:
				text = "Too Hard? Try selling all your arrows and focus on upgrading one type.";
				break;
			
			case 7:
				text = "When things get crazy, sometimes shooting faster and aiming less is the answer!";
				break;
			
			case 8:
				text = "Charged arrows can be especially useful for getting to an enemy's weak spot!";
				break;
			
			case 9:
				text = "Try taking out enemies who can hurt you from a distance before ones that don't.";
				break;
			
			case 10:
				text = "Bullseye, airtime, and running bonuses will help you build your pandamania faster!";
				break;
			
			case 11:
				text = "Ice enemies are especially scared of fire arrows!";
				break;
			
			case 12:
				text = "Fire enemies are especially scared of ice arrows!";
				break;
			
			case 13:
				text = "Using a charged volley will shoot more arrows, and do more damage!";
				break;
			
			case 14:
				text = "Using a charged standard arrow will rain additional arrows on enemies' heads!";
				break;
			
			case 15:
				text = "Charged fire arrows explode on impact, catching nearby enemies on fire!";
				break;
			
			case 16:
				text = "Charged ice arrows freeze nearby enemies and knock flying ones out of the air!";
				break;
			
			case 17:
				text = "Charged lightning arrows zap all enemies nearby!";
				break;
			
			case 18:
				text = "Try not to miss. High combos will earn you bonus gold!";
				break;
			
			case 19:
				text = "Take careful aim. Get three or more bullseyes in a row and earn extra gold!!";
				break;
			
			case 20:
				text = "Want a higher score? Accuracy is the key!";
				break;
			
			case 21:
				text = "Be sure to have your most powerful arrow selected before using a pandamania!";
				break;
			
			case 22:
				text = "Don't like the arrows you purchased? Sell all your upgrades and buy different ones!";
				break;
			
		}

		// The dialog box is moved first, because the text position below is read from its new
		// screen coordinates.
		main.gameLevel.dlg.soDialog.MoveXY(247, 82, true);
                                     
		// Destroy releases the dialog fonts through DestroyFonts, so on a later game over they may
		// need to be rebuilt here.
		if(main.gameLevel.dlg.bf == null)
		{
			main.gameLevel.dlg.CreateFonts();
		}
        main.gameLevel.dlg.bf.typeSpeed = 0f;
		// The text starts 10 pixels right of and 9 pixels below the dialog sprite's screen
		// position.
		main.gameLevel.dlg.DialogText(text, main.gameLevel.dlg.soDialog.screenX + 10, main.gameLevel.dlg.soDialog.screenY + 9, true);
	}
	
	
	/// <summary>
	/// Destroy this instance.
	/// </summary>
	public void Destroy()
	{
		soGameOver.Hide();
		smBackground.transform.position = new Vector3(0f, 0f, 10f);
		bLoaded = false;
		
		btnYes.Destroy();
		btnYes = null;
		
		btnNo.Destroy();
		btnNo = null;
		
		// The dialog sprite and fonts are owned by the level's dialog object, not by this class,
		// but this screen tears them down.
		main.gameLevel.dlg.soDialog.DestroySprite();
		main.gameLevel.dlg.DestroyFonts();
		
		soBackground.DestroySprite();
		soBackground = null;
	}
	
	
	/// <summary>
	/// Raises the mouse down event.
	/// </summary>
	/// <param name='xy'>
	/// Xy.
	/// </param>
	public void OnMouseDown(Vector3 xy)
	{
		if(!bLoaded)
			return;
		
		// Both buttons are tested on their own, so each one that reports a press plays its own
		// click.
		if(btnYes.OnMouseDown(xy))
		{
			main.gameAudio.PlaySound(SoundFX.btnClick);
		}
		if(btnNo.OnMouseDown(xy))
		{	
			main.gameAudio.PlaySound(SoundFX.btnClick);
		}
	}
	
	
	/// <summary>
	/// Raises the mouse up event.
	/// </summary>
	/// <param name='xy'>
	/// Xy.
	/// </param>
	public void OnMouseUp(Vector3 xy)
	{
		if(!bLoaded)
			return;
		
		// The else-if matters: Destroy in the yes branch nulls btnNo, and this way btnNo.OnMouseUp
		// is never called afterwards.
		if(btnYes.OnMouseUp(xy))
		{
			// Destroy also clears bLoaded, so any further mouse events reach neither button.
			Destroy();
			main.gameAudio.MusicPlay(GameMusic.musicLevel);
			main.gameLevel.aimArrow.soPandaLegs.Rotate(0f, true);
			main.gameLevel.aimArrow.soPandaLegs.Hide();
			main.mouseState = MouseState.gameLevel;
			main.gameLevel.dlg.ShowUpgradeScreen();
			main.gameLevel.arrowBar.Enable();
			main.gameLevel.LoadTower();
			main.gameLevel.soTower.Show();
			main.gameLevel.aimArrow.HidePanda();
			main.gameLevel.aimArrow.soAimArrow.Hide();
			main.gameLevel.aimArrow.soAimArrow2.Hide();
			main.gameLevel.aimArrow.soAimArrowLast.Hide();
		}
		else if(btnNo.OnMouseUp(xy))
		{
			// Teardown order is this screen, then the level's UI and remaining objects, then the
			// menu.
			Destroy();
			main.gameLevel.HideUI();
			main.gameLevel.HideRest();
			main.ShowMenuScreen();
		}	
	}
}
