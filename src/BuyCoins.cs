/*
 * Sells coin packs for real money through the purchaser. A buy button builds a product key from
 * its number, hooks success and failure callbacks onto the purchaser, starts the purchase and
 * hides all screens at once. On success, the coin count shown in one of three text fields is added
 * to the inventory's virtual money, which is then saved and the price logged. Both callbacks
 * unhook themselves first, so each purchase gets its own handlers. A rewarded video and a close
 * button are also offered.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuyCoins : UIScreen
{
    public Purchaser purchaser;
    public Text NCoinsAds;
    public Text NCoins1;
    public Text NCoins2;
    public Text NCoins3;
    public UserInventory inventory;
    // Use this for initialization
    protected override void Start() {
        base.Start();
        inventory = FindObjectOfType<UserInventory>();
        purchaser = FindObjectOfType<Purchaser>();
	}

    public void OnPressBuy(int value)
    {
        // If either lookup in Start failed, no purchase starts, but the screens are still hidden
        // below.
        if (inventory != null && purchaser != null)
        {
            // The key is the prefix followed by the button's number, so a value of 15 gives
            // "gadir" + "15".
            string key = "gadir" + value.ToString();
            purchaser.OnPurchase = OnPurchaseOk;
            purchaser.OnPurchaFail = OnPurchaseFail;
            purchaser.BuyItem(key);
        }

        ScreenMgr.HideAll();
    }

    public void OnPurchaseFail()
    {
        purchaser.OnPurchase = null;
        purchaser.OnPurchaFail = null;
    }

    public void OnPurchaseOk(string productId, object userObj)
    {
        purchaser.OnPurchase = null;
        purchaser.OnPurchaFail = null;

        
        
        // A product id matching none of the three leaves amount at 0, so money is unchanged but
        // still saved and logged.
        float amount = 0;
        if (productId == Purchaser.gadir15)
        {
            // The coins granted come from the text shown on screen, and int.Parse throws if that
            // text is not a whole number, before any money is added.
            amount = int.Parse(NCoins1.text);
        }
        else if (productId == Purchaser.gadir25)
        {
            amount = int.Parse(NCoins2.text);
        }
        else if (productId == Purchaser.gadir50)
        {
            amount = int.Parse(NCoins3.text);
        }

        inventory.InventoryData.VirtualMoney += amount;

        inventory.Save();
        Singletons.LogEvent("Market", "Bought Consumable: Real Coins", "Price:" + purchaser.GetProduct(productId).metadata.localizedPriceString);
    }




    public void OnShowRewardedVideo()
    {
        UnityAdsTest.ShowRewardedAds();
        ScreenMgr.HideAll();
    }

    public void OnPressClose()
    {
        ScreenMgr.HideAll();
    }
}
