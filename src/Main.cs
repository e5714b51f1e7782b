/*
 * Runs the whole game loop for a 480x320 bow-and-arrow game and routes every input and screen
 * change through one MonoBehaviour. Start sets up the camera for the play mode, loads the saved
 * options, opens the menu and builds the loading and story screens. Each frame, Update polls the
 * mouse or touches, converts positions with ScaleMouseCoords, and passes them to whichever screen
 * mouseState names; the slot picker takes priority whenever txtSelectSlot is non-null. Level and
 * map loads run in numbered parts, and part 0 only starts the loading screen. Progress is stored
 * in PlayerPrefs under keys that begin with the save-slot number.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;

public class Main : MonoBehaviour
{
    /// <summary>
    /// Logical size of the game area that input is scaled into; the HD branch of Start doubles it
    /// to 960x640 after placing the camera.
    /// </summary>
    public int screenWidth = 480;
    public int screenHeight = 320;
    public Transform prefab;
    public SpriteManager smUI;
    public SpriteManager smBackground;
    public SpriteManager smBaddies;
    public SpriteManager smGameObjects;
    public SpriteManager smLoading;
    public SpriteManager smOverlay;
    public SpriteManager smBorder;
    public GUIText txtDebug;
    public GUIText txtLicense;
    public AudioSource asMusic;
    public AudioSource asSoundFX;
    public GameAudio gameAudio;
    public BuildMode buildMode;
    public BuildVersion buildVersion;
    public PlayMode playMode;
    public GameObject frameBlock;
    public GameLevel gameLevel;
    /// <summary>
    /// Non-null only while the main menu exists; several handlers destroy the menu and set this
    /// field to null.
    /// </summary>
    private MenuScreen menuScreen;
    public MapScreen mapScreen;
    private GameOverScreen gameOverScreen;
    private LoadingScreen loadingScreen;
    public StoryScreen storyScreen;
    /// <summary>
    /// Decides which screen receives input in OnMouseDown, OnMouseUp and OnMouseMove;
    /// LiteUpgradeShow saves it in prevMouseState and LiteUpgradeDestroy restores it.
    /// </summary>
    public MouseState mouseState;
    public MouseState prevMouseState;
    /// <summary>
    /// Last polled mouse position (xy) and the position from the frame before (pxy); Update
    /// compares the two to decide whether to raise a move event.
    /// </summary>
    private Vector3 xy;
    private Vector3 pxy;
    /// <summary>
    /// Untyped lists of live arrows and enemies; entries are cast to ArrowShot and Baddie wherever
    /// they are read.
    /// </summary>
    public ArrayList arrowList;
    public ArrayList baddieList;
    public float time;
    /// <summary>
    /// Interval in seconds both for the DisplayFPS2 repeat and for the timeleft countdown in
    /// DisplayFPS.
    /// </summary>
    private float fpsUpdateInterval = 0.5f;
    public bool bSound;
    public bool bMusic;
    public bool bReverseAim;
    public bool bFillScreen;
    /// <summary>
    /// Save slot 1 to 3, used as the prefix of per-slot PlayerPrefs keys; for example slot 2 stores
    /// gold under "2gold".
    /// </summary>
    public int slot = 0;
    public bool bFailedLicenseCheck;
    /// <summary>
    /// Each flag records that the land-unlock notice for reaching level 10, 20, 30 or 40 has
    /// already been shown in this slot; LoadMapScreen sets and saves them.
    /// </summary>
    public bool bLevelOver10;
    bool bLevelOver20;
    bool bLevelOver30;
    bool bLevelOver40;

    /// <summary>
    /// Chooses touch input (true) or mouse input (false) in Update; Start sets it to false.
    /// </summary>
    public bool iPhone = true;
    public BitmapFont fpsFont;
    /// <summary>
    /// FPS counters. Update increments frames every frame, and DisplayFPS2 turns frames and the
    /// time since lasttime into a rate and then resets frames.
    /// </summary>
    float accum = 0;
    float frames = 0;
    float timeleft;
    float lasttime;
    public float currentFPS;
    public string iPhoneModel;
    /// <summary>
    /// When true, Update does not call ArrowsUpdate; Start sets it to true.
    /// </summary>
    public bool bFastDevice;
    public float startShot;
    /// <summary>
    /// Set when the player continues a saved game; once the level has loaded, Update sees it,
    /// clears it and opens the map.
    /// </summary>
    public bool bContinue;
    public bool bNewGame;
    public bool bStartedNewGame;
    public bool FeatureA;
	int i;
	public bool pandaMonium;
	public int version1;
	public int version2;
	/// <summary>
	/// Makes AndroidAppCheck raise the offline-session counter at most once per run.
	/// </summary>
	public bool bCheckedGenuineAvailable;
	GameObject frameLeft;
	GameObject frameRight;
	SpriteObject soBorder;
    public bool helpbubble;
    float fpsTime;
    int fps = 0;
    public UIButton btnLiteNoThanks;
    public UIButton btnLiteUpgrade;
    SpriteObject soLiteUpgrade;
    /// <summary>
    /// Screen-pixel positions of world points (0,0) and (480,320), plus the pixel width and height
    /// between them; CreateFrame and ScaleMouseCoords both overwrite these.
    /// </summary>
    Vector3 screenPosTL;
    Vector3 screenPosBR;
    float gaWidth;
    float gaHeight;
    public int difficulty;
    int loadlevel;
    MenuClick mc;
    SpriteObject soOptBack;
    SpriteObject soline1;
    SpriteObject soline2;
    SpriteObject soline3;
    UIButton btnOptSound;
    UIButton btnOptMusic;
    UIButton btnOptAim;
    UIButton btnOptDone;
    UIButton btnOptStretch;
    UIButton btnSlot1D;
    UIButton btnSlot2D;
    UIButton btnSlot3D;
    UIButton btnEasy;
    UIButton btnNormal;
    UIButton btnHard;
    UIButton btnCancel;
    BitmapFont txtOptSound;
    BitmapFont txtOptMusic;
    BitmapFont txtOptAim;
    BitmapFont txtOptStretch;
    BitmapFont txtOnOff1;
    BitmapFont txtOnOff2;
    BitmapFont txtOnOff3;
    BitmapFont txtOnOff4;
    /// <summary>
    /// Non-null exactly while the save-slot picker is open; the input handlers use it as the test
    /// that routes clicks to the picker.
    /// </summary>
    BitmapFont txtSelectSlot;
    BitmapFont txtSlot1;
    BitmapFont txtSlot2;
    BitmapFont txtSlot3;
    BitmapFont txtSlot1btn;
    BitmapFont txtSlot2btn;
    BitmapFont txtSlot3btn;
    BitmapFont txtEasyBtn;
    BitmapFont txtNormalBtn;
    BitmapFont txtHardBtn;
    BitmapFont txtCancelBtn;
    /// <summary>
    /// Loop counters and temporaries shared by the update and cleanup loops; because they are
    /// fields, any method that runs inside one of those loops must not reuse the same field.
    /// </summary>
    Touch touch;
    int ti;
    int bi;
    Baddie baddie;
    bool bFound;
    ArrowShot arrowShot;
    int ai;
    DialogBox dlg;
    /// <summary>
    /// Set when LoadMapScreen shows the land-unlock bubble.
    /// </summary>
    public bool bNewLand;
    public Rect debugRect;

	/// <summary>
	/// These externs bind to functions statically linked into the native player under the given
	/// entry points, so the externs are usable only on builds that link them; the class itself
	/// calls only the managed wrappers.
	/// </summary>
	[DllImport ("__Internal",EntryPoint="logFlurryEvent")]
	public static extern void logFlurryEvent(string event_str, string value_str);
	/// <summary>
	/// Every analytics call in this class goes through this wrapper, whose body is empty, so no
	/// event reaches the native entry point.
	/// </summary>
	public void logFlurryEvnt(string name, string value) {
	}
	
	[DllImport ("__Internal", EntryPoint="_BuyFeatureA")]
	public static extern void _BuyFeatureA();
	public void BuyFeatureA() {
	}
	
	[DllImport ("__Internal", EntryPoint="_FeatureAPurchased")]
	public static extern bool _FeatureAPurchased();
	/// <summary>
	/// Returns false on every platform without calling the native _FeatureAPurchased.
	/// </summary>
	public bool FeatureAPurchased() {
		return false;
	}
	
	[DllImport ("__Internal", EntryPoint="_LaunchAppCircle")]
	public static extern void _LaunchAppCircle();
	public void LaunchAppCircle() {
	}	

    #region Start/Init

    /// <summary>
    /// The order matters: the camera is set up before the sound source is moved to it, and
    /// gameAudio is initialised before LoadOptions, which writes its volumes.
    /// </summary>
    void Start()
    {
        buildMode = BuildMode.Release;
        buildVersion = BuildVersion.Full;
        playMode = PlayMode.Android;
        // iPhoneModel is assigned only in the Windows player and stays null elsewhere.
        if (Application.platform == RuntimePlatform.WindowsPlayer) iPhoneModel = "UnityEditor";
        bFastDevice = true;
        iPhone = false;
        // playMode was just set to Android, so on any non-iPhone platform the Android case runs.
        if (Application.platform != RuntimePlatform.IPhonePlayer)            
        {
            switch(playMode)
            {
		        case PlayMode.Classic:
                    Camera.main.ResetAspect();
                    // An orthographic size of 240 shows 480 world units vertically; the HD case
                    // below uses 320, which shows 640.
                    Camera.main.orthographicSize = 240;
		            LoadBorder();
		        break;
		        case PlayMode.HD:
                    Camera.main.ResetAspect();
                    Camera.main.orthographicSize = 320;
                    // Uses screenWidth and screenHeight before they are doubled: 480/2 = 240 and
                    // 320*1.5 = 480, giving (240,480,-20), the same position that ShowBorder uses.
                    Camera.main.transform.position = new Vector3(screenWidth / 2, screenHeight * 1.5f, -20);
                    screenWidth = 480 * 2;
                    screenHeight = 320 * 2;
		            LoadBorder();
		        break;
		        case PlayMode.Android:
                    screenWidth = 480;
                    screenHeight = 320;
                    Camera.main.ResetAspect();
                    // Builds the side blocks that fill the screen outside the 480x320 game area.
                    CreateFrame(screenWidth, screenHeight);
		        break;
            }
        }
        // Keeps the sound-effect source at the camera, after the HD case may have moved the
        // camera.
        asSoundFX.transform.position = Camera.main.transform.position;
        // Seeds the previous mouse position so Update does not report a move on the first frame
        // unless the pointer has actually moved.
        pxy = Input.mousePosition;
        arrowList = new ArrayList();
        baddieList = new ArrayList();
        gameLevel = new GameLevel();
        gameAudio = new GameAudio();
        gameAudio.Init(this);
        LoadOptions();
		
		version1 = 1; version2 = 5;
		
        // Sets mouseState to menuScreen. loadingScreen is created just below, but Start finishes
        // before the first Update reads loadingScreen.loadItem.
        ShowMenuScreen();

        loadingScreen = new LoadingScreen();
        loadingScreen.Init(this);

        storyScreen = new StoryScreen();
        storyScreen.Init(this);

        // Depth order used across the class: background at z 10, UI at -15, overlay at -16 and
        // border at -17.
        smBackground.transform.position = new Vector3(0, 0, 10);
        smUI.transform.position = new Vector3(0, 0, -15);

        fpsFont = new BitmapFont();
        fpsFont.Init(this);
        fpsFont.textJustify = TextJustify.right;
        fpsFont.CreateNumberFont(4);
        timeleft = fpsUpdateInterval;
        lasttime = Time.time;
        // Starts calling DisplayFPS2 after 0.5 s and then every fpsUpdateInterval seconds.
        InvokeRepeating("DisplayFPS2", 0.5f, fpsUpdateInterval);
        
        if (buildMode == BuildMode.Release)
        {
            // In Release the debug text is pushed to z -500 instead of being disabled.
            txtDebug.transform.position = new Vector3(0, 0, -500);
        }
	}

    /// <summary>
    /// Returns early only when both conditions hold, that is, when the mode is not Android and the
    /// code is not running in the Windows editor.
    /// </summary>
    public void AndroidAppCheck(string sCheck)
    {
        if (playMode != PlayMode.Android && Application.platform != RuntimePlatform.WindowsEditor) return;
		// When the genuine check can run, a failure disables the game and a pass resets the
		// offline counter stored under JointXYOffset1 to 0.
		if (iPhoneUtils.isApplicationGenuineAvailable) 
		{
			if (!iPhoneUtils.isApplicationGenuine) DisableApp();
			else PlayerPrefs.SetInt("JointXYOffset1", 0);
		}
		else
		{
            // When the check cannot run, the counter goes up once per session. With 3 stored, this
            // session makes it 4, which is greater than 3, and the game is disabled.
            if (!bCheckedGenuineAvailable)
            {
                bCheckedGenuineAvailable = true;
                int iout = PlayerPrefs.GetInt("JointXYOffset1", 0);
                iout++;
                PlayerPrefs.SetInt("JointXYOffset1", iout);
                if (iout > 3)
                {
                    DisableApp();
                    // Set after DisableApp so that this message replaces the one DisableApp
                    // writes.
                    txtLicense.text = "ERROR: BowQuest has not been able to connect to the license server\nthe last 3 gaming sessions.  Please make sure you have an Internet\nconnection, close the game and try again.";
                }
            }
		}
    }

    /// <summary>
    /// After this runs, OnMouseDown quits on any click and OnMouseUp ignores input. A timeScale of
    /// 0 stops all time-scaled motion, and the sprite managers are moved off screen.
    /// </summary>
    public void DisableApp()
    {
		bFailedLicenseCheck = true;
        txtLicense.material.color = Color.red;
        txtLicense.transform.position = new Vector3(0.01f, 0.9f, 0);
        txtLicense.text = "ERROR: BowQuest has not been able to verify your license online.\nPlease make sure you have an Internet connection, close the game and try again.";
        HideSpriteManagers();
        Time.timeScale = 0;
    }

    /// <summary>
    /// width is the pixel x of world x 0, which is the size of the left margin. The left block is
    /// centred at width/2 - width = -width/2, and the right block sits iWidth + width to the right
    /// of it. For a margin of 40 that gives x -20 and x 500, each 40 wide and iHeight tall, with
    /// the same units used for pixels and world positions.
    /// </summary>
    private void CreateFrame(int iWidth, int iHeight)
    {
        screenPosTL = camera.WorldToScreenPoint(new Vector3(0, 0));
        screenPosBR = camera.WorldToScreenPoint(new Vector3(480, 320));
        gaWidth = screenPosBR.x - screenPosTL.x;
        gaHeight = screenPosBR.y - screenPosTL.y;
        float width = screenPosTL.x;
        float height = screenPosTL.y;
        frameLeft = (GameObject)Instantiate(frameBlock, new Vector3(width / 2 - screenPosTL.x, iHeight / 2, Camera.main.transform.position.z + 3), Quaternion.identity);
        frameLeft.transform.localScale = new Vector3(width, iHeight, 1);
        frameLeft.name = "frameLeft";
        frameRight = (GameObject)Instantiate(frameBlock, new Vector3(frameLeft.transform.position.x + iWidth + screenPosTL.x, iHeight / 2, Camera.main.transform.position.z + 3), Quaternion.identity);
        frameRight.transform.localScale = new Vector3(width, iHeight, 1);
        frameRight.name = "frameRight";
    }

    /// <summary>
    /// HD uses a 960x640 border sprite at (-240,160). Other modes scale an 800x600 sprite by 0.8
    /// and place it at (-80,145), since -480/6 is integer division giving -80. Both sit at z -17,
    /// in front of the UI.
    /// </summary>
    private void LoadBorder()
    {
        soBorder = new SpriteObject();
        soBorder.Init(this, smBorder);
        if (playMode == PlayMode.HD)
        {
            smBorder.material = (Material)Resources.Load("matBorderHD");
            smBorder.transform.position = new Vector3(-240, 160, -17);
            soBorder.CreateSprite("windowBorder", 960, 640, 0, 0, 0, 0, 0);
        }
        else
        {
            smBorder.material = (Material)Resources.Load("matBorder");
            smBorder.transform.localScale = new Vector3(0.8f, 0.8f, 1f);
            smBorder.transform.position = new Vector3(-480 / 6, 145, -17);
            soBorder.CreateSprite("windowBorder", 800, 600, 0, 0, 0, 0, 0);
        }
        // Copies the chosen material onto the renderer, because assigning smBorder.material alone
        // does not change what is drawn.
        smBorder.renderer.material = smBorder.material;
    }
    #endregion

    #region LeaderBoard
    /// <summary>
    /// Maps level -1 and levels 1 to 50 to a fixed numeric board id; 0, any other level or anything
    /// out of range returns 0.
    /// </summary>
    public int GetLeaderBoardID(int level)
    {
        switch (level)
        {
	        case -1: return 236213;
	        case 1: return 236223;
	        case 2: return 236233;
	        case 3: return 236253;
	        case 4: return 236263;
	        case 5: return 236273;
	        case 6: return 236283;
	        case 7: return 236293;
	        case 8: return 236303;
	        case 9: return 236313;
	        case 10: return 236323;
	        case 11: return 236333;
	        case 12: return 236343;
	        case 13: return 236353;
	        case 14: return 236363;
	        case 15: return 236373;
	        case 16: return 236383;
	        case 17: return 236393;
	        case 18: return 236403;
	        case 19: return 236413;
	        case 20: return 236423;
	        case 21: return 236433;
	        case 22: return 236443;
	        case 23: return 236453;
	        case 24: return 236473;
	        case 25: return 236483;
	        case 26: return 236493;
	        case 27: return 236503;
	        case 28: return 236513;
	        case 29: return 236523;
	        case 30: return 236533;
	        case 31: return 236543;
	        case 32: return 236553;
	        case 33: return 236563;
	        case 34: return 236573;
	        case 35: return 236583;
	        case 36: return 236593;
	        case 37: return 236603;
	        case 38: return 236613;
	        case 39: return 236623;
	        case 40: return 236633;
	        case 41: return 236643;
	        case 42: return 236653;
	        case 43: return 236663;
	        case 44: return 236673;
	        case 45: return 236683;
	        case 46: return 236693;
	        case 47: return 236703;
	        case 48: return 236713;
	        case 49: return 236723;
	        case 50: return 236733;
	        default: return 0;
        }
    }
    #endregion

    #region Properties
    /// <summary>
    /// Read-only pass-throughs to gameLevel; reading them before Start creates gameLevel throws a
    /// NullReferenceException.
    /// </summary>
    public ArrowType arrowType
    { get { return gameLevel.arrowType; } }
    public bool ArrowCharging
    { get { return gameLevel.ArrowCharging; } }
    public int[] terrainHeights
    { get { return gameLevel.terrainHeights; } }
    #endregion  

    #region FPS
    /// <summary>
    /// Adds up per-frame rates weighted by timeScale and averages them when the interval runs out.
    /// For example, 30 frames of 1/60 s each add up to an accum of 1800, and 1800/30 gives 60. It
    /// shares frames with DisplayFPS2 and Update.
    /// </summary>
    void DisplayFPS()
    {
        timeleft -= Time.deltaTime;
        accum += Time.timeScale / Time.deltaTime;
        ++frames;
        if (timeleft <= 0.0)
        {
            currentFPS = accum / frames;
            fps = (int)currentFPS;
            timeleft = fpsUpdateInterval;
            accum = 0.0f;
            frames = 0;
        }
    }
    /// <summary>
    /// The rate is frames divided by the time elapsed, for example 30 frames in 0.5 s gives 60. If
    /// no frame ran in between, frames is 0, the division goes to infinity, and the result is 0.
    /// </summary>
    void DisplayFPS2()
    {
        fpsTime = Time.time;
        currentFPS = 1 / ((fpsTime - lasttime) / frames);
        lasttime = fpsTime;
        frames = 0;
        fps = (int)currentFPS;
        if (buildMode == BuildMode.Debug)
        {
            // The counter is drawn only in Debug builds, at x 390 in HD and x 190 otherwise.
            if (playMode == PlayMode.HD) fpsFont.DisplayNumber(fps.ToString(), 390, 12);
            else fpsFont.DisplayNumber(fps.ToString(), 190, 12);
        }
    }
    #endregion

    #region Upgrade
    /// <summary>
    /// Saves mouseState and switches to liteupgrade, so all input goes to this panel until
    /// LiteUpgradeDestroy restores it. The overlay moves to z -16, between the UI and the border,
    /// and gets a full-screen sprite and two buttons; the close button is placed 48 from the right
    /// edge.
    /// </summary>
    public void LiteUpgradeShow()
    {
        logFlurryEvnt("LiteUpgradeShow", "1");
        prevMouseState = mouseState;
        mouseState = MouseState.liteupgrade;
        smOverlay.transform.position = new Vector3(0, 0, -16);
        smOverlay.material = (Material)Resources.Load("matUpgrade");
        smOverlay.renderer.material = smOverlay.material;
        soLiteUpgrade = new SpriteObject();
        soLiteUpgrade.Init(this, smOverlay);
        soLiteUpgrade.CreateSprite("Upgrade", 480, 320, 0, 0, 0, 0, 100);
        btnLiteNoThanks = new UIButton();
        btnLiteNoThanks.Init(this, smOverlay, "btnLiteNoThanks");
        btnLiteNoThanks.CreateNormal(42, 42, 0, 416, screenWidth - 48, 5, 101);
        btnLiteUpgrade = new UIButton();
        btnLiteUpgrade.Init(this, smOverlay, "btnLiteUpgrade");
        btnLiteUpgrade.CreateNormal(138, 46, 0, 366, 305, 272, 101);
        // Re-sorts after the sprites are added so the buttons, at depth 101, draw over the 100
        // backdrop.
        smOverlay.SortDrawingOrder();
    }

    /// <summary>
    /// Must only run after LiteUpgradeShow, because it dereferences the sprites and buttons created
    /// there. It parks the overlay at 1000 with an empty material.
    /// </summary>
    private void LiteUpgradeDestroy()
    {
        mouseState = prevMouseState;
        soLiteUpgrade.DestroySprite();
        soLiteUpgrade = null;
        smOverlay.transform.position = new Vector3(1000, 1000, 1000);
        smOverlay.material = (Material)Resources.Load("matEmpty");
        smOverlay.renderer.material = smOverlay.material;
        btnLiteNoThanks.Destroy();
        btnLiteNoThanks = null;
        btnLiteUpgrade.Destroy();
        btnLiteUpgrade = null;
    }

    /// <summary>
    /// Because || short-circuits, if the first button reports a press, the second is not tested on
    /// that click.
    /// </summary>
    private void LiteUpgradeOnMouseDown(Vector3 xy)
    {
        if (btnLiteNoThanks.OnMouseDown(xy) || btnLiteUpgrade.OnMouseDown(xy))
        {
            gameAudio.PlaySound(SoundFX.btnClick);
        }
    }

    /// <summary>
    /// The close button ends the panel. The upgrade button opens a store page chosen by platform
    /// and leaves the panel open.
    /// </summary>
    private void LiteUpgradeOnMouseUp(Vector3 xy)
    {
        if (btnLiteNoThanks.OnMouseUp(xy))
        {
            LiteUpgradeDestroy();
            return;
        }
        if (btnLiteUpgrade.OnMouseUp(xy))
        {
            logFlurryEvnt("LiteUpgradeShow", "2");
            if (Application.platform == RuntimePlatform.Android) Application.OpenURL("market://details?id=YOUR_PACKAGE_ID");
            else Application.OpenURL("http://itunes.apple.com/us/app/pandamania-bow-defense/idYOUR_APP_ID?mt=8");
            return;
        }
    }
    #endregion

    #region Matrix
    /// <summary>
    /// Converts a screen-pixel position into game coordinates, 480x320 in Android mode. The iPhone
    /// player gets raw positions. HD returns early, so only Android reaches the frame-based branch
    /// and only Classic reaches the final else.
    /// </summary>
    public Vector3 ScaleMouseCoords(Vector3 xy)
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        { return xy; }
        if (playMode == PlayMode.HD)
        {
            // In HD the only adjustment is a fixed shift of (-240,+160) when the camera sits at x
            // 240.
            if (Camera.main.transform.position.x == 240) return new Vector3(xy.x - 240, xy.y + 160);
            else return (xy);
        }
        if (playMode == PlayMode.HD || playMode == PlayMode.Android)
        {
            // Recomputed on every call so that aspect changes from the Fill Screen option are
            // reflected. Example: with the game area spanning pixels 80 to 720 wide (640) and 0 to
            // 480 high, a click at (400,240) becomes (320,240) and then (320/640*480, 240/480*320)
            // = (240,160), the centre.
            screenPosTL = camera.WorldToScreenPoint(new Vector3(0, 0));
            screenPosBR = camera.WorldToScreenPoint(new Vector3(480, 320));
            gaWidth = screenPosBR.x - screenPosTL.x;
            gaHeight = screenPosBR.y - screenPosTL.y;
            xy = new Vector3(xy.x - screenPosTL.x, xy.y - screenPosTL.y);
            xy = new Vector3(xy.x / gaWidth * screenWidth, xy.y / gaHeight * screenHeight);
        }
        else
        {
            // Classic mode stretches the whole window onto the logical size; for example, 400 on
            // an 800-wide window becomes 240.
            xy = new Vector3(xy.x / Screen.width * screenWidth, xy.y / Screen.height * screenHeight);
        }
        return (xy);
    }
    #endregion

    #region Input
    /// <summary>
    /// A failed license check turns any click into a quit. Otherwise the slot picker, when open,
    /// takes every press before mouseState routing is tried.
    /// </summary>
    void OnMouseDown(Vector3 xy)
    {
        if (this.bFailedLicenseCheck)
        {
            Application.Quit();
            return;
        }
        xy = ScaleMouseCoords(xy);
        if (txtSelectSlot != null)
        {
            if (btnSlot1D.OnMouseDown(xy)) gameAudio.PlaySound(SoundFX.btnClick);
            if (btnSlot2D.OnMouseDown(xy)) gameAudio.PlaySound(SoundFX.btnClick);
            if (btnSlot3D.OnMouseDown(xy)) gameAudio.PlaySound(SoundFX.btnClick);
            if (btnCancel.OnMouseDown(xy)) gameAudio.PlaySound(SoundFX.btnClick);
            // Difficulty buttons exist only after a New Game row has been picked, so they are
            // tested only when non-null.
            if (btnEasy != null)
            {
                if (btnEasy.OnMouseDown(xy)) gameAudio.PlaySound(SoundFX.btnClick);
                if (btnNormal.OnMouseDown(xy)) gameAudio.PlaySound(SoundFX.btnClick);
                if (btnHard.OnMouseDown(xy)) gameAudio.PlaySound(SoundFX.btnClick);
            }
            return;
        }
        switch (mouseState)
        {
            case MouseState.liteupgrade:
                LiteUpgradeOnMouseDown(xy);
                break;
            case MouseState.menuScreen:
                menuScreen.OnMouseDown(xy);
                break;
            case MouseState.storyScreen:
                storyScreen.OnMouseDown(xy);
                break;
            case MouseState.gameLevel:
                gameLevel.OnMouseDown(xy);
                break;
            case MouseState.mapScreen:
                mapScreen.OnMouseDown(xy);
                break;
            case MouseState.gameOverScreen:
                gameOverScreen.OnMouseDown(xy);
                break;
            case MouseState.options:
                if (btnOptSound.OnMouseDown(xy)) gameAudio.PlaySound(SoundFX.btnClick);
                if (btnOptMusic.OnMouseDown(xy)) gameAudio.PlaySound(SoundFX.btnClick);
                if (btnOptAim.OnMouseDown(xy)) gameAudio.PlaySound(SoundFX.btnClick);
                if (btnOptDone.OnMouseDown(xy)) gameAudio.PlaySound(SoundFX.btnClick);
                // The Fill Screen button is created only in Android mode, so it is tested only
                // there.
                if (playMode == PlayMode.Android)
                {
                    if (btnOptStretch.OnMouseDown(xy)) gameAudio.PlaySound(SoundFX.btnClick);
                }
                break;
        }
    }

    #region Start New Game
    /// <summary>
    /// Mutes music and starts the start-item loading screen when the level is not loaded yet. It
    /// then drops the menu and hands input to the level; Init runs only for a level that is not
    /// already loaded.
    /// </summary>
    public void StartGameEngine()
    {
        gameAudio.asMusic.volume = 0f;
        if (gameLevel.bLoaded == false)
        {
            loadingScreen.Load(LoadItem.start);
        }
        if (menuScreen != null)
        {
            menuScreen.Destroy();
            menuScreen = null;
        }
        mouseState = MouseState.gameLevel;
        if (gameLevel.bLoaded == false) gameLevel.Init(this);
    }

    /// <summary>
    /// Reads each value from the key formed by the slot number plus a name, using the given default
    /// when the key is missing; for example, slot 1 with no saved gold gives "1gold" = 0. The level
    /// flags are stored as 0 or 1.
    /// </summary>
    private void LoadSettings()
    {
        gameLevel.highestLevel = PlayerPrefs.GetInt("" + slot + "highestLevel", 1);
        difficulty = PlayerPrefs.GetInt("" + slot + "difficulty", 2);
        gameLevel.gold = PlayerPrefs.GetInt("" + slot + "gold", 0);
        gameLevel.normalLevel = PlayerPrefs.GetInt("" + slot + "normalLevel", 1);
        gameLevel.fireLevel = PlayerPrefs.GetInt("" + slot + "fireLevel", 0);
        gameLevel.frostLevel = PlayerPrefs.GetInt("" + slot + "frostLevel", 0);
        gameLevel.lightningLevel = PlayerPrefs.GetInt("" + slot + "lightningLevel", 0);
        gameLevel.volleyLevel = PlayerPrefs.GetInt("" + slot + "volleyLevel", 0);
        gameLevel.towerLevelMtn = PlayerPrefs.GetInt("" + slot + "TowerLevelMtn", 1);
        gameLevel.towerLevelDunes = PlayerPrefs.GetInt("" + slot + "TowerLevelDunes", 1);
        gameLevel.towerLevelIce = PlayerPrefs.GetInt("" + slot + "TowerLevelIce", 1);
        gameLevel.towerLevelRv = PlayerPrefs.GetInt("" + slot + "TowerLevelRv", 1);
        gameLevel.towerLevelLava = PlayerPrefs.GetInt("" + slot + "TowerLevelLava", 1);
        gameLevel.hintChargedArrow = PlayerPrefs.GetInt("" + slot + "hintcharged", 0);
        gameLevel.hintPandamania = PlayerPrefs.GetInt("" + slot + "hintpandamania", 0);
        gameLevel.hintChamps = PlayerPrefs.GetInt("" + slot + "hintchamps", 0);
        
        bLevelOver10 = (PlayerPrefs.GetInt("" + slot + "bLevelOver10", 0) == 0) ? false : true;
        bLevelOver20 = (PlayerPrefs.GetInt("" + slot + "bLevelOver20", 0) == 0) ? false : true;
        bLevelOver30 = (PlayerPrefs.GetInt("" + slot + "bLevelOver30", 0) == 0) ? false : true;
        bLevelOver40 = (PlayerPrefs.GetInt("" + slot + "bLevelOver40", 0) == 0) ? false : true;

        // Play resumes at the highest level reached.
        gameLevel.level = gameLevel.highestLevel;
        // The Lite build clears bLevelOver10 in memory only; the stored key is left unchanged.
        if (buildVersion == BuildVersion.Lite) bLevelOver10 = false;
        // Debug builds give 75000 gold, and slot 3 additionally gets a fixed late-game loadout at
        // level 50.
        if (buildMode == BuildMode.Debug)
        {
            gameLevel.gold = 75000;
            if (slot == 3)
            {
                gameLevel.level = 50;
                gameLevel.highestLevel = 50;
                gameLevel.gold = 75000;
                gameLevel.normalLevel = 1;
                gameLevel.fireLevel = 4;
                gameLevel.frostLevel = 4;
                gameLevel.lightningLevel = 4;
                gameLevel.volleyLevel = 5;
                gameLevel.towerLevelMtn = 1;
                gameLevel.towerLevelDunes = 1;
                gameLevel.towerLevelIce = 1;
                gameLevel.towerLevelRv = 1;
                gameLevel.towerLevelLava = 1;
            }
        }
    }

    private void SaveSettings()
    { }
    
    /// <summary>
    /// Starts from level 1 with highestLevel 0 and bContinue cleared, so Update does not send the
    /// player to the map after loading.
    /// </summary>
    public void StartNewGame()
    {
        gameLevel.level = 1;
        gameLevel.highestLevel = 0;
        bContinue = false;
        StartGameEngine();
    }
    #endregion

    /// <summary>
    /// Ignored entirely after a failed license check. While the picker is open, the else-if chain
    /// acts on at most one slot or cancel button per release, and the method returns before
    /// mouseState routing.
    /// </summary>
    void OnMouseUp(Vector3 xy)
    {
        if (bFailedLicenseCheck) return;
        xy = ScaleMouseCoords(xy);
        if (txtSelectSlot != null)
        {
            if (btnSlot1D.OnMouseUp(xy))
            {
                this.slot = 1;
                // When the picked row offers New Game, the other two rows' buttons are moved off
                // by -500 and their labels hidden, leaving only the difficulty choice for this
                // row.
                if (txtSlot1btn.text == "New Game")
                {
                    btnSlot2D.soNormal.MoveX(-500, true);
                    btnSlot3D.soNormal.MoveX(-500, true);
                    txtSlot2btn.Hide();
                    txtSlot3btn.Hide();
                }
                UpdateNewButtons();
                NewGameDifficulty(1);
            }
            else if (btnSlot2D.OnMouseUp(xy))
            {
                this.slot = 2;
                if (txtSlot2btn.text == "New Game")
                {
                    btnSlot1D.soNormal.MoveX(-500, true);
                    btnSlot3D.soNormal.MoveX(-500, true);
                    txtSlot1btn.Hide();
                    txtSlot3btn.Hide();
                }
                UpdateNewButtons();
                NewGameDifficulty(2);
            }
            else if (btnSlot3D.OnMouseUp(xy))
            {
                this.slot = 3;
                if (txtSlot3btn.text == "New Game")
                {
                    btnSlot1D.soNormal.MoveX(-500, true);
                    btnSlot2D.soNormal.MoveX(-500, true);
                    txtSlot1btn.Hide();
                    txtSlot2btn.Hide();
                }
                UpdateNewButtons();
                NewGameDifficulty(3);
            }
            else if (btnCancel.OnMouseUp(xy))
            {
                UpdateNewButtons();
                NewGameBack();
            }
            // Picking a difficulty saves it for the current slot, closes the picker, destroys the
            // menu and opens the story screen's new-game sequence.
            if (btnEasy != null)
            {
                if (btnEasy.OnMouseUp(xy))
                {
                    PlayerPrefs.SetInt("" + slot + "difficulty", 1);
                    difficulty = 1;
                    NewGameClose();
                    menuScreen.Destroy();
                    menuScreen = null;
                    logFlurryEvnt("NewGameSlot", "" + slot);
                    logFlurryEvnt("NewDifficulty", "easy");
                    storyScreen.ShowNewGame();
                }
                else if (btnNormal.OnMouseUp(xy))
                {
                    PlayerPrefs.SetInt("" + slot + "difficulty", 2);
                    difficulty = 2;
                    NewGameClose();
                    menuScreen.Destroy();
                    menuScreen = null;
                    logFlurryEvnt("NewGameSlot", "" + slot);
                    logFlurryEvnt("NewDifficulty", "medium");
                    storyScreen.ShowNewGame();
                }
                else if (btnHard.OnMouseUp(xy))
                {
                    PlayerPrefs.SetInt("" + slot + "difficulty", 3);
                    difficulty = 3;
                    NewGameClose();
                    menuScreen.Destroy();
                    menuScreen = null;
                    logFlurryEvnt("NewGameSlot", "" + slot);
                    logFlurryEvnt("NewDifficulty", "hard");
                    storyScreen.ShowNewGame();
                }
            }
            return;
        }
        switch (mouseState)
        {
            case MouseState.liteupgrade:
                LiteUpgradeOnMouseUp(xy);
                break;
            case MouseState.menuScreen:
                // A new game opens the picker in new-game mode, and continue opens it in continue
                // mode. Options and how-to switch mouseState first so that input goes to the new
                // screen.
                mc = menuScreen.OnMouseUp(xy);
                switch (mc)
                {
                    case MenuClick.newgame:
                        bStartedNewGame = true;
                        bContinue = false;
                        ShowNewGame(true);
                        break;
                    case MenuClick.continuegame:
                        this.bContinue = true;
                        ShowNewGame(false);
                        break;
					case MenuClick.options:
						mouseState = MouseState.options;
						ShowOptions();
						break;
                    case MenuClick.howtoplay:
                        mouseState = MouseState.howto;
                        menuScreen.Destroy();
                        menuScreen = null;
                        logFlurryEvnt("HowToPlay", "1");
                        storyScreen.ShowHowTo();
                        break;
                }
                break;
            case MouseState.gameLevel:
                gameLevel.OnMouseUp(xy);
                break;
            case MouseState.mapScreen:
                // A return of -1 asks for the world map. A positive value is a level on a local
                // map, or a land on the world map.
                loadlevel = mapScreen.OnMouseUp(xy);
                if (loadlevel == -1) LoadGlobalMap();
                if (loadlevel > 0 && mapScreen.globalMap == false)
                {
                    // Stored one lower because LoadNextLevel part 1 increments level before
                    // loading; picking 7 stores 6, and part 1 makes it 7 again.
                    gameLevel.level = loadlevel - 1;
                    mapScreen.Destroy();
                    mapScreen = null;
                    // A rating key exists, for example "17rating" for slot 1 level 7, only for a
                    // level already finished, so -1 means a first play and no replay event.
                    int s = PlayerPrefs.GetInt("" + slot + loadlevel + "rating", -1);
                    if (s != -1)
                    {
                        logFlurryEvnt("LevelReplay", "" + gameLevel.level); 
                    }
                    LoadNextLevel(0);
                }
                else if (loadlevel > 0 && mapScreen.globalMap == true)
                {
                    // Converts a land number into the level before its first stage; land 3 gives
                    // 20.
                    gameLevel.level = (loadlevel - 1) * 10;
                    mapScreen.Destroy();
                    LoadMapScreen(0);
                }
                break;
            case MouseState.gameOverScreen:
                gameOverScreen.OnMouseUp(xy);
                break;
            case MouseState.options:
                // Each toggle flips its flag and redraws through UpdateOptions. Sound turns on at
                // volume 1 and music at 0.7, and a filled screen forces aspect 1.5, which is
                // 480/320. Nothing is saved until Done.
                if (btnOptAim.OnMouseUp(xy))
                {
                    bReverseAim = !bReverseAim;
                    UpdateOptions();
                }
                if (playMode == PlayMode.Android)
                {
                    if (btnOptStretch.OnMouseUp(xy))
                    {
                        bFillScreen = !bFillScreen;
                        if (!bFillScreen) Camera.main.ResetAspect();
                        else Camera.main.aspect = 1.5f;
                        UpdateOptions();
                    }
                }
                if (btnOptSound.OnMouseUp(xy))
                {
                    bSound = !bSound;
                    UpdateOptions();
                    if (bSound) gameAudio.asSoundFX.volume = 1f;
                    else gameAudio.asSoundFX.volume = 0;
                }
                if (btnOptMusic.OnMouseUp(xy))
                {
                    bMusic = !bMusic;
                    UpdateOptions();
                    if (bMusic) gameAudio.asMusic.volume = 0.7f;
                    else gameAudio.asMusic.volume = 0;
                }
                if (btnOptDone.OnMouseUp(xy))
                {
                    CloseOptions();
                    if (bReverseAim) logFlurryEvnt("Reverse Aim", "1");
                    if (!bMusic) logFlurryEvnt("MusicOff", "1");
                    if (!bSound) logFlurryEvnt("SoundOff", "1");
                }
                break;
        }
    }

    /// <summary>
    /// Replaces the current map with the world map by loading with part -1.
    /// </summary>
    public void LoadGlobalMap()
    {
        mapScreen.Destroy();
        LoadMapScreen(-1);
    }

    /// <summary>
    /// LoadSettings runs before StartGameEngine so gameLevel holds the slot's data before Init.
    /// bContinue makes Update open the map once loading finishes.
    /// </summary>
    void Continue()
    {
        bStartedNewGame = false;
        bNewGame = false;
        LoadSettings();
        bContinue = true;
        StartGameEngine();
    }

    /// <summary>
    /// Destroys exactly what ShowOptions created, including the Android-only row, returns to the
    /// menu, and saves each option as 1 or 0.
    /// </summary>
    private void CloseOptions()
    {
        soOptBack.DestroySprite();
        if (playMode == PlayMode.Android) { btnOptStretch.Destroy(); txtOnOff4.Destroy(); txtOptStretch.Destroy(); }
        btnOptAim.Destroy();
        btnOptDone.Destroy();
        btnOptMusic.Destroy();
        btnOptSound.Destroy();
        txtOnOff1.Destroy();
        txtOnOff2.Destroy();
        txtOnOff3.Destroy();
        txtOptAim.Destroy();
        txtOptMusic.Destroy();
        txtOptSound.Destroy();
        mouseState = MouseState.menuScreen;
        menuScreen.ShowButtons();
        if (bSound) PlayerPrefs.SetInt("OptSound", 1);
        else PlayerPrefs.SetInt("OptSound", 0);
        if (bMusic) PlayerPrefs.SetInt("OptMusic", 1);
        else PlayerPrefs.SetInt("OptMusic", 0);
        if (bReverseAim) PlayerPrefs.SetInt("OptAim", 1);
        else PlayerPrefs.SetInt("OptAim", 0);
        if (bFillScreen) PlayerPrefs.SetInt("OptFillScreen", 1);
        else PlayerPrefs.SetInt("OptFillScreen", 0);        
    }
    
    /// <summary>
    /// Sound and music default to on, and aim and fill screen default to off; any stored value
    /// other than 1 counts as off. The volumes and the camera aspect are applied immediately.
    /// </summary>
    void LoadOptions()
    {
        int iGet = PlayerPrefs.GetInt("OptSound", 1);
        if (iGet == 1) bSound = true;
        else bSound = false;
        iGet = PlayerPrefs.GetInt("OptMusic", 1);
        if (iGet == 1) bMusic = true;
        else bMusic = false;
        iGet = PlayerPrefs.GetInt("OptAim", 0);
        if (iGet == 1) bReverseAim = true;
        else bReverseAim = false;
        iGet = PlayerPrefs.GetInt("OptFillScreen", 0);
        if (iGet == 1) bFillScreen = true;
        else bFillScreen = false;
        if (bMusic) gameAudio.asMusic.volume = 0.7f;
        else gameAudio.asMusic.volume = 0f;
        if (bSound) gameAudio.asSoundFX.volume = 1f;
        else gameAudio.asSoundFX.volume = 0;
        if (!bFillScreen) Camera.main.ResetAspect();
        else Camera.main.aspect = 1.5f;
    }

    #region NewGame
    /// <summary>
    /// Builds the three-row slot picker. Rows sit about 50 apart, with divider lines at y 130, 180
    /// and 230 and buttons at y 138, 188 and 237. Assigning txtSelectSlot here is what switches
    /// input to the picker. NewGameLoadSlots then fills each row's text from PlayerPrefs.
    /// </summary>
    void ShowNewGame(bool newgame)
    {
        menuScreen.HideButtons();
        smGameObjects.material = (Material)Resources.Load("matGameObjects");
        smGameObjects.renderer.material = smGameObjects.material;
        soOptBack = new SpriteObject();
        soOptBack.Init(this, smGameObjects);
        soOptBack.CreateSprite("soUpgradeBackground", 243, 154, 252, 334, 225, 123, 1);
        soOptBack.SetSize2(1f, 1.35f);
        txtSelectSlot = new BitmapFont();
        txtSelectSlot.Init(this);
        txtSelectSlot.CreateAlphaFont(1, 180, 18, 14);
        txtSelectSlot.SetBounds(230, 131);
        txtSelectSlot.typeSpeed = 0.02f;
        txtSelectSlot.textJustify = TextJustify.left;
        txtSelectSlot.VCenter = true;
        if (newgame)
            txtSelectSlot.DisplayString("Select Game Slot", 235, 50, new Color(1f, 1f, 1f), true);
        else
            txtSelectSlot.DisplayString("Select Game To Continue", 235, 50, new Color(1f, 1f, 1f), true);

        soline1 = new SpriteObject();
        soline1.Init(this, smGameObjects);
        soline1.CreateSprite("line", 210, 1, 267, 335, 241, 130, 1);
        soline2 = new SpriteObject();
        soline2.Init(this, smGameObjects);
        soline2.CreateSprite("line", 210, 1, 267, 335, 241, 180, 1);
        soline3 = new SpriteObject();
        soline3.Init(this, smGameObjects);
        soline3.CreateSprite("line", 210, 1, 267, 335, 241, 230, 1);

        txtSlot1 = new BitmapFont();
        txtSlot1.Init(this);
        txtSlot1.CreateAlphaFont(1, 180, 18, 14);
        txtSlot1.SetBounds(230, 131);
        txtSlot1.typeSpeed = 0.02f;
        txtSlot1.textJustify = TextJustify.left;
        txtSlot1.VCenter = true;
        txtSlot1btn = new BitmapFont();
        txtSlot1btn.Init(this);
        txtSlot1btn.CreateAlphaFont(1, 180, 18, 14);
        txtSlot1btn.SetBounds(230, 131);
        txtSlot1btn.typeSpeed = 0.02f;
        txtSlot1btn.textJustify = TextJustify.center;
        txtSlot1btn.VCenter = true;
        btnSlot1D = new UIButton();
        btnSlot1D.Init(this, smUI, "btnslot1");
        btnSlot1D.CreateNormal(83, 36, 223, 2, 360, 138, 3);
        btnSlot1D.soNormal.SetSize2(1.2f, 0.7f);

        txtSlot2 = new BitmapFont();
        txtSlot2.Init(this);
        txtSlot2.CreateAlphaFont(1, 180, 18, 14);
        txtSlot2.SetBounds(230, 131);
        txtSlot2.typeSpeed = 0.02f;
        txtSlot2.textJustify = TextJustify.left;
        txtSlot2.VCenter = true;
        txtSlot2btn = new BitmapFont();
        txtSlot2btn.Init(this);
        txtSlot2btn.CreateAlphaFont(1, 180, 18, 14);
        txtSlot2btn.SetBounds(230, 131);
        txtSlot2btn.typeSpeed = 0.02f;
        txtSlot2btn.textJustify = TextJustify.center;
        txtSlot2btn.VCenter = true;
        btnSlot2D = new UIButton();
        btnSlot2D.Init(this, smUI, "btnslot1");
        btnSlot2D.CreateNormal(83, 36, 223, 2, 360, 188, 3);
        btnSlot2D.soNormal.SetSize2(1.2f, 0.7f);

        txtSlot3 = new BitmapFont();
        txtSlot3.Init(this);
        txtSlot3.CreateAlphaFont(1, 180, 18, 14);
        txtSlot3.SetBounds(230, 131);
        txtSlot3.typeSpeed = 0.02f;
        txtSlot3.textJustify = TextJustify.left;
        txtSlot3.VCenter = true;
        txtSlot3btn = new BitmapFont();
        txtSlot3btn.Init(this);
        txtSlot3btn.CreateAlphaFont(1, 180, 18, 14);
        txtSlot3btn.SetBounds(230, 131);
        txtSlot3btn.typeSpeed = 0.02f;
        txtSlot3btn.textJustify = TextJustify.center;
        txtSlot3btn.VCenter = true;
        btnSlot3D = new UIButton();
        btnSlot3D.Init(this, smUI, "btnslot1");
        btnSlot3D.CreateNormal(83, 36, 223, 2, 360, 237, 3);
        btnSlot3D.soNormal.SetSize2(1.2f, 0.7f);

        btnCancel = new UIButton();
        btnCancel.Init(this, smGameObjects, "cancel");
        btnCancel.CreateNormal(123, 50, 0, 409, 360, 270, 5);
        btnCancel.soNormal.SetSize2(0.8f, 0.7f);
        smGameObjects.SortDrawingOrder();

        NewGameLoadSlots(newgame);
        UpdateNewButtons();
    }

    /// <summary>
    /// The parameter slot hides the field of the same name. Its effect depends on the row's button
    /// label: "New Game" opens the difficulty choice, "Delete" asks for confirmation, and any other
    /// label, which after a Delete tap is "You Sure?", wipes the slot. In continue mode, "Play"
    /// loads the slot.
    /// </summary>
    void NewGameDifficulty(int slot)
    {
        BitmapFont txt;
        BitmapFont btntxt;
        UIButton uiBtn;
        switch (slot)
        {
            case 1:
                txt = txtSlot1;
                btntxt = txtSlot1btn;
                uiBtn = btnSlot1D;
                break;
            case 2:
                txt = txtSlot2;
                btntxt = txtSlot2btn;
                uiBtn = btnSlot2D;
                break;
            default:
                txt = txtSlot3;
                btntxt = txtSlot3btn;
                uiBtn = btnSlot3D;
                break;
        }
        if (!bContinue) 
        {
            if (btntxt.text == "New Game")
            {
                // Row offset; slot 2 gives 50, placing the difficulty buttons at y 200 and their
                // labels at y 153.
                int addY = (slot - 1) * 50;
                txt.DisplayString("Select Difficulty" + "\n" + ".", 235, (90 + ((slot - 1) * 50)), new Color(0.5f, 1f, 0.5f), true);
                uiBtn.soNormal.MoveX(-500, true);
                btntxt.Hide();
                btnEasy = new UIButton();
                btnEasy.Init(this, smUI, "easy");
                btnEasy.CreateNormal(83, 36, 223, 2, 230, addY + 150, 3);
                btnEasy.soNormal.SetSize2(0.8f, 0.5f);
                btnNormal = new UIButton();
                btnNormal.Init(this, smUI, "normal");
                btnNormal.CreateNormal(83, 36, 223, 2, 305, addY + 150, 3);
                btnNormal.soNormal.SetSize2(0.8f, 0.5f);
                btnNormal.soNormal.sprMain.SetColor(new Color(1f, 1f, 0f));
                btnHard = new UIButton();
                btnHard.Init(this, smUI, "hard");
                btnHard.CreateNormal(83, 36, 223, 2, 380, addY + 150, 3);
                btnHard.soNormal.SetSize2(0.8f, 0.5f);
                btnHard.soNormal.sprMain.SetColor(new Color(1f, 0f, 0f));
                txtEasyBtn = new BitmapFont();
                txtEasyBtn.Init(this);
                txtEasyBtn.CreateAlphaFont(1, 180, 18, 14);
                txtEasyBtn.SetBounds(230, 131);
                txtEasyBtn.typeSpeed = 0.02f;
                txtEasyBtn.textJustify = TextJustify.center;
                txtEasyBtn.VCenter = true;
                txtEasyBtn.DisplayString("easy", 150, addY + 103, new Color(0f, 0f, 0f), true);
                txtNormalBtn = new BitmapFont();
                txtNormalBtn.Init(this);
                txtNormalBtn.CreateAlphaFont(1, 180, 18, 14);
                txtNormalBtn.SetBounds(230, 131);
                txtNormalBtn.typeSpeed = 0.02f;
                txtNormalBtn.textJustify = TextJustify.center;
                txtNormalBtn.VCenter = true;
                txtNormalBtn.DisplayString("Medium", 227, addY + 103, new Color(0f, 0f, 0f), true);
                txtHardBtn = new BitmapFont();
                txtHardBtn.Init(this);
                txtHardBtn.CreateAlphaFont(1, 180, 18, 14);
                txtHardBtn.SetBounds(230, 131);
                txtHardBtn.typeSpeed = 0.02f;
                txtHardBtn.textJustify = TextJustify.center;
                txtHardBtn.VCenter = true;
                txtHardBtn.DisplayString("hard", 300, addY + 103, new Color(1f, 1f, 1f), true);
            }
            else if (btntxt.text == "Delete")
                btntxt.DisplayString("You Sure?", 283, 90 + ((slot - 1) * 50), new Color(1f, 1f, 1f), true);
            else
            {
                // Setting highestLevel to -1 is what NewGameLoadSlots treats as an empty slot.
                // Per-level stats are deleted for levels 1 to 50; for example, slot 2 loses
                // "21score" through "250rating".
                PlayerPrefs.SetInt("" + slot + "highestLevel", -1);
                PlayerPrefs.SetInt("" + slot + "difficulty", -1);
                PlayerPrefs.SetInt("" + slot + "gold", 0);
                PlayerPrefs.SetInt("" + slot + "normalLevel", 1);
                PlayerPrefs.SetInt("" + slot + "fireLevel", 0);
                PlayerPrefs.SetInt("" + slot + "frostLevel", 0);
                PlayerPrefs.SetInt("" + slot + "lightningLevel", 0);
                PlayerPrefs.SetInt("" + slot + "volleyLevel", 0);
                PlayerPrefs.SetInt("" + slot + "TowerLevelMtn", 1);
                PlayerPrefs.SetInt("" + slot + "TowerLevelDunes", 1);
                PlayerPrefs.SetInt("" + slot + "TowerLevelIce", 1);
                PlayerPrefs.SetInt("" + slot + "TowerLevelRv", 1);
                PlayerPrefs.SetInt("" + slot + "TowerLevelLava", 1);
                PlayerPrefs.SetInt("" + slot + "hintcharged", 0);
                PlayerPrefs.SetInt("" + slot + "hintpandamania", 0);
                PlayerPrefs.SetInt("" + slot + "hintchamps", 0);
                PlayerPrefs.SetInt("" + slot + "bLevelOver10", 0);
                PlayerPrefs.SetInt("" + slot + "bLevelOver20", 0);
                PlayerPrefs.SetInt("" + slot + "bLevelOver30", 0);
                PlayerPrefs.SetInt("" + slot + "bLevelOver40", 0);
                for (int t = 1; t <= 50; t++)
                {
                    PlayerPrefs.DeleteKey("" + slot + t + "highesthit");
                    PlayerPrefs.DeleteKey("" + slot + t + "totalhits");
                    PlayerPrefs.DeleteKey("" + slot + t + "totalmisses");
                    PlayerPrefs.DeleteKey("" + slot + t);
                    PlayerPrefs.DeleteKey("" + slot + t + "accuracy");
                    PlayerPrefs.DeleteKey("" + slot + t + "gold");
                    PlayerPrefs.DeleteKey("" + slot + t + "pandamanias");
                    PlayerPrefs.DeleteKey("" + slot + t + "totalbullseyes");
                    PlayerPrefs.DeleteKey("" + slot + t + "totalairtimes");
                    PlayerPrefs.DeleteKey("" + slot + t + "totalrunning");
                    PlayerPrefs.DeleteKey("" + slot + t + "totalshotdown");
                    PlayerPrefs.DeleteKey("" + slot + t + "totalblocked");
                    PlayerPrefs.DeleteKey("" + slot + t + "towerdamage");
                    PlayerPrefs.DeleteKey("" + slot + t + "score");
                    PlayerPrefs.DeleteKey("" + slot + t + "rating");
                }   
                // Redraws the rows, so the wiped row now shows New Game.
                NewGameLoadSlots(true);
                UpdateNewButtons();
            }
        }
        // In new-game mode no row is labelled Play, so this branch only fires for a continue pick.
        // It copies the slot into the field before Continue reads its settings.
        if (btntxt.text == "Play")
        {
            NewGameClose();
            this.slot = slot;
            Continue();
        }
    }
    /// <summary>
    /// Setting txtSelectSlot to null returns input to mouseState routing. Setting btnEasy to null
    /// keeps a later picker from testing destroyed difficulty buttons.
    /// </summary>
    void NewGameClose()
    {
        txtSelectSlot.Destroy();
        txtSelectSlot = null;        
        soOptBack.DestroySprite();
        soline1.DestroySprite();
        soline2.DestroySprite();
        soline3.DestroySprite();
        btnCancel.Destroy();
        txtSlot1.Destroy();
        txtSlot1btn.Destroy();
        btnSlot1D.Destroy();
        txtSlot2.Destroy();
        txtSlot2btn.Destroy();
        btnSlot2D.Destroy();
        txtSlot3.Destroy();
        txtSlot3btn.Destroy();
        btnSlot3D.Destroy();
        if(btnEasy != null)
        {
            btnEasy.Destroy();
            btnEasy = null;
            btnNormal.Destroy();
            btnHard.Destroy();
            txtEasyBtn.Destroy();
            txtNormalBtn.Destroy();
            txtHardBtn.Destroy();
        }        
    }
    void NewGameBack()
    {
        NewGameClose();
        menuScreen.ShowButtons();
    }
    /// <summary>
    /// Re-applies the button scales; the slot buttons go from their creation height of 0.7 to 0.8.
    /// </summary>
    void UpdateNewButtons()
    {
        btnCancel.soNormal.SetSize2(0.8f, 0.7f);
        btnSlot1D.soNormal.SetSize2(1.2f, 0.8f);
        btnSlot2D.soNormal.SetSize2(1.2f, 0.8f);
        btnSlot3D.soNormal.SetSize2(1.2f, 0.8f);
    }
    /// <summary>
    /// Colours swap by mode: in new-game mode, empty rows are green and used rows red; in continue
    /// mode it is the reverse. The loop variable slot hides the field, and the difficulty field is
    /// left holding slot 3's stored value.
    /// </summary>
    void NewGameLoadSlots(bool newgame)
    {
        int add_lvl = 0;
        int add_gold = 0;
        Color empty, full;
        if (newgame)
        {
            empty = new Color(0.5f, 1f, 0.5f);
            full = new Color(1f, 0.5f, 0.5f);
        }
        else
        {
            empty = new Color(1f, 0.5f, 0.5f);
            full = new Color(0.5f, 1f, 0.5f);
        }
        BitmapFont txt;
        BitmapFont btntxt;
        UIButton uiBtn;
        for (int slot = 1; slot < 4; slot++)
        {
            add_lvl = PlayerPrefs.GetInt("" + slot + "highestLevel", 0);
            add_gold = PlayerPrefs.GetInt("" + slot + "gold", 0);
            difficulty = PlayerPrefs.GetInt("" + slot + "difficulty", 0);
            string s_difficulty = "";
            switch (difficulty)
            {
                case 1: s_difficulty = "easy"; break;
                case 2: s_difficulty = "med"; break;
                case 3: s_difficulty = "hard"; break;
            }
            switch (slot)
            {
                case 1:
                    txt = txtSlot1;
                    btntxt = txtSlot1btn;
                    uiBtn = btnSlot1D;
                    break;
                case 2:
                    txt = txtSlot2;
                    btntxt = txtSlot2btn;
                    uiBtn = btnSlot2D;
                    break;
                default:
                    txt = txtSlot3;
                    btntxt = txtSlot3btn;
                    uiBtn = btnSlot3D;
                    break;
            }
            // A missing key or a stored -1 counts as empty. Empty rows offer New Game, or are
            // hidden in continue mode. Used rows read, for example, "Lvl:12 med" over "Gold:340"
            // and offer Delete or Play.
            if (PlayerPrefs.GetInt("" + slot + "highestLevel", -1) == -1)
            {
                txt.DisplayString("Empty" + "\n" + "Slot", 235, 90 + ((slot - 1) * 50), empty, true);
                if (newgame)
                {
                    btntxt.DisplayString("New Game", 283, 90 + ((slot - 1) * 50), new Color(0, 0, 0), true);
                    uiBtn.soNormal.sprMain.SetColor(new Color(1, 1, 1));
                }
                else
                {
                    btntxt.Hide();
                    uiBtn.soNormal.MoveX(-500, true);
                }
            }
            else
            {
                txt.DisplayString("Lvl:" + add_lvl + " " + s_difficulty + "\nGold:" + add_gold, 235, 90 + ((slot - 1) * 50), full, true);
                if (newgame)
                {
                    uiBtn.soNormal.sprMain.SetColor(new Color(1f, 0f, 0f));
                    btntxt.DisplayString("Delete", 283, 90 + ((slot - 1) * 50), new Color(1f, 1f, 1f), true);
                }
                else
                {
                    btntxt.DisplayString("Play", 283, 90 + ((slot - 1) * 50), new Color(0f, 0f, 0f), true);
                    uiBtn.soNormal.sprMain.SetColor(new Color(1, 1, 1));
                }
            }
        }
    }
    #endregion

    #region Options
    /// <summary>
    /// Builds the options panel. Labels are at y 75, 110, 145 and 180, with toggle buttons 35 apart
    /// from y 122. The on/off texts are created empty and filled by UpdateOptions. The Fill Screen
    /// row exists only in Android mode.
    /// </summary>
    private void ShowOptions()
	{
        menuScreen.HideButtons();

		smGameObjects.material = (Material)Resources.Load("matGameObjects");
		smGameObjects.renderer.material = smGameObjects.material;
		soOptBack = new SpriteObject();
		soOptBack.Init(this, smGameObjects);
		soOptBack.CreateSprite("soUpgradeBackground", 243, 154, 252, 334, 230, 120, 1);
        soOptBack.SetSize2(0.9f, 1.1f);
		txtOptSound = new BitmapFont();
		txtOptSound.Init(this);
		txtOptSound.CreateAlphaFont(1, 180, 18, 14);
		txtOptSound.SetBounds(230, 131);
		txtOptSound.typeSpeed = 0.02f;
        txtOptSound.textJustify = TextJustify.left;
		txtOptSound.VCenter = true;
		txtOptSound.DisplayString("Sound FX", 260, 75, new Color(1f, 1f, 1f), true);
		btnOptSound = new UIButton();
		btnOptSound.Init(this, smUI, "btnDoneUpgrades");
		btnOptSound.CreateNormal(83, 36, 223, 2, 370, 122, 3);
		btnOptSound.soNormal.SetSize(0.8f);
		txtOnOff1 = new BitmapFont();
		txtOnOff1.Init(this);
        txtOnOff1.CreateAlphaFont(1, 180, 18, 14);
		txtOnOff1.typeSpeed = 0.02f;
		txtOnOff1.textJustify = TextJustify.center;
		txtOnOff1.VCenter = true;
		txtOptMusic = new BitmapFont();
		txtOptMusic.Init(this);
		txtOptMusic.CreateAlphaFont(1, 180, 18, 14);
		txtOptMusic.SetBounds(230, 131);
		txtOptMusic.typeSpeed = 0.02f;
		txtOptMusic.textJustify = TextJustify.left;
		txtOptMusic.VCenter = true;
		txtOptMusic.DisplayString("Music", 260, 110, new Color(1f, 1f, 1f), true);
		btnOptMusic = new UIButton();
		btnOptMusic.Init(this, smUI, "btnDoneUpgrades");
		btnOptMusic.CreateNormal(83, 36, 223, 2, 370, 157, 3);
		btnOptMusic.soNormal.SetSize(0.8f);
		txtOnOff2 = new BitmapFont();
		txtOnOff2.Init(this);
		txtOnOff2.CreateAlphaFont(1, 180, 18, 14);
		txtOnOff2.typeSpeed = 0.02f;
		txtOnOff2.textJustify = TextJustify.center;
		txtOnOff2.VCenter = true;
		txtOptAim = new BitmapFont();
		txtOptAim.Init(this);
		txtOptAim.CreateAlphaFont(1, 180, 18, 14);
		txtOptAim.SetBounds(230, 131);
		txtOptAim.typeSpeed = 0.02f;
		txtOptAim.textJustify = TextJustify.left;
		txtOptAim.VCenter = true;
		txtOptAim.DisplayString("Reverse Aim", 260, 145, new Color(1f, 1f, 1f), true);
		btnOptAim = new UIButton();
		btnOptAim.Init(this, smUI, "btnDoneUpgrades");
		btnOptAim.CreateNormal(83, 36, 223, 2, 370, 192, 3);
		btnOptAim.soNormal.SetSize(0.8f);
		txtOnOff3 = new BitmapFont();
		txtOnOff3.Init(this);
		txtOnOff3.CreateAlphaFont(1, 180, 18, 14);
		txtOnOff3.typeSpeed = 0.02f;
		txtOnOff3.textJustify = TextJustify.center;
		txtOnOff3.VCenter = true;
		if (playMode == PlayMode.Android)
		{
			txtOptStretch = new BitmapFont();
			txtOptStretch.Init(this);
			txtOptStretch.CreateAlphaFont(1, 180, 18, 14);
			txtOptStretch.SetBounds(230, 131);
			txtOptStretch.typeSpeed = 0.02f;
			txtOptStretch.textJustify = TextJustify.left;
			txtOptStretch.VCenter = true;
			txtOptStretch.DisplayString("Fill Screen", 260, 180, new Color(1f, 1f, 1f), true);
			btnOptStretch = new UIButton();
			btnOptStretch.Init(this, smUI, "btnDoneUpgrades");
			btnOptStretch.CreateNormal(83, 36, 223, 2, 370, 227, 3);   
			btnOptStretch.soNormal.SetSize(0.8f);
			txtOnOff4 = new BitmapFont();
			txtOnOff4.Init(this);
			txtOnOff4.CreateAlphaFont(1, 180, 18, 14);
			txtOnOff4.typeSpeed = 0.02f;
			txtOnOff4.textJustify = TextJustify.center;
			txtOnOff4.VCenter = true;
		}
		btnOptDone = new UIButton();
		btnOptDone.Init(this, smGameObjects, "btnDoneUpgrades");
		btnOptDone.CreateNormal(123, 50, 0, 409, 355, 255, 5);
		btnOptDone.soNormal.SetSize2(0.8f, 0.7f);
		smGameObjects.SortDrawingOrder();
		UpdateOptions();
	}

	/// <summary>
	/// Needs the widgets from ShowOptions. An on option shows a black "on" on a white button, and
	/// an off option a white "off" on a red button. The 0.8 scale is re-applied after each colour
	/// change.
	/// </summary>
	private void UpdateOptions()
	{
        if (bSound)
        {
			txtOnOff1.DisplayString("on", 405, 140, new Color(0, 0, 0), true);
            btnOptSound.soNormal.sprMain.SetColor(new Color(1, 1, 1));
        }
        else
        {
				txtOnOff1.DisplayString("off", 405, 140, new Color(1f, 1f, 1f), true);
            btnOptSound.soNormal.sprMain.SetColor(new Color(1, 0, 0));
        }
        btnOptSound.soNormal.SetSize(0.8f);
        if (bMusic)
        {
			txtOnOff2.DisplayString("on", 405, 175, new Color(0, 0, 0), true);
            btnOptMusic.soNormal.sprMain.SetColor(new Color(1, 1, 1));
        }
        else
        {
				txtOnOff2.DisplayString("off", 405, 175, new Color(1f, 1f, 1f), true);
            btnOptMusic.soNormal.sprMain.SetColor(new Color(1, 0, 0));
        }
        btnOptMusic.soNormal.SetSize(0.8f);
        if (bReverseAim)
        {
				txtOnOff3.DisplayString("on", 405, 210, new Color(0, 0, 0), true);
            btnOptAim.soNormal.sprMain.SetColor(new Color(1, 1, 1));
        }
        else
        {
				txtOnOff3.DisplayString("off", 405, 210, new Color(1f, 1f, 1f), true);
            btnOptAim.soNormal.sprMain.SetColor(new Color(1, 0, 0));
        }
        btnOptAim.soNormal.SetSize(0.8f);
			if (playMode == PlayMode.Android)
			{
				if (bFillScreen)
				{
					txtOnOff4.DisplayString("on", 405, 245, new Color(0, 0, 0), true);
					btnOptStretch.soNormal.sprMain.SetColor(new Color(1, 1, 1));
				}
				else
				{
					txtOnOff4.DisplayString("off", 405, 245, new Color(1f, 1f, 1f), true);
					btnOptStretch.soNormal.sprMain.SetColor(new Color(1, 0, 0));
				}
				btnOptStretch.soNormal.SetSize(0.8f);
			}
	}
    #endregion
    
    /// <summary>
    /// Move events are passed on only during gameplay.
    /// </summary>
    private void OnMouseMove(Vector3 xy)
    {
        xy = ScaleMouseCoords(xy);
        switch (mouseState)
        {
            case MouseState.gameLevel:
                gameLevel.OnMouseMove(xy);
                break;
        }
    }
    #endregion

    #region Update/Cleanup
    /// <summary>
    /// Polls input only when no loading item is active, and runs the pause check after polling so
    /// that taps still reach a paused level. Enemy updates, the aim-charge check and arrow updates
    /// run only in the gameLevel state.
    /// </summary>
    void Update()
    {
        #region Check screen res
        // When the window is at least 800 wide and not full screen, it is forced to 800x600 in
        // Classic mode or 960x640 otherwise.
        if (Screen.width >= 800)
        {
            if (playMode == PlayMode.Classic)
            {
                if (!Screen.fullScreen && (Screen.width != 800 || Screen.height != 600)) Screen.SetResolution(800, 600, false);
            }
            else
            {
                if (!Screen.fullScreen && (Screen.width != 960 || Screen.height != 640)) Screen.SetResolution(960, 640, false);
            }
        }
        if (buildMode == BuildMode.Debug) txtDebug.text = Screen.width + " x " + Screen.height;
        #endregion
        // On Android, the back or menu key quits at once.
        if (Application.platform == RuntimePlatform.Android)
        {
            if (Input.GetKey(KeyCode.Escape) || Input.GetKey(KeyCode.Menu))
            {
                Application.Quit();
                return;
            }
        }
        time = Time.time;
        // Counts frames for DisplayFPS2.
        frames++;
        // While the loading screen has an item, it receives the whole frame and no input is
        // processed.
        if (loadingScreen.loadItem != LoadItem.none)
        {
            loadingScreen.Update();
            return;
        }
        // Once a continued game's level has loaded, the map is opened a single time, because
        // bContinue is cleared first.
        if (mouseState == MouseState.gameLevel && bContinue && gameLevel.bLoaded)
        {
            bContinue = false;
            LoadMapScreen(0);
            return;
        }

        if (!iPhone)
        {
            xy = Input.mousePosition;
            if (Input.GetMouseButtonDown(0)) OnMouseDown(xy);
            if (Input.GetMouseButtonUp(0)) OnMouseUp(xy);
        }
        else
        {
            // Each touch is handled separately: Began acts as a press, and Ended or Canceled as a
            // release.
            for (ti = 0; ti < Input.touchCount; ++ti)
            {
                touch = Input.touches[ti];
                if (touch.phase == TouchPhase.Began) OnMouseDown(touch.position);
                if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled) OnMouseUp(touch.position);
            }
        }
        if(gameLevel != null && gameLevel.paused) return;
        if (buildMode == BuildMode.Debug)
        {
            // In Debug builds, a right-click during play clears all enemies and arrows and forces
            // the level to end.
            if (!iPhone && Input.GetMouseButtonDown(1) && mouseState == MouseState.gameLevel)
            {
                BaddiesClear();
                ArrowsClear();
                gameLevel.LevelEnd();
            }
        }
        if (!iPhone)
        {
            // A mouse move is reported only when the position differs from the previous frame's.
            if (pxy.x != xy.x || pxy.y != xy.y)
            {
                pxy = xy;
                OnMouseMove(xy);
            }
        }
        else
        {
            for (ti = 0; ti < Input.touchCount; ++ti)
            {
                touch = Input.touches[ti];
                if (touch.phase == TouchPhase.Moved) OnMouseMove(touch.position);
            }
        }
        if (mouseState == MouseState.gameLevel)
        {
            BaddiesUpdate();
            if (gameLevel != null && gameLevel.aimArrow != null && gameLevel.aimArrow.bAiming && !gameLevel.aimcharged)
            {
                gameLevel.CheckAimCharge();
            }
            if (!bFastDevice) ArrowsUpdate();
        }
    }

    /// <summary>
    /// Forwards the cloud update only during gameplay.
    /// </summary>
    private void UpdateClouds()
    {
        if (mouseState == MouseState.gameLevel) gameLevel.UpdateClouds();
    }

    #region Baddies
    /// <summary>
    /// Adds enemies only during gameplay.
    /// </summary>
    private void BaddiesAdd()
    {
        if (mouseState == MouseState.gameLevel) gameLevel.BaddiesAdd();
    }

    /// <summary>
    /// Ends the level only when the spawn queue exists and is empty, no enemies remain, and
    /// gameLevel's UI is not disabled.
    /// </summary>
    public void CheckEndLevel()
    {
        if (gameLevel.baddieQueue != null && gameLevel.baddieQueue.Count == 0)
        {
            if (baddieList.Count == 0)
            {
                if(!gameLevel.disableUI)
                {
                    gameLevel.LevelEnd();
                    return;
                }    
            } 
        }
    }

    public void BaddiesClear()
    {
        BaddiesClear(true);
    }
    /// <summary>
    /// Clears the spawn queue first, so the CheckEndLevel reached through BaddiesCleanup sees an
    /// empty queue. Every enemy is then marked for removal. When bCleanup is false, enemies are
    /// only marked.
    /// </summary>
    public void BaddiesClear(bool bCleanup)
    {
        gameLevel.baddieQueue.Clear();
        for (bi = 0; bi < baddieList.Count; bi++)
        {
            baddie = (Baddie)baddieList[bi];
            baddie.bRemove = true;
        }
        if (bCleanup) BaddiesCleanup();
    }

    /// <summary>
    /// Reads Count on every pass, so the loop follows any change to the list's length during
    /// updates.
    /// </summary>
    private void BaddiesUpdate()
    {
        if (!gameLevel.bLoaded) return;
        if (baddieList.Count == 0) return;
        for (bi = 0; bi < baddieList.Count; bi++)
        {
            baddie = (Baddie)baddieList[bi];
            baddie.Update();
        }
    }
    #endregion

    #region Arrows
    private void LevelCleanup()
    {
        BaddiesCleanup();
        ArrowsCleanup();
    }

    /// <summary>
    /// Destroys one marked enemy per scan and then rescans from index 0, so k removals take up to
    /// k+1 passes. The loop ends only if Destroy takes the entry out of baddieList or clears its
    /// flag.
    /// </summary>
    private void BaddiesCleanup()
    {
        while (true)
        {
            bFound = false;
            for (bi = 0; bi < baddieList.Count; bi++)
            {
                baddie = (Baddie)baddieList[bi];
                if (baddie.bRemove)
                {
                    baddie.Destroy();
                    bFound = true;
                    break;
                }
            }
            if (!bFound) break;
        }
        CheckEndLevel();
    }

    public void ArrowsClear()
    {
        ArrowsClear(true);
    }
    /// <summary>
    /// Marks every arrow for removal, and destroys them immediately when bCleanup is true.
    /// </summary>
    public void ArrowsClear(bool bCleanup)
    {
        for (ai = 0; ai < arrowList.Count; ai++)
        {
            arrowShot = (ArrowShot)arrowList[ai];
            arrowShot.bRemove = true;
        }
        if (bCleanup) ArrowsCleanup();
    }

    /// <summary>
    /// Uses the same rescan-after-each-destroy pattern as BaddiesCleanup, and likewise relies on
    /// Destroy removing the arrow from arrowList. It does not check for the end of the level.
    /// </summary>
    private void ArrowsCleanup()
    {
        while (true)
        {
            bFound = false;
            for (ai = 0; ai < arrowList.Count; ai++)
            {
                arrowShot = (ArrowShot)arrowList[ai];
                if (arrowShot.bRemove)
                {
                    arrowShot.Destroy();
                    bFound = true;
                    break;
                }
            }
            if (!bFound) break;
        }
    }

    /// <summary>
    /// Skips null entries.
    /// </summary>
    private void ArrowsUpdate()
    {
        if (mouseState != MouseState.gameLevel) return;
        if (arrowList.Count == 0) return;
        for (ai = 0; ai < arrowList.Count; ai++)
        {
            arrowShot = (ArrowShot)arrowList[ai];
            if(arrowShot != null) arrowShot.Update();
        }
    }
    #endregion
    #endregion

    #region Map Screen
    /// <summary>
    /// Part 0 starts the map load and part 1 finishes it. Part -1, or newly reaching a land,
    /// selects the world map.
    /// </summary>
    public void LoadMapScreen(int part)
    {
        if (part == 0)
        {
            // Every threshold newly crossed is saved in one call. For example, a highestLevel of
            // 21 with only the level-10 flag set saves the level-20 flag and shows the world map
            // with the unlock bubble.
            if (gameLevel.highestLevel >= 10 && bLevelOver10 == false)
            {
                bLevelOver10 = true;
                PlayerPrefs.SetInt("" + slot + "bLevelOver10", 1);
                part = -1;
            }
            if (gameLevel.highestLevel >= 20 && bLevelOver20 == false)
            {
                bLevelOver20 = true;
                PlayerPrefs.SetInt("" + slot + "bLevelOver20", 1);
                part = -1;
            }
            if (gameLevel.highestLevel >= 30 && bLevelOver30 == false)
            {
                bLevelOver30 = true;
                PlayerPrefs.SetInt("" + slot + "bLevelOver30", 1);
                part = -1;
            }
            if (gameLevel.highestLevel >= 40 && bLevelOver40 == false)
            {
                bLevelOver40 = true;
                PlayerPrefs.SetInt("" + slot + "bLevelOver40", 1);
                part = -1;
            }
            if (part == -1)
            {
                bNewLand = true;
                dlg = new DialogBox();
                dlg.Init(this);
                dlg.ShowHelpBubble("You have unlocked the next LAND!");
            }
        }
        bool globalmap = false;
        if (part == -1) 
        {
            globalmap = true;
            part = 0;
        }
        switch (part)
        {
            // Hides the level's UI, starts the map loading screen and creates the MapScreen, whose
            // Init waits until part 1.
            case 0:
                gameLevel.DisableUI();
                gameLevel.HideUI();
                gameLevel.HideRest();
                loadingScreen.Load(LoadItem.map);
                mapScreen = new MapScreen();
                mapScreen.globalMap = globalmap;
                break;
            // Removes all enemies and arrows before the map takes over input.
            case 1:
                BaddiesClear();
                ArrowsClear();
                mouseState = MouseState.mapScreen;
                mapScreen.Init(this);
                break;            
        }
    }
    #endregion

    #region Next Level
    /// <summary>
    /// Does nothing once level is above 50. Part 0 starts the loading screen, and parts 1 to 3 move
    /// level and gameLevel through its load stages. Only part 3 hands input back to the level.
    /// </summary>
    public void LoadNextLevel(int part)
    {
        if (gameLevel.level > 50) return;
        switch (part)
        {
            case 0:
                loadingScreen.Load(LoadItem.level);
                break;
            case 1:
                // Forces a garbage collection, and waits for finalizers, between levels before the
                // next level is built.
                System.GC.Collect();
                System.GC.WaitForPendingFinalizers();
                gameLevel.level++;
                gameLevel.LoadPart(3);
                break;
            case 2:
                gameLevel.LoadLevel();
                gameLevel.LoadPart(5);
                break;
            case 3:
                gameLevel.LoadPart(7);
                mouseState = MouseState.gameLevel;
                break;
        }
    }
	#endregion
	
	#region Start/End Game
	public void ShowMenuScreen()
	{
		mouseState = MouseState.menuScreen;
		menuScreen = new MenuScreen();
		menuScreen.Init(this);
	}
	
	/// <summary>
	/// Clears enemies and arrows and disables the level UI before the game-over screen takes input.
	/// </summary>
	public void ShowGameOver()
	{
		BaddiesClear();
		ArrowsClear();
		gameLevel.DisableUI();
		mouseState = MouseState.gameOverScreen;
		gameOverScreen = new GameOverScreen();
		gameOverScreen.Init(this);
	}
	#endregion
	
    #region Other
    /// <summary>
    /// Finishes one fixed-update step later. It takes effect only when it is itself started as a
    /// coroutine.
    /// </summary>
    IEnumerator YieldFixedUpdate()
    {
        yield return StartCoroutine(YieldFixedUpdateCR());
    }

    IEnumerator YieldFixedUpdateCR()
    {
        yield return new WaitForFixedUpdate();
    }
    #endregion

    public void DebugLogPause(int lines, object message)
    { }

    #region Sprite Managers
    public void HideSpriteManagers()
    {
        HideSpriteManagers(1);
    }
    /// <summary>
    /// Moves the background and enemy managers to x -10000 while keeping their depth; type 2 leaves
    /// the UI visible.
    /// </summary>
    public void HideSpriteManagers(int type)
    {
        smBackground.transform.position = new Vector3(-10000, 0, smBackground.transform.position.z);
        smBaddies.transform.position = new Vector3(-10000, 0, smBaddies.transform.position.z);
        if (type != 2) smUI.transform.position = new Vector3(-10000, 0, smUI.transform.position.z);
    }

    public void ShowSpriteManagers()
    {
        ShowSpriteManagers(1);
    }
    /// <summary>
    /// Brings the background, UI and enemy managers back to the origin and hides the loading
    /// manager. The loading manager takes the background's z. Any type other than 2 also hides the
    /// border.
    /// </summary>
    public void ShowSpriteManagers(int type)
    {
        if (playMode == PlayMode.HD)
        {
            smBackground.transform.localScale = new Vector3(1, 1, 1);
            smBackground.transform.position = new Vector3(0, 0, 10);
        }
        smLoading.transform.position = new Vector3(-10000, 0, smBackground.transform.position.z);
        smBackground.transform.position = new Vector3(0, 0, smBackground.transform.position.z);
        smUI.transform.position = new Vector3(0, 0, smUI.transform.position.z);
        smBaddies.transform.position = new Vector3(0, 0, smBaddies.transform.position.z);
        if (type != 2) HideBorder();
    }

    /// <summary>
    /// In HD this resets the camera to (240,480,-20) and moves the sound source with it. In every
    /// mode the border returns to z -17.
    /// </summary>
    public void ShowBorder()
    {
        if (playMode == PlayMode.HD)
        {
            Camera.main.transform.position = new Vector3(240, 480, -20);
            asSoundFX.transform.position = Camera.main.transform.position;
        }
        smBorder.transform.position = new Vector3(smBorder.transform.position.x, smBorder.transform.position.y, -17);
    }

    /// <summary>
    /// Only HD moves the border back to z -500; other modes leave it where it is.
    /// </summary>
    public void HideBorder()
    {
        if (playMode == PlayMode.HD)
        {
            smBorder.transform.position = new Vector3(smBorder.transform.position.x, smBorder.transform.position.y, -500);
        }
    }
    #endregion
}
