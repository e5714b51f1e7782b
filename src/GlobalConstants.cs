/// <summary>
/// Global constants.
/// </summary>
public class GlobalConstants
{
    /// <summary>
    /// Screen size in pixels; the loading background sprite is created at this same 480 by 320
    /// size.
    /// </summary>
    public const int screenwidth = 480;
    public const int screenheight = 320;
}
