/// <summary>
/// The five lands, valued from mountains at zero to lava at four.
/// </summary>
public enum GameLand
{
    mountains,
    dunes,
    ice,
    rockvalley,
    lava
}
