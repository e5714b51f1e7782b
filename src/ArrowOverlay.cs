using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Animated fire, frost or lightning effect fastened to a hit enemy, faded out and then flagged for
/// removal.
/// </summary>
public class ArrowOverlay {


    Main main;
    public SpriteObject so;
    public ArrowType arrowType;
    public bool bRemove;
    public bool bFading;
    float nextAnimate;
    int currentFrame = 1;
    public int frames = 3;
    public int arrowLevel = 1;
    public float animateFPS = 10;

    // Use this for initialization
    public void Init(Main main) {
        this.main = main;
    }//init

    public void CreateOverlay(ArrowType arrowType, Vector3 pos, SpriteObject soBaddie) {

        // Overlays can be reused, so the frame count and animation speed are reset on each
        // creation.
        frames = 3;
        animateFPS = 10;
        this.arrowType = arrowType;

        so = new SpriteObject();
        so.Init(main, main.smGameObjects);


		// Only these three types set a sprite; for any other type the sprite is never created.
		switch(arrowType) {
		case ArrowType.fire:
			arrowLevel = main.gameLevel.fireLevel;
			break;
		case ArrowType.frost:
			arrowLevel = main.gameLevel.frostLevel;
			break;
		case ArrowType.lightning:
			arrowLevel = main.gameLevel.lightningLevel;
			break;
		}

        switch (arrowType)
        {
            case ArrowType.fire:
                switch (main.gameLevel.fireLevel) {
                case 1:
                    so.CreateSprite(arrowType.ToString()+"OverlayLvl"+arrowLevel, 46, 46, 0, 0, 0, 0, 1);
                    break;
                case 2:
                    so.CreateSprite(arrowType.ToString()+"OverlayLvl"+arrowLevel, 58, 58, 0, 46, 0, 0, 1);
                    break;
                case 3:
                    so.CreateSprite(arrowType.ToString()+"OverlayLvl"+arrowLevel, 74, 80, 0, 105, 0, 0, 1);
                    break;
                case 4:
                    so.CreateSprite(arrowType.ToString()+"OverlayLvl"+arrowLevel, 84, 106, 0, 185, 0, 0, 1);
                    break;
                case 5:
                    so.CreateSprite(arrowType.ToString()+"OverlayLvl"+arrowLevel, 84,108, 0, 291, 0, 0, 1);
                    break;
                }

                main.gameAudio.PlaySound(SoundFX.fireHit);

                break;

            case ArrowType.frost:
                animateFPS = 5;
            
                switch (main.gameLevel.frostLevel)
                {
                case 1:
                    so.CreateSprite(arrowType.ToString()+"OverlayLvl"+arrowLevel, 28, 30, 270, 0, 0, 0, 1);
                    break;
                case 2:
                    so.CreateSprite(arrowType.ToString()+"OverlayLvl"+arrowLevel, 38, 38, 174, 67, 0, 0, 1);
                    break;
                case 3:
                    so.CreateSprite(arrowType.ToString()+"OverlayLvl"+arrowLevel, 44, 46, 138, 0, 0, 0, 1);
                    break;
                case 4:
                    so.CreateSprite(arrowType.ToString()+"OverlayLvl"+arrowLevel, 50, 64, 288, 41, 0, 0, 1);
                    break;
                case 5:
                    so.CreateSprite(arrowType.ToString()+"OverlayLvl"+arrowLevel, 72, 80, 222, 105, 0, 0, 1);
                    break;
                }
                main.gameAudio.PlaySound(SoundFX.iceHit);

                break;

	            case ArrowType.lightning:
                    so.CreateSprite(arrowType.ToString()+"OverlayLvl"+arrowLevel, 74, 274, 504, 0, 0, 0, 1);

			// Rotate random 180 so we have some variety
			if (Random.Range(1,3) == 1)
				so.Rotate(180, false);
                    main.gameAudio.PlaySound(SoundFX.thunderHit);
                    break;
        }//switch

		// Parented to the enemy so the overlay moves with it; Destroy has to unparent it again.
		so.trnMain.parent = soBaddie.trnMain;

		if(arrowType == ArrowType.lightning) {
			// Lightning is raised by half its height so the bolt's lower end sits at the hit
			// point.
			so.MoveXYInt(pos.x, pos.y + (so.sprMain.height/2), true);
		} else {
			so.MoveXYInt(pos.x, pos.y, true);
		}
		// Each overlay takes the next draw layer, so newer overlays have higher layers than older
		// ones.
		so.sprMain.drawLayer = main.gameLevel.overlayZOrder++;

        main.smGameObjects.SortDrawingOrder();

    }//CreateOverlay


    public void Animate() {
        if (main.time > nextAnimate) {
            // The interval is 1/animateFPS seconds: 0.1 at 10 fps and 0.2 at 5.
            nextAnimate = main.time + 100/animateFPS / 100;
            so.sprMain.Transform();
            if(currentFrame == -1 || arrowType == ArrowType.lightning ) return;
            // Frame n lies n widths right of the base texture x. The count wraps back to 0, so the
            // frames go 1, 2, 0 with 3 frames.
            so.ChangeFrame(so.texX + currentFrame * so.texWidth, so.texY);
            
            currentFrame++;
            if(currentFrame > frames - 1) currentFrame = 0;
        }
    }

    public void FadeOut() {
        if (bFading) return;
        bFading = true;
        main.StartCoroutine(FadeOutCR());
    }

    IEnumerator FadeOutCR() {
        Color clr = so.sprMain.color;

        // Five steps of -0.2 alpha, 0.02 s apart, take a full alpha to about zero in roughly 0.1
        // s.
        for (int a = 0; a < 5; a++) {
            if (so == null) break;
            clr.a -= 0.2f;
            so.sprMain.SetColor(clr);
            yield return new WaitForSeconds(0.02f);
        }
        bRemove = true;
    }

    public void Destroy() {
        if(so == null) return;
        so.trnMain.parent = null;
        so.DestroySprite();
        so = null;
    }

}
