/// <summary>
/// Play modes Classic, HD and Android, valued zero to two; Classic is the default.
/// </summary>
public enum PlayMode
{
    Classic,
    HD,
    Android
}
