/*
 * Grants a once-a-day currency reward: a timestamp in PlayerPrefs decides when it is due, the
 * static methods fill and show the window, and the OK button adds the amount to the user's saved
 * money.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class DaylyReward : SystemWindow {
	public static DaylyReward Dayly = null;
	public List<Animator> anotherWindows;
	public bool pressed;
	private UnityShop shop;

	protected override void Awake () {
		base.Awake ();
		// The static handle lets the static OnReward reach this window; it stays null until a
		// window wakes.
		Dayly = this;
		shop = FindObjectOfType<UnityShop> ();
		pressed = false;
	}

	private void ResetPressed() {
		pressed = false;
	}

	public static bool IsTimeToAReward() {
		bool firstReward = false;
		if (!PlayerPrefs.HasKey ("RewardKey")) {
			firstReward = true;
			PlayerPrefs.SetString ("RewardKey", System.DateTime.Now.ToString ());
		}
		System.DateTime d = System.DateTime.Parse (PlayerPrefs.GetString ("RewardKey"));
		// Days counts whole days, so a reward stored at 20:00 is due again only from 20:00 the
		// next day.
		if (System.DateTime.Now.Subtract (d).Days >= 1 || firstReward == true) {
			OnReward ();
			return true;
		}
		return false;
	}
	public static void OnReward() {
		UnityShop shop = FindObjectOfType<UnityShop> ();
		// The reward amount is the Number of the shop item named DaylyReward.
		ShopItem i = shop.MyShopInventary.HasSomeOne (new ShopItem("DaylyReward",ShopItem.ITEM_TYPE.APPLICATION_SETTING.ToString(),0,"","",0,false));
		Dictionary<string,string> dic = new Dictionary<string, string>();
		dic.Add("[nGadires]",i.Number.ToString());
		if (Dayly != null) {
			Text t = Dayly.GetComponentInChildren<LocalizationStringId>().GetComponent<Text>();
			t.text = t.text.ReplaceVarsWithDict(dic);
			Dayly.Init();
		}
		PlayerPrefs.SetString ("RewardKey", System.DateTime.Now.ToString ());
	}
	public void Init() {
		if (animator != null) 
		animator.SetBool ("Enter", true);
		foreach (Animator a in anotherWindows)
		a.SetBool ("Enter", false);
	}

	public void OnPressOK() {
		animator.SetBool ("Enter", false);
		if (!pressed) {
			pressed = true;
			ShopItem i = shop.MyShopInventary.HasSomeOne (new ShopItem("DaylyReward",ShopItem.ITEM_TYPE.APPLICATION_SETTING.ToString(),0,"","",0,false));
			UserInventory.Singleton.InventoryData.VirtualMoney += i.Number;
			UserInventory.Singleton.Save ();
			// The pressed flag blocks extra credits until ResetPressed runs five seconds later.
			Invoke ("ResetPressed", 5);
		}
	}
}
