using UnityEngine;
using System.Collections;

public class ShootArrow {

	private Main main;

	public float inaccuracy,arrowFPSCompensate;
	public int subduePower = 16; // Overridden by levels
	public int minimumPower,maxPower=200; // Overridden by levels
	public int pandamaniaPass=1;
	public BaddieType baddieType;
	
	public bool shooting;
	
	private float xScale, yScale;
	private float vX, vY;
	private float fpscomp;
	
	// Use this for initialization
	public void Init(Main csMain) {
		main = csMain;
		
		if (main.bFastDevice == true)
			arrowFPSCompensate = 40.0f;
		else
			arrowFPSCompensate = 31.0f;
	}
	public void Fire(int startx, int starty, float aimAngle, float aimPower, SpriteObject soPanda, ArrowType atType, int pl)
	{
		main.StartCoroutine(FireCR(startx, starty, aimAngle, aimPower, soPanda, atType, pl));
	}
	
	public void Fire(float aimAngle, float aimPower, SpriteObject soPanda, ArrowType atType, int pl)
	{
		main.StartCoroutine(FireCR(-1, -1, aimAngle, aimPower, soPanda, atType, pl));
	}	
	
	public void Fire(float aimAngle, float aimPower, SpriteObject soPanda, int pl)
	{
		Fire(aimAngle, aimPower, soPanda, main.arrowType, pl);
	}

	IEnumerator FireCR(int startx, int starty, float aimAngle, float aimPower, SpriteObject soPanda, ArrowType atType, int pl) 
	{
		float vang = aimAngle;
		int arrows = 1;
		if (atType == ArrowType.volley)
		{
			// Example: volleyLevel 2 gives 3 arrows, or 9 when the shot is fully charged.
			arrows = main.gameLevel.volleyLevel + 1;

			if(main.gameLevel.aimcharged)
			{
				// More arrows for fully charged shots
				arrows*=3;
			}
		}
		
		if(atType == ArrowType.pandamonium)
		{
			// Started panda arrow shot, re-assign correct ArrowType
			main.pandaMonium = true;
			// From here on atType holds the real arrow type, so the volley check in the loop uses
			// the current weapon.
			atType = main.arrowType;
			
			// We probably got here via the trick of using an IceAbominable, reset arrow to something
			if (atType == ArrowType.normal)
				atType = ArrowType.pandamonium;
			
			// Fire multiple times for external pandas
			arrows = main.gameLevel.iPandamaniaArrows;
		}	
		
		shooting = true;
		
		for(int i = 0; i < arrows; i++)
		{
			// Checked both before and after the wait so that no arrow is fired after the level has
			// ended.
			if(main.gameLevel.levelEnd)
				break;
			
			// Volley gives spread for the extra shots
			if(atType == ArrowType.volley)
			{
				// Example: arrow i = 2 goes out 4 degrees beyond aimAngle.
				vang = aimAngle+(i*2);
			}
			
			// External pandas
			if (pl > 0)
			{
				// Pandamania, second pass touches up the right
				if (pl > 3 && pandamaniaPass != 1)
					aimAngle = -68.0f;
				else
					aimAngle = 90.0f;
				
				// Spreads the shots over a fixed arc no matter how many arrows there are. Example:
				// with 4 arrows the first pass steps down 9.5 degrees per arrow from 90; the
				// second pass for pl > 3 steps up 30 degrees per arrow from -68.
				if (pl > 3 && pandamaniaPass != 1)
					vang = aimAngle+(i*(120.0f/arrows));
				else
					vang = aimAngle-(i*(38.0f/arrows));
				
			}			
			
			Shoot(startx, starty, vang, aimPower, soPanda, false, atType);
			
			if(arrows > 1)
				main.gameLevel.aimArrow.RotatePanda(vang);
			
			yield return new WaitForSeconds(0.05f);
			
			if(main.gameLevel.levelEnd)
				break;
			
		}
		
		shooting = false;
	}
	
	public void Shoot(int startx, int starty, float aimAngle, float aimPower, SpriteObject soChar, bool baddieShot, ArrowType atType)
	{
		// Subdue
		aimPower/=subduePower;
		
		// Make it inaccurate
		aimPower = Random.Range(aimPower-inaccuracy,aimPower+inaccuracy);
		
		// Clamp
		if(aimPower < minimumPower)
		{
			aimPower = minimumPower;
		}
		
		if(aimPower > maxPower)
		{
			aimPower = maxPower;
		}

		// Degrees to radians. Adding 90 makes an angle of 0 point straight up, with x from sin and
		// y from cos.
		xScale = Mathf.Sin((aimAngle+90)*Mathf.Deg2Rad);
		yScale = Mathf.Cos((aimAngle+90)*Mathf.Deg2Rad);
		
		vX = (aimPower*xScale);
		vY = (aimPower*yScale);
		
		// Equal to arrowFPSCompensate / 30. Example: 40 on fast devices gives about 1.33, and 31
		// gives about 1.03.
		fpscomp = 1/(30/arrowFPSCompensate);
		vX = vX*fpscomp;
		vY = vY*fpscomp;
		
		
	    ArrowShot shot = new ArrowShot();
		shot.baddieShot = baddieShot;
		shot.baddieType = baddieType;
				
		// Separate mode having some fun?
		if (main.pandaMonium == true || startx != -1)
		{
			shot.pandamania = true;
		}
		
		// Ice Abominable and Smith & Wesson
		if (baddieType == BaddieType.iceAbominable || baddieType == BaddieType.rvPebbles)
			shot.bossshot = true;
		
		
		// PandaMonium II - Firing Pandas
		if (main.pandaMonium == true && baddieShot == false && main.gameLevel.iPandamaniaLevel == 5 && startx == -1)
			main.gameAudio.PlaySound(SoundFX.gunshot);
		else
			main.gameAudio.PlaySound(SoundFX.shootBow);
		
				
		// Fix for flying monkeys
		if (baddieType == BaddieType.mtnBatty)
		{		
			shot.Init(startx, starty, main, aimAngle, soChar.trnMain.position.x, soChar.trnMain.position.y-10, vX, vY, fpscomp, atType, main.gameLevel.aimcharged);
		}
		else
		{
			shot.Init(startx, starty, main, aimAngle, soChar.trnMain.position.x, soChar.trnMain.position.y, vX, vY, fpscomp, atType, main.gameLevel.aimcharged);
		}	
		
		// Reset to uncharged
		if(!baddieShot)
		{
			main.gameLevel.aimcharged = false;
		}
		
		shot.airTime = main.time;
	}
}
