/*
 * Turns holding a UI button into a rising intensity, written each frame into the pad's
 * ButtonIntensity slot for id. On release it reports the press, with its final intensity, to the
 * pad. A press starts on pointer down or when the pointer enters with the left mouse button held.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class ButtonExtension : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
{	
	public Button button;
	
	public DynamicDpad pad;
	public float Intensity;
	public float MaxTime = 0.5f;
    public bool isPressed = false;

    public int id;
    private float time = 0;
    
    public void Awake() 
	{
		button = GetComponent<Button>();
    }

    public void OnPointerDown(PointerEventData data)
    {
		if(!button.IsInteractable())
			return;
		isPressed = true;
		time = Time.realtimeSinceStartup;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
		isPressed = false;
		// Release clears the pressed state first, so a button made non-interactive mid-press still
		// stops ramping.
		if(!button.IsInteractable())
			return;
		pad.OnPressButton(id, Intensity);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
		if(!button.IsInteractable())
			return;
        if (Input.GetMouseButton(0))
        {
            isPressed = true;
            time = Time.realtimeSinceStartup;
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
		isPressed = false;
    }
	
	void Update()
	{
		if(isPressed)
		{
			float currentTime = Time.realtimeSinceStartup - time;
			// Intensity grows as held time times MaxTime, capped at 1; with MaxTime 0.5 it reaches
			// 1 after two seconds.
			currentTime = Mathf.Clamp (currentTime*MaxTime,0,1);
			Intensity = currentTime;
			pad.ButtonIntensity[id] = currentTime;
		}
	}
	
	void LateUpdate()
	{
		// Zeroes the slot once the button is released or the pointer leaves.
		if(isPressed==false)
		{
			pad.ButtonIntensity[id] = 0;
		}
	}
}
