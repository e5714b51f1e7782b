/// <summary>
/// A struct copied on assignment; a default instance has zero offsets, no shift.
/// </summary>
public struct BitmapFontOffset
{
    public int x;       //offset to the left (negative = offset to the right)
    public int y;       //offset up (negative= offset down)
}
