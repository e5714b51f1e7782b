/// <summary>
/// Dialog sequences: a boss and village pair per land, then level end and death.
/// </summary>
public enum DialogSequence
{
    mountainBoss,
    mountainVillage,
    duneBoss,
    duneVillage,
    iceBoss,
    iceVillage,
    rockvalleyBoss,
    rockvalleyVillage,
    lavaBoss,
    lavaVillage,
    levelEnd,
    levelDeath
}
