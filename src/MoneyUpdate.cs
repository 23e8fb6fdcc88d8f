/*
 * Mirrors the inventory's virtual money in a text label, rewriting it only when the value changes.
 * The buy button opens the BuyCoins screen.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class MoneyUpdate : MonoBehaviour
{
	public Text money;
	public ScreenManager mgr;
    public Button button;
    protected float lastMoney;

    private UserInventory userInventory;

	// Use this for initialization
	void Start ()
	{
		userInventory = UserInventory.Singleton;
		lastMoney = userInventory.InventoryData.VirtualMoney;
		money.text = lastMoney.ToString();
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (userInventory != null && money != null)
		{
			if (lastMoney != userInventory.InventoryData.VirtualMoney)
			{
				money.text = userInventory.InventoryData.VirtualMoney.ToString();
				lastMoney = userInventory.InventoryData.VirtualMoney;
			}
		}
	}

    public void OnPressBuy()
    {
        // Clearing the selection and then disabling and re-enabling the button resets its visual
        // state before the next screen loads.
        EventSystem.current.SetSelectedGameObject(null);
        button.enabled = false;
        button.enabled = true;
        if (mgr != null)
       {
           mgr.LoadScreen("BuyCoins");
       }
    }
}
