/*
 * Lets a gamepad, or the eye_magic glasses mode, drive a cylinder controller and pick a level
 * button. On each physics step the vertical stick sets the controller's speed. The nearest
 * qualifying button is then chosen and the cursor object is parented onto it. Update opens that
 * button's level through NewLevelWin when button 0 is pressed while the cursor is visible. A
 * hidden clone of the cursor, made in Start, is kept so the cursor can be rebuilt if it gets
 * destroyed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class CursorMgr : MonoBehaviour
{
    public Transform BackUpNode, FrontDownNode;
    public InputMgr input;

    public GameObject cursor;

    public GameObject SecureCursor;
    public CylinderLoader loader;
    public CylinderController controller;

    public NewLevelWin mgr;

    GameSetup setup;
    ButtonIndex bestButton = null;
    float lastSpeed = 0;

    public int currentButton = 0;

    float time = 0f, speed;
    public float ReferenceAngle = 5;

    void Start()
    {
        setup = FindObjectOfType<GameSetup>();
        // Hidden backup copy of the cursor template; UpdateGamePad clones it whenever the cursor
        // reference has been destroyed.
        SecureCursor = Instantiate(cursor);
        SecureCursor.gameObject.SetActive(false);
    }

    void OnEnable()
    {
        if (input != null)
            input.ResetStates();
    }

    void OnDisable()
    {
    }

    void Update()
    {
        if (input.GetButtonState(0) && cursor.activeInHierarchy && bestButton != null && !bestButton.IsBlocked)
        {
            mgr.ShowNewLevel(bestButton);
        }
    }


    void FixedUpdate()
    {
        // A pad counts as present when the first reported joystick name is non-empty or more than
        // one name is reported.
        bool GamePad =  (Input.GetJoystickNames().Length > 0 && !String.IsNullOrEmpty(Input.GetJoystickNames()[0])) || Input.GetJoystickNames().Length > 1; 
        if (GamePad || setup.data.glassesMode == StereoscopicVision.STEREOSCOPIC_TYPE.eye_magic)
            UpdateGamePad();
        else if (cursor.gameObject.activeInHierarchy)
            cursor.gameObject.SetActive(false);
    }

    bool IsPointerOverUIObject()
    {
        PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current);
        eventDataCurrentPosition.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(eventDataCurrentPosition, results);
        return results.Count > 0;
    }

    void UpdateGamePad()
    {
        if (!controller.enabled || controller.ignoreInput)
            return;
        // While the stick is pushed over a UI element, the controller's speed decays by 10% per
        // step instead of following the stick.
        if (input.GetAxis().y != 0 && IsPointerOverUIObject())
        {
            controller.Speed = controller.Speed * 0.9f;
            return;
        }
        float speedControl = -input.GetAxis().y;
        float speedAxis = Input.GetAxis(MyInputScript.InputMap.InputMapping[(int)MyInputScript.ACTION.B_RPOWERUP]);
        if (this.speed != 0)
        {
            if (controller != null)
                controller.reset();
            speedControl = this.speed;
        }
        if (speedControl > 0 || speedControl < 0)
        {
            // The trigger axis scales the speed and falls back to 0.1 when it is not pressed:
            // stick 1, factors 2 and 1 and no trigger give 0.2. The clamp then keeps the result
            // within -3..3.
            controller.Speed = speedControl * 1 * controller.AnotherFactor * controller.AnotherFactor2 * (speedAxis > 0 ? speedAxis : 0.1f);
            controller.Speed = Mathf.Clamp(controller.Speed, -3,3);  
        }
        var oldBest = bestButton;
        bestButton = GetBestButton();
        if (!cursor)
        {
            // SecureCursor is briefly activated so the new clone starts active, then hidden again.
            SecureCursor.SetActive(true);
            cursor = Instantiate(SecureCursor);
            SecureCursor.SetActive(false);
        }
        if (cursor != null)
        {
            cursor.SetActive(bestButton != null && controller.enabled && !bestButton.IsBlocked);
            if (oldBest != bestButton && bestButton != null)
            {
                // The cursor is reparented only when the choice changes, and it snaps to the
                // button's origin with no rotation and unit scale.
                cursor.transform.parent = bestButton.transform;
                cursor.transform.localPosition = Vector3.zero;
                cursor.transform.localRotation = Quaternion.identity;
                cursor.transform.localScale = Vector3.one;
            }
        }
        lastSpeed = controller.Speed;
    }

    float GetAngleToButton(int index)
    {
        if (loader.buttons.ContainsKey(index))
        {
            // The reference direction is the backward vector tilted 10 degrees about X. The button
            // offset has x zeroed, so only the angle in the YZ plane counts. A missing key gives
            // 0.
            var v1 = Quaternion.Euler(Vector3.right * 10) * -Vector3.forward;
            var v2 = loader.buttons[index].transform.position - controller.NodeToRotate.transform.position;
            v2.x = 0;
            return CylinderLoader.GetAngle(v1, v2);
        }
        else
        {
            return 0f;
        }
    }

    ButtonIndex GetBestButton()
    {
        // Sentinel larger than any expected angle; the result stays null if no button qualifies.
        float best = 1E+08f;
        ButtonIndex bestButton = null;
        foreach (int i in loader.buttons.Keys)
        {
            if (loader.buttons[i] == null)
                continue;
            
            var v1 = Quaternion.Euler(Vector3.right * ReferenceAngle) * -Vector3.forward;
            var v2 = loader.buttons[i].transform.position - controller.NodeToRotate.transform.position;
            v2.x = 0;
            var angle = CylinderLoader.GetAngle(v1, v2);
            Vector3 pos1 = BackUpNode.InverseTransformPoint(loader.buttons[i].transform.transform.position);
            Vector3 pos2 = FrontDownNode.InverseTransformPoint(loader.buttons[i].transform.transform.position);

            // Discard buttons with positive local z relative to BackUpNode or negative local y
            // relative to FrontDownNode.
            if ((pos1.z) > 0 || (pos2.y) < 0)
                continue;
            
            // Only positive angles compete, and the smallest one wins.
            if (angle > 0)
            {
                if (angle < best)
                {
                    best = angle;
                    bestButton = loader.buttons[i];
                }
            }
        }
        return bestButton;
    }
}
