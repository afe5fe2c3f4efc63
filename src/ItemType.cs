/// <summary>
/// Names three item kinds; Normal is 0, so an unset field reads Normal.
/// </summary>
public enum ItemType
{
    Normal,
    Trigger,
    Block
}
