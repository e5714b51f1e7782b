/// <summary>
/// Map button states are numbered from one, so a default zero value matches no member.
/// </summary>
public enum MapButtonState
{
    green=1,
    grey=2,
    locked=3
}
