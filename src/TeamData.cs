/*
 * Plain data holder for a team Name that starts empty.
 */
using UnityEngine;

public class TeamData
{
    public string Name = string.Empty;

    public TeamData()
    {
    }
    public TeamData(string name)
    {
    }
}
