/// <summary>
/// Text alignment choices; left is zero, so an unset value means left alignment.
/// </summary>
public enum TextJustify
{
    left,
    right,
    center
}
