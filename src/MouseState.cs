/// <summary>
/// Mouse states, one per screen or mode; none is zero and the default.
/// </summary>
public enum MouseState
{
    none,
    menuScreen,
    loadingScreen,
    gameLevel,
    mapScreen,
    upgradeScreen,
    storyScreen,
    gameOverScreen,
    howto,
    options,
    liteupgrade
}
