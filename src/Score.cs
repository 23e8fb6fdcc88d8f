/// <summary>
/// One leaderboard row read from the cloud server: the user and the level score.
/// </summary>
public class Score
{
    public User user;
    public int score;
}
