/// <summary>
/// Orders sides Left, Right, Top, Bottom, unlike Direction, so their integer values don't match.
/// </summary>
public enum MoveDirection
{
    Left,
    Right,
    Top,
    Bottom,
    Center
}
