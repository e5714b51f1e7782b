/*
 * Gives a clickable sprite button with a normal sprite and an optional selected sprite. Press and
 * release change clickState and grow or shrink the sprite by clickSize. A completed click calls
 * the OnClicked hook, which subclasses override. Hit-testing always uses the normal sprite's mouse
 * rectangle.
 */
using UnityEngine;
using System.Collections;

public class UIButton
{
    public Main main;
    public SpriteManager sm;

    public ClickState clickState;
    public int clickSize = 15;

    public string sName;

    public bool HasSelected;
    public SpriteObject soNormal;
    public SpriteObject soSelected;

    public int tag = -1, tag2 = -1;

    /// <summary>
    /// Set on release and Destroy to stop ScaleButtonCR at its next step; cleared whenever a direct
    /// scale runs.
    /// </summary>
    private bool bCancelScale;

    public bool hidden;

    public virtual void Init(Main csMain, SpriteManager smManager, string strName)
    {
        main = csMain;
        sm = smManager;
        sName = strName;
    }

    public void CreateNormal(int iScreenWidth, int iScreenHeight, int iTexX, int iTexY, int iScreenX, int iScreenY, int iZOrder)
    {
        soNormal = new SpriteObject();
        soNormal.Init(main, sm);
        soNormal.CreateSprite(sName + "_Normal", iScreenWidth, iScreenHeight , iTexX, iTexY , iScreenX, iScreenY , iZOrder );
    }

    public void CreateSelected(int iScreenWidth, int iScreenHeight, int iTexX, int iTexY, int iScreenX, int iScreenY, int iZOrder)
    {
        HasSelected = true;
        soSelected = new SpriteObject();
        soSelected.Init(main, sm);
        // The selected sprite draws one z-order above the normal sprite and starts hidden.
        soSelected.CreateSprite(sName + "_Selected", iScreenWidth, iScreenHeight , iTexX, iTexY , iScreenX, iScreenY , iZOrder+1 );
        sm.HideSprite(soSelected.sprMain);
    }

    /// <summary>
    /// Adds clickSize to the current size, so it must pair with UnScaleButton, e.g. 44x38 grows to
    /// 59x53 and returns to 44x38.
    /// </summary>
    public void ScaleButton(SpriteObject so)
    {
        bCancelScale = false;
        so.sprMain.SetSizeXY(so.sprMain.width + clickSize, so.sprMain.height + clickSize);
        so.sprMain.Transform();
    }

	public void UnScaleButton(SpriteObject so)
	{
        bCancelScale = false;
		so.sprMain.SetSizeXY(so.sprMain.width - clickSize, so.sprMain.height - clickSize);
        so.sprMain.Transform();
	}

	/// <summary>
	/// Grows the sprite in five steps of clickSize/5 from its screen size, 0 to 12 extra with the
	/// default 15. It stops early if the button is destroyed or a release sets bCancelScale.
	/// </summary>
	IEnumerator ScaleButtonCR(SpriteObject so)
	{
		float step = clickSize / 5f;
		
		int i=0;
		while (i < 5)
		{
            if (soNormal==null || bCancelScale)
            {
                break;
            }
            so.sprMain.SetSizeXY(so.screenWidth + step * i, so.screenHeight + step * i);//enlarge
			yield return new WaitForSeconds(0.01f);
			
			i++;
		}
	}

    public virtual bool OnMouseDown(Vector3 xy)
	{
		if( clickState == ClickState.disabled || hidden)
		{
			return false;
		}
        // A press is accepted only from ClickState.none, so a selected button ignores further
        // presses until something resets it.
        if (Contains(xy) && clickState == ClickState.none)
		{
			clickState = ClickState.down;
            if (HasSelected)
            {
                sm.ShowSprite(soSelected.sprMain);
                sm.HideSprite(soNormal.sprMain);

                ScaleButton(soSelected);
            }
            else
            {
                ScaleButton(soNormal);
            }

			return true;
		}

		return false;
	}

    public virtual bool OnMouseUp(Vector3 xy)
	{
        // Set before the disabled check, so any release stops a running ScaleButtonCR.
        bCancelScale = true;
        
        if ( clickState == ClickState.disabled || hidden)
		{
			return false;
		}
        if (Contains(xy) && clickState == ClickState.down)
		{
            // With a selected sprite, the click leaves the button selected. Without one, it
            // returns to none, ready for the next press.
            if (HasSelected)
            {
                clickState = ClickState.selected;
                UnScaleButton(soSelected);
            }
            else
            {
                clickState = ClickState.none;
                UnScaleButton(soNormal);
            }

			OnClicked(xy);
			return true;
		}

        if (clickState == ClickState.down)
        {
            if (HasSelected)
            {
                UnScaleButton(soSelected);
            }
            else
            {
                UnScaleButton(soNormal);
            }
            // A release that misses always clears the press; a selection stays.
            clickState = ClickState.none;
        }
        
 		return false;
	}

    public void Destroy()
    {
        // Stops any running scale coroutine, and the sprite references are cleared after the
        // sprites are destroyed.
        bCancelScale = true;
        soNormal.DestroySprite();
        if (HasSelected)
        {
            soSelected.DestroySprite();
        }
        soNormal = null;
        soSelected = null;
    }

    public void Hide()
    {
        if (hidden)
        {
            return;
        }
        hidden = true;

        soNormal.Hide();
        if (HasSelected)
        {
            soSelected.Hide();
        }
    }

    /// <summary>
    /// Shows the selected sprite as well as the normal one, so callers that want just one must pick
    /// it afterwards.
    /// </summary>
    public void Show()
    {
        if (!hidden)
        {
            return;
        }
        hidden = false;

        sm.ShowSprite(soNormal.sprMain);
        if (HasSelected)
        {
            sm.ShowSprite(soSelected.sprMain);
        }
    }

	public virtual void OnClicked(Vector3 xy)
	{

	}

	public bool Contains(Vector3 xy)
	{
		// The selected sprite's larger size doesn't widen the clickable area.
		return soNormal.mouseRect.Contains(xy);
	}

}
