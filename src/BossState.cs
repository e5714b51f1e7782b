/// <summary>
/// done is zero, so a freshly created BossState starts as done.
/// </summary>
public enum BossState
{
    done,               //not doing anything
    emergingGround,     //sliding out of the ground
    walking,            //normal on your feet walking
    inGround,           //time to line up for the next special
    rolling,            //like a ball rolling
    teleporting         //disappearing
}
