using UnityEngine;
using UnityEngine.UI;

public class InactivateButton : MonoBehaviour
{
	public UnityAdsTest ads;
	public Button button;

	// Use this for initialization
	void Start ()
	{
		ads = FindObjectOfType<UnityAdsTest> ();
		if (button == null) {
			button = GetComponent<Button> ();
		}
	}

	// Update is called once per frame
	void Update ()
	{
		// Rechecked every frame so the button follows rewarded ad readiness as it changes.
		if (ads && button) {
			button.interactable = UnityAdsTest.AreReadyRewardedAds ();
		}
	}
}
