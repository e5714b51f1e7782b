/*
 * Runs one level of a tower-defence archery game. It loads materials and sprites in stages, reads
 * the walkable path out of the background texture into terrainHeights, fills a queue of enemy
 * types, and spawns them on timers started through Main's InvokeRepeating. Mouse input is routed
 * to the upgrade dialog, the pause overlay, the arrow bar or the aiming arrow, depending on
 * levelEnd, paused and disableUI. Hits and misses feed a combo that unlocks Pandamania levels and
 * a hit streak that pays gold bonuses, while enemies that reach the tower drain its health until
 * LevelDeath. LoadPart 3 must precede part 6, whose LoadLevel reads the background material, and
 * part 6 must precede part 7, which uses the objects it creates.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class GameLevel
{
		public Main main;

		public GameLand gameLand;
		/// <summary>
		/// Absolute level number, 1 to 50, across five lands of ten levels each. LoadLevel derives
		/// gameLand and the per-land iLevel from it.
		/// </summary>
		public int level = 1;
		/// <summary>
		/// Highest level reached. LevelEnd raises it with Mathf.Max and stores it under the
		/// slot-prefixed highestLevel key.
		/// </summary>
		public int highestLevel = 49;
		public UIArrowBar arrowBar;
    private SpriteManager smUI;
    private SpriteManager smBackground;
    private SpriteManager smBaddies;
    private SpriteManager smGameObjects;
    private SpriteManager smOverlay;
    
    public SpriteObject soBackground;
    public SpriteObject soTower;
		public SpriteObject soHealthBarBG;
		public SpriteObject soHealthBar;
		public SpriteObject soGoldCoin;
		public SpriteObject soCloud1;
		public SpriteObject soCloud2;
		public SpriteObject soCloud3;
		
		/// <summary>
		/// Path height for each screen column, filled by FillTerrainHeights from the background
		/// texture. LoadTower reads column 50 to seat the tower. The array holds 960 entries in HD
		/// and screenWidth entries otherwise.
		/// </summary>
		public int[] terrainHeights;
		
		public bool bLoaded;
		public bool bFirstLoaded;
		public bool bEngineLoaded;
		public bool mouseDown;
		
		public int normalLevel = 1;
		/// <summary>
		/// Z-order counters that LoadLevel resets to these starting values at every level load.
		/// </summary>
		public int	baddieZOrder = 10000;
		public int baddieOverlayZOrder = 20000;
		public int	overlayZOrder = 1;
		/// <summary>
		/// Seconds between the repeated calls that InvokeStart schedules on Main for clouds, arrows
		/// and cleanup.
		/// </summary>
		public float cloudInterval = 0.033f;
		public float arrowInterval = 0.033f;
		public float cleanupInterval = 0.5f;
    
    /// <summary>
    /// Current and maximum tower health. TowerHPReset sets both from GetTowerHitpoints, and
    /// TowerDamage lowers the current value toward zero.
    /// </summary>
    public int towerHitPoints = 1;
		public int towerHitPointsMax = 1;
    /// <summary>
    /// Tower upgrade level for each land, 1 to 3 in the hit point and sprite tables. GetTowerLevel
    /// picks the one for gameLand.
    /// </summary>
    public int towerLevelMtn = 1;
    public int towerLevelDunes = 1;
    public int towerLevelIce = 1;
    public int towerLevelRv = 1;
    public int towerLevelLava = 1;
    
    private int barWidth;
    private int iTowerHeight;
    private int iOffset = 15;
    private int xOffset;
    private int yOffset;
    public int towerRightX;
    		
		private ClickState clickState;//used to tell if we should be aiming when the mouse is dragged.
		public bool bUpgrading;
		public AimArrow aimArrow;
		public UIButton btnPause;
		public BitmapFont bitmapFont;
		public bool bFirstBaddie = true;
		/// <summary>
		/// Seconds an aim must be held before CheckAimCharge marks it charged.
		/// </summary>
		public float aimchargetime = 3.5f;
		
		/// <summary>
		/// Boxed BaddieType values still to spawn this level. BaddiesLoad fills it, and BaddiesAdd
		/// draws from it at random.
		/// </summary>
		public ArrayList baddieQueue;
		/// <summary>
		/// Repeat period in seconds that InvokeStart gives to BaddiesAdd.
		/// </summary>
		private float nextBaddieTime = 1.3f;
		private float nextBaddie = 0.0f;
		/// <summary>
		/// combo drives the Pandamania meter and is capped at combo5x. hits is the current hit
		/// streak used for gold bonuses, and highesthits is its best value this level.
		/// </summary>
		public int combo = 0;
		public int highesthits = 0;
		public int misses = 0;
		public int hits = 0;
		public int gold = 0;
		public int bullseyes = 0;
		public int totalhits = 0;
		public int totalbullseye = 0;
		public int totalairtimes = 0;
		public int totalrunning = 0;
		public int totalshieldhits = 0;
		public int totalshotdown = 0;
		public int pandamaniaused = 0;
		public int hintChargedArrow = 0;
		public int hintPandamania = 0;
		public int hintChamps = 0;
		
		public int fireLevel = 0;
		public int frostLevel = 0;
		public int lightningLevel = 0;
		public int volleyLevel = 0;
		
		public bool recoil = true;
		
		public bool paused = false;
		public bool bossLevel = false;
		public bool levelEnd;
		public bool disableUI;
		
		public DialogBox dlg;
	
		/// <summary>
		/// Highest Pandamania level earned and not yet spent, 0 to 5, together with the number of
		/// arrows that level grants.
		/// </summary>
		public int iPandamaniaLevel = 0;
		public int iPandamaniaArrows = 10;
		/// <summary>
		/// Pandamania level implied by the current combo, recomputed by CheckPandamania.
		/// </summary>
		public int pLevel = 0;
		/// <summary>
		/// Gold bonus tier already paid for the current hit streak. Each tier therefore pays once,
		/// until a miss or a death resets this to 0.
		/// </summary>
		public int iBonusLevel = 0;
		public bool goldbonusonscreen;
		public bool earningpandamania;
		
		/// <summary>
		/// Combo thresholds for Pandamania levels 1 to 5. combo5x is also the combo cap applied in
		/// BaddieHit.
		/// </summary>
		public int combo1x = 20;
		public int combo2x = 40;
		public int combo3x = 60;
		public int combo4x = 80;
		public int combo5x = 100;
		/// <summary>
		/// FeedbackType values for gold bonus banners, waiting to be shown one at a time.
		/// </summary>
		public ArrayList goldbonuses = new ArrayList();
		public GameFeedback gameFeedback;
		public GameFeedback gfDamage;
		private FeedbackType fbType;
		
		//Level vars
		public BaddieType newbaddie;
		/// <summary>
		/// Level number within its land, 1 to 10. It is used for background texture names, the boss
		/// check and the spawn mix.
		/// </summary>
		private int iLevel;
		private string sPrefix;
		/// <summary>
		/// Gold held when the level loaded. LevelDeath rolls gold back to this value.
		/// </summary>
		public int startgold;
		private int x;
		/// <summary>
		/// Spawn count that BaddiesAddPercentage multiplies by each share. totalbaddies keeps the
		/// formula figure and is used as the denominator for progress percentages.
		/// </summary>
		private int total;
		private int baseLevel;
		public int totalbaddies;
		public float aimtime;
		public bool aimcharged;
		private RGBColor rgbPathColor;
		private int rndBaddie;
		/// <summary>
		/// Number of spawn ticks skipped in a row at random. BaddiesAdd forces a spawn once this
		/// passes 3.
		/// </summary>
		private int spawnskip;
		public bool endnear;
		public bool showinghint;
		private bool bFound;
		private SpriteObject soPaused;
		private UIButton btn;
		public UIButton btnOpenF;
		
		private float nextCloud;
		private float cloudX;
		private float xhp;
		private int hpdamage;
		/// <summary>
		/// Color objects reused by every call. GetTerrainColor returns clr itself, so a later call
		/// overwrites the color that earlier callers hold.
		/// </summary>
		private RGBColor clr = new RGBColor();
		private RGBColor pixel = new RGBColor();
		
		private Baddie baddie;
		private int y;
		/// <summary>
		/// Share of the spawn queue already used, as an integer percent. CheckEndNear and
		/// LevelDeath set it.
		/// </summary>
		public int percentcomplete;

		public bool died;
		private float multiplier;
		public UIButton btnPandamania;
		public SpriteObject soPandamaniaLevel;

    /// <summary>
    /// Hints that ShowHintCR shows once per save slot.
    /// </summary>
    public enum Hint
    {
        charged,
        pandamania,
        champ
    }
    
    /// <summary>
    /// Kinds of floating text drawn by HitTextCR, above the panda or above the meter.
    /// </summary>
    private enum HitText {
        hit,
        miss,
        remaining
    }
    
    /// <summary>
    /// Caches Main's sprite managers and stacks them in depth: background at z 10, baddies at -7,
    /// game objects at -9 and UI at -15. The overlay is parked far off at (1000,1000,100) until
    /// PauseGame brings it to z -16. Only the feedback helper is created here; everything else
    /// waits for LoadPart.
    /// </summary>
    public void Init(Main csMain)
    {
        //set init vars
        main = csMain;
        smUI = main.smUI;
        smBackground = main.smBackground;
        smGameObjects = main.smGameObjects;
        smBaddies = main.smBaddies;
        smOverlay = main.smOverlay;
        
        //set the sprite manager base z cord
        smBackground.transform.position = new Vector3(0,0,10);
        smBaddies.transform.position = new Vector3(0,0,-7);
        smGameObjects.transform.position = new Vector3(0,0,-9);
        smUI.transform.position = new Vector3(0,0,-15);
        smOverlay.transform.position = new Vector3(1000,1000,100);
        
        //load UI but pass on the rest of the loading
        gameFeedback = new GameFeedback();
        gameFeedback.Init(main);
    }
    
    /// <summary>
    /// Returns the tower upgrade level for the current gameLand, or 1 for any land outside the five
    /// cases.
    /// </summary>
    public int GetTowerLevel()
    {
        switch(gameLand)
        {
            case GameLand.mountains:
                return towerLevelMtn;
            case GameLand.dunes:
                return towerLevelDunes;
            case GameLand.ice:
                return towerLevelIce;
            case GameLand.rockvalley:
                return towerLevelRv;
            case GameLand.lava:
                return towerLevelLava;
            default:
                return 1;
        }
    }
    
    /// <summary>
    /// Builds the level's lasting objects in the order later code needs them: terrainHeights and
    /// the spawn queue, the tower and cloud sprites, the aiming arrow and background, then the HUD
    /// pieces. LoadLevel then fills these objects for the current level. Called from LoadPart(6);
    /// sets bEngineLoaded when finished.
    /// </summary>
    private void LoadLast()
    {
        if(main.playMode == PlayMode.HD){
            terrainHeights = new int[960];
        }
        else{
            terrainHeights = new int[main.screenWidth];
        }
    
        baddieQueue = new ArrayList();
    
        //Load the tower
        soTower = new SpriteObject();
        soTower.Init(main, smBaddies);

        //load the clouds
        soCloud1 = new SpriteObject();
        soCloud1.Init(main, smBaddies);
        soCloud2 = new SpriteObject();
        soCloud2.Init(main, smBaddies);
        soCloud3 = new SpriteObject();
        soCloud3.Init(main, smBaddies);
        
        aimArrow = new AimArrow();
        aimArrow.Init(main);
        
        //create sprites
        soBackground = new SpriteObject();
        soBackground.Init(main, smBackground);
        
        if(main.playMode == PlayMode.HD)
        {
            // HD uses a 960 by 640 background, twice the 480 by 320 layout.
            soBackground.CreateSprite("levelBackground", 960,640,0,0,0,0,0);
        }
        else{
            soBackground.CreateSprite("levelBackground", 480,320,0,0,0,0,0);
        }
		
		
		//Pause button
		btnPause = new UIButton();
		btnPause.Init(main, smUI, "btnPause");
		if(main.playMode == PlayMode.HD)
        {
			// In HD the pause button's x is placed from screenWidth; the SD layout uses a fixed x
			// of 243.
			btnPause.CreateNormal(30,32,163,90,main.screenWidth/2-15,3,1);
		}else{
			btnPause.CreateNormal(30,32,163,90,243,3,1);
		}
        btnPause.clickSize = 10;
		btnPause.soNormal.IncreaseMouseRect(0.5f);
		
		//load healthbar
		soHealthBarBG = new SpriteObject();
		soHealthBarBG.Init(main, smUI);
		soHealthBarBG.CreateSprite("healthBarBG", 128,24,1,109,5,7,1);
		
		soHealthBar = new SpriteObject();
		soHealthBar.Init(main, smUI);
		soHealthBar.CreateSprite("healthBar", 120,16,1,91,8,10,2);
		// Full pixel width of the health bar. TowerDamage scales this length by the share of
		// health remaining.
		barWidth = soHealthBar.screenWidth;
		
		//Gold coin
		soGoldCoin = new SpriteObject();
		soGoldCoin.Init(main, smUI);
		if(main.playMode == PlayMode.HD)
        {
			soGoldCoin.CreateSprite("goidCoin", 32,32,130,90,main.screenWidth-35,3,1);
		}
        else
        {
			soGoldCoin.CreateSprite("goidCoin", 32,32,130,90,445,3,1);
		}
    
        // LoadLevel needs the tower, clouds, aimArrow, background and terrainHeights created
        // above, so it must come after them.
        LoadLevel();
        
        arrowBar = new UIArrowBar();
        arrowBar.Init(main, smUI);
		
		bitmapFont = new BitmapFont();
		bitmapFont.Init(main);
        // The gold counter is right-justified so its right edge stays in place as the number
        // grows. It is drawn once here and hidden until ShowUI.
        bitmapFont.CreateNumberFont(8);
        bitmapFont.textJustify = TextJustify.right;
		if(main.playMode == PlayMode.HD)
        {
			bitmapFont.DisplayNumber(gold.ToString(), main.screenWidth-140, 12);
		}
        else
        {
			bitmapFont.DisplayNumber(gold.ToString(), 340, 12);
		}
		
		bitmapFont.Hide();
		
		bitmapFont.CreateAlphaFont(1, 180, 18, 14);
		
		smUI.SortDrawingOrder();
		
		bEngineLoaded = true;
    }
    
    /// <summary>
    /// Returns tower hit points for a land and tower level. A level of 0 means the land's current
    /// upgrade level, which is why TowerHPReset passes 0. Example: dunes at level 2 gives 500. Any
    /// level other than 1 to 3, or an unlisted land, gives 0.
    /// </summary>
    public int GetTowerHitpoints(GameLand land, int level){
        switch(land)
        {
            case GameLand.mountains:
                if(level == 0) level = towerLevelMtn;
                switch(level){
                    case 1:
                        return 350;
                    case 2:
                        return 550;
                    case 3:
                        return 750;
                }
                break;
            case GameLand.dunes:
                if(level == 0) level = towerLevelDunes;
                switch(level){
                    case 1:
                        return 250;
                    case 2:
                        return 500;
                    case 3:
                        return 750;
                }
                break;
            case GameLand.ice:
                if(level == 0) level = towerLevelIce;
                switch(level){
                    case 1:
                        return 300;
                    case 2:
                        return 550;
                    case 3:
                        return 750;
                }
                break;
            case GameLand.rockvalley:
                if(level == 0) level = towerLevelRv;
                switch(level){
                    case 1:
                        return 250;
                    case 2:
                        return 500;
                    case 3:
                        return 750;
                }
                break;
            case GameLand.lava:
                if(level == 0) level = towerLevelLava;
                switch(level){
                    case 1:
                        return 300;
                    case 2:
                        return 550;
                    case 3:
                        return 750;
                }
                break;
        }
        return 0;
    }
    
    /// <summary>
    /// Damage table for each arrow type at levels 1 to 5; for example, fire at level 3 deals 10.
    /// Any other type or level gives 0.
    /// </summary>
    public int GetArrowDamage(ArrowType at, int level)
    {
        switch(at){
            case ArrowType.normal:
                switch(level){
                    case 1:
                        return 3;
                    case 2:
                        return 6;
                    case 3:
                        return 10;
                    case 4:
                        return 15;
                    case 5:
                        return 20;
                }
                break;
            case ArrowType.fire:
                switch(level){
                    case 1:
                        return 5;
                    case 2:
                        return 7;
                    case 3:
                        return 10;
                    case 4:
                        return 13;
                    case 5:
                        return 16;
                }
                break;
            case ArrowType.frost:
                switch(level){
                    case 1:
                        return 2;
                    case 2:
                        return 4;
                    case 3:
                        return 6;
                    case 4:
                        return 8;
                    case 5:
                        return 10;
                }
                break;
            case ArrowType.lightning:
                switch(level){
                    case 1:
                        return 10;
                    case 2:
                        return 12;
                    case 3:
                        return 14;
                    case 4:
                        return 16;
                    case 5:
                        return 18;
                }
                break;
            case ArrowType.volley:
                switch(level){
                    case 1:
                        return 5;
                    case 2:
                        return 7;
                    case 3:
                        return 10;
                    case 4:
                        return 13;
                    case 5:
                        return 16;
                }
                break;
        }
        return 0;
    }
    
    /// <summary>
    /// Recharge seconds per arrow type. In this table they do not vary with level; for example,
    /// lightning is 2.0 at every level. Unlisted types or levels fall back to 1 second.
    /// </summary>
    public float GetArrowRechargeTime(ArrowType at, int level)
    {
        switch(at){
            case ArrowType.normal:
                switch(level){
                    case 1:
                        return 0.4f;
                    case 2:
                        return 0.4f;
                    case 3:
                        return 0.4f;
                    case 4:
                        return 0.4f;
                    case 5:
                        return 0.4f;
                }
                break;
            case ArrowType.fire:
                switch(level){
                    case 1:
                        return 1.5f;
                    case 2:
                        return 1.5f;
                    case 3:
                        return 1.5f;
                    case 4:
                        return 1.5f;
                    case 5:
                        return 1.5f;
                }
                break;
            case ArrowType.frost:
                switch(level){
                    case 1:
                        return 1.0f;
                    case 2:
                        return 1.0f;
                    case 3:
                        return 1.0f;
                    case 4:
                        return 1.0f;
                    case 5:
                        return 1.0f;
                }
                break;
            case ArrowType.lightning:
                switch(level){
                    case 1:
                        return 2.0f;
                    case 2:
                        return 2.0f;
                    case 3:
                        return 2.0f;
                    case 4:
                        return 2.0f;
                    case 5:
                        return 2.0f;
                }
                break;
            case ArrowType.volley:
                switch(level){
                    case 1:
                        return 2.5f;
                    case 2:
                        return 2.5f;
                    case 3:
                        return 2.5f;
                    case 4:
                        return 2.5f;
                    case 5:
                        return 2.5f;
                }
                break;
        }
        return 1f;
    }
    
     /// <summary>
     /// Damage per tick of the lingering fire or frost effect; frost at level 1 deals 0 per tick.
     /// Every other type or level returns 1.
     /// </summary>
     public int GetDPSDamagePerInterval(ArrowType at, int level) {
        switch(at){
            case ArrowType.fire:
                switch(level){
                    case 1:
                        return 1;
                    case 2:
                        return 2;
                    case 3:
                        return 3;
                    case 4:
                        return 4;
                    case 5:
                        return 5;
                }
                break;
            case ArrowType.frost:
                switch(level){
                    case 1:
                        return 0;
                    case 2:
                        return 1;
                    case 3:
                        return 1;
                    case 4:
                        return 2;
                    case 5:
                        return 3;
                }
                break;
        }
        return 1;
    }
    
    /// <summary>
    /// Seconds the fire or frost effect lasts: 5 to 9 for fire and 3 to 10 for frost over levels 1
    /// to 5. Anything else returns 1.
    /// </summary>
    public float GetDPSTotalDuration(ArrowType at, int level){
        switch(at){
            case ArrowType.fire:
                switch(level){
                    case 1:
                        return 5.0f;
                    case 2:
                        return 6.0f;
                    case 3:
                        return 7.0f;
                    case 4:
                        return 8.0f;
                    case 5:
                        return 9.0f;
                }
                break;
            case ArrowType.frost:
                switch(level){
                    case 1:
                        return 3.0f;
                    case 2:
                        return 4.0f;
                    case 3:
                        return 6.0f;
                    case 4:
                        return 8.0f;
                    case 5:
                        return 10.0f;
                }
                break;
        }
        return 1.0f;
    }
    
    /// <summary>
    /// Hit count for a lightning arrow, equal to its level from 1 to 5. Every other case returns 1.
    /// </summary>
    public int GetArrowNumberHits(ArrowType at, int level){
        switch(at){
            case ArrowType.lightning:
                switch(level){
                    case 1:
                        return 1;
                    case 2:
                        return 2;
                    case 3:
                        return 3;
                    case 4:
                        return 4;
                    case 5:
                        return 5;
                }
                break;
        }
        return 1;
    }
    
    /// <summary>
    /// Leaves the HUD visible but inert. disableUI makes the mouse handlers return early, and
    /// resetting clickState ends any drag in progress so OnMouseMove stops aiming.
    /// </summary>
    public void DisableUI()
    {
        disableUI = true;
        clickState = ClickState.none;
        aimArrow.HideAimArrow();
        arrowBar.Disable();
        btnPause.Hide();
    }
    
    /// <summary>
    /// Reverses DisableUI. clickState stays none until the next press.
    /// </summary>
    public void EnableUI()
    {
        disableUI = false;
        aimArrow.ShowAimArrow();
        arrowBar.Enable();
        btnPause.Show();
    }
    
    /// <summary>
    /// Does what DisableUI does and also hides every HUD piece, including the meter parts owned by
    /// arrowBar and Main's FPS counter.
    /// </summary>
    public void HideUI()
    {
        disableUI = true;
        clickState = ClickState.none;
        aimArrow.HideAimArrow();
        btnPause.Hide();
        arrowBar.Hide();
        soHealthBarBG.Hide();
        soHealthBar.Hide();
        soGoldCoin.Hide();
        bitmapFont.Hide();
        main.fpsFont.Hide();
        bitmapFont.Hide();
        arrowBar.soMeterStar.Hide();
        arrowBar.soMeterBG.Hide();
        arrowBar.soMeterFG.Hide();
        arrowBar.soMeterCap.Hide();
    }
    
    /// <summary>
    /// Hides the scene pieces that HideUI leaves visible: the clouds, the panda, the tower and the
    /// background.
    /// </summary>
    public void HideRest()
    {
        soCloud1.Hide();
        soCloud2.Hide();
        soCloud3.Hide();
        aimArrow.HidePanda();
        soTower.Hide();
        soBackground.Hide();
    }
    
    /// <summary>
    /// Same as HideRest except that the background stays visible.
    /// </summary>
    public void HideTowerAndPanda()
    {
        soCloud1.Hide();
        soCloud2.Hide();
        soCloud3.Hide();
        aimArrow.HidePanda();
        soTower.Hide();
    }
    
    /// <summary>
    /// Undoes HideUI and HideRest together: shows both HUD and scene, and re-enables input.
    /// </summary>
    public void ShowUI()
    {
        disableUI = false;
        aimArrow.ShowAimArrow();
        btnPause.Show();
        arrowBar.Show();
        soHealthBarBG.Show();
        soHealthBar.Show();
        soGoldCoin.Show();
        bitmapFont.Show();
        main.fpsFont.Show();
        
        soCloud1.Show();
        soCloud2.Show();
        soCloud3.Show();
        soTower.Show();
        bitmapFont.Show();
        soBackground.Show();

        arrowBar.soMeterStar.Show();
        arrowBar.soMeterBG.Show();
        arrowBar.soMeterFG.Show();
        arrowBar.soMeterCap.Show();
    }
    
    /// <summary>
    /// Staged loader that the caller steps through one part at a time. Parts 1 to 5 assign
    /// materials to the sprite managers, part 6 builds the level objects, and part 7 either starts
    /// play or hands a new game to the story screen. Part 2 does nothing.
    /// </summary>
    public void LoadPart(int part)
    {
        switch(part)
        {  
            case 1:
                smUI.material = (Material)Resources.Load("matUI");
                smUI.renderer.material = smUI.material;
                break;
            case 2:
                break;
            case 3:
                if (main.playMode == PlayMode.HD){
                    smBackground.material = (Material)Resources.Load("matBackgroundHD");
                }
                else{
                    smBackground.material = (Material)Resources.Load("matBackground");
                }
                
                // LoadLevel later sets the texture on smBackground.material, so this part must run
                // before LoadPart(6).
                smBackground.renderer.material = smBackground.material;
                break;
            case 4:
                smGameObjects.material = (Material)Resources.Load("matGameObjects");
                smGameObjects.renderer.material = smGameObjects.material;
                break;
            case 5:
                // The baddie atlas is chosen from gameLand as it stands when this part runs.
                switch(gameLand)
                { 
                    case GameLand.mountains:
                        smBaddies.material = (Material)Resources.Load("matBaddiesMountains");
                        break;
                    case GameLand.dunes:
                        smBaddies.material = (Material)Resources.Load("matBaddiesDunes");
                        break;
                    case GameLand.ice:
                        smBaddies.material = (Material)Resources.Load("matBaddiesIce");
                        break;
                    case GameLand.rockvalley:
                        smBaddies.material = (Material)Resources.Load("matBaddiesRockValley");
                        break;
                    case GameLand.lava:
                        smBaddies.material = (Material)Resources.Load("matBaddiesLava");
                        break;
                }
                smBaddies.renderer.material = smBaddies.material;
                break;
            case 6:
                LoadLast();
                break;
            case 7:
                // A game that is not new resumes play here. A new game instead zeroes gold and
                // hands control to the story screen.
                if(!main.bNewGame)
                {
                    ShowUI();
                    TowerHPReset();
                    GoldUpdate();
                    aimArrow.ResetPandaStance();
					// On the first load of a boss level, the boss sequence dialog runs. Otherwise
					// input is enabled and the spawn queue is filled here.
					if(bossLevel && bFirstLoaded)
					{
						dlg = new DialogBox();
						dlg.Init(main);
						dlg.ShowBossSequence();
					}
					else
					{
						EnableUI();
						BaddiesLoad();
						
					}
					// Music volume follows the player's music setting: 0.7 when on, silent when
					// off.
					main.gameAudio.asMusic.volume = main.bMusic ? 0.7f : 0f;
					// Spawn timers start here on a reload, or on a fresh start that is not a
					// continue. The first load of a continued game leaves them unstarted at this
					// point.
					if(bLoaded || !main.bContinue) InvokeStart();
					bLoaded = true;
                    bFirstLoaded = true;
                }
                else
                {
                    gold = 0;
                    main.storyScreen.ShowNewGamePart2();
                }
                break;
        }
    }
    
    /// <summary>
    /// Called on the first spawn of a level. Shows the sprite managers and, in HD, re-lays the HUD
    /// around the 960 by 640 camera centre. It then either introduces the level's new enemy type or
    /// plays the start gong. Returns at once while a map screen exists.
    /// </summary>
    public void StartLevelTextAndSound()
    {
		if(main.mapScreen != null){return;}
        main.ShowSpriteManagers();
        if(main.playMode == PlayMode.HD)
        {
            // In HD the camera sits at the centre of the 960 by 640 layout, and the sound effect
            // source is moved to follow it.
            Camera.main.transform.position = new Vector3(480, 320, -20);
            main.asSoundFX.transform.position = Camera.main.transform.position;
            main.gameLevel.bitmapFont.currentNum = string.Empty;
            main.gameLevel.GoldUpdate();
			soGoldCoin.MoveXYScreenInt(main.screenWidth-35, 3, true);
			arrowBar.soArrowBG.MoveXYScreenInt(0, main.screenHeight-36, true);
			arrowBar.btnArrows[0].soNormal.MoveXYScreenInt(8, main.screenHeight-45, true);
			arrowBar.btnArrows[1].soNormal.MoveXYScreenInt(57, main.screenHeight-44, true);
			arrowBar.btnArrows[2].soNormal.MoveXYScreenInt(105, main.screenHeight-44, true);
			arrowBar.btnArrows[3].soNormal.MoveXYScreenInt(153, main.screenHeight-45, true);
			arrowBar.btnArrows[4].soNormal.MoveXYScreenInt(201, main.screenHeight-45, true);
			arrowBar.ResetStates(false);
        }
        
        OpenFeint.allowNotifications = true;

		if(dlg == null){
				dlg = new DialogBox();
				dlg.Init(main);
		}

		// Levels 1, 3, 5 and 8 of each land are where BaddiesLoad moves to a new spawn tier and
		// sets newbaddie, so those levels get the enemy introduction instead of the gong.
		if(main.gameLevel.iLevel == 1 || main.gameLevel.iLevel == 3 || main.gameLevel.iLevel == 5 || main.gameLevel.iLevel == 8)
		{
			main.StartCoroutine(dlg.SequenceBaddieIntroCR(newbaddie));
		}
		else
		{
			LevelStartGong();
		}
        main.AndroidAppCheck(iLevel.ToString());
    }
	
	/// <summary>
	/// Plays the start sound and shows the level number over a start badge, both fading out. In HD
	/// everything shifts right by 240, half the width difference between the 960 and 480 layouts.
	/// </summary>
	public void LevelStartGong()
    {
        int adjust = 0;
        if(main.playMode == PlayMode.HD)
        {
            adjust = 240;
        }
        
        main.gameAudio.PlaySoundWithStop(SoundFX.LevelStart);
		dlg = new DialogBox();
		dlg.Init(main);
		
		BitmapFont bf = new BitmapFont();
        bf.Init(main);
        bf.CreateAlphaFont(1, 180, 18, 14);
        bf.typeSpeed = 0.05f;
        bf.textJustify = TextJustify.center;
        bf.VCenter = true;
		
		// Concatenating with string.Empty turns the level number into text.
		bf.DisplayString(string.Empty+level, 233+adjust, 122, new Color(0,0,0), true);
		
		SpriteObject so = new SpriteObject();
        so.Init(main, smUI);
        so.CreateSprite("levelstart", 96, 96, 379, 223, 192+adjust, 72, 5);
		smUI.SortDrawingOrder();
		
        main.StartCoroutine(dlg.FadeBF(bf, 60, true));
        main.StartCoroutine(gameFeedback.FadeOutCR(so, true, true));
    }
    
    /// <summary>
    /// Restarts each repeating timer on Main, cancelling it first so a second call does not stack
    /// duplicate schedules. ArrowsUpdate is scheduled only on fast devices. bFirstBaddie is set so
    /// the next BaddiesAdd spawns without a random skip and triggers StartLevelTextAndSound.
    /// </summary>
    public void InvokeStart()
    {
        main.CancelInvoke("BaddiesAdd");
        main.InvokeRepeating("BaddiesAdd", 0.1f, nextBaddieTime);
        
        if (main.bFastDevice){
            main.CancelInvoke("ArrowsUpdate");
            main.InvokeRepeating("ArrowsUpdate", 0.1f, arrowInterval);
        }
        
        main.CancelInvoke("LevelCleanup");
        main.InvokeRepeating("LevelCleanup", 0.1f, cleanupInterval);
        
        main.CancelInvoke("UpdateClouds");
        bFirstBaddie = true;
        main.InvokeRepeating("UpdateClouds", 0.1f, cloudInterval);
    }
    
    /// <summary>
    /// Maps an absolute level to its land in blocks of ten. Any level outside 1 to 50 falls back to
    /// lava.
    /// </summary>
    public GameLand GetLevelLand(int level)
    {
        if(level >= 1 && level <= 10){
            return GameLand.mountains;
        }
        if(level >= 11 && level <= 20){
            return GameLand.dunes;
        }
        if(level >= 21 && level <= 30){
            return GameLand.ice;
        }
        if(level >= 31 && level <= 40){
            return GameLand.rockvalley;
        }
        if(level >= 41 && level <= 50){
            return GameLand.lava;
        }
        
        return GameLand.lava;
    }
    
    /// <summary>
    /// Resets per-level state and loads the background for the current level, then derives the
    /// path, tower and clouds from it. Order matters here. The texture must be set before
    /// FillTerrainHeights reads its pixels, and terrainHeights must be filled before LoadTower
    /// reads column 50.
    /// </summary>
    public void LoadLevel()
    {
		baddieZOrder = 10000;
		baddieOverlayZOrder = 20000;
		overlayZOrder = 1;
		combo = 0;
		highesthits = 0;
		// Snapshot that LevelDeath uses to undo the gold earned during a failed attempt.
		startgold = gold;
		bossLevel = false;
		levelEnd = false;
        
        //number 1-10 for levels and backgrounds
        iLevel = level;
        sPrefix = "none";
        
        // Lite builds clear main.bLevelOver10 from level 10 onward and cap iLevel at 10.
        if(iLevel >= 10 && main.buildVersion == BuildVersion.Lite){
            main.bLevelOver10 = false;
            if(iLevel > 10){
                iLevel = 10;
            }
        }
        
        if(level >= 1 && level <= 10){
            sPrefix = "Mountains";
            gameLand = GameLand.mountains;
        }
        if(level >= 11 && level <= 20){
            // Example: level 23 gives iLevel 3 and the prefix Ice, so the texture loaded is Ice3,
            // or HDIce3 in HD.
            iLevel = iLevel - 10;
            sPrefix = "Dunes";
            gameLand = GameLand.dunes;
        }
        if(level >= 21 && level <= 30){
            iLevel = iLevel - 20;
            sPrefix = "Ice";
            gameLand = GameLand.ice;
        }
        if(level >= 31 && level <= 40){
            iLevel = iLevel - 30;
            sPrefix = "RockValley";
            gameLand = GameLand.rockvalley;
        }
        if(level >= 41 && level <= 50){
            iLevel = iLevel - 40;
            sPrefix = "Lava";
            gameLand = GameLand.lava;
        }
		
		if(main.playMode == PlayMode.HD){sPrefix = "HD" + sPrefix;}
		main.HideSpriteManagers();
        //load background texture
        smBackground.material.mainTexture = (Texture)Resources.Load(sPrefix+iLevel);
        
        //check for boss level
        if(iLevel == 10 || iLevel == 20 || iLevel == 30 || iLevel == 40 || iLevel == 50){
            // By this point iLevel is 1 to 10 within the land, so a land's tenth level switches to
            // boss music and sets bossLevel.
            main.gameAudio.MusicPlay(GameMusic.musicBoss);
            bossLevel = true;
        }
        
        //set terrain layout
        FillTerrainHeights();
        //Load tower
        LoadTower();
        LoadClouds();
         	
        aimArrow.HideLastShot();
        aimArrow.SetColors();
		smGameObjects.SortDrawingOrder();
    }
    
    /// <summary>
    /// Recreates the three cloud sprites from the land's atlas region, then scales, fades and
    /// places them at random x along the top, and hides them until ShowUI. Dunes get zero-size
    /// clouds and return before placement; UpdateClouds also skips dunes.
    /// </summary>
    private void LoadClouds()
    {
        soCloud1.DestroySprite();
		soCloud2.DestroySprite();
		soCloud3.DestroySprite();
        switch(gameLand)
        { 
            case GameLand.mountains:
				soCloud1.CreateSprite("cloud1", 76,36,833,0,0,0,0);
				soCloud2.CreateSprite("cloud2", 76,36,833,0,0,0,1);
				soCloud3.CreateSprite("cloud3", 76,36,833,0,0,0,2);
				break;
            case GameLand.dunes:
				soCloud1.CreateSprite("cloud1", 0,0,0,0,0,0,0);
				soCloud2.CreateSprite("cloud2", 0,0,0,0,0,0,0);
				soCloud3.CreateSprite("cloud3", 0,0,0,0,0,0,0);
                return;
            case GameLand.ice:
				soCloud1.CreateSprite("cloud1", 82,32,908,10,0,0,0);
				soCloud2.CreateSprite("cloud2", 82,32,908,10,0,0,1);
				soCloud3.CreateSprite("cloud3", 82,32,908,10,0,0,2);
				break;
            case GameLand.rockvalley:
				soCloud1.CreateSprite("cloud1", 90,44,898,0,0,0,0);
				soCloud2.CreateSprite("cloud2", 90,44,898,0,0,0,1);
				soCloud3.CreateSprite("cloud3", 90,44,898,0,0,0,2);
				break;
            case GameLand.lava:
				soCloud1.CreateSprite("cloud1", 120,44,868,0,0,0,0);
				soCloud2.CreateSprite("cloud2", 120,44,868,0,0,0,1);
				soCloud3.CreateSprite("cloud3", 120,44,868,0,0,0,2);
				break;
        }
		
        int adjuster = 0;
        if(main.playMode == PlayMode.HD)
        {
            // Subtracting this negative adjuster lowers the HD clouds by 20; for example, cloud3
            // lands at y 20 instead of 0.
            adjuster = -20;
        }
		soCloud1.SetSize(0.4f);
        soCloud1.RemoveAlpha(0.2f, false);
        // Random.Range with integers excludes the upper bound, so x falls in 0 to screenWidth-1
        // and y in 0 to 19.
        soCloud1.MoveXYScreenInt(UnityEngine.Random.Range(0,main.screenWidth), UnityEngine.Random.Range(0, 20)-adjuster, true);
		soCloud1.Hide();
		
		soCloud2.SetSize(0.7f);
        soCloud2.RemoveAlpha(0.2f, false);
        soCloud2.MoveXYScreenInt(UnityEngine.Random.Range(0,main.screenWidth), UnityEngine.Random.Range(0, 10)-adjuster, true);
		soCloud2.Hide();
		
		soCloud3.RemoveAlpha(0.2f, false);
        soCloud3.MoveXYScreenInt(UnityEngine.Random.Range(0,main.screenWidth), 0-adjuster, true);
		soCloud3.Hide();
        
        if(main.playMode == PlayMode.HD)
        {
            // HD sizes are double the SD sizes set above: 0.8 instead of 0.4, and 1.4 instead of
            // 0.7.
            soCloud1.SetSize(0.8f);
            soCloud2.SetSize(1.4f);
        }
    }
    
    /// <summary>
    /// Replaces the tower sprite with the one for the land and its upgrade level, records
    /// per-sprite x and y nudges for the panda, and seats the tower on the path. Tower levels other
    /// than 1 to 3 create no sprite.
    /// </summary>
    public void LoadTower()
    {
        iOffset = 15;
        xOffset = 0;
        yOffset = 0;
		soTower.DestroySprite();
        switch(gameLand)
        { 
            case GameLand.mountains:
                switch(main.gameLevel.GetTowerLevel()){
                    case 1:
                        soTower.CreateSprite("tower", 94, 112, 581, 278, 0,0, 0);
                        yOffset = -7;
                        break;
                    case 2:
                        soTower.CreateSprite("tower", 94, 112, 677, 278, 0,0, 0);
                        yOffset = -5;
                        xOffset = 2;
                        break;
                    case 3:
                        soTower.CreateSprite("tower", 104, 112, 772, 278, 0,0, 0);
                        yOffset = -3;
                        xOffset = 4;
                        break;
                }
                break;
            case GameLand.dunes:
                switch(main.gameLevel.GetTowerLevel()){
                    case 1:
                        soTower.CreateSprite("tower", 76, 112, 592, 226, 0,0, 0);
                        yOffset = -7;
                        xOffset = -7;
                        break;
                    case 2:
                        soTower.CreateSprite("tower", 98, 120, 668, 226, 0,0, 0);
                        yOffset = -2;
                        xOffset = 12;
                        break;
                    case 3:
                        soTower.CreateSprite("tower", 112, 130, 762, 208, 0,0, 0);
                        yOffset = -10;
                        xOffset = 25;
                        break;
                }
                break;
            case GameLand.ice:
                switch(main.gameLevel.GetTowerLevel()){
                    case 1:
                        soTower.CreateSprite("tower", 78, 118, 599, 220, 0,0, 0);
                        yOffset = 1;
                        xOffset = -14;
                        break;
                    case 2:
                        soTower.CreateSprite("tower", 78, 118, 677, 220, 0,0, 0);
                        yOffset = -4;
                        xOffset = -3;
                        break;
                    case 3:
                        soTower.CreateSprite("tower", 114, 130, 755, 208, 0,0, 0);
                        yOffset = -10;
                        xOffset = 12;
                        break;
                }
                break;
            case GameLand.rockvalley:
                switch(main.gameLevel.GetTowerLevel()){
                    case 1:
                        soTower.CreateSprite("tower", 78, 108, 597, 202, 0,0, 0);
                        yOffset = -5;
                        xOffset = -8;
                        break;
                    case 2:
                        soTower.CreateSprite("tower", 80, 108, 675, 202, 0,0, 0);
                        yOffset = -5;
                        xOffset = -5;
                        break;
                    case 3:
                        soTower.CreateSprite("tower", 110, 108, 755, 202, 0,0, 0);
                        yOffset = -7;
                        xOffset = 7;
                        break;
                }
                break;
            case GameLand.lava:
                switch(main.gameLevel.GetTowerLevel()){
                    case 1:
                        soTower.CreateSprite("tower", 74, 112, 660, 244, 0,0, 0);
                        yOffset = -7;
                        xOffset = -11;
                        break;
                    case 2:
                        soTower.CreateSprite("tower", 96, 112, 735, 244, 0,0, 0);
                        yOffset = -3;
                        xOffset = 2;
                        break;
                    case 3:
                        soTower.CreateSprite("tower", 110, 112, 832, 244, 0,0, 0);
                        yOffset = -3;
                        xOffset = 8;
                        break;
                }
                break;
        }
        
        // The tower stands on the path height at column 50, raised by half its height and lowered
        // by iOffset. Example: path 100 with a sprite 112 high gives 100 + 56 - 15 = 141.
        iTowerHeight = terrainHeights[50] + (soTower.screenHeight/2) - iOffset;
        
        int xadj = 0;
        
        soTower.MoveXYInt(soTower.trnMain.position.x-xadj, iTowerHeight, true);
        // towerRightX is the tower's right edge minus 5.
        towerRightX = (soTower.screenX + soTower.screenWidth)-5;
        
        //adjust panda height
        aimArrow.SetHeights(iTowerHeight, xOffset-xadj, yOffset);
        // A negative factor narrows the tower's mouse rectangle, the one DetectTowerCollision
        // tests.
        soTower.IncreaseMouseRectWidth(-0.25f);
    }
    
    /// <summary>
    /// Queues ceil(total × percent) copies of one type. Because of the rounding up, shares can add
    /// to more than total: with total 33, shares of 0.7 and 0.3 queue 24 and 10, 34 in all.
    /// </summary>
    public void BaddiesAddPercentage(BaddieType btType, float percent)
    {
        
        for(int i = 0; i < Mathf.CeilToInt(total * percent); i++)
        {
            baddieQueue.Add(btType);
        }
    }
    
    /// <summary>
    /// Fills baddieQueue for the level. total comes from a formula on iLevel, with iLevelM raised
    /// to 3 for levels 1 and 2 and to 5 for levels 3 to 5. Each land then splits total across a
    /// tier of enemy types and sets newbaddie for the introduction. Boss levels replace total and
    /// may spawn the boss at once.
    /// </summary>
    public void BaddiesLoad()
    {
        x = 0;
        baseLevel = 8;
        int iLevelM = iLevel;
        
        if(iLevelM <= 2){
            iLevelM = 3;
        }
        else if(iLevelM <= 5){
            iLevelM = 5;
        }
        // Example: iLevel 2 gives iLevelM 3, so 8 + 7.2 × 3.5 = 33.2, truncated to 33. iLevel 9
        // gives 8 + 7.2 × 12.5 = 98.
        total = (int)(baseLevel + (baseLevel*(0.9f)*((iLevelM*1.5)-1)));
        // totalbaddies keeps the formula value from before the trims for levels 18 and 19 and
        // before the boss overrides. Progress percentages divide by it.
        totalbaddies = total;
        
        if(level == 18){
            // Example: level 18 is dunes iLevel 8, whose 87 becomes 60 after the 0.7 trim.
            total = (int)(total * 0.7f);
        }
        
        if(level == 19){
            total = (int)(total * 0.8f);
        }
        
        switch(gameLand)
        { 
            case GameLand.mountains:
                if(iLevel <= 2){
                    newbaddie = BaddieType.mtnSnake;
                    BaddiesAddPercentage(BaddieType.mtnSnake, 1.0f);
                }else if(iLevel <= 4){
                    // Each tier sets newbaddie to the type it introduces and splits total across
                    // its types. Here, at levels 3 and 4, that is 70% snakes and 30% knights.
                    newbaddie = BaddieType.mtnKnight;
                    BaddiesAddPercentage(BaddieType.mtnSnake, 0.7f);
                    BaddiesAddPercentage(BaddieType.mtnKnight, 0.3f);
                }
                else if(iLevel <= 7){
                    newbaddie = BaddieType.mtnHunchy;
                    BaddiesAddPercentage(BaddieType.mtnKnight, 0.33f);
                    BaddiesAddPercentage(BaddieType.mtnHunchy, 0.33f);
                    BaddiesAddPercentage(BaddieType.mtnSnake, 0.33f);
                }
                else if(iLevel <= 9){
                    newbaddie = BaddieType.mtnKnightBig;
                    BaddiesAddPercentage(BaddieType.mtnHunchy, 0.3f);
                    BaddiesAddPercentage(BaddieType.mtnSnake, 0.3f);
                    BaddiesAddPercentage(BaddieType.mtnKnight, 0.2f);
                    BaddiesAddPercentage(BaddieType.mtnKnightBig, 0.2f);
                }
                else if(iLevel == 10){
                    // BaddiesAddSingle spawns this boss at once rather than queueing it. The none
                    // entries fill half the queue and become empty ticks in BaddiesAdd, which
                    // spaces out the escorts.
                    total = 40;
                    BaddiesAddSingle(BaddieType.mtnRider);
                    BaddiesAddPercentage(BaddieType.mtnKnight, 0.5f);
                    BaddiesAddPercentage(BaddieType.none, 0.5f);
                }
                
                break;
            case GameLand.dunes:
                if(iLevel <= 2){
                    newbaddie = BaddieType.dnSandChick;
                    BaddiesAddPercentage(BaddieType.dnSandChick, 1.0f);
                }else if(iLevel <= 4){
                    newbaddie = BaddieType.dnVulture;
                    BaddiesAddPercentage(BaddieType.dnSandChick, 0.5f);
                    BaddiesAddPercentage(BaddieType.dnVulture, 0.5f);
                }
                else if(iLevel <= 7){
                    newbaddie = BaddieType.dnMummy;
                    BaddiesAddPercentage(BaddieType.dnSandChick, 0.4f);
                    BaddiesAddPercentage(BaddieType.dnVulture, 0.4f);
                    BaddiesAddPercentage(BaddieType.dnMummy, 0.2f);
                }
                else if(iLevel <= 9){
                    newbaddie = BaddieType.dnBigRed;
                    BaddiesAddPercentage(BaddieType.dnSandChick, 0.25f);
                    BaddiesAddPercentage(BaddieType.dnVulture, 0.25f);
                    BaddiesAddPercentage(BaddieType.dnMummy, 0.2f);
                    BaddiesAddPercentage(BaddieType.dnBigRed, 0.3f);
                }
                if(iLevel == 10){
                // This boss is queued as a single entry through the percentage helper, so
                // BaddiesAdd spawns it like any other entry.
                total = 1;
                    BaddiesAddPercentage(BaddieType.dnDusty, 1.0f);
                }
                
                break;
            case GameLand.ice:
                if(iLevel <= 2){
                    newbaddie = BaddieType.iceSnowman;
                    BaddiesAddPercentage(BaddieType.iceSnowman, 1.0f);
                }else if(iLevel <= 4){
                    newbaddie = BaddieType.icePenguin;
                    BaddiesAddPercentage(BaddieType.iceSnowman, 0.5f);
                    BaddiesAddPercentage(BaddieType.icePenguin, 0.5f);
                }
                else if(iLevel <= 7){
                    newbaddie = BaddieType.iceFox;
                    BaddiesAddPercentage(BaddieType.iceSnowman, 0.35f);
                    BaddiesAddPercentage(BaddieType.icePenguin, 0.3f);
                    BaddiesAddPercentage(BaddieType.iceFox, 0.35f);
                }
                else if(iLevel <= 9){
                    newbaddie = BaddieType.iceSnowmanBig;
                    BaddiesAddPercentage(BaddieType.iceSnowman, 0.3f);
                    BaddiesAddPercentage(BaddieType.icePenguin, 0.3f);
                    BaddiesAddPercentage(BaddieType.iceFox, 0.3f);
                    BaddiesAddPercentage(BaddieType.iceSnowmanBig, 0.1f);
                }
                if(iLevel == 10){
                    total = 20;
                    BaddiesAddSingle(BaddieType.iceAbominable);
                    BaddiesAddPercentage(BaddieType.icePenguin, 0.5f);
                    BaddiesAddPercentage(BaddieType.none, 0.5f);
                }
                
                break;
            case GameLand.rockvalley:
                if(iLevel <= 2){
                    newbaddie = BaddieType.rvPebbles;
                    BaddiesAddPercentage(BaddieType.rvPebbles, 1.0f);
                }else if(iLevel <= 4){
                    newbaddie = BaddieType.rvBatty;
                    BaddiesAddPercentage(BaddieType.rvPebbles, 0.5f);
                    BaddiesAddPercentage(BaddieType.rvBatty, 0.5f);
                }
                else if(iLevel <= 7){
                    newbaddie = BaddieType.rvCyclops;
                    BaddiesAddPercentage(BaddieType.rvPebbles, 0.35f);
                    BaddiesAddPercentage(BaddieType.rvBatty, 0.3f);
                    BaddiesAddPercentage(BaddieType.rvCyclops, 0.35f);
                }
                else if(iLevel <= 9){
                    newbaddie = BaddieType.rvCyclopsBig;
                    BaddiesAddPercentage(BaddieType.rvPebbles, 0.3f);
                    BaddiesAddPercentage(BaddieType.rvBatty, 0.3f);
                    BaddiesAddPercentage(BaddieType.rvCyclops, 0.3f);
                    BaddiesAddPercentage(BaddieType.rvCyclopsBig, 0.1f);
                }
                else if(iLevel == 10){
                    total = 40;
                    BaddiesAddSingle(BaddieType.rvRocky);
                    BaddiesAddPercentage(BaddieType.rvPebbles, 0.25f);
                    BaddiesAddPercentage(BaddieType.rvBatty, 0.25f);
                    BaddiesAddPercentage(BaddieType.none, 0.5f);
                }
                
                break;
            case GameLand.lava:
                if(iLevel <= 2){
                    newbaddie = BaddieType.lvDevil;
                    BaddiesAddPercentage(BaddieType.lvDevil, 1.0f);
                }else if(iLevel <= 4){
                    newbaddie = BaddieType.lvLich;
                    BaddiesAddPercentage(BaddieType.lvDevil, 0.5f);
                    BaddiesAddPercentage(BaddieType.lvLich, 0.5f);
                }
                else if(iLevel <= 7){
                    newbaddie = BaddieType.lvDevilBat;
                    BaddiesAddPercentage(BaddieType.lvDevil, 0.35f);
                    BaddiesAddPercentage(BaddieType.lvLich, 0.3f);
                    BaddiesAddPercentage(BaddieType.lvDevilBat, 0.35f);
                }
                else if(iLevel <= 9){
                    newbaddie = BaddieType.lvLichBig;
                    BaddiesAddPercentage(BaddieType.lvDevil, 0.3f);
                    BaddiesAddPercentage(BaddieType.lvLich, 0.3f);
                    BaddiesAddPercentage(BaddieType.lvDevilBat, 0.3f);
                    BaddiesAddPercentage(BaddieType.lvLichBig, 0.1f);
                }
                if(iLevel == 10){
                    total = 1;
                    BaddiesAddPercentage(BaddieType.lvDevilPig, 1.0f);
                }
                break;
        }
    }
    
    /// <summary>
    /// Timer callback that spawns one queued enemy. It returns while the level is not loaded, is
    /// paused or has an empty queue. Otherwise a coin flip may skip the tick; if not, a random
    /// queue entry is spawned and removed. Non-boss spawns after level 1 may be promoted to
    /// tougher, richer champions.
    /// </summary>
    public void BaddiesAdd()
    {
		if(!bLoaded){return;}
        if(paused){return;}
        if(baddieQueue.Count == 0){return;}
        
        // Random.Range(1, 3) yields 1 or 2, so half of ticks are skipped. The first spawn is never
        // skipped, and no more than four ticks in a row are: spawnskip climbs from 0 to 4, and at
        // 4 the spawn is forced and the counter reset.
        if((UnityEngine.Random.Range(1, 3) == 1) && !bFirstBaddie && (spawnskip <= 3)){
            spawnskip++;
            return;
        }
        else{
            spawnskip = 0;
        }
        
        rndBaddie = UnityEngine.Random.Range(0, baddieQueue.Count);
        
        // The queue holds boxed enum values, which are unboxed through int before the cast back to
        // BaddieType.
        Baddie b = BaddiesAddSingle((BaddieType)(int)baddieQueue[rndBaddie]);
        
        // Remove deletes the first entry equal to the drawn value, which amounts to the same thing
        // because entries of one type are interchangeable. none entries are removed too, so each
        // one uses up a tick without spawning.
        if(baddieQueue.Count > 0){
            baddieQueue.Remove(baddieQueue[rndBaddie]);
        }
		
		//New baddie introduction
		if(bFirstBaddie && main.mapScreen == null)
		{
			StartLevelTextAndSound();
		}
	
        bFirstBaddie = false;
        
        // A none entry ends here, after the first-spawn introduction has still been triggered.
        if(b == null){return;}
        if(level > 1 && !b.boss){
            // One chance in ten gives a gold-tinted champion with double hit points and gold at
            // 70% speed. One chance in twenty gives a purple champion with four times the hit
            // points and five times the gold. Both can apply to the same enemy, giving eight times
            // the hit points and ten times the gold.
            if(UnityEngine.Random.Range(1, 11) == 10){
                if(b != null){
                    b.hitpoints = b.hitpoints * 2;
                    b.maxhitpoints = b.maxhitpoints * 2;
                    b.gold = b.gold * 2;
                    b.walkSpeed = b.walkSpeed * 0.7f;
                    
                    // Color is a struct, so the copy is edited and then written back with
                    // SetColor.
                    Color c = b.soBaddie.sprMain.color;
                    c.r = 1f;
                    c.g = 0.8f;
                    c.b = 0f;
                    
                    b.maxred = 1.0f;
                    b.maxgreen = 0.8f;
                    b.maxblue = 0.0f;
                    b.soBaddie.sprMain.SetColor(c);
                }
            }
            if(UnityEngine.Random.Range(1, 21) == 20){
                if(b != null){
                    b.hitpoints = b.hitpoints * 4;
                    b.maxhitpoints = b.maxhitpoints * 4;
                    b.gold = b.gold * 5;
                    
                    Color c = b.soBaddie.sprMain.color;
                    c.r = 1f;
                    c.g = 0.2f;
                    c.b = 1f;
                    
                    b.maxgreen = 0.2f;
                    b.maxblue = 1f;
                    
                    b.soBaddie.sprMain.SetColor(c);
                }
            }
        }
		// The charged-arrow hint is offered on spawns in level 2 for a slot that has not seen it,
		// unless another hint is up or the game is paused.
		if(main.gameLevel.hintChargedArrow == 0 && level == 2 && !showinghint && !paused)
		{
			main.StartCoroutine(ShowHintCR(Hint.charged));
		}
		
		// Both champion branches set maxgreen to something other than 1f, which is what this test
		// checks before showing the champion hint.
		if(main.gameLevel.hintChamps == 0 && b.maxgreen != 1f && !showinghint && !paused)
		{
			main.StartCoroutine(ShowHintCR(Hint.champ));
		}
	}
	
	/// <summary>
	/// Shows a one-time hint. It marks the hint as seen, in memory and in PlayerPrefs under a
	/// slot-prefixed key, and waits a moment. It then pauses spawning and aiming through the paused
	/// flag, shows the hint sprite, and waits for a click before removing the sprite and resuming.
	/// Time.timeScale is not touched, so the waits here keep running.
	/// </summary>
	public IEnumerator ShowHintCR(Hint hint)
	{
		showinghint = true;
        btnPause.Hide();
		switch(hint)
		{
			case Hint.charged:
				hintChargedArrow = 1;
				PlayerPrefs.SetInt(string.Empty+main.slot+"hintcharged", 1);
				break;
			case Hint.pandamania:
				hintPandamania = 1;
				PlayerPrefs.SetInt(string.Empty+main.slot+"hintpandamania", 1);
				break;
			case Hint.champ:
				hintChamps = 1;
				PlayerPrefs.SetInt(string.Empty+main.slot+"hintchamps", 1);
				break;
		}
		
		if(hint == Hint.charged){yield return new WaitForSeconds(3);}
		if(hint == Hint.pandamania){yield return new WaitForSeconds(1);}
		if(hint == Hint.champ){yield return new WaitForSeconds(1.5f);}
        
		paused = true;
		showinghint = true;
		aimArrow.bAiming = false;
		aimArrow.soAimArrow.Hide();
		aimArrow.soAimArrow2.Hide();
		
		SpriteObject so = new SpriteObject();
		so.Init(main, main.smUI);
		switch(hint)
		{
			case Hint.charged:
				// The charged-arrow hint is placed from the panda's height, with its world y
				// converted to a screen y that counts from the top.
				so.CreateSprite("hint", 386,86,499,270,  80, (int)(main.screenHeight-aimArrow.soPanda.trnMain.position.y - 25), 5);
				break;
			case Hint.pandamania:
				so.CreateSprite("hint", 366,106,521,359,  55, main.screenHeight-145, 5);
				break;
			case Hint.champ:
				so.CreateSprite("hint", 302,70,522,199,  100, main.screenHeight-230, 5);
				break;
		}
		
		// The other hints use fixed SD-layout positions, shifted right by 480 in HD.
		if(main.playMode == PlayMode.HD && hint != Hint.charged)
		{
			so.MoveXYInt(so.trnMain.position.x+480, so.trnMain.position.y, true);
		}
		
		DialogBox dlg = new DialogBox();
		dlg.Init(main);
		dlg.waitsecs = 15;
		yield return new WaitForSeconds(2);
		yield return main.StartCoroutine(dlg.WaitForClickCR());
		so.DestroySprite();
		int i = 0;
        // When the hint closes, every arrow still in main.arrowList gets its airTime reset to the
        // current time.
        while(i < main.arrowList.Count)
        {
            ArrowShot arrowshot = (ArrowShot)main.arrowList[i];
            arrowshot.airTime = main.time;
            i++;
        }
		btnPause.Show();
	
		showinghint = false;
        main.gameLevel.paused = false;
	}
	
	/// <summary>
	/// Marks the aim as charged once it has been held longer than aimchargetime (3.5 seconds by
	/// default) and starts the shaking effect. Returns at once if the aim is already charged.
	/// </summary>
	public void CheckAimCharge()
	{
		if(aimcharged){return;}
		if(main.time - aimtime > aimchargetime)
		{
			aimcharged = true;
			main.StartCoroutine(AimChargedCR());
		}
	}
	
	/// <summary>
	/// Tints the aim arrow orange and shakes it while aimcharged stays true. Each cycle turns the
	/// arrow and panda by a random s from -6 to 6, waits 0.08 s, then turns them back by s, so a
	/// completed cycle leaves the angle where it began.
	/// </summary>
	private IEnumerator AimChargedCR()
	{
		Color clr = aimArrow.soAimArrow.sprMain.color;
		clr.g = 0.5f;
        clr.b = 0; 
        clr.r = 0.9f;
        aimArrow.soAimArrow.sprMain.SetColor(clr);
		
		aimArrow.soAimArrow2.Hide();
		
		while(aimcharged == true)
		{
			int s = UnityEngine.Random.Range(-6, 7);
			if(aimcharged == true){
				aimArrow.fAng = aimArrow.fAng + s;
			aimArrow.soAimArrow.Rotate(aimArrow.fAng, true);
			aimArrow.RotatePanda(aimArrow.fAng);
			}
			yield return new WaitForSeconds(0.08f);
			if(aimcharged == true){
				aimArrow.fAng = aimArrow.fAng - s;
			aimArrow.soAimArrow.Rotate(aimArrow.fAng, true);
			aimArrow.RotatePanda(aimArrow.fAng);
			}
			yield return new WaitForSeconds(0.08f);
		}
	}
	
	/// <summary>
	/// Returns the upgrade level of the arrow type selected in arrowBar, or 0 for a type without a
	/// level field.
	/// </summary>
	public int GetArrowLevel()
	{
		switch (arrowType)
		{
			case ArrowType.normal:
				return normalLevel;
			case ArrowType.fire:
				return fireLevel;
			case ArrowType.frost:
				return frostLevel;
			case ArrowType.lightning:
				return lightningLevel;
			case ArrowType.volley:
				return volleyLevel;
		}
		
		return 0;
	}
	
	/// <summary>
	/// Creates and configures one enemy of the given type, storing it in the baddie field as well
	/// as returning it. none returns null without creating anything. Each case sets gold, hit
	/// points, speed, hit and break color keys, and sprite and attack frames; bosses also get a
	/// health bar. Difficulty 1 then halves hit points and cuts speed to 80%; difficulty 3 raises
	/// them by 35% and 30%.
	/// </summary>
	public Baddie BaddiesAddSingle(BaddieType bt)
	{
        if(bt == BaddieType.none){return null;}
        baddie = new Baddie();
        baddie.Init(main);
        baddie.baddieType = bt;
        // Every enemy gets these same bullseye and lucky colors, while hitColors and breakColors
        // vary by type.
        baddie.bullseyeColors.Add(new RGBColor(25,255,0,255));
        baddie.luckyColors.Add(new RGBColor(255,0,255,255));
        
        switch(bt)
        {
            //mountains
            case BaddieType.mtnSnake:
                baddie.gold = 3;
                baddie.maxhitpoints = 3;
                baddie.walkSpeed = 40;
                baddie.hitColors.Add(new RGBColor(255,0,0,255));
                baddie.CreateBaddie(bt.ToString(), 64, 32,580,203,4);
                baddie.CreateAttack(0,808,6,2,true);
                
                break;
            case BaddieType.mtnHunchy:
                baddie.gold = 8;
                baddie.maxhitpoints = 9;
                baddie.walkSpeed = 15;
                baddie.hitColors.Add(new RGBColor(255,0,0,255));
                baddie.CreateBaddie(bt.ToString(), 52, 50,0,101,8);
                baddie.CreateAttack(416,101,8,4,false);
                break;
            case BaddieType.mtnKnight:
                baddie.gold = 6;
                baddie.maxhitpoints = 6;
                baddie.walkSpeed = 70;
                baddie.hitColors.Add(new RGBColor(255,0,0,255));
                baddie.CreateBaddie(bt.ToString(), 52, 50,0,0,8);
                baddie.CreateAttack(416,0,8,2, true);
                break;
            case BaddieType.mtnKnightBig:
                baddie.gold = 15;
                baddie.maxhitpoints = 30;
                baddie.walkSpeed = 20;
                baddie.hitColors.Add(new RGBColor(255,0,0,255));
                baddie.breakColors.Add(new RGBColor(0,0,255,255));
                baddie.CreateBaddie(bt.ToString(), 72, 70, 0,203, 8);
                baddie.CreateAttack(0,343,8,4,true);
                break;
            case BaddieType.mtnRider:
                // Boss entries set boss, which adds the health bar further down, and pay far more
                // gold than regular enemies: 350 here.
                baddie.gold = 350;
                baddie.maxhitpoints = 450;
                baddie.walkSpeed = 20;
                baddie.boss = true;

                baddie.hitColors.Add(new RGBColor(179,181,149,255));
                baddie.hitColors.Add(new RGBColor(244,243,226,255));
                baddie.breakColors.Add(new RGBColor(98, 98, 98,255));
                baddie.breakColors.Add(new RGBColor(34, 34, 34,255));
                baddie.CreateBaddie(bt.ToString(), 146,160, 0, 488, 7);
                baddie.CreateAttack(0,648,6,2,true);
                break;
            //dunes
            case BaddieType.dnSandChick:
                baddie.gold = 4;
                baddie.maxhitpoints = 15;
                baddie.walkSpeed = 70;
                baddie.hitColors.Add(new RGBColor(255,0,0,255));
                baddie.CreateBaddie(bt.ToString(), 52, 50,0,0,8);
                baddie.CreateAttack(417,0,8,2,true);
                break;
            case BaddieType.dnMummy:
                baddie.gold = 8;
                baddie.maxhitpoints = 30;
                baddie.walkSpeed = 10;
                baddie.hitColors.Add(new RGBColor(255,0,0,255));
                baddie.CreateBaddie(bt.ToString(), 52, 50, 0,100, 8);
                baddie.CreateAttack(417,100,8,2,true);
                break;
            case BaddieType.dnBigRed:
                baddie.gold = 7;
                baddie.maxhitpoints = 25;
                baddie.walkSpeed = 25;
                baddie.hitColors.Add(new RGBColor(255,0,0,255));
                baddie.breakColors.Add(new RGBColor(0,0,255,255));
                baddie.CreateBaddie(bt.ToString(), 53, 52,0,203, 8);
                baddie.CreateAttack(0,307,8,3,false);
                break;
			case BaddieType.dnVulture:
                baddie.gold = 4;
                baddie.maxhitpoints = 15;
                baddie.walkSpeed = 90;
                baddie.flying = true;
                baddie.animateSpeed = 0.15f;
                baddie.hitColors.Add(new RGBColor(255,0,0,255));
                baddie.CreateBaddie(bt.ToString(), 63, 30, 0, 809, 8);
                baddie.CreateAttack(0,809,1,3,false);
                break;
            case BaddieType.dnDusty:
                baddie.gold = 450;
                baddie.maxhitpoints = 800;
                baddie.walkSpeed = 150;
                baddie.boss = true;
                baddie.hitColors.Add(new RGBColor(0,0,0,255));
                baddie.hitColors.Add(new RGBColor(250, 250, 250,255));
                baddie.breakColors.Add(new RGBColor(127, 85, 25,255));
                baddie.breakColors.Add(new RGBColor(246, 167, 55,255));
                baddie.breakColors.Add(new RGBColor(194, 127, 33,255));
                baddie.CreateBaddie(bt.ToString(), 146, 160, 0,648, 5);
                baddie.CreateAttack(0,488,5,2,true);
                break;
            //ice
            case BaddieType.icePenguin:
                baddie.gold = 8;
                baddie.maxhitpoints = 15;
                baddie.walkSpeed = 120;
                baddie.hitColors.Add(new RGBColor(255,0,0,255));
                baddie.CreateBaddie(bt.ToString(), 52, 50, 0,0, 8);
                baddie.CreateAttack(417,0,8,2,true); 
                break;
            case BaddieType.iceSnowman:
                baddie.gold = 12;
                baddie.maxhitpoints = 20;
                baddie.walkSpeed = 50;
                baddie.hitColors.Add(new RGBColor(255,0,0,255));
                baddie.CreateBaddie(bt.ToString(), 52, 50, 0,100, 8);
                baddie.CreateAttack(417,100,8,2,false);
                break;
            case BaddieType.iceSnowmanBig:
                baddie.gold = 16;
                baddie.maxhitpoints = 40;
                baddie.walkSpeed = 20;
                baddie.hitColors.Add(new RGBColor(255,0,0,255));
                baddie.breakColors.Add(new RGBColor(0,0,255,255));
                baddie.CreateBaddie(bt.ToString(), 72, 70, 0,203, 8);
                baddie.CreateAttack(0,343,8,2,false);
                break;
            case BaddieType.iceFox:
                baddie.gold = 14;
                baddie.maxhitpoints = 36;
                baddie.walkSpeed = 120;
                baddie.hitColors.Add(new RGBColor(255,0,0,255));
                baddie.CreateBaddie(bt.ToString(), 52, 50, 0,807, 8);
                baddie.CreateAttack(417,807,8,2,true);
                break;
            case BaddieType.iceAbominable:
                baddie.gold = 550;
                baddie.maxhitpoints = 1100;
                baddie.walkSpeed = 50;
                baddie.boss = true;
                baddie.hitColors.Add(new RGBColor(129, 226, 238,255));
                baddie.breakColors.Add(new RGBColor(0, 55, 75,255));
                baddie.breakColors.Add(new RGBColor(255, 255, 255,255));
                baddie.breakColors.Add(new RGBColor(227, 231, 240,255));
                baddie.breakColors.Add(new RGBColor(194, 127, 3,255));
                baddie.CreateBaddie(bt.ToString(), 146, 160, 0,488, 5);
                baddie.CreateAttack(0,648,5,4,false);
                break;
            //rock valley
            case BaddieType.rvPebbles:
                baddie.gold = 10;
                baddie.maxhitpoints = 35;
                baddie.walkSpeed = 30;
                baddie.hitColors.Add(new RGBColor(255,0,0,255));
                baddie.CreateBaddie(bt.ToString(), 40, 38, 0,0, 8);
                baddie.CreateAttack(321,0,8,2,true);
                break;
            case BaddieType.rvCyclops:
                baddie.gold = 18;
                baddie.maxhitpoints = 62;
                baddie.walkSpeed = 60;
                baddie.hitColors.Add(new RGBColor(255,0,0,255));
                baddie.CreateBaddie(bt.ToString(), 52, 50, 0,80, 8);
                baddie.CreateAttack(417,80,8,2,true);
                break;
            case BaddieType.rvCyclopsBig:
                baddie.gold = 25;
                baddie.maxhitpoints = 95;
                baddie.walkSpeed = 60;
                baddie.hitColors.Add(new RGBColor(255,0,0,255));
                baddie.breakColors.Add(new RGBColor(0,0,255,255));
                baddie.CreateBaddie(bt.ToString(), 72, 70, 0,182, 8);
                baddie.CreateAttack(0,322,8,2,true);
                break;
            case BaddieType.rvBatty:
                baddie.gold = 12;
                baddie.maxhitpoints = 28;
                baddie.walkSpeed = 100;
                baddie.flying = true;
                baddie.hitColors.Add(new RGBColor(255,0,0,255));
                baddie.CreateBaddie(bt.ToString(), 64, 32, 641,0, 4);
                baddie.CreateAttack(641,0,1,2,false);
                break;
            case BaddieType.rvRocky:
                baddie.gold = 650;
                baddie.maxhitpoints = 1200;
                baddie.walkSpeed = 10;
                baddie.animateSpeed = 0.15f;
                baddie.boss = true;
                baddie.hitColors.Add(new RGBColor(255,0,0,255));
                baddie.hitColors.Add(new RGBColor(122,0,0,255));
                baddie.breakColors.Add(new RGBColor(92, 68, 36,255));
                baddie.breakColors.Add(new RGBColor(143, 106, 57,255));
                baddie.breakColors.Add(new RGBColor(46, 34, 18,255));
                baddie.CreateBaddie(bt.ToString(), 146,160, 0, 468, 7);
                baddie.CreateAttack(0,627,6,1000,false);
                break;
            //lava
            case BaddieType.lvDevil:
                baddie.gold = 18;
                baddie.maxhitpoints = 65;
                baddie.walkSpeed = 80;
                baddie.hitColors.Add(new RGBColor(255,0,0,255));
                baddie.CreateBaddie(bt.ToString(), 52, 50, 0,0, 8);
                baddie.CreateAttack(417,0,4,2,true);
                break;
            case BaddieType.lvLich:
                baddie.gold = 21;
                baddie.maxhitpoints = 70;
                baddie.walkSpeed = 60;
                baddie.hitColors.Add(new RGBColor(255,0,0,255));
                baddie.CreateBaddie(bt.ToString(), 52, 50, 0,100, 8);
                baddie.CreateAttack(417,100,8,2,false);
                baddie.flying = true;
                break;
            case BaddieType.lvLichBig:
                baddie.gold = 24;
                baddie.maxhitpoints = 120;
                baddie.walkSpeed = 60;
                baddie.hitColors.Add(new RGBColor(255,0,0,255));
                baddie.CreateBaddie(bt.ToString(), 72, 70, 0,203, 8);
                baddie.CreateAttack(0,343,8,2,false);
                break;
            case BaddieType.lvDevilBat:
                baddie.gold = 18;
                baddie.maxhitpoints = 50;
                baddie.walkSpeed = 70;
                baddie.flying = true;
                baddie.hitColors.Add(new RGBColor(255,0,0,255));
                baddie.CreateBaddie(bt.ToString(), 64, 32, 0,808, 4);
                baddie.CreateAttack(0,808,1,2,false);
                break;
            case BaddieType.lvDevilPig:
                baddie.gold = 2000;
                baddie.maxhitpoints = 1500;
                baddie.walkSpeed = 10;
                baddie.animateSpeed = 0.15f;
                baddie.boss = true;
                baddie.hitColors.Add(new RGBColor(255, 234, 0,255));
                baddie.hitColors.Add(new RGBColor(190, 130, 0,255));
                baddie.breakColors.Add(new RGBColor(216, 0, 0,255));
                baddie.breakColors.Add(new RGBColor(122,0, 0,255));
                
                baddie.CreateBaddie(bt.ToString(), 146,160, 0, 488, 5);
                baddie.CreateAttack(0,648,4,8,false);
                break;
            //boss
            case BaddieType.lvSpikeShield:
                baddie.maxhitpoints = 90000;
                baddie.walkSpeed = 10;
                baddie.animateSpeed = 5f;
                baddie.boss = true;
                baddie.hitColors.Add(new RGBColor(255, 255, 255,255));
                baddie.breakColors.Add(new RGBColor(38, 0, 0,255));
                baddie.breakColors.Add(new RGBColor(105,0, 0,255));
                
                baddie.CreateBaddie(bt.ToString(), 64,196, 576, 207, 1);
                break;
        }
        
        //add health bar to boss
        if(baddie.boss){
            
            baddie.CreateBossHPBar();
        }
        
        // Example: the mountain boss, with 450 hit points and speed 20, becomes 225 and 16 on
        // difficulty 1, or 607 and 26 on difficulty 3, each truncated by the int casts.
        if(main.difficulty == 1){
            baddie.maxhitpoints = (int)(baddie.maxhitpoints * 0.5f);
            baddie.hitpoints = baddie.maxhitpoints;
            baddie.walkSpeed = (int)(baddie.walkSpeed * 0.8f);
        }
        if(main.difficulty == 3){
            baddie.maxhitpoints = (int)(baddie.maxhitpoints * 1.35f);
            baddie.hitpoints = baddie.maxhitpoints;
            baddie.walkSpeed = (int)(baddie.walkSpeed * 1.3f);
        }
        return baddie;
	}
	
	/// <summary>
	/// Returns the path color that the background textures use for the current level's land, for
	/// comparison in FillTerrainHeights. The same clr object is returned each time, and a level
	/// outside 1 to 50 leaves its previous color unchanged.
	/// </summary>
	public RGBColor GetTerrainColor()
	{
		if(level >= 1 && level <= 10){
            clr.SetColorInt(69, 125, 61, 255);
        }
        if(level >= 11 && level <= 20){
            clr.SetColorInt(229, 135, 0, 255);
        }
        if(level >= 21 && level <= 30){
            clr.SetColorInt(144, 168, 186, 255);
        }
        if(level >= 31 && level <= 40){
            clr.SetColorInt(135, 102, 60, 255);
        }
        if(level >= 41 && level <= 50){
            clr.SetColorInt(198, 23, 0, 255);
        }
        return clr;
	}
    
    /// <summary>
    /// For each column, scans a band of background texture rows upward from farY+adjustY. The first
    /// pixel whose color equals the land's path color gives that column's height, offset by the gap
    /// between the screen height and the background sprite height. Columns with no match get farY.
    /// </summary>
    private void FillTerrainHeights()
    {
        soBackground.Show();
        Texture2D tex = (Texture2D)smBackground.material.GetTexture("_MainTex");
        rgbPathColor = GetTerrainColor();
        bFound = false;
        
        int width = main.screenWidth;
        int height = main.screenHeight;
        int adjustY = 192;
        int farY = 46;
        int nearY = 274;
        if(main.playMode == PlayMode.HD){
            width = 960;
            height = 640;
            adjustY = 384;
            farY = farY*2;
            nearY = nearY*2;
        }
        
        // The loop counters x and y are class fields rather than locals.
        for (x = 0 ; x < width ; x=x+1){
            bFound = false;
            // Only a band of rows is searched: 238 to 465 in SD and 476 to 931 in HD. GetPixel
            // counts texture rows from the bottom.
            for (y = farY+adjustY; y < nearY+adjustY; y=y+1){
				pixel.SetColorFromColor(tex.GetPixel(x, y));
                if( pixel.IsEqualTo(rgbPathColor))
                {
                    // Example in SD, with screen and sprite both 320 high: a match at row 300
                    // stores 300 - 192 = 108. Setting y past the band then ends the inner loop at
                    // the first match.
                    terrainHeights[x] = (y-adjustY)+(height-(int)(soBackground.sprMain.height));
                    y = nearY+1+adjustY;
                    bFound = true;
                }
            }
            //stop collisions from messing up the road colors.
            if(!bFound){
                // The fallback is 46 in SD and 92 in HD.
                terrainHeights[x] = farY;
            }
        }
    }
	
	/// <summary>
	/// Routes a press to whichever layer is active and returns 1 only when an upgrade-screen button
	/// took it. Dialog buttons are offered the press first. Gameplay input is reached only once the
	/// level is loaded and disableUI is false. dlg must be non-null here, because btnSkipBossIntro
	/// is read from it unconditionally.
	/// </summary>
	public int OnMouseDown(Vector3 xy)
	{
		mouseDown = true;
		int returnType = 0;

		// On the upgrade screen the first buy button that accepts the press wins. Pressing an
		// arrow-bar slot or the tower also enlarges the matching buy button as feedback, and
		// OnMouseUp resets those sizes.
		if(levelEnd && dlg.btnNormalBuy != null)
		{
			if(dlg.btnDoneUpgrade.OnMouseDown(xy)){returnType = 1;}
			else if(dlg.btnNormalBuy.OnMouseDown(xy)){returnType = 1;}
			else if(dlg.btnFireBuy.OnMouseDown(xy)){returnType = 1;}
			else if(dlg.btnIceBuy.OnMouseDown(xy)){returnType = 1;}
			else if(dlg.btnLightningBuy.OnMouseDown(xy)){returnType = 1;}
			else if(dlg.btnVolleyBuy.OnMouseDown(xy)){returnType = 1;}
			else if(dlg.btnTowerBuy.OnMouseDown(xy)){returnType = 1;}
			else if(dlg.btnSellAll.OnMouseDown(xy)){returnType = 1;}
			if(dlg.btnUpgradeConfirmBuy != null)
			{
				dlg.btnUpgradeConfirmBuy.OnMouseDown(xy);
			}
			
			if(arrowBar.btnArrows[0].Contains(xy)){
				dlg.btnNormalBuy.ScaleButton(dlg.btnNormalBuy.soNormal);
			}
			if(arrowBar.btnArrows[1].Contains(xy)){
				dlg.btnFireBuy.ScaleButton(dlg.btnFireBuy.soNormal);
			}
			if(arrowBar.btnArrows[2].Contains(xy)){
				dlg.btnIceBuy.ScaleButton(dlg.btnIceBuy.soNormal);
			}
			if(arrowBar.btnArrows[3].Contains(xy)){
				dlg.btnLightningBuy.ScaleButton(dlg.btnLightningBuy.soNormal);
			}
			if(arrowBar.btnArrows[4].Contains(xy)){
				dlg.btnVolleyBuy.ScaleButton(dlg.btnVolleyBuy.soNormal);
			}
			
			if(dlg.btnTower.Contains(xy)){
				dlg.btnTowerBuy.ScaleButton(dlg.btnTowerBuy.soNormal);
			}
		}
		
		if(dlg.btnSkipBossIntro != null)
        {
            dlg.btnSkipBossIntro.OnMouseDown(xy);
        }
        
		// The score screen's buttons take presses only after the level has ended and that screen
		// exists.
		if(levelEnd && dlg.btnScoreDone != null){
			dlg.btnScoreDone.OnMouseDown(xy);
			dlg.btnToggle.OnMouseDown(xy);
			dlg.btnRank.OnMouseDown(xy);
		}
		
		if(paused && dlg.btnDoneUpgrade != null)
		{
			dlg.btnDoneUpgrade.OnMouseDown(xy);
		}
		
		// Everything below is gameplay input, which is blocked until the level has loaded and
		// while input is disabled.
		if(!bLoaded || disableUI)
        {
			return 0;
		}
        // A down clickState lets OnMouseMove start aiming on a drag; xyDown records where that
        // drag began.
        clickState = ClickState.down;
        aimArrow.xyDown = xy;
        
        arrowBar.OnMouseDown(xy);
        btnPause.OnMouseDown(xy);
		
		if(paused)
		{
			if(btnOpenF != null){btnOpenF.OnMouseDown(xy);}
		}
		
		if(!paused)
		{
			if(btnPandamania != null){btnPandamania.OnMouseDown(xy);}
		}
		
		return returnType;
	}
	
	/// <summary>
	/// Completes a press in the same layer order as OnMouseDown. On the upgrade screen, a release
	/// on a buy button, an arrow-bar slot or the tower buys that upgrade; the done button finishes
	/// the screen, and sell-all passes ArrowType.none. Gameplay releases then go to the aiming
	/// arrow while aiming, and otherwise to the arrow bar, pause button, dashboard button and
	/// Pandamania button.
	/// </summary>
	public void OnMouseUp(Vector3 xy)
	{
		if(levelEnd && dlg.btnNormalBuy != null)
		{
			if(dlg.btnDoneUpgrade.OnMouseUp(xy)){
					main.gameAudio.StopSound();
					dlg.bUpgradeDone = true;
			}
			else if(dlg.btnNormalBuy.OnMouseUp(xy)){
				dlg.UpgradeBuyClick(ArrowType.normal);
			}
			else if(dlg.btnFireBuy.OnMouseUp(xy)){
				dlg.UpgradeBuyClick(ArrowType.fire);
			}
			else if(dlg.btnIceBuy.OnMouseUp(xy)){
				dlg.UpgradeBuyClick(ArrowType.frost);
			}
			else if(dlg.btnLightningBuy.OnMouseUp(xy)){
				dlg.UpgradeBuyClick(ArrowType.lightning);
			}
			else if(dlg.btnVolleyBuy.OnMouseUp(xy)){
				dlg.UpgradeBuyClick(ArrowType.volley);
			}
			else if(dlg.btnTowerBuy.OnMouseUp(xy)){
				dlg.UpgradeBuyClick(ArrowType.pandamonium);
			}
			else if(dlg.btnSellAll.OnMouseUp(xy)){
				dlg.UpgradeBuyClick(ArrowType.none);
			}
			else if(arrowBar.btnArrows[0].Contains(xy)){
				dlg.UpgradeBuyClick(ArrowType.normal);
			}
			else if(arrowBar.btnArrows[1].Contains(xy)){
				dlg.UpgradeBuyClick(ArrowType.fire);
			}
			else if(arrowBar.btnArrows[2].Contains(xy)){
				dlg.UpgradeBuyClick(ArrowType.frost);
			}
			else if(arrowBar.btnArrows[3].Contains(xy)){
				dlg.UpgradeBuyClick(ArrowType.lightning);
			}
			else if(arrowBar.btnArrows[4].Contains(xy)){
				dlg.UpgradeBuyClick(ArrowType.volley);
			}
			else if(dlg.btnTower.Contains(xy)){
				dlg.UpgradeBuyClick(ArrowType.pandamonium);
			}
			
			// This always undoes any enlargement OnMouseDown applied to the buy buttons.
			dlg.btnNormalBuy.soNormal.ResetSize();
			dlg.btnFireBuy.soNormal.ResetSize();
			dlg.btnIceBuy.soNormal.ResetSize();
			dlg.btnLightningBuy.soNormal.ResetSize();
			dlg.btnVolleyBuy.soNormal.ResetSize();
			dlg.btnTowerBuy.soNormal.ResetSize();
			
			if(dlg.btnUpgradeConfirmBuy != null)
			{
				if(dlg.btnUpgradeConfirmBuy.OnMouseUp(xy))
				{
					dlg.ConfirmBuy();
				}
			}
		}
		
		if(dlg.btnSkipBossIntro != null && dlg.btnSkipBossIntro.OnMouseUp(xy))
        {
            main.gameAudio.PlaySound(SoundFX.btnClick);
            // Skipping the boss intro stops the dialog's coroutines before its cleanup, so the
            // intro sequence does not carry on afterward.
            dlg.StopAllCoroutines();
            dlg.BossIntroCleanup();
            main.logFlurryEvnt("BossIntroSkipped", "1");
        }
        
        
		
		if(levelEnd && dlg.btnScoreDone != null){
			if(dlg.btnScoreDone.OnMouseUp(xy))
			{
				main.gameAudio.PlaySound(SoundFX.btnClick);
				dlg.CloseScore();
			}
			else if(dlg.btnRank.OnMouseUp(xy))
			{
				// The rank button opens the dashboard on the leaderboard for the current level.
				OpenFeint.LaunchDashboardWithLeaderboardID((long)main.GetLeaderBoardID(main.gameLevel.level));
			}
			else if(dlg.btnToggle.OnMouseUp(xy))
			{
				main.gameAudio.PlaySound(SoundFX.btnClick);
				dlg.ToggleScore();
			}
		}
		
		// While paused, releasing on the dialog's done button closes the enemy introduction.
		if(paused && dlg.btnDoneUpgrade != null){
			if(dlg.btnDoneUpgrade.OnMouseUp(xy))
			{
				dlg.CloseBaddieIntro();
				main.gameAudio.PlaySound(SoundFX.btnClick);
			}
		}
		
		if(!bLoaded || disableUI)
        {
			return;
		}
        clickState = ClickState.none;
        // The arrow bar receives the release only when not aiming, so a release that ends an aim
        // goes to aimArrow alone.
        if(!aimArrow.bAiming)
        {
            arrowBar.OnMouseUp(xy);
        }
		
		if(aimArrow.bAiming)
        {
            aimArrow.OnMouseUp(xy);
        }
        else{
            if(btnPause.OnMouseUp(xy)){
                main.gameAudio.PlaySound(SoundFX.btnClick);
                // Each click on the pause button flips paused and calls the matching pause or
                // resume routine.
                paused = !paused;
                if(paused){PauseGame();}
                else{UnPauseGame();}
            }
    			
    		if(paused){
    			if(btnOpenF != null && btnOpenF.OnMouseUp(xy))
    			{
    				OpenFeint.LaunchDashboard();
    			}
    		}
    		
    		if(!paused && btnPandamania != null && !aimArrow.bAiming){
    			if(btnPandamania.OnMouseUp(xy)){
    				Pandamania();
    			}
    		}
        }
    }
    
    /// <summary>
    /// Brings the overlay manager to z -16, in front of the UI at -15, and loads the paused screen
    /// and a dashboard button into it. It then pauses the music and sets Time.timeScale to 0, which
    /// stalls time-scaled waits until UnPauseGame.
    /// </summary>
    public void PauseGame()
    {
        smOverlay.transform.position = new Vector3(0,0,-16);
        smOverlay.material = (Material)Resources.Load("matPaused");
        smOverlay.renderer.material = smOverlay.material;
        
        soPaused = new SpriteObject();
        soPaused.Init(main, smOverlay);
        if(main.playMode == PlayMode.HD)
        {
            soPaused.CreateSprite("Paused", 480,320,0,0,222,0,100);
        }
        else{
            soPaused.CreateSprite("Paused", 480,320,0,0,0,0,100);
        }
        
        btnOpenF = new UIButton();
		btnOpenF.Init(main, smOverlay, "btnMapOpenF");
        // This x works out to the background sprite width minus 54, for example 426 with a
        // 480-wide background, which puts the button against its right edge.
        btnOpenF.CreateNormal(54,46,0,464,main.screenWidth-54-(main.screenWidth-(int)soBackground.sprMain.width),0,101);
        // The button is created on every platform but shown only on iPhone.
        if(Application.platform != RuntimePlatform.IPhonePlayer){ btnOpenF.Hide(); }

        smOverlay.SortDrawingOrder();
        
        main.asMusic.Pause();
        
        Time.timeScale = 0;
    }
    
	/// <summary>
	/// Must follow PauseGame, because it destroys the soPaused and btnOpenF that PauseGame created.
	/// It then parks the overlay far off-screen again.
	/// </summary>
	public void UnPauseGame()
	{
		main.asMusic.Play();
		
		Time.timeScale = 1;
		smOverlay.transform.position = new Vector3(1000,1000,1000);
       
        soPaused.DestroySprite();soPaused = null;
        btnOpenF.Destroy(); btnOpenF = null;
	}

	/// <summary>
	/// Spends the earned Pandamania. Clears the combo and meter, moves the button off-screen and
	/// hides it, disables input, and starts PandamaniaCR to run the volley.
	/// </summary>
	public void Pandamania()
	{
        combo = 0;
        pLevel = 0;
        main.gameLevel.UpdateCombo();
        btnPandamania.Hide();
        btnPandamania.soNormal.MoveX(-1000, true);
        btnPandamania.soNormal.Hide();
        if(soPandamaniaLevel != null)soPandamaniaLevel.Hide();
	    main.gameLevel.DisableUI();
        main.gameLevel.combo = 0;
        
        main.StartCoroutine(PandamaniaCR());
	}
    
	/// <summary>
	/// Fires the Pandamania volley through a ShootArrow, polling every 0.1 s until shooting ends.
	/// At level 5 an extra pass 2 runs first, with the panda's arm raised and the 5x banner; then
	/// every level runs pass 1, and afterward the arm pose is restored. The UI is re-enabled and
	/// the level cleared only when main.pandaMonium is set at the end.
	/// </summary>
	private IEnumerator PandamaniaCR()
	{	
        // The level is read once at the start, so later changes to iPandamaniaLevel do not alter
        // this run.
        int pl = iPandamaniaLevel;
        //aim
        ShootArrow shoot = new ShootArrow();
        shoot.Init(main);
		int offset = 200;
        if(main.playMode == PlayMode.HD)offset = 300;
        //dance 5X
        if(pl == 5)
		{
            //Arm up
            aimArrow.soPanda.ChangeUVMap(30,40,991,296);
            aimArrow.soPandaArms.ChangeUVMap(106,36,917,337);
            aimArrow.soPandaArms.MoveY(aimArrow.soPandaArms.trnMain.position.y-3, true);
            //Fire
            shoot.pandamaniaPass = 2;
			shoot.Fire(-1, -1, -68, offset, main.gameLevel.aimArrow.soPanda, ArrowType.pandamonium, iPandamaniaLevel);
			gameFeedback.ShowFeedback(FeedbackType.pandaMonium5x, new Vector2(240, 160));
			while(shoot.shooting == true){
				yield return new WaitForSeconds(0.1f); 
			}
		}
        //dance normal
        shoot.pandamaniaPass = 1;
        shoot.Fire(-1, -1, -68, offset, main.gameLevel.aimArrow.soPanda, ArrowType.pandamonium, iPandamaniaLevel);
        if(pl != 5)
		{
			gameFeedback.ShowFeedback(FeedbackType.pandaMonium, new Vector2(main.screenWidth/2, main.screenHeight/2));
		}
        
        while(shoot.shooting == true){
            yield return new WaitForSeconds(0.1f); 
        }
		if(pl == 5)
		{
            //Arm back
            aimArrow.soPanda.ChangeUVMap(32,40,755,165);
            aimArrow.soPandaArms.ChangeUVMap(80,46,505,335);
            aimArrow.soPandaArms.MoveY(aimArrow.soPandaArms.trnMain.position.y+3, true);
        }
        if(main.pandaMonium){
            main.pandaMonium = false;
            main.gameLevel.EnableUI();
            main.gameLevel.iPandamaniaLevel = 0;
        }
	}
    
    
    /// <summary>
    /// While a press is held, each move is fed to aimArrow.Aim. Once Aim returns true, the arrow
    /// bar and pause button receive a release at (0,0,0), so the press that began the drag is not
    /// left on them.
    /// </summary>
    public void OnMouseMove(Vector3 xy)
    {
        if(!bLoaded || disableUI)
        {
            return;
        }
        if (clickState == ClickState.down && aimArrow.Aim(xy))
        {
            arrowBar.OnMouseUp(new Vector3(0,0,0));
            btnPause.OnMouseUp(new Vector3(0,0,0));
        }
    }
    
    /// <summary>
    /// Forwards the end of charging to the aiming arrow, but only while an aim is in progress.
    /// </summary>
    public void OnArrowChargingDone()
    {
        if(aimArrow.bAiming)
        {
            aimArrow.OnChargingDone();
        }
    }
    
    /// <summary>
    /// Timer callback that drifts the three clouds right by 1, 1.5 and 2 units per tick, roughly
    /// 30, 45 and 60 per second at the 0.033 s interval. Once a cloud's centre passes the right
    /// edge by half its width, it wraps to just off the left edge. Does nothing for dunes, before
    /// loading, while paused, or while the first cloud is hidden.
    /// </summary>
    public void UpdateClouds()
    {
        if(gameLand == GameLand.dunes || !bLoaded || paused){return;}
        if(soCloud1.hidden){return;}
        
        int adjuster = 0;
        
        cloudX = soCloud1.trnMain.position.x + 1;
        if(soCloud1.trnMain.position.x > main.screenWidth - 1 - adjuster + soCloud1.sprMain.width/2){
            cloudX = -(soCloud1.sprMain.width/2)-adjuster;
        }
        soCloud1.MoveX(cloudX, true);
        
        cloudX = soCloud2.trnMain.position.x + 1.5f;
        if(soCloud2.trnMain.position.x > main.screenWidth - 1 - adjuster + soCloud2.sprMain.width/2){
            cloudX = -(soCloud2.sprMain.width/2)-adjuster;
        }
        soCloud2.MoveX(cloudX, true);
        
        cloudX = soCloud3.trnMain.position.x + 2;
        if(soCloud3.trnMain.position.x > main.screenWidth - 1 - adjuster + soCloud3.sprMain.width/2){
            cloudX = -(soCloud3.sprMain.width/2)-adjuster;
        }
        soCloud3.MoveX(cloudX, true);
    }
    
	/// <summary>
	/// Refills tower health for the current land and upgrade level, and restores the health bar to
	/// full width at its starting position.
	/// </summary>
	private void TowerHPReset()
	{
		towerHitPoints = GetTowerHitpoints(gameLand, 0);
		towerHitPointsMax = towerHitPoints;
		soHealthBar.ChangeUVMap(barWidth, soHealthBar.screenHeight, 1, 91);
    	soHealthBar.MoveXYScreenInt(8, 10, true);
	}
	
	/// <summary>
	/// Applies one enemy's hit to the tower. It picks damage by type, scales it by difficulty,
	/// shakes the tower, shrinks the health bar to the remaining share, and calls LevelDeath at
	/// zero. It does nothing once health is already 0. Types without a case reuse whatever hpdamage
	/// holds from the previous call.
	/// </summary>
	public void TowerDamage(BaddieType baddieType)
	{
	    if(towerHitPoints <= 0){return;}
        switch(baddieType)
        {
            //mountains
            case BaddieType.mtnSnake:
                hpdamage = 3;
                break;
            case BaddieType.mtnHunchy:
                hpdamage = 5;
                break;
            case BaddieType.mtnKnight:
                hpdamage = 5;
                break;
            case BaddieType.mtnKnightBig:
                hpdamage = 10;
                break;
            case BaddieType.mtnBatty:
                hpdamage = 5;
                break;
            case BaddieType.mtnRider:
                hpdamage = 45;
                break;
            //dunes
            case BaddieType.dnDusty:
                hpdamage = 0;
                break;
            case BaddieType.dnVulture:
                hpdamage = 8;
                break;
            case BaddieType.dnSandChick:
                hpdamage = 8;
                break;
            case BaddieType.dnBigRed:
                hpdamage = 12;
                break;
            //ice
            case BaddieType.iceAbominable:
                hpdamage = 8;
                break;
            case BaddieType.iceFox:
                hpdamage = 5;
                break;
            case BaddieType.icePenguin:
                hpdamage = 25;
                break;
            case BaddieType.iceSnowman:
                hpdamage = 6;
                break;
            case BaddieType.iceSnowmanBig:
                hpdamage = 10;
                break;
            //rock valley
            case BaddieType.rvRocky:
                hpdamage = 13;
                break;
            case BaddieType.rvPebbles:
                hpdamage = 5;
                break;
            case BaddieType.rvCyclopsBig:
                hpdamage = 10;
                break;
            case BaddieType.rvCyclops:
                hpdamage = 7;
                break;
            case BaddieType.rvBatty:
                hpdamage = 3;
                break;
            //lava
            case BaddieType.lvDevilPig:
                hpdamage = 13;
                break;
            case BaddieType.lvDevil:
                hpdamage = 8;
                break;
            case BaddieType.lvDevilBat:
                hpdamage = 6;
                break;
            case BaddieType.lvLich:
                hpdamage = 6;
                break;
            case BaddieType.lvLichBig:
                hpdamage = 15;
                break;
        }
        
        // Example: iceSnowmanBig's 10 becomes 8 on difficulty 1 and 13 on difficulty 3, truncated
        // by the int casts.
        if(main.difficulty == 1){
            hpdamage = (int)(hpdamage*0.8f);
        }
        if(main.difficulty == 3){
            hpdamage = (int)(hpdamage*1.3f);
        }
        
        towerHitPoints = towerHitPoints - hpdamage;
        main.StartCoroutine(ShakeTower());
        if(towerHitPoints <= 0){
            towerHitPoints = 0;
            xhp = 0;
        }
        else
        {
            // Example: 175 of 350 health on a 120-pixel bar gives xhp 60. The bar then moves to 8
            // + 30, which keeps its shortened width anchored at the left.
            xhp = (float)towerHitPoints / (float)towerHitPointsMax;
            xhp = barWidth * xhp;
        }
        soHealthBar.MoveXInt(8+xhp/2, true);
		soHealthBar.ChangeUVMap((int)xhp, soHealthBar.screenHeight, 1, 91);
        
        if(towerHitPoints <= 0){
            LevelDeath();
        }
	}
	
	/// <summary>
	/// Sinks the tower by cropping its sprite height two pixels per step, from full height down,
	/// while keeping it seated on the path. Meanwhile the panda parts spin by growing random angles
	/// and ride down with it. Each step waits 0.015 s, and the level death dialog opens at the end.
	/// </summary>
	private IEnumerator TowerFallDownCR()
	{
		
		if(btnPandamania != null){btnPandamania.Hide();}
		
		int rot1 = 20;
		int rot2 = 40;
		int rot3 = 60;
		int iHalf = (int)(soTower.sprMain.height/2);
		
		for(int i = iHalf; i > 0; i--)
		{
			
			// Main's terrainHeights at the tower's x keeps the shrinking sprite on the ground.
			float tpos = main.terrainHeights[(int)soTower.trnMain.position.x];
			tpos = tpos + (soTower.sprMain.height/2) * soTower.trnMain.localScale.x - 2;
			soTower.ChangeUVMap((int)soTower.sprMain.width, i*2, soTower.texX, soTower.texY);
			
			int xOff = 0;
			
			soTower.MoveXYInt(soTower.trnMain.position.x-xOff, tpos-10, true);
			
			
			aimArrow.soPanda.Rotate(rot1+UnityEngine.Random.Range(-25,45), true);
			aimArrow.soPandaArms.Rotate(rot2+UnityEngine.Random.Range(-45,25), true);
			aimArrow.soPandaLegs.Rotate(rot3+UnityEngine.Random.Range(-15,35), true);
			
			aimArrow.soPanda.MoveY(tpos+(soTower.sprMain.height/2), true);
			aimArrow.soPandaArms.MoveY(tpos+(soTower.sprMain.height/2), true);
			aimArrow.soPandaLegs.MoveY(tpos+(soTower.sprMain.height/2), true);
			
			rot1 = rot1 + 20;
			rot2 = rot2 + 40;
			rot3 = rot3 + 60;
			yield return new WaitForSeconds(0.015f);
		}
		
		dlg = new DialogBox();
		dlg.Init(main);
		dlg.ShowSequence(DialogSequence.levelDeath);
	}
	
	/// <summary>
	/// Jolts the tower and the three panda sprites by alternating +3 and -3 on x over six 0.03 s
	/// steps, so they end where they started.
	/// </summary>
	private IEnumerator ShakeTower()
	{
		bool left = true;
		
		int xOff = 0;
		
		for(int i = 0; i < 6; i=i+1)
		{
			int amount;
			if(left == true){
				amount = 3;
			}else{
				amount = -3;
			}
			soTower.MoveXInt(soTower.trnMain.position.x+amount-xOff, true);
            aimArrow.soPanda.MoveXInt(aimArrow.soPanda.trnMain.position.x+amount-xOff, true);
			aimArrow.soPandaArms.MoveXInt(aimArrow.soPandaArms.trnMain.position.x+amount-xOff, true);
			aimArrow.soPandaLegs.MoveXInt(aimArrow.soPandaLegs.trnMain.position.x+amount-xOff, true);
			left = !left;
			yield return new WaitForSeconds(0.03f);
		}
	}
	
	/// <summary>
	/// Closes a won level once; later calls return at once because levelEnd is set. Saves the
	/// highest level and gold under slot-prefixed PlayerPrefs keys, stops a charged aim, and opens
	/// the level-end dialog. After a boss level, the normal level music is started at volume 0.
	/// </summary>
	public void LevelEnd()
	{
		if(levelEnd){return;}
		
		levelEnd = true;
		pLevel = 0;
		endnear = false;
		main.logFlurryEvnt("LevelComplete", string.Empty+level);
		// Mathf.Max keeps the record from dropping when an earlier level is replayed.
		highestLevel = Mathf.Max(level, highestLevel);
		PlayerPrefs.SetInt(string.Empty+main.slot+"highestLevel", highestLevel);
		PlayerPrefs.SetInt(string.Empty+main.slot+"gold", gold);
		if(aimcharged == true){aimcharged = false;}
		
	    dlg = new DialogBox();
	    dlg.Init(main);
		dlg.ShowSequence(DialogSequence.levelEnd);
		if(bossLevel){
			main.gameAudio.asMusic.volume = 0f;
			main.gameAudio.MusicPlay(GameMusic.musicLevel);
			main.gameAudio.asMusic.volume = 0f;
		}
	}
	
	/// <summary>
	/// Clamps combo at 0 and pushes it to the arrow bar's meter.
	/// </summary>
	public void UpdateCombo()
	{
		if(combo < 0){combo = 0;}
		arrowBar.UpdateMeter(combo);
	}
	
	/// <summary>
	/// Closes a lost level once, sharing the levelEnd guard with LevelEnd. Records how far the
	/// spawn queue got, starts the tower fall, resets the combo, streak and achievement counters,
	/// and rolls gold back to startgold.
	/// </summary>
	public void LevelDeath()
	{
		if(levelEnd){return;}
		
		levelEnd = true;
		endnear = false;
		died = true;
		main.logFlurryEvnt("LevelDeath", string.Empty+level);
		// Example: 12 entries left of 40 gives 100 - 30 = 70 percent.
		percentcomplete = (int)(100-((float)baddieQueue.Count/(float)totalbaddies*100));
		main.StartCoroutine(TowerFallDownCR());
		iBonusLevel = 0;
		combo = 0;
		
		//achievements and score vars
		hits = 0;
        totalhits = 0;
        misses = 0;
        bullseyes = 0;
        totalbullseye = 0;
        totalairtimes = 0;
        totalrunning = 0;
        totalshieldhits = 0;
        totalshieldhits = 0;
        totalshotdown = 0;
        pandamaniaused = 0;
        iPandamaniaLevel = 0;
        // gold - (gold - startgold) equals startgold, which discards the gold earned during the
        // failed attempt.
        gold = gold-(gold-startgold);
        GoldUpdate();
        pLevel = 0;
        UpdateCombo();
	}
	
	/// <summary>
	/// Tests a point against the panda first, then the tower, playing a different impact sound for
	/// each. Returns false when neither contains the point.
	/// </summary>
	public bool DetectTowerCollision(Vector2 xy)
	{
		if(aimArrow.soPanda.mouseRect.Contains(xy)){
            main.gameAudio.PlaySound(SoundFX.pandaHit);
			return true;
		}
		if(soTower.mouseRect.Contains(xy)){
            main.gameAudio.PlaySound(SoundFX.towerAxeHit);
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Credits the enemy's gold, refreshes the counter, and returns the amount credited.
	/// </summary>
	public int BaddieDeath(Baddie baddie)
	{
		gold = gold + baddie.gold;
		GoldUpdate();
		return baddie.gold;
	}
	
	/// <summary>
	/// A miss outside Pandamania ends the hit streak and the bullseye run. It costs 3 combo, or 7
	/// for a volley arrow, resets the gold bonus tier, and shows Miss text.
	/// </summary>
	public void BaddieMiss(ArrowShot arrowShot)
	{
		if(main.pandaMonium || arrowShot.pandamania){return;}
		hits = 0;
		combo = combo - 3;
		if(arrowShot.volleyarrow){combo = combo - 4;}
		iBonusLevel = 0;
		misses++;
		bullseyes = 0;
		
		if(combo < 0){combo = 0;}
		
		UpdateCombo();
		
		main.StartCoroutine(HitTextCR(HitText.miss));
	}
	
	/// <summary>
	/// Maps the combo to a Pandamania level and acts only when that level beats the one already
	/// held. It then sets the arrow count, creates the button the first time, sets the level badge
	/// for levels 2 to 5, counts the upgrade, and starts EarnPandamaniaCR. Example: combo 45 gives
	/// level 2, so a player holding level 1 moves up to 20 arrows, or 40 in HD.
	/// </summary>
	public void CheckPandamania(Baddie b)
	{
	    pLevel = 0;
		if(combo >= combo5x){
			pLevel = 5;
		}
        else if(combo >= combo4x){
            pLevel = 4;
        }
		else if(combo >= combo3x){
            pLevel = 3;
        }
        else if(combo >= combo2x){
            pLevel = 2;
        }
        else if(combo >= combo1x){
            pLevel = 1;
        }
        
        //check if you earned a new level
        if(pLevel <= iPandamaniaLevel)
        {
            return;
        }
        
        iPandamaniaLevel = pLevel;
        switch(iPandamaniaLevel)
        {
			case 1:
				iPandamaniaArrows = 10;
				break;
			case 2:
				iPandamaniaArrows = 20;
				break;
			case 3:
				iPandamaniaArrows = 30;
				break;
			case 4:
				iPandamaniaArrows = 40;
				break;
			case 5:
				iPandamaniaArrows = 50;
				break;
        }
        
        if(main.playMode == PlayMode.HD)
        {
            iPandamaniaArrows = (int)(iPandamaniaArrows * 2f);
        }
        //make pandamania button
        if(btnPandamania == null)
        {
            btnPandamania = new UIButton();
            btnPandamania.Init(main, smUI, "pandamania");
            btnPandamania.CreateNormal(60, 54, 406, 446, 
                main.screenWidth-179, 269, 5);
                
            btnPandamania.soNormal.IncreaseMouseRect(0.1f);
            
            btnPandamania.Hide(); btnPandamania.soNormal.Hide();
        }
        
        if(iPandamaniaLevel >= 2)
        {
            if(soPandamaniaLevel == null)
            {
                soPandamaniaLevel = new SpriteObject();
                soPandamaniaLevel.Init(main, smUI);
                switch(iPandamaniaLevel)
                {
                    case 2:
                        soPandamaniaLevel.CreateSprite("pandamanialevel", 30, 20, 421, 113, 283,190, 6);
                        break;
                    case 3:
                        soPandamaniaLevel.CreateSprite("pandamanialevel", 30, 20, 391, 113, 283,190, 6);
                        break;
                    case 4:
                        soPandamaniaLevel.CreateSprite("pandamanialevel", 30, 20, 361, 113, 283,190, 6);
                        break;
                    case 5:
                        soPandamaniaLevel.CreateSprite("pandamanialevel", 30, 20, 331, 113, 283,190, 6);
                        break;
                }   
            }
            else
            {
                switch(iPandamaniaLevel)
                {
                    case 1:
                        soPandamaniaLevel.Hide();
                        break;
                    case 2:
                        soPandamaniaLevel.ChangeUVMap(30, 20, 421, 113);
                        break;
                    case 3:
                        soPandamaniaLevel.ChangeUVMap(30, 20, 391, 113);
                        break;
                    case 4:
                        soPandamaniaLevel.ChangeUVMap(30, 20, 361, 113);
                        break;
                    case 5:
                        soPandamaniaLevel.ChangeUVMap(30, 20, 331, 113);
                        break;
                }
            }
        }
        
        
        // The badge is hidden here; EarnPandamaniaCR shows it again for level 2 and up.
        if(soPandamaniaLevel != null){soPandamaniaLevel.Hide();}
        pandamaniaused++;
        
        main.StartCoroutine(EarnPandamaniaCR(b));
	}
	
	/// <summary>
	/// Animates the button, and for level 2 and up its badge, to the target. The badge keeps the
	/// same +21, -10 offset that EarnPandamaniaCR gave it.
	/// </summary>
	private void MoveEarnedPandamania(int xFrom, int yFrom, int xTo, int yTo)
	{
		main.StartCoroutine(gameFeedback.AnimateXYCR(btnPandamania.soNormal, xFrom, yFrom, xTo, yTo));
		if(iPandamaniaLevel >= 2)
		{
			main.StartCoroutine(gameFeedback.AnimateXYCR(soPandamaniaLevel, xFrom, yFrom, xTo+21, yTo-10));
		}
	}
	
	/// <summary>
	/// While pLevel is at least 1, repeatedly scales the meter and the Pandamania button to 1 +
	/// power and then to 1 + 4 × power, where power is 0.005 per level. Each half is five 0.03 s
	/// steps. Example: level 2 alternates between 1.01 and 1.04. The button is left alone while
	/// earningpandamania is set.
	/// </summary>
	private IEnumerator PandamaniaPulse()
    {
        float power;
		while(pLevel >= 1)
		{
            
            power = 0.005f * pLevel;
            
            for(int i = 0; i < 5; i++)
            {
                main.gameLevel.arrowBar.soMeterFG.SetSize2(1, 1 + power);
                main.gameLevel.arrowBar.soMeterBG.SetSize2(1, 1 + power);
                if(btnPandamania != null && !earningpandamania) btnPandamania.soNormal.SetSize2(1 + power, 1 + power);
                yield return new WaitForSeconds(0.03f);
            }
            for(int i = 0; i < 5; i++)
            {
                main.gameLevel.arrowBar.soMeterFG.SetSize2(1, 1 + ((power*5) - power));
                main.gameLevel.arrowBar.soMeterBG.SetSize2(1, 1 + ((power*5) - power));
                if(btnPandamania != null && !earningpandamania)btnPandamania.soNormal.SetSize2(1 + ((power*5) - power), 1 + ((power*5) - power));
                yield return new WaitForSeconds(0.03f);
            }
		}
        // When the loop ends with no level held, the button is hidden.
        if(iPandamaniaLevel == 0)
        {
            btnPandamania.Hide(); btnPandamania.soNormal.Hide();
        }
	}
	
	/// <summary>
	/// Pays a gold bonus when the hit streak reaches a new tier: 30, 50, 80, 100 and 150 hits each
	/// pay that same amount of gold. Each tier pays once per streak, because iBonusLevel remembers
	/// the last tier paid until a miss or death resets it. Example: 52 hits with tier 1 already
	/// paid gives tier 2 and 50 gold.
	/// </summary>
	public void CheckGoldBonus()
	{
	    int bonusLevel = 0;
        FeedbackType ft = FeedbackType.hit30;
	    if(hits >= 150){
			bonusLevel = 5;
			ft = FeedbackType.hit150;
		}
        else if(hits >= 100){
			bonusLevel = 4;
			ft = FeedbackType.hit100;
		}
        else if(hits >= 80){
			bonusLevel = 3;
			ft = FeedbackType.hit80;
		}
        else if(hits >= 50){
			bonusLevel = 2;
			ft = FeedbackType.hit50;
		}
        else if(hits >= 30){
	        bonusLevel = 1;
	        ft = FeedbackType.hit30;
	    }
        
        if(bonusLevel <= iBonusLevel)
        {
            return;
        }
        int gldBonus = 0;
        switch(bonusLevel)
        {
            case 1:
                gldBonus = 30;
                break;
            case 2:
                gldBonus = 50;
                break;
            case 3:
                gldBonus = 80;
                break;
            case 4:
                gldBonus = 100;
                break;
            case 5:
                gldBonus = 150;
                break;
        }
        
        iBonusLevel = bonusLevel; 
        // Banners queue in goldbonuses. The oldest is shown only when no banner is on screen; the
        // rest wait.
        goldbonuses.Add(ft);
        if(!goldbonusonscreen && goldbonuses.Count > 0)
        {
            goldbonusonscreen = true;
            gameFeedback.ShowFeedback((FeedbackType)(int)goldbonuses[0], new Vector2(0,0));
            // Remove deletes the first entry equal to the one just shown.
            goldbonuses.Remove(goldbonuses[0]);
        }
        
        gold = gold + gldBonus;
	    GoldUpdate();
	}
	
	/// <summary>
	/// Runs the earn animation one at a time. The button and badge appear 50 above the enemy's
	/// position, pulse, then slide to their HUD slot near the arrow bar. The badge is parented to
	/// the button so the two move together. If an animation is already running, this call only
	/// reveals the badge.
	/// </summary>
	private IEnumerator EarnPandamaniaCR(Baddie b)
	{
		if(!earningpandamania)
		{
			earningpandamania = true;
			int xTo = main.screenWidth-150;
			// yTo converts the arrow bar's top-based screenY into a bottom-based y, 15 below it.
			int yTo = main.screenHeight-arrowBar.soArrowBG.screenY-15;
			int xFrom = (int)b.soBaddie.trnMain.position.x;
			int yFrom = (int)b.soBaddie.trnMain.position.y+50;
			btnPandamania.soNormal.MoveXY(xFrom, yFrom, true);
			if(iPandamaniaLevel >= 2)
			{
				soPandamaniaLevel.MoveXY(xFrom+21, yFrom-10, true);
			}
			main.gameAudio.PlaySound(SoundFX.orchestraCombo);
			btnPandamania.Show(); 
			btnPandamania.soNormal.Show();
			if(iPandamaniaLevel >= 2)
			{
				soPandamaniaLevel.Show();
				soPandamaniaLevel.trnMain.parent = btnPandamania.soNormal.trnMain;
			}
			
			yield return main.StartCoroutine(gameFeedback.PulsateCR(btnPandamania.soNormal, 4, 2, false, false));
			MoveEarnedPandamania(xFrom, yFrom, xTo, yTo);
			if(main.gameLevel.hintPandamania == 0 && !showinghint)
			{
				main.StartCoroutine(ShowHintCR(Hint.pandamania));
			}
			earningpandamania = false;
		}
		else if(iPandamaniaLevel >= 2)
		{
			soPandamaniaLevel.Show();
		}
		yield return true;
	}
	
	/// <summary>
	/// Shrinks and regrows a sprite in 8-pixel steps for the given count, for the given number of
	/// rounds, resetting its size after each round. earningpandamania is held true throughout, so
	/// PandamaniaPulse leaves the button size alone.
	/// </summary>
	public IEnumerator PulsatePandamaniaCR(SpriteObject so, int steps, int repeat)
	{
		earningpandamania = true;
		for(int j = 0; j < repeat; j++)
		{
			for(int i = 0; i < steps; i++)
			{
            	so.SetSizeXY(so.sprMain.width-i*8, so.sprMain.height-i*8);
				yield return new WaitForSeconds(0.02f);
			}
			
			for(int i = 0; i < steps; i++)
			{
            	so.SetSizeXY(so.sprMain.width+i*8, so.sprMain.height+i*8);
				yield return new WaitForSeconds(0.02f);
			}
			
			so.ResetSize();
		}
		earningpandamania = false;
	}
	
	/// <summary>
	/// Shows the damage number for every hit, but only hits outside Pandamania build combo and
	/// streak. For those, combo rises by one up to combo5x, the streak and totals advance, and the
	/// meter, Pandamania level and gold bonus are rechecked. The floating Combo text is skipped
	/// when the frame rate is 30 or lower.
	/// </summary>
	public void BaddieHit(Baddie baddie, int damage, ArrowShot arrow)
	{
		if(combo < 0){combo = 0;}
		if(hits < 0){hits = 0;}
		
		gfDamage = new GameFeedback();
		gfDamage.Init(main);
		
		gfDamage.ShowDamage(damage,baddie.soBaddie.trnMain.position);
		
		if(main.pandaMonium || arrow.pandamania){return;}
		combo++;
		
		hits++;
		
		if(combo > combo5x){combo = combo5x;}
		highesthits = Mathf.Max(hits, highesthits);
		totalhits++;
		
		UpdateCombo();
		CheckPandamania(baddie);
		CheckGoldBonus();
		
		if(main.currentFPS > 30)
		{
            main.StartCoroutine(HitTextCR(HitText.hit));
        }
	}
    
    /// <summary>
    /// Once 90 percent of the queue is used on a non-boss level, shows the end-near banner and
    /// plays the horn; endnear limits this to once per level. Example: 5 left of 54 gives 100 -
    /// 9.26, truncated to 90, which fires.
    /// </summary>
    public void CheckEndNear()
    {
        percentcomplete = (int)(100-((float)baddieQueue.Count/(float)totalbaddies*100));
        if(percentcomplete >= 90 && !endnear && !bossLevel){
            endnear = true;
			
			SpriteObject so = new SpriteObject(); 
			so.Init(main, main.smUI);
			if(main.playMode == PlayMode.HD)
			{
				so.CreateSprite("endnear", 244, 26, 0, 486, 360, 120, 10);
			}else{
				so.CreateSprite("endnear", 244, 26, 0, 486, 120, 120, 10);
			}
			if (gameFeedback == null) {
				gameFeedback = new GameFeedback();
		        gameFeedback.Init(main);
			}
			main.gameAudio.PlaySound(SoundFX.victoryhorn);
            main.StartCoroutine(gameFeedback.AnimateFeedbackCR(so, FeedbackType.pandaMonium5x, null, null));
        }
    }
    
    /// <summary>
    /// Draws floating text and animates it over 30 steps. Each step lifts every letter by 2 and
    /// lowers its alpha by 0.034, about 1.02 in total, so the text fades fully before it is
    /// destroyed. Steps last 0.02 s, or 0.08 s for the remaining-percent text.
    /// </summary>
    private IEnumerator HitTextCR(HitText ht)
    {
        BitmapFont txt = new BitmapFont();
        txt = new BitmapFont();
        txt.Init(main);
		txt.CreateAlphaFont(1, 180, 18, 14);
        txt.typeSpeed = 0.0f;
        txt.textJustify = TextJustify.center;
        txt.VCenter = true;
        
        // World y counts up from the bottom, so the panda's y is flipped into top-based screen
        // coordinates and raised by 25.
        int y = main.screenHeight - (int)aimArrow.soPanda.trnMain.position.y - 25;
		int percent = 0;
		
		if(ht == HitText.remaining)
		{
			percent = 100-((baddieQueue.Count/totalbaddies)*100);
		}
		
        switch(ht)
        {
            case HitText.hit:
                txt.DisplayString("Combo:"+hits, (int)aimArrow.soPanda.trnMain.position.x, y, new Color(1.0f,1.0f,1.0f), true);
				break;
			case HitText.miss:
		        txt.DisplayString("Miss", (int)aimArrow.soPanda.trnMain.position.x, y, new Color(1.0f,1.0f,1.0f), true);
		        break;
			case HitText.remaining:
				txt.DisplayString("Level "+ percent +"% Complete", (int)arrowBar.soMeterStar.trnMain.position.x, main.screenHeight - (int)arrowBar.soMeterStar.trnMain.position.y-30, new Color(1.0f,1.0f,0.0f), true);
                break;
	    }
		
		if(dlg == null){
	        dlg = new DialogBox();
	        dlg.Init(main);
		}
		
		for(int i = 0; i < 30; i++)
        {
			if(txt != null)
			{
				for(int j = 0; j < txt.letters.Count; j++)
				{
					if(txt != null)
					{
						SpriteObject so = (SpriteObject)txt.letters[j];
						so.MoveYInt(so.trnMain.position.y+2, true);
						
						Color c = so.sprMain.color;
						c.a = c.a - 0.034f;
						so.sprMain.SetColor(c);
					}
				}
			}
			if(ht == HitText.remaining)
			{
				yield return new WaitForSeconds(0.08f);
			}
			else
			{
				yield return new WaitForSeconds(0.02f);
			}
        }
        txt.Destroy();
        txt = null;
    }
    
    /// <summary>
    /// Redraws the gold counter. HD uses x screenWidth-140, except while the upgrade screen is up;
    /// SD and the HD upgrade screen both use x 340.
    /// </summary>
    public void GoldUpdate()
    {
        if(main.playMode == PlayMode.HD && (!levelEnd || dlg.btnNormalBuy == null))
        {
			bitmapFont.DisplayNumber(gold.ToString(), main.screenWidth-140, 12);
        }
        else
        {
            bitmapFont.DisplayNumber(gold.ToString(), 340, 12);
        }
    }
    
    /// <summary>
    /// Read-only shortcuts into arrowBar and aimArrow state.
    /// </summary>
    public ArrowType arrowType
	{
		get {
			return arrowBar.arrowType;
		}
	}
	
	public bool bAiming
	{
		get {
			return aimArrow.bAiming;
		}
	}
	
	public bool ArrowCharging
	{
		get {
			return arrowBar.Charging;
		}
	}
}
