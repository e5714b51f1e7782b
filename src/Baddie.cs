using UnityEngine;
using System.Collections;
using System.Collections.Generic; 

//
//		Base class for all enimies in the game
//
public class Baddie
{
	public Main main;
	private SpriteManager smBaddies;				// sprite on screen
	public SpriteObject soBaddie;			// sprite on screen
	public bool dead=false;					// if we take damage we'll be dead if hp<=0
	public float isFrozen = 0f;				// if this isnt 0 we shouldnt walk
	public float isLightning = 0f;			// lightning hits still to come
	public float onFire = 0f;				// burn time left
	public bool flying=false;				// we fly

	public float nextDotUpdate = 0;	
	public float dotFPS = 2;				// dot updates per second (2)
	private float nextWalk = 0f;				// next time we should walk
	private float nextAnimate = 0f;			// when should we animate the walk
	public float animateSpeed = .075f;		// time between animating the walk animation
	public float walkSpeed = 20;			// how quickly we move across the screen
	private int currentWalkFrame = 1;		// in our walk animation, which frame are we at?
	private int walkFrames;					// how many walk frames we have
	private int attackFrames;				// numfo frames in the attack animation
	public float walkFPS = 20;				// walk animations per second(20)
	private bool attacking=false;			// we are attacking the tower
	private bool hasAttack=false;			// if we arent attacking do we attack?
	private bool towerAttack = false;		// we attack the base
	private float attackFrequency;			// attack frequency is seconds
	private float nextAttack;				// when do we attack next?
	public int flyingMaxY = 300;			// if flying max height
	public int flyingMinY = 200;			// if flying low height
	public int hitpoints = 30;				// our damage
	public int maxhitpoints = 30;			// our starting damage
	private bool bStopWalking = false;		// smart baddies
	private int attackTexX;					// attack frame on the overlay
	private int attackTexY;					// attack frame on the overlay	
	public ArrayList arrowsInMe = new ArrayList();
	public ArrayList arrowOverlays = new ArrayList();
	public bool bRemove=false;				// remove this baddei next loop through
	public int gold = 2;					// gold earned for killing
	private bool flyingUP = false;			// used to animate flying
	private bool flyingReverse = false;
	public bool boss = false;				// for drawing the hp bar correctly
	public bool overlayOn = false;			// simpler overlay animation
	public BaddieType baddieType;			// type of baddei we are
	public float size = 1;					// default 1, smaller or larger baddie size (between 1 and .5 ?)

	private ShootArrow shoot;				// for baddie attacking
	private float afp;						// half of attackFrequency (for when the next attack), temp vars

	// for detecting collision with an arrow
	public int iDetectSteps = 8;			// the higher this number the more percision with detection (smooth line =2, curve = 3..4), == uvcpercstep
	// hit colors, break, bullseye, lucky
	private RGBColor rgbcol = new RGBColor();
	private RGBColor rgbclr;
	public ArrayList hitColors = new ArrayList();
	public ArrayList breakColors = new ArrayList();
	public ArrayList bullseyeColors = new ArrayList();
	public ArrayList luckyColors = new ArrayList();
	// tint used when the baddie takes damage
	public float maxgreen = 1f;
	public float maxblue = 1f;
	public float maxred = 1f;

	// temp vars
	private bool debugSetPixel = false;		// if 1, colors the hit spot where the arrow hits	
	private bool donehit = false;			// temp, to stop in the correct spot
	private bool gotbreak = false;			// temp, to apply damage in the correct spot
	private bool gotshield = false;			// temp, to apply damage in the correct spot
	private float spriteBoxLX;				// temp vars to detect collision
	private float spriteBoxBY;
	private Rect spriteRect;				// temp collison detection
	private Color getcol;					// debug stuffs
	private Color setcol;
	private Vector3 newxy;
	private Texture2D tex;
	private Vector2 rScale;
	private float uvCollisionX;
	private float uvCollisionY;
	private float uvCollisionYMin;
	private int i;
	private Vector2 uvFrameCenter;
	private Vector2 dist;
	private int ci;
	private int texX;						// X frame we are drawing right now
	private int texY;						// Y frame we are drawing right now 
	public bool gotfeedback;				// did we hit a fun spot for feedback, run faster? etc.
	private bool gotairtime;				// less feedback in battle
	private bool gotlucky;					// lucky spot hit
	private bool gotbullseye;				// u da man!
	private bool gotrunning;
	private float xPos;
	private float terrainYPos;
	private float groundYPos;
	private float yPos;
	private bool bHopping;
	private bool bFling;
	public BossState bossState = BossState.inGround;		// internal var to tell what state we are in


	//
	//	Startup stuffs
	//
	public void Init(Main csMain)
	{
		main = csMain;
		smBaddies = csMain.smBaddies;
		if (main.playMode == PlayMode.HD)
		{
			// In HD, flyers stay between 170 and 20 px below the top of the screen.
			flyingMaxY = main.screenHeight - 20;
			flyingMinY = main.screenHeight - 170;
		}
	}

	//
	//		Setup the variables for the spirte we are
	//
	public void CreateBaddie(string sName, int width, int height, int texX, int texY, int frames)
	{
		soBaddie = new SpriteObject();
		soBaddie.Init(main, smBaddies);		
		
		// The z order drops for each new baddie, so later spawns draw behind earlier ones.
		main.gameLevel.baddieZOrder--;
		soBaddie.CreateSprite(sName, width, height, texX, texY, 0, 10000, main.gameLevel.baddieZOrder);
		
		if (size != 1)
			soBaddie.ScaleXY(size, size);

		// get our starting point - start off the right side of the screen
		if (flying)
			soBaddie.MoveXYInt(main.screenWidth - 1 + width / 2.5f, Random.Range(flyingMinY, flyingMaxY), false);
		else
			soBaddie.MoveXInt(main.screenWidth - 1 + width / 2.5f, false);
		
		this.walkFrames = frames;
		this.hitpoints = maxhitpoints;
		this.dead = false;			
		
		main.baddieList.Add(this);
		smBaddies.SortDrawingOrder();
	}

	//
	//	Set up our attack, certain baddies dont attack, others instead of walking left animate, others
	//	are complely overriden (dusty), also call SetNext
	//	- this is mostly used to kill the tower
	public void CreateAttack(int texX, int texY, int frames, float attackFrequency, bool towerAttack)
	{
		hasAttack = true;
		attackFrames = frames;
		attackTexX = texX;
		attackTexY = texY;
		this.attackFrequency = attackFrequency;
		this.towerAttack = towerAttack;
		AttackSetNext();
	}

	//
	//	boss attacks (these dont do much)
	public void AttackMtnRider()
	{
	}
	public void AttackDnDusty()
	{
	}
	/// <summary>
	/// Four shots go off at once, then the next attack is scheduled.
	/// </summary>
	public void AttackIceAbominable()
	{
		AttackActual();
		AttackActual();
		AttackActual();
		AttackActual();
		AttackSetNext();
		attacking = false;
	}
	public void AttackRvRocky()
	{
		attacking = false;
		main.StartCoroutine(rvRockyRollBoulderCR());
	}
	public void AttackLvDevilPig()
	{
		main.gameAudio.PlaySound(SoundFX.lvPigAttack);
		main.StartCoroutine(lvDevilPigAttackCR());		
		if (!bSpikeOut)
			main.StartCoroutine(lvDevilPigBlockCR());
	}
	

	//
	//	Called at the end of the attack animation sequence, fires the arrow at the tower or
	//	realtime in the battle stage, sets up the next attack point
	//
	public void Attack()
	{
		// Tower attackers only strike once they have stopped at the tower. A flung baddie never
		// starts an attack.
		if ( (towerAttack && !bStopWalking) || bFling)
			return;
		
		if (!bStopWalking && !boss && !towerAttack && !flying)
		{
			// Ground shooters without a tower attack stop to shoot somewhere 75 to 199 px past the
			// tower's right edge.
			int rnd = main.gameLevel.towerRightX + Random.Range(75, 200);
			if (soBaddie.trnMain.position.x < rnd)
				bStopWalking = true;
		}
		attacking = true;
		// Restarts the frame counter so the attack animation plays from its first frame.
		this.currentWalkFrame = 1;
	}

	//
	//	after we attack set up for the next attack
	private void AttackActual()
	{
		// Frozen baddies skip their shot. Callers still schedule the next one.
		if (isFrozen != 0)
			return;

		PlayAttack();

		// Maximum throw distance grows from 200 to 300 in HD mode.
		float maxXPos = 200;
		if (main.playMode == PlayMode.HD)
			maxXPos = 300;

		// attack the tower, or shoot an arrow at the player
		if (towerAttack)
			main.gameLevel.TowerDamage(this.baddieType);
		else
		{
			shoot = new ShootArrow();
			shoot.Init(main);
			shoot.baddieType = this.baddieType;
			if (flying)
				shoot.Shoot(-1, -1, Random.Range(100f, 220f), Random.Range(125, maxXPos), soBaddie, true, main.arrowType);
			else if (this.baddieType == BaddieType.lvLich || this.baddieType == BaddieType.lvLichBig)
				shoot.Shoot(-1, -1, Random.Range(150f, 150f), Random.Range(180, maxXPos), soBaddie, true, main.arrowType);
			else
				shoot.Shoot(-1, -1, Random.Range(100f, 165f), Random.Range(125, maxXPos), soBaddie, true, main.arrowType);
		}
	}

	//
	//	set up the next attack point
	private void AttackSetNext()
	{
		afp = attackFrequency * 0.5f;				// half of attackFrequency (for when the next attack), temp vars
		// The next attack falls uniformly between 0.5x and 1.5x attackFrequency. Example: a
		// frequency of 4 gives 2 to 6 seconds from now.
		nextAttack = main.time + Random.Range(attackFrequency - afp, attackFrequency + afp);
	}

	//
	//	play sound effects for baddies
	//
	private void PlayAttack()
	{
		switch (this.baddieType)
		{
			case BaddieType.mtnSnake:
				main.gameAudio.PlaySound(SoundFX.snakeAttack);
				break;

			case BaddieType.mtnKnight:
				// The integer Random.Range excludes its maximum, so this picks from spearThrow1 up
				// to the entry before spearThrow3.
				main.gameAudio.PlaySound( (SoundFX)Random.Range( (int)SoundFX.spearThrow1, (int)SoundFX.spearThrow3) );
				break;
			case BaddieType.mtnKnightBig:
				main.gameAudio.PlaySound( (SoundFX)Random.Range( (int)SoundFX.spearThrow1, (int)SoundFX.spearThrow3) );
				break;
			case BaddieType.mtnHunchy:
				main.gameAudio.PlaySound(SoundFX.spearThrow);
				break;
			case BaddieType.mtnBatty:
				main.gameAudio.PlaySound(SoundFX.spearThrow);
				break;

			case BaddieType.dnSandChick:
				main.gameAudio.PlaySound(SoundFX.dnSandChickAttack);
				break;
			case BaddieType.dnBigRed:
				main.gameAudio.PlaySound(SoundFX.dnBigRedAttack);
				break;
			case BaddieType.dnMummy:
				main.gameAudio.PlaySound(SoundFX.dnMummyAttack);
				break;
			case BaddieType.dnVulture:
				main.gameAudio.PlaySound(SoundFX.dnVultureThrow);
				break;

			case BaddieType.iceAbominable:
				main.gameAudio.PlaySound(SoundFX.iceYettiAttack);
				break;
			case BaddieType.iceSnowman:
				main.gameAudio.PlaySound(SoundFX.iceSnowmanAttack);
				break;
			case BaddieType.iceSnowmanBig:
				main.gameAudio.PlaySound(SoundFX.iceSnowmanAttack);
				break;
			case BaddieType.iceFox:
				main.gameAudio.PlaySound(SoundFX.iceFoxAttack);
				break;
			case BaddieType.icePenguin:
				main.gameAudio.PlaySound(SoundFX.icePenguinAttack);
				break;

			case BaddieType.rvBatty:
				main.gameAudio.PlaySound(SoundFX.dnVultureThrow);
				break;
			case BaddieType.rvCyclops:
				main.gameAudio.PlaySound(SoundFX.rvCyclopsAttack);
				break;
			case BaddieType.rvCyclopsBig:
				main.gameAudio.PlaySound(SoundFX.rvCyclopsAttack);
				break;
			case BaddieType.rvPebbles:
				main.gameAudio.PlaySound(SoundFX.rvPebblesAttack);
				break;

			case BaddieType.lvLich:
				main.gameAudio.PlaySound(SoundFX.lvLichAttack);
				break;
			case BaddieType.lvLichBig:
				main.gameAudio.PlaySound(SoundFX.lvLichAttack);
				break;
			case BaddieType.lvDevilBat:
				main.gameAudio.PlaySound(SoundFX.lvLichAttack);
				break;
			case BaddieType.lvDevil:
				main.gameAudio.PlaySound(SoundFX.lvDevilAttack);
				break;
		}
	}

	//
	//	play sound effects for baddies
	//
	private void PlayHit()
	{
		switch (this.baddieType)
		{
			case BaddieType.mtnKnight:
				// The integer range excludes Hit6.
				main.gameAudio.PlaySound( (SoundFX)Random.Range( (int)SoundFX.Hit3, (int)SoundFX.Hit6), .5f );
				break;
			case BaddieType.mtnHunchy:
				main.gameAudio.PlaySound( (SoundFX)Random.Range( (int)SoundFX.Hit3, (int)SoundFX.Hit6), .5f );
				break;
			case BaddieType.mtnKnightBig:
				main.gameAudio.PlaySound( (SoundFX)Random.Range( (int)SoundFX.Hit3, (int)SoundFX.Hit6), .5f );
				break;
			case BaddieType.mtnSnake:
				main.gameAudio.PlaySound( SoundFX.snakeHit );
				break;
			case BaddieType.mtnBatty:
				main.gameAudio.PlaySound( SoundFX.battyHit );
				break;
			case BaddieType.mtnRider:
				main.gameAudio.PlaySound( SoundFX.bossSheepHit );
				break;

			case BaddieType.dnSandChick:
				main.gameAudio.PlaySound( SoundFX.dnSandChickHurt );
				break;
			case BaddieType.dnBigRed:
				main.gameAudio.PlaySound( SoundFX.dnSandChickHurt );
				break;
			case BaddieType.dnMummy:
				main.gameAudio.PlaySound( SoundFX.dnMummyHurt );
				break;
			case BaddieType.dnVulture:
				main.gameAudio.PlaySound( (SoundFX)Random.Range( (int)SoundFX.dnVultureHurt1, (int)SoundFX.dnVultureHurt3) );
				break;
			case BaddieType.dnDusty:
				main.gameAudio.PlaySound( SoundFX.dnDustyHurt );
				break;
				
			case BaddieType.iceSnowman:
				main.gameAudio.PlaySound( SoundFX.iceSnowmanHurt );
				break;
			case BaddieType.iceSnowmanBig:
				main.gameAudio.PlaySound( SoundFX.iceSnowmanHurt );
				break;
			case BaddieType.iceFox:
				main.gameAudio.PlaySound( SoundFX.iceFoxHurt );
				break;
			case BaddieType.icePenguin:
				main.gameAudio.PlaySound( SoundFX.icePenguinHurt );
				break;
			case BaddieType.iceAbominable:
				main.gameAudio.PlaySound( SoundFX.iceYettiHurt );
				break;

			case BaddieType.rvPebbles:
				main.gameAudio.PlaySound( SoundFX.rvPebblesHurt );
				break;
			case BaddieType.rvCyclops:
				main.gameAudio.PlaySound( SoundFX.rvCyclopsHurt );
				break;
			case BaddieType.rvCyclopsBig:
				main.gameAudio.PlaySound( SoundFX.rvCyclopsHurt );
				break;
			case BaddieType.rvBatty:
				main.gameAudio.PlaySound(SoundFX.rvBatHurt);
				break;
			case BaddieType.rvRocky:
				main.gameAudio.PlaySound(SoundFX.rvRockyHurt);
				break;

			case BaddieType.lvDevilBat:
				main.gameAudio.PlaySound(SoundFX.lvBatHurt);
				break;
			case BaddieType.lvDevil:
				main.gameAudio.PlaySound(SoundFX.lvDevilHurt);
				break;
			case BaddieType.lvLich:
				main.gameAudio.PlaySound(SoundFX.lvLichHurt);
				break;
			case BaddieType.lvLichBig:
				main.gameAudio.PlaySound(SoundFX.lvLichHurt);
				break;
			case BaddieType.lvDevilPig:
				main.gameAudio.PlaySound(SoundFX.lvPigHurt);
				break;
		}
	}
	
	//
	//	play sound effects for baddies
	//
	private void PlayShieldHit()
	{
		switch (this.baddieType)
		{
			case BaddieType.dnDusty:
				main.gameAudio.PlaySound( SoundFX.dnDustyAttack );
				break;

			case BaddieType.iceAbominable:
				main.gameAudio.PlaySound( SoundFX.iceYettiBreak );
				break;

			case BaddieType.rvRocky:
				main.gameAudio.PlaySound(SoundFX.rvRockyBreak);
				break;

			case BaddieType.lvDevilPig:				
				main.gameAudio.PlaySound(SoundFX.lvPigBreak);
				break;

			default:
				main.gameAudio.PlaySound(SoundFX.shieldHit);
				break;
		}
	}	

	//
	//	computes the collision to return to the ShootArrow
	//
	public Vector3 DetectCollision(Vector2 xy, float velX, float velY, float grav, int iSteps, ArrowShot arrow)
	{	
		gotfeedback = false;
		gotairtime = false;
		gotbullseye = false;
		gotlucky = false;
		gotrunning = false;

		// The caller sets the step count, which overrides the default of 8.
		iDetectSteps = iSteps;
		
		// get the sprite box
		spriteBoxLX = soBaddie.trnMain.position.x - soBaddie.sprMain.width / 2f * soBaddie.trnMain.localScale.x;
		spriteBoxBY = soBaddie.trnMain.position.y - soBaddie.sprMain.height / 2f * soBaddie.trnMain.localScale.y;

		spriteRect = new Rect(spriteBoxLX, spriteBoxBY, soBaddie.sprMain.width * soBaddie.trnMain.localScale.x , soBaddie.sprMain.height * soBaddie.trnMain.localScale.y );
		if (attacking)
		{					
			texX = attackTexX;
			texY = attackTexY;
		}
		else
		{					
			texX = soBaddie.texX;
			texY = soBaddie.texY;
		}
					
		// if inside the sprite rectangle ... 
		if (spriteRect.Contains(xy))
		{							
			//		ok we confirmed we are in the sprite, so lets check the alpha values to see if we hit it
			tex = (Texture2D)soBaddie.sprMain.manager.material.GetTexture("_MainTex");			
			// The inverse scale turns screen distances back into texels, so scaled-down baddies
			// still sample the right pixel.
			rScale = new Vector2( 1 / soBaddie.trnMain.localScale.x, 1 / soBaddie.trnMain.localScale.y);
			
			// uv coords where we collided..
			uvCollisionX = 0f;
			uvCollisionY = 0f;
			uvCollisionYMin = 0f;

			//	get uvCollision from where we hit the sprite
			if (xy.x < soBaddie.trnMain.position.x)
				uvCollisionX = (soBaddie.sprMain.width / 2) - Mathf.Abs( soBaddie.trnMain.position.x - xy.x) * rScale.x  +  ( (currentWalkFrame-1) * soBaddie.texWidth);
			if (xy.x > soBaddie.trnMain.position.x)
				uvCollisionX = (soBaddie.sprMain.width / 2) + Mathf.Abs( soBaddie.trnMain.position.x - xy.x) * rScale.x  +  ( (currentWalkFrame-1) * soBaddie.texWidth);
			if (xy.y < soBaddie.trnMain.position.y)
				uvCollisionY = (soBaddie.sprMain.height / 2) + Mathf.Abs( soBaddie.trnMain.position.y - xy.y) * rScale.y;
			if (xy.y > soBaddie.trnMain.position.y)
				uvCollisionY = (soBaddie.sprMain.height / 2) - Mathf.Abs( soBaddie.trnMain.position.y - xy.y) * rScale.y;
						
			//	texX = which row of our attack texture		
			uvCollisionX = uvCollisionX + texX;
			
			//texY = where in our sprite we are from the Top
			if (boss)
				uvCollisionY = tex.height - uvCollisionY - texY;
			else
				uvCollisionY = tex.height - uvCollisionY - texY - soBaddie.texHeight;
			
			// Lower bound for the stepping loop: half a sprite height below the entry point.
			uvCollisionYMin = uvCollisionY - soBaddie.sprMain.height / 2f;
							
			//	this is the actual detection loop
			for (i=0;i<iDetectSteps;i++)
			{					
				donehit = false;		// one arrow can only hit one area on the baddie sprite
				gotbreak = false;
				gotshield = false;
		
				getcol = tex.GetPixel((int)uvCollisionX, (int)uvCollisionY);
				
				//	did we hit a vulnerable part that has alpha?
				if (getcol.a != 0f || debugSetPixel)
				{							
					rgbcol.SetColorFloat(getcol.r, getcol.g, getcol.b, getcol.a);
					
					//	Break first since they can hit other colors also
					for (ci = 0; ci < breakColors.Count; ci++)
					{
						rgbclr = (RGBColor)breakColors[ci];
						if ( rgbclr.IsEqualTo(rgbcol))
						{							
							PlayShieldHit();							
							gotbreak = true;
							setcol = Color.green;
							donehit = true;
							break;
						}					
					}
					
					//	BullsEye
					if (!donehit)
					{
						for (ci = 0; ci < bullseyeColors.Count; ci++)
						{						
							rgbclr = (RGBColor)bullseyeColors[ci];
							if ( rgbclr.IsEqualTo(rgbcol))
							{							
								PlayHit();
								gotbullseye = true;
								main.gameLevel.bullseyes++;
								setcol = Color.white;
								donehit = true;							
								break;
							}					
						}
					}
					
					//	Lucky
					if (!donehit)
					{
						for (ci = 0; ci < luckyColors.Count; ci++)
						{
							rgbclr = (RGBColor)luckyColors[ci];
							if ( rgbclr.IsEqualTo(rgbcol))
							{							
								PlayHit();
								gotlucky = true;
								setcol = Color.white;
								donehit = true;
								break;
							}					
						}
					}

					//	Hit
					if (!donehit)
					{
						for (ci = 0; ci < hitColors.Count; ci++)
						{
							rgbclr = (RGBColor)hitColors[ci];
							if ( rgbclr.IsEqualTo(rgbcol))
							{							
								PlayHit();
								setcol = Color.white;
								donehit = true;
								break;
							}					
						}
					}
					//
					//	didnt hit any colors? still hit but gold background 
					//
					if (!donehit)
						setcol = Color.yellow;
					
					//	debug, sets a pixel in the sprite to a color where we hit
					if (debugSetPixel)
					{
						tex.SetPixel( (int)uvCollisionX, (int)uvCollisionY, setcol);
						tex.Apply(false);
					}

					//	if we collided on a part of the baddie...					
					if (donehit)
					{		
						//	if we were in the air more than a second..
						if (main.time - arrowShot.airTime > 1 && !gotbreak)
							gotairtime = true;

						// if we are going fast and this baddie is moving kill the run bonus 
						if (walkSpeed >= 60 && !bStopWalking)
						{
							if (soBaddie.trnMain.position.x > 300 && !flying && !boss && isFrozen == 0)
								gotrunning = true;
						}

						if (gotairtime || gotbullseye || gotlucky || gotrunning)
							gotfeedback = true;
			
						// Only the first true branch of this chain runs, so each hit shows at most
						// one feedback and one combo change.
						if (gotbreak && !boss && !arrow.pandamania)				// hit/blocked
						{
							// Below 25 fps the popup is skipped, but combo and counters are still
							// updated.
							if (main.currentFPS > 25f)
								main.gameLevel.gameFeedback.ShowFeedback(FeedbackType.blocked, soBaddie.trnMain.position);
							main.gameLevel.combo = main.gameLevel.combo - 5;

							main.gameLevel.totalshieldhits++;
						}
						else if (gotairtime && !arrow.pandamania)				// airtime
						{
							if (main.currentFPS > 25f)
								main.gameLevel.gameFeedback.ShowFeedback(FeedbackType.airtime, soBaddie.trnMain.position);
							main.gameLevel.combo = main.gameLevel.combo + 9;

							main.gameLevel.totalairtimes++;
						}
						else if (gotbullseye && !arrow.pandamania)				// bullseye
						{
							if (main.currentFPS > 25f)
								main.gameLevel.gameFeedback.ShowFeedback(FeedbackType.bullseye, soBaddie.trnMain.position);
							main.gameLevel.combo = main.gameLevel.combo + 4;

							main.gameLevel.totalbullseye++;

							// Three bullseyes in a row pay 30 gold. At five they pay 150 and the
							// streak resets to 0.
							if (main.gameLevel.bullseyes == 3)
							{
								main.gameLevel.gold += 30;
								main.gameLevel.GoldUpdate();
								if (main.currentFPS > 25f)
								{
									main.gameLevel.goldbonuses.Add(FeedbackType.bullsx3);
									if (!main.gameLevel.goldbonusonscreen)
									{
										// Bonuses wait in goldbonuses, and only one shows at a
										// time. The first one is shown and removed only when none
										// is on screen.
										if (main.gameLevel.goldbonuses.Count > 0)
										{
											main.gameLevel.goldbonusonscreen = true;
											main.gameLevel.gameFeedback.ShowFeedback((FeedbackType)main.gameLevel.goldbonuses[0], new Vector2(0,0));
											main.gameLevel.goldbonuses.Remove(main.gameLevel.goldbonuses[0]);
										}
									}
								}
							}

							if (main.gameLevel.bullseyes == 5)
							{
								main.gameLevel.gold += 150;
								main.gameLevel.GoldUpdate();
								if (main.currentFPS > 25f)
								{
									main.gameLevel.goldbonuses.Add(FeedbackType.bullsx5);
									if (!main.gameLevel.goldbonusonscreen)
									{
										if (main.gameLevel.goldbonuses.Count > 0)
										{
											main.gameLevel.goldbonusonscreen = true;
											main.gameLevel.gameFeedback.ShowFeedback((FeedbackType)main.gameLevel.goldbonuses[0], new Vector2(0,0));
											main.gameLevel.goldbonuses.Remove(main.gameLevel.goldbonuses[0]);
										}
									}
								}
								main.gameLevel.bullseyes = 0;
							}
						}
						else if (gotrunning && !arrow.pandamania)
						{							
							if (main.currentFPS > 25f)
								main.gameLevel.gameFeedback.ShowFeedback(FeedbackType.running, soBaddie.trnMain.position);
							main.gameLevel.combo += 1;
							main.gameLevel.totalrunning++;
						}
						else if (gotlucky && !arrow.pandamania)					// lucky
						{	
							if (main.currentFPS > 25f)
								main.gameLevel.gameFeedback.ShowFeedback(FeedbackType.lucky, soBaddie.trnMain.position);
						}

						// reset bullseye bonus count to 0
						if (!gotbullseye)
							main.gameLevel.bullseyes = 0;

						main.gameLevel.UpdateCombo();
						
						//	did we hit ? send that back to ShootArrow ***ALWAYS***
						newxy.z = 0;
						if (gotbreak)
							newxy.z = 666;
						if (gotshield)
							newxy.z = 777;

						//	fix to keep arrow after the impact, ugly really
						if (!boss)
							uvCollisionY += soBaddie.texHeight;

						//	calc collision point - call DamageArrow with all this
						// subtract our arrow x and y texel - then scale back to a uv value 
						uvCollisionX -= texX;

						// Centre of the current frame in texture space. Distances from it are
						// scaled back to world units around the sprite position.
						uvFrameCenter.x =((this.currentWalkFrame -1) * soBaddie.texWidth) + (soBaddie.sprMain.width / 2);
						uvFrameCenter.y = tex.height - texY - soBaddie.sprMain.height / 2;
						dist.x = Mathf.Abs(uvCollisionX - uvFrameCenter.x);
						dist.y = Mathf.Abs(uvCollisionY - uvFrameCenter.y);
						
						if (uvCollisionX < uvFrameCenter.x)
							newxy.x = soBaddie.trnMain.position.x - (dist.x * soBaddie.trnMain.localScale.x);
						if (uvCollisionX > uvFrameCenter.x)
							newxy.x = soBaddie.trnMain.position.x + (dist.x * soBaddie.trnMain.localScale.x);
						
						if (uvCollisionY < uvFrameCenter.y)
							newxy.y = soBaddie.trnMain.position.y - (dist.y * soBaddie.trnMain.localScale.y);
						if (uvCollisionY > uvFrameCenter.y)
							newxy.y = soBaddie.trnMain.position.y + (dist.y * soBaddie.trnMain.localScale.y);
						
						return newxy;					
					}
				}
						
				//	update uVCollisionY & X for the next step
				uvCollisionX += velX/ iDetectSteps;
				// Texture rows count up from the bottom, so moving down the sprite lowers uv Y.
				// Each step advances by 1/iDetectSteps of the velocity, with that share of gravity
				// pulling the path down.
				uvCollisionY -= velY / iDetectSteps - grav / iDetectSteps;
				
				// if its into the next attack or below the baddei, stop stepping :)
				//		this is not a iDetectSteps bug, only about 10% of arrows stop early
				if (uvCollisionX > (currentWalkFrame)* soBaddie.texWidth + texX  || uvCollisionY < uvCollisionYMin)
					break;
			}
		}			
		
		// x = 0 marks a miss. Only x is cleared, so y and z may hold values from an earlier call.
		newxy.x = 0;
		return newxy;		
	}

	//
	//		Deal HP Damage to the baddie
	//	
	public void TakeDamage(int arrowDmg)
	{
		this.hitpoints -= arrowDmg;

		// Bosses show damage on the HP bar instead of tinting.
		if (!boss)
			SetBaddieColor();
		else
			UpdateBossHPBar();	// changing colors wont work on all baddie sprites

		if (hitpoints <= 0)
			DeathRotateAndShrink();
	}

	//
	//		Apply damage to the baddie if it hit the baddie ... 
	//
	public void Hit(int arrowDmg, ArrowShot asArrow)
	{
		SpriteObject soArrow;
		soArrow = asArrow.soArrow;

		bool bAlreadyOn = false;
		// Elemental arrows get arrowdead 1000. The hit extends the effect instead of replacing it.
		switch (asArrow.arrowType)
		{
			case ArrowType.fire:
				asArrow.arrowdead = 1000;
				if (onFire > 0)
					bAlreadyOn = true;				
				onFire = onFire + main.gameLevel.GetDPSTotalDuration(ArrowType.fire, main.gameLevel.fireLevel );
				break;
			case ArrowType.frost:
				asArrow.arrowdead = 1000;
				if (isFrozen > 0)
					bAlreadyOn = true;
				isFrozen = isFrozen + main.gameLevel.GetDPSTotalDuration(ArrowType.frost, main.gameLevel.frostLevel );
				// Bosses get a fixed 0.5 s freeze, one DOT tick, whatever the stack.
				if (boss)	// bosses slo down 
					isFrozen = 0.5f;			
				break;
			case ArrowType.lightning:
				asArrow.arrowdead = 1000;
				// Lightning stores the remaining hits. OverlayRemove uses one per overlay cycle.
				isLightning = isLightning + main.gameLevel.GetArrowNumberHits(ArrowType.lightning, main.gameLevel.lightningLevel);					
				break;
		}
		
		//
		// if we are already on, remove the overlay (we will add it back later
		//
		if (bAlreadyOn)
		{		
			for (int ai=0;ai< arrowOverlays.Count;ai++)
			{
				ArrowOverlay ao = (ArrowOverlay)arrowOverlays[ai];
				if (ao.arrowType == asArrow.arrowType)
				{
					arrowOverlays.Remove(ao);
					ao.Destroy();
					break;
				}
			}
		}

		if (asArrow.arrowType == ArrowType.frost && boss)
			SetBossIceColor();
		
		//
		// create an arrowOverlay (adds it to arrowOverlays)
		//
		OverlayCreate(asArrow.arrowType);
		
		//
		//	so the arrow moves with the baddei
		//
		if (!asArrow.charged)
			soArrow.trnMain.parent = soBaddie.trnMain;
			
		arrowsInMe.Add (asArrow);	
		
		//
		//	knock back
		//
		KnockBack();
		
		// take damage
		TakeDamage(arrowDmg);
	}

	//
	// 	Rotate and shrink, destroy the baddei, award gold etc.
	//
	private void DeathRotateAndShrink()
	{
		// When a boss dies it kills every baddie in baddieList, itself included. This guard stops
		// the second call.
		if (dead)	// probably not needed
			return;

		dead = true;
		int gld = main.gameLevel.BaddieDeath(this);
		main.StartCoroutine( DeathRotateAndShrinkCR(gld));
	}
	private IEnumerator DeathRotateAndShrinkCR(int gld)
	{
		isFrozen = 0;
		onFire = 0;
		isLightning = 0;
		OverlayRemove();

		Vector3 vxy = soBaddie.trnMain.position;

		//	kill all baddies on an boss level
		if (main.gameLevel.bossLevel && boss)
		{
			// Clearing the queue stops any further spawns after the boss dies.
			main.gameLevel.baddieQueue.Clear();
			for (int i = 0; i < main.baddieList.Count; i++)
			{
				Baddie b = (Baddie)main.baddieList[i];
				b.hitpoints = 0;
				b.DeathRotateAndShrink();
			}
		}

		//
		//	SMALL BADDY KILL
		//
		for (int i = 0; i < 100; i++)
		{
			// Another path marked this baddie for removal, so the animation stops.
			if (bRemove)
				break;

			if (soBaddie == null)
			{
				Debug.Log("OOPS, shouldnt happen, but soBaddie == null)");
				break;
			}
			soBaddie.trnMain.Rotate(new Vector3(0, 0, -20));							
			// Each step rotates 20 degrees and shrinks scale by 0.03. From scale 1 that takes
			// about 34 steps of 0.015 s.
			if (soBaddie.trnMain.localScale.x > 0f)		
				soBaddie.trnMain.localScale = new Vector3( (soBaddie.trnMain.localScale.x - .03f), (soBaddie.trnMain.localScale.y - .03f), (soBaddie.trnMain.localScale.z - .03f) );
			else
				break;
		
			soBaddie.sprMain.Transform();
			UpdateAttachedArrows();
			
			yield return new WaitForSeconds(.015f);
		}
		
		//
		//	GOLD ralated
		//
		main.gameLevel.gfDamage = new GameFeedback();
		main.gameLevel.gfDamage.Init(main);
		
		if (!main.gameLevel.levelEnd)
			main.gameLevel.gfDamage.ShowGold(gld,vxy);

		// remove 
		bRemove = true;
		main.gameLevel.CheckEndNear();
	}
	
	//
	//		knock back (after we got hit)
	//
	private void KnockBack()
	{
		// Frozen baddies are not knocked back.
		if (isFrozen > 0)
			return;
		
		if (boss)
			main.StartCoroutine(BossFlashRedCR());
		else
		{						
			// no knockback off the right side of the screen
			float xPos = soBaddie.trnMain.position.x;
			// No knockback right of the screen edge. Otherwise it pushes 10 px, clamped to the
			// edge.
			if (xPos > main.screenWidth -1)
				return;
			xPos += 10f;
			if (xPos > main.screenWidth - 1)
				xPos = main.screenWidth - 1;
			if (flying)
				soBaddie.MoveXInt(xPos);
			else
				soBaddie.MoveXYInt(xPos, GetGroundHeight((int)xPos, soBaddie));
			
			if (bStopWalking)
			{	//	dusty/knight/cyclops attack when "stop walking" so no walking anim after taking damage
				// A stopped baddie pushed right of x 60 starts walking again.
				if (soBaddie.trnMain.position.x > 60)
					bStopWalking = false;
			}
		}
	}
	IEnumerator BossFlashRedCR()
	{
		Color clr = new Color();
		clr = soBaddie.sprMain.color;
		clr.r = 1;
		clr.g = 0.3f;
		clr.b = 0.3f;
		soBaddie.sprMain.SetColor(clr);
		// The boss flashes red for 0.15 s, then returns to white.
		yield return new WaitForSeconds(0.15f);
		clr.r = 1;
		clr.g = 1;
		clr.b = 1;	
		soBaddie.sprMain.SetColor(clr);
	}
	
	//
	//		tint the baddie red as it loses hitpoints
	//
	private void SetBaddieColor()
	{
		if (debugSetPixel)
			return;

		// Green and blue scale with remaining HP. Example: 15 of 30 HP gives g = 0.5 * maxgreen,
		// so the sprite reddens.
		float per = ((float)hitpoints) / ((float)maxhitpoints);
		Color clr = soBaddie.sprMain.color;
		clr.r = maxred;
		clr.g = per * maxgreen;
		clr.b = per * maxblue;
		soBaddie.sprMain.SetColor(clr);
	}
	private void SetBossIceColor()
	{
		if (debugSetPixel)
			return;
		Color clr = soBaddie.sprMain.color;
		clr.r = .4f;
		clr.g = .4f;
		clr.b = 1;
		soBaddie.sprMain.SetColor(clr);
	}	
	
	//
	//		for moving the baddei across the screen, and animating the sprite, what happends when the attacking stuff, etc.
	//
	public void Update()
	{		
		// Dead baddies are left alone while their death coroutine runs.
		if (dead || this.bRemove)
			return;
		
		// when do we need to attack next
		if (hasAttack && !attacking && main.time > nextAttack )
		{						
			// These bosses start attacks from their own walk routines, not from the timer.
			switch (this.baddieType)
			{
			case BaddieType.mtnRider:            
                break;
                
            case BaddieType.dnDusty:            
                break;

			case BaddieType.iceAbominable:
				bStopWalking = true;
				Attack();
				break;
                
			case BaddieType.rvRocky:

				break;

			case BaddieType.lvDevilPig:
				break;

			default:
				Attack();
				break;
			}
		}

		//
		//	deal dot damage
		//
		if ( main.time > nextDotUpdate)
		{
			// (100 / dotFPS) / 100 is 1 / dotFPS. With dotFPS 2 the tick is 0.5 s, which matches
			// the 0.5 subtracted per tick in DOTApply, so onFire and isFrozen are in seconds.
			nextDotUpdate = main.time + ( (100 / dotFPS) / 100 );
			DOTApply();
		}
		
		bool bUpdateAttachedArrows = false;
		
		//
		// set it where his legs "touch" the ground
		//
		if (main.time > nextWalk)
		{
			bUpdateAttachedArrows = true;
			// The walk tick is 1 / walkFPS. At 20 it is 0.05 s, and each tick moves walkSpeed /
			// walkFPS px, so walkSpeed is pixels per second.
			nextWalk = main.time + ((100 / walkFPS)/ 100 );
			switch (this.baddieType)
			{
                case BaddieType.mtnRider:
                    WalkMtnRider();
                    break;
                case BaddieType.dnDusty:
                    WalkDnDusty();
                    break;
				case BaddieType.iceAbominable:
                    WalkIceAbominable();
                    break;
                case BaddieType.rvRocky:
                    WalkRvRocky();
                    break;
                case BaddieType.lvDevilPig:
                    WalkLvDevilPig();
                    break;
				case BaddieType.lvSpikeShield:
					break;
                default:
                    Walk();
                    break;
			}
		}
		
		//
		// if its time animate the walk
		//
		if (main.time > nextAnimate)
		{
			bUpdateAttachedArrows = true;
			nextAnimate = main.time + this.animateSpeed;
			AnimateWalk();
		}
		
		//
		//	attach arrows to baddie
		//
		if (bUpdateAttachedArrows)
			UpdateAttachedArrows();

		// Overlays animate and clean up every frame, independent of the walk and DOT timers.
		OverlayAnimate();
		OverlayRemove();
	}

	//
	// attach attacked arrows to the baddil spriteObject
	//
	private void UpdateAttachedArrows()
	{
		bool bFound;

		//
		//	if the arrow is being removed, remove it from the arrrowsInMe array
		//
		while (true)
		{
			bFound = false;		
			for (int ai=0;ai< arrowsInMe.Count;ai++)
			{
				arrowShot = (ArrowShot)arrowsInMe[ai];
				if (arrowShot.bRemove)
				{
					arrowsInMe.Remove(arrowShot);
					bFound = true;
					break;
				}
			}
	
			if (!bFound)
				break;
		}

		//
		//	rotate the arrows to fit with the baddie
		//
		for (int ai=0;ai< arrowsInMe.Count;ai++)
		{
			asArrow = (ArrowShot)arrowsInMe[ai];
			
			if (asArrow.bRemove)
				continue;

			asArrow.soArrow.sprMain.Transform();			
		}
	
	}

	//
	//	$$$ Walk All (for baddies not called by Walk()
	//
	private void WalkAll()
	{
		if (dead || attacking || bStopWalking)
			return;

		// terrainHeights has screenWidth entries. Positions past the right edge reuse the last
		// column.
		if (soBaddie.trnMain.position.x > main.screenWidth - 1)
			terrainYPos = main.terrainHeights[main.screenWidth - 1];
		else
			terrainYPos = main.terrainHeights[(int)soBaddie.trnMain.position.x];

		// The sprite centre sits half a scaled height above the terrain, minus 2 px so the feet
		// overlap the ground. Example: terrain 100, height 64, scale 1 gives 130.
		groundYPos = terrainYPos + (soBaddie.sprMain.height / 2 * soBaddie.trnMain.localScale.x) - 2;
	}

	//
	// called after the xPos is set, does the actual work making the baddie "walk" to the tower
	//
	private void Walk()
	{
		int iAdd = 0;

		if (dead || attacking || bStopWalking)
			return;

		if (soBaddie.trnMain.position.x + iAdd > main.screenWidth - 1)
			terrainYPos = main.terrainHeights[main.screenWidth - 1];
		else
			terrainYPos = main.terrainHeights[(int)soBaddie.trnMain.position.x + iAdd];
		groundYPos = terrainYPos + (soBaddie.sprMain.height / 2 * soBaddie.trnMain.localScale.x) - 2;
		
		//
	    //	GND WALKING BADDIES 
		//	use terrian to move up and down, if not flying 
		//
		if (!flying)
		{			
			//  stop at the wheel				
			if (soBaddie.trnMain.position.x < main.gameLevel.towerRightX + Random.Range(1, 10) )
			{
				bStopWalking = true;
				return;
			}

			// A hopping baddie moves only horizontally, at 3x speed. HopCR drives Y meanwhile.
			if (isFrozen == 0 && !bHopping)
				soBaddie.MoveXYInt((soBaddie.trnMain.position.x + -(walkSpeed / walkFPS)), groundYPos);				
            if (isFrozen == 0 && bHopping)
                soBaddie.MoveXInt((soBaddie.trnMain.position.x + -((walkSpeed * 3) / walkFPS)));
		}
		
		//
		//	FLYING BADDIES				

		//	while frozing we dont follow the terrain
		else if (isFrozen > 0)
		{
			// A frozen flyer falls 20 px per walk tick and drifts right until it reaches ground
			// height.
			yPos = soBaddie.trnMain.localPosition.y - 20;
			yPos = Mathf.Max(yPos, groundYPos);

			//	flying, but on the ground	
			if (yPos != groundYPos)			
				soBaddie.MoveXYInt((soBaddie.trnMain.position.x + ((walkSpeed/ walkFPS) * 3)), yPos);
			else
				soBaddie.MoveXYInt(soBaddie.trnMain.position.x, yPos);

			// keep the frost overlay in the correct spot
			for (int ai=0;ai < arrowOverlays.Count;ai++)
			{
				ArrowOverlay ao = (ArrowOverlay)arrowOverlays[ai];
				if (ao.arrowType == ArrowType.frost)				
					ao.so.sprMain.Transform();
			}
		}
		else		//	flying, walking
		{
			if (flyingUP)
				yPos = soBaddie.trnMain.localPosition.y + 1;
			else
				yPos = soBaddie.trnMain.localPosition.y - 1;
			
			yPos = Mathf.Max(yPos, groundYPos);				
			if (yPos <= groundYPos)
				flyingUP = true;			
			
			if (flyingReverse)
			{
				// The double minus moves the flyer right, away from the tower, until it passes the
				// right edge.
				soBaddie.MoveXYInt(soBaddie.trnMain.position.x - - (walkSpeed / walkFPS), yPos);
				if (soBaddie.trnMain.position.x > main.screenWidth)
					flyingReverse = false;					
			}
			else
			{
				soBaddie.MoveXYInt(soBaddie.trnMain.position.x + - (walkSpeed / walkFPS), yPos);				
				// Flyers turn back near the tower instead of stopping.
				if (soBaddie.trnMain.position.x < main.gameLevel.towerRightX  + Random.Range(1, 10))		// less fast flyers
					flyingReverse = true;
			}
			// After the first land there is a 1 in 50 chance per tick to flip direction.
			if (this.flying && Random.Range(0,50) == 0 && (int)main.gameLevel.gameLand > 1)	// not on the first land				
				flyingReverse = !flyingReverse;
			
			if (this.flying && Random.Range(0,50) == 0 && (int)main.gameLevel.gameLand > 1)	// not on the first land				
				flyingUP = !flyingUP;
				
			// Bounds the bobbing between flyingMinY and flyingMaxY.
			if (soBaddie.trnMain.localPosition.y >= flyingMaxY)
				flyingUP = false;			
			if (soBaddie.trnMain.localPosition.y <= flyingMinY)
				flyingUP = true;
		}
		// Pebbles hops with a 1 in 25 chance per tick, only right of x 150 and not mid-hop.
		if (this.baddieType == BaddieType.rvPebbles && Random.Range(0,25) ==0 )
		{
			if (soBaddie.trnMain.position.x > 150 && !bHopping)
				main.StartCoroutine(HopCR(groundYPos));
		}
	}

	//
	//	hop around like a bunny
	private IEnumerator HopCR(float gnd)
	{
		bHopping = true;
		int y = Random.Range(1, 6);
		// Steps 0 to 9 rise by y px each. After that it falls y px per step until within 3 px of
		// the ground.
		for (int i=0;i<20;i++)
		{
			if (i<10)
			{
				if (soBaddie != null)
					soBaddie.MoveYInt(groundYPos + i * y);
				yield return new WaitForSeconds(.015f);
			}
			else
			{
				if (soBaddie != null && soBaddie.trnMain.position.y - 3 > groundYPos)
				{
					if (soBaddie != null)
						soBaddie.MoveYInt(soBaddie.trnMain.position.y - y);
					yield return new WaitForSeconds(.015f);
				}
				else
				{					
					break;
				}
			}
		}
		// bHopping gates both the horizontal mode in Walk and new hops.
		bHopping = false;
	}

	//
	//	custom mountain rider walk
	//
	private void WalkMtnRider()
	{
		UpdateBossHPBar();

		if (isFrozen == 0 && walkSpeed > 0)
		{
			xPos = soBaddie.trnMain.position.x + -(walkSpeed / walkFPS);
			soBaddie.MoveXYInt((int)xPos, GetGroundHeight((int)xPos, soBaddie));
		}

		// Range 1 to 59. Between x 225 and 375 there is a 1 in 59 chance to charge each tick;
		// below 225 the charge is certain.
		int rnd = Random.Range(1,60);
		if (!attacking)
		{
			if (soBaddie.trnMain.position.x < 375)
			{
				if (soBaddie.trnMain.position.x < 225 || rnd == 1)
				{					
					main.gameAudio.PlaySound( SoundFX.gallop );
					attacking = true;
					walkSpeed = 180;
				}
			}
		}
		if (attacking)
		{
			// Setting walkSpeed to 0 makes the tower hit land only once per charge.
			if (soBaddie.trnMain.position.x < 125 && walkSpeed > 0)
			{
				main.gameAudio.PlaySound(SoundFX.towerAxeHit);
				main.gameLevel.TowerDamage(baddieType);
				walkSpeed = 0;
				main.StartCoroutine( MtnRiderRecoilCR() );		// this look prettier				
			}
		}
	}
	private IEnumerator MtnRiderRecoilCR()
	{
		// up starts at 16 and drops by 1 per step, giving an arc that is clipped at the ground.
		int up = 16;			// for jumping up and down
		int rot = 0;			// rotate while knocking back			
		for (int i=0;i<36;i++)
		{
			if( soBaddie == null)
				yield break;

			up--;

			// this is all we use to move/adjust him
			WalkAll();		// adjust for terrain			
			if (soBaddie.trnMain.position.y + up < GetGroundHeight((int)soBaddie.trnMain.position.x, soBaddie))		// the bump 
				up = 0;

			soBaddie.MoveXYInt(soBaddie.trnMain.position.x + 9, soBaddie.trnMain.position.y + up);			
			rot = rot - 10;
			soBaddie.Rotate(rot);

			yield return new WaitForSeconds(.015f);
		}
		// Restores the rider's speed and lets it charge again.
		walkSpeed = 20;
		attacking = false;
	}

	//
	//	custom dusty walk
	//
	private void WalkDnDusty()
	{		
		UpdateBossHPBar();

		if (isFrozen == 0)
		{
			xPos = soBaddie.trnMain.position.x + -(walkSpeed / walkFPS);
			soBaddie.MoveXYInt((int)xPos, GetGroundHeight((int)xPos, soBaddie));			
		}

		//	back and forth across the screen
		int rnd = Random.Range(1, 50);
		// Dusty patrols between x 225 and 425, reversing at either edge.
		if ((soBaddie.trnMain.position.x < 225  && walkSpeed > 0) || (soBaddie.trnMain.position.x > 425 && walkSpeed < 0))
			walkSpeed = -walkSpeed;
		else if (rnd == 1 || attacking)
		{
			if (soBaddie.trnMain.position.x < 420)
			{								
				walkSpeed = -walkSpeed;
			}
		}

		// sometimes attack
		rnd = Random.Range(1,45);
		// About a 1 in 44 chance per tick to fling a spawned baddie, when unfrozen and left of
		// 420.
		if (rnd == 1 && !attacking)
		{
			if (soBaddie.trnMain.position.x < 420 && isFrozen ==0)
			{
				attacking = true;
				main.StartCoroutine(DnDustySpawnBaddieCR());
			}
		}
	}

	//
	//	fling this baddie through the air
	//
	public IEnumerator flingCR()
	{		
		// bStopWalking halts Walk during the fling. bFling blocks Attack.
		bStopWalking = true;
		bFling = true;
		int up = 16;			// for jumping up and down
		int iTotalRotation = 0;		// rotate while knocking back
			
		int iRand = Random.Range(-3, 3);
		int iRotPer = -20;

		for (int i=0;i<100;i++)
		{
			if (soBaddie == null)
			{					
				attacking = false;
				break;
			}
		
			up--;

			// this is all we use to move/adjust him
			float iTPos = 0f;
			if (soBaddie.trnMain.position.x > main.screenWidth - 1)
				iTPos = main.terrainHeights[main.screenWidth - 1];
			else
				iTPos = main.terrainHeights[(int)soBaddie.trnMain.position.x];

			iTPos = iTPos + (soBaddie.sprMain.height / 2 * soBaddie.trnMain.localScale.x) - 2;

			// Flying types catch the air at the top of the arc (up reaches -2) and resume normal
			// movement.
			if(up == -2)
			{
				if (baddieType == BaddieType.dnVulture || baddieType == BaddieType.rvBatty || baddieType == BaddieType.lvDevilBat)
				{
					up = 0;
					bStopWalking = false;
				}
			}
			if (soBaddie.trnMain.position.y + up < iTPos)			// the bump 
			{				
				up = 0;
				bStopWalking = false;
			}
			else
			{
				// stop fling when they go of screen
				if (soBaddie.trnMain.position.x + iRand < 125)
					iRand = 0;
				soBaddie.MoveXYInt(soBaddie.trnMain.position.x + iRand, soBaddie.trnMain.position.y + up);
			}

			// Rotation grows by 20 degrees per step and stops growing after -740.
			if (iTotalRotation > -740)
			{
				soBaddie.Rotate(iTotalRotation);
				iTotalRotation += iRotPer;
			}

			// Fast devices use the longer wait between steps.
			if( main.bFastDevice)
				yield return new WaitForSeconds(.03f);
			else
				yield return new WaitForSeconds(.015f);
		}
		bStopWalking = false;
		bFling = false;
	}

	//
	//	dusty spawns a random desert baddie and flings it
	//
	private IEnumerator DnDustySpawnBaddieCR()
	{		
		main.gameAudio.PlaySound( SoundFX.dnDustyAttack );
		BaddieType bt = BaddieType.dnDusty;
		// The integer range gives 1 to 4, so every case picks a desert type.
		switch (Random.Range(1, 5))
		{
		case 1:
			bt = BaddieType.dnMummy;
			break;
		case 2:
			bt = BaddieType.dnVulture;
			break;
		case 3:
			bt = BaddieType.dnSandChick;
			break;
		case 4:
			bt = BaddieType.dnBigRed;
			break;
		}
		
		Baddie spawn = main.gameLevel.BaddiesAddSingle(bt);
		spawn.soBaddie.MoveXY(soBaddie.trnMain.position.x, soBaddie.trnMain.position.y);
		// The spawn stays still until it lands on the ground.
		spawn.bStopWalking = true;

		int up = 16;			// for jumping a BIT extra
		int iTotalRotation = 0;		// rotate while knocking back
		
		int iRand = Random.Range(-4, 7);
		int iRotPer = -20;
		
		for (int i = 0; i < 100; i++)
		{
			// Dusty may attack again partway through the spawn's flight.
			if (i == 70)
				attacking = false;
			if (spawn.soBaddie == null)
			{					
				attacking = false;
				break;
			}
			
			up--;
			
			// this is all we use to move/adjust him
			float iTPos = 0f;
			if (spawn.soBaddie.trnMain.position.x > main.screenWidth - 1)
				iTPos = main.terrainHeights[main.screenWidth - 1];
			else
				iTPos = main.terrainHeights[(int)spawn.soBaddie.trnMain.position.x];
			
			iTPos = iTPos + (spawn.soBaddie.sprMain.height / 2 * spawn.soBaddie.trnMain.localScale.x) - 2;
						
			// A vulture stops falling at the top of its arc.
			if (up == -2 && spawn.baddieType == BaddieType.dnVulture)
			{
				up = 0;
				spawn.bStopWalking = false;
			}
			if (spawn.soBaddie.trnMain.position.y + up < iTPos)			// the bump 
			{				
				up = 0;
				spawn.bStopWalking = false;
			}
			else
			{
				// stop fling when they go of screen
				if (spawn.soBaddie.trnMain.position.x + iRand < 125)
					iRand = 0;
				spawn.soBaddie.MoveXYInt(spawn.soBaddie.trnMain.position.x + iRand, spawn.soBaddie.trnMain.position.y + up);
			}
			
			if (iTotalRotation > -740)
			{
				spawn.soBaddie.Rotate(iTotalRotation);
				iTotalRotation += iRotPer;
			}
			
			if (main.bFastDevice)
				yield return new WaitForSeconds(.03f);
			else
				yield return new WaitForSeconds(.015f);
		}
		spawn.bStopWalking = false;

		while (isFrozen > 0)
			yield return new WaitForSeconds(.15f);
	}

	//
	//	custom Ice walk
	//
	private void WalkIceAbominable()
	{		
		UpdateBossHPBar();
		
		if (isFrozen == 0)
		{
			xPos = soBaddie.trnMain.position.x + -(walkSpeed / walkFPS);
			
			// The boss walks left only while neither attacking nor stopped.
			if (!attacking && !bStopWalking)
				soBaddie.MoveXYInt((int)xPos, GetGroundHeight((int)xPos, soBaddie));

			// come back
			if (bStopWalking && !attacking)
			{				
				// After an attack, the boss backs off 10 px per tick until it reaches a random
				// point between 420 and 474.
				soBaddie.MoveXYInt(soBaddie.trnMain.position.x+10, GetGroundHeight((int)(soBaddie.trnMain.position.x+10), soBaddie));
				if (soBaddie.trnMain.position.x >= Random.Range(420, 475))
					bStopWalking = false;
			}
			// Reaching x 180 starts the attack animation. Its end calls AttackIceAbominable.
			if (soBaddie.trnMain.position.x < 180)
			{
				bStopWalking = true;
				attacking = true;
			}
		}
		//	back and forth across the screen
		int rnd = Random.Range(1, 50);
		if (!attacking)
		{
			if (rnd == 1)
			{
				
			}
		}
	}

	//
	//	do the rocky rise each time we get two inside special flowers
	//
	private void WalkRvRocky()
	{
		UpdateBossHPBar();

		// spawn outta the ground
		int rnd = Random.Range(1, 50);
		if (rnd == 1)
		{
			if (bossState == BossState.inGround || bossState == BossState.done)
			{
				if (isFrozen == 0)
					main.StartCoroutine(rvRockyInOutGroundCR());
			}
		}
		if (bossState == BossState.rolling || bossState == BossState.done)
		{
			if (isFrozen == 0)
			{
				xPos = soBaddie.trnMain.position.x + -(walkSpeed / walkFPS);
				// Rocky rolls until x 200, then sinks back into the ground.
				if (soBaddie.trnMain.position.x > 200)
					soBaddie.MoveXYInt((int)xPos, GetGroundHeight((int)xPos, soBaddie));
				else
					main.StartCoroutine(rvRockyInOutGroundCR());
			}
		}
	}

	private IEnumerator rvRockyInOutGroundCR()
	{
		SpriteObject soDirt = new SpriteObject();
		soDirt.Init(main, smBaddies);
		// The dirt sprite is drawn on every call and faded out at the end.
		soDirt.CreateSprite("dirt", 146, 160, 877, 628, -200, -200, 10);
		
		if (bossState == BossState.inGround)
		{
			main.gameAudio.PlaySound(SoundFX.rvRockyEmerge);
			bossState = BossState.emergingGround;
			int iRandz = Random.Range(225, 475);
			soDirt.MoveXYInt(iRandz, GetGroundHeight(iRandz, soBaddie)-20);
			// The sprite starts with zero width and widens by 4 px per step up to 156, so the boss
			// appears to rise.
			soBaddie.ChangeUVMap(146, 0, 0, 627);
			soBaddie.MoveXYInt(iRandz, GetGroundHeight(iRandz, soBaddie)-5);
						
			for (int i = 0; i < 40; i++)
			{
				if (soBaddie == null)
					yield break;

				soBaddie.ChangeUVMap(146, i * 4, 0, 627);
				soBaddie.MoveXYInt(iRandz, GetGroundHeight(iRandz, soBaddie)-5);			
				yield return new WaitForSeconds(.015f);
			}
			
			bossState = BossState.rolling;
			attacking = true;
		}

		if (bossState == BossState.done)
		{
			main.gameAudio.PlaySound(SoundFX.rvRockyEmerge);
			bossState = BossState.emergingGround;
			soDirt.MoveXY(soBaddie.trnMain.position.x, GetGroundHeight((int)soBaddie.trnMain.position.x, soBaddie)-20);

			for (int i = 40; i > 0; i--)
			{
				if (soBaddie == null)
					yield break;
				soBaddie.ChangeUVMap(146, i * 4, 0, 627);
				soBaddie.MoveXYInt(soBaddie.trnMain.position.x, GetGroundHeight((int)soBaddie.trnMain.position.x, soBaddie)-5);
				yield return new WaitForSeconds(.015f);
			}
			if (soBaddie == null)
				yield break;

			// While underground the boss is parked off screen.
			soBaddie.MoveXYInt(-300, -300);
			soBaddie.ChangeUVMap(146,160, 0, 627);		// its an 800x800 tex so 2nd is 160
			
			bossState = BossState.inGround;
		}
		// fade dirt out
		for (int i = 0; i < 10; i++)
		{
			if (soDirt == null)
				yield break;
			Color clr = soDirt.sprMain.color;
			// Alpha goes from 1.0 down to 0.1 in ten steps, then the sprite is destroyed.
			clr.a = (100f - (i * 10f)) / 100f;
			soDirt.sprMain.SetColor(clr);
			yield return new WaitForSeconds(.01f);
		}
		soDirt.DestroySprite();
	}

	//
	//	have the rock roll at us
	private IEnumerator rvRockyRollBoulderCR()
	{		
		main.gameAudio.PlaySound( SoundFX.rvRockyAttack );
		bossState = BossState.rolling;
		SpriteObject soRock = new SpriteObject();
		soRock.Init(main, smBaddies);
		soRock.CreateSprite("Boulder", 53, 50, 590, 414, -200, -200, 0);
		soRock.MoveXY(soBaddie.trnMain.position.x - 50, GetGroundHeight((int)soBaddie.trnMain.position.x - 50, soBaddie)-80);
		soRock.zorder = 100000;
		soRock.sprMain.SetDrawLayer(100000);
		int rot = 0;
		// The boulder rolls 5 px per step and damages the tower at x 125.
		while (soRock.trnMain.position.x > 125)
		{
			if (soRock == null)
				yield break;
			if (soBaddie == null)
			{
				soRock.DestroySprite();
				yield break;
			}

			soRock.MoveXY(soRock.trnMain.position.x - 5, GetGroundHeight((int)soRock.trnMain.position.x - 5, soBaddie)-80);
			soRock.Rotate(rot);
			rot += 20;
			yield return new WaitForSeconds(.015f);
		}
		main.gameLevel.TowerDamage(baddieType);
		soRock.DestroySprite();
		// The done state stops Rocky from rolling or emerging until the state changes.
		this.bossState = BossState.done;
	}

	//
	//	for this sprite locat done, used a lot by custom walk sequences 
	//
	public int GetGroundHeight(int x, SpriteObject soB)
	{
		float terrainHeight = 0f;				// terrain height value
		// Both ends are clamped. Negative x also falls back to the last column.
		if (x > main.screenWidth - 1 || x < 0)
			terrainHeight = main.terrainHeights[main.screenWidth - 1];
		else
			terrainHeight = main.terrainHeights[x];

		// Same centre-on-ground formula as Walk.
		terrainHeight = terrainHeight + (soB.sprMain.height / 2 * soB.trnMain.localScale.x) - 2;

		//	WOO AD-HOC HACKS
		switch (this.baddieType)
		{
		// Boss sprites sit 12 px lower than the generic formula.
		case BaddieType.mtnRider:
			terrainHeight = terrainHeight - 12;
			break;
		case BaddieType.dnDusty:
			terrainHeight = terrainHeight - 12;
			break;
		case BaddieType.iceAbominable:
			terrainHeight = terrainHeight - 12;
			break;
		case BaddieType.rvRocky:
			terrainHeight = terrainHeight - 12;
			break;
		case BaddieType.lvDevilPig:
			terrainHeight = terrainHeight - 12;
			break;			
		}

		return (int)terrainHeight;
	}

	//
	//	custom lava pig walk
	//
	private void WalkLvDevilPig()
	{
		UpdateBossHPBar();
		// Walking and attack rolls pause while the pig teleports.
		if (bossState == BossState.teleporting)
			return;
		// sometimes attack
		int rnd = Random.Range(1, 60);
		if (rnd == 1 && !attacking)
		{
			if (soBaddie.trnMain.position.x < 450 && isFrozen == 0)
			{
				attacking = true;
				currentWalkFrame = 1;
			}
		}
		// The pig stays put while its spike is out.
		if (!attacking && isFrozen == 0 && !bSpikeOut)
		{
			rnd = Random.Range(1,200);
			if (rnd == 1 )
			{
				if (soBaddie.trnMain.position.x < 470)
				{
					main.StartCoroutine(lvDevilPigTeleportCR());
					return;
				}
			}

			xPos = soBaddie.trnMain.position.x + -(walkSpeed / walkFPS);
			// Left of 250 the pig teleports back instead of walking on.
			if (soBaddie.trnMain.position.x > 250)
				soBaddie.MoveXYInt((int)xPos, GetGroundHeight((int)xPos, soBaddie));
			else
				main.StartCoroutine(lvDevilPigTeleportCR());
		}
	}

	// throw rock...
	private IEnumerator lvDevilPigAttackCR()
	{
		SpriteObject soRock = new SpriteObject();
		soRock.Init(main, smBaddies);
		soRock.CreateSprite("Boulder", 68, 68, 578, 408, 100, 100, 0);
		soRock.MoveXY(Random.Range(250, 280), Random.Range (320,400) );
		soRock.zorder = 100000;
		soRock.sprMain.SetDrawLayer(100000);
		int iRot = 10;
		// The rock falls 8 px and moves 5 px left per step until it nears the ground height at x
		// 100.
		while (soRock.trnMain.position.y > GetGroundHeight(100, soRock) -20 )
		{
			if (soRock == null)
				yield break;

			soRock.MoveXYInt(soRock.trnMain.position.x - 5, soRock.trnMain.position.y - 8 );
			soRock.Rotate(iRot);
			iRot += 10;
			yield return new WaitForSeconds(.015f);
		}
		main.gameLevel.TowerDamage(baddieType);
		soRock.DestroySprite();
		attacking = false;
	}
	//	spawn protective spike
	bool bSpikeOut = false;
	private IEnumerator lvDevilPigBlockCR()
	{
		// bSpikeOut stops AttackLvDevilPig from raising another spike while this one exists.
		bSpikeOut = true;
		Baddie spike;
		spike = main.gameLevel.BaddiesAddSingle(BaddieType.lvSpikeShield);
		int x = (int)soBaddie.trnMain.position.x -70;
		spike.soBaddie.ChangeUVMap(64, 0, 576, 207);
		spike.soBaddie.MoveXYInt(x, GetGroundHeight(x, spike.soBaddie) -15 );
		// The spike rises over 50 steps (4 px each), stays 0.8 s, then sinks.
		for (int i = 0; i<50; i++)
		{
			if (spike == null)
				yield break;
			if (spike.soBaddie == null)
			{
				bSpikeOut = false;
				yield break;
			}

			spike.soBaddie.ChangeUVMap(64, i*4, 576, 207);
			spike.soBaddie.MoveXYInt(x, GetGroundHeight(x, spike.soBaddie) -15 );
			yield return new WaitForSeconds(.015f);
		}

		yield return new WaitForSeconds(.8f);
		for (int i = 50; i>0; i--)
		{
			if (spike == null)
				yield break;
			if (spike.soBaddie == null)
			{
				bSpikeOut = false;
				yield break;
			}

			spike.soBaddie.ChangeUVMap(64, i*4, 576, 207);
			spike.soBaddie.MoveXYInt(x, GetGroundHeight(x, spike.soBaddie)-15 );
			yield return new WaitForSeconds(.015f);
		}
		spike.soBaddie.DestroySprite();
		spike.Destroy();
		bSpikeOut = false;
	}

	//
	//	teleport!
	//
	private IEnumerator lvDevilPigTeleportCR()
	{
		bossState = BossState.teleporting;
		Color clr = soBaddie.sprMain.color;
		Color clr2 = this.soBossHPBack.sprMain.color;
		
		// fade out
		for (int i=0; i<=10; i++)
		{
			if( soBaddie == null)
				yield break;
			if (soBossHPBack == null)
				yield break;
			if (soBossHPOverlay == null)
				yield break;

			clr.a = (100f - (i * 10f)) / 100f;
			clr2.a = (100f - (i * 10f)) / 100f;
			soBaddie.sprMain.SetColor(clr);
			soBossHPBack.sprMain.SetColor(clr2);
			soBossHPOverlay.sprMain.SetColor(clr2);
			yield return new WaitForSeconds(.03f);
		}
		// The pig reappears at a random x between 350 and the right edge.
		int x = Random.Range(350, main.screenWidth);
		soBaddie.MoveXYInt(x, GetGroundHeight(x, soBaddie) -12 );

		yield return new WaitForSeconds(.5f);

		clr = soBaddie.sprMain.color;
		clr2 = this.soBossHPBack.sprMain.color;
		// fade in
		for (int i=0; i<=10; i++)
		{
			if( soBaddie == null)
				yield break;
			if (soBossHPBack == null)
				yield break;
			if (soBossHPOverlay == null)
				yield break;

			clr.a = (0 + (i * 10f)) / 100f;
			clr2.a = (0 + (i * 10f)) / 100f;
			soBaddie.sprMain.SetColor(clr);
			soBossHPBack.sprMain.SetColor(clr2);
			soBossHPOverlay.sprMain.SetColor(clr2);
			yield return new WaitForSeconds(.03f);
		}

		bossState = BossState.done;
	}
	//
	//		animates the walk 
	//
	private void AnimateWalk()
	{
		if (isFrozen > 0)
			return;
		
		if (baddieType == BaddieType.rvRocky && this.bossState == BossState.emergingGround)
		{		
			// Multiplying by 0 fixes the first attack frame while Rocky emerges.
			soBaddie.ChangeFrame(attackTexX + (soBaddie.screenWidth * 0), attackTexY);
			currentWalkFrame = 1;
			return;
		}
		
		// A stopped, non-attacking baddie holds its walk frame and skips the frame counter.
		if (bStopWalking && !attacking)		// stop walking, hold the current walk frame
		{
			soBaddie.ChangeFrame(soBaddie.texX + (soBaddie.screenWidth * (currentWalkFrame -1 ) ),  soBaddie.texY);
			return;
		}
		
		if (attacking)
		{
			soBaddie.ChangeFrame(attackTexX + (soBaddie.screenWidth * (currentWalkFrame -1) ), attackTexY);
		}
		else if (!bSpikeOut)
		{
			soBaddie.ChangeFrame(soBaddie.texX + (soBaddie.screenWidth * (currentWalkFrame -1) ), soBaddie.texY);
		}

		// penguin attacks on the first frame
		if (attacking && currentWalkFrame == 1 && this.baddieType == BaddieType.icePenguin)
			AttackActual();

		currentWalkFrame++;
		int iFrames;
		if (attacking)
			iFrames = attackFrames;
		else
			iFrames = walkFrames;
			
		// The wrap ends one animation cycle and is where attacks resolve.
		if (currentWalkFrame > iFrames)
		{
			currentWalkFrame = 1;
			if (attacking && !boss && this.baddieType != BaddieType.icePenguin)		// these are super bosses now don't throw here
				AttackActual();
			// Bosses keep attacking set, so the boss branches below run at the wrap.
			if (attacking && !boss)
			{
				if (this.baddieType == BaddieType.icePenguin)
				{
					// A penguin removes itself after one attack.
					this.dead = true;
                    bRemove = true;
				}
				AttackSetNext();
				attacking = false;
			}
			//
			//	for bosses actually set a texture that does the attack (they do more than throw, but we call that after the animation ends
			//
			if (attacking && baddieType == BaddieType.iceAbominable)
			{
				AttackIceAbominable();
			}
			if (attacking && baddieType == BaddieType.rvRocky)
			{
				AttackRvRocky();
			}
            if (attacking && baddieType == BaddieType.lvDevilPig)
            {
				AttackLvDevilPig();
            }
		}
	}

	//
	//	wiggle random arrow every nth loop through the code, keeps it interesting
	//
	private bool arrowWiggleState = false;	// to/fro
	private int arrowWiggleRand;
	public ArrowShot arrowShot;
	public ArrowShot asArrow;
	private void WiggleArrow()
	{
		if (arrowsInMe.Count == 0 || isFrozen > 0)
			return;
		
		for (int ai=0; ai< arrowsInMe.Count; ai++)
		{
			asArrow = (ArrowShot)arrowsInMe[ai];
			if (asArrow.bRemove)
				continue;
			// Integer range 1 to 2, so about half the arrows wiggle each call.
			if (Random.Range(1, 3) != 1)
				continue;
			if (arrowWiggleState)
				asArrow.soArrow.trnMain.Rotate(new Vector3(0,0,arrowWiggleRand));
			else
				asArrow.soArrow.trnMain.Rotate(new Vector3(0,0,-arrowWiggleRand));
		} 

		//	roll the dice again each "return"
		if (arrowWiggleState)
			arrowWiggleRand = Random.Range(10, 20);

		arrowWiggleState = !arrowWiggleState;
	}

	private void ShowDotDamage(int damage)
	{
		main.gameLevel.gfDamage = new GameFeedback();
		main.gameLevel.gfDamage.Init(main);
		main.gameLevel.gfDamage.ShowDamage(damage, soBaddie.trnMain.position);
	}

	//
	//	apply damage over time to the baddie
	//	
	private void DOTApply()
	{		
		int hitdmg;
		if (this.onFire > 0)
		{			
			// Burn time drops 0.5 s per tick, which matches the 2-per-second DOT rate.
			onFire = onFire - 0.5f;
			hitdmg = main.gameLevel.GetDPSDamagePerInterval(ArrowType.fire, main.gameLevel.fireLevel);

			//	fire arrows are 2x more effective on ice
			if (main.gameLevel.gameLand == GameLand.ice)
				hitdmg *= 2;
			
			//	fire arrows are less effective in lava
			if (main.gameLevel.gameLand == GameLand.lava)
				hitdmg = 1;
			
			
			TakeDamage(hitdmg);
			ShowDotDamage(hitdmg);
		}
		if  (this.isFrozen > 0)
		{
			isFrozen = isFrozen - 0.5f;
			hitdmg = main.gameLevel.GetDPSDamagePerInterval(ArrowType.frost, main.gameLevel.frostLevel);
			
			//	ice arrows are less effective in the ice level
			if (main.gameLevel.gameLand == GameLand.ice)
				hitdmg = 1;
			
			TakeDamage(hitdmg);
			
			// The number only shows if the level's base frost damage is above zero.
			if (main.gameLevel.GetDPSDamagePerInterval(ArrowType.frost, main.gameLevel.frostLevel) > 0)
				ShowDotDamage(hitdmg);
			
			// A boss returns to normal colour once the freeze runs out.
			if (boss && isFrozen <= 0)
				soBaddie.ResetColor();					// reset boss to white
		}
		else
		{
			// Clamps any negative leftover to exactly 0, since other code tests isFrozen == 0.
			isFrozen = 0;
		}		
	}
	
	//
	//	called from hit, as we get arrows we add the arrowOverlay sprite to the baddies head/body
	//
	ArrowOverlay ao;
	Vector3 overlaypos;
	private void OverlayCreate(ArrowType arrowType)
	{
		// none, normal and volley arrows get no overlay.
		if (arrowType == ArrowType.none || arrowType == ArrowType.normal || arrowType == ArrowType.volley)
			return;

		// find a place to set the arrow maybe later, bounding box, etc. seems to work well for now
		overlaypos = soBaddie.trnMain.position;

		//	create the overlay sprite
		ao = new ArrowOverlay();
		ao.Init(main);
		ao.CreateOverlay(arrowType, overlaypos, soBaddie);
		arrowOverlays.Add(ao);
		overlayOn = true;

		// Each new overlay raises the baddie's draw layer so the overlay draws on top.
		main.gameLevel.baddieOverlayZOrder++;
		soBaddie.sprMain.drawLayer = main.gameLevel.baddieOverlayZOrder;
		smBaddies.SortDrawingOrder();
	}
	private void OverlayAnimate()
	{
		if (arrowOverlays.Count == 0)
			return;

		// animate 
		for (int ai=0;ai< arrowOverlays.Count;ai++)
		{
			ao = (ArrowOverlay)arrowOverlays[ai];
			ao.Animate();
		}
	}

	bool bFound = false;
	bool bSpawnLightning = false;
	private void OverlayRemove()
	{
		if (arrowOverlays.Count == 0)
			return;

		// fadeout overlays	
		for (int ai=0;ai< arrowOverlays.Count;ai++)
		{
			ao = (ArrowOverlay)arrowOverlays[ai];
			switch (ao.arrowType)
			{
			case ArrowType.frost:
				if (isFrozen == 0)
					ao.FadeOut();
				break;
			case ArrowType.fire:
				if (onFire == 0)
					ao.FadeOut();			
				break;
			case ArrowType.lightning:
				// A lightning overlay fades as soon as it appears. Its removal can trigger the
				// next zap.
				ao.FadeOut();		// just do it once :)
				break;
			}
		}
		
		//	remove overlays
		bFound = false;
		bSpawnLightning = false;
		// Same pattern as the arrow list: remove one finished overlay, then rescan from the start.
		while (true)
		{
			bFound = false;
			for (int ai=0;ai< arrowOverlays.Count;ai++)
			{
				ao = (ArrowOverlay)arrowOverlays[ai];
				if (ao.bRemove)
				{
					if (ao.arrowType == ArrowType.lightning)			// a version of SPLASH!
					{
						if (isLightning > 0)
						{
							bSpawnLightning = true;
						}
					}
					arrowOverlays.Remove(ao);
					ao.Destroy();
					bFound = true;				
					break;
				}
			}		
			if (!bFound)
				break;
		}	

		//	keep on zapping!
		if (bSpawnLightning && !dead)
		{			
			// Each zap uses up one stored hit and deals full lightning damage. The last count
			// spawns no overlay.
			isLightning--;
			if (isLightning > 0)
			{
				OverlayCreate(ArrowType.lightning);
				TakeDamage(main.gameLevel.GetArrowDamage(ArrowType.lightning, main.gameLevel.lightningLevel));
			}
		}
	}

	//
	//	Boss HP bar
	//	
	private SpriteObject soBossHPBack;		// boss HP, per boss
	private SpriteObject soBossHPOverlay;	
	
	//	ADD BOSS HP --- setup to work with other bosses
	public void CreateBossHPBar()
	{		
		// move + move, same except height
		soBossHPBack = new SpriteObject();
		soBossHPBack.Init(main, main.smUI);
		soBossHPBack.CreateSprite("BossHPBack", 84, 10, 312, 64, (int)soBaddie.trnMain.position.x , (int)(soBaddie.trnMain.position.y - 80), 1);

		soBossHPOverlay = new SpriteObject();
		soBossHPOverlay.Init(main, main.smUI);
		soBossHPOverlay.CreateSprite("BossHPOverlay", 84, 10, 312, 54, (int)soBaddie.trnMain.position.x, (int)(soBaddie.trnMain.position.y - 80), 2);
		soBossHPOverlay.zorder = 100;		
		soBossHPOverlay.sprMain.SetDrawLayer(100);
	}

	public void UpdateBossHPBar()
	{
		// Bars exist only after CreateBossHPBar.
		if (soBossHPBack == null && soBossHPOverlay == null) 
			return;

		// find out scale etc. here
		float scale = ((float)hitpoints / (float)maxhitpoints) * 84;
		if (scale < 0)
			scale = 0;

		// move + move
		soBossHPBack.MoveXY(soBaddie.trnMain.position.x  , soBaddie.trnMain.position.y + 80 );
		soBossHPOverlay.MoveXY(soBaddie.trnMain.position.x - ( (84 - scale) / 2) + 2, soBaddie.trnMain.position.y + 79);
		soBossHPOverlay.ChangeUVMap((int)scale, soBossHPOverlay.screenHeight, 312, 54);
	}
	
	//********************************************************************************************************************
	//
	//		DESTROY OVERLAYS ON THE BADDIE THEN ITS ALSO DESTROYED
	//
	//********************************************************************************************************************
	public void Destroy()
	{
		// Destroy releases overlays and arrows before the sprite. Arrows are unparented first so
		// they are not destroyed with it.
		for (int ai=0;ai< arrowOverlays.Count;ai++)
		{
			ao = (ArrowOverlay)arrowOverlays[ai];
			ao.Destroy();			
		}
		arrowOverlays.Clear();
		
		//---------------------- unattach arrows from baddie
		for (int ai=0;ai< arrowsInMe.Count;ai++)
		{
			asArrow = (ArrowShot)arrowsInMe[ai];
			if (!asArrow.bRemove)
			{
				asArrow.soArrow.trnMain.parent = null;
				asArrow.bRemove = true;
			}
		}
		arrowsInMe.Clear();
		
		// Removing from baddieList first keeps other loops from reaching a baddie whose sprite is
		// null.
		main.baddieList.Remove(this);
		soBaddie.DestroySprite();
		soBaddie = null;
		
		//	for boss
		if (boss)
		{
			soBossHPBack.DestroySprite();
			soBossHPOverlay.DestroySprite();
			soBossHPBack = null;
			soBossHPOverlay = null;
		}
	}	
}
