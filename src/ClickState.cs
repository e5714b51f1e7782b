/// <summary>
/// Click states: none is zero and the default, then down, selected, disabled.
/// </summary>
public enum ClickState
{
    none,
    down,
    selected,
    disabled
}
