using UnityEngine;

/// <summary>
/// Reports scores to the game's leaderboard.
/// </summary>
public class LeaderBoardManager : MonoBehaviour
{
    public void ScoreReport(int score)
    {
        Social.ReportScore(score, GPGSIds.leaderboard_brain_board, success => Debug.Log("Score reported: " + success));
    }
}
