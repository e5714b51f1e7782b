using UnityEngine;
using System.Collections;
using System.Collections.Generic;


// Point and click

/// <summary>
/// Sprites, input and the power and angle of a drag-to-aim shot fired from the tower character.
/// </summary>
public class AimArrow
{
    Main main;
    public Vector3 xyDown;
    public float fPow;//65,130
    public float fAng;
    public float pAng;//degree to panda
    public bool bAiming;
    public SpriteObject soPanda, soPandaLegs, soPandaArms;
    public SpriteObject soAimArrow,soAimArrow2,soAimArrowLast;
    SpriteManager smGameObjects;
    bool bStartedAiming;
    public int towerHeight;
    public int xOffset;
    public int yOffset;
    public bool hidden;
    ShootArrow shoot;
    int maxPower = 200;
    float aimLengthLimit = 0.008f;
    ArrowType atTemp;
    /// <summary>
    /// Builds every sprite hidden or in place; SetHeights must run afterwards to move them onto the
    /// tower.
    /// </summary>
    public void Init(Main csMain)
    {
        main = csMain;
        smGameObjects = main.smGameObjects;
        // HD mode you can shoot longer distances
        if (main.playMode == PlayMode.HD)
        {
            maxPower = 300;
        }
        //instantiate objects and spawn in position

        soPanda = new SpriteObject();//instantiate
        soPanda.Init(main, smGameObjects);
        soPanda.CreateSprite("panda", 32, 40, 755, 165, 0, 0, 2);//(string sprName,int w,int h,float x,float y,int u,int v)

        soPandaArms = new SpriteObject();//instantiate
        soPandaArms.Init(main, smGameObjects);
        soPandaArms.CreateSprite("pandaArms", 80, 46, 505, 335, 0, 0, 10);

        soPandaLegs = new SpriteObject();//instantiate
        soPandaLegs.Init(main, smGameObjects);
        soPandaLegs.CreateSprite("pandaLegs", 32, 16, 755, 149, 0, 0, 3);

        soAimArrow = new SpriteObject();//instantiate
        soAimArrow.Init(main, smGameObjects);
        soAimArrow.CreateSprite("aimArrow", 128, 24, 504, 310, 0, 0, 1);
        soAimArrow.Hide();   // Hide the one that moves with the arrow

        soAimArrow2 = new SpriteObject();//instantiate
        soAimArrow2.Init(main, smGameObjects);
        soAimArrow2.CreateSprite("aimArrow", 128, 24, 504, 310, 0, 0, 5);//by changing uvs, we can also show charging color on arrow

        // Color is a struct, so this is a copy; only its r, g and b are replaced before it goes to
        // the charging bar.
        Color clr = soAimArrow.sprMain.color;
        clr.r = 1f;
        clr.g = 0.7f;
        clr.b = 0f;

        soAimArrow2.sprMain.SetColor(clr);
        soAimArrow2.Hide();   // Hide the one that moves with the arrow

        // Sorted before soAimArrowLast exists, so that sprite is created after this sort.
        smGameObjects.SortDrawingOrder();


        soAimArrowLast = new SpriteObject();//instantiate
        soAimArrowLast.Init(main, smGameObjects);
        soAimArrowLast.CreateSprite("aimArrowLast", 128, 24, 504, 310, 0, 0, 0);  // This one stays for show
        soAimArrowLast.Hide();

    }//init

    public void HideAimArrow()
    {
        hidden = true;
        soAimArrow.Hide();
        soAimArrow2.Hide();
        soAimArrowLast.Hide();
        bAiming = false;
        main.gameLevel.aimcharged = false;
    }
    public void ShowAimArrow()
    {
        hidden = false;
        soPanda.Show();
        soPandaArms.Show();
        soPandaLegs.Show();
    }

    public void HidePanda()
    {
        soPanda.Hide();
        soPandaArms.Hide();
        soPandaLegs.Hide();
    }

    public void SetColors()
    {
        GameLand gl = main.gameLevel.gameLand;

        if (gl == GameLand.lava)
        {
            soAimArrowLast.RemoveColor(1f, 0.5f);
        }
        else
        {
            soAimArrowLast.RemoveColor(1f, 0.8f);
        }

    }

    public void OnChargingDone()
    {
        soAimArrow.sprMain.SetColor(new Color(0f, 0.5f, 0f));
    }

    //x,y to vec2
    public bool Aim(Vector3 xy)
    {
        // While hidden, dragging neither aims nor reports a start.
        if (hidden)
            return false;

        bStartedAiming = false;

        //make sure you start aiming some distance away, increased this for mouse
        fPow = (Vector3.Distance(xyDown, xy)) * 2;//set the power according to distance
        // Power is twice the drag distance, so a drag shorter than 12.5 units never starts aiming;
        // once aiming, any distance is accepted.
        if (fPow < 25 && bAiming == false) 
        { 
            return bStartedAiming; 
        }//if didn't move or just moved a little then skip

        // First frame of an aim: the time is recorded and the charging fade starts once per drag.
        if (bAiming == false)// if just started aiming
        {
            main.gameLevel.aimtime = main.time;
            bStartedAiming = true;
            soAimArrow.sprMain.SetColor(new Color(0f, 0.5f, 0f));

            bAiming = true;
            soAimArrow.Show();//bring it on screen (don't shoot)
            // FastBall charging bar
            soAimArrow2.Show();  // changing the uvs for it fades it onto arrow. We show it here, and use it's ScaleX

            main.StartCoroutine(aimchargecolorCR());

        }//initial load
        // Angle runs from the press point to the current point, in degrees from -180 to 180.
        fAng = (Mathf.Atan2(xy.y - xyDown.y, xy.x - xyDown.x) * Mathf.Rad2Deg);//get angle in degrees by mouse moving

        // Clamp
        if (fPow > maxPower) fPow = maxPower;

        // In reverse aim, angles in the right half-plane are pushed to plus or minus 90 and then
        // turned by 180, so a drag to the right points the arrow left. For example, 45 becomes 90
        // and then 270.
        if (main.bReverseAim)
        {
            if (fAng > 0 && fAng < 90) fAng = 90;
            if (fAng < 0 && fAng > -90) fAng = -90;

            fAng = fAng + 180;
        }
        else
        {
            // Normal aim keeps the angle between -90 and 90.
            if (fAng < -90) fAng = -90;
            if (fAng > 90) fAng = 90;
        }

        //transformations

        soAimArrow.ScaleX(fPow * aimLengthLimit);
        soAimArrow.Rotate(fAng, false);

        if (!soAimArrow2.hidden)
        {
            soAimArrow2.ScaleX(fPow * aimLengthLimit);
            soAimArrow2.Rotate(fAng, false);
        }

        //rotateAngle
        pAng = fAng;
        RotatePanda(pAng);

        // Arm frame by power: under 100, 100 to under 150, and 150 up to the clamp.
        if (fPow < 100)
        {
            soPandaArms.ChangeFrame(587, 335);
        }
        else
        if (fPow >= 100 && fPow < 150)
        {
            soPandaArms.ChangeFrame(669, 335);
        }
        else
        if (fPow >= 150)
        {
            soPandaArms.ChangeFrame(751, 335);
        }

       
        //do transformations after the above alterations

        soAimArrow.sprMain.Transform();

        if (!soAimArrow2.hidden)
        {
            soAimArrow2.sprMain.Transform();
        }

        //kills the upgrade menu for pandamania
        if (main.gameLevel.btnPandamania != null)
        {
            // An off-screen release point is sent to the button while aiming.
            main.gameLevel.btnPandamania.OnMouseUp(new Vector2(-100f, -100f));
        }

        // Panda logo arms always behind head..
        soPandaArms.sprMain.Transform();

        return bStartedAiming;
    }//Aim	

    /// <summary>
    /// Fades in the charging bar over 49 steps. Alpha starts at 0.02 and rises 0.02 a step to about
    /// 1.0, while the UV x slides from 552 down to 504. Each step waits aimchargetime/53, so the
    /// fill takes about 49/53 of aimchargetime. Hiding the bar stops the loop early.
    /// </summary>
    IEnumerator aimchargecolorCR()
    {
        Color clr = soAimArrow2.sprMain.color;
        clr.a = .02f;
        soAimArrow2.sprMain.SetColor(clr);

        for (int a = 80; a <= 128; a++)
        {
            if (soAimArrow2.hidden) break;
            clr = soAimArrow2.sprMain.color;
            clr.a += .02f;
            soAimArrow2.sprMain.SetColor(clr);
            soAimArrow2.ChangeUVMap(128, 24, 632 - a, 310);
            yield return new WaitForSeconds(main.gameLevel.aimchargetime / 53);  //is time till fill
        }
    }


    /// <summary>
    /// The arms follow the aim fully; the body only turns for the part of the angle beyond 10
    /// degrees up or 35 degrees down. For example, 50 gives a body turn of 40 and -60 gives -25.
    /// </summary>
    public void RotatePanda(float pAng)
    {
        //RotationArms
        if (main.gameLevel.iPandamaniaLevel == 5)
            soPandaArms.Rotate(pAng - 4, true);
        else
            soPandaArms.Rotate(pAng, true);

        if (pAng < -35)
        {
            soPanda.Rotate(pAng + 35, true);
        }
        else
        if (pAng > 10)
        {
            soPanda.Rotate(pAng - 10, true);
        }
        else
            soPanda.Rotate(0, true);

    }


    public void ResetPandaStance()
    {
        //Rotation
        soPanda.Rotate(0, true);
        soPandaArms.Rotate(0, true);
        bAiming = false;
        soAimArrowLast.Hide();
        soAimArrow.Hide();
        soAimArrow2.Hide();
    }



    //called by LevelScript
    public void SetHeights(int iTowerHeight, int ixOffset,int iyOffset)
    {
        towerHeight = iTowerHeight;
        xOffset = ixOffset;
        yOffset = iyOffset;

        // 68 because panda is There
        soPanda.MoveXYInt(48+xOffset, iTowerHeight+68+yOffset, true);
        soPandaArms.MoveXYInt(soPanda.trnMain.position.x, soPanda.trnMain.position.y - 4, true);
        soPandaLegs.MoveXYInt(soPanda.trnMain.position.x+1, soPanda.trnMain.position.y - 15, true);
        soAimArrow.MoveXYInt(soPandaArms.trnMain.position.x, soPandaArms.trnMain.position.y, true);
        soAimArrow2.MoveXYInt(soPandaArms.trnMain.position.x, soPandaArms.trnMain.position.y, true);
        soAimArrowLast.MoveXYInt(soPandaArms.trnMain.position.x, soPandaArms.trnMain.position.y, true);
        
        soAimArrow.Hide();	// Hide the one that moves with the arrow
        soAimArrow2.Hide();	// Hide the one that moves with the arrow

        // Extend a bit because we use this down here for aiming
        soPanda.IncreaseMouseRect(-0.1f);
    }

    public void HideLastShot()
    {
        soAimArrowLast.Hide();
    }

    // Shoot an Arrow!
    public void OnMouseUp(Vector3 xy)
    {
        if (hidden) return;

        // A special arrow fires only while the first arrow button is not charging; a normal arrow
        // fires only while ArrowCharging is false. Either way the drag state below is always
        // reset.
        if (main.arrowType != ArrowType.normal && !main.gameLevel.arrowBar.btnArrows[0].charging
            || main.arrowType == ArrowType.normal && main.ArrowCharging == false)
        {
            if (bAiming == true)//if you started and ended aiming
            {

                // Prevent ArrowType from changing after the shank (Used for GetShankScore, CountGoals, and which sounds to play)
                atTemp = main.arrowType;
                // A special arrow released while ArrowCharging is true is fired and recharged as a
                // normal one.
                if (main.arrowType != ArrowType.normal)
                if (main.ArrowCharging == true)
                    atTemp = ArrowType.normal;

                main.startShot = Time.time;

                shoot = new ShootArrow();
                shoot.Init(main);
                shoot.Fire(-1, -1, fAng, fPow, soPanda, atTemp, 0);
                // Recharge the Special Arrows
                main.gameLevel.arrowBar.Recharge(atTemp);

                // Update for the one in the back.
                soAimArrowLast.ScaleX(fPow * aimLengthLimit);
                soAimArrowLast.Rotate(fAng, true);
            }
        }

        bAiming = false;
        soAimArrow.Hide();
        soAimArrow2.Hide();
        soPandaArms.ChangeFrame(833, 335);


        // The last shot's arrow is shown even when nothing fired, keeping its earlier scale and
        // angle.
        soAimArrowLast.Show();

    }//onmouseup
}//
