/*
 * Pairs a player with a distance, and OrderByDistance compares entries by ascending distance, so
 * sorting with it puts the nearest first.
 */
using UnityEngine;

[System.Serializable]
public class EnemyData
{
    public float distance;
    public BasePlayer basePlayer;

    public EnemyData(float dist, BasePlayer player)
    {
        distance = dist;
        basePlayer = player;
    }

    public static int OrderByDistance(EnemyData dataA, EnemyData dataB)
    {
        return dataA.distance.CompareTo(dataB.distance);
    }
}
