using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The power-up panel of a game. Its icons are named after the power-up classes; an icon is shown
/// while the inventory holds that power-up. Using one takes it from the inventory and hands the
/// icon to the player, who asks the team's PowerUpMgr for the class of that name.
/// </summary>
public class PowerUpUIMgr : MonoBehaviour
{
	public List<Transform> Icons = new List<Transform>();

	public PowerUpMgr mgr;
	public UserInventory inventory;
	// Whether the use of a power-up is saved to the inventory; training games turn it off.
	public bool save = true;

	void Start()
	{
		Refresh();
	}

	public bool ICanUsePowerUps()
	{
		return gameObject.activeInHierarchy && GetFirstAvailable() != null;
	}

	/// <summary>
	/// Takes one of the first power-up in stock (in the order of Icons) and returns its icon; an
	/// item whose stock runs out leaves the inventory. Returns null with nothing in stock.
	/// </summary>
	public Transform UsePowerUp()
	{
		Transform icon = GetFirstAvailable();
		if (icon != null)
		{
			ShopItem item = GetStock(icon.name);
			item.Number--;
			if (item.Number <= 0)
			{
				GetInventory().InventoryData.shop.ShopItems.Remove(item);
			}
			if (save)
			{
				GetInventory().Save();
			}
			Refresh();
		}
		return icon;
	}

	/// <summary>
	/// With nothing left in stock the panel hides once the last power-up has finished.
	/// </summary>
	public void OnFinishToUsePowerUp(BasePowerUp powerUp)
	{
		Refresh();
		if (GetFirstAvailable() == null)
		{
			gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Shows the panel again for the stock now in the inventory. finishCurrent ends the power-up
	/// still running from before (a new round of a training game).
	/// </summary>
	public void ResetMgr(bool finishCurrent)
	{
		if (finishCurrent && mgr != null)
		{
			mgr.FinishCurrentPowerUps(true);
		}
		gameObject.SetActive(true);
		Refresh();
	}

	UserInventory GetInventory()
	{
		if (inventory == null)
			inventory = UserInventory.Singleton;
		return inventory;
	}

	ShopItem GetStock(string powerUpName)
	{
		foreach (ShopItem item in GetInventory().InventoryData.shop.ShopItems)
		{
			if (item.Name == powerUpName && item.GetType() == ShopItem.ITEM_TYPE.POWER_UP && item.Number > 0)
				return item;
		}
		return null;
	}

	Transform GetFirstAvailable()
	{
		foreach (Transform icon in Icons)
		{
			if (icon != null && GetStock(icon.name) != null)
				return icon;
		}
		return null;
	}

	void Refresh()
	{
		foreach (Transform icon in Icons)
		{
			if (icon != null)
				icon.gameObject.SetActive(GetStock(icon.name) != null);
		}
	}
}
