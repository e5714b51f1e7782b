/*
 * Plays the full-screen story slides as coroutines hosted on main: the new-game intro and its
 * second part, single numbered screens, the how-to pages and the ending. Each slide loads a
 * material into smBackground, fades a 480x320 SpriteObject in, waits for a click and fades it out,
 * so one sprite shows several pictures in turn. The public Show methods prepare main and start the
 * matching coroutine. When a sequence ends, it destroys its sprite and hands control back to main.
 */
using UnityEngine;
using System.Collections;

public class StoryScreen {

	public Main main;
	private SpriteManager smBackground;
	private SpriteObject soBackground,soTap;
	private UIButton btnSkip;
	private DialogBox dlg;

	private Color clr;

	/// <summary>
	/// Number of steps in each fade, each lasting about 0.02 s; FadeInCR sets it back to 10 when it
	/// finishes.
	/// </summary>
	public int fadeSteps = 10;
	/// <summary>
	/// Set by OnMouseDown when the skip button takes a press during the intro, and read once the
	/// first slide has faded out.
	/// </summary>
	private bool skipped;

	public StoryScreen () {
	}    //  public StoryScreen
	
	public void Init (Main csMain) {
		main = csMain;
		smBackground = csMain.smBackground;
	}	//	public void Init
	
	public void ShowNewGame () {

		skipped = false;
		main.ShowSpriteManagers ();
		main.ShowBorder ();
		main.mouseState = MouseState.storyScreen;
		main.StartCoroutine (ShowNewGameCR ());
	}    //  public void ShowNewGame

	public void ShowNewGamePart2 () {
		
		main.ShowSpriteManagers ();
		main.ShowBorder ();
		main.bNewGame = false;

		main.mouseState = MouseState.storyScreen;
		main.StartCoroutine (ShowNewGamePart2CR ());
	}    //  public void ShowNewGamePart2

	public void ShowEndGame (){
		main.ShowSpriteManagers ();
		main.ShowBorder ();
		
		main.mouseState = MouseState.storyScreen;
		main.StartCoroutine (ShowEndGameCR ());
		main.logFlurryEvnt("GameCompleted","complete");
	}    //  public void ShowEndGame

	/// <summary>
	/// Waits for a left-button press and then its release, checking once per frame, so a click is
	/// over before the next slide starts waiting. Any click counts, including one on the skip
	/// button.
	/// </summary>
	public IEnumerator WaitForClickCR () {
		while (!Input.GetMouseButtonDown (0)) { yield return new WaitForSeconds (0f); }
		while (!Input.GetMouseButtonUp (0)) { yield return new WaitForSeconds (0f); }
	}    //  IEnumerator WaitForClickCR

	/// <summary>
	/// Only a press that btnSkip accepts sets skipped; btnSkip stays null until the intro creates
	/// it.
	/// </summary>
	public void OnMouseDown (Vector3 xy) {
		if (btnSkip != null) {
			if (btnSkip.OnMouseDown (xy)) {
				skipped = true;
			}
		}
	}    //  public void OnMouseDown

	/// <summary>
	/// Each fade keeps its own colour, so fades can run at the same time, as in Fadebuttons.
	/// </summary>
	public IEnumerator FadeInCR (SpriteObject so) {
		
		Color clr = so.sprMain.color;
		clr.a = 0;
		
		// With 10 steps, alpha rises by 0.1 every 0.02 s, about 0.2 s in all; with fadeSteps 0 the
		// loop is skipped and the sprite jumps straight to full alpha.
		for (int i=0;i<fadeSteps;i++) {
			clr.a += 1f/fadeSteps;
			
			so.sprMain.SetColor(clr);
			yield return new WaitForSeconds (0.02f);
		}
		// Setting alpha to exactly 1 keeps float rounding in the additions from leaving the sprite
		// slightly transparent.
		clr.a = 1;
		so.sprMain.SetColor(clr);
		fadeSteps = 10;
		yield return new WaitForSeconds (0.1f);
	}    //  public IEnumerator FadeInCR

	public IEnumerator FadeOutCR (SpriteObject so) {

		// Starts from the sprite's current alpha, so a sprite that is already faded still ends at
		// 0.
		clr = so.sprMain.color;
		
		for (int i=0;i<fadeSteps;i++) {
			clr.a -= 1f/fadeSteps;
			so.sprMain.SetColor (clr);
			yield return new WaitForSeconds (0.02f);
		}
		clr.a = 0f;
		so.sprMain.SetColor(clr);
		yield return new WaitForSeconds (0.1f);
		
	}    //  public IEnumerator FadeOutCR

	//-------------------
	
	IEnumerator ShowNewGameCR () {
		
		main.fpsFont.Hide ();

		yield return new WaitForSeconds (0.1f);

		// The picture changes by swapping smBackground's material, so every sprite of that manager
		// draws with the new material.
		smBackground.material = (Material)Resources.Load ("matStory1");
		smBackground.renderer.material = smBackground.material;
		main.gameAudio.MusicPlay (GameMusic.musicLevel);

		soBackground = new SpriteObject ();
		soBackground.Init (main, smBackground);
		soBackground.CreateSprite ("storyScreen",480,320,0,0,0,0,0);
		// Makes the sprite transparent and saves that as its original colour, so it stays hidden
		// until a fade brings it in.
		soBackground.RemoveAlpha (1f,true);

		soTap = new SpriteObject ();
		soTap.Init (main, smBackground);
		soTap.CreateSprite ("tapButton",174,46,0,321,308,2,1);
		soTap.RemoveAlpha (1f,true);

		btnSkip = new UIButton ();
		btnSkip.Init (main, smBackground, "skip");
		btnSkip.CreateNormal (74,78,0,369,3,237,1);
		btnSkip.soNormal.RemoveAlpha (1f,true);

		// Applies the draw layers set at creation, with the background on 0 and the tap sprite on
		// 1.
		smBackground.SortDrawingOrder ();

		yield return main.StartCoroutine (FadeInCR (soBackground));
		yield return new WaitForSeconds (1f);
		// Starts both button fades at once without waiting, so the click wait below begins while
		// the buttons are still appearing.
		Fadebuttons ();
		yield return main.StartCoroutine (WaitForClickCR ());

		yield return main.StartCoroutine (FadeOutCR (soTap));
		yield return main.StartCoroutine (FadeOutCR (btnSkip.soNormal));
		yield return main.StartCoroutine (FadeOutCR (soBackground));

		// Slides 2 and 3 follow only when the skip button was not pressed. Either way the sprites
		// are destroyed, and bNewGame records whether the whole intro was watched.
		if (!skipped) {
			smBackground.material = (Material)Resources.Load ("matStory2");
			smBackground.renderer.material = smBackground.material;
			
			yield return main.StartCoroutine (FadeInCR (soBackground));
			yield return main.StartCoroutine (WaitForClickCR ());
			yield return main.StartCoroutine (FadeOutCR (soBackground));
			
			smBackground.material = (Material)Resources.Load ("matStory3");
			smBackground.renderer.material = smBackground.material;
			
			yield return main.StartCoroutine (FadeInCR (soBackground));
			yield return main.StartCoroutine (WaitForClickCR ());
			yield return main.StartCoroutine (FadeOutCR (soBackground));
			main.logFlurryEvnt("NewGameIntroSkip","watched");
		}
		else
			main.logFlurryEvnt("NewGameIntroSkip","skipped");
		soBackground.DestroySprite ();
		soBackground = null;
		soTap.DestroySprite ();
		soTap = null;

		if (skipped) {
			main.bNewGame = false;
		}
		else {
			main.bNewGame = true;
		}

		main.StartNewGame ();
	}    //  IEnumerator ShowNewGameCR

	private void Fadebuttons () {
		main.StartCoroutine (FadeInCR (soTap));
		main.StartCoroutine (FadeInCR (btnSkip.soNormal));
	}    //  private void Fadebuttons

	public void ShowStoryNumber (int num) {
		main.StartCoroutine (ShowStoryNumberCR (num));
	}    //  public void ShowStoryNumber

	public void ShowHowTo () {
		main.StartCoroutine (ShowHowToCR ());
	}    //  public void ShowHowTo

	/// <summary>
	/// Shows the slide whose material name ends in num, on draw layer 10. Numbers 4 to 7 also play
	/// the choir sound, and 17 afterwards stops all sound and loads map screen 0; any other number
	/// simply ends.
	/// </summary>
	public IEnumerator ShowStoryNumberCR (int num) {

		Debug.Log ("ShowSpriteManagers");
		main.ShowSpriteManagers ();
		main.ShowBorder ();
		main.gameLevel.HideRest ();

		smBackground.material = (Material)Resources.Load ("matStory" + num);
		smBackground.renderer.material = smBackground.material;

		soBackground = new SpriteObject ();
		soBackground.Init (main,smBackground);
		soBackground.CreateSprite ("storyScreen",480,320,0,0,0,0,10);
		// bSave false keeps the full-alpha colour as the original, so only this fade-in starts
		// from transparent.
		soBackground.RemoveAlpha (1f,false);

		smBackground.SortDrawingOrder ();

		yield return main.StartCoroutine (FadeInCR (soBackground));
		
		if (num >= 4 && num <= 7) {
			main.gameAudio.PlaySoundWithStop (SoundFX.choir);
		}

		yield return new WaitForSeconds (1f);

		yield return main.StartCoroutine (WaitForClickCR ());

		yield return main.StartCoroutine (FadeOutCR (soBackground));

		soBackground.DestroySprite ();
		soBackground = null;

		if (num == 17) {
			main.gameAudio.StopSound ();
			main.LoadMapScreen (0);
		}

	}	//	IEnumerator ShowStoryNumberCR

	/// <summary>
	/// Shows three pages in a row, from matStory14 to matStory16, on one sprite, then returns to
	/// the menu and switches mouse handling to the menu state.
	/// </summary>
	IEnumerator ShowHowToCR () {
		smBackground.material = (Material)Resources.Load ("matStory14");
		smBackground.renderer.material = smBackground.material;;

		soBackground = new SpriteObject ();
		soBackground.Init (main,smBackground);
		soBackground.CreateSprite ("HowToScreen",480,320,0,0,0,0,10);
		soBackground.RemoveAlpha (1f,false);


		smBackground.SortDrawingOrder ();

		yield return main.StartCoroutine (FadeInCR (soBackground));

		yield return main.StartCoroutine (WaitForClickCR ());

		yield return main.StartCoroutine (FadeOutCR (soBackground));


		smBackground.material = (Material)Resources.Load ("matStory15");
		smBackground.renderer.material = smBackground.material;

		yield return main.StartCoroutine (FadeInCR (soBackground));

		yield return main.StartCoroutine (WaitForClickCR ());

		yield return main.StartCoroutine (FadeOutCR (soBackground));



		smBackground.material = (Material)Resources.Load ("matStory16");
		smBackground.renderer.material = smBackground.material;

		yield return main.StartCoroutine (FadeInCR (soBackground));

		yield return main.StartCoroutine (WaitForClickCR ());

		yield return main.StartCoroutine (FadeOutCR (soBackground));

		soBackground.DestroySprite ();
		soBackground = null;
		
		main.ShowMenuScreen ();
	
		main.mouseState = MouseState.menuScreen;
	}	//	IEnumerator ShowHowToCR

	/// <summary>
	/// Shows six ending slides, from matStory8 to matStory13, then restores the title material and
	/// sets up a fresh GameLevel with its UI disabled before the menu appears.
	/// </summary>
	IEnumerator ShowEndGameCR () {

		main.fpsFont.Hide ();
		
		yield return new WaitForSeconds (0.1f);
		
		smBackground.material = (Material)Resources.Load ("matStory8");
		smBackground.renderer.material = smBackground.material;
		main.gameAudio.MusicPlay (GameMusic.musicLevel);
		
		soBackground = new SpriteObject ();
		soBackground.Init (main, smBackground);
		soBackground.CreateSprite ("storyScreen",480,320,0,0,0,0,0);
		soBackground.RemoveAlpha (1f,false);
		
		smBackground.SortDrawingOrder ();
		
		yield return main.StartCoroutine (FadeInCR (soBackground));
		yield return new WaitForSeconds (1f);

		yield return main.StartCoroutine (WaitForClickCR ());

		yield return main.StartCoroutine (FadeOutCR (soBackground));

		smBackground.material = (Material)Resources.Load ("matStory9");
		smBackground.renderer.material = smBackground.material;

		yield return main.StartCoroutine (FadeInCR (soBackground));

		yield return main.StartCoroutine (WaitForClickCR ());

		yield return main.StartCoroutine (FadeOutCR (soBackground));



		smBackground.material = (Material)Resources.Load ("matStory10");
		smBackground.renderer.material = smBackground.material;

		yield return main.StartCoroutine (FadeInCR (soBackground));

		yield return main.StartCoroutine (WaitForClickCR ());

		yield return main.StartCoroutine (FadeOutCR (soBackground));

		smBackground.material = (Material)Resources.Load ("matStory11");
		smBackground.renderer.material = smBackground.material;

		yield return main.StartCoroutine (FadeInCR (soBackground));

		yield return main.StartCoroutine (WaitForClickCR ());

		yield return main.StartCoroutine (FadeOutCR (soBackground));

		smBackground.material = (Material)Resources.Load ("matStory12");
		smBackground.renderer.material = smBackground.material;

		yield return main.StartCoroutine (FadeInCR (soBackground));

		yield return main.StartCoroutine (WaitForClickCR ());

		yield return main.StartCoroutine (FadeOutCR (soBackground));

		smBackground.material = (Material)Resources.Load ("matStory13");
		smBackground.renderer.material = smBackground.material;

		yield return main.StartCoroutine (FadeInCR (soBackground));

		yield return main.StartCoroutine (WaitForClickCR ());

		yield return main.StartCoroutine (FadeOutCR (soBackground));


		smBackground.material = (Material)Resources.Load ("matTitleScreen");
		smBackground.renderer.material = smBackground.material;


		soBackground.DestroySprite ();
		soBackground = null;

		// A new GameLevel replaces the one from the finished game, so the menu starts from a clean
		// level object.
		main.gameLevel = new GameLevel ();
		main.gameLevel.Init (main);
		main.gameLevel.disableUI = true;
		
		main.ShowMenuScreen ();
			
	}    //  IEnumerator ShowEndGameCR

	/// <summary>
	/// Hides the level, fades in the village picture and runs the dialog sequence to its end, then
	/// fades out and loads level 0.
	/// </summary>
	IEnumerator ShowNewGamePart2CR () {
		
		main.gameLevel.HideUI ();
		main.gameLevel.HideRest ();
		main.fpsFont.Hide ();
		
		yield return new WaitForSeconds (0.1f);

		soBackground = new SpriteObject ();
		soBackground.Init (main, smBackground);
		soBackground.CreateSprite ("storyScreen",480,320,0,0,0,0,0);
		soBackground.RemoveAlpha (1f,false);
		
		smBackground.material = (Material)Resources.Load ("matStoryMountainsVillage");
		smBackground.renderer.material = smBackground.material;

		yield return main.StartCoroutine (FadeInCR (soBackground));

		//--------

		dlg = new DialogBox ();
		dlg.Init (main);
		// The fade-out below waits until the whole dialog sequence has finished.
		yield return main.StartCoroutine (dlg.SequenceMountainVillageStartCR ());
		dlg = null;

		yield return main.StartCoroutine (FadeOutCR (soBackground));

		soBackground.DestroySprite ();
		soBackground = null;

		main.gameLevel.level = 0;
		main.LoadNextLevel (0);
	}    //  IEnumerator ShowNewGamePart2CR
}
