/*
 * Holds the blocked and unblocked materials for the Button, Superior and Icon parts; it has no
 * logic of its own.
 */
using UnityEngine;

public class ButtonsMaterial : MonoBehaviour
{
	public Material BlockedMaterialButton;
	public Material BlockedMaterialSuperior;
	public Material BlockedMaterialIcon;
	
	public Material UnBlockedMaterialButton;
	public Material UnBlockedMaterialSuperior;
	public Material UnBlockedMaterialIcon;
}
