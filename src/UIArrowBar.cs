/*
 * Builds and drives the bottom-of-screen arrow picker: a background strip, five arrow buttons and
 * a combo meter at the right edge. Init creates every sprite, draws the meter from the current
 * combo and gives each button its starting state. Input arrives through OnMouseDown and OnMouseUp,
 * and the released button becomes arrowType. ResetStates then re-applies each button's state,
 * packs the visible buttons left to right and slides the background to match. The hidden flag
 * blocks input and recharges, and Disable sets it without hiding any sprite.
 */
using UnityEngine;

public class UIArrowBar
{
    public Main main;
    public SpriteManager sm;
    /// <summary>
    /// Slot i must hold the button whose arrowType converts to i, because Recharge and Charging
    /// index this array with (int)ArrowType.
    /// </summary>
    public UIArrowButton[] btnArrows;
    public SpriteObject soArrowBG;

    private bool hidden;

    public ArrowType arrowType;

    /// <summary>
    /// Shared loop cursor reused by several methods; each method resets bi to 0 before its loop.
    /// </summary>
    private UIArrowButton btn;
    private int bi;

    public SpriteObject soMeterStar;
    public SpriteObject soMeterBG, soMeterFG,soMeterCap;

    public void Init(Main csMain, SpriteManager smManager)
    {
        main = csMain;
        sm = smManager;

        int xScroll = 0;

        soArrowBG = new SpriteObject();
        soArrowBG.Init(main, sm);
        soArrowBG.CreateSprite("UIArrow_BG", 286, 24, 0, 152, 0 - xScroll, main.screenHeight - 36, 0);

        btnArrows = new UIArrowButton[5];

        btnArrows[0] = new UIArrowButton();
        btnArrows[0].Init(main, sm, ArrowType.normal.ToString());
        btnArrows[0].arrowType = ArrowType.normal;
        btnArrows[0].clickState = ClickState.selected;
        btnArrows[0].CreateNormal(44, 38, 1, 0, 8 - xScroll, main.screenHeight - 45, 1);
        btnArrows[0].CreateSelected(58, 48, 1, 41, 1 - xScroll, main.screenHeight - 50, 1);

        btnArrows[1] = new UIArrowButton();
        btnArrows[1].Init(main, sm, ArrowType.fire.ToString());
        btnArrows[1].arrowType = ArrowType.fire;
        btnArrows[1].CreateNormal(42, 38, 47, 1, 57 - xScroll, main.screenHeight - 44, 1);
        btnArrows[1].CreateSelected(58, 48, 61, 41, 48 - xScroll, main.screenHeight - 50, 1);
        //parent
        btnArrows[1].soSelected.trnMain.parent = btnArrows[1].soNormal.trnMain;

        btnArrows[2] = new UIArrowButton();
        btnArrows[2].Init(main, sm, ArrowType.frost.ToString());
        btnArrows[2].arrowType = ArrowType.frost;
        btnArrows[2].CreateNormal(42, 38, 91, 1, 105 - xScroll, main.screenHeight - 44, 1);
        btnArrows[2].CreateSelected(58, 48, 121, 41, 97 - xScroll, main.screenHeight - 50, 1);
        btnArrows[2].soSelected.trnMain.parent = btnArrows[2].soNormal.trnMain;

        btnArrows[3] = new UIArrowButton();
        btnArrows[3].Init(main, sm, ArrowType.lightning.ToString());
        btnArrows[3].arrowType = ArrowType.lightning;
        btnArrows[3].CreateNormal(42, 38, 135, 0, 153 - xScroll, main.screenHeight - 45, 1);
        btnArrows[3].CreateSelected(58, 48, 181, 41, 145 - xScroll, main.screenHeight - 50, 1);
        btnArrows[3].soSelected.trnMain.parent = btnArrows[3].soNormal.trnMain;

        btnArrows[4] = new UIArrowButton();
        btnArrows[4].Init(main, sm, ArrowType.volley.ToString());
        btnArrows[4].arrowType = ArrowType.volley;
        btnArrows[4].CreateNormal(42, 38, 179, 0, 201 - xScroll, main.screenHeight - 45, 1);
        btnArrows[4].CreateSelected(58, 48, 241, 41, 192 - xScroll, main.screenHeight - 50, 1);
        btnArrows[4].soSelected.trnMain.parent = btnArrows[4].soNormal.trnMain;


        //Star Meter
        soMeterStar = new SpriteObject();
        soMeterStar.Init(main, sm);
        soMeterStar.CreateSprite("MeterStar", 178, 48, 158, 402, main.screenWidth - 182, main.screenHeight - 47, 3);

        soMeterBG = new SpriteObject();
        soMeterBG.Init(main, sm);
        soMeterBG.CreateSprite("MeterBG", 140, 32, 7, 405, main.screenWidth - 147, main.screenHeight - 40, 0);

        soMeterFG = new SpriteObject();
        soMeterFG.Init(main, sm);
        soMeterFG.CreateSprite("MeterFG", 158, 42, 0, 440, main.screenWidth - 155, main.screenHeight - 49, 2);

        soMeterCap = new SpriteObject();
        soMeterCap.Init(main, sm);
        soMeterCap.CreateSprite("MeterCap", 17, 53, 489, 1, 0, main.screenHeight - 590, 2);

        // Draws the meter once from the level's current combo so it is correct before the first
        // combo change.
        UpdateMeter(main.gameLevel.combo);


        // Applies each button's initial visibility and selection, but doesn't lay the buttons out;
        // that happens in ResetStates.
        bi = 0;
        while (bi < btnArrows.Length)
        {
            btn = btnArrows[bi];
            btn.ResetState(arrowType);
            bi++;
        }

    }

    /// <summary>
    /// Maps a combo count onto five meter tiers and sizes the foreground from the result. If
    /// combo1x were 10 and combo 5, fSteps = 5/10*0.18 = 0.09, so the UV width is 40+(int)10.62 =
    /// 50. A combo above combo5x keeps the clamped value 1, giving a UV width of 158, the width
    /// MeterFG was created with.
    /// </summary>
    public void UpdateMeter(int combo)
    {
        float fSteps = (float)combo / main.gameLevel.combo5x;
        if (fSteps > 1)
        {
            fSteps = 1;
        }
        // Each tier scales combo against its own threshold, then by that tier's share of the bar,
        // so at exactly combo3x the fill is 0.53.
        if (combo <= main.gameLevel.combo1x)
        {
            fSteps = (float)combo / main.gameLevel.combo1x * 0.18f;
        }
        else if (combo <= main.gameLevel.combo2x)
        {
            fSteps = (float)combo / main.gameLevel.combo2x * 0.36f;
        }
        else if (combo <= main.gameLevel.combo3x)
        {
            fSteps = (float)combo / main.gameLevel.combo3x * 0.53f;
        }
        else if (combo <= main.gameLevel.combo4x)
        {
            fSteps = (float)combo / main.gameLevel.combo4x * 0.71f;
        }
        else if (combo <= main.gameLevel.combo5x)
        {
            fSteps = (float)combo / main.gameLevel.combo5x * 0.93f;
        }
        soMeterFG.MoveX(main.screenWidth - 154 + 79 * fSteps, true);

        soMeterFG.ChangeUVMap(40 + (int)(118 * fSteps), 42, 0, 440);

        sm.SortDrawingOrder();
        // When the foreground is hidden, the Show/Hide pair ends with it still hidden after the
        // move and UV change.
        if (soMeterFG.hidden)
        {
            soMeterFG.Show();
            soMeterFG.Hide();
        }
    }

    public void Recharge(ArrowType at)
    {
        if (hidden)
        {
            return;
        }
        btnArrows[(int)at].Recharge();
    }
    /// <summary>
    /// Reports whether the button for the currently chosen arrow is still recharging.
    /// </summary>
    public bool Charging { 
        get{
            return btnArrows[(int)arrowType].charging;
        }
    }

    /// <summary>
    /// Only blocks input and recharges; the sprites stay as they are, unlike Hide.
    /// </summary>
    public void Disable()
    {
        hidden = true;
    }
    public void Enable()
    {
        hidden = false;
    }

    public void Hide()
    {
        hidden = true;
        soArrowBG.Hide();
        bi = 0;
        while (bi < btnArrows.Length)
        {
            btn = btnArrows[bi];
            btn.Hide();
            bi++;
        }
    }

    public void Show()
    {
        hidden = false;
        soArrowBG.Show();
        bi = 0;
        while (bi < btnArrows.Length)
        {
            btn = btnArrows[bi];
            btn.Show();
            bi++;
        }
        // Button Show reveals both sprites of every button, so ResetStates runs to pick one sprite
        // per button and re-hide locked arrows.
        ResetStates(false);
    }

    public void OnMouseDown(Vector3 xy)
    {
        if (main.gameLevel.paused || hidden)
        {
            return;
        }
        bi = 0;
        while (bi < btnArrows.Length)
        {
            btn = btnArrows[bi];
            btn.OnMouseDown(xy);
            bi++;
        }
    }

    public void OnMouseUp(Vector3 xy)
    {
        if (main.gameLevel.paused || hidden)
        {
            return;
        }
        bi = 0;
        while (bi < btnArrows.Length)
        {
            btn = btnArrows[bi];
            // The first button that reports a completed click becomes the chosen arrow, and the
            // loop stops so later buttons don't see this release.
            if (btn.OnMouseUp(xy))
            {
                arrowType = btn.arrowType;
                main.gameAudio.PlaySound(SoundFX.arrowClick);
                break;
            }
            bi++;
        }

        // Runs on every release, hit or miss, so non-chosen buttons drop back to ClickState.none.
        ResetStates(false);
    }

    public void ResetStates(bool upgrade)
    {
        int xScroll = 0;

        bi = 0;
        while (bi < btnArrows.Length)
        {
            btn = btnArrows[bi];
            btn.ResetState(arrowType);
            bi++;
        }
        int basedDevice = 140;
        basedDevice = 30;//phone only shows partial arrow bar

        // Visible buttons are placed 48 apart starting at basedDevice, and count tallies the
        // hidden ones. With fire and frost locked, normal lands at 30, lightning at 78 and volley
        // at 126, and the background moves to 140-2*48 = 44.
        int count = 0;
        for (int i = 0; i < btnArrows.Length; i++)
        {
            if (!btnArrows[i].hidden)
            {
                btnArrows[i].soNormal.MoveX(basedDevice - xScroll, false);
                btnArrows[i].soSelected.MoveX(basedDevice - xScroll, false);
                basedDevice += 48;
            }
            else
            {
                count++;
            }
        }
        soArrowBG.MoveX(140 - count * 48 - xScroll, true);
    }


}// end class
