/// <summary>
/// Holds one leaderboard string constant, which is compiled into every caller that reads it.
/// </summary>
public static class GPGSIds
{
    public const string leaderboard_brain_board = "LEADERBOARD_ID_PLACEHOLDER";
}
