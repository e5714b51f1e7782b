/// <summary>
/// Lists baddie kinds: none is the default zero value, and the rest fall into five runs that share
/// a name prefix.
/// </summary>
public enum BaddieType
{
    none,
    mtnKnight,
    mtnHunchy,
    mtnKnightBig,
    mtnSnake,
    mtnBatty,
    mtnRider,
    dnSandChick,
    dnMummy,
    dnBigRed,
    dnVulture,
    dnDusty,
    icePenguin,
    iceSnowman,
    iceSnowmanBig,
    iceFox,
    iceAbominable,
    rvPebbles,
    rvCyclops,
    rvCyclopsBig,
    rvBatty,
    rvRocky,
    lvDevil,
    lvLich,
    lvLichBig,
    lvDevilBat,
    lvDevilPig,
    lvSpikeShield
}
