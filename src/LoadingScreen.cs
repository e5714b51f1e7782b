/*
 * Shows a loading background with a progress bar while Main's loading work runs in numbered parts,
 * one per Update. Init must run first, because it records barWidth and parks the screen. Load sets
 * the part count from the LoadItem, resets the counter and sets a minimum display time of 0.5
 * seconds. Once every counted part has run, Update grows the bar until that time has passed, then
 * runs one last part and hides the screen unless main.bContinue is set.
 */
using UnityEngine;

/// <summary>
/// Loading screen.
/// </summary>
public class LoadingScreen
{
	/// <summary>
	/// The game instance.
	/// </summary>
	public Main main;
	
	private SpriteManager smLoading;
	private SpriteObject soBackground;
	
	private SpriteObject soBar;
	
	private UIButton btnNewGame;
	private UIButton btnContinue;
	private UIButton btnOptions;
	
	/// <summary>
	/// The load item enum type.
	/// </summary>
	public LoadItem loadItem;
	private int parts;
	private int currentPart;
	private int piece;
	private float minTime;
    private int barWidth;
	private int x;
	
	/// <summary>
	/// Init the specified csMain.
	/// </summary>
	/// <param name='csMain'>
	/// The main class.
	/// </param>
	public void Init(Main csMain)
	{
		this.main = csMain;
		
		smLoading = csMain.smLoading;
		
		soBackground = new SpriteObject();
		soBackground.Init(main, smLoading);
		soBackground.CreateSprite("loading screen", 480, 320, 0, 0, 0, 0, 0);
		
		soBar = new SpriteObject();
		soBar.Init(main, smLoading);
		soBar.CreateSprite("bar", 130, 28, 0, 321, 176, 268, (int)SpriteDepth.depthE);
		
		smLoading.SortDrawingOrder();
		
		barWidth = soBar.screenWidth;
		
		soBackground.Hide();
		soBar.Hide();
		// Parked at (1000, 1000) while idle; Load brings it to the origin at z -18.
		smLoading.transform.position = new Vector3(1000f, 1000f, -50f);
	}
	
	/// <summary>
	/// Use to show the loading screen and begin loading gameplay.
	/// </summary>
	public void Load(LoadItem liItem)
	{
		currentPart = 0;
		minTime = main.time + 0.5f;
		smLoading.transform.position = new Vector3(0f, 0f, -18f);
		
		soBackground.Show();
		
		loadItem = liItem;
		soBar.Show();
		
		
		switch(loadItem)
		{
			case LoadItem.start:
				parts = 6;
			break;
		
			case LoadItem.map:
				parts = 2;
			break;
		
			case LoadItem.level:
				parts = 3;
			break;
		}
		
		// The integer division happens before the 0.8 scale: a barWidth of 130 with 6 parts gives
		// 21, then 16.8, stored as 16.
		piece = (int)(barWidth / parts * 0.8f);
		
		soBar.ChangeUVMap(0, soBar.screenHeight, 1, 320);
		ShowNextPart();
	}
	
	/// <summary>
	/// Loads the next part each frame and hides the loading screen when done.
	/// </summary>
	public void Update()
	{
		// Trace for map (parts 2): Load sets currentPart to 1, the first Update loads part 1 and
		// the second loads part 2, which leaves currentPart at 3; after minTime part 3 runs here.
		if(currentPart > parts)
		{
			if(main.time > minTime)
			{
				DoNextPart();
				loadItem = LoadItem.none;
				// Setting loadItem to none first makes the later DoNextPart calls do nothing.
				// While bContinue stays true, the screen stays visible until a later frame finds
				// it false.
				if(main.bContinue)
				{
					return;
				}
                soBackground.Hide();
				soBar.Hide();
				smLoading.transform.position = new Vector3(1000f, 1000f, -50f);
			}
			else
			{
				// While waiting for minTime, the bar grows one pixel per frame, capped at
				// barWidth.
				MovePixel();
			}
			
			return;
		}
		
		DoNextPart();
	}

	private void DoNextPart()
	{
		switch(loadItem)
		{
			case LoadItem.start:
				main.gameLevel.LoadPart(currentPart);
				ShowNextPart();
			break;
			
			case LoadItem.map:
				main.LoadMapScreen(currentPart);
				ShowNextPart();
			break;
			
			case LoadItem.level:
				main.LoadNextLevel(currentPart);
				ShowNextPart();
			break;
		}
	}
	
	private void ShowNextPart()
	{
		currentPart++;
		if(currentPart <= parts)
		{
			x = piece * currentPart;
			if(x > barWidth)
			{
				x = barWidth;
			}
			// The bar's position moves by half of the width added, starting from a base of 176.
			soBar.MoveXInt(176 + (x / 2.0f), true);
			soBar.ChangeUVMap(x, soBar.screenHeight, 1, 321);
		}
	}
	
	private void MovePixel()
	{
		x = soBar.screenWidth + 1;
		if(x > barWidth)
		{
			x = barWidth;
		}
		soBar.MoveXInt(176 + (x / 2.0f), true);
		soBar.ChangeUVMap(x, soBar.screenHeight, 1, 321);
	}
}
