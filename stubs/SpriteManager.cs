// Replacement for the community sprite-batching script (SpriteManager and Sprite), written from
// the game's calls: it keeps each sprite's size, colour, UVs, draw layer and quad corners, and
// sorts sprites by layer. Nothing is drawn.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Sprite
{
	public SpriteManager manager;
	public GameObject client;
	public int drawLayer;
	public Vector2 lowerLeftUV;
	public Vector2 uvDimensions;
	public bool hidden;
	/// <summary>Corners of the quad in world space: lower left, upper left, upper right, lower right.</summary>
	public Vector3[] corners = new Vector3[4];
	Color spriteColor = Color.white;
	float spriteWidth, spriteHeight;

	public float width { get { return spriteWidth; } }
	public float height { get { return spriteHeight; } }
	public Color color { get { return spriteColor; } }

	public void SetColor(Color c) { spriteColor = c; }
	public void SetDrawLayer(int layer) { drawLayer = layer; manager.SortDrawingOrder(); }

	public void SetSizeXY(float w, float h)
	{
		spriteWidth = w;
		spriteHeight = h;
		Transform();
	}

	/// <summary>Rebuilds the quad corners from the client's position, scale and size.</summary>
	public void Transform()
	{
		Transform t = client.transform;
		Vector3 p = t.position;
		float hw = spriteWidth / 2 * t.localScale.x, hh = spriteHeight / 2 * t.localScale.y;
		corners[0] = new Vector3(p.x - hw, p.y - hh, p.z);
		corners[1] = new Vector3(p.x - hw, p.y + hh, p.z);
		corners[2] = new Vector3(p.x + hw, p.y + hh, p.z);
		corners[3] = new Vector3(p.x + hw, p.y - hh, p.z);
	}
}

public class SpriteManager : MonoBehaviour
{
	public Material material;
	public List<Sprite> sprites = new List<Sprite>();

	/// <summary>Adds a sprite of the given size for client, showing the atlas pixels from
	/// (leftPixelX, bottomPixelY), the bottom row counted from the top, pixelWidth by pixelHeight.</summary>
	public Sprite AddSprite(GameObject client, float width, float height, int leftPixelX, int bottomPixelY, int pixelWidth, int pixelHeight, bool billboarded)
	{
		Sprite s = new Sprite { manager = this, client = client };
		s.lowerLeftUV = PixelCoordToUVCoord(new Vector2(leftPixelX, bottomPixelY));
		s.uvDimensions = PixelSpaceToUVSpace(pixelWidth, pixelHeight);
		s.SetSizeXY(width, height);
		sprites.Add(s);
		return s;
	}

	public void RemoveSprite(Sprite sprite) { sprites.Remove(sprite); }
	public void HideSprite(Sprite sprite) { sprite.hidden = true; }
	public void ShowSprite(Sprite sprite) { sprite.hidden = false; }

	/// <summary>Orders the sprites by draw layer, keeping the order of equal layers.</summary>
	public void SortDrawingOrder()
	{
		sprites = sprites.OrderBy(s => s.drawLayer).ToList();
	}

	Vector2 TextureSize()
	{
		Texture t = material != null ? material.mainTexture : null;
		return t != null ? new Vector2(t.width, t.height) : new Vector2(1, 1);
	}

	/// <summary>Atlas pixel to UV; pixel rows count from the top, v from the bottom.</summary>
	public Vector2 PixelCoordToUVCoord(Vector2 xy)
	{
		Vector2 size = TextureSize();
		return new Vector2(xy.x / size.x, 1f - xy.y / size.y);
	}

	public Vector2 PixelSpaceToUVSpace(int width, int height)
	{
		Vector2 size = TextureSize();
		return new Vector2(width / size.x, height / size.y);
	}
}
