/*
 * Describes one purchasable item as plain serializable fields, with its category kept as a Type
 * string that is parsed into ITEM_TYPE.
 */
using UnityEngine;
using System;

[System.Serializable]
public class ShopItem  {

	
	public enum ITEM_TYPE
	{
		UNKNOWN,
		POWER_UP,
		CONSUMABLE,
		APPLICATION_PLUGIN,
		APPLICATION_SETTING
	};

	private ITEM_TYPE eType;
	public string Name = string.Empty;
	public string Type = string.Empty;
	public float Prize = 0;
	public string Description = string.Empty;
	public string Source = string.Empty;
	public int Number = 0;
	public bool Unique = false;

	public ShopItem()
	{
	}


	public ShopItem(
		string Name,
		string Type,
		float Prize,
		string Description,
		string ImgFile,
		int number,
		bool isUnique
		)
	{

		SetInfo(Name,Type,Prize,Description,ImgFile,number,isUnique);

	}

	public void SetInfo(string Name,	string Type,float Prize,string Description,string ImgFile,
	                    int number,
	                    bool isUnique)
	{
		this.Name 		= Name;
		this.Prize		= Prize;
		this.Description= Description;
		this.Type  = Type;
		this.Source = ImgFile;
		// Type must exactly name an ITEM_TYPE member, or Enum.Parse throws.
		this.eType = (ITEM_TYPE)Enum.Parse(typeof(ITEM_TYPE),Type);
		this.Number = number;
		this.Unique = isUnique;
	}

	public ITEM_TYPE GetType()
	{
		// Parses Type on every call and refreshes eType, so edits to the serialized Type field
		// take effect; this returns the item category, not the runtime type.
		return eType = (ITEM_TYPE)Enum.Parse(typeof(ITEM_TYPE),Type);
	}
}
