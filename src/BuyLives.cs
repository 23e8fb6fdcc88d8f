/*
 * Sells lives for in-game gold. Awake swaps the default prices for the shop's "OneLive" and
 * "FullLives" items when the shop and those items are found. A buy button with value 1 buys one
 * life, and any other value refills all lives. If there is enough money, the price is deducted,
 * the event is logged, the lives are granted and the inventory is saved. Otherwise a VIBRATE_COINS
 * message is sent. All screens are hidden either way, and also when a MAX_LIVES_REACHED message
 * arrives.
 */
using UnityEngine;

public class BuyLives : UIScreen
{
    public float livesPrice = 10f;//gold
    public float livesFullPrice = 20f;//gold

    protected override void Awake()
    {
        base.Awake();
 
        UnityShop uShop = FindObjectOfType<UnityShop>();

        if (uShop != null)
        {
            
            // The probe item sets only a name and a type, and serves as the lookup key. A null
            // result keeps the default price.
            ShopItem item = uShop.MyShopInventary.HasSomeOne(new ShopItem("OneLive", "CONSUMABLE", 0f, string.Empty, string.Empty, 0, false));
            if (item != null)
            {
                livesPrice = item.Prize;
            }

            item = uShop.MyShopInventary.HasSomeOne(new ShopItem("FullLives", "CONSUMABLE", 0f, string.Empty, string.Empty, 0, false));
            if (item != null)
            {
                livesFullPrice = item.Prize;
            }
        }
    }

    public void OnPressBuy(int value)
    {
        InventoryData inventory = UserInventory.Singleton.InventoryData;
        // With the default prices, value 1 costs 10 and value 2 or 3 costs 20.
        float total = value == 1 ? livesPrice : livesFullPrice;
        // Equal money is enough: 10 gold buys one life at price 10 and leaves 0.
        if (inventory.VirtualMoney >= total)
        {
            inventory.VirtualMoney -= total;
            if (value == 1)
            {
                Singletons.LogEvent("Market", "Bought:1 Live", "Price:" + total.ToString());
                LivesMgr.IncreaseOneLive();
            }
            else
            {
                Singletons.LogEvent("Market", "Bought:Full Lives", "Price:" + total.ToString());
                LivesMgr.IncreaseAllLive();
            }

            UserInventory.Singleton.Save();
        }
        else
        {
            MessageBox.SendEnumSMS(transform, ENUMSMS_TYPE.VIBRATE_COINS);
        }

        ScreenMgr.HideAll();
    }

    public void OnPressClose()
    {
        ScreenMgr.HideAll();
    }

    public override void ReceiverCallBack(MessageBox mail, Message message)
    {
        if (message is EnumSMS)
        {
            EnumSMS sms = message as EnumSMS;
            // The message payload is cast to the enum, and any type other than MAX_LIVES_REACHED
            // is ignored.
            ENUMSMS_TYPE type = (ENUMSMS_TYPE)sms.Data;
            if(type == ENUMSMS_TYPE.MAX_LIVES_REACHED)
            {
                ScreenMgr.HideAll();
            }
        }
    }
}
