/*
 * Shows the price of an item from the shop inventory followed by " x"; nothing changes when no
 * shop or matching item is found.
 */
using UnityEngine;
using UnityEngine.UI;

public class GetShopValue : MonoBehaviour
{
    public ShopItem item;
    public Text text;

    // Start is called before the first frame update
    void Start()
    {
        UnityShop shop = FindObjectOfType<UnityShop>();
        if (shop != null)
        {
            ShopItem itemFind = shop.MyShopInventary.HasSomeOne(item);
            if (itemFind != null)
            {
                text.text = itemFind.Prize.ToString() + " x";
            }
        }
    }
}
