/// <summary>
/// Draw layers of screen sprites: higher values draw in front, so depthZ is the back and a
/// layer-0 background sits behind depthE.
/// </summary>
public enum SpriteDepth
{
    depthZ,
    depthE,
    depthF
}
