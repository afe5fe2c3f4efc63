/// <summary>
/// Names four sides plus None; None is 4, while the default value is Left.
/// </summary>
public enum Direction
{
    Left,
    Top,
    Right,
    Bottom,
    None
}
