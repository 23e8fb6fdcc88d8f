/*
 * Keeps the slider interactable only while the red-cyan toggle or the cardboard toggle is on. This
 * is checked on Awake and again on each UpdateValue call.
 */
using UnityEngine;
using UnityEngine.UI;

public class EffectBarController : MonoBehaviour
{
	public Toggle RedCyan;
	public Toggle Carboard;
	public Slider Bar;

	void Awake()
	{
		if (Bar == null)
			Bar = GetComponent<Slider>();
		UpdateValue();
	}

	public void UpdateValue()
	{
		bool stereoModeOn = (RedCyan.isOn || Carboard.isOn);
		Bar.interactable = stereoModeOn;
	}
}
