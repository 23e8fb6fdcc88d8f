using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Analytics;

/// <summary>
/// Shows the user id and reports a "New Connection" analytics event with it on start.
/// </summary>
public class AnaliticsTest : MonoBehaviour {

    public UnityEngine.UI.Text UserName;
	public string UserId;
	void Start ()
    {
        UserName.text = UserId;

        Dictionary<string, object> dict = new Dictionary<string, object>();
        dict.Add("Id", UserId);
        SendEvent("New Connection", dict);
    }

    public static void SendEvent(string ID, Dictionary<string, object> dict)
    {
        UnityEngine.Analytics.Analytics.CustomEvent(ID, dict);
    }

    /// <summary>
    /// This method currently has to be called manually when making IAP purchases through Unity's IAP API.
    /// It will NOT automatically fire when making purchases through Unity IAP.
    /// </summary>
    public static void MakeTransaction(string productID, decimal price, string currency, string receipt, string signature = null)
    {
        UnityEngine.Analytics.Analytics.Transaction(productID, price, currency, receipt, signature);
    }

    /// <summary>
    /// Example: AnaliticsTest.SetUserInfo(UnityEngine.Analytics.Gender.Male, 1990);
    /// </summary>
    public static void SetUserInfo(Gender gender, int birthYear)
    {
        UnityEngine.Analytics.Analytics.SetUserGender(gender);
        UnityEngine.Analytics.Analytics.SetUserBirthYear(birthYear);
    }
}
