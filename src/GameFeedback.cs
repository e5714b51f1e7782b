/*
 * Shows floating numbers and feedback sprites and animates them with coroutines run on main; Init
 * must run first because the sprite manager is taken from main. ShowDamage and ShowGold render a
 * number as bitmap-font letter sprites, then drift, fade and destroy them. ShowFeedback builds one
 * sprite per FeedbackType, may play a sound, places it and passes it to AnimateFeedbackCR, which
 * pulses, fades and destroys it and then shows the next queued gold bonus. Several counters and
 * colours are instance fields, so every running coroutine on this object shares them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Displays and animates damage and feedback.
/// </summary>
public class GameFeedback 
{
	public Main main;
	public string bonustext;
	public int bonusamount;
	
	private SpriteManager smGameObjects;
	/// <summary>
	/// FadeOutCR sets this to 100 for a slow fade and never sets it back, so later fades on this
	/// instance also use 100 steps.
	/// </summary>
	private int fadeSteps = 10;
	private int moveSteps = 10;
	
	private FeedbackType fbType;
	private Color clrFadeout;
	private int fi;
	
	private ArrayList letters;
	private int si;
	private SpriteObject soLetter;
	private ShootArrow shoot;
	private int i;
	private float fStepX;
	private float fStepY;

	
	#region Basic
    // Init
    public void Init(Main csMain)
    {
        main = csMain;
		smGameObjects = main.smGameObjects;
    }
	
	
	// Show damage on screen
	public void ShowDamage(int damage, Vector2 xy)
	{
		// Only if current framerate is above 30 fps, because of bitmap font letters.
		if(main.currentFPS>30)
			main.StartCoroutine(ShowDamageCR(damage, xy, false));
	}
	
    public void ShowGold(int damage, Vector2 xy)
    {
        // Only if current framerate is above 30 fps, because of bitmap font letters.
        if (main.currentFPS > 30)
            main.StartCoroutine(ShowDamageCR(damage, xy, true));
    }
	
    // Fade out sprite
    public IEnumerator FadeOutCR(SpriteObject so, bool slow, bool cleanup)
    {
        // Alpha drops by 1/fadeSteps every 0.02 s: 10 steps take about 0.2 s and 100 steps about 2
        // s.
        clrFadeout = so.sprMain.color;
        fi=0;
		if(slow)
			fadeSteps = 100;
        while (fi<fadeSteps)
        {
            clrFadeout.a -= (1f/(fadeSteps));
            so.sprMain.SetColor(clrFadeout);
			yield return new WaitForSeconds(.02f);
            fi++;
        }
        
		// Forcing alpha to 0 absorbs float rounding and any start alpha below 1 that would
		// otherwise end negative.
		clrFadeout.a = 0;
        so.sprMain.SetColor(clrFadeout);
		// ShowDamageCR passes false here and destroys its letters itself afterwards.
		if(cleanup)
        	so.DestroySprite();
        yield return true;
    }
	
	#endregion
	
	#region Damage

	// Show damage on screen
	private IEnumerator ShowDamageCR(int damage, Vector2 xy, bool gold)
	{
		// Get sprites for every letter.
		letters = new ArrayList();
        Color clr;
        if (gold)
        {
            clr = new Color(1.0f, 1.0f, 0.0f);
        }
        else
        {
            clr = new Color(1.0f, 0.0f, 0.0f);
        }
        // The x is shifted left 15 and the y is flipped against screen height; with screenHeight
        // 320 and xy (100,200) the text starts at (85,95). The letter sprites are added to the
        // letters list.
        main.gameLevel.bitmapFont.RenderStringSprites(damage.ToString(), (int)xy.x - 15, (int)(main.screenHeight - xy.y - 25), clr, letters);
		
		// Animate draws letters upwards.
		for(int i=0;i<20;++i)
		{
			// Each of the 20 passes lifts every letter by 2, waiting 0.015 s per letter, so each
			// letter rises 40 in total and a three-digit number takes 60 waits.
			for(si=0;si<letters.Count;++si)
			{
				soLetter = (SpriteObject)letters[si];
				soLetter.MoveY(soLetter.trnMain.position.y+2, true);
				yield return new WaitForSeconds(.015f);
			}
		}
		
		// Fade out each letter.
		for(si=0;si<letters.Count;++si)
		{
			soLetter = (SpriteObject)letters[si];
			// Each fade is yielded, so the letters fade one after another rather than together.
			yield return main.StartCoroutine(FadeOutCR(soLetter, false, false));
		}
		
		// Cleanup
		for(si=0;si<letters.Count;++si)
		{
			soLetter = (SpriteObject)letters[si];
			soLetter.DestroySprite();
		}
			
		letters.Clear();
		letters = null;
        
		yield return true;
	}
	#endregion

	#region Feedback

	// Show feedback
	public void ShowFeedback(FeedbackType ft, Vector2 xy)
	{
		// Create and init sprite
		SpriteObject so = new SpriteObject();
		// pandaMonium5x goes to the UI sprite manager; every other type goes to the game-object
		// manager that is sorted at the end.
		if(ft == FeedbackType.pandaMonium5x)
			so.Init(main, main.smUI);
		else
			so.Init(main, smGameObjects);
		
		fbType = ft;
		switch(ft)
		{
			// Texts
			case FeedbackType.nice:
				// The sprite name is "fb_" plus the enum name, for example "fb_nice".
				so.CreateSprite("fb_" + ft.ToString(), 110,54, 579,0,0,0, 50);
				break;
			case FeedbackType.great:
				so.CreateSprite("fb_" + ft.ToString(), 110,54, 689,0,0,0, 50);
				break;
			case FeedbackType.excellent:
				so.CreateSprite("fb_" + ft.ToString(), 176,56, 799,0,0,0, 50);
				break;
			
			// Audio
			case FeedbackType.bullseye:
                main.gameAudio.PlaySound(SoundFX.bullseye);
				so.CreateSprite("fb_" + ft.ToString(), 76,44, 586,56,0,0, 50);
				break;
			case FeedbackType.airtime:	
                main.gameAudio.PlaySound(SoundFX.airtime);
                so.CreateSprite("fb_" + ft.ToString(), 90, 44, 664, 56, 0, 0, 50);
				break;
			case FeedbackType.blocked:
				so.CreateSprite("fb_" + ft.ToString(), 90,44, 761,56,0,0, 50);
				break;
			case FeedbackType.running:
                main.gameAudio.PlaySound(SoundFX.running);
				so.CreateSprite("fb_" + ft.ToString(), 90,44, 847,56,0,0, 50);
				break;
			case FeedbackType.lucky:
                main.gameAudio.PlaySound(SoundFX.lucky);
				so.CreateSprite("fb_" + ft.ToString(), 66,52, 939,56,0,0, 50);
				break;
			case FeedbackType.shotdown:
                main.gameAudio.PlaySound(SoundFX.airtime);
                so.CreateSprite("fb_" + ft.ToString(), 90, 48, 588, 108, 0, 0, 50);
				break;
			
			// Hit 30, 50, 80, 100
			case FeedbackType.hit30:
				main.gameAudio.PlaySound(SoundFX.buy, 1);
				so.CreateSprite("fb_" + ft.ToString(), 78,56, 583,159, 200,50, 50);
				break;
			case FeedbackType.hit50:
				main.gameAudio.PlaySound(SoundFX.buy, 1);
				so.CreateSprite("fb_" + ft.ToString(), 78,56, 583,215, 200,50, 50);
				break;
			case FeedbackType.hit80:
				main.gameAudio.PlaySound(SoundFX.buy, 1);
				so.CreateSprite("fb_" + ft.ToString(), 78,60, 661,153, 200,50, 50);
				break;
			case FeedbackType.hit100:
				main.gameAudio.PlaySound(SoundFX.buy, 1);
				so.CreateSprite("fb_" + ft.ToString(), 88,60, 661,214, 200,50, 50);
				break;
			
			// Gold bonuses
			case FeedbackType.hit150:
				main.gameAudio.PlaySound(SoundFX.buy, 1);
				so.CreateSprite("fb_" + ft.ToString(), 84,92, 800,814, 200,50, 50);
				break;
			case FeedbackType.bullsx3:
				main.gameAudio.PlaySound(SoundFX.buy, 1);
				so.CreateSprite("fb_" + ft.ToString(), 110,46, 896,114, 200,50, 50);
				break;
            case FeedbackType.bullsx5:
                main.gameAudio.PlaySound(SoundFX.buy, 1);
                so.CreateSprite("fb_" + ft.ToString(), 120, 70, 749, 206, 200, 50, 50);
                break;

            // goodluck feedback
			case FeedbackType.pandaMonium:
                main.gameAudio.PlaySound(SoundFX.choir);
				so.CreateSprite("fb_" + ft.ToString(), 492, 92, 494,385, 0,0, 50);
                break;
			case FeedbackType.pandaMonium5x:
                main.gameAudio.PlaySound(SoundFX.pandamania5x);
				so.CreateSprite("fb_" + ft.ToString(), 244,198, 522,0, 0,0, 50);
                break;
			
			// Good luck
			default:
                // Unlike the other cases, this plays through PlayAudioClip, a temporary
                // AudioSource at pitch 1.1.
                main.gameAudio.PlayAudioClip(SoundFX.choir, 1f, 1.1f);
                so.CreateSprite("fb_" + ft.ToString(), 180,62, 580,227, 304,33, 50);
				break;
		}
		
		// Center sprite above arrow
		if(ft < FeedbackType.hit30)
		{
			if(ft == FeedbackType.shotdown)
				so.MoveXYInt(xy.x, xy.y-15, true);
			
			else
			{
				if(xy.y>120)
					so.MoveXYInt(xy.x, xy.y-50, true);
				else
					so.MoveXYInt(xy.x, xy.y-20, true);
			}
			
			// The pandaMonium types overwrite the position set above with a fixed (240,190).
			if(ft == FeedbackType.pandaMonium)
				so.MoveXYInt(240, 190, true);
			if(ft == FeedbackType.pandaMonium5x)
				so.MoveXYInt(240, 190, true);
		}
		
		// Only goldbonuses and misc
		if(main.playMode == PlayMode.HD)
		{
			// In HD mode these sprites are shifted by (+240,+160) from wherever they are, so
			// pandaMonium ends at (480,350).
			if(ft >= FeedbackType.hit30 || ft==FeedbackType.pandaMonium || ft==FeedbackType.pandaMonium5x)
			{	
				so.MoveXYInt(so.trnMain.position.x + 240, so.trnMain.position.y + 160, true);
			}
		}
		
		// Sort objects by Z index
		smGameObjects.SortDrawingOrder();
		
		main.StartCoroutine_Auto(AnimateFeedbackCR(so, fbType, null, null));
	}
	
	
	// Animate and fade feedback
	public IEnumerator AnimateFeedbackCR(SpriteObject so, FeedbackType ft, BitmapFont txtBonus1, BitmapFont txtBonus2)
	{
		// Types after excellent pulse before fading; the first three just fade.
		if(ft > FeedbackType.excellent)
			yield return main.StartCoroutine(PulsateCR(so, 4, 2, false, false));
            
            // Only the pulse above depends on the type; this fade runs for every type, 25 steps of
            // 0.02 s (0.5 s) or 75 steps (1.5 s) for pandaMonium5x.
            Color clr = so.sprMain.color;
			int i = 0;
			int steps = 25;
			if(ft==FeedbackType.pandaMonium5x)
				steps = 75;
			float stepSize = 1f/steps;
			
			while(i<steps)
			{
				clr.a -= stepSize;
				so.sprMain.SetColor(clr);
				yield return new WaitForSeconds(.02f);
				i++;
			}
		clr.a = 0;
        so.sprMain.SetColor(clr);
        so.DestroySprite();

        // Next goldbonus
		if(ft >= FeedbackType.hit30)
		{	
			main.gameLevel.goldbonusonscreen = false;
			if(main.gameLevel.goldbonuses.Count>0)
			{
				main.gameLevel.goldbonusonscreen = true;
				ShowFeedback((FeedbackType)(int)main.gameLevel.goldbonuses[0], new Vector2(0,0));
				main.gameLevel.goldbonuses.Remove(main.gameLevel.goldbonuses[0]);
			}
		}
	}
	
		#endregion
	
	#region Animations
	
	// Pulsate a sprite.
	public void Pulsate(SpriteObject so, int steps, int repeat, bool slow, bool cleanup)
	{
		main.StartCoroutine(PulsateCR(so, steps, repeat, slow, cleanup));
	}
	
	
	// Pulsate a sprite.
	public IEnumerator PulsateCR(SpriteObject so, int steps, int repeat, bool slow, bool cleanup)
	{
        // Each step sizes the sprite from its current size, so growth compounds: with 4 steps a
        // width of 100 goes 100, 102, 106, 112, then shrinks 112, 110, 106, 100. ResetSize then
        // restores the original size. A hidden sprite ends the pulse early.
        int i = 0;
        int j = 0;
        float wtime = .02f;
		if(slow)
			wtime = 0.05f;
        
        while (j < repeat)
        {
            i = 0;
            while (i < steps)
            {
				if(so.hidden)
					break;
				
                so.SetSizeXY(so.sprMain.width + i*2, so.sprMain.height + i*2);
                i++;
                yield return new WaitForSeconds(wtime);
            }

            i = 0;
            while (i < steps)
            {
				if(so.hidden)
					break;
				
                so.SetSizeXY(so.sprMain.width - i*2, so.sprMain.height - i*2);
                i++;
                yield return new WaitForSeconds(wtime);
            }
			
			if(so.hidden)
				break;
			
            so.ResetSize();
            j++;
        }
		
		if(cleanup)
		{
			so.DestroySprite();
			so = null;
		}
    }

	
	// Animate X an Y from to.
    public IEnumerator AnimateXYCR(SpriteObject so, float xFrom, float yFrom, float xTo, float yTo)
    {
		// Move to start xy and wait for 0.1 second.
		so.MoveXY(xFrom,yFrom, true);
        yield return new WaitForSeconds(0.1f);
		
		// The distance is split into moveSteps equal steps; from x 0 to 100 each step adds 10,
		// every 0.02 s.
		fStepX = (xTo - xFrom) / moveSteps;
		fStepY = (yTo - yFrom) / moveSteps;
		
		// Move until end
		for(i=0; i<moveSteps; ++i)
		{
			if(so==null)
				break;
			
			so.MoveXY(so.trnMain.position.x + fStepX, so.trnMain.position.y + fStepY, true);

			yield return new WaitForSeconds(0.02f);
		}
		
		// Reach destination xy and wait for 0.1 second.
		if(so!=null)
		{
			// Snapping to the exact target removes any drift left by the float steps.
			so.MoveXYInt(xTo, yTo, true);
			yield return new WaitForSeconds(0.1f);
			
			if(so.hidden)
			{
				so.Show();
				so.Hide();
			}
		}

    }
	
	#endregion
}
