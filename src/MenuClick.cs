/// <summary>
/// Menu choices a click can give; none, the zero default, means no choice.
/// </summary>
public enum MenuClick
{
    none,
    newgame,
    continuegame,
    options,
    howtoplay,
    morelevels,
    moregames
}
