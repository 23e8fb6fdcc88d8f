/*
 * Shows how many of an item the shop inventory holds, with the Additional suffix, and keeps the
 * count in value; with no shop or no matching item, text and value stay unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

public class GetShopNumItemsValue : MonoBehaviour
{
    public ShopItem item;
    public Text text;
    public int value;
    public string Additional;

    // Start is called before the first frame update
    void Start()
    {
        UnityShop shop = FindObjectOfType<UnityShop>();
        if(shop != null)
        {
            ShopItem itemFind = shop.MyShopInventary.HasSomeOne(item);
            if(itemFind != null)
            {
                text.text = itemFind.Number.ToString() + Additional;
                value = itemFind.Number;
            }
        }
    }
}
