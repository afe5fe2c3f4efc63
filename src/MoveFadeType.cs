/// <summary>
/// Uses MoveDirection's side order without Center, so values 0 to 3 coincide.
/// </summary>
public enum MoveFadeType
{
    Left,
    Right,
    Top,
    Bottom
}
