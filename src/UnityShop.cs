using UnityEngine;

public class UnityShop : MonoBehaviour {

	public Shop MyShopInventary;
	// Use this for initialization
	void Awake () 
	{
		// Only logs the data path; nothing is loaded here.
		Debug.Log(Application.persistentDataPath+"/ShopTest.json");
	}
}
