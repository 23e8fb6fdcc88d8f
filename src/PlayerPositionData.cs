/*
 * Holds the index of a player's home region, fixed at construction.
 */
using UnityEngine;



public class PlayerPositionData 
{
	public int HomeRegionIndex;
	
	
	
	
	public PlayerPositionData(int homeRegionIndex)
	{
		this.HomeRegionIndex = homeRegionIndex;
	}
}
