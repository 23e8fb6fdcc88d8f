/*
 * Checks the league's table order and its fixture schedule, driving League directly with
 * TeamDataLeague entries and without a boot.
 */
using System.Linq;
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

        // Points rank first. On 4 points each, many's 5 goals put it above few's 2, and top leads
        // with 6 points despite 0 goals.
        Assert.Equal(new[] { top, many, few }, league.GetClassification());
    }

    [Fact]
    public void WithAnOddNumberOfTeamsNoTeamPlaysTwiceADayAndEveryMatchIsPlayed()
    {
        var league = new League();
        for (int team = 0; team < 5; team++)
            league.AddTeam(team, team == 0);
        league.StartLeague();

        // The 20 days are only a bound, so a schedule that never ends fails instead of looping.
        for (int day = 0; day < 20 && !league.HasFinish(); day++)
        {
            league.PrepareJourney();
            var playing = league.toDaysMatches.SelectMany(m => new[] { m.HomeTeamIndex, m.VisitorTeamIndex }).ToList();
            Assert.Equal(playing.Count, playing.Distinct().Count());
            league.PlayJourney(1, 0);
        }

        Assert.True(league.HasFinish());
        Assert.Empty(league.LeagueMatches);
        // With 5 teams, each meets the other four at home and away, so 8 matches each. With an odd
        // count, one team has no match each day.
        Assert.All(league.teamsData, t => Assert.Equal(8, t.TotalMatchesPlayed));
    }
}
