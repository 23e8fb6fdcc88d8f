/*
 * Keeps the player's virtual money and purchased items, loading them from PlayerPrefs in Awake and
 * writing them back in Save. Save stores the encrypted JSON, then sends score and game data to the
 * cloud server when a logged-in FacebookAPI object exists. It ends by re-applying plugin items by
 * name, where an item named removeads turns advertising off in GameSetup and saves that setting.
 */
using UnityEngine;
using System;

[System.Serializable]
public class InventoryData
{
	public float VirtualMoney = 0;
	public Shop shop = new Shop();
}

public class UserInventory : MonoBehaviour {

	/// <summary>
	/// Only the first instance to wake becomes Singleton, yet every instance still loads its own
	/// data.
	/// </summary>
	public static UserInventory Singleton = null;
	public InventoryData InventoryData = new InventoryData();
	public string key = string.Empty;
	
	// Use this for initialization
	public void Awake () 
	{
		if(Singleton == null)
	        Singleton = this;
		
		// The key is the type name, so all instances read and write one stored record.
		key = typeof(UserInventory).ToString();
		if (PlayerPrefs.HasKey(key))
		{
			// Stored data is Triple-DES encrypted JSON; a missing key leaves the default
			// InventoryData, whose shop is empty.
			InventoryData = (InventoryData)JsonUtility.FromJson<InventoryData>(EncryptionMgr.DecrypthTripleDes(PlayerPrefs.GetString(key)));
		}
		
	}

	void Start()
	{
		UpdateSystemPlugins();
	}

	public void RestorePlayerInventory()
	{
		// Replaces the data with an empty inventory and saves it at once, overwriting the stored
		// copy.
		InventoryData = new InventoryData();
		Save();
	}

	public void Save()
	{
        PlayerPrefs.SetString(key, EncryptionMgr.EncryptTripleDes(JsonUtility.ToJson(InventoryData) ) );
        FacebookAPI facebook = GameObject.FindObjectOfType<FacebookAPI>();
        if (facebook != null)
        {
            if (facebook.logged)
            {
                CloudPHPServerMgr.WriteScoreData(facebook, facebook.data.user, (StoryModeData.Singleton.LastWonLevel+2) ,null);
                CloudPHPServerMgr.WriteGameData(facebook, facebook.data.user, StoryModeData.Singleton.GetSaveString(), Singleton.GetSavedString(), OnWriteSaveGameData, InviteToFriendsMgr.OnServerError, null);
            }
        }
        UpdateSystemPlugins();

	}

	public void OnWriteSaveGameData(bool wrote, System.Object data)
	{
	}

	void UpdateSystemPlugins()
	{
		// This method re-enables ads only when InventoryData is null; plugin items can only turn
		// them off.
		if (this.InventoryData != null)
		{
			foreach (ShopItem Its in this.InventoryData.shop.ShopItems)
			{
				if (Its.GetType() == ShopItem.ITEM_TYPE.APPLICATION_PLUGIN)
				{
					InterpretPlugin(Its.Name);
				}
			}
		}
		else
		{
			RemoveAdvertisment(false);
			
		}
	}

	public bool hasItemByName(string name)
	{
		foreach (ShopItem Its in this.InventoryData.shop.ShopItems)
		{
			if(Its.Name == name)
				return true;
		}
		return false;
	}

	public string GetSavedString()
	{
		return JsonUtility.ToJson(this.InventoryData);
	}

	void InterpretPlugin(string name)
	{
		if(name =="removeads")
		{
			RemoveAdvertisment(true);
		}

	}

	void RemoveAdvertisment(bool yes = true)
	{
		GameSetup gameSetup = (GameSetup)GameObject.FindObjectOfType(typeof(GameSetup));
		gameSetup.data.advertismentActivate = !yes;
		gameSetup.Save();
	}

	/// <summary>
	/// Matches on Name and parsed item type, as Shop.HasSomeOne does, whereas hasItemByName
	/// compares the name alone.
	/// </summary>
	public bool HasItem(ShopItem item)
	{
		if (this.InventoryData == null)
			return false;
		
		foreach (ShopItem Its in this.InventoryData.shop.ShopItems)
		{
			if (item.Name == Its.Name && item.GetType() == Its.GetType())
			{
				return true;
			}
		}
		
		return false;
		
	}

}
