/*
 * Merges several IVirtualGamePad sources into one pad that the rest of the game reads. Each frame,
 * Update polls the pads in list order. The first pad with non-zero axes supplies the axes. For
 * each of the three buttons, the first pad reporting a press supplies the press, and the first
 * with a positive intensity supplies the intensity. LateUpdate then lets the pads clear their own
 * release flags and zeroes the merged buttons, so button values last only for the frame they were
 * gathered in. Scene messages switch reading on and off, and an axis or tilt reading is turned
 * into a DeviceOrientation.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Also implements IVirtualGamePad itself, so the merged values are exposed through the same
/// interface as its sources.
/// </summary>
public class InputMgr : SceneMailer, IVirtualGamePad
{


    /// <summary>
    /// Order matters because earlier pads win for axes and buttons; SetupGamePads puts the
    /// on-screen pad, when used, before the VirtualAxesGamePad.
    /// </summary>
    public List<IVirtualGamePad> GamePads = new List<IVirtualGamePad>();
    Vector2 axes = Vector2.zero;
    /// <summary>
    /// Indexed 0 to 2 by button; set to true or positive only in Update, and zeroed in LateUpdate
    /// or by ResetStates.
    /// </summary>
    bool[] buttonStates = new bool[3];
    float[] buttonIntensity = new float[3];

    // TRUE to read input
    public bool isEnabled = true;

    // hasGamepad move button and buttonFunctionMgr?
    public bool SearchVirtualPad = true;

    /// <summary>
    /// While true, Update forces isEnabled off whenever the game context is GC_GAME.
    /// </summary>
    public bool disabledAtStart = true;

    /// <summary>
    /// Clears the merged button values at once instead of waiting for LateUpdate; the pads keep
    /// their own state.
    /// </summary>
    public void ResetStates()
    {
        for (int i = 0; i < buttonStates.Length; i++)
        {
            buttonStates[i] = false;
            buttonIntensity[i] = 0;
        }
    }
    /// <summary>
    /// GameSetup is looked up before SetupGamePads runs, because both SetupGamePads and Update read
    /// setup.data.glassesMode.
    /// </summary>
    protected override void Start()
    {

        base.Start();

        setup = FindObjectOfType<GameSetup>();
        game = FindObjectOfType<BaseGame>();


        SetupGamePads();
    }

    /// <summary>
    /// Per-frame flags marking which button indices have already been taken from an earlier pad in
    /// the list.
    /// </summary>
    bool[] SomeOnePressButton = new bool[3];
    bool[] SomeOneHadIntensity = new bool[3];

    /// <summary>
    /// When set, every scene message is dropped, including the base class handling, so the enabled
    /// state stays as it is.
    /// </summary>
    public bool ignoreSMS;

    /// <summary>
    /// Each flag is set and cleared only by its own pair of messages, and reading is enabled only
    /// when none is active; for example, FADE_END during a pause still leaves isEnabled false.
    /// </summary>
    public override void OnReceiveEnuSMS(MessageBox mail, ENUMSMS_TYPE type)
    {
        if (ignoreSMS)
            return;


        base.OnReceiveEnuSMS(mail, type);

        switch (type)
        {
            case ENUMSMS_TYPE.PAUSE_GAME: IsInPause = true; break;
            case ENUMSMS_TYPE.SYSTEM_SMS_IN: IsInSystemWin = true; break;
            case ENUMSMS_TYPE.FADE_START: IsInFade = true; break;

            case ENUMSMS_TYPE.RESUME_GAME: IsInPause = false; break;
            case ENUMSMS_TYPE.FADE_END: IsInFade = false; break;
            case ENUMSMS_TYPE.SYSTEM_SMS_OUT: IsInSystemWin = false; break;

            case ENUMSMS_TYPE.USER_HIDE_UI: UserAdmin = true; break;
            case ENUMSMS_TYPE.USER_SHOW_UI: UserAdmin = false; break;
        }

        isEnabled = !IsInPause && !IsInFade && !IsInSystemWin && !UserAdmin;

    }

    /// <summary>
    /// Announces the change, then adjusts the on-screen pad. On disconnect outside eye_magic mode,
    /// its DynamicDpad is added to GamePads. On connect, or in eye_magic mode, it is removed and
    /// ScreenVirtualGamePad is dropped, so later calls skip this step until SetupGamePads sets it
    /// again.
    /// </summary>
    public void UpdateReconnectGamePad(bool yes)
    {
        MessageBox.SendEnumSMS(transform, yes ?  ENUMSMS_TYPE.GAMEPAD_CONNECTED: ENUMSMS_TYPE.GAMEPAD_DISCONNETED);

        if (ScreenVirtualGamePad != null)
        {
            if (!yes && setup.data.glassesMode != StereoscopicVision.STEREOSCOPIC_TYPE.eye_magic)
            {

                GamePads.Add(ScreenVirtualGamePad.GetComponentInChildren<DynamicDpad>(true));

            }
            else
            {
                GamePads.Remove(ScreenVirtualGamePad.GetComponentInChildren<DynamicDpad>(true));
                ScreenVirtualGamePad = null;
            }
        }

    }

    GameObject ScreenVirtualGamePad;
    public bool hasGamePad;


    GameSetup setup;


    /// <summary>
    /// Rebuilds GamePads from scratch. The DynamicDpad and both animators are searched for only
    /// while pad is null and SearchVirtualPad is set, and a ButtonFunctionMgr must then exist. The
    /// on-screen pad is listed only with no physical gamepad and outside eye_magic mode, and the
    /// VirtualAxesGamePad is always added last.
    /// </summary>
    public void SetupGamePads()
    {
        GamePads.Clear();

        if (pad == null && SearchVirtualPad)
        {
            pad = FindObjectOfType<DynamicDpad>();
            if (pad != null)
            {
                GamePadAnimator = pad.transform.parent.GetComponent<Animator>();
                ButtonsAnimator = FindObjectOfType<ButtonFunctionMgr>().GetComponent<Animator>();
            }

        }


        if (pad != null)
        {
            // True when the first joystick name is non-empty or more than one name is reported, so
            // a single empty name does not count as a connected gamepad.
            this.hasGamePad = (Input.GetJoystickNames().Length > 0 && !string.IsNullOrEmpty(Input.GetJoystickNames()[0]) || Input.GetJoystickNames().Length > 1);
            ScreenVirtualGamePad = pad.gameObject;
            if (!(this.hasGamePad || setup.data.glassesMode == StereoscopicVision.STEREOSCOPIC_TYPE.eye_magic))
            {
                GamePads.Add(pad);

            }
        }

        GamePads.Add(new VirtualAxesGamePad());
    }

    /// <summary>
    /// Written by UpdateOrientation on enabled frames only; LandscapeLeft means no axis or tilt
    /// input.
    /// </summary>
    public DeviceOrientation orientation;



    bool HasTouch;


    public bool invertOrientation;

    DynamicDpad pad;


    BaseGame game;

    ButtonFunctionMgr buttons;


    Animator GamePadAnimator;
    Animator ButtonsAnimator;

    /// <summary>
    /// Recomputed each enabled frame and pushed to the Selected bool of the pad and button
    /// animators.
    /// </summary>
    public bool PadShow, ButtonsShow;

    bool IsInFade;
    bool IsInPause;
    bool IsInSystemWin;
    bool UserAdmin;

    bool SomeOneMovePad;

    public void Update()
    {

        // In these cases isEnabled is only ever set to false here, and it stays false until a
        // scene message recomputes it.
        if (Game.Game_Mode == Game.Game_Modes.MainMenu ||
            Game.Game_Mode == Game.Game_Modes.WaitingToReplay ||
            Game.Game_Mode == Game.Game_Modes.Starting ||
            (disabledAtStart && BaseScene.game_context == BaseScene.GAMECONTEXT.GC_GAME))
            isEnabled = false;

        // Cleared every frame so that a pad which stops moving yields zero instead of its last
        // value.
        axes.Set(0, 0);

        if (!isEnabled)
        {
            if (GamePadAnimator != null)
                GamePadAnimator.SetBool("Selected", false);
            if (ButtonsAnimator != null)
                ButtonsAnimator.SetBool("Selected", false);
            // Pads are still updated while disabled so their press timers and release detection
            // keep tracking, but nothing is merged.
            for (int i = 0; i < GamePads.Count; i++)
            {
                if (GamePads[i].NeedUpdate())
                    GamePads[i].Update();
            }
            return;
        }


        // A change from the previous frame's hasGamePad triggers UpdateReconnectGamePad further
        // down.
        bool hasGamePadNow = (Input.GetJoystickNames().Length > 0 && !string.IsNullOrEmpty(Input.GetJoystickNames()[0]) || Input.GetJoystickNames().Length > 1);

        if (hasGamePadNow || setup.data.glassesMode == StereoscopicVision.STEREOSCOPIC_TYPE.eye_magic)
        {
            PadShow = false;
            ButtonsShow = false;
        }
        else
        {
            // With no physical gamepad, visibility follows the BaseGame flags: the buttons show if
            // any of the three is activated.
            PadShow = game == null ? false : game.GamePadActivated;
            ButtonsShow = game == null ? false : (game.Button0Activated || game.Button1Activated || game.Button2Activated);
        }

        if (GamePadAnimator != null)
            GamePadAnimator.SetBool("Selected", PadShow);
        if (ButtonsAnimator != null)
            ButtonsAnimator.SetBool("Selected", ButtonsShow);


        SomeOneMovePad = false;


        for (int i = 0; i < 3; i++)
        {
            SomeOnePressButton[i] = false;
            SomeOneHadIntensity[i] = false;
        }



        // Example: if the on-screen pad and the VirtualAxesGamePad both report axes, the on-screen
        // pad's axes are used, while a press of button 1 on either pad sets buttonStates[1].
        for (int i = 0; i < GamePads.Count; i++)
        {
            if (GamePads[i].NeedUpdate())
                GamePads[i].Update();


            if (!SomeOneMovePad)
            {
                if (GamePads[i].HasNonZeroInput())
                {
                    HasTouch = true;
                    SomeOneMovePad = true;
                    axes = GamePads[i].GetAxis();
                }
            }


            for (int j = 0; j < 3; j++)
            {
                if (SomeOnePressButton[j] == false)
                {
                    if (GamePads[i].GetButtonState(j))
                    {
                        SomeOnePressButton[j] = true;
                        buttonStates[j] = true;
                    }
                }


                // Intensity comes from the first pad with a value above zero, whichever pad
                // reported the press.
                float intensity = GamePads[i].GetButtonIntensity(j);

                if (SomeOneHadIntensity[j] == false && intensity > 0)
                {
                    SomeOneHadIntensity[j] = true;
                    buttonIntensity[j] = intensity;
                }
            }
        }

        // hasGamePad is updated only after UpdateOrientation, so orientation is computed from the
        // previous frame's connection state.
        if (hasGamePadNow != this.hasGamePad)
            UpdateReconnectGamePad(hasGamePadNow);

        UpdateOrientation();

        this.hasGamePad = hasGamePadNow;
    }

    /// <summary>
    /// On non-mobile platforms, and on mobile with a gamepad outside eye_magic mode, the sign of
    /// the mapped Y axis (X when inverted) picks FaceUp or FaceDown, and zero gives LandscapeLeft.
    /// Otherwise one accelerometer component is compared against two thresholds.
    /// </summary>
    void UpdateOrientation()
    {
        if (Application.isMobilePlatform)
        {
            bool glasses = setup.data.glassesMode == StereoscopicVision.STEREOSCOPIC_TYPE.eye_magic;

            if (!glasses && hasGamePad)
            {
                float h = Input.GetAxis(!invertOrientation ?  MyInputScript.InputMap.InputMapping[(int)MyInputScript.ACTION.Y_AXIS] : MyInputScript.InputMap.InputMapping[(int)MyInputScript.ACTION.X_AXIS]);

                if (h > 0)
                {
                    orientation = !invertOrientation ? DeviceOrientation.FaceUp : DeviceOrientation.FaceDown;
                }
                else if (h < 0)
                {
                    orientation = !invertOrientation ? DeviceOrientation.FaceDown : DeviceOrientation.FaceUp;
                }
                else
                {
                    orientation = DeviceOrientation.LandscapeLeft;
                }
                return;
            }

            float v = !invertOrientation ? Input.acceleration.z : Input.acceleration.x;

            // Without glasses, v = -0.9 gives FaceUp, v = -0.7 gives LandscapeLeft and v = -0.5
            // gives FaceDown; inversion replaces both thresholds with -0.2 and 0.2.
            float leftTiltAngle = glasses ? -0.4f : -0.8f;
            float rightTiltAngle = glasses ? 0.4f : -0.6f;

            if (invertOrientation)
            {
                leftTiltAngle = -0.2f;
                rightTiltAngle = 0.2f;
            }

            if (v < leftTiltAngle)
            {
                // Glasses mode swaps the mapping, so a value below the left threshold gives
                // FaceDown instead of FaceUp.
                orientation = glasses ? DeviceOrientation.FaceDown : DeviceOrientation.FaceUp;
            }
            else if (v > rightTiltAngle)
            {
                orientation = glasses ? DeviceOrientation.FaceUp : DeviceOrientation.FaceDown;
            }
            else
            {
                orientation = DeviceOrientation.LandscapeLeft;
            }

        }
        else
        {
            float h = Input.GetAxis(!invertOrientation ? MyInputScript.InputMap.InputMapping[(int)MyInputScript.ACTION.Y_AXIS] : MyInputScript.InputMap.InputMapping[(int)MyInputScript.ACTION.X_AXIS]);

            if (h > 0)
            {
                orientation = !invertOrientation ? DeviceOrientation.FaceUp : DeviceOrientation.FaceDown;
            }
            else if (h < 0)
            {
                orientation = !invertOrientation ? DeviceOrientation.FaceDown : DeviceOrientation.FaceUp;
            }
            else
            {
                orientation = DeviceOrientation.LandscapeLeft;
            }

        }
    }




    /// <summary>
    /// Pads that report NeedUpdate clear their release flags first, then the merged buttons are
    /// zeroed, so a press set in Update is readable only until this runs.
    /// </summary>
    public void LateUpdate()
    {
        for (int i = 0; i < GamePads.Count; i++)
        {
            if (GamePads[i].NeedUpdate())
                GamePads[i].LateUpdate();
        }

        for (int i = 0; i < 3; i++)
        {
            buttonIntensity[i] = 0;
            buttonStates[i] = false;
        }

    }

    /// <summary>
    /// Axes are zeroed every frame, so this is true only when some pad moved this frame;
    /// ignoreInput does not affect it.
    /// </summary>
    public bool HasNonZeroInput()
    {
        return HasTouch && axes.sqrMagnitude > 0;
    }

    public Vector2 GetAxis()
    {
        // ignoreInput masks only the getters; merging keeps running, so values reappear as soon as
        // it is cleared.
        if (ignoreInput)
            return Vector2.zero;

        return axes;
    }

    public bool GetButtonState(int index)
    {
        if (ignoreInput)
            return false;

        // The index must be 0 to 2; other values throw.
        return buttonStates[index];
    }


    public float GetButtonIntensity(int index)
    {
        if (ignoreInput)
            return 0;

        return buttonIntensity[index];
    }

    /// <summary>
    /// False, so InputMgr's own pad loops never drive this object's Update and LateUpdate.
    /// </summary>
    public bool NeedUpdate()
    {
        return false;
    }

    public bool ignoreInput;
}

/// <summary>
/// Reads the mapped axes and three buttons through Input. A button reports its state on the frame
/// it is released, together with an intensity that grows with hold time.
/// </summary>
public class VirtualAxesGamePad : IVirtualGamePad
{

    bool HasTouch;

    public bool HasNonZeroInput()
    {
        return HasTouch && axes.sqrMagnitude > 0;
    }

    public Vector2 GetAxis()
    {
        return axes;
    }

    public bool GetButtonState(int index)
    {
        return ButtonState[index];
    }


    public float GetButtonIntensity(int index)
    {
        return ButtonIntensity[index];
    }

    Vector2 axes = Vector2.zero;


    public bool[] ButtonState = new bool[3];
    public bool[] ButtonDown = new bool[3];
    public float[] ButtonIntensity = new float[3];
    public float[] InitialTimer = new float[3];

    /// <summary>
    /// Scales hold time into intensity: at 2, a 0.3 s hold gives 0.6, and any hold of 0.5 s or more
    /// gives 1.
    /// </summary>
    public float MaxTime = 2f;

    float time;

    public void Update()
    {

        float h = Input.GetAxisRaw(MyInputScript.InputMap.InputMapping[(int)MyInputScript.ACTION.X_AXIS]);
        float v = Input.GetAxisRaw(MyInputScript.InputMap.InputMapping[(int)MyInputScript.ACTION.Y_AXIS]);

        // Raw axes have no smoothing, so any non-zero reading counts at once.
        HasTouch = h != 0 || v != 0;

        axes.Set(h, v);


        for (int i = 0; i < 3; i++)
        {
            // Buttons use consecutive ACTION slots starting at B_SHOOT, so i = 0, 1 and 2 read
            // B_SHOOT, B_PASS and B_POWERUP.
            float button = Input.GetAxis(MyInputScript.InputMap.InputMapping[(int)MyInputScript.ACTION.B_SHOOT + i]);
            if (button > 0)
            {
                // The first held frame only records the start time; intensity grows from the
                // second frame on, in real time, so timeScale does not affect it.
                if (!ButtonDown[i])
                {
                    ButtonDown[i] = true;
                    InitialTimer[i] = Time.realtimeSinceStartup;
                }
                else
                {
                    ButtonIntensity[i] = Time.realtimeSinceStartup - InitialTimer[i];
                    ButtonIntensity[i] = Mathf.Clamp(ButtonIntensity[i] * MaxTime, 0f, 1f);
                }
            }
            else
            {
                // On the release frame ButtonState becomes true and keeps the last intensity until
                // LateUpdate clears both.
                if (ButtonDown[i])
                    ButtonState[i] = true;

                ButtonDown[i] = false;
            }
        }


    }

    /// <summary>
    /// Clears only buttons that reported a release, so a held button keeps its growing intensity;
    /// start times are reset for buttons that are not held.
    /// </summary>
    public void LateUpdate()
    {
        for (int i = 0; i < 3; i++)
        {
            if (ButtonState[i])
            {
                ButtonState[i] = false;
                ButtonIntensity[i] = 0;
            }


            if (!ButtonDown[i])
                InitialTimer[i] = 0;
        }
    }

    /// <summary>
    /// Always true, so InputMgr updates this pad every frame, even while disabled.
    /// </summary>
    public bool NeedUpdate()
    {
        return true;
    }
}


/// <summary>
/// Closes the generic dictionary over string keys and values so it can carry the Serializable
/// attribute as a concrete type.
/// </summary>
[System.Serializable]
public class DictStringJson : SerializableDictionary<string, string>
{
    public DictStringJson() : base()
    {

    }
}
