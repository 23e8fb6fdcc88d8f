/*
 * Decides when the computer team uses a power-up and which one. Start scales the team's per-match
 * power-up count by match length and registers an evaluation function for each power-up the team
 * has. It then arms the first power-up either at once or after one interval. Update starts the
 * Evaluate coroutine while a power-up is armed, no evaluation is running and the game is not in
 * penalty or finish state. Evaluate runs each registered function, one per frame, and uses the
 * highest-weighted power-up on the player that function recorded. NextPowerUp then arms the next
 * one after a delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//--------------------------------------------------
// Power ups manager for the computer team
//--------------------------------------------------
public class IAPowerUpsMgr : MonoBehaviour {

    public Team MyTeam;
    private GameSetup Setup;

    /// <summary>
    /// Set by Next and cleared once a power-up is used; Update evaluates only while it is true.
    /// </summary>
    protected bool HasPowerUpAvaible;
    /// <summary>
    /// Keeps Update from starting a second Evaluate coroutine while one is running.
    /// </summary>
    protected bool evaluatingWait;
    public int MaxPowerUps = 3; // 3 powerUps max each match
    /// <summary>
    /// Replaced in Start by the scaled count. NextPowerUp divides the game time by it to space
    /// power-ups out.
    /// </summary>
    protected float PowerUpsInMatch = 20; // It's dinamyc depending on the match duration and PowerUps count by team

    //-------------------------------------------------
    // Dictionary with the PowerUp evaluate functions
    public delegate int EvaluateFunction();
    /// <summary>
    /// Pairs an evaluation function with its chosen player. Each function sets referencePlayer
    /// before it can return a positive weight, and Evaluate passes that player to UsePowerUp.
    /// </summary>
    public class Data {
        public EvaluateFunction function;
        public BasePlayer referencePlayer;
        public Data(EvaluateFunction function, BasePlayer referencePlayer) {
            this.function = function;
            this.referencePlayer = referencePlayer;

        }
    }


    /// <summary>
    /// Keys are power-up names, and Evaluate also resolves the winning key as a type name with
    /// System.Type.GetType.
    /// </summary>
    private Dictionary<string, Data> PowerUpsFunctions = new Dictionary<string, Data>();


    //-------------------------------------------------
    // PowerUp evaluate functions
    private int Evaluate_Freezer_PowerUp() {

        BasePlayer freezePlayer = MyTeam.PlayersPerDistanceToBall[0];

        // Fires only when all of these hold: the team lacks possession, and the nearest enemy is
        // the opposing controller at a distance strictly between 2 and 3. Our player must be in no
        // special state and moving above 0.3. The enemy must be over 10 percent faster and have
        // Performance above 0.4. Example: own speed 1.0 needs enemy speed above 1.1.
        EnemyData en = freezePlayer.EnemiesByDistance[0];

        //If computer is going to lose the ball freeze the enemy
        if(!MyTeam.HasPossesion && en.distance > 2 && en.distance < 3 && freezePlayer.BasePlayerStateMachine.IsState(null) && en.basePlayer == MyTeam.OpponentTeam.ControllingPlayer && freezePlayer.CurrentSpeed > 0.3f && freezePlayer.CurrentSpeed * 1.1f < en.basePlayer.CurrentSpeed && MyTeam.PlayersPerDistanceToBall[0].EnemiesByDistance[0].basePlayer.Performance > 0.4f) { 

            //not evaluate if the closest player is in the opponent goal area
            if (Mathf.Abs(en.basePlayer.transform.position.z) > 3f && Mathf.Abs(en.basePlayer.transform.position.x) < 7f && Mathf.Abs(en.basePlayer.transform.position.z) < 17) {

                // Reached only when the enemy's |z| lies between 3 and 17 and its |x| is below 7.
                PowerUpsFunctions["Freezer_PowerUp"].referencePlayer = MyTeam.PlayersPerDistanceToBall[0];
                return 1;
            }      
        }

        return 0;

    }

    private int Evaluate_IndividualSpeed_PowerUp() {

        //If there is a fast attack with has more than one/two enemies nearby
        if (MyTeam.ControllingPlayer != null && MyTeam.ControllingPlayer.EnemiesByDistance[0].distance < 5f && MyTeam.ControllingPlayer.EnemiesByDistance[1].distance < 5f && MyTeam.SupportingPlayer != null && MyTeam.SupportingPlayer.DistanceSQRToBall > 36f) {
            // Distances to the ball are squared here, so 36 means the supporting player is more
            // than 6 away, while both nearest enemies are within 5.
            PowerUpsFunctions["IndividualSpeed_PowerUp"].referencePlayer = MyTeam.ControllingPlayer;
            return 1;
        } 
        
        else {

            // Fallback for an opponent attack: our closest player is more than 5 from the ball (25
            // squared). The opposing controller must be under 20 along the goal's local z, with
            // both players in no special state.
            if (MyTeam.OpponentTeam.ControllingPlayer != null && MyTeam.PlayersPerDistanceToBall[0].DistanceSQRToBall > 25f ) {

                //If the enemy controlling player is in the team goal area I choose the closest player of my team
                if (MyTeam.MyGoal.transform.InverseTransformPoint(MyTeam.OpponentTeam.ControllingPlayer.transform.position).z < 20f && MyTeam.OpponentTeam.ControllingPlayer.BasePlayerStateMachine.IsState(null) && MyTeam.PlayersPerDistanceToBall[0].BasePlayerStateMachine.IsState(null)) {
                    PowerUpsFunctions["IndividualSpeed_PowerUp"].referencePlayer = MyTeam.PlayersPerDistanceToBall[0];
                    return 1;
                } 
            }
        }

        return 0;
    }

    private int Evaluate_KinesisBall_PowerUp() {

        // The controller becomes the reference player even when the weight below ends at zero.
        if (!MyTeam.HasPossesion || MyTeam.ControllingPlayer == null)
            return 0;


        PowerUpsFunctions["KinesisBall_PowerUp"].referencePlayer = MyTeam.ControllingPlayer;

        int weight = 0;

        // Measured along z only, ignoring sideways offset.
        float distControllingPlayerToEnemyGoal = Mathf.Abs(MyTeam.ControllingPlayer.transform.position.z - MyTeam.OpponentTeam.MyGoal.transform.position.z);

        // Direct cast, so a controller that is not an IAPlayer throws here.
        IAPlayer contrPlayer = (IAPlayer)MyTeam.ControllingPlayer;

        //If Computer has possesion and it's in the right area to shoot and it's drbbling
        if(MyTeam.ControllingPlayer != null && MyTeam.ControllingPlayer.BasePlayerStateMachine.IsState(null) && distControllingPlayerToEnemyGoal > 8 && distControllingPlayerToEnemyGoal < 18 && contrPlayer != null && contrPlayer.IA_ST_Machine.IsState(contrPlayer.DribblingState) && ((DribblingState)contrPlayer.DribblingState).TestShoot(contrPlayer, true) && MyTeam.ControllingPlayer.EnemiesByDistance[0].distance > 4) {
            // Weight 1 needs a dribbling controller with z distance strictly between 8 and 18,
            // TestShoot approving and the nearest enemy beyond 4. Being behind on goals raises it
            // to 2.
            weight++;
            if(MyTeam.GoalsScored < MyTeam.OpponentTeam.GoalsScored)
                weight++;
        }

        return weight;
    }


    private int Evaluate_ProtectorShield_PowerUp() {

        // Only evaluated without possession; the team's closest player to the ball is the
        // reference.
        if (MyTeam.HasPossesion)
            return 0;

        PowerUpsFunctions["ProtectorShield_PowerUp"].referencePlayer = MyTeam.PlayersPerDistanceToBall[0];

        int weight = 0;

        //If none of the two teams has possesion and the ball is ahead of the goalkeper
        if (!MyTeam.HasPossesion && MyTeam.Field.Ball.LastOwner != null && MyTeam.Field.Ball.BallSTMachine.GetCurrentState() == MyTeam.Field.Ball.FreeState) {
            // Both positions are taken in the goal's local space, so the x and z checks below
            // follow the goal's own axes.
            Vector3 localBallPos = MyTeam.MyGoal.transform.InverseTransformPoint(MyTeam.Field.Ball.transform.position);
            Vector3 localGoalkeperPos = MyTeam.MyGoal.transform.InverseTransformPoint(MyTeam.GoalKeeper.transform.position);
            //If the ball is on the goal area
            if (localBallPos.x < 3 && localBallPos.x > -3 && localBallPos.z > 0) {
                //If the ball is ahead the goalkeper or in the first two meters
                if(localBallPos.z < localGoalkeperPos.z || localBallPos.z < 0.5f) {
                    // A free ball within 3 of the goal's local x centre, with positive z, scores
                    // 5. It must also be closer than the goalkeeper in z or under 0.5. A
                    // SUPER_SHOOT ball gets 4. Only Relentless and UnFreezer, at 100, score
                    // higher.
                    weight = 5;
                    if (MyTeam.Field.Ball.mode == FieldBall.MODE.SUPER_SHOOT) {
                        weight--;
                    }

                }
            }
        }

        return weight;
    }



    private int Evaluate_Relentless_PowerUp() {

        IAFieldPlayer ControllingPlayer = MyTeam.ControllingPlayer as IAFieldPlayer;

        //If there is a fast attack with an enemies very close
        if (MyTeam.ControllingPlayer != null && ControllingPlayer.IA_ST_Machine.IsState(ControllingPlayer.DribblingState) && MyTeam.ControllingPlayer.EnemiesByDistance[0].distance < 5f && MyTeam.ControllingPlayer.EnemiesByDistance[1].distance < 5f && MyTeam.SupportingPlayer != null && MyTeam.SupportingPlayer.DistanceSQRToBall > 36f) {

            //Evaluates a attack going to the enemy goal
            Vector3 toControPlayer = MyTeam.ControllingPlayer.transform.position - MyTeam.MyGoal.transform.position;
            toControPlayer.y = 0;
            // Squared horizontal distance from our own goal; 100 and 900 bound it between 10 and
            // 30.
            float distToControPlayer = toControPlayer.sqrMagnitude;
            //If has space to go  and the enemy speed is faster than player speed
            if(distToControPlayer > 100f && distToControPlayer < 900f &&  MyTeam.ControllingPlayer.EnemiesByDistance[0].distance < 2f && MyTeam.ControllingPlayer.CurrentSpeed < MyTeam.ControllingPlayer.EnemiesByDistance[0].basePlayer.CurrentSpeed) {
                PowerUpsFunctions["Relentless_PowerUp"].referencePlayer = MyTeam.ControllingPlayer;
                // Weight 100 when the nearest enemy is within 2 and faster than the controller.
                return 100;
            }
        }

        return 0;
    }

    private int Evaluate_SoulHealer_PowerUp() {

        // Weight 2 when our moving controller's Performance is below 0.3.
        if (MyTeam.HasPossesion && MyTeam.ControllingPlayer != null && MyTeam.ControllingPlayer.CurrentSpeed > 0.1f && MyTeam.ControllingPlayer.Performance < 0.3f) {
            PowerUpsFunctions["SoulHealer_PowerUp"].referencePlayer = MyTeam.ControllingPlayer;
            return 2;
        }

        return 0;
    }

    private int Evaluate_SoulReaver_PowerUp() {

        int weight = 0;
        bool hasLowerSpeed = false;
        // Checks the closest player's two nearest enemies. Any faster enemy sets hasLowerSpeed,
        // and each within 2 with Performance above 0.4 adds one to weight.
        for(int i = 0; i < 2; i++) {

            EnemyData e = MyTeam.PlayersPerDistanceToBall[0].EnemiesByDistance[i];

            if (MyTeam.PlayersPerDistanceToBall[0].CurrentSpeed < e.basePlayer.CurrentSpeed)
                hasLowerSpeed = true;

            //there is any enemy close
            if (e.distance < 2 && e.basePlayer.Performance > 0.4f) {
                weight++;
            }
        }

        //there is at least two enemies close and with high performance
        if (hasLowerSpeed && weight >= 2) {
            // Both enemies must count (weight 2), and at least one must be faster.
            PowerUpsFunctions["SoulReaver_PowerUp"].referencePlayer = MyTeam.PlayersPerDistanceToBall[0];
            return 1;
        }

        return 0;
    }

    private int Evaluate_TeamSpeed_PowerUp() {

        //If there is a fast attack with has more than one/two enemies nearby
        if (MyTeam.ControllingPlayer != null && MyTeam.ControllingPlayer.EnemiesByDistance[0].distance < 5f && MyTeam.ControllingPlayer.EnemiesByDistance[1].distance < 5f && MyTeam.SupportingPlayer != null && MyTeam.SupportingPlayer.DistanceSQRToBall > 36f) {
            // Same conditions and reference players as Evaluate_IndividualSpeed_PowerUp.
            PowerUpsFunctions["TeamSpeed_PowerUp"].referencePlayer = MyTeam.ControllingPlayer;
            return 1;
        } 
        
        else {

            //If the enemy controlling player is in the team goal area I choose the closest player of my team
            if (MyTeam.OpponentTeam.ControllingPlayer != null && MyTeam.PlayersPerDistanceToBall[0].DistanceSQRToBall > 25f) {
                if (MyTeam.MyGoal.transform.InverseTransformPoint(MyTeam.OpponentTeam.ControllingPlayer.transform.position).z < 20f && MyTeam.OpponentTeam.ControllingPlayer.BasePlayerStateMachine.IsState(null) && MyTeam.PlayersPerDistanceToBall[0].BasePlayerStateMachine.IsState(null)) {
                    PowerUpsFunctions["TeamSpeed_PowerUp"].referencePlayer = MyTeam.PlayersPerDistanceToBall[0];
                    return 1;
                }
            }
        }

        return 0;
    }

    private int Evaluate_UnFreezer_PowerUp() {

        // A speed multiplier of exactly 0 counts as frozen, and weight 100 ties only with
        // Relentless.
        if (MyTeam.PlayersPerDistanceToBall[0] != null && MyTeam.PlayersPerDistanceToBall[0].SpeedMultiplicator == 0) {
            PowerUpsFunctions["UnFreezer_PowerUp"].referencePlayer = MyTeam.PlayersPerDistanceToBall[0];
            return 100;
        }

        return 0;
    }
    //-------------------------------------------------
    // MonoBehaviour functions. Awake, Start, Update...

    private void Awake() {
        Setup = FindObjectOfType<GameSetup>();
        HasPowerUpAvaible = false;
    }
    
    // Use this for initialization
    void Start () {

        // Scales the count by match minutes over 5. Example: 3 per match in a 10-minute match
        // gives 6.
        float powerUpsInMatch = MyTeam.TeamData.NumPowerUpsPerMatch;
        if(MyTeam != null && MyTeam.Field != null) {
            powerUpsInMatch = (MyTeam.Field.MatchTimeInMinuts * powerUpsInMatch) / 5;
        }
            
        PowerUpsInMatch = powerUpsInMatch;


        //------------------------------------------------------
        // Creation of PowerUp Functions
        if (MyTeam.TeamData.AvaiblePowerUps.Contains("Freezer_PowerUp")) {
            PowerUpsFunctions.Add("Freezer_PowerUp", new Data(Evaluate_Freezer_PowerUp, null));            
        }

        if (MyTeam.TeamData.AvaiblePowerUps.Contains("IndividualSpeed_PowerUp")) {
            PowerUpsFunctions.Add("IndividualSpeed_PowerUp", new Data(Evaluate_IndividualSpeed_PowerUp, null));            
        }

        if (MyTeam.TeamData.AvaiblePowerUps.Contains("KinesisBall_PowerUp")) {
            PowerUpsFunctions.Add("KinesisBall_PowerUp", new Data(Evaluate_KinesisBall_PowerUp, null));            
        }

        if (MyTeam.TeamData.AvaiblePowerUps.Contains("ProtectorShield_PowerUp")) {
            PowerUpsFunctions.Add("ProtectorShield_PowerUp", new Data(Evaluate_ProtectorShield_PowerUp, null));
        }

        if (MyTeam.TeamData.AvaiblePowerUps.Contains("Relentless_PowerUp")) {
            PowerUpsFunctions.Add("Relentless_PowerUp", new Data(Evaluate_Relentless_PowerUp, null));
        }

        if (MyTeam.TeamData.AvaiblePowerUps.Contains("SoulHealer_PowerUp")) {
            PowerUpsFunctions.Add("SoulHealer_PowerUp", new Data(Evaluate_SoulHealer_PowerUp, null));
        }

        if (MyTeam.TeamData.AvaiblePowerUps.Contains("SoulReaver_PowerUp")) {
            PowerUpsFunctions.Add("SoulReaver_PowerUp", new Data(Evaluate_SoulReaver_PowerUp, null));
        }

        if (MyTeam.TeamData.AvaiblePowerUps.Contains("TeamSpeed_PowerUp")) {
            PowerUpsFunctions.Add("TeamSpeed_PowerUp", new Data(Evaluate_TeamSpeed_PowerUp, null));
        }

        if (MyTeam.TeamData.AvaiblePowerUps.Contains("UnFreezer_PowerUp")) {
            PowerUpsFunctions.Add("UnFreezer_PowerUp", new Data(Evaluate_UnFreezer_PowerUp, null));
        }
        //---------------------------------------------------------
   
        if (Random.Range(0f, 1f) > 0.5f)
            NextPowerUp();
        else 
            Next();
    }

    private void Update() {

        // With no power-ups left for the match the component turns itself off, though the rest of
        // this Update still runs.
        if (PowerUpsInMatch == 0)
            this.enabled = false;

        if (HasPowerUpAvaible && !MyTeam.Field.GameStateMachine.IsState(MyTeam.Field.penaltyState) && !MyTeam.Field.GameStateMachine.IsState(MyTeam.Field.finishMatchState) && !evaluatingWait) {           
            evaluatingWait = true;
            StartCoroutine(Evaluate());
        }

    }
    //-------------------------------------------------

    private void NextPowerUp() {
        // The delay is game time in seconds divided by the count. Example: 10 minutes and 5
        // power-ups gives 120 s. A non-positive count skips it and also avoids dividing by zero.
        if(PowerUpsInMatch > 0)
        Invoke("Next", (Setup.data.MatchInfo.GameTime * 60)/PowerUpsInMatch);
    }

    private void Next() {
        HasPowerUpAvaible = true;
    }

    //-------------------------------------------------
    IEnumerator Evaluate() {

        //Wait until the game owned by mi team
        while (MyTeam == null || !MyTeam.Field.GameOn) {
            yield return null;

        }

        int maxWeight = 0;
        string BestPowerUp = null;

        foreach(string PowerUpStr in PowerUpsFunctions.Keys) {
            int weight = PowerUpsFunctions[PowerUpStr].function();
            // Only a strictly greater weight replaces the choice, so on a tie the key enumerated
            // first wins.
            if(weight > maxWeight) {
                maxWeight = weight;
                BestPowerUp = PowerUpStr;
            }
            
            // Spreads the evaluations over frames, one function per frame.
            yield return new WaitForEndOfFrame();
        }

        // If nothing scores above 0, the power-up stays armed and Update tries again on a later
        // frame.
        if(maxWeight > 0 && BestPowerUp != null) {
            // The winning key is resolved as a type name and sent to UsePowerUp with the recorded
            // player.
            System.Type pType = System.Type.GetType(BestPowerUp);
            MyTeam.PowerUpMgr.UsePowerUp(PowerUpsFunctions[BestPowerUp].referencePlayer, pType, null);
            HasPowerUpAvaible = false;
            NextPowerUp();
        }

        // Cleared in both outcomes so Update can start the next evaluation.
        evaluatingWait = false;
    }
}
