/*
 * Serializable records for teams, players and per-player overrides, plus a helper that builds a
 * colored kit texture for a player's mesh. OverridedPlayerData offers the same ABILITY-based get
 * and set mapping as PlayerDataJSON, over its own set of values. GenerateTeamEquipation loads a
 * player's diffuse and mask textures from an asset bundle, draws them through a material that
 * takes team and player colors, reads the result into a new Texture2D and assigns it to the mesh's
 * material. Before doing so, it destroys any texture that an earlier call created.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class TeamsDataJSON
{
	public List<TeamDataJSON> teams = new List<TeamDataJSON>();
}
#region TEAM_DATA

[System.Serializable]
public class TeamDataJSON
{
    public int Id;

	//Colores de Equipación
    public Color32 PantsColor;
    /// <summary>
    /// In GenerateTeamEquipation, a goalkeeper uses the GK fields in place of ShirtColor1,
    /// ShirtColor2 and PantsColor, while SocksColor is used for every player.
    /// </summary>
    public Color32 ShirtColor1;
    public Color32 ShirtColor2;
    public Color32 ShirtGKColor1;
    public Color32 ShirtGKColor2;
    public Color32 PantsGKColor;
    public Color32 SocksColor;

    //Coordenadas en mpa
    public Vector2 CoordinatesInMap;

    public string TeamName = string.Empty;
	public string ShieldPath = string.Empty;

    //Ids ordenadas por posicion PORTERO+DEFENSAS_DE_DER_IZQ+MEDIOS_DER_IZQ+DELANTEROS
    public List<int> PlayerIDs = new List<int>();

    //Power-Ups disponibles
    public int NumPowerUpsPerMatch = 5;
    public List<string> AvaiblePowerUps = new List<string>();

    public string Map = string.Empty;
}

[System.Serializable]
public class OverridedPlayerEquipation
{
    public int PlayerIndex;

    public Color32 BootsColor;
    public Color32 EyesColor;
    public Color32 HairColor;
    public Color32 SkinColor;
}

[System.Serializable]
public class OverridedPlayerData
{
    /// <summary>
    /// Defaults to 4; StoryModeData.ResetStory unlocks this index and writes it into the team's
    /// fourth player slot.
    /// </summary>
    public int PlayerIndex = 4;

    //Valores estadisticos del jugador falso
    public float Control;
    public float Fury;
    public float PassPrecision;
    public float Performance;
    public float ShootPotency;
    public float ShootPrecision;
    public float Velocity;

    /// <summary>
    /// Returns -1 for any value with no case here, such as an integer cast to ABILITY that matches
    /// no member.
    /// </summary>
    public float GetAbility(PlayerDataJSON.ABILITY ability)
    {
        switch (ability)
        {
            case PlayerDataJSON.ABILITY.Control:        return Control;
            case PlayerDataJSON.ABILITY.Fury:           return Fury;
            case PlayerDataJSON.ABILITY.PassPrecision:  return PassPrecision;
            case PlayerDataJSON.ABILITY.Performance:    return Performance;
            case PlayerDataJSON.ABILITY.ShootPotency:   return ShootPotency;
            case PlayerDataJSON.ABILITY.ShootPrecision: return ShootPrecision;
            case PlayerDataJSON.ABILITY.Velocity:       return Velocity;
        }
        return -1;
    }

    /// <summary>
    /// A value with no case here is ignored and nothing changes.
    /// </summary>
    public void SetAbility(PlayerDataJSON.ABILITY ability, float value)
    {
        switch (ability)
        {
            case PlayerDataJSON.ABILITY.Control:        Control = value;        break;
            case PlayerDataJSON.ABILITY.Fury:           Fury = value;           break;
            case PlayerDataJSON.ABILITY.PassPrecision:  PassPrecision = value;  break;
            case PlayerDataJSON.ABILITY.Performance:    Performance = value;    break;
            case PlayerDataJSON.ABILITY.ShootPotency:   ShootPotency = value;   break;
            case PlayerDataJSON.ABILITY.ShootPrecision: ShootPrecision = value; break;
            case PlayerDataJSON.ABILITY.Velocity:       Velocity = value;       break;
        }
    }
}

[System.Serializable]
public class PlayerDataJSON
{
    public enum CATEGORY
    {
        GOALKEEPER,
        DEFENSE,
        FORWARD
    };

    public enum ABILITY
    {
        Control,
        PassPrecision,
        ShootPrecision,
        ShootPotency,
        Fury,
        Performance,
        Velocity,
    };

    /// <summary>
    /// Id defaults to -1; of the fields on this line, GenerateTeamEquipation checks only whether
    /// Category is GOALKEEPER.
    /// </summary>
    public int Id = -1;    public CATEGORY Category;
    public string FirstName = string.Empty;
    public string SecondName = string.Empty;
    public string Nationality = string.Empty;

    public string Phrase = string.Empty;

    public float Level;
    public float Control;
    public float PassPrecision;
    public float ShootPrecision;
    public float ShootPotency;
    public float Fury;
    public float Performance;
    public float Velocity;

    /// <summary>
    /// GenerateTeamEquipation builds the bundle name from the text before the first '/',
    /// lowercased, plus "_models"; for example, "Heroes/Striker" gives "heroes_models".
    /// </summary>
    public string PlayerPrefab = string.Empty;

    //Equipacion DEFAULT
    public Color32 BootsColor;
    public Color32 EyesColor;
    public Color32 HairColor;
    public Color32 SkinColor;

    //Sonidos objetivos de lanzamiento
    public string StopSound = string.Empty;
    public string ItsMeSound = string.Empty;

    public float GetAbility(PlayerDataJSON.ABILITY ability)
    {
        switch (ability)
        {
            case PlayerDataJSON.ABILITY.Control: return Control;
            case PlayerDataJSON.ABILITY.Fury: return Fury;
            case PlayerDataJSON.ABILITY.PassPrecision: return PassPrecision;
            case PlayerDataJSON.ABILITY.Performance: return Performance;
            case PlayerDataJSON.ABILITY.ShootPotency: return ShootPotency;
            case PlayerDataJSON.ABILITY.ShootPrecision: return ShootPrecision;
            case PlayerDataJSON.ABILITY.Velocity: return Velocity;
        }
        return -1;
    }

    public void SetAbility(PlayerDataJSON.ABILITY ability, float value)
    {
        switch (ability)
        {
            case PlayerDataJSON.ABILITY.Control: Control = value; break;
            case PlayerDataJSON.ABILITY.Fury: Fury = value; break;
            case PlayerDataJSON.ABILITY.PassPrecision: PassPrecision = value; break;
            case PlayerDataJSON.ABILITY.Performance: Performance = value; break;
            case PlayerDataJSON.ABILITY.ShootPotency: ShootPotency = value; break;
            case PlayerDataJSON.ABILITY.ShootPrecision: ShootPrecision = value; break;
            case PlayerDataJSON.ABILITY.Velocity: Velocity = value; break;
        }
    }
}

[System.Serializable]
public class PlayerDataBase
{
    public List<PlayerDataJSON> data = new List<PlayerDataJSON>();
}

[System.Serializable]
public class MyOverridedPlayers
{
    public List<OverridedPlayerEquipation> data = new List<OverridedPlayerEquipation>();
}


#endregion TEAM_DATA

public static class TeamUtils
{
	/// <summary>
	/// Does nothing unless mesh and its material are both non-null. bundles collects each asset
	/// bundle that is used, with no duplicates.
	/// </summary>
	public static void GenerateTeamEquipation ( SkinnedMeshRenderer mesh, TeamDataJSON teamData, PlayerDataJSON playerData, ref List<AssetBundle> bundles )
	{
		if ( mesh != null )
		{
			Material material = mesh.material;
			if ( material != null )
			{
                bool isGoalKeeper = playerData.Category == PlayerDataJSON.CATEGORY.GOALKEEPER;
                // mName keeps the shared texture's original name, which later becomes the base
                // name of the generated texture.
                string mName = mesh.sharedMaterial.mainTexture.name;
                string [ ] playerPaths = playerData.PlayerPrefab.Split( '/' );
				string bundleName = playerPaths [ 0 ].ToLower() + "_models" ;

                string textureName = mesh.sharedMaterial.mainTexture.name;
                // When the shared texture's name carries the CREATED marker, the material's
                // current texture is destroyed before a new one is built, and the marker is then
                // stripped to get the source asset name.
                if(mesh.material.mainTexture && textureName.Contains("CREATED"))
                {
                    GameObject.Destroy(mesh.material.mainTexture);
                    mesh.material.mainTexture = null;
                }

                textureName = textureName.Replace ( "CREATED", string.Empty );
              
                // Loads the bundle on first use, and the lookup right after expects LoadBundle to
                // have added it to AssetBundleLoaderMgr.bundles.
                if(!AssetBundleLoaderMgr.bundles.ContainsKey(bundleName))
                    AssetBundleLoaderMgr.LoadBundle(bundleName);
                if ( bundles.IndexOf( AssetBundleLoaderMgr.bundles[ bundleName ] ) < 0 )
					bundles.Add( AssetBundleLoaderMgr.bundles[ bundleName ] );

				Texture2D texture = AssetBundleLoaderMgr.bundles [ bundleName ].LoadAsset<Texture2D> ( textureName );
				if ( texture != null )
				{
		            mesh.material.mainTexture = texture;

					// The mask asset name swaps _Dif for _Map; for example, Kit_Dif becomes
					// Kit_Map.
					textureName = textureName.Replace ( "_Dif", "_Map" );
					Texture2D maskTexture = AssetBundleLoaderMgr.bundles [ bundleName ].LoadAsset<Texture2D> ( textureName );
                    maskTexture.filterMode = FilterMode.Point;
                    // A fresh copy of the EquipationMaterial resource is made so its colors can be
                    // set per player, and the copy is destroyed at the end.
                    Material generator = Material.Instantiate ( Resources.Load<Material> ("EquipationMaterial") );
					generator.SetTexture ( "_MainTex", material.mainTexture );
					generator.SetTexture ( "_SecTex", maskTexture );
					generator.SetColor ( "mskin", playerData.SkinColor );
					generator.SetColor ( "mshirt1", isGoalKeeper ? teamData.ShirtGKColor1 : teamData.ShirtColor1 );
					generator.SetColor ( "mpant", isGoalKeeper ? teamData.PantsGKColor : teamData.PantsColor );
					generator.SetColor ( "mshoes", playerData.BootsColor );
					generator.SetColor ( "mhair", playerData.HairColor );
					generator.SetColor ( "mshirt2", isGoalKeeper ? teamData.ShirtGKColor2 : teamData.ShirtColor2 );
					generator.SetColor ( "mshocks", teamData.SocksColor );
					generator.SetColor ( "meyes", playerData.EyesColor );

                    // A temporary render target the size of the diffuse texture; the blit draws
                    // the source texture through the generator material into it.
                    RenderTexture generatedTexture = RenderTexture.GetTemporary ( texture.width, texture.height );
					Graphics.Blit ( material.mainTexture, generatedTexture, generator );
					
					Texture2D newText = new Texture2D ( generatedTexture.width, generatedTexture.height, TextureFormat.RGB24, false );
                    // The CREATED suffix lets a later call recognize this texture and destroy it,
                    // and DontSave keeps it out of saved scenes.
                    newText.name = mName+"CREATED";
                    newText.hideFlags = HideFlags.DontSave;
					// ReadPixels copies from the active render texture, so the target is made
					// active just before the read and cleared right after.
					RenderTexture.active = generatedTexture;
					newText.ReadPixels ( new Rect ( 0, 0, generatedTexture.width, generatedTexture.height ), 0, 0 );
					newText.Apply ( false );
					RenderTexture.active = null;
					// material came from mesh.material, so it is the mesh's own material instance
					// and the shared material is not changed.
					material.mainTexture = newText;
					RenderTexture.ReleaseTemporary ( generatedTexture );
					GameObject.Destroy ( generator );
					generatedTexture = null;
				}
			}
		}
	}
}
