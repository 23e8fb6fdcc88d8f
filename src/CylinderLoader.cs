/*
 * Keeps a chain of level cylinders loaded from asset bundles, parented under this rotating
 * transform and turned separationAngle degrees apart about the x axis. Awake loads the saved or
 * initial cylinder and both neighbours synchronously. Each Update then measures how far the main
 * cylinder's up axis has turned, picks a new main past set thresholds, starts LoadCylinder
 * coroutines for missing neighbours and evicts cylinders whose names leave loadedCylinderNames.
 * activeCylinders, loadedCylinderNames, loadingCylinders, bundles and buttons are shared state
 * kept in step by the load, register and RemoveCyl paths. UpdateMain places MainCylinder against
 * fixed portal directions to send worm tube messages through SceneMail, while Start and
 * GoFromLevelToLevel place and animate playerItem on the level buttons.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Class purposely writed for save the level load
/// There is a time when the player memory TRIGGERE and use all the gotten ram
/// to save the time to load, the idea is here, saving little data and ask for it when it some usefull
/// </summary>
public class CylinderLoader : SceneMailer
{
    /// <summary>
    /// Used by Awake only when StoryModeData.Singleton.LastWorld is null or empty; it is both the
    /// asset name and, lowercased, the bundle key.
    /// </summary>
    public string InitialCylinder = "C1"; // name to save
    #region Internal Data

    /// <summary>
    /// Instantiated cylinders under this transform; entries can become destroyed objects after
    /// RemoveCyl, which CleanCylinders drops on the next pass.
    /// </summary>
    public List<Cylinder> activeCylinders = new List<Cylinder>();
    /// <summary>
    /// Ordered names that should stay loaded: forward loads are appended and backward loads
    /// inserted at index 0. Removing a name makes CleanCylinders destroy that cylinder, and makes a
    /// LoadCylinder still running for it discard the asset.
    /// </summary>
    public List<string> loadedCylinderNames = new List<string>();
    /// <summary>
    /// Degrees about the x axis between a cylinder and its next or previous neighbour.
    /// </summary>
    public float separationAngle = 90;
    /// <summary>
    /// Maps ButtonIndex.Index to its button. A later registration with the same index overwrites
    /// the entry, and unregistering removes by index alone.
    /// </summary>
    public Dictionary<int, ButtonIndex> buttons = new Dictionary<int, ButtonIndex>();
    #endregion

    /// <summary>
    /// Its "Enter" bool shows the loading state, and Update only starts neighbour loads while that
    /// bool is true.
    /// </summary>
    public Animator Loading;
    public GameObject playerItem;
    public ButtonMgr inputMgr;
    public AnimationCurve movement;
    public int ToLoadLevel;
    public string ToLoadWorld;
    public CylinderController controller;
    /// <summary>
    /// Degrees about x of the direction that Start and GetAngleOfButtonFromReference line a level
    /// button up with.
    /// </summary>
    public float referenceAngleToSetLevel = 10;
    public float FrontLimitAngleMove;
    public float CurrentCylinderNextPortal;

    /// <summary>
    /// Like the other portal and limit angles, these are degrees about x that Awake turns into
    /// direction vectors once, so later changes have no effect on the vectors already built.
    /// </summary>
    public float BackLimitAngle = 120;
    public float FrontLimitAngle = -30;
    public float BackLimitAngleMov = 90;
    public float CurrentCylinderPrevPortal = 90;
    public float PastPortal = 73.27f;
    public float FuturePortal = -35.7f;

    /// <summary>
    /// The cylinder UpdateMain tests against the portal directions; it can differ from main, which
    /// Update picks by angle thresholds.
    /// </summary>
    public Cylinder MainCylinder;
    public Cylinder PrevMainCylinder;
    public Cylinder NextMainCylinder;
    /// <summary>
    /// Neighbour chosen by UpdateMain in an exit band; it becomes MainCylinder once the main
    /// cylinder leaves both the tube and exit bands.
    /// </summary>
    public Cylinder nextCylinder;

    private Vector3 positionBack;
    private Vector3 positionForward;

    private Vector3 positionBackMove;
    private Vector3 positionForwardMove;

    private Vector3 positionBackEnterInAction;
    private Vector3 positionForwardEnterInAction;

    private Vector3 positionBackEntered;
    private Vector3 positionForwardEntered;

    /// <summary>
    /// When set, the next Update clears it and resets the story data once.
    /// </summary>
    public bool resetHistory;

    /// <summary>
    /// Reparented to the LightNode of whichever cylinder OnEnterInAction activates, with a zeroed
    /// local pose.
    /// </summary>
    public Transform LightNode;
    public Vector3 CurrentCylinderLightEuler;

    public float sunSpeed = 0.33f;
    #region Load Data

    /// <summary>
    /// Maps an instantiated cylinder GameObject to its source bundle; RemoveCyl looks the bundle up
    /// by cyl.gameObject, so every instance must be added here before it can be removed.
    /// </summary>
    public Dictionary<GameObject, AssetBundle> bundles = new Dictionary<GameObject, AssetBundle>();
    /// <summary>
    /// Paths with a LoadCylinder in flight; it blocks duplicate loads and keeps the loading state
    /// on until it is empty.
    /// </summary>
    public List<string> loadingCylinders = new List<string>();

    public CursorMgr cursor;

    /// <summary>
    /// Set when a worm tube message could not be sent because SceneMail was null; Update resends
    /// type on a later frame, and only the latest type is kept.
    /// </summary>
    private bool pendient;
    private ENUMSMS_TYPE type;

    public bool InsideOfWormTube;

    /// <summary>
    /// Stays true until an Update runs to its end, so early returns keep the first-frame Enter
    /// calls repeating.
    /// </summary>
    private bool firstTime = true;

    /// <summary>
    /// Direction from the sign of the last angle change; a zero change leaves it as it was.
    /// </summary>
    public bool forward;
    public float lastAngle;
    private ManagedCoroutine managed;
    private Cylinder lastInActionCylinder;
    public Cylinder exitedCylinder;
    private float speed;
    private float lastX;
    private Cylinder lastMain;
    public float angle1;
    public float angle2;
    public float angle3;
    public Cylinder main;
    private float lastSpeed;
    /// <summary>
    /// insideLimit marks that UpdateLimits took control of the controller, and lastFriction holds
    /// the friction to restore on leaving.
    /// </summary>
    private bool insideLimit;
    private float lastFriction;

    #endregion

    /// <summary>
    /// Synchronous start-up: portal directions first, then the three initial cylinders, so buttons,
    /// controller limits and MainCylinder are ready before Start reads buttons.
    /// </summary>
    protected void Awake()
    {
        // Favours background loading over frame rate for the async bundle and asset loads made
        // later by LoadCylinder.
        Application.backgroundLoadingPriority = ThreadPriority.High;

        // Each angle becomes a unit vector by rotating -Vector3.forward about the x axis;
        // UpdateMain measures which side of these fixed vectors the main cylinder faces.
        positionBackEnterInAction = (Quaternion.Euler(Vector3.right * FuturePortal) * -Vector3.forward);
        positionForwardEnterInAction = (Quaternion.Euler(Vector3.right * CurrentCylinderNextPortal) * -Vector3.forward);

        positionBackEntered = (Quaternion.Euler(Vector3.right * CurrentCylinderPrevPortal) * -Vector3.forward);
        positionForwardEntered = (Quaternion.Euler(Vector3.right * PastPortal) * -Vector3.forward);

        positionBack = (Quaternion.Euler(Vector3.right * BackLimitAngle) * -Vector3.forward);
        positionForward = (Quaternion.Euler(Vector3.right * FrontLimitAngle) * -Vector3.forward);

        positionBackMove = (Quaternion.Euler(Vector3.right * BackLimitAngleMov) * -Vector3.forward);
        positionForwardMove = (Quaternion.Euler(Vector3.right * FrontLimitAngleMove) * -Vector3.forward);

        // The main cylinder gets identity rotation and its neighbours are turned by minus and plus
        // separationAngle from it, the same offsets LoadCylinder applies later.
        Cylinder current = LoadCylinderInit(string.IsNullOrEmpty(StoryModeData.Singleton.LastWorld) ? InitialCylinder : StoryModeData.Singleton.LastWorld, Quaternion.identity, true);
        Cylinder prev = LoadCylinderInit(current.PrevCylinder, Quaternion.Euler(-separationAngle, 0, 0) * current.transform.localRotation, false);
        Cylinder next = LoadCylinderInit(current.NextCylinder, Quaternion.Euler(separationAngle, 0, 0) * current.transform.localRotation, false);
        // Stored as prev, current, next, matching the order LoadCylinder keeps by appending
        // forward loads and inserting backward ones at the front.
        loadedCylinderNames.Add(prev.name);
        loadedCylinderNames.Add(current.name);
        loadedCylinderNames.Add(next.name);

        main = current;
    }
    /// <summary>
    /// Non-null while a cleanup pass runs, so repeated launches during it start nothing new.
    /// </summary>
    ManagedCoroutine removeUnUsed;
    void RemoveUnUsedLaunch()
    {
        if (removeUnUsed == null)
        {
            IEnumerator i = RemoveUnUsed();
            removeUnUsed = new ManagedCoroutine(i);
            StartCoroutine(removeUnUsed.Start());
        }
    }

    /// <summary>
    /// Waits for the unused-asset unload to finish before the GC pass, then clears the handle so
    /// the next launch can run.
    /// </summary>
    private IEnumerator RemoveUnUsed()
    {
        yield return Resources.UnloadUnusedAssets();
        System.GC.Collect();
        removeUnUsed = null;
    }

    protected override void Start()
    {
        base.Start();

        // LastWonLevel is clamped to 0 so a negative value never indexes buttons.
        int level = Mathf.Max(0, StoryModeData.Singleton.LastWonLevel);

        //si se gano el mundo , colocar el item del jugador en el ultimo nivel no reclamado y mover el mundo hasta la siguiente puerta del mundo
        if (StoryModeData.Singleton.IWonTheLastLevel && StoryModeData.Singleton.LastPlayedLevel == StoryModeData.Singleton.LastWonLevel)
        {
            // Indexes buttons directly, so the won level's button must belong to one of the three
            // cylinders loaded in Awake.
            playerItem.transform.parent = buttons[level].transform;
            //ajustando su posicion
            playerItem.transform.localPosition = Vector3.zero;
            playerItem.transform.localRotation = Quaternion.identity;
            playerItem.transform.localScale = Vector3.one;
            // Unity's parent setter keeps world pose, so the item stays on the button but becomes
            // a direct child of the loader.
            RemoveParent();

            // Turning the world by the negated angle brings the button onto the reference
            // direction; input stays off until the delayed MoveToNextLevel animation re-enables
            // it.
            MoveAngle(-GetAngleOfButtonFromReference(level));
            EnableUserInteraction(false);
            Invoke("MoveToNextLevel", 1.0f);
            cursor.enabled = false;
        }
        else
        {
            // Without a fresh win, the world is only turned so the last played level faces the
            // reference and the cursor points at it.
            MoveAngle(-GetAngleOfButtonFromReference(StoryModeData.Singleton.LastPlayedLevel));
            cursor.currentButton = StoryModeData.Singleton.LastPlayedLevel;
        }
    }

    /// <summary>
    /// Runs each frame: shows playerItem on the last unblocked level's button when that button is
    /// registered and alive, otherwise hides it. Snapping only happens while inputMgr is enabled,
    /// so during GoFromLevelToLevel, which disables input, the coroutine alone moves the item.
    /// </summary>
    private void UpdatePlayerItem()
    {
        bool contains = buttons.ContainsKey(StoryModeData.Singleton.LastUnblockedLevel);
        if (contains && buttons[StoryModeData.Singleton.LastUnblockedLevel] != null)
        {
            if (!playerItem.activeSelf)
            {
                playerItem.SetActive(true);
            }
            if (inputMgr.enabled)
            {
                //ajustando su posicion
                playerItem.transform.parent = buttons[StoryModeData.Singleton.LastUnblockedLevel].transform;
                playerItem.transform.localPosition = Vector3.zero;
                playerItem.transform.localRotation = Quaternion.identity;
                playerItem.transform.localScale = Vector3.one;
                RemoveParent();
            }
        }
        else if (!contains || buttons[StoryModeData.Singleton.LastUnblockedLevel] == null)
        {
            playerItem.SetActive(false);
        }
    }

    private void EnableUserInteraction(bool yes)
    {
        inputMgr.enabled = yes;
        controller.enabled = yes;
        cursor.enabled = yes;
    }

    /// <summary>
    /// Called by name through Invoke in Start, so renaming it breaks that call silently.
    /// </summary>
    private void MoveToNextLevel()
    {
        StartCoroutine(GoFromLevelToLevel(StoryModeData.Singleton.LastWonLevel, StoryModeData.Singleton.LastUnblockedLevel));
    }

    /// <summary>
    /// Pre-multiplying applies the turn about the world x axis after the current rotation.
    /// </summary>
    private void MoveAngle(float angle)
    {
        transform.rotation = Quaternion.Euler(angle, 0, 0) * transform.transform.rotation;
    }

    /// <summary>
    /// Projects the button onto the loader's YZ plane by zeroing x and returns its signed angle
    /// from the reference direction, or 0 when the level has no registered button.
    /// </summary>
    private float GetAngleOfButtonFromReference(int level)
    {
        if (buttons.ContainsKey(level))
        {
            Vector3 reference = (Quaternion.Euler(Vector3.right * referenceAngleToSetLevel) * -Vector3.forward);
            Vector3 pos = buttons[level].transform.position - transform.position;
            pos.x = 0;
            return GetAngle(reference, pos);
        }
        return 0;
    }

    /// <summary>
    /// Returns the unsigned angle between A and B signed by the x of their cross product. Example:
    /// A = forward, B = up gives 90 and cross (-1,0,0), so -90. Mathf.Sign returns 1 for zero, so
    /// parallel vectors give a positive result.
    /// </summary>
    public static float GetAngle(Vector3 A, Vector3 B)
    {
        float angle = Vector3.Angle(A, B);//anguar separation
        float sign = Mathf.Sign(Vector3.Cross(A, B).x); //find the cross vector, and watch the x to watch the direction 
        return angle * sign;
    }

    private void Move()
    {

    }

    IEnumerator GoFromLevelToLevel(int initLevel, int finalLevel)
    {
        // Waits until any loading screen has finished exiting so the move is visible.
        LoadingScreen screen = GameObject.FindObjectOfType<LoadingScreen>();
        if (screen != null)
        {
            while (!screen.hasExited)
            {
                yield return new WaitForEndOfFrame();
            }
        }

        if (buttons.ContainsKey(initLevel) && buttons.ContainsKey(finalLevel))
        {
            //set parent
            playerItem.transform.parent = buttons[finalLevel].transform;

            // Both button positions are taken relative to the loader and flattened onto the YZ
            // plane so only rotation about x counts.
            Vector3 initPos = buttons[initLevel].transform.position;
            Vector3 endPos = buttons[finalLevel].transform.position;
            Quaternion initRot = playerItem.transform.localRotation;

            initPos -= transform.position;
            initPos.x = 0;

            endPos -= transform.position;
            endPos.x = 0;


            float Angle = GetAngle(initPos, endPos);
            Quaternion initialRotation = transform.rotation;

            // The target rotation is found by applying the turn and reading it back; the rotation
            // is then restored so the loop can blend from start to target.
            MoveAngle(-Angle);
            Quaternion finalRotation = transform.rotation;

            transform.rotation = initialRotation;// return back

            Vector3 initialPosition = playerItem.transform.localPosition;

            float currentAngle = 0;

            // Only a positive angle is animated; otherwise the world does not turn and the item
            // keeps its current world pose before being reparented below.
            if (Angle > 0)
            {
                float time = 0;
                // Runs for about one second of frame time; the movement curve maps elapsed time to
                // the blend factor, so its shape sets the easing.
                while (time <= 1f)
                {
                    time += Time.deltaTime;
                    transform.rotation = Quaternion.Slerp(initialRotation, finalRotation, movement.Evaluate(time));// slerp
                    // The item now has the final button as parent, so sliding its local position
                    // to zero lands it on that button.
                    playerItem.transform.localPosition = Vector3.Slerp(initialPosition, Vector3.zero, movement.Evaluate(time));
                    playerItem.transform.localRotation = Quaternion.Slerp(initRot, Quaternion.identity, movement.Evaluate(time));
                    yield return new WaitForEndOfFrame();
                }
            }
        }
        // Reached even when either button is missing, so user interaction is always restored and
        // the cursor moves to finalLevel.
        RemoveParent();
        cursor.currentButton = finalLevel;
        EnableUserInteraction(true);
    }

    private void RemoveParent()
    {
        playerItem.transform.parent = transform;
    }

    /// <summary>
    /// Starts the load as a coroutine and returns at once; LoadCylinder itself ignores a path
    /// already loading.
    /// </summary>
    void LoadCylinderPart(string name, Cylinder cyl, bool forward)
    {
        StartCoroutine(LoadCylinder(name, cyl, forward));
    }

    /// <summary>
    /// Only direct children are enumerated. They are combined into a static batch rooted at go,
    /// which lets the combined meshes follow go as the loader rotates; isStatic is raised for the
    /// call and lowered afterwards.
    /// </summary>
    void SetStatic(GameObject go)
    {
        List<GameObject> objects = new List<GameObject>();
        foreach (Transform t in go.transform)
        {
            if (t != go.transform)
            {
                objects.Add(t.gameObject);
                t.gameObject.isStatic = true;
            }
        }
        StaticBatchingUtility.Combine(objects.ToArray(), go);
        foreach (Transform t in go.transform)
        {
            t.gameObject.isStatic = false;
        }
    }

    /// <summary>
    /// Synchronous counterpart of LoadCylinder used only at start-up. The shared common_resources
    /// bundle is loaded once, the cylinder bundle is keyed by the lowercased path, and the asset is
    /// loaded by the path as given.
    /// </summary>
    private Cylinder LoadCylinderInit(string path, Quaternion Rotation, bool isMain)
    {
        string bundlePath = path.ToLower();
        if (!AssetBundleLoaderMgr.bundles.ContainsKey("common_resources"))
        {
            AssetBundle common = AssetBundleLoaderMgr.LoadBundle("common_resources");
            common.LoadAllAssets();
        }
        if (!AssetBundleLoaderMgr.bundles.ContainsKey(bundlePath))
        {
            AssetBundleLoaderMgr.LoadBundle(bundlePath);
        }
        AssetBundle bundle = AssetBundleLoaderMgr.bundles[bundlePath];

        GameObject obj = bundle.LoadAsset<GameObject>(path);
        // Dictionary.Add throws on an existing key, so the same prefab can pass through here only
        // once.
        bundles.Add(obj, bundle);

        //ajustando la propiedad shader del mundo
        string name = obj.name;
        // Instantiate appends "(Clone)" to the name, so the original name is restored below
        // because neighbour lookups match cylinders by name.
        obj = Instantiate(obj);
        SetStatic(obj);
        obj.ReloadShader();

        bundles.Add(obj, bundle);

        obj.transform.parent = transform;
        obj.transform.position = Vector3.zero;
        obj.transform.localRotation = Rotation;
        obj.transform.localScale = Vector3.one;
        obj.name = name;

        Cylinder cyl = obj.GetComponent<Cylinder>();
        bool IsMain = false;
        if (isMain)
        {
            MainCylinder = cyl;
            // Making it the action cylinder also moves LightNode under the cylinder's light node.
            OnEnterInAction(cyl);
        }
        RegisterCylindersButtons(cyl);
        //limit
        if (cyl.NextLimit)
        {
            controller.nextLimit = cyl.transform;
        }
        if (cyl.PrevLimit)
        {
            controller.prevLimit = cyl.transform;
        }
        activeCylinders.Add(cyl);

        if (isMain)
        {
            MainCylinder = cyl;
        }
        //set the new activelist
        ActivateDorvariaShader.UpdateShader(cyl.transform);

        // Each load launches an unused-asset cleanup, collapsed into one pass if one is already
        // running.
        RemoveUnUsedLaunch();
        return cyl;
    }

    private void RegisterCylindersButtons(Cylinder cyl)
    {
        // Without the includeInactive flag, buttons under inactive children are not registered.
        ButtonIndex[] buttonss = cyl.GetComponentsInChildren<ButtonIndex>();
        if (buttonss == null)
        {
            return;
        }

        for (int i = 0; i < buttonss.Length; i++)
        {
            ButtonIndex button = buttonss[i];
            if (buttons.ContainsKey(button.Index))
            {
                buttons[button.Index] = button;
            }
            else
            {
                buttons.Add(button.Index, button);
            }
        }
    }

    /// <summary>
    /// Removes entries by index only, so an index later overwritten by another cylinder's button is
    /// removed as well.
    /// </summary>
    private void UnRegisterCylindersButtons(Cylinder cyl)
    {
        ButtonIndex[] buttonss = cyl.GetComponentsInChildren<ButtonIndex>();

        foreach (ButtonIndex button in buttonss)
        {
            if (buttons.ContainsKey(button.Index))
            {
                buttons.Remove(button.Index);
            }
        }
    }

    /// <summary>
    /// Stops every coroutine on this behaviour, including loads and the cleanup pass, before the
    /// base teardown.
    /// </summary>
    protected override void OnDestroy()
    {
        StopAllCoroutines();
        base.OnDestroy();
    }

    IEnumerator decelerate()
    {
        controller.AnotherFactor *= 0.82f;
        yield return new WaitForEndOfFrame();
    }

    IEnumerator acelerate()
    {
        while (controller.AnotherFactor < 1f)
        {
            controller.AnotherFactor *= 1.2f;
            controller.AnotherFactor = Mathf.Clamp(controller.AnotherFactor, 0f, 1f);
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Asynchronous neighbour load. The path is recorded in loadingCylinders and
    /// loadedCylinderNames before the first yield, so a second request in the same frame is ignored
    /// and ordering is fixed up front. The new cylinder is turned plus or minus separationAngle
    /// from cyl, the cylinder it was requested from.
    /// </summary>
    IEnumerator LoadCylinder(string path, Cylinder cyl, bool forward)
    {
        if (!loadingCylinders.Contains(path))
        {
            ActivateLoading(true);
            loadingCylinders.Add(path);
            if (forward)
            {
                loadedCylinderNames.Add(path);
            }
            else
            {
                loadedCylinderNames.Insert(0, path);
            }

            string ambient = path.ToLower();//logged world name
            if (!AssetBundleLoaderMgr.bundles.ContainsKey(ambient))
            {
                yield return StartCoroutine(AssetBundleLoaderMgr.LoadBundleAsync(ambient));
            }
            AssetBundle bundle = AssetBundleLoaderMgr.bundles[ambient];
            AssetBundleRequest request = bundle.LoadAssetAsync<GameObject>(path);
            yield return request;
            GameObject obj = request.asset as GameObject;

            bool abort = false;

            // The name may have been dropped by OnChangeMain or eviction while loading; only a
            // still-wanted cylinder is instantiated, which needs the prefab name to equal path.
            if (obj != null && loadedCylinderNames.IndexOf(obj.name) >= 0)
            {
                //ajustando la propiedad shader del mundo
                string name = obj.name;
                obj = Instantiate(obj);

                SetStatic(obj);

                obj.ReloadShader();

                bundles.Add(obj, bundle);

                //setting derived cylinder
                obj.transform.parent = transform;
                obj.transform.position = Vector3.zero;
                obj.transform.localRotation = Quaternion.Euler((forward) ? separationAngle : -separationAngle, 0, 0) * cyl.transform.localRotation;
                obj.transform.localScale = Vector3.one;
                obj.name = name;

                //adding cylinder
                Cylinder tempCyl = obj.GetComponent<Cylinder>();
                RegisterCylindersButtons(tempCyl);
                //limit
                if (tempCyl.NextLimit)
                {
                    controller.nextLimit = tempCyl.transform;
                }
                if (tempCyl.PrevLimit)
                {
                    controller.prevLimit = tempCyl.transform;
                }
                activeCylinders.Add(tempCyl);
            }
            else if (obj == null)
            {
                // A failed asset load drops the bundle and the bookkeeping for this path, then
                // starts a fresh load; abort skips the eviction pass below.
                AssetBundleLoaderMgr.RemoveBundle(bundle);
                loadingCylinders.Remove(path);
                loadedCylinderNames.Remove(path);
                LoadCylinderPart(path, cyl, forward);
                abort = true;
            }
            else
            {
                // The name is no longer wanted, so the loaded prefab asset is destroyed with
                // allowDestroyingAssets instead of being instantiated.
                DestroyImmediate(obj, true);
            }

            if (!abort)
            {
                //border control
                while (activeCylinders.Count > 3)
                {
                    for (int i = 0; i < activeCylinders.Count; i++)
                    {
                        if (activeCylinders[i] != main && activeCylinders[i] != GetPrevCylinderTo(main) && activeCylinders[i] != GetNextCylinderTo(main))
                        {
                            if (activeCylinders[i] != null)
                            {
                                loadedCylinderNames.Remove(activeCylinders[i].name);
                                RemoveCyl(activeCylinders[i]);
                            }
                            loadedCylinderNames.TrimExcess();
                            activeCylinders.TrimExcess();

                            break;
                        }
                    }
                    yield return new WaitForEndOfFrame();
                }
            }
            //set the new activelist
            if (obj != null)
            {
                ActivateDorvariaShader.UpdateShader(obj.transform);
            }

            // The loading state is only switched off by ActivateLoading when no other load is
            // still in flight.
            yield return new WaitForEndOfFrame();
            RemoveUnUsedLaunch();
            loadingCylinders.Remove(path);

            ActivateLoading(false);
        }
    }

    /// <summary>
    /// The message carries this transform, the type and the last angle change from Update; if
    /// SceneMail is not ready yet the type is kept for Update to resend.
    /// </summary>
    private void SendActivationSMS(ENUMSMS_TYPE sms)
    {
        type = sms;
        if (SceneMail != null)
        {
            SceneMail.SendSMS(new EnumSMSExtra(transform, type, speed));
            pendient = false;
        }
        else
        {
            pendient = true;
        }
    }

    /// <summary>
    /// Ignores null and the cylinder already in action; otherwise the previous one is told it left,
    /// LightNode moves under the new cylinder's light node, and the new one is told it entered.
    /// </summary>
    private void OnEnterInAction(Cylinder cylinder)
    {
        if (cylinder != lastInActionCylinder && cylinder != null)
        {
            if (lastInActionCylinder != null)
            {
                lastInActionCylinder.OnExitOfAction();
            }
            lastInActionCylinder = cylinder;

            if (cylinder.LightNode != null && LightNode != null)
            {
                LightNode.transform.parent = cylinder.LightNode;
                LightNode.transform.localPosition = Vector3.zero;
                LightNode.transform.localRotation = Quaternion.identity;
            }

            cylinder.OnEnterInAction();
        }
    }

    /// <summary>
    /// Messages are edge-triggered: one is sent only when InsideOfWormTube actually changes.
    /// </summary>
    private void OnEnterInTube()
    {
        if (!InsideOfWormTube)
        {
            InsideOfWormTube = true;
            SendActivationSMS(ENUMSMS_TYPE.ACTIVATE_WORM_TUBE);
        }
    }

    private void OnExitFromTube()
    {
        if (InsideOfWormTube)
        {
            InsideOfWormTube = false;
            SendActivationSMS(ENUMSMS_TYPE.DEACTIVATE_WORM_TUBE);
        }
    }

    private bool IsNextCylinder(Cylinder cylinder)
    {
        if (MainCylinder.NextCylinder == cylinder.name)
        {
            return true;
        }
        if (GetNextCylinderTo(MainCylinder).NextCylinder == cylinder.name)
        {
            return true;
        }
        return false;
    }

    private bool IsPrevCylinder(Cylinder cylinder)
    {
        if (MainCylinder.PrevCylinder == cylinder.name)
        {
            return true;
        }
        if (GetPrevCylinderTo(MainCylinder).PrevCylinder == cylinder.name)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Linear search of the active cylinders by name; returns null when the neighbour is not loaded
    /// yet or cyl is null.
    /// </summary>
    Cylinder GetNextCylinderTo(Cylinder cyl)
    {
        if (cyl == null)
        {
            return null;
        }
        for (int i = 0; i < activeCylinders.Count; i++)
        {
            Cylinder newCylinder = activeCylinders[i];
            if (newCylinder != null && cyl != null)
            {
                if (newCylinder.name == cyl.NextCylinder)
                {
                    return newCylinder;
                }
            }
        }
        return null;
    }

    Cylinder GetPrevCylinderTo(Cylinder cyl)
    {
        if (cyl == null)
        {
            return null;
        }

        for (int i = 0; i < activeCylinders.Count; i++)
        {
            Cylinder newCylinder = activeCylinders[i];
            if (newCylinder != null && cyl != null)
            {
                if (newCylinder.name == cyl.PrevCylinder)
                {
                    return newCylinder;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Turning loading on always shows it and sets controller.AnotherFactor to 0; turning it off is
    /// skipped while any path is still loading, then hides it and sets AnotherFactor back to 1.
    /// </summary>
    void ActivateLoading(bool yes)
    {
        if (yes)
        {
            if (Loading != null)
            {
                Loading.SetBool("Enter", true);
            }
            controller.AnotherFactor = 0f;
        }
        else
        {
            if (loadingCylinders.Count == 0)
            {
                if (Loading != null)
                {
                    Loading.SetBool("Enter", false);
                }
                controller.AnotherFactor = 1f;
            }
        }
    }

    /// <summary>
    /// Per-frame order: first-frame entry, pending message, player item, neighbour loads, angle
    /// tracking, main switch, tube tracking, cleanup, then limits.
    /// </summary>
    void Update()
    {
        if (firstTime)
        {
            if (main != null)
            {
                main.OnEnterInAction();
                main.Enter();// first execution
            }
        }
        if (pendient)
        {
            if (SceneMail != null)
            {
                SendActivationSMS(type);
            }
        }

        UpdatePlayerItem();

        if (resetHistory)// rest history
        {
            resetHistory = false;
            StoryModeData.Singleton.ResetStory();
        }

        // main falls back to MainCylinder when it is null or its object was destroyed.
        main = main == null ? MainCylinder : main;

        //load new cylinders
        Cylinder nextT = GetNextCylinderTo(main);
        Cylinder prevT = GetPrevCylinderTo(main);
        // Neighbour loads start only while the loading bool is on, which the angle test below
        // switches on on an earlier frame.
        if (main != null && Loading != null && Loading.GetBool("Enter"))
        {
            if ((loadingCylinders.IndexOf(main.PrevCylinder) < 0 && prevT == null) || ((loadingCylinders.IndexOf(main.NextCylinder) < 0 && nextT == null)))
            {
                if (nextT == null && loadingCylinders.IndexOf(main.NextCylinder) < 0)
                {
                    LoadCylinderPart(main.NextCylinder, main, true);
                }
                if (prevT == null && loadingCylinders.IndexOf(main.PrevCylinder) < 0)
                {
                    LoadCylinderPart(main.PrevCylinder, main, false);
                }
            }
        }

        if (lastMain == null)
        {
            lastMain = main;
        }

        //detect last position and actual position
        Vector3 point = (Quaternion.Euler(new Vector3(-140, 0, 0)) * Vector3.forward);
        float angle = Vector3.Angle(main.transform.up, point);//angular separation
        // Unlike GetAngle, a zero cross product gives -1 here.
        float sign = Vector3.Cross(main.transform.up, point).x > 0 ? 1 : -1; //find the cross vector, and watch the x to watch the direction 
        angle *= sign;
        speed = angle - lastAngle;
        lastAngle = angle;

        if (speed > 0)
        {
            forward = true;
        }
        else if (speed < 0)
        {
            forward = false;
        }

        // Moving forward past -5 degrees with no next cylinder loaded, or backward below -16 with
        // no previous one, and the cylinder not flagged as the chain end, switches loading on and
        // skips the rest of the frame, so main cannot switch before its neighbour exists.
        if (angle > -5 && !main.NextLimit && forward && nextT == null || (angle < -16 && !main.PrevLimit && !forward && prevT == null || main == null))// exced the limit
        {
            ActivateLoading(true);
            return;
        }
        else
        {
            ActivateLoading(false);
        }


        // The thresholds 34 and -56 are 90 degrees apart, the default separationAngle, so the band
        // between them spans one cylinder.
        if (angle > 34 && nextT != null)
        {
            main = nextT;
        }
        if (angle < -56 && prevT != null)
        {
            main = prevT;
        }

        if (lastMain != main)
        {
            OnChangeMain(main, lastMain);
        }

        if (main == null)
        {
            return;
        }
        // UpdateMain, cleanup and limits run only once a valid main exists for this frame.
        UpdateMain();

        //clean cylinders
        CleanCylinders();

        //---------------------------------------------LIMITS-------
        UpdateLimits(main, false);

        lastMain = main;
        firstTime = false;
    }

    /// <summary>
    /// Rebuilds the active list, dropping destroyed entries and removing any cylinder whose name is
    /// no longer in loadedCylinderNames.
    /// </summary>
    void CleanCylinders()
    {
        List<Cylinder> temp = new List<Cylinder>(activeCylinders.ToArray());
        activeCylinders.Clear();
        for (int i = 0; i < temp.Count; i++)
        {
            if (temp[i] == null)
            {
                continue;
            }
            if (loadedCylinderNames.IndexOf(temp[i].name) < 0)
            {
                RemoveCyl(temp[i]);
            }
            else
            {
                activeCylinders.Add(temp[i]);
            }
        }
    }

    /// <summary>
    /// Slides the three-cylinder window. Example: chain A B C D with A, B, C loaded and main moving
    /// from B to C; C's next D is not loaded, so A (B's previous) is removed and D is loaded after
    /// C, leaving B, C, D.
    /// </summary>
    private void OnChangeMain(Cylinder main, Cylinder lastMain)
    {
        if (!string.IsNullOrEmpty(main.NextCylinder) && loadedCylinderNames.IndexOf(main.NextCylinder) < 0)
        {
            loadedCylinderNames.Remove(lastMain.PrevCylinder);
            RemoveCyl(GetPrevCylinderTo(lastMain));
            LoadCylinderPart(main.NextCylinder, main, true);
        }
        if (!string.IsNullOrEmpty(main.PrevCylinder) && loadedCylinderNames.IndexOf(main.PrevCylinder) < 0)
        {
            loadedCylinderNames.Remove(lastMain.NextCylinder);
            RemoveCyl(GetNextCylinderTo(lastMain));
            LoadCylinderPart(main.PrevCylinder, main, false);
        }
        // Enter and Exit are only called here while the first frame is still running.
        if (firstTime)
        {
            if (main != null)
            {
                main.Enter();
            }
            if (lastMain != null)
            {
                lastMain.Exit();
            }
        }
    }



    /// <summary>
    /// Returns false for null. Destroy is deferred to the end of the frame, so the list entry turns
    /// null afterwards and CleanCylinders drops it.
    /// </summary>
    bool RemoveCyl(Cylinder cyl)
    {
        if (cyl == null)
        {
            return false;
        }
        loadedCylinderNames.Remove(cyl.name);
        //limit
        if (cyl.NextLimit)
        {
            controller.nextLimit = null;
        }
        if (cyl.PrevLimit)
        {
            controller.prevLimit = null;
        }
        UnRegisterCylindersButtons(cyl);
        AssetBundleLoaderMgr.RemoveBundle(bundles[cyl.gameObject]);
        Destroy(cyl.gameObject);
        return true;
    }

    /// <summary>
    /// On a limit cylinder (or when forced), input is blocked, friction is saved and zeroed once,
    /// and Speed eases toward -2 at the previous limit or +2 otherwise. Example: Speed 0 with
    /// deltaTime 0.02 gives a factor of 0.1, so the next limit sets Speed to 0.2.
    /// </summary>
    void UpdateLimits(Cylinder cyl, bool force)
    {
        // Leaving the limit restores input and friction; when moving backward toward a next
        // cylinder with CheckForUpdates, newWorlds is enabled and activated once.
        if (cyl != null && !cyl.NextLimit && !cyl.PrevLimit && insideLimit)
        {
            controller.ignoreInput = false;
            insideLimit = false;
            controller.friction = lastFriction;
            Cylinder nC = GetNextCylinderTo(cyl);
            if (nC != null && nC.CheckForUpdates && !forward)
            {
                if (Singletons.singletons.newWorlds != null && !Singletons.singletons.newWorlds.enabled)
                {
                    Singletons.singletons.newWorlds.enabled = true;
                    Singletons.singletons.newWorlds.ManualActivation();
                }
            }
        }

        if (cyl != null)
        {
            if (cyl.PrevLimit || cyl.NextLimit || force)
            {
                if (!insideLimit)
                {
                    controller.ignoreInput = true;
                    insideLimit = true;
                    lastFriction = controller.friction;
                    controller.friction = 0f;
                }

                controller.Speed = cyl.PrevLimit ? Mathf.Lerp(controller.Speed, -2f, 5f * Time.deltaTime) : Mathf.Lerp(controller.Speed, 2f, 5f * Time.deltaTime);

            }
        }
    }

    /// <summary>
    /// If MainCylinder is null it is reset to main and given action. y mixes MainCylinder's up and
    /// forward; the x of each cross product gives which side of a portal direction y lies on, and
    /// pairs of signs place y in the tube band, a back exit band or a front exit band.
    /// </summary>
    void UpdateMain()
    {
        if (MainCylinder == null)
        {
            MainCylinder = main;
            OnEnterInAction(main);
        }

        Vector3 y = MainCylinder.transform.up - MainCylinder.transform.forward;
        float signBA = Vector3.Cross(positionBackEnterInAction, y).x;
        float signBE = Vector3.Cross(positionBackEntered, y).x;
        float signFA = Vector3.Cross(positionForwardEnterInAction, y).x;
        float signFE = Vector3.Cross(positionForwardEntered, y).x;

        bool isOnTube = signBE < 0 && signFA > 0;
        bool isBackExit = signFA < 0 && signBA > 0;
        bool isFrontExit = signFE < 0 && signBE > 0;
        bool wasInsideOfTube = (isBackExit || isFrontExit) && !isOnTube;
        bool wasNotInsideOfTube = !wasInsideOfTube && !isOnTube;

        //activar debajo del enter
        if (wasNotInsideOfTube)// cilindro principal
        {
            OnExitFromTube();
            //set the main
            MainCylinder = nextCylinder;
            InsideOfWormTube = false;

            OnEnterInAction(MainCylinder);
        }
        // A back exit picks the next cylinder and a front exit the previous one as the cylinder to
        // hand over to.
        if (isBackExit)
        {
            nextCylinder = GetNextCylinderTo(MainCylinder);
        }
        else if (isFrontExit)
        {
            nextCylinder = GetPrevCylinderTo(MainCylinder);
        }

        // Entering an exit band gives action to the neighbour and sends the activate message once.
        // Elsewhere, including the tube band, a set flag is cleared and action returns to
        // MainCylinder.
        if (wasInsideOfTube)
        {
            if (!InsideOfWormTube)
            {
                OnEnterInAction(nextCylinder);
                OnEnterInTube();
            }
        }
        else if (!wasInsideOfTube)
        {
            if (InsideOfWormTube)
            {
                OnEnterInAction(MainCylinder);
                OnExitFromTube();
            }
        }
    }
}
