/// <summary>
/// Items to load: none is zero and the default, then start, level, map, upgrade.
/// </summary>
public enum LoadItem
{
    none,
    start,
    level,
    map,
    upgrade
}
