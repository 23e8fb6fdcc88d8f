/*
 * Holds a serializable list of shop items, merges additions into matching entries, and writes the
 * whole shop to a file as indented JSON.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using UnityEngine.Events;

[System.Serializable]
public class Shop{


	public List<ShopItem> ShopItems = new List<ShopItem>();

	public ShopItem AddItem(ShopItem item)
	{
		// An item that matches on Name and parsed item type is not added again; its Number grows
		// instead (2 plus 3 gives 5), and the stored entry is returned.
		ShopItem similarItem = HasSomeOne(item);
		if(similarItem == null)
		{
			ShopItems.Add(item);
			similarItem = item;
		}
		else
		{
			similarItem.Number +=item.Number;
		}
		return similarItem;
	}
	
	public ShopItem HasSomeOne(ShopItem item)
	{
		foreach(ShopItem its in ShopItems)
		{
			if(its.Name == item.Name && its.GetType() == item.GetType())
			{
				return its;
			}
		}
		return null;
	}

	public void SaveToFile(string path)
	{
		string directoryPath = Path.GetDirectoryName(path);
		if (!Directory.Exists(directoryPath))
		{
			Directory.CreateDirectory(directoryPath);
		}
		string jsonData = JsonUtility.ToJson(this,true);
		File.WriteAllText(path,jsonData);
	}

}
