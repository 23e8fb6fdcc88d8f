using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Keeps whether the pointer is over this object, for ButtonGroup to ask.
/// </summary>
public class OnPointEnterAndExit : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
	public bool enter = false;

	public void OnPointerEnter(PointerEventData eventData)
	{
		enter = true;
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		enter = false;
	}
}
