using System.Collections.Generic;
using System.Linq;
using Xunit;

public class LeagueTests
{
    [Fact]
    public void FourTeamsPlayADoubleRoundRobinAndTheTableIsOrderedByPointsThenGoals()
    {
        UnityEngine.Random.InitState(7);
        var league = new League();
        for (int i = 0; i < 4; i++)
            league.AddTeam(i, i == 0);
        league.StartLeague();

        var played = new List<(int, int)>();
        while (!league.HasFinish())
        {
            league.PrepareJourney();
            played.AddRange(league.toDaysMatches.Select(m => (league.teamsData[m.HomeTeamIndex].TeamIndex, league.teamsData[m.VisitorTeamIndex].TeamIndex)));
            league.PlayJourney(2, 1);
        }

        Assert.Equal(12, played.Count);
        for (int a = 0; a < 4; a++)
            for (int b = 0; b < 4; b++)
                if (a != b)
                    Assert.Equal(1, played.Count(p => p == (a, b)));
        Assert.All(league.teamsData, t => Assert.Equal(6, t.TotalMatchesPlayed));
        Assert.All(league.teamsData, t => Assert.Equal(3 * t.MatchesWon + t.MatchesTied, t.Points));

        var table = league.GetClassification();
        for (int i = 1; i < table.Count; i++)
            Assert.True(table[i - 1].Points > table[i].Points
                || (table[i - 1].Points == table[i].Points && table[i - 1].MyGoals >= table[i].MyGoals));
    }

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
