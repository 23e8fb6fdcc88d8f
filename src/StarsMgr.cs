/*
 * Rates a result as 0 to 3 stars against per-level thresholds in SetupFiles.LevelsDataBase and
 * keeps each level's best rating in StoryModeData.Singleton.LevelStars. Each static ManagePoints
 * method turns its result into one compared value and picks BiggerFunction (higher is better) or
 * LowerFunction (lower is better). It then passes both to SaveValue, stores the rating in
 * LastStarsWon, logs it and returns it. SaveValue grows the list, keeps the maximum, sets
 * IncrementedStars and saves. The instance side aims child billboards at the parent and shows
 * saved stars with SetInLevel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class StarsMgr : MonoBehaviour
{
	/// <summary>
	/// Takes the compared value, the level index and the threshold data, and returns a star count.
	/// </summary>
	public delegate int EvaluateFunction(float ToCompareValue, int level, Levels LevelsData);

	/// <summary>
	/// SetInLevel reads entries 0 to 2, so at least three are needed.
	/// </summary>
	public List<Transform> stars;

	public Levels LevelsData;

	public void Start()
	{
		this.LevelsData = SetupFiles.LevelsDataBase;
		BillBoard[] billBoards = base.GetComponentsInChildren<BillBoard>();
		foreach (BillBoard billBoard in billBoards)
		{
			// Each child billboard turns toward this object's parent without interpolation.
			billBoard.axis = BillBoard.Axis.target;
			billBoard.target = base.transform.parent;
			billBoard.interpolate = false;
		}
	}

	public void SetInLevel(int level)
	{
		// A level past the saved list hides the whole object. Otherwise star i shows when starsWon
		// > i; for example, 2 stars show stars 0 and 1 and hide star 2.
		if (level < StoryModeData.Singleton.LevelStars.Count)
		{
			int starsWon = StoryModeData.Singleton.LevelStars[level];
			for (int i = 0; i < 3; i++)
			{
				this.stars[i].gameObject.SetActive(starsWon > i);
			}
		}
		else
		{
			base.gameObject.SetActive(false);
		}
	}

	public static int ManagePointsPerTraining(int level, float TimePlaying)
	{
		// Training compares play time with LowerFunction, so shorter times earn more stars.
		StoryModeData.Singleton.LastStarsWon = StarsMgr.SaveValue(TimePlaying, level, new StarsMgr.EvaluateFunction(StarsMgr.LowerFunction));
		Singletons.LogEvent("Stars", "(Training)" + "Stars Won At level:" + level, StoryModeData.Singleton.LastStarsWon.ToString(), 1L);
		return StoryModeData.Singleton.LastStarsWon;
	}

	public static int ManagePointsPerLeagueWon(int level, float WinMatches)
	{
		StoryModeData.Singleton.LastStarsWon = StarsMgr.SaveValue(WinMatches, level, new StarsMgr.EvaluateFunction(StarsMgr.BiggerFunction));
		Singletons.LogEvent("Stars", "(League)" + "Stars Won At level:" + level, StoryModeData.Singleton.LastStarsWon.ToString(), 1L);
		return StoryModeData.Singleton.LastStarsWon;
	}

	public static int ManagePointsPerStarInVideo(int level, float timeShowingVideo)
	{
		// Ratios above 0.98 count as a full 1. For example, 0.99 becomes 1 before comparison.
		if (timeShowingVideo > 0.980000019f)
		{
			timeShowingVideo = 1f;
		}
		StoryModeData.Singleton.LastStarsWon = StarsMgr.SaveValue(timeShowingVideo, level, new StarsMgr.EvaluateFunction(StarsMgr.BiggerFunction));
		Singletons.LogEvent("Stars", "(Video)" + "Stars Won At level:" + level, StoryModeData.Singleton.LastStarsWon.ToString(), 1L);
		return StoryModeData.Singleton.LastStarsWon;
	}

	public static int ManagePointsPerStarInMatch(int level, int myGoals, int anotherGoals)
	{
		// The compared value is the goal difference. For example, 3–1 gives 2, and a loss gives a
		// negative value that is compared as it is.
		int goalDifference = myGoals - anotherGoals;
		StoryModeData.Singleton.LastStarsWon = StarsMgr.SaveValue((float)goalDifference, level, new StarsMgr.EvaluateFunction(StarsMgr.BiggerFunction));
		Singletons.LogEvent("Stars", "(Friend Match)" + "Stars Won At level:" + level, StoryModeData.Singleton.LastStarsWon.ToString(), 1L);
		return StoryModeData.Singleton.LastStarsWon;
	}

	public static int ManagePointsPerStarInPenalty(int level, int myGoals, int anotherGoals)
	{
		int goalDifference = myGoals - anotherGoals;
		// Only a penalty win compares the player's own goals. For example, 4–3 compares 4, while
		// 3–3 or a loss compares 0.
		if ((float)goalDifference > 0f)
		{
			StoryModeData.Singleton.LastStarsWon = StarsMgr.SaveValue((float)myGoals, level, new StarsMgr.EvaluateFunction(StarsMgr.BiggerFunction));
		}
		else
		{
			StoryModeData.Singleton.LastStarsWon = StarsMgr.SaveValue(0f, level, new StarsMgr.EvaluateFunction(StarsMgr.BiggerFunction));
		}
		Singletons.LogEvent("Stars", "(Penalties)" + "Stars Won At level:" + level, StoryModeData.Singleton.LastStarsWon.ToString(), 1L);
		return StoryModeData.Singleton.LastStarsWon;
	}

	public static int BiggerFunction(float ToCompareValue, int level, Levels LevelsData)
	{
		int result = 0;
		// Each higher threshold is checked only after the lower one is met. With thresholds 1, 2
		// and 3, a value of 2.5 gives 2, and 0.5 gives 0 whatever the others are.
		if (ToCompareValue >= LevelsData.levels[level].PointsForStar1)
		{
			if (ToCompareValue >= LevelsData.levels[level].PointsForStar2)
			{
				if (ToCompareValue >= LevelsData.levels[level].PointsForStar3)
				{
					result = 3;
				}
				else
				{
					result = 2;
				}
			}
			else
			{
				result = 1;
			}
		}
		else
		{
			result = 0;
		}
		return result;
	}

	public static int LowerFunction(float ToCompareValue, int level, Levels LevelsData)
	{
		int result = 0;
		// A value must fall below each threshold in turn. With thresholds 60, 45 and 30, a value
		// of 40 is below 60 and 45 but not 30, giving 2.
		if (ToCompareValue < LevelsData.levels[level].PointsForStar1)
		{
			if (ToCompareValue < LevelsData.levels[level].PointsForStar2)
			{
				if (ToCompareValue < LevelsData.levels[level].PointsForStar3)
				{
					result = 3;
				}
				else
				{
					result = 2;
				}
			}
			else
			{
				result = 1;
			}
		}
		else
		{
			result = 0;
		}
		return result;
	}

	public static int SaveValue(float ToCompareValue, int level, StarsMgr.EvaluateFunction function)
	{
		// The rating is computed against the global level database passed in here.
		int rating = function(ToCompareValue, level, SetupFiles.LevelsDataBase);
		if (level >= StoryModeData.Singleton.LevelStars.Count)
		{
			// Extends the list so index level exists. For example, with Count 3 and level 5 the
			// loop runs i = 2..5, adds four zeros and leaves Count at 7.
			for (int i = StoryModeData.Singleton.LevelStars.Count - 1; i <= level; i++)
			{
				StoryModeData.Singleton.LevelStars.Add(0);
			}
		}
		int previousBest = StoryModeData.Singleton.LevelStars[level];
		// Keeps the best rating, so a worse attempt never lowers the saved stars. For example,
		// saved 1 and rating 3 store 3 and set IncrementedStars, while rating 0 keeps 1 and leaves
		// the flag false.
		StoryModeData.Singleton.LevelStars[level] = Mathf.Max(rating, StoryModeData.Singleton.LevelStars[level]);
		int newBest = StoryModeData.Singleton.LevelStars[level];
		StoryModeData.Singleton.IncrementedStars = false;
		if (newBest > previousBest)
		{
			StoryModeData.Singleton.IncrementedStars = true;
		}
		// Saves on every call, even without improvement.
		StoryModeData.Singleton.Save();
		// Returns this attempt's rating, not the stored best.
		return rating;
	}
}
