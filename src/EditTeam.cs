/*
 * Runs a team-editing screen where the user picks four players slot by slot, reads their stats and
 * recolours their kit on a 3D model. Awake builds a name-keyed player table from the base
 * database, with saved story-mode players replacing base entries of the same name. A small state
 * machine switches between attribute, colour and strategy views. Choosing a slot or cycling with
 * next/prev updates MyTeam.PlayerIDs and then loads the player's model through three chained
 * managed coroutines: bundle, asset, then grow-in. While those handles are set, cycling is blocked
 * in the model views. Colour edits write into team or player data, and GoBack saves everything and
 * leaves the screen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EditTeam : UIScreen {

    /// <summary>
    /// One button per team slot. InitializeButtons reads MyTeam.PlayerIDs at the same position as
    /// each button, so there must be no more buttons than IDs.
    /// </summary>
    public List<Button> Players = new List<Button>();

    public List<PlayerDataJSON> PlayerDataBase;

    public Animator PlayerAnimator;
    public Animator StrategyAnimator;
    public Animator PaletteAnimator;
    public Animator AttributesAnimator;
    public Animator CategoryAnimator;

    public Button PaletteButton;
    public Button StrategyButton;
    public Button AttributesButton;

    /// <summary>
    /// Its current state decides whether selecting a slot loads the model straight away or defers
    /// it through pendientLoad.
    /// </summary>
    public StateMachine<EditTeam> MenuStMachine;
    public EditPlayerAttributes editPlayerAttributesState = new EditPlayerAttributes();
    public EditPlayerColors editPlayerColorsState = new EditPlayerColors();
    public EditTeamStrategy editTeamStrategy = new EditTeamStrategy();
    /// <summary>
    /// Each entry is subscribed in Awake and unsubscribed in OnDestroy. Its event is turned into a
    /// synthetic click on the button it reports.
    /// </summary>
    public List<OnHighLighted> highlighted = new List<OnHighLighted>();

    public Transform ModelTransform;

    /// <summary>
    /// Keyed by FirstName; when names repeat, the first entry wins. Every lookup goes from a team
    /// ID to the base database's FirstName and then here, so first names link base IDs to the
    /// edited data.
    /// </summary>
    public Dictionary<string, PlayerDataJSON> PlayersDataBase;

    public Text FirstName;
    public Text Nationality;
    public SetStars Control;
    public SetStars PassPrecision;
    public SetStars ShootPrecision;
    public SetStars ShootForce;
    public SetStars Velocity;
    public SetStars Fury;
    public SetStars Performance;
    public Text Phrase;

    public PalettePicker picker;

    public InputField inputTeam;

    /// <summary>
    /// Taken from story-mode data in Awake and written back in GoBack.
    /// </summary>
    TeamDataJSON MyTeam;
    PlayerDataJSON CurrentPlayer;
    PlayerDataJSON LastCurrentPlayer;
    SkinnedMeshRenderer currentRenderer;

    /// <summary>
    /// Index into the eight editable parts, in the dropdown order built in Awake (0 skin through 7
    /// eyes). Any value outside 0–7 matches no case in OnChangeColor or OnEditionTypeChange.
    /// </summary>
    int partToEdit = 0;

    /// <summary>
    /// Selected slot. Start sets it to -1 so that the first OnClickButtonEx call always passes its
    /// change check.
    /// </summary>
    public int currentButton;
    /// <summary>
    /// For each slot, the position of its player in UnBlockedPlayers, stepped by AdvanceButton.
    /// LastButtonIndex holds the position last shown. Its -1 start forces a load the first time
    /// each slot is opened.
    /// </summary>
    public List<int> ButtonIndex = new List<int> { 0, 0, 0, 0 };
    protected List<int> LastButtonIndex = new List<int> { -1, -1, -1, -1 };

    /// <summary>
    /// Holds every merged player from Awake in base-database order. Filtering is left to
    /// IsAValidCharacter.
    /// </summary>
    List<PlayerDataJSON> UnBlockedPlayers = new List<PlayerDataJSON>();

    /// <summary>
    /// Set while Awake fills the input field, so OnModifyTeamName skips that change. MyTeam is only
    /// assigned after this.
    /// </summary>
    bool IgnoreName = false;
    /// <summary>
    /// Bundles used by loaded models. TeamUtils may add to this list through ref, and
    /// DestroyBundles hands each entry to AssetBundleLoaderMgr.RemoveBundle.
    /// </summary>
    List<AssetBundle> bundles = new List<AssetBundle>();
    int lastButtonPressed;
    Button lastPressedPlayerButton;
    public Dropdown EquipationElements;
    public float lineValue = 0.015f;
    public Shader shader;

    /// <summary>
    /// Ambient settings saved in Awake and restored in OnDestroy.
    /// </summary>
    UnityEngine.Rendering.AmbientMode mode;
    Color oldColor;
    /// <summary>
    /// Puts the mesh on its parent's layer, then has TeamUtils build the kit from team and player
    /// data. A null mesh, such as before any model has loaded, does nothing.
    /// </summary>
    void UpdateEquipation(SkinnedMeshRenderer mesh, TeamDataJSON teamData, PlayerDataJSON playerData) {
        if (mesh != null) {
            mesh.gameObject.layer = mesh.transform.parent.gameObject.layer;
            TeamUtils.GenerateTeamEquipation(mesh, teamData, playerData, ref bundles);
        }
    }

    /// <summary>
    /// LoadPendient runs first, so a model deferred while the strategy view was open is loaded when
    /// a model view returns.
    /// </summary>
    public void SetEditPlayerAttributesState() {
        LoadPendient();
        MenuStMachine.SetState(editPlayerAttributesState);         
    }
    
    public void SetPaletteState() {
        LoadPendient();
        MenuStMachine.SetState(editPlayerColorsState);      
    }
    
    /// <summary>
    /// No model load here. Selections made in this state are deferred by OnClickButtonEx.
    /// </summary>
    public void SetEditStrategyState() {
        MenuStMachine.SetState(editTeamStrategy);      
    }

    /// <summary>
    /// Shows or hides the button's first child along with interactable. Toggling enabled off and on
    /// leaves the button enabled while running its disable and enable handling again.
    /// </summary>
    public void ActivateButton(Button button, bool yes) {
        button.interactable = yes;
        button.transform.GetChild(0).gameObject.SetActive(yes);
        button.enabled = false;
        button.enabled = true;
    }

    public void OnModifyTeamName(string Name) {
        if (!IgnoreName) {
            MyTeam.TeamName = Name;
        }
    }

    private void RemoveKeys() {
        PlayerPrefs.DeleteKey("MyTeamName");
        PlayerPrefs.DeleteKey("MyTeam");
        PlayerPrefs.DeleteKey("MyPlayers");
    }

    /// <summary>
    /// Linear search that returns the first player with a matching FirstName, or null.
    /// </summary>
    PlayerDataJSON FindPlayerByName(List<PlayerDataJSON> items, string name) {
        foreach (PlayerDataJSON player in items) {
            if (player.FirstName == name) {
                return player;
            }
        }
        return null;
    }
    /// <summary>
    /// Skips null entries and returns the first matching position, or -1. Awake stores that -1 in
    /// ButtonIndex when the name is absent.
    /// </summary>
    int GetIndexOf(List<PlayerDataJSON> items, string name) {
        for (int i = 0; i < items.Count; ++i) {
            PlayerDataJSON player = items[i];
            if (player == null) {
                continue;
            }
            if (player.FirstName == name) {
                return i;
            }
        }
        return -1;
    }
    /// <summary>
    /// Order matters here. The state machine must exist before Start calls OnClickButtonEx, and
    /// MyTeam must be set before the player table and InitializeButtons read it.
    /// </summary>
    protected override void Awake() {
        // The old ambient values are saved before they are forced to flat white, so OnDestroy can
        // put them back.
        mode = RenderSettings.ambientMode;
        oldColor = RenderSettings.ambientGroundColor;
        RenderSettings.ambientMode = UnityEngine.Rendering.AmbientMode.Flat;
        RenderSettings.ambientGroundColor = Color.white;
        MenuStMachine = new StateMachine<EditTeam>(this);
        // Starting in the attributes state means Start's first selection loads its model
        // immediately instead of deferring it.
        MenuStMachine.SetState(editPlayerAttributesState);

        Singletons mgr = GameObject.FindObjectOfType<Singletons>();

        IgnoreName = true;
        inputTeam.text = StoryModeData.Singleton.MyTeamName;
        IgnoreName = false;
        MyTeam = StoryModeData.Singleton.MyTeam;

        // Every current team member is marked unblocked, so IsAValidCharacter never rejects a
        // player already in the team for being blocked.
        foreach (var Id in MyTeam.PlayerIDs) {
            StoryModeData.Singleton.MarkAsUnblockedPlayer(Id);
        }

        // Merge: for each base player, use the saved player with the same FirstName if there is
        // one. For example, base [A, B, C] with saved [B'] gives [A, B', C], still in base order.
        List<PlayerDataJSON> NewPlayerDataBase = new List<PlayerDataJSON>();
        PlayersDataBase = new Dictionary<string, PlayerDataJSON>();
        List<PlayerDataJSON> temp = SetupFiles.PlayersDataBase.data;

        foreach (PlayerDataJSON PlayerBase in temp) {
            PlayerDataJSON playerA = FindPlayerByName(StoryModeData.Singleton.myPlayers.data, PlayerBase.FirstName);

            if (playerA == null) {
                NewPlayerDataBase.Add(PlayerBase);
            }
            else {
                NewPlayerDataBase.Add(playerA);
            }

        }

        UnBlockedPlayers.AddRange(NewPlayerDataBase);

        // ContainsKey keeps the first player for each name. With duplicate names the dictionary
        // ends up smaller than the merged list.
        PlayersDataBase.Clear();
        foreach (PlayerDataJSON PlayerBase in NewPlayerDataBase) {
            if(!PlayersDataBase.ContainsKey(PlayerBase.FirstName))
                PlayersDataBase.Add(PlayerBase.FirstName, PlayerBase);
        }

        InitializeButtons();

        // For each of the four slots, maps the team ID to its base FirstName and then to its
        // position in the merged list, so cycling starts from the slot's current player. PlayerIDs
        // needs at least four entries.
        if (StoryModeData.Singleton.myPlayers.data != null) {
            for (int i = 0; i < 4; ++i) {
                string firstName = SetupFiles.PlayersDataBase.data[StoryModeData.Singleton.MyTeam.PlayerIDs[i]].FirstName;
                ButtonIndex[i] = GetIndexOf(NewPlayerDataBase, firstName);
            }
        }

        if (picker != null)
            picker.OnChangeColor = OnChangeColor;

        foreach(var obj in highlighted) {
            obj.OnHighLightedEvt += HighLighted_OnHighLightedEvt;
        }

        base.Awake();

        // Child labels named "Label" get the localized first option, matching the initial
        // partToEdit of 0.
        var texts = EquipationElements.GetComponentsInChildren<Text>();
        for(int i = 0; i < texts.Length; ++i) {
            Text label = texts[i];
            if (label.name == "Label")
                label.text = LocalizationMgr.GetLocalizatedKey("SkinColor");
        }

        // The option order sets the partToEdit indices: 0 skin, 1 shirt 1, 2 shirt 2, 3 pants, 4
        // shoes, 5 hair, 6 socks, 7 eyes. The switches in OnChangeColor and OnEditionTypeChange
        // depend on this order.
        EquipationElements.ClearOptions();
        List<string> options = new List<string>();
        options.Add(LocalizationMgr.GetLocalizatedKey("SkinColor"));
        options.Add(LocalizationMgr.GetLocalizatedKey("ShirtColor1"));
        options.Add(LocalizationMgr.GetLocalizatedKey("ShirtColor2"));
        options.Add(LocalizationMgr.GetLocalizatedKey("Pants"));
        options.Add(LocalizationMgr.GetLocalizatedKey("Shoes"));
        options.Add(LocalizationMgr.GetLocalizatedKey("Hair"));
        options.Add(LocalizationMgr.GetLocalizatedKey("Shocks"));
        options.Add(LocalizationMgr.GetLocalizatedKey("Eyes"));
        EquipationElements.AddOptions(options);
    }
   
    /// <summary>
    /// Builds a pointer event on the current EventSystem and sends pointerClick to the reported
    /// button, so a highlight acts like a click.
    /// </summary>
    void HighLighted_OnHighLightedEvt(OnHighLighted mgr, GameObject button) {
        int Idx = highlighted.IndexOf(mgr);
        UnityEngine.EventSystems.PointerEventData ped = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current);

        UnityEngine.EventSystems.ExecuteEvents.Execute(button.gameObject, ped, UnityEngine.EventSystems.ExecuteEvents.pointerClickHandler);
    }

    protected override void Start() {
        base.Start();
        currentButton = -1;

        // With currentButton at -1, slot 0 always counts as changed and gets shown.
        OnClickButtonEx(0, false);

    }
    /// <summary>
    /// Wraps around using the dictionary's count. With 10 entries, 9 + 1 becomes 0 and 0 - 1
    /// becomes 9.
    /// </summary>
    void AdvanceButton(int index, int offset) {
        ButtonIndex[index] += offset;
        if (ButtonIndex[index] >= PlayersDataBase.Count) {
            ButtonIndex[index] = 0;
        }
        else if (ButtonIndex[index] < 0) {
            ButtonIndex[index] = PlayersDataBase.Count - 1;
        }
    }
    /// <summary>
    /// The ID must be unblocked and must fit the slot: slot 0 needs a goalkeeper, slots 1 and 2
    /// need defense, slot 3 needs a forward. No other slot may hold the same name. Slots above 3
    /// get no category check. The parameter hides the field of the same name.
    /// </summary>
    bool IsAValidCharacter(int currentButton, int id) {

        if (!StoryModeData.Singleton.IsPlayerUnblocked(id))
            return false;

        string firstName = SetupFiles.PlayersDataBase.data[id].FirstName;
        if (currentButton == 0 && PlayersDataBase[firstName].Category != PlayerDataJSON.CATEGORY.GOALKEEPER)
            return false;
        if ((currentButton == 1 || currentButton == 2) && PlayersDataBase[firstName].Category != PlayerDataJSON.CATEGORY.DEFENSE)
            return false;
        if (currentButton == 3 && PlayersDataBase[firstName].Category != PlayerDataJSON.CATEGORY.FORWARD)
            return false;

        for (int i = 0; i < MyTeam.PlayerIDs.Count; ++i) {
            if (i != currentButton)
                if (firstName == SetupFiles.PlayersDataBase.data[MyTeam.PlayerIDs[i]].FirstName) {
                  return false;
                }
        }
        return true;
    }
    /// <summary>
    /// Ignored in the model views while any load or grow stage is pending. Each pass steps one
    /// entry, finds the base ID with that name and stores it in the slot, stopping at a valid
    /// player or back at the start. For example, from 2 in a list of 5 where 3 is invalid and 4 is
    /// valid, the slot ends at 4.
    /// </summary>
    public void OnNext() {
        if (MenuStMachine.IsState(editPlayerAttributesState) || MenuStMachine.IsState(editPlayerColorsState)) {
            if (LModel != null || LBundle != null || ToBig != null)
                return;
        }
        int startIndex = ButtonIndex[currentButton];
        do {

            AdvanceButton(currentButton, 1);
            for (int i = 0; i < SetupFiles.PlayersDataBase.data.Count; ++i) {
                // If no base entry has this name, the slot keeps the ID from the previous step.
                if (UnBlockedPlayers[ButtonIndex[currentButton]].FirstName == SetupFiles.PlayersDataBase.data[i].FirstName) {
                    MyTeam.PlayerIDs[currentButton] = i;
                    break;
                }
            }
        } while (!IsAValidCharacter(currentButton, MyTeam.PlayerIDs[currentButton]) && ButtonIndex[currentButton] != startIndex);
        
        // Relabels every slot. OnClickButtonEx then reloads only if the slot's index differs from
        // the one last shown.
        InitializeButtons();
        OnClickButtonEx(currentButton, true);
    }

    /// <summary>
    /// Mirrors OnNext, stepping backwards through the list with the same wrap and validity rules.
    /// </summary>
    public void OnPrev() {
        

        if (MenuStMachine.IsState(editPlayerAttributesState) || MenuStMachine.IsState(editPlayerColorsState)) {
            if (LModel != null || LBundle != null || ToBig != null)
                return;
        }
        int startIndex = ButtonIndex[currentButton];
        do {
            AdvanceButton(currentButton, -1);
            for (int i = 0; i < SetupFiles.PlayersDataBase.data.Count; ++i) {
                if (SetupFiles.PlayersDataBase.data[i].FirstName == UnBlockedPlayers[ButtonIndex[currentButton]].FirstName) {
                    MyTeam.PlayerIDs[currentButton] = i;
                    break;
                }
            }
        } while (!IsAValidCharacter(currentButton, MyTeam.PlayerIDs[currentButton]) && ButtonIndex[currentButton] != startIndex);

        InitializeButtons();
        OnClickButtonEx(currentButton, true);

    }

    /// <summary>
    /// Writes the team back, rebuilds the saved players from the edited dictionary, sets the team
    /// name and saves. It then goes where the "ForceToEdit" value points, or to the main menu if
    /// that key is missing.
    /// </summary>
    public void GoBack() {
        StoryModeData.Singleton.MyTeam = MyTeam;
        // Only the team's members are kept, in PlayerIDs order. Awake's merge reads this list back
        // on the next visit.
        StoryModeData.Singleton.myPlayers.data.Clear();
        int ctr = 0;
        foreach (var Id in MyTeam.PlayerIDs) {
            PlayerDataJSON data = PlayersDataBase[SetupFiles.PlayersDataBase.data[Id].FirstName];
            StoryModeData.Singleton.myPlayers.data.Add(data);
        }

        StoryModeData.Singleton.MyTeamName = MyTeam.TeamName;

        StoryModeData.Singleton.Save();
        if (PlayerPrefs.HasKey("ForceToEdit")) {
            // The stored int is cast to FROMWHERE. Values with no case here load nothing, but the
            // key is still deleted.
            FROMWHERE fw = (FROMWHERE)PlayerPrefs.GetInt("ForceToEdit");
            GameSetup.GameMode = GameSetup.GAME_MODE.STORY_MODE;
            switch (fw) {
                case FROMWHERE.FROMCYLINDER:
                    GameObject.FindObjectOfType<LoadingScreen>().Load("Map", true);
                    break;
                case FROMWHERE.FROMLEAGUE:
                    ScreenMgr.LoadScreen("League");
                    break;
            }
            PlayerPrefs.DeleteKey("ForceToEdit");
        }
        else {
            ScreenMgr.LoadScreen("MainMenu");
        }
        
    }

    /// <summary>
    /// Stores the picker colour in the field for partToEdit, then rebuilds the kit on the shown
    /// model. Shirts, pants and socks change the whole team, with shirts and pants using the
    /// goalkeeper set when the current player is a keeper. Skin, boots, hair and eyes change only
    /// the current player.
    /// </summary>
    void OnChangeColor(PalettePicker picker) {

        switch (partToEdit) {
            case 0:
                UpdateSkin(picker.color);
                break;
            case 1:
                UpdateShirt1(picker.color);
                break;
            case 2:
                UpdateShirt2(picker.color);
                break;
            case 3:
                UpdatePants(picker.color);
                break;
            case 4:
                UpdateShoes(picker.color);
                break;
            case 5:
                UpdateHair(picker.color);
                break;
            case 6:
                UpdateShocks(picker.color);
                break;
            case 7:
                UpdateEyes(picker.color);
                break;
        }
        UpdateEquipation(currentRenderer, MyTeam, CurrentPlayer);
    }
    /// <summary>
    /// Ends the current state with null arguments, restores the ambient settings saved in Awake,
    /// unhooks the highlight events and releases bundles and the generated texture.
    /// </summary>
    protected override void OnDestroy() {

        if (MenuStMachine.GetCurrentState() != null)
            MenuStMachine.GetCurrentState().OnFinish(null, null);

        RenderSettings.ambientMode = mode;
        RenderSettings.ambientGroundColor = oldColor;
        foreach (var obj in highlighted) {
            if(obj!=null)
            obj.OnHighLightedEvt -= HighLighted_OnHighLightedEvt;
        }
        DestroyBundles(ref bundles);

        DestroyCurrentAsset();
        base.OnDestroy();
    }

    void DestroyBundles(ref List<AssetBundle> bundles) {
        for (int i = 0; i < bundles.Count; ++i) {
            AssetBundleLoaderMgr.RemoveBundle(bundles[i]);
        }
    }
    /// <summary>
    /// The Color32 copy is used only for the log, where it shows 0–255 channels. The float Color is
    /// what gets stored.
    /// </summary>
    void UpdateSkin(Color color) {
        Color32 newColor = color;
        Debug.Log("SkinColor:" + newColor);
        CurrentPlayer.SkinColor = color;
    }
    void UpdateShirt1(Color color) {
        Color32 newColor = color;
        if (CurrentPlayer.Category == PlayerDataJSON.CATEGORY.GOALKEEPER) {
            Debug.Log("ShirtGKColor1:" + newColor);
            MyTeam.ShirtGKColor1 = color;
        }
        else {
            Debug.Log("ShirtColor1:" + newColor);
            MyTeam.ShirtColor1 = color;
        }
    }
    void UpdateShirt2(Color color) {
        Color32 newColor = color;
        if (CurrentPlayer.Category == PlayerDataJSON.CATEGORY.GOALKEEPER) {
            Debug.Log("ShirtGKColor2:" + newColor);
            MyTeam.ShirtGKColor2 = color;
        }
        else {
            Debug.Log("ShirtColor2:" + newColor);
            MyTeam.ShirtColor2 = color;
        }
    }
    void UpdatePants(Color color) {
        Color32 newColor = color;
        if (CurrentPlayer.Category == PlayerDataJSON.CATEGORY.GOALKEEPER) {
            Debug.Log("PantsGKColor:" + newColor);
            MyTeam.PantsGKColor = color;
        }
        else {
            Debug.Log("PantsColor:" + newColor);
            MyTeam.PantsColor = color;
        }
    }
    void UpdateShoes(Color color) {
        Color32 newColor = color;
        Debug.Log("BootsColor:" + newColor);
        CurrentPlayer.BootsColor = color;
    }
    void UpdateHair(Color color) {
        Color32 newColor = color;
        Debug.Log("HairColor:" + newColor);
        CurrentPlayer.HairColor = color;
    }
    void UpdateShocks(Color color) {
        Color32 newColor = color;
        Debug.Log("SocksColor:" + newColor);
        MyTeam.SocksColor = color;
    }
    void UpdateEyes(Color color) {
        Color32 newColor = color;
        Debug.Log("EyesColor:" + newColor);
        CurrentPlayer.EyesColor = color;
    }
    /// <summary>
    /// The counter walks PlayerIDs alongside Players, labelling each button with the edited
    /// player's name for that slot.
    /// </summary>
    void InitializeButtons() {
        int ctr = 0;
        foreach (var button in Players) {
            PlayerDataJSON data = PlayersDataBase[SetupFiles.PlayersDataBase.data[MyTeam.PlayerIDs[ctr++]].FirstName];
            button.GetComponentInChildren<Text>().text = data.FirstName;
        }
    }

    /// <summary>
    /// Destroys the renderer's main texture only when its name contains "CREATED", and then clears
    /// the reference. Any other texture is left alone.
    /// </summary>
    void DestroyCurrentAsset() {
        if (currentRenderer != null && currentRenderer.material != null && currentRenderer.material.mainTexture != null) {
            if (currentRenderer.material.mainTexture.name.Contains("CREATED")) {
                GameObject.Destroy(currentRenderer.material.mainTexture);
                currentRenderer.material.mainTexture = null;
            }
        }
    }
    
    /// <summary>
    /// The path must contain '/'. For example, "Beach/Keeper" gives bundle "beach_models" and asset
    /// "Keeper_p". Bundles are released only when the bundle name changes from the last load.
    /// Coroutines are stopped before the new bundle stage starts.
    /// </summary>
    public void LoadModel(ref List<AssetBundle> bundles, string path, TeamDataJSON teamData, PlayerDataJSON playerData, bool isNext) {
        DestroyCurrentAsset();
        string[] bundleAndFile = path.Split('/');
        var ambient = bundleAndFile[0].ToLower() + "_models";
        var asset = bundleAndFile[1] + "_p"; 
        if (lastAmbient != ambient) {
            DestroyBundles(ref bundles);
        }

        lastAmbient = ambient;

        StopAllCoroutines();

        IEnumerator bundleLoad = LoadBundle(ambient, asset, teamData, playerData, isNext); 
        if (LBundle != null)
            LBundle.Stop();
        
        LBundle = new ManagedCoroutine( bundleLoad);
        
        StartCoroutine(LBundle.Start());
    }
    /// <summary>
    /// Loads the bundle into the manager's cache if it is missing and records it in bundles once.
    /// It then starts the asset stage and clears LBundle so its block on cycling ends.
    /// </summary>
    IEnumerator LoadBundle(string ambient, string asset, TeamDataJSON teamData, PlayerDataJSON playerData, bool isNext) {
        if (!AssetBundleLoaderMgr.bundles.ContainsKey(ambient))
            yield return AssetBundleLoaderMgr.LoadBundle(ambient);

        if (bundles.IndexOf(AssetBundleLoaderMgr.bundles[ambient]) < 0)
            bundles.Add(AssetBundleLoaderMgr.bundles[ambient]);

        IEnumerator modelLoad = LoadAsset(AssetBundleLoaderMgr.bundles[ambient], asset, teamData, playerData, isNext);
        if (LModel!=null)
            LModel.Stop();

        LModel = new ManagedCoroutine(modelLoad);

        StartCoroutine(LModel.Start());

        LBundle = null;
    }
    /// <summary>
    /// The true argument includes inactive children, and the root's own Transform is in the result,
    /// so the whole hierarchy changes layer.
    /// </summary>
    public static void SetLayerRecursively(GameObject go, int layerNumber) {
        if (go == null) return;
        foreach (Transform trans in go.GetComponentsInChildren<Transform>(true)) {
            trans.gameObject.layer = layerNumber;
        }
    }
    /// <summary>
    /// Loads at low background priority and places the instance under ModelTransform at zero scale,
    /// turned 180 degrees on Y, on the parent's layer. It then applies kit, stats and picker
    /// colour, sets up the animator and shader, and starts the grow stage.
    /// </summary>
    IEnumerator LoadAsset(AssetBundle bundle, string asset, TeamDataJSON teamData, PlayerDataJSON playerData, bool isNext) {
        Application.backgroundLoadingPriority = ThreadPriority.Low;
      
        AssetBundleRequest request = bundle.LoadAssetAsync<GameObject>(asset);
        yield return request;

        GameObject go = GameObject.Instantiate(request.asset as GameObject);
        go.transform.parent = ModelTransform.transform;
        go.transform.localScale = Vector3.zero;
        go.transform.localPosition = Vector3.zero;
        go.transform.localRotation = Quaternion.Euler(0, 180, 0);
        SetLayerRecursively(go, go.transform.parent.gameObject.layer);

        SkinnedMeshRenderer mesh = go.GetComponentInChildren<SkinnedMeshRenderer>();
        // Kept so OnChangeColor and DestroyCurrentAsset work on the latest model.
        currentRenderer = mesh;

        UpdateEquipation(mesh, teamData, playerData);
        UpdateData(playerData);
        OnEditionTypeChange(partToEdit);

        Animator animator = go.GetComponentInChildren<Animator>();
        if (animator != null) {
            // The controller path comes from a SkelegonSelector on the animator's object, so any
            // model with an Animator needs that component.
            var obj = Resources.Load<RuntimeAnimatorController>(animator.GetComponent<SkelegonSelector>().skelegonPath);
            animator.runtimeAnimatorController = obj;
            animator.SetFloat("Speed", 0.5f);
        }
        mesh.material.shader = Shader.Find("Mobile/Unlit (Supports Lightmap)");

        IEnumerator growth = Grow(go);
      
        if (ToBig != null)
            ToBig.Stop();
        
        ToBig = new ManagedCoroutine(growth);
        
        StartCoroutine(ToBig.Start());

        LModel = null;
    }
    /// <summary>
    /// Progress rises by 3 × deltaTime per frame and is clamped to 1, so growth takes about a third
    /// of a second. At 60 fps that is 0.05 per frame, or 20 frames to reach scale 200. It stops
    /// early if the model is destroyed, for example by OnClickButtonEx.
    /// </summary>
    IEnumerator Grow(GameObject go) {
        Vector3 Initial = Vector3.zero;
        Vector3 Final = 200f * Vector3.one;
        float currentTime = 0;
        while (currentTime < 1 && go!=null) {
            currentTime += 3*Time.deltaTime;
            currentTime = Mathf.Clamp(currentTime, 0, 1);
            go.transform.localScale = Vector3.Slerp(Initial, Final, currentTime);
            yield return new WaitForEndOfFrame();
        }

        ToBig = null;
    }

    /// <summary>
    /// Records the part and loads its stored colour into the picker, so editing starts from the
    /// current value. Goalkeepers read the keeper shirt and pants colours.
    /// </summary>
    public void OnEditionTypeChange(int value) {
        partToEdit = value;

        switch (partToEdit) {
            case 0:
                picker.SetColor(CurrentPlayer.SkinColor);
                break;
            case 1:
                picker.SetColor(CurrentPlayer.Category==PlayerDataJSON.CATEGORY.GOALKEEPER?MyTeam.ShirtGKColor1:MyTeam.ShirtColor1);
                break;
            case 2:
                picker.SetColor(CurrentPlayer.Category == PlayerDataJSON.CATEGORY.GOALKEEPER ? MyTeam.ShirtGKColor2 : MyTeam.ShirtColor2);
                break;
            case 3:
                picker.SetColor(CurrentPlayer.Category == PlayerDataJSON.CATEGORY.GOALKEEPER ? MyTeam.PantsGKColor : MyTeam.PantsColor);
                break;
            case 4:
                picker.SetColor(CurrentPlayer.BootsColor);
                break;
            case 5:
                picker.SetColor(CurrentPlayer.HairColor);
                break;
            case 6:
                picker.SetColor(MyTeam.SocksColor);
                break;
            case 7:
                picker.SetColor(CurrentPlayer.EyesColor);
                break;
        }
    }
    /// <summary>
    /// Stopping Control's coroutines halts any text fades still running from an earlier call. A
    /// second name with quotes has them stripped and is used as a localization key: "\"Rocket\""
    /// becomes the key Rocket.
    /// </summary>
    void UpdateData(PlayerDataJSON playerData) {
        Control.StopAllCoroutines();
        string SubName = playerData.SecondName;
        if (SubName.Contains("\"")) {
            SubName = SubName.Replace("\"", string.Empty);
            SubName = LocalizationMgr.GetLocalizatedKey(SubName);
        }

        Control.StartCoroutine(ChangeText(FirstName, playerData.FirstName+"\n" + SubName));
        Control.StartCoroutine(ChangeText(Nationality, LocalizationMgr.GetLocalizatedKey(playerData.Nationality)));

        // The player whose first name equals this fixed string gets each stat increased by the
        // matching StoryModeData.ShamekData value. Both branches prefer the saved story
        // performance over the base value.
        if (playerData.FirstName == "Shamek") {
            Control.SetValue(playerData.Control + StoryModeData.Singleton.ShamekData.Control, false);
            PassPrecision.SetValue(playerData.PassPrecision + StoryModeData.Singleton.ShamekData.PassPrecision, true);
            ShootPrecision.SetValue(playerData.ShootPrecision + StoryModeData.Singleton.ShamekData.ShootPrecision, true);
            ShootForce.SetValue(playerData.ShootPotency + StoryModeData.Singleton.ShamekData.ShootPotency, true);
            Fury.SetValue(playerData.Fury + StoryModeData.Singleton.ShamekData.Fury, true);

            var performance = StoryModeData.Singleton.GetPlayerPerformance(playerData.Id);
            if (performance != null) {
                Performance.SetValue(performance.Performance+ StoryModeData.Singleton.ShamekData.Performance, true);
            }
            else {
                Performance.SetValue(playerData.Performance+ StoryModeData.Singleton.ShamekData.Performance, true);
            }
            Velocity.SetValue(playerData.Velocity + StoryModeData.Singleton.ShamekData.Velocity, true);
        }
        else {
            Control.SetValue(playerData.Control, false);
            PassPrecision.SetValue(playerData.PassPrecision, true);
            ShootPrecision.SetValue(playerData.ShootPrecision, true);
            ShootForce.SetValue(playerData.ShootPotency, true);
            Fury.SetValue(playerData.Fury, true);

            var performance = StoryModeData.Singleton.GetPlayerPerformance(playerData.Id);
            if (performance != null) {
                Performance.SetValue(performance.Performance, true);
            }
            else {
                Performance.SetValue(playerData.Performance, true);
            }
            Velocity.SetValue(playerData.Velocity, true);
        }
        // Animator integer is 0 for goalkeepers and 1 for every other category.
        CategoryAnimator.SetInteger("Category", playerData.Category == PlayerDataJSON.CATEGORY.GOALKEEPER ? 0 : 1);
    }

    /// <summary>
    /// Fades alpha to 0 over about half a second, swaps the text, then fades to alpha 1 over
    /// another half second. It starts from the text's current colour, so a fade that was cut off
    /// resumes from partial alpha but still ends fully opaque.
    /// </summary>
    IEnumerator ChangeText(Text text, string toText) {

        float time = 0;
        Color InitColor = text.color;
        Color FinalColor = InitColor;
        FinalColor.a = 0;
        do {
            time += 2 * Time.deltaTime;
            time = Mathf.Clamp(time, 0, 1);
            text.color = Color.Lerp(InitColor, FinalColor, time);

            yield return new WaitForEndOfFrame();

        } while (time < 1);
        text.text = toText;

        InitColor = FinalColor;
        FinalColor = InitColor;
        FinalColor.a = 1;
        time = 0;
        do {
            time += 2 * Time.deltaTime;
            time = Mathf.Clamp(time, 0, 1);
            text.color = Color.Lerp(InitColor, FinalColor, time);

            yield return new WaitForEndOfFrame();

        } while (time < 1);
    }
    /// <summary>
    /// Bundle name of the last LoadModel call, compared to decide whether to release bundles.
    /// </summary>
    string lastAmbient = string.Empty;

    public void OnClickButton(int index) {
        OnClickButtonEx(index, false);
    }
    
    /// <summary>
    /// Acts only if the slot changed or the slot's player differs from the one last shown. It
    /// clears model children except one named "Palette" and resolves CurrentPlayer. It then loads
    /// the model now, or in the strategy view it records the slot for LoadPendient and refreshes
    /// only the stats.
    /// </summary>
    public void OnClickButtonEx(int index, bool isNext) {
        if (currentButton != index || ButtonIndex[index] != LastButtonIndex[index]) {

            currentButton = index;
            lastPressedPlayerButton = Players[currentButton];

            if (ModelTransform.transform.childCount > 0) {
                for(int i=0; i < ModelTransform.childCount; ++i) {
                    if(ModelTransform.GetChild(i).name!="Palette")
                        GameObject.Destroy(ModelTransform.GetChild(i).gameObject);
                }
            }
            CurrentPlayer = PlayersDataBase[SetupFiles.PlayersDataBase.data[MyTeam.PlayerIDs[index]].FirstName];

            LastButtonIndex[index] = ButtonIndex[index];
            PlayerDataJSON currentPlayerData = SetupFiles.PlayersDataBase.data[MyTeam.PlayerIDs[index]];
            if (MenuStMachine.IsState(editPlayerAttributesState) || MenuStMachine.IsState(editPlayerColorsState)) {
                LoadModel(ref bundles, currentPlayerData.PlayerPrefab, MyTeam, CurrentPlayer, isNext);
            }
            else {
                IsNextPendient = true;
                pendientLoad = index;
                UpdateData(CurrentPlayer);
            }
        }
    }
    /// <summary>
    /// -1 means no deferred load. Otherwise it holds the slot whose model LoadPendient should load.
    /// </summary>
    public int pendientLoad = -1;
    public bool IsNextPendient = false;
    void LoadPendient() {
        if (pendientLoad != -1) {
            PlayerDataJSON currentPlayerData = SetupFiles.PlayersDataBase.data[MyTeam.PlayerIDs[pendientLoad]];
            LoadModel(ref bundles, currentPlayerData.PlayerPrefab, MyTeam, PlayersDataBase[currentPlayerData.FirstName], IsNextPendient);
            pendientLoad = -1;
        }
    }
    /// <summary>
    /// Handles for the bundle, asset and grow stages. Each is cleared at the end of its own
    /// coroutine, and a non-null handle blocks OnNext and OnPrev in the model views.
    /// </summary>
    ManagedCoroutine LBundle;
    ManagedCoroutine LModel;
    ManagedCoroutine ToBig;
    protected override void Update() {
        base.Update();
    }
}
