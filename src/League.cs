/*
 * Runs a double round-robin league. Teams are added before StartLeague, which shuffles them and
 * builds every fixture. Each day PrepareJourney moves fixtures into toDaysMatches, and PlayJourney
 * scores them: other teams' games are simulated and the user's game takes the given score. Fixture
 * indices are positions in the shuffled teamsData list, while teamsDictionary is keyed by
 * TeamIndex, so scoring maps one to the other.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class TeamDataLeague {
	public int TeamIndex = -1;
	public bool IsUser = false;
	public int Points;
	public int MyGoals;
	public int AnotherGoals;
	public int TotalMatchesPlayed = 0;
	public int MatchesWon = 0;
	public int MatchesLose = 0;
	public int MatchesTied = 0;
	
	public TeamDataLeague(int TeamIndex, bool User) {
		this.TeamIndex = TeamIndex;
		this.IsUser = User;
		this.Points = 0;
		this.MyGoals = 0;
		this.AnotherGoals = 0;
        this.TotalMatchesPlayed = 0;
        this.MatchesWon = 0;
        this.MatchesLose = 0;
        this.MatchesTied = 0;
	}
}

[System.Serializable]
public class MatchDataLeague {
	public int HomeTeamIndex;
	public int VisitorTeamIndex;
	public int HomeResult;
	public int VisitorResult;
	public int VisitorIndex;
	public int HomeIndex;
	
	public MatchDataLeague(int Home, int Visitor) {
		this.HomeTeamIndex = Home;
		this.VisitorTeamIndex = Visitor;
		this.HomeResult = 0;
		this.VisitorResult = 0;
	}
	
	/// <summary>
	/// Each side gets 0 to 9 goals, since the int overload of RandomRange excludes its maximum.
	/// </summary>
	public void Simulate() {
		this.HomeResult = Random.RandomRange(0, 10);
		this.VisitorResult = Random.RandomRange(0, 10);
	}
}

public static class Extensions {
	
	/// <summary>
	/// Shuffles the element order of the specified list.
	/// </summary>
	public static void Shuffle<T>(this IList<T> list)
	{
		// Walking n down from the end, each position swaps with a random index from 0 to n
		// inclusive, because the maximum passed is n + 1.
		int n = list.Count;
		
		while (n > 1)
		{
			n--;
			int k = Random.RandomRange(0, n + 1);
			T temp = list[k];
			list[k] = list[n];
			list[n] = temp;
		}
	}
	
}



[System.Serializable]
public class League {
	
	public List<TeamDataLeague> teamsData = new List<TeamDataLeague>();
	/// <summary>
	/// Not serialized, so RescueDictionary rebuilds it from teamsData whenever it is empty.
	/// </summary>
	[System.NonSerialized]
	public Dictionary<int, TeamDataLeague> teamsDictionary = new Dictionary<int, TeamDataLeague>();
	public int matchesPerDay = 0;
	public int currentDay = 0;
	public int finalDay = 0;
	public bool hasBegan = false;
	public bool hasFinish = false;
	public int Matches = 0;
	public bool returnActive = false;
	
	public List<MatchDataLeague> pendingMatches = new List<MatchDataLeague>();
	public List<MatchDataLeague> LeagueMatches = new List<MatchDataLeague>();
	public List<MatchDataLeague> toDaysMatches = new List<MatchDataLeague>();
	
	/// <summary>
	/// Returns the league to its unstarted state so teams can be added again.
	/// </summary>
	public void Clean(){
		teamsDictionary.Clear();
		teamsData.Clear ();
		teamsData.TrimExcess ();
		toDaysMatches.Clear ();
		toDaysMatches.TrimExcess ();
		LeagueMatches.Clear ();
		LeagueMatches.TrimExcess ();
		matchesPerDay = 0;
		currentDay = 0;
		finalDay = 0;
		returnActive = false;
		Matches = 0;
		hasBegan = false;
		hasFinish = false;
		pendingMatches.Clear ();
		pendingMatches.TrimExcess ();
	}
	
	public bool HasBegan() {
		return this.hasBegan;
	}
	
	public bool HasFinish() {
		// Based on the day count alone: true once currentDay equals finalDay, whatever the
		// hasFinish field holds.
		return this.currentDay == this.finalDay;
	}
	
	public void AddTeam(int teamIndex, bool user) {
		if(!hasBegan) {
			TeamDataLeague td = new TeamDataLeague(teamIndex, user);
			teamsData.Add(td);
			// A duplicate teamIndex makes Dictionary.Add throw, leaving the team in teamsData
			// only.
			teamsDictionary.Add(teamIndex, td);
		}
	}
	
	public void StartLeague() {
		this.hasBegan = true;
		this.currentDay = 0;
		CreateMatches();
	}
	
	private void CreateMatches() {
		teamsData.Shuffle<TeamDataLeague>();
		
		LeagueMatches.Clear();
		
		// With 4 teams, day 0 yields 0-1, 1-2, 2-3, 3-0 and day 1 adds 0-2 and 1-3. Every other
		// pairing already exists in one orientation, so ExistMatch drops it, giving 6 fixtures.
		for (int day = 0; day < teamsData.Count - 1; day++){
			for (int team = 0; team < teamsData.Count; team++){
				int visitorTeamIndex = (team + day + 1) % teamsData.Count;
				MatchDataLeague match = new MatchDataLeague(team, visitorTeamIndex);
				if (!this.ExistMatch(LeagueMatches, match)) {
					this.LeagueMatches.Add(match);
				}
			}
		}
		
		// The second round copies the first and appends each fixture with sides swapped, so 4
		// teams give 12 fixtures.
		List<MatchDataLeague> newsecondRound = new List<MatchDataLeague> (this.LeagueMatches.ToArray ());
		
		for (int i = 0; i < this.LeagueMatches.Count; i++) {
			newsecondRound.Add (new MatchDataLeague (LeagueMatches [i].VisitorTeamIndex, LeagueMatches [i].HomeTeamIndex));
		}
		
		this.LeagueMatches = newsecondRound;
		
		// Integer division rounds down; with 12 fixtures and 2 per day, finalDay is 6.
		matchesPerDay = teamsData.Count / 2;
		finalDay = Mathf.RoundToInt(LeagueMatches.Count / matchesPerDay);
	}
	
	private bool ExistMatch(List<MatchDataLeague> LeagueMatches, MatchDataLeague match) {
		foreach(MatchDataLeague ldm in LeagueMatches) {
			// Matches the same pair in either orientation.
			bool normal = ldm.HomeTeamIndex == match.HomeTeamIndex && ldm.VisitorTeamIndex == match.VisitorTeamIndex;
			bool against = ldm.HomeTeamIndex == match.VisitorTeamIndex && ldm.VisitorTeamIndex == match.HomeTeamIndex;
			if(normal || against) {
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// True when the two fixtures share any team, on whichever side it played.
	/// </summary>
	private bool HasPlayedSomeOneBefore(List<MatchDataLeague> matches, MatchDataLeague match) {
		foreach(MatchDataLeague ldm in matches) {
			bool normai = ldm.HomeTeamIndex == match.HomeTeamIndex;
			bool normav = ldm.VisitorTeamIndex == match.VisitorTeamIndex;
			bool againsti = ldm.HomeTeamIndex == match.VisitorTeamIndex;
			bool againstv = ldm.VisitorTeamIndex == match.HomeTeamIndex;
			
			if(normai || normav || againsti || againstv) {
				return true;
			}
		}
		
		return false;
	}
	
	public void PrepareJourney() {
		if(this.hasFinish) return;
		this.RescueDictionary();
		
		//For continue playing if the user calls return saying he loses the friendlies
		if(pendingMatches != null && pendingMatches.Count > 0){
			this.toDaysMatches.AddRange(pendingMatches);
			pendingMatches.Clear();
			return;
		}
		
		// Each pass takes the first remaining fixture whose teams are not yet in toDaysMatches. A
		// day can therefore hold fewer than matchesPerDay fixtures when none fits.
		for (int i = 0; this.LeagueMatches.Count > 0 && i < this.matchesPerDay; i++) {
			
			for(int j = 0; j < this.LeagueMatches.Count; j++){
				if(!HasPlayedSomeOneBefore(this.toDaysMatches, this.LeagueMatches[j])) {
					this.toDaysMatches.Add(this.LeagueMatches[j]);
					this.LeagueMatches.RemoveAt(j);
					this.LeagueMatches.TrimExcess();
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// The fixture's indices are positions in teamsData, not TeamIndex values.
	/// </summary>
	private bool IsUserMatch(MatchDataLeague match) {
		return (this.teamsData[match.HomeTeamIndex].IsUser || this.teamsData[match.VisitorTeamIndex].IsUser);
	}
	
	public MatchDataLeague GetNextPlayerMatch() {
		foreach(MatchDataLeague ldm in this.toDaysMatches){
			if(this.IsUserMatch(ldm)) {
				return ldm;
			}
		}
		
		return null;
	}
	
	private void RescueDictionary() {
		if(teamsDictionary.Count == 0) {
			foreach(TeamDataLeague td in teamsData) {
				teamsDictionary.Add(td.TeamIndex, td);
			}
		}
	}
	
	public void PlayJourney(int homeTeamGoals, int visitorTeamGoals) {
		if(this.hasFinish) return;
		this.RescueDictionary();
		
		int Calls = 0;
		pendingMatches.Clear ();
		foreach(MatchDataLeague ldm in this.toDaysMatches) {
			
			if(!this.IsUserMatch(ldm)) {
				ldm.Simulate();
			} else {
				// Only the first user fixture gets the passed score. Any later one is deferred to
				// pendingMatches and kept out of the table.
				if(Calls >= 1) {
					pendingMatches.Add(ldm);
                    continue;
				}else{
					ldm.HomeResult = homeTeamGoals;
					ldm.VisitorResult = visitorTeamGoals;
					Calls++;
				}
				
			}
			
			// Converts list positions into TeamIndex keys for teamsDictionary.
			int homeTeamIndex = this.teamsData[ldm.HomeTeamIndex].TeamIndex;
			int visitorTeamIndex = this.teamsData[ldm.VisitorTeamIndex].TeamIndex;
			
			this.teamsDictionary[homeTeamIndex].MyGoals += ldm.HomeResult;
			this.teamsDictionary[homeTeamIndex].AnotherGoals += ldm.VisitorResult;
			this.teamsDictionary[homeTeamIndex].TotalMatchesPlayed++;
			this.teamsDictionary[visitorTeamIndex].MyGoals += ldm.VisitorResult;
			this.teamsDictionary[visitorTeamIndex].AnotherGoals += ldm.HomeResult;
			this.teamsDictionary[visitorTeamIndex].TotalMatchesPlayed++;
			
			// A win gives 3 points, a draw 1 to each side, and a loss none.
			if(ldm.HomeResult > ldm.VisitorResult) {
				this.teamsDictionary[homeTeamIndex].Points += 3;
				this.teamsDictionary[homeTeamIndex].MatchesWon++;
				this.teamsDictionary[visitorTeamIndex].Points += 0;
				this.teamsDictionary[visitorTeamIndex].MatchesLose++;
				
			} else if(ldm.HomeResult < ldm.VisitorResult) {
				this.teamsDictionary[visitorTeamIndex].Points += 3;
				this.teamsDictionary[visitorTeamIndex].MatchesWon++;
				this.teamsDictionary[homeTeamIndex].Points += 0;
				this.teamsDictionary[homeTeamIndex].MatchesLose++;
			
			} else if(ldm.HomeResult == ldm.VisitorResult) {
				this.teamsDictionary[homeTeamIndex].Points++;
				this.teamsDictionary[homeTeamIndex].MatchesTied++;
				
				this.teamsDictionary[visitorTeamIndex].Points++;
				this.teamsDictionary[visitorTeamIndex].MatchesTied++;
			}
		}
		
		this.toDaysMatches.Clear();
		
		// The day advances only when nothing was deferred, so the next PrepareJourney replays
		// deferred fixtures on the same day.
		if(pendingMatches.Count == 0){
			this.currentDay += 1;
			if(this.currentDay >= this.finalDay) {
				this.hasFinish = true;
			}
		}
	}
	
	public int ClasificationComparation(TeamDataLeague TeamA, TeamDataLeague TeamB) {
		// More points sort first, then more goals scored. With both equal, the result is
		// TeamB.AnotherGoals minus TeamA.AnotherGoals. For example, Points 10 against 7 returns
		// -3, so TeamA goes first.
		if((TeamA.Points == TeamB.Points)) {
			if(TeamB.MyGoals == TeamA.MyGoals) {
				return TeamB.AnotherGoals - TeamA.AnotherGoals;
			} else {
				return TeamB.MyGoals - TeamA.MyGoals;
			}
		} else {
			return TeamB.Points - TeamA.Points;
		}
		
	}
	
	public List<TeamDataLeague> GetClassification() {
		List<TeamDataLeague> clasification = new List<TeamDataLeague>();
		// Sorts a copy, leaving teamsData in its shuffled order.
		clasification.AddRange(this.teamsData);
		
		clasification.Sort(ClasificationComparation);
		
		return clasification;
	}
}
