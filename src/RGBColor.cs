/*
 * Stores a colour as four integer channels, set directly or from 0–1 floats scaled by 255, and
 * compares two colours either exactly or within a per-channel tolerance.
 */
using UnityEngine;

public struct RGBColor
{
	int r,g,b,a;
	string str;

	public RGBColor (int rr, int gg, int bb, int aa) {
		// A struct constructor must assign every field before it may call an instance method,
		// hence the zeroing before SetColorInt.
		r = 0;g=0;b=0;a=0;str = string.Empty;
		SetColorInt (rr,gg,bb,aa);
	}    //  public RGBColor

	public RGBColor (float rr, float gg, float bb, float aa) {
		r = 0;g=0;b=0;a=0;str = string.Empty;
		SetColorFloat (rr,gg,bb,aa);
	}    //  public RGBColor

	public void SetColorInt (int rr, int gg, int bb, int aa) {

		r = rr;
		g = gg;
		b = bb;
		a = aa;
	}    //  public void SetColorInt

	/// <summary>
	/// Each float is multiplied by 255 and truncated toward zero, so 0.5 gives 127 and 1.0 gives
	/// 255; values outside 0–1 are not clamped.
	/// </summary>
	public void SetColorFloat (float rr, float gg, float bb, float aa) {
		r = (int)(rr * 255);
		g = (int)(gg * 255);
		b = (int)(bb * 255);
		a = (int)(aa * 255);
	}    //  public void SetColorFloat

	public void SetColorFromColor (Color clr) {
		SetColorFloat (clr.r,clr.g,clr.b,clr.a);
	}    //  public void SetColorFromColor

	public string ToString () {
		str = "R=" + r + " G=" + g + " B=" + b + " A=" + a;
		return str;
	}

	public bool IsEqualTo (RGBColor col) {
		if (col.r == r && col.g == g &&
		    col.b == b && col.a == a) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// All four channels of col must lie within the given distance of this colour, bounds included:
	/// with r 100 and within 5, col.r from 95 to 105 passes.
	/// </summary>
	public bool IsCloseTo (RGBColor col, int within) {
		if (col.r >= r - within && col.r <= r + within &&
		    col.g >= g - within && col.g <= g + within &&
		    col.b >= b - within && col.b <= b + within &&
		    col.a >= a - within && col.a <= a + within) {
			return true;
		}
		return false;
	}
}    //  public struct RGBColor
