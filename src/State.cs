/// <summary>
/// Two states where None is 0, so an unset field reads None.
/// </summary>
public enum State
{
    None,
    Block,
}
