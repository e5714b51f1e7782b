/// <summary>
/// Picks a release or debug build; Release is zero, the default.
/// </summary>
public enum BuildMode
{
    Release,
    Debug
}
