using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// Material data.
/// for partial visible state
/// </summary>
[System.Serializable]
public class MaterialData
{
	/// <summary>
	/// The material of the live state.
	/// </summary>
	public Material LiveMaterial;
	/// <summary>
	/// The material of the death state.
	/// </summary>
	public Material DeathMaterial;
	/// <summary>
	/// The renderer.
	/// </summary>
	public Renderer renderer;
	/// <summary>
	/// Sets to the live mode
	/// </summary>
	public void SetLive()
	{
		renderer.material=LiveMaterial;
	}

	/// <summary>
	/// Sets the death  mode.
	/// </summary>
	public void SetDeath()
	{
		renderer.material=DeathMaterial;

	}	
}

[System.Serializable]
public class Patners
{
	public SimonPiece.COLORS AssignedColor;
	public List<BasePlayer> patners=new List<BasePlayer>();

	public bool IsInTeam(BasePlayer player)
	{
		// This compares references, so it matches the same player object only.
		foreach(BasePlayer bp in patners)
		{
			if (bp==player)
				return true;
		}
		return false;
	}

	/// <summary>
	/// This returns the first team member other than the given player, and null if that player is
	/// not in the team or has no partner.
	/// </summary>
	public BasePlayer GetPatner(BasePlayer player)
	{
		if (IsInTeam(player))
		{
			foreach(BasePlayer bp in patners)
			{
				if (bp!=player)
					return bp;
			}
		}
		return null;
	}
}
