/*
 * Serializable per-team match statistics that MatchResultsWindow turns into its result indicators.
 */
using System;

[Serializable]
public class TeamResults
{
    public enum WONSTATE
    {
        WON, LOSE, DRAW
    }

    public int goals;
    public float possesionTime;
    public int Shoots;
    public int Passes;
    public int UsedPowerUps;
}
