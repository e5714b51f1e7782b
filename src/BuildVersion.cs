/// <summary>
/// Tells a full build from a lite one; Full is zero, the default.
/// </summary>
public enum BuildVersion
{
   Full,
   Lite
}
