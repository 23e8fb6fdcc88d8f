using Xunit;

public class LeagueTests
{
    [Fact]
    public void EqualPointsAreOrderedByGoalsScored()
    {
        var league = new League();
        var few = new TeamDataLeague(0, false) { Points = 4, MyGoals = 2 };
        var many = new TeamDataLeague(1, false) { Points = 4, MyGoals = 5 };
        var top = new TeamDataLeague(2, false) { Points = 6, MyGoals = 0 };
        league.teamsData.AddRange(new[] { few, many, top });

        Assert.Equal(new[] { top, many, few }, league.GetClassification());
    }
}
