/*
 * Base class for timed training levels. On Start it spawns "Shamek" as an AI-controlled child of
 * this object. The first camera message opens the Instructions screen and fills it with localized
 * text, and closing the instructions hands control to the user once. Training time grows each
 * frame only after that hand-over, and it decides the stars and the points saved on success. The
 * static loaders build a player from a prefab plus data, add story-mode bonuses for "Shamek", and
 * change the team shirt colours only while equipment is generated.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

[RequireComponent(typeof(MessageBox))]
public abstract class BaseTrainingGame : BaseGame
{

    public AudioClip OkSound;
    public AudioClip FailSound;

    public AudioSource Source;

    public HumanPlayer player;

    public ScreenManager mgr;

    public string LevelInstructions;

    public float timeInTrainning;

    public Color playerColor = new Color(255f, 165f, 0f, 255f);

    public bool overrideShirt;

    protected override void Start()
    {
        Source = GetComponent<AudioSource>();
        base.Start();
        // Makes the fade material fully transparent black, so the scene is visible from the start.
        fademgr.SetMaterialColor(new Color(0, 0, 0, 0));
        // Passes id -1 because this player is not tied to a team slot.
        player = LoadPlayerString(-1, ref bundles, "Shamek", overrideShirt, playerColor);
        player.transform.parent = transform;
        player.transform.position = Vector3.zero;
        player.transform.rotation = Quaternion.Euler(0, 180, 0);
        // The player stays under AI control until OnStartGame gives it to the user.
        player.SetControl(HumanPlayer.CONTROL_TYPE.IA);
    }

    protected virtual void ResetGame()
    {
        timeInTrainning = 0;
    }

    protected virtual string GetInstructions()
    {
        return localization.GetLocalizatedKey(LevelInstructions);
    }

    /// <summary>
    /// Set once when the instructions close; it blocks a second OnStartGame and lets Update start
    /// counting time.
    /// </summary>
    private bool gamestarted = false;
    public override void OnReceiveSMS(MessageBox mail, object sms)
    {
        if (sms is CameraMgrSMS)
        {
            // The manager is looked up and subscribed to only on the first camera message, so
            // later camera messages never add duplicate handlers.
            if (!mgr)
            {
                mgr = FindObjectOfType<ScreenManager>();
                mgr.LoadScreen("Instructions");
                // This handler removes itself after the first Instructions screen, while the
                // Forever handler stays until OnDestroy.
                mgr.OnLoadScreen += new ScreenManager.ScreenMgrDelegate(Mgr_OnLoadScreen);
                mgr.OnLoadScreen += new ScreenManager.ScreenMgrDelegate(Mgr_OnLoadScreenForever);
            }
        }
        else if (sms is CloseInstructions && !gamestarted)
        {
            OnStartGame();
            gamestarted = true;
        }
        base.OnReceiveSMS(mail, sms);
    }

    void Mgr_OnLoadScreenForever(ScreenManager mgr, UIScreen screen)
    {
    }

    void Mgr_OnLoadScreen(ScreenManager mgr, UIScreen screen)
    {
        if (screen is Instructions)
        {
            (screen as Instructions).SetInstructions(GetInstructions());
            // Unsubscribing here means the text is set only once, for the first Instructions
            // screen loaded.
            mgr.OnLoadScreen -= Mgr_OnLoadScreen;
        }
    }

    public virtual void OnStartGame()
    {
        player.SetControl(HumanPlayer.CONTROL_TYPE.USER);
        UIController.Show(true);
        ActivateGamePad(GamePadActivated);
        ActivateInput(true);
    }


    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (mgr != null)
        {
            // Removing a handler that is no longer subscribed does nothing, so this is harmless
            // after Mgr_OnLoadScreen has removed itself.
            mgr.OnLoadScreen -= new ScreenManager.ScreenMgrDelegate(Mgr_OnLoadScreen);
            mgr.OnLoadScreen -= new ScreenManager.ScreenMgrDelegate(Mgr_OnLoadScreenForever);
        }
    }

    /// <summary>
    /// The name must match a FirstName in the players database; the search stops at the first
    /// match. The prefab's BasePlayer must also be an IAPlayer, because the stat setters are called
    /// on that cast.
    /// </summary>
    public static HumanPlayer LoadPlayerString(int id, ref List<AssetBundle> bundles, string name, bool overrideShirt = false, Color32? color = null)
    {
        var MyTeam = StoryModeData.Singleton.MyTeam;
        List<PlayerDataJSON> list = SetupFiles.PlayersDataBase.data;

        int index = 0;
        foreach (PlayerDataJSON player in list)
        {
            if (player.FirstName == name)
                break;
            index++;
        }

        PlayerDataJSON p = list[index];
        string path = "Prefabs/Player";

        var PlayerAsset = Resources.Load(path) as GameObject;

        if (PlayerAsset != null)
        {
            GameObject tempPlayer = GameObject.Instantiate(PlayerAsset);
            BasePlayer player = tempPlayer.GetComponent<BasePlayer>();
            HumanPlayer humanPlayer = player as HumanFieldPlayer;
            IAPlayer iaPlayer = player as IAPlayer;
            iaPlayer.IAIndexForUpdate = -1;

            player.Category = p.Category;
            float fury = p.Fury;
            float control = p.Control;
            float performance = p.Performance;
            float pass = p.PassPrecision;
            float shoot = p.ShootPrecision;
            float velocity = p.Velocity;
            float shootPotency = p.ShootPotency;

            // Story-mode bonuses are added on top of the base stats, so a base Fury of 60 with a
            // bonus of 5 gives 65.
            if (p.FirstName == "Shamek")
            {
                fury += StoryModeData.Singleton.ShamekData.Fury;
                control += StoryModeData.Singleton.ShamekData.Control;
                performance += StoryModeData.Singleton.ShamekData.Performance;
                pass += StoryModeData.Singleton.ShamekData.PassPrecision;
                shoot += StoryModeData.Singleton.ShamekData.ShootPrecision;
                velocity += StoryModeData.Singleton.ShamekData.Velocity;
                shootPotency += StoryModeData.Singleton.ShamekData.ShootPotency;
            }

            // The character is loaded before the stats are applied, and the stat setters run on
            // the loaded player.
            player.LoadCharacter(ref bundles, p, id);

            iaPlayer.SetupFury(fury);
            iaPlayer.SetupControl(control);
            iaPlayer.SetupPerformance(performance);
            iaPlayer.SetupPassPrecision(pass);
            iaPlayer.SetupShootPrecision(shoot);
            iaPlayer.SetupVelocity(velocity);
            iaPlayer.SetupShootPotency(shootPotency);

            SkinnedMeshRenderer smr = tempPlayer.GetComponentInChildren<SkinnedMeshRenderer>();

            // The shared team colours are saved here and restored after equipment is generated, so
            // the override affects only this player's outfit.
            Color32 savedColor = MyTeam.ShirtColor1;
            Color32 savedColor2 = MyTeam.ShirtGKColor1;

            if (overrideShirt)
            {
                // If no colour is given, the shirt falls back to black.
                MyTeam.ShirtColor1 = color.HasValue ? color.Value : (Color32)Color.black;
                MyTeam.ShirtGKColor1 = color.HasValue ? color.Value : (Color32)Color.black;
            }

            TeamUtils.GenerateTeamEquipation(smr, MyTeam, p, ref bundles);
            MyTeam.ShirtColor1 = savedColor;
            MyTeam.ShirtGKColor1 = savedColor2;
            tempPlayer.name = p.FirstName;

            TextMesh[] texts = player.GetComponentsInChildren<TextMesh>();
            foreach (var text in texts)
            {
                // Every TextMesh under the player shows the player's first name.
                text.text = tempPlayer.name;
            }

            // The health indicator uses the database Performance without the story-mode bonus.
            iaPlayer.SetHealthIndicator(p.Performance);
            return humanPlayer;
        }
        return null;
    }

    public void PlayOkSound()
    {
        if (Source != null)
        {
            // The clip is changed only when it differs, and Play is called only when nothing is
            // playing, so repeated calls do not restart a sound already in progress.
            if (Source.clip != OkSound)
            {
                Source.clip = OkSound;
            }
            if (!Source.isPlaying)
            {
                Source.Play();
            }
        }
    }
    public void PlayFailSound()
    {
        if (Source != null)
        {
            if (Source.clip != FailSound)
            {
                Source.clip = FailSound;
            }
            if (!Source.isPlaying)
            {
                Source.Play();
            }
        }
    }

    /// <summary>
    /// It builds a name-to-data map from the story-mode player list, and its Add fails if two
    /// entries share a FirstName.
    /// </summary>
    public static HumanPlayer LoadTeamPlayer(ref List<AssetBundle> bundles,
        int index,
        bool IsIA,
        bool forcePlayer = false, bool overrideShirt = false, Color32? color = null)
    {
        var MyTeam = StoryModeData.Singleton.MyTeam;

        PlayerDataBase DataBase = StoryModeData.Singleton.myPlayers;
        Dictionary<string, PlayerDataJSON> playersByName = new Dictionary<string, PlayerDataJSON>();
        foreach (PlayerDataJSON p in DataBase.data)
        {
            playersByName.Add(p.FirstName, p);
        }
        string name = string.Empty;

        // If this slot holds Shamek's player index, the first unblocked player who is not already
        // on the team is used instead. That player's data comes from the global database and is
        // added to the map if it is missing.
        if (MyTeam.PlayerIDs[index] == StoryModeData.Singleton.ShamekData.PlayerIndex)
        {
            bool foundIt = false;
            foreach (int idx in StoryModeData.Singleton.UnblockedPlayers)
            {
                string n = SetupFiles.PlayersDataBase.data[idx].FirstName;
                if (!MyTeam.PlayerIDs.Contains(idx))
                {
                    name = n;
                    foundIt = true;
                }
                if (foundIt)
                {
                    foreach (PlayerDataJSON dat in SetupFiles.PlayersDataBase.data)
                    {
                        if (name == dat.FirstName)
                        {
                            if (!playersByName.ContainsKey(name))
                            {
                                playersByName.Add(name, dat);
                            }
                            foundIt = true;
                            break;
                        }
                    }
                    break;
                }
            }
        }
        else
        {
            // In any other case the slot's player ID indexes the global database, and the
            // resulting name must also be a key in the story-mode map.
            name = SetupFiles.PlayersDataBase.data[MyTeam.PlayerIDs[index]].FirstName;
        }

        PlayerDataJSON localData = playersByName[name];

        string pathG = IsIA ? "Prefabs/IAGoalKeeper" : "Prefabs/PlayerGoalKeeper";
        string pathI = IsIA ? "Prefabs/IA" : "Prefabs/Player";
        // Slot 0 gets a goalkeeper prefab unless forcePlayer is set. For example, index 0 with
        // IsIA false loads "Prefabs/PlayerGoalKeeper", or "Prefabs/Player" if forced.
        string path = index == 0 ? pathG : pathI;

        if (forcePlayer)
        {
            path = pathI;
        }
        var PlayerAsset = Resources.Load(path) as GameObject;

        if (PlayerAsset != null)
        {
            GameObject tempPlayer = GameObject.Instantiate(PlayerAsset);
            BasePlayer player = tempPlayer.GetComponent<BasePlayer>();
            HumanPlayer humanPlayer = player as HumanPlayer;
            IAPlayer iaPlayer = player as IAPlayer;
            iaPlayer.IAIndexForUpdate = -1;

            player.Category = localData.Category;
            float fury = localData.Fury;
            float control = localData.Control;
            float performance = localData.Performance;
            float pass = localData.PassPrecision;
            float shoot = localData.ShootPrecision;
            float velocity = localData.Velocity;
            float shootPotency = localData.ShootPotency;

            if (localData.FirstName == "Shamek")
            {
                fury += StoryModeData.Singleton.ShamekData.Fury;
                control += StoryModeData.Singleton.ShamekData.Control;
                performance += StoryModeData.Singleton.ShamekData.Performance;
                pass += StoryModeData.Singleton.ShamekData.PassPrecision;
                shoot += StoryModeData.Singleton.ShamekData.ShootPrecision;
                velocity += StoryModeData.Singleton.ShamekData.Velocity;
                shootPotency += StoryModeData.Singleton.ShamekData.ShootPotency;
            }

            // The slot index is passed as the character id.
            player.LoadCharacter(ref bundles, localData, index);

            iaPlayer.SetupFury(fury);
            iaPlayer.SetupControl(control);
            iaPlayer.SetupPerformance(performance);
            iaPlayer.SetupPassPrecision(pass);
            iaPlayer.SetupShootPrecision(shoot);
            iaPlayer.SetupVelocity(velocity);
            iaPlayer.SetupShootPotency(shootPotency);

            SkinnedMeshRenderer smr = tempPlayer.GetComponentInChildren<SkinnedMeshRenderer>();
            Color32 savedColor = MyTeam.ShirtColor1;
            Color32 savedColor2 = MyTeam.ShirtGKColor1;
            // This saves, overrides and restores the shared team shirt colours just as
            // LoadPlayerString does.
            if (overrideShirt)
            {
                MyTeam.ShirtColor1 = color.HasValue ? color.Value : (Color32)Color.black;
                MyTeam.ShirtGKColor1 = color.HasValue ? color.Value : (Color32)Color.black;
            }

            TeamUtils.GenerateTeamEquipation(smr, MyTeam, localData, ref bundles);
            MyTeam.ShirtColor1 = savedColor;
            MyTeam.ShirtGKColor1 = savedColor2;
            tempPlayer.name = localData.FirstName;

            TextMesh[] texts = player.GetComponentsInChildren<TextMesh>();
            foreach (var text in texts)
            {
                text.text = tempPlayer.name;
            }

            iaPlayer.SetHealthIndicator(localData.Performance);
            return humanPlayer;
        }
        return null;
    }

    public virtual void Update()
    {
        if (gamestarted)
            timeInTrainning += Time.deltaTime;
    }

    public override int EvaluateStars()
    {
        // Stars are worked out from the elapsed training time and the last played level's entry in
        // the levels database.
        return StarsMgr.LowerFunction(timeInTrainning, StoryModeData.Singleton.LastPlayedLevel, SetupFiles.LevelsDataBase);
    }

    public override void OnFinishGame(bool acomplish, string sms)
    {
        if (acomplish)
        {
            // Points are recorded only for a completed training, before the base class finishes
            // the game.
            StarsMgr.ManagePointsPerTraining(StoryModeData.Singleton.LastPlayedLevel, timeInTrainning);
        }
        base.OnFinishGame(acomplish, sms);
    }
}
