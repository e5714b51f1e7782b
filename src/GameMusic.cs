/// <summary>
/// Music choices: none is zero and the default, then level, boss, fireworks.
/// </summary>
public enum GameMusic
{
    none,
    musicLevel,
    musicBoss,
    fireworks
}
