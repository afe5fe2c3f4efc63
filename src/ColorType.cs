/// <summary>
/// Names nine colors, numbered 0 to 8 in order, so Red is the default value.
/// </summary>
public enum ColorType
{
    Red,
    White,
    Black,
    Yellow,
    Green,
    Blue,
    Cyan,
    Magenta,
    Gray
}
