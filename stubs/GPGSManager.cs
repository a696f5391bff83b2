// Stand-in for the leaderboard's sign-in service: it posts nowhere and logs the score it would post.
using UnityEngine;

public class GPGSManager
{
    public static GPGSManager Instance = new GPGSManager();

    public void PostRankScoreToLeaderBoard()
    {
        Debug.Log("leaderboard: would post " + DataManager.Instance.farthestDistance.ToString("0"));
    }
}
