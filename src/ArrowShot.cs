/*
 * Simulates one projectile in flight, fired either by the player or by an enemy, using its own
 * sprite. Init sets damage, sprite, size, draw layer and start position, then adds the shot to
 * main.arrowList. Update must then run once per frame: it animates, spawns trails, advances the
 * dead/fade counters, applies gravity and tests for collisions. Hits on enemies, on enemy shots,
 * on the tower or on the ground end the flight and may start coroutines on main for splash
 * flashes, arrow rain and breaking. Destroy takes the shot back out of the list.
 */
using UnityEngine;
using System.Collections;
public class ArrowShot
{
    private Main main;
    public SpriteObject soArrow;
    private SpriteManager sm;
    public float airTime;
    
    /// <summary>
    /// Zero while the shot is flying. Any positive value means it has landed, and ArrowRemoval then
    /// raises it by one each update. Edge exits set it to 10000 and tower hits to 1000, which skips
    /// the linger delay and starts the fade at once.
    /// </summary>
    public int arrowdead;
    /// <summary>
    /// Counts fade updates. Setting it to 1 also stops new trails, because AddArrowTrail returns
    /// early when it is positive.
    /// </summary>
    private int arrowfade;
    
    /// <summary>
    /// Converts the second-based settings below into update counts. With the defaults the shot
    /// lingers for 2*30 = 60 updates, then fades over 4*30 = 120 updates.
    /// </summary>
    public int fps = 30;
    public int fadeArrowOut = 4;
    public int removeArrowAfter = 2;
    
    public int arrowDmg = 5;
    public float grav = -0.35f;
    private float nextArrowAnimation;
    private int arrowFrames;
    private int currentArrowFrame;
    /// <summary>
    /// This is the delay in seconds between frames, measured against main.time, not a rate.
    /// </summary>
    public float arrowAnimationFPS = 0.15f;

    public float secBetweenTrails = 0.12f;
    private float nextTrail;
    
    private float fpscomp;

    private float vX;
    private float vY;

    private float groundY;
    private float pY;

    /// <summary>
    /// For pandamonium shots Init replaces this with normal, so they animate, get trails and double
    /// on charge like normal shots.
    /// </summary>
    public ArrowType arrowType;
    private float oldx;
    private float oldy;
    private float newx;
    private float newy;

    private float newangle;
    private float fpsMod;
    public bool pandamania;
    public bool volleyarrow;
    
    public bool baddieShot;
    public BaddieType baddieType;
    public bool bRemove;
    public bool reverseArrow;
    public bool charged;
    private Color scolor;
    private float xdiff;
    private float ydiff;
    private int iSteps;
    private Vector3 newxy;
    public bool bossshot;
    private Baddie baddie;
    private int bi;
    /// <summary>
    /// startx or starty equal to -1 means spawn at the panda position. fFPScomp scales the gravity
    /// added each update by its square. baddieShot and baddieType must be set before this call,
    /// since they choose the sprite manager, the sprite and the damage path.
    /// </summary>
    public void Init(int startx, int starty, Main csMain, float aimAngle, float pandaX, float pandaY, float fvX, float fvY, float fFPScomp, ArrowType atType, bool aimCharged)
    {
        charged = aimCharged;
        main = csMain;
        // Enemy shots are always treated as normal type, so none of the elemental branches,
        // animation or trails apply to them.
        if(baddieShot)
        {
            atType = ArrowType.normal;
            sm = main.smBaddies;
        }else
        {
            sm = main.smGameObjects;
        }
        arrowType = atType;
        vX = fvX;
        vY = fvY;
        currentArrowFrame = 0;
        arrowFrames = 0;
        arrowdead = 0;

        fpscomp = fFPScomp;
        soArrow = new SpriteObject();
        soArrow.Init(main,sm);
        
        
        if (!baddieShot)
        {
            switch (arrowType)
            {
                case ArrowType.normal:
                    arrowDmg = main.gameLevel.GetArrowDamage(arrowType, main.gameLevel.normalLevel);
                    CreateNormalArrow();
                    break;
                case ArrowType.fire:
                    arrowDmg = main.gameLevel.GetArrowDamage(arrowType, main.gameLevel.fireLevel);
                    if(main.gameLevel.gameLand == GameLand.ice)
                    {
                        arrowDmg = (int)(arrowDmg * 1.5f);
                    }
                    if (main.gameLevel.gameLand == GameLand.lava)
                    {
                        arrowDmg = (int)(arrowDmg * 0.5f);
                    }

                    soArrow.CreateSprite("arrowFire", 30, 16, 630, 292, 0, 0,0);
                    arrowFrames = 3;
                    break;
                case ArrowType.frost:
                    arrowDmg = main.gameLevel.GetArrowDamage(arrowType, main.gameLevel.frostLevel);
                    if (main.gameLevel.gameLand == GameLand.ice)
                    {
                        arrowDmg = (int)(arrowDmg * 0.5f);
                    }
                    if (main.gameLevel.gameLand == GameLand.lava)
                    {
                        arrowDmg = (int)(arrowDmg * 2.5f);
                    }
                    soArrow.CreateSprite("arrowFrost", 42, 16, 504, 292, 0, 0,0);
                    arrowFrames = 3;
                    break;
                case ArrowType.lightning:
                    arrowDmg = main.gameLevel.GetArrowDamage(arrowType, main.gameLevel.lightningLevel);
                    soArrow.CreateSprite("arrowLightning", 44, 18, 720, 292, 0, 0,0);
                    arrowFrames = 3;
                    break;
                case ArrowType.volley:
                    arrowDmg = main.gameLevel.GetArrowDamage(ArrowType.normal, main.gameLevel.normalLevel);
                    // Volley damage is 80% of normal damage. With base 10 that is 8, 16 under
                    // pandaMonium, and 32 if the shot is also charged.
                    arrowDmg = (int)(arrowDmg * 0.8f);
                    if (main.pandaMonium)
                    {
                        arrowDmg = arrowDmg * 2;
                    }
                    volleyarrow = true;
                    CreateNormalArrow();
                    break;
                case ArrowType.pandamonium:
                    arrowDmg = main.gameLevel.GetArrowDamage(ArrowType.normal, main.gameLevel.normalLevel);
                    CreateNormalArrow();
                    arrowType = ArrowType.normal;
                    break;
            }
        }else
        {
            CreateBaddieArrow();
        }
        
        // Player shots that are charged are drawn at 1.6 scale. Volley shots during pandaMonium
        // get the same scale whether charged or not.
        if(charged && !baddieShot)
        {
            soArrow.SetSize(1.6f);
        }
        if(atType == ArrowType.volley && main.pandaMonium)
        {
            soArrow.SetSize(1.6f);
        }
        // Only normal and volley damage is doubled by charging. Charged elemental shots gain
        // splash damage on impact instead.
        if (aimCharged && !baddieShot)
        {
            if (arrowType == ArrowType.normal || arrowType == ArrowType.volley)
            {
                arrowDmg = arrowDmg * 2;
            }
        }
        // The post-increment gives each new shot a draw layer one higher than the shot before it,
        // so later shots draw over earlier ones.
        soArrow.sprMain.drawLayer = main.gameLevel.overlayZOrder++;
      
        soArrow.Rotate(aimAngle, false);
        
        // The spawn position is set only after rotation and sizing, so the sprite appears already
        // aimed.
        if (startx == -1 || starty == -1)
        {
            if (main.gameLevel.iPandamaniaLevel == 5)
            {
                soArrow.MoveXYInt(pandaX, pandaY + 3, true);
            }else
            {
                soArrow.MoveXYInt(pandaX, pandaY, true);
            }

        }else
        {
            soArrow.MoveXYInt(startx, starty, true);
        }
        // At pandamania level 5 the shot is lifted to pandaY - 10, except for arrow rain shots,
        // which spawn at y 340 and keep it. The recoil flag flips on each shot, so the panda arms
        // move alternately 2 right and 2 left.
        if(pandamania && main.gameLevel.iPandamaniaLevel == 5)
        {
            if(starty != 340)
            {
                soArrow.MoveYInt(pandaY - 10, true);
            }
            
            main.gameLevel.recoil = !main.gameLevel.recoil;
            if(main.gameLevel.recoil)
            {
                main.gameLevel.aimArrow.soPandaArms.MoveX(main.gameLevel.aimArrow.soPandaArms.trnMain.position.x + 2, true);
            }else
            {
                main.gameLevel.aimArrow.soPandaArms.MoveX(main.gameLevel.aimArrow.soPandaArms.trnMain.position.x - 2, true);
            }
            
        }
        // Registering here is what lets other shots find this one in DetectArrowCollision. Destroy
        // undoes it.
        main.arrowList.Add(this);

    }


    private void CreateNormalArrow()
    {
        // This re-inits soArrow with smGameObjects even when Init chose smBaddies. Enemy types
        // that use the plain arrow sprite therefore draw in the player's manager, while their
        // trail manager stays sm.
        soArrow.Init(main, main.smGameObjects);
        // Enemy types that reuse this sprite, such as mtnBatty, rvBatty and rvRocky, have
        // reverseArrow reset to false here. They point along their travel like player arrows.
        reverseArrow = false;   
        soArrow.CreateSprite("arrowNormal", 24, 6, 504, 275, 0, 0,0);     
        main.smGameObjects.SortDrawingOrder();
        soArrow.sprMain.SetColor(new Color(0, 0, 0));
    }
    private void CreateBaddieArrow()
    {
        // Reversed sprites are rotated 180 degrees less than the travel angle in Update.
        reverseArrow = true;
       
        // An enemy type with no case here gets no sprite from CreateSprite.
        switch (baddieType)
        {
            case BaddieType.mtnHunchy:
                soArrow.CreateSprite("spearHunchy", 50, 8, 580, 479, 0, 0, 3);
                break;
            case BaddieType.mtnBatty:
                CreateNormalArrow();
                break;
            case BaddieType.dnBigRed:
                soArrow.CreateSprite("swordThrow", 22, 44, 424, 312, 0, 0, 3);
                break;
            case BaddieType.dnVulture:
                soArrow.CreateSprite("spearVulture", 20, 6, 579, 479, 0, 0, 3);
                break;
            case BaddieType.iceSnowman:
                soArrow.CreateSprite("spearVulture", 26, 28, 834, 1, 0, 0, 3);
                break;
            case BaddieType.iceSnowmanBig:
                soArrow.CreateSprite("spearVulture", 26, 28, 834, 1, 0, 0, 3);
                break;
            case BaddieType.iceAbominable:
                soArrow.CreateSprite("spearVulture", 120, 14, 577, 461, 0, 0, 3);
                break;
            case BaddieType.rvBatty:
                CreateNormalArrow();
                break;
            case BaddieType.rvRocky:
                CreateNormalArrow();
                break;
            case BaddieType.lvLich:
                soArrow.CreateSprite("spearVulture", 18, 18, 833, 0, 0, 0, 3);
                break;
            case BaddieType.lvLichBig:
                soArrow.CreateSprite("spearVulture", 26, 24, 833, 27, 0, 0, 3);
                break;
            case BaddieType.lvDevilPig:
                soArrow.CreateSprite("spearVulture", 70, 74, 576, 406, 0, 0, 3);
                break;
            case BaddieType.lvDevilBat:
                soArrow.CreateSprite("batFireBall", 38, 14, 844, 63, 0, 0, 3);           
                break;
               
        }
    }
    public void Destroy()
    {
        // This unregisters the shot and frees its sprite. BreakArrowCR checks for the null
        // soArrow, so a running break animation stops after Destroy.
        main.arrowList.Remove(this);
        soArrow.DestroySprite();
        soArrow = null;
        
    }
    /// <summary>
    /// Returns true once the shot has landed, so Update skips movement and collision and the shot
    /// stays where it stopped. Past the linger threshold, the sprite's color and alpha drop by 0.02
    /// each update until the fade count is reached, and then bRemove is set.
    /// </summary>
    bool ArrowRemoval()
    {
        if (arrowdead > removeArrowAfter * fps)
        {
            // Shots from these enemy types are hidden and flagged for removal as soon as the
            // linger ends. The fade code below still runs on the hidden sprite.
            if (baddieType == BaddieType.lvLich || baddieType == BaddieType.lvLichBig || baddieType == BaddieType.lvDevilBat)
            {
                soArrow.Hide();
                bRemove = true;

            }
            if (arrowfade < fadeArrowOut * fps)
            {
                scolor = soArrow.sprMain.color;
                scolor.a -= 0.02f;
                scolor.r -= 0.02f;
                scolor.g -= 0.02f;
                scolor.b -= 0.02f;
                soArrow.sprMain.SetColor(scolor);
                arrowfade++;
            }
            else
            {
                bRemove = true;
            }
        }
        if (arrowdead > 0)
        {
            arrowdead++;
            return true;
        }
        return false;
    }
    /// <summary>
    /// Order matters here. Animation and trails still run for a landed shot before ArrowRemoval
    /// stops movement, and a shot flagged bRemove does nothing at all.
    /// </summary>
    public void Update()
    {
        if (bRemove)
        {
            return;
        }
        AnimateArrow();

        if (!main.pandaMonium)
        {
            // Trails are skipped during pandaMonium or when the frame rate is 35 or less.
            if (main.currentFPS > 35)
            {
                AddArrowTrail();
            }
        }
        if (ArrowRemoval())
        {
            return;
        }

        // grav is negative, so vY rises by 0.35*fpscomp² each update, and y moves down by vY. For
        // example, with fpscomp 1 and vY -5 (rising), vY becomes -4.65 and y rises 4.65.
        vY  = vY - grav * (fpscomp * fpscomp);
        oldx = soArrow.trnMain.position.x;
        oldy = soArrow.trnMain.position.y;
        newx = soArrow.trnMain.position.x + vX;
        newy = soArrow.trnMain.position.y - vY;
        xdiff = newx - oldx;
        ydiff = newy - oldy;
        // iSteps is the larger of the two movement deltas in whole units. The baddie test and the
        // ground step-back both use it to split one update into small steps. With vX 8 and vY 4,
        // iSteps is 8.
        iSteps = (int)Mathf.Max(Mathf.Abs(xdiff), Mathf.Abs(ydiff));

        // This is the travel direction in degrees, taken from the planned move and not from the
        // sprite's current rotation.
        newangle = (Mathf.Atan2((newy - oldy), newx - oldx) * 180 / Mathf.PI);
        // A collision has already positioned the sprite, so the normal move is skipped when one is
        // reported.
        if (!DetectCollision())
        {
            if (baddieType == BaddieType.dnBigRed || baddieType == BaddieType.iceSnowman ||
                baddieType == BaddieType.iceSnowmanBig || baddieType == BaddieType.lvLich || baddieType == BaddieType.lvLichBig)
            {
                // Shots from these enemy types tumble at a random angle each update instead of
                // following their path.
                soArrow.Rotate(Random.Range(0, 359), false);
            }else
            {
                if (reverseArrow)
                {
                    soArrow.Rotate(newangle - 180, false);
                }else
                {
                    soArrow.Rotate(newangle, false);
                }    
            }
          
            soArrow.MoveXY(newx, newy,false);
        }
        soArrow.sprMain.Transform();
          
    }
    /// <summary>
    /// Normal and volley shots have no animation frames. For the others the x offset steps by the
    /// sprite width, so fire uses 630, 660 and 690, and then wraps back to frame 0.
    /// </summary>
    void AnimateArrow()
    {
        if (arrowType == ArrowType.normal || arrowType == ArrowType.volley)
        {
            return;
        }
        if (main.time >= nextArrowAnimation)
        {
            nextArrowAnimation = main.time + arrowAnimationFPS;
            switch (arrowType)
            {
                case ArrowType.fire:
                    soArrow.ChangeFrame(630 + (30 * currentArrowFrame), 292);
                    break;
                case ArrowType.frost:
                    soArrow.ChangeFrame(504 + (42 * currentArrowFrame), 292);
                    break;
                case ArrowType.lightning:
                    soArrow.ChangeFrame(720 + (44 * currentArrowFrame), 292);
                    break;
            }
            currentArrowFrame++;
            if(currentArrowFrame > arrowFrames - 1)
            {
                currentArrowFrame = 0;
            }



        }
    }
    /// <summary>
    /// Enemy shots never reach the switch here, since they are normal type. A landed shot spawns
    /// trails every 0.36 seconds instead of every 0.12, and none once fading has begun.
    /// </summary>
    void AddArrowTrail()
    {
        if (arrowType == ArrowType.normal || arrowType == ArrowType.volley || pandamania)
        {
            return;
        }
        if (arrowfade > 0)
        {
            return;
        }
        if (main.time > nextTrail)
        {

            nextTrail = main.time + secBetweenTrails;
            if (arrowdead > 0)
            {
                nextTrail = nextTrail + (secBetweenTrails * 2);
            }
            main.StartCoroutine(AddArrowTrailCR());
        }




    }
    /// <summary>
    /// Each trail is a separate sprite that lives for 25 steps of 0.05 seconds. It grows 0.08 in
    /// scale per step and drifts by element: fire rises 4, frost falls 4, and lightning spins
    /// randomly. All color channels and alpha drop 0.05 per step before the sprite is destroyed.
    /// </summary>
    IEnumerator AddArrowTrailCR()
    {
        
       
      
       
        SpriteObject soTrail = new SpriteObject();
        soTrail.Init(main, sm);
        switch (arrowType)
        {
            case ArrowType.fire:
                soTrail.CreateSprite("fireTrail", 16, 14, 527, 275, 0, 0, 2);
                break;
            case ArrowType.frost:
                soTrail.CreateSprite("frostTrail", 12, 14, 542, 275, 0, 0, 2);
                break;
            case ArrowType.lightning:
                soTrail.CreateSprite("lightningTrail", 16, 14, 554, 275, 0, 0, 2);
                break;
        }

        soTrail.MoveXYInt(soArrow.trnMain.position.x, soArrow.trnMain.position.y,false);
        soTrail.Rotate(Random.Range(1, 360), false);
        Color clr = soTrail.sprMain.color;
        for (int i = 0; i < 25;i++)
        {
            soTrail.ScaleXY(soTrail.trnMain.localScale.x + 0.08f, soTrail.trnMain.localScale.y + 0.08f);
            switch (arrowType)
            {
                case ArrowType.fire:
                    soTrail.MoveYInt(soTrail.trnMain.position.y + 4, false);
                    break;
                case ArrowType.frost:
                    soTrail.MoveYInt(soTrail.trnMain.position.y - 4, false);
                    break;
                case ArrowType.lightning:
                    soTrail.Rotate(Random.Range(-90, 90), false);
                    break;
            }
            clr.r -= 0.05f;
            clr.g -= 0.05f;
            clr.b -= 0.05f;
            clr.a -= 0.05f;
            soTrail.sprMain.SetColor(clr);
            soTrail.sprMain.Transform();
            yield return new WaitForSeconds(0.05f);
        }
        soTrail.DestroySprite();
        soTrail = null;
    }
 
    /// <summary>
    /// The screen-edge check comes first, and an edge exit counts as a miss for player shots. Enemy
    /// shots then test only the tower, while player shots test enemy shots and then enemies. The
    /// ground is tested last, and landing there also counts as a miss for player shots.
    /// </summary>
    bool DetectCollision()
    {
        if(soArrow.trnMain.position.x < 0 || soArrow.trnMain.position.x > main.screenWidth)
        {
            // The sprite is moved 100 beyond the right edge so it is out of view while the forced
            // fade runs.
            soArrow.MoveXInt(main.screenWidth + 100, false);
            arrowdead = 10000;
            arrowfade = 1;
           if(!baddieShot)
           {
               main.gameLevel.BaddieMiss(this);
           }
            return true;
        }
        if(baddieShot)
        {
            if(DetectTowerCollision())
            {
                return true;
            }
        }else
        {
            if(DetectArrowCollision())
            {
                return true;
            }
            if(DetectBaddieCollision())
            {
                return true;
            }
        }
        if(DetectGroundCollision())
        {
            if(!baddieShot)
            {
                main.gameLevel.BaddieMiss(this);
            }
            return true;
        }
        return false;
    }
    
    /// <summary>
    /// Any player shot within 15 units on both axes of a live, non-boss enemy shot destroys that
    /// shot. Only the first match counts.
    /// </summary>
    bool DetectArrowCollision()
    {

        for (int i = 0; i < main.arrowList.Count; i++)
        {
            ArrowShot arrowhit = (ArrowShot)main.arrowList[i];
            if (arrowhit.baddieShot == false || arrowhit.arrowdead > 0 || arrowhit.bossshot == true)
            {
                continue;
            }
            if(Mathf.Abs(soArrow.trnMain.position.x - arrowhit.soArrow.trnMain.position.x) < 15)
            {
                if(Mathf.Abs(soArrow.trnMain.position.y - arrowhit.soArrow.trnMain.position.y) < 15)
                {
                    arrowhit.arrowdead = 1;
                    arrowhit.BreakArrow();
                    // The combo bonus of 2 and its feedback only apply above 30 fps, outside
                    // pandaMonium and for non-pandamania shots. totalshotdown counts every case.
                    if(main.currentFPS > 30)
                    {
                        if(!main.pandaMonium)
                        {
                            if(!pandamania)
                            {
                                main.gameLevel.combo +=2;
                                main.gameLevel.gameFeedback.ShowFeedback(FeedbackType.shotdown, new Vector2(soArrow.trnMain.position.x, soArrow.trnMain.position.y + 70));
                            }
                            
                        }                      
                    }
                    main.gameLevel.totalshotdown++;
                    // Returning false lets the player's shot keep flying after destroying the
                    // enemy shot.
                    return false;
                }
            }
            
        }
        return false;
    }
    bool DetectTowerCollision()
    {
        if (main.gameLevel.DetectTowerCollision(new Vector2(soArrow.trnMain.position.x, soArrow.trnMain.position.y)))
        {
          
            main.gameLevel.TowerDamage(baddieType);
            arrowdead = 1000;
            return true;
        }
     
        return false;
    }
    /// <summary>
    /// Teleporting, dead and removed enemies are skipped, and only the first enemy in list order
    /// that reports a hit is used. The enemy receives this shot and the current velocity, gravity
    /// and step count. A result with x &gt; 0 is a hit at the returned x and y.
    /// </summary>
    bool DetectBaddieCollision()
    {
        // bi and baddie are fields, so they keep the last enemy checked after this returns.
        for(bi = 0; bi < main.baddieList.Count;bi++)
        {
            baddie = (Baddie)main.baddieList[bi];
            if (baddie.bossState == BossState.teleporting)
            {
                continue;
            }
            if (baddie.dead == true || baddie.bRemove)
            {
                continue;
            }
            baddie.arrowShot = this;
            newxy = baddie.DetectCollision(new Vector2(soArrow.trnMain.position.x, soArrow.trnMain.position.y),
                vX, vY, grav, iSteps,this);
            if (newxy.x > 0)
            {
                
                    // Charge effects start from the shot's position before it is moved to the hit
                    // point.
                    if (charged == true)
                    {
                        if (arrowType == ArrowType.fire || arrowType == ArrowType.frost || arrowType == ArrowType.lightning)
                        {
                            DoSplashDamage(baddie);
                        }
                    }
                    if (charged == true && arrowType == ArrowType.normal)
                    {
                        main.StartCoroutine(DoArrowRainCR(soArrow));
                    }
                    soArrow.MoveXYInt(newxy.x, newxy.y, false);
                    // A z value of 666 or 777 skips damage. A z of 666 also breaks the arrow.
                    if ( newxy.z != 666 && newxy.z !=777)
                    {
                        baddie.Hit(arrowDmg, this);
                        main.gameLevel.BaddieHit(baddie, arrowDmg,this);
                    }
                    if (newxy.z == 666)
                    {
                        BreakArrow();
                    }
                    // This starts the dead counter, from 0 to 1, so later updates freeze and fade
                    // the shot.
                    arrowdead++;
                    return true;

                
            }
        }
       return false;
    }
    /// <summary>
    /// The radius grows with arrow level: (1 + level/5) * 50, giving 50 at level 0, 80 at level 3
    /// and 100 at level 5. Only the horizontal distance is measured. Enemies in range take damage
    /// only from lightning (arrowDmg, otherwise 0), the direct target is left out, and every
    /// non-boss enemy in range is flung, including the direct target. When called with null, as
    /// after a ground hit, no enemy is left out.
    /// </summary>
    void DoSplashDamage(Baddie baddiehit)
    {
        main.StartCoroutine(ChargeFlashCR());
        Baddie b;
        float dist = 0;
        dist = (1 + (float)((float)main.gameLevel.GetArrowLevel() / 5)) * 50f;
        int sodist = (int)soArrow.trnMain.position.x;
        for (int i = 0; i < main.baddieList.Count; i++)
        {
            if(main.gameLevel.levelEnd == true)
            {
                break;
            }
            b = (Baddie)main.baddieList[i];
            if (Mathf.Abs(b.soBaddie.trnMain.position.x - sodist) < dist)
            {
                int dmg = 0;
                if(arrowType == ArrowType.lightning)
                {
                    dmg = arrowDmg;
                }
                if (b != baddiehit)
                {
                    b.Hit(dmg, this);
                }
                
                if(!b.boss)
                {
                    main.StartCoroutine(b.flingCR());
                }
               
               
            }
        }

      
    }
    /// <summary>
    /// Fires 5 arrows at arrow level 0 or any unlisted level, then 10, 15, 20, 30 and 40 for levels
    /// 1 to 5. They land at random x within the same radius DoSplashDamage uses around the impact,
    /// spawn at y 340, and go out every 0.01 seconds through one ShootArrow instance.
    /// </summary>
    IEnumerator DoArrowRainCR(SpriteObject so)
    {
        int num = 5;
        switch(main.gameLevel.GetArrowLevel())
        {
            case 1:
                num = 10;
                break;
            case 2:
                num = 15;
                break;
            case 3:
                num = 20;
                break;
            case 4:
                num = 30;
                break;
            case 5:
                num = 40;
                break;
        }
        float dist = 0;
        dist = (1 + (float)((float)main.gameLevel.GetArrowLevel() / 5)) * 50f;
        int sodist = (int)so.trnMain.position.x;
        ShootArrow sa = new ShootArrow();
        sa.Init(main);
        for (int i = 0; i < num; i++)
        {
            main.gameAudio.PlaySound(SoundFX.arrowrain);
            int x = (int)Random.Range(sodist - dist, sodist + dist + 1);
            sa.Fire(x, 340, -90, 100, main.gameLevel.aimArrow.soPanda, ArrowType.normal, 0);
            yield return new WaitForSeconds(0.01f);
        }
    }
    /// <summary>
    /// Creates a flash sized and sound-tagged by element. Its vertical position is given as
    /// screenHeight minus the shot's y, less a per-element offset. Alpha drops 0.1 every 0.03
    /// seconds over 10 steps, and then the flash is destroyed.
    /// </summary>
    IEnumerator ChargeFlashCR()
    {
        SpriteObject so = new SpriteObject();
        so.Init(main, main.smGameObjects);
        switch (arrowType)
        {
            case ArrowType.fire:
                so.CreateSprite("flash", 70, 80, 150, 107, (int)soArrow.trnMain.position.x - 35, main.screenHeight - (int)soArrow.trnMain.position.y - 40, 10);
                main.gameAudio.PlaySound(SoundFX.fireHit);
                break;
            case ArrowType.frost:
                so.CreateSprite("flash", 72, 77, 293, 108, (int)soArrow.trnMain.position.x - 36, main.screenHeight - (int)soArrow.trnMain.position.y - 36, 10);
                main.gameAudio.PlaySound(SoundFX.iceHit);
                break;
            case ArrowType.lightning:
                so.CreateSprite("flash", 72, 95, 508, 0, (int)soArrow.trnMain.position.x - 36, main.screenHeight - (int)soArrow.trnMain.position.y - 88, 10);
                main.gameAudio.PlaySound(SoundFX.thunderHit);
                break;
        }

        for (int i = 0; i < 10; i++)
        {
           
            so.SetSize(i/2);
            Color clr = so.sprMain.color;
            clr.a -= 0.1f;
            so.sprMain.SetColor(clr);
            yield return new WaitForSeconds(0.03f);
        }
        so.DestroySprite();
    }
    int dgx;
    bool DetectGroundCollision()
    {
      
        // x is clamped to 0..screenWidth-1 so it can index terrainHeights.
        dgx = (int)soArrow.trnMain.position.x;
        if(dgx < 0)
        {
            dgx = 0;
        }
        if(dgx > main.screenWidth - 1)
        {
            dgx = main.screenWidth -1;
        }
        groundY = main.terrainHeights[dgx];
        // This triggers when the next move would reach the terrain height. The shot then steps
        // forward by velocity/iSteps until its y is at or below ground. With vX 8, vY 4 and iSteps
        // 8, each step moves 1 across and 0.5 down.
        if(soArrow.trnMain.position.y - vY <= groundY)
        {
            
            pY = soArrow.trnMain.position.y;
            while(pY > groundY)
            {
                soArrow.MoveXYInt(soArrow.trnMain.position.x + (vX/iSteps), soArrow.trnMain.position.y - (vY/iSteps), false);
                pY = soArrow.trnMain.position.y;
            }

            
            
            arrowdead = 1;
            if (baddieType == BaddieType.lvDevilBat || baddieType == BaddieType.lvLich || baddieType == BaddieType.lvLichBig)
            { 
                // Shots from these enemy types are moved off to x -100 on landing, matching their
                // early hide in ArrowRemoval.
                soArrow.MoveX(-100, true);
            }
            if(charged == true && !baddieShot)
            {
                if (arrowType == ArrowType.fire || arrowType == ArrowType.frost || arrowType == ArrowType.lightning)
                {
                    // The sprite is detached from its parent before the charge effects read its
                    // position.
                    soArrow.trnMain.parent = null;
                    DoSplashDamage(null);
                }
            }
            if (charged == true && !baddieShot && arrowType == ArrowType.normal)
            {
                soArrow.trnMain.parent = null;
                main.StartCoroutine(DoArrowRainCR(soArrow));
            }
            return true;
        }
        return false;
    }
   
    /// <summary>
    /// The break animation runs as a coroutine on main, so it continues while Update is frozen on
    /// the dead shot.
    /// </summary>
    void BreakArrow()
    {   
        main.StartCoroutine(BreakArrowCR());
    }

    /// <summary>
    /// The terrain height is read once, at the starting x. The shot then spins 20 degrees and drops
    /// 6 units every 0.033 seconds for at most 30 steps. It stops early once it falls below terrain
    /// - 7, when soArrow is nulled by Destroy, or when the level ends.
    /// </summary>
    IEnumerator BreakArrowCR()
    {
        int fx = (int)soArrow.trnMain.position.x;
        if (fx > main.screenWidth - 1)
        {
            fx = main.screenWidth - 1;
        }
        if (fx < 0)
        {
            fx = 0;
        }
        float terrain = main.terrainHeights[fx];
        soArrow.trnMain.parent = null;
        for (int i = 0; i < 30; i++)
        {
            if(soArrow == null || main.gameLevel.levelEnd == true)
            {
                break;
            }
            soArrow.trnMain.Rotate(new Vector3(0, 0, 20));
            if (soArrow.trnMain.position.y >= terrain - 7)
            {

                soArrow.MoveYInt(soArrow.trnMain.position.y - 6, false);
               
            }else
            {
                break;
            }
            soArrow.sprMain.Transform();
            yield return new WaitForSeconds(0.033f);
        }
    }
}
