/// <summary>
/// Names three sound kinds; Die is 0 and the default when unset.
/// </summary>
public enum SoundType
{
    Die,
    Move,
    Score,
}
