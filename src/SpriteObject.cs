/*
 * Wraps one sprite from a SpriteManager together with the Transform that carries it, and keeps two
 * coordinate views in step. The screen fields hold the top-left corner with y counted downward,
 * while the Transform holds the centre with y flipped through main.screenHeight. Init must run
 * before CreateSprite, which reads main.prefab, main.screenHeight and sm. The move methods update
 * one view, derive the other and rebuild the hit rectangles, and the colour methods all start from
 * clrOriginal.
 */
using UnityEngine;
using System.Collections;

public class SpriteObject {

	public Main main;
	public SpriteManager sm;
	public Transform trnMain;
	public Sprite sprMain;
	public string sName;

	/// <summary>
	/// Pixel values as passed to CreateSprite: the tex fields describe the texture region, the
	/// screen fields give the drawn size and the top-left position, and zorder is the draw layer.
	/// </summary>
	public int texWidth,screenWidth,
	texHeight,screenHeight,
	texX,texY,
	screenX,screenY,
	zorder;

	/// <summary>
	/// mouseRect counts y from the bottom (main.screenHeight - screenY - screenHeight) while
	/// screenRect uses the top-down screenX and screenY; UpdateRects rebuilds both.
	/// </summary>
	public Rect mouseRect,screenRect;
	
	/// <summary>
	/// Computed once in CreateSprite: the Transform's starting centre and the texture pixel point
	/// handed to AddSprite; later moves do not update them.
	/// </summary>
	public int iConvertX,iConvertY,iConvertScreenX,iConvertScreenY;

	public Color clrOriginal;
	int ax,ay;
	/// <summary>
	/// Growth fraction kept by IncreaseMouseRect; any non-zero value makes UpdateRects reapply the
	/// growth after every move.
	/// </summary>
	float mouseRectIncrease;
	Color clrNew;

	public bool hidden;
	
	public SpriteObject () {
	}
	
	public void Init (Main csMain, SpriteManager smManager) {
		main = csMain;
		sm = smManager;
	}   //  public void Init

	public void CreateSprite (string strName, int iScreenWidth,int iScreenHeight,int iTexX,int iTexY,int iScreenX,int iScreenY,int iZOrder) {

		CreateSprite (strName,iScreenWidth,iScreenHeight,
				iTexX,iTexY,iScreenX,iScreenY,iZOrder,
				iScreenWidth,iScreenHeight);
	}    //  public void CreateSprite

	public void CreateSprite (string strName, int iScreenWidth,int iScreenHeight,int iTexX,int iTexY,int iScreenX,int iScreenY,int iZOrder,int iTexWidth,int iTexHeight) {
		sName = strName;
		texWidth = iTexWidth;
		texHeight = iTexHeight;
		
		screenWidth = iScreenWidth;
		screenHeight = iScreenHeight;
		texX = iTexX;
		texY = iTexY;
		screenX = iScreenX;
		screenY = iScreenY;
		zorder = iZOrder;

		// With main.screenHeight 320, a 174x46 sprite at screen (308,2) gets centre x 87+308=395
		// and centre y 320-(23+2)=295.
		iConvertScreenX = screenWidth/2 + iScreenX;
		iConvertScreenY = 	main.screenHeight - (screenHeight/2 + iScreenY);
		iConvertX = texX;
		// This is texY plus texHeight, the same offset ChangeUVMap adds to its top pixel, so the
		// point passed on is the lower edge of the region: texY 321 and height 46 give 367.
		iConvertY = texY + (texHeight);

		// For the same sprite, y = 320-2-46 = 272, so the rectangle spans 272 to 318 measured from
		// the bottom.
		mouseRect = new Rect (screenX,
		                      main.screenHeight - screenY - screenHeight,
		                      screenWidth,
		                      screenHeight);
		
		screenRect = new Rect (screenX,screenY,screenWidth,screenHeight);

		//---------------------

		trnMain = (Transform) Object.Instantiate (main.prefab,new Vector3 (iConvertScreenX,iConvertScreenY,0),Quaternion.identity);
		trnMain.name = "so_trn_" + sName;
		
		//---------------------

		sprMain = sm.AddSprite (trnMain.gameObject,
		                        screenWidth,screenHeight,
		                        iConvertX,iConvertY,
		                        texWidth,texHeight,
		                        false
		                        );
		// clrOriginal records the colour the sprite has right after creation and serves as the
		// base for every colour method.
		sprMain.drawLayer = zorder;
		clrOriginal = sprMain.color;
	}    //  public void CreateSprite

	/// <summary>
	/// Grows the hit area on every side by a fraction of the size. For example, 0.25 on a 100x40
	/// sprite gives ax 25 and ay 10, which yields a 150x60 rectangle around the same centre.
	/// </summary>
	public void IncreaseMouseRect (float percent) {
		mouseRectIncrease = percent;
		ax = (int)(screenWidth*percent);
		ay = (int)(screenHeight*percent);
		mouseRect = new Rect (screenX - ax,
		                      main.screenHeight - screenY - screenHeight - ay,
		                      screenWidth + ax*2,
		                      screenHeight + ay*2);
	}   //  public void IncreaseMouseRect

	/// <summary>
	/// The fraction is not stored here, so the next UpdateRects, which every MoveXY and
	/// MoveXYScreen call runs, returns the rectangle to its plain width.
	/// </summary>
	public void IncreaseMouseRectWidth (float percent) {
		ax = (int)(screenWidth*percent);
		mouseRect = new Rect (screenX - ax,
		                      main.screenHeight - screenY - screenHeight,
		                      screenWidth + ax*2,
		                      screenHeight);
	}   //  public void IncreaseMouseRectWidth

	/// <summary>
	/// Darkens by fraction fc of the original colour, so fc 0.5 turns r 1.0 into 0.5. Starting from
	/// clrOriginal keeps repeated calls from compounding, and fa 0 leaves alpha alone.
	/// </summary>
	public void RemoveColor (float fc, float fa) {
		clrNew = clrOriginal;
		clrNew.r -= clrNew.r * fc;
		clrNew.g -= clrNew.g * fc;
		clrNew.b -= clrNew.b * fc;
		if (fa != 0) {
			clrNew.a -= clrNew.a * fa;
		}
		sprMain.SetColor (clrNew);
	}   //  public void RemoveColor

	public void RemoveColor (float fc) {
		RemoveColor (fc, 0f);
	}   //  public void RemoveColor

	/// <summary>
	/// With bSave true the faded colour becomes the new original, so after RemoveAlpha(1f,true)
	/// both ResetColor and RemoveColor keep the sprite transparent.
	/// </summary>
	public void RemoveAlpha (float fc, bool bSave) {

		clrNew = clrOriginal;
		clrNew.a -= clrNew.a * fc;
		if (bSave) { clrOriginal = clrNew; }

		sprMain.SetColor (clrNew);
	}   //  public void RemoveAlpha

	public void UpdateRects () {
		mouseRect = new Rect (screenX,
		                      main.screenHeight - screenY - screenHeight,
		                      screenWidth,screenHeight);

		screenRect = new Rect (screenX,screenY,screenWidth,screenHeight);

		if (mouseRectIncrease != 0)
		{ IncreaseMouseRect (mouseRectIncrease); }

	}   //  public void UpdateRects

	public void MoveXYScreenInt (float fx, float fy, bool bTransform) {

		MoveXYScreen ((int)fx,(int)fy, bTransform);
	}   //  public void MoveXYScreenInt

	public void MoveXScreenInt (float fx, bool bTransform) {
		MoveXYScreenInt ( fx,screenY, bTransform);
	}   //  public void MoveXScreenInt

	public void MoveXScreen (float fx, bool bTransform) {
		MoveXYScreen ( fx,screenY, bTransform);
	}   //  public void MoveXScreen

	/// <summary>
	/// Takes a top-left screen position and sets the centre from the sprite's current size. With
	/// main.screenHeight 320, a 100x40 sprite moved to (150,200) is centred at (200,100).
	/// </summary>
	public void MoveXYScreen (float fx, float fy, bool bTransform) {
		screenX = (int)fx;
		screenY = (int)fy;

		UpdateRects ();
		trnMain.position = new Vector3 ( fx + sprMain.width/2,
		                                main.screenHeight - fy - sprMain.height/2,
		                                trnMain.position.z);
		if (bTransform) { sprMain.Transform (); }
	}   //  public void MoveXYScreen

	/// <summary>
	/// The inverse of MoveXYScreen: it takes the Transform centre and derives the top-left corner,
	/// so (200,100) on the same sprite gives screenX 150 and screenY 320-100-20=200.
	/// </summary>
	public void MoveXY (float fx, float fy, bool bTransform = true) {
		
		trnMain.position = new Vector3 (fx,fy,trnMain.position.z);
		screenX = (int)(fx - sprMain.width/2);
		screenY = (int) ( main.screenHeight - fy - sprMain.height/2);

		UpdateRects ();
		if (bTransform) { sprMain.Transform (); }
	}   //  public void MoveXY

	public void MoveXYInt (float fx, float fy, bool bTransform = true) {
		MoveXY ((int)fx,(int)fy, bTransform);
	}   //  public void MoveXYInt

	public void MoveXInt (float fx, bool bTransform = true) {
		MoveXYInt (fx,trnMain.position.y, bTransform);
	}   //  public void MoveXInt

	public void MoveYInt (float fy, bool bTransform = true) {
		MoveXYInt (trnMain.position.x,fy, bTransform);
	}   //  public void MoveYInt

	public void MoveX (float fx, bool bTransform) {
		MoveXY (fx,trnMain.position.y, bTransform);
	}   //  public void MoveX

	public void MoveY (float fy, bool bTransform) {
		MoveXY (trnMain.position.x,fy, bTransform);
	}   //  public void MoveY

	public void ResetColor () {
		sprMain.SetColor (clrOriginal);
	}   //  public void ResetColor

	public void ScaleXY (float fx, float fy) {
		trnMain.localScale = new Vector3 (fx,fy,trnMain.localScale.z);
	}   //  public void ScaleXY

	public void ScaleX (float fx) {
		trnMain.localScale = new Vector3 (fx,trnMain.localScale.y,trnMain.localScale.z);
	}   //  public void ScaleX

	public void ScaleY (float fy) {
		trnMain.localScale = new Vector3 (trnMain.localScale.x,fy,trnMain.localScale.z);
	}   //  public void ScaleY

	/// <summary>
	/// Rotate, RotateX and RotateY each set their own axis's quaternion component to zero, then
	/// turn fr degrees about that axis in local space.
	/// </summary>
	public void Rotate (float fr, bool bTransform = true) {

		trnMain.rotation = new Quaternion (trnMain.rotation.x,
		                                                   trnMain.rotation.y,
		                                                   0,
		                                                   trnMain.rotation.w);
		trnMain.Rotate (new Vector3 (0,0,fr));
		if (bTransform) { sprMain.Transform (); }
	}   //  public void Rotate

	public void RotateX (float fr, bool bTransform) {
		trnMain.rotation = new Quaternion (0,
		                                                   trnMain.rotation.y,
		                                                   trnMain.rotation.z,
		                                                   trnMain.rotation.w);
		trnMain.Rotate (new Vector3 (fr,0,0));
		if (bTransform) { sprMain.Transform (); }
	}   //  public void RotateX

	public void RotateY (float fr, bool bTransform) {
		trnMain.rotation = new Quaternion (trnMain.rotation.x,
		                                   0,
		                                   trnMain.rotation.z,
		                                   trnMain.rotation.w);
		trnMain.Rotate (new Vector3 (0,fr,0));
		if (bTransform) { sprMain.Transform (); }
	}   //  public void RotateY

	public void FlipVertical (bool bTransform) {
		Rotate (180f, bTransform);
	}   //  public void FlipVertical

	public void FlipHorizontal (bool bTransform) {
		RotateY (180f, bTransform);
	}   //  public void FlipHorizontal

	/// <summary>
	/// Scales from the stored screen size rather than the current one, so SetSize(0.5f) on a
	/// 480x320 sprite always gives 240x160.
	/// </summary>
	public void SetSize (float fp) {
		sprMain.SetSizeXY (screenWidth * fp,screenHeight * fp);
	}   //  public void SetSize

	public void SetSize2 (float fp, float fp2) {

		sprMain.SetSizeXY (screenWidth * fp, screenHeight * fp2);
	}   //  public void SetSize2

	public void SetSizeY (float fp) {

		sprMain.SetSizeXY (screenWidth * 1, screenHeight * fp);
	}   //  public void SetSizeY

	/// <summary>
	/// Takes absolute sizes and calls the sprite only when the width or height actually differs.
	/// </summary>
	public void SetSizeXY (float fx, float fy) {
		if (sprMain.width != fx || sprMain.height != fy)
		{ sprMain.SetSizeXY (fx,fy); }
	}   //  public void SetSizeXY

	public void ResetSize () {
		sprMain.SetSizeXY (screenWidth,screenHeight);
	}   //  public void ResetSize

	/// <summary>
	/// Points the sprite at a region whose top-left pixel is (leftPixelX, topPixelY) and resizes it
	/// to match. The stored sizes are then overwritten, so SetSize, ResetSize and ChangeFrame work
	/// with the new dimensions.
	/// </summary>
	public void ChangeUVMap (int iwidth,int iheight,int leftPixelX,
	                         int topPixelY) {
		sprMain.lowerLeftUV = sm.PixelCoordToUVCoord(new Vector2(leftPixelX, topPixelY+iheight));
		sprMain.uvDimensions = sm.PixelSpaceToUVSpace(iwidth,iheight);
		sprMain.SetSizeXY (iwidth,iheight);

		screenWidth = iwidth;
		screenHeight = iheight;
		texWidth = iwidth;
		texHeight = iheight;
	}   //  public void ChangeUVMap

	//-----------------------

	public void ChangeFrame (int x, int y) {
		// Moves the UV origin to the frame whose top-left pixel is (x, y), using screenHeight as
		// the frame height; the frame size is left unchanged.
		sprMain.lowerLeftUV = sm.PixelCoordToUVCoord( new Vector2( x, y + (screenHeight) ));
	}   //  public void ChangeFrame


	//---------------------

	public void Hide () {
		hidden = true;
		sm.HideSprite (sprMain);
	}   //  public void Hide

	public void Show () {
		hidden = false;
		sm.ShowSprite (sprMain);
	}   //  public void Show

	/// <summary>
	/// Each part is released only while it is still present, so a second call does nothing;
	/// afterwards no method that touches sprMain or trnMain may be called.
	/// </summary>
	public void DestroySprite () {
		if (sprMain != null) { sm.RemoveSprite (sprMain); }
		if (trnMain != null) { GameObject.Destroy (trnMain.gameObject); }

		sprMain = null;
		trnMain = null;
	}   //  public void DestroySprite

	//---------------------

	public void TestYield () {		//	to test out StartCoroutine system
		main.StartCoroutine (WaitAndPrint (2f));
	}   //  public void TestYield

	IEnumerator WaitAndPrint (float waitTime) {
		yield return new WaitForSeconds(waitTime);
	}   //  IEnumerator WaitAndPrint

}   //  public class SpriteObject
