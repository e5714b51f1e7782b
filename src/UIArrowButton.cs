/*
 * Specialises the generic button for the arrow bar: selection persists after release, and a
 * recharge animation runs after firing. ResetState decides which of the two sprites shows, from
 * the chosen arrow, the charging flag and unlocked upgrade levels. Recharge starts RechargeCR,
 * which grows the visible sprite from zero to full size over the arrow's recharge time. When it
 * finishes, it restores the sprites and notifies the level. bSelectChanged passes a mid-charge
 * deselection from ResetState to the running coroutine.
 */
using UnityEngine;
using System.Collections;

public class UIArrowButton : UIButton
{
    public ArrowType arrowType;
    public bool charging;

    private bool bSelectChanged;

    public override void Init(Main csMain, SpriteManager smManager, string strName)
    {
        // The prefix makes sprite names such as "UIArrow_fire_Normal" once CreateNormal appends
        // its suffix.
        strName = "UIArrow_" + strName;
        base.Init(csMain, smManager, strName);
    }

    public override bool OnMouseDown(Vector3 xy)
    {
        if (hidden)
        {
            return false;
        }
        // Unlike the base class, this doesn't check ClickState.disabled or call ScaleButton; it
        // enlarges the selected sprite by a fixed 15 from its screen size instead.
        if (Contains(xy) && clickState == ClickState.none)
        {
            clickState = ClickState.down;
            sm.ShowSprite(soSelected.sprMain);
            sm.HideSprite(soNormal.sprMain);
            if (charging)
            {
                soSelected.RemoveColor(0.4f);
            }
            soSelected.sprMain.SetSizeXY(soSelected.screenWidth + 15, soSelected.screenHeight + 15);
            return true;
        }
        return false;
    }

    public override bool OnMouseUp(Vector3 xy)
    {
        if (hidden)
        {
            return false;
        }
        // Releasing on the arrow that is already chosen reports no click, so the bar neither
        // replays the click sound nor reassigns arrowType.
        if (Contains(xy) && clickState == ClickState.selected)
        {
            return false;
        }
        if (Contains(xy) && clickState == ClickState.down)
        {
            if (!charging)
            {
                soSelected.ResetSize();
            }
            else
            {
                soSelected.Hide();
            }
            clickState = ClickState.selected;
            return true;
        }
        // A missed release while charging hides the selected sprite shown at press; clickState
        // stays down here until the bar's ResetStates clears it.
        if (charging && clickState != ClickState.selected)
        {
            soSelected.Hide();
        }
        return false;
    }

    public void ResetState(ArrowType atType)
    {
        hidden = false;
        // Outside upgrading, a special arrow with level 0 is hidden entirely; the normal arrow is
        // never hidden by this check.
        if (!main.gameLevel.bUpgrading)
        {
            if ((arrowType == ArrowType.fire && main.gameLevel.fireLevel == 0)
                || (arrowType == ArrowType.frost && main.gameLevel.frostLevel == 0)
                || (arrowType == ArrowType.lightning && main.gameLevel.lightningLevel == 0)
                || (arrowType == ArrowType.volley && main.gameLevel.volleyLevel == 0))
            {
                hidden = true;
                Hide();
                soSelected.Hide();
                soNormal.Hide();
                return;
            }
        }

        if (atType == arrowType)
        {
            if (!charging)
            {
                soSelected.ResetSize();
                soSelected.Show();
                soNormal.Hide();
            }
            else
            {
                soNormal.ResetSize();
                soNormal.ResetColor();
                soNormal.Hide();
                soSelected.RemoveColor(0.4f);
            }
        }
        else
        {
            if (!charging)
            {
                soSelected.Hide();
                soNormal.Show();
            }
            // Deselecting an arrow mid-charge can't touch the coroutine directly, so the flag
            // tells RechargeCR to swap which sprite it grows.
            if (clickState == ClickState.selected && charging)
            {
                bSelectChanged = true;
            }
            clickState = ClickState.none;
        }

        // The Show/Hide pairs leave both sprites hidden once the level has ended.
        if (main.gameLevel.levelEnd)
        {
            soNormal.Show();
            soNormal.Hide();
            soSelected.Show();
            soSelected.Hide();
        }
    }

    public void Recharge()
    {
        // The guard keeps a second coroutine from running while one is already charging.
        if (!charging)
        {
            main.StartCoroutine(RechargeCR(soSelected, soNormal));
        }
    }

    IEnumerator RechargeCR(SpriteObject so, SpriteObject so2)
    {
        charging = true;
        int i = 0;
        so.RemoveColor(0.4f);
        // The sprite grows in 50 size steps. With fTotal 2 and 0.5 seconds elapsed, i =
        // (int)(0.5/0.04) = 12, so the next pass draws it at 12/50 of full size.
        int iSteps = 50;
        float fTotal = 0f;
        float fStart = main.time;

        switch (arrowType)
        {
            case ArrowType.normal:
                fTotal = main.gameLevel.GetArrowRechargeTime(arrowType, main.gameLevel.normalLevel);
                break;
            case ArrowType.fire:
                fTotal = main.gameLevel.GetArrowRechargeTime(arrowType, main.gameLevel.fireLevel);
                break;
            case ArrowType.frost:
                fTotal = main.gameLevel.GetArrowRechargeTime(arrowType, main.gameLevel.frostLevel);
                break;
            case ArrowType.lightning:
                fTotal = main.gameLevel.GetArrowRechargeTime(arrowType, main.gameLevel.lightningLevel);
                break;
            case ArrowType.volley:
                fTotal = main.gameLevel.GetArrowRechargeTime(arrowType, main.gameLevel.volleyLevel);
                break;
        }

        while (true)
        {
            // Leaving the game-level mouse state ends the charge early, and it takes the same
            // cleanup path as a finished charge.
            if (main.mouseState != MouseState.gameLevel)
            {
                break;
            }
            if (bSelectChanged)
            {
                soSelected.ResetSize();
                soSelected.ResetColor();
                soSelected.Hide();
                soNormal.RemoveColor(0.4f);
                bSelectChanged = false;
            }

            float sw;
            float sh;
            // The chosen arrow grows its selected sprite (so) and any other arrow grows its normal
            // sprite (so2); size uses i from the previous pass, so the first pass draws zero size.
            if (clickState == ClickState.selected)
            {
                sw = (float)so.screenWidth / iSteps * i;
                sh = (float)so.screenHeight / iSteps * i;
                so.sprMain.SetSizeXY(sw, sh);
            }
            else
            {
                sw = (float)so2.screenWidth / iSteps * i;
                sh = (float)so2.screenHeight / iSteps * i;
                so2.sprMain.SetSizeXY(sw, sh);
            }

            float fDiff = main.time - fStart;
            // If fTotal stays 0 because arrowType matched no case, this exits on the first pass.
            if (fDiff >= fTotal)
            {
                break;
            }
            i = (int)(fDiff / (fTotal / iSteps));

            if (hidden)
            {
                so.Show();
                so.Hide();
                so2.Show();
                so2.Hide();
            }
            yield return new WaitForSeconds(0.05f);
        }

        so.ResetSize();
        so.ResetColor();
        so2.ResetSize();
        so2.ResetColor();
        bSelectChanged = false;
        charging = false;
        // Recomputes visibility from main.arrowType, then tells the level the charge is over.
        ResetState(main.arrowType);
        main.gameLevel.OnArrowChargingDone();
    }
}
