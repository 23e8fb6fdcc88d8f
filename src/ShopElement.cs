/*
 * When the shop inventory returns a match for this element's item, Awake replaces the stored item
 * with the inventory's entry.
 */
using System;
using UnityEngine;

public class ShopElement : MonoBehaviour
{
	public ShopItem item;

	public OnHighLighted onHightLighted;

	private void Awake()
	{
		this.onHightLighted = base.GetComponent<OnHighLighted>();
		UnityShop unityShop = UnityEngine.Object.FindObjectOfType<UnityShop>();
		ShopItem shopItem = unityShop.MyShopInventary.HasSomeOne(this.item);
		if (shopItem != null)
		{
			this.item = shopItem;
		}
	}
}
