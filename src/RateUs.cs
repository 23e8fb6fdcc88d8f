/*
 * Opens the app's store page by its identifier and logs a Rate Us event.
 */
using UnityEngine;

public class RateUs : MonoBehaviour
{
	public void OnRateUs()
	{
		Application.OpenURL("market://details?id=" + Application.identifier);
		Singletons.LogEvent("MainMenu","Rate Us","Android",1);
	}
}
