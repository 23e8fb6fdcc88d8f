/*
 * Drives the human-controlled outfield player by turning pad input and button presses into moves,
 * shots, slides, passes, power-ups and control switches. OnMove redirects the stick during penalty
 * and kick-off states. The button handlers then choose a local call or the matching NetPlayer
 * command. The switch-target searches (GetChangePlayer, GetNewChangePlayer and the Find helpers)
 * read the team's player lists and visibility flags to pick which teammate takes the user's
 * control. The static PreferenceToInfrontOfBall flag is shared by every instance, so one player's
 * switch changes what the next switch prefers.
 */
using System;
using UnityEngine;

public class HumanFieldPlayer : IAFieldPlayer
{
    #region Static Variables

    /// <summary>
    /// Static, so every human field player reads and flips the same value; GetChangePlayer toggles
    /// it on each call so consecutive switches alternate between the in-front-of-ball pick and the
    /// nearest-to-ball pick.
    /// </summary>
    public static bool PreferenceToInfrontOfBall = false;
    #endregion

    public BasePlayer toPassPlayer;

    bool MoreNear;

    /// <summary>
    /// Activa al humano
    /// </summary>
    public override void Awake()
    {
        base.Awake();

        IsIA = false;
    }

    protected override void OnMove(Vector3 PadAxis)
    {
        // With no team or a stupidTeam the special penalty and kick-off steering is skipped and
        // the base movement runs.
        if (!MyTeam || MyTeam.stupidTeam)
            base.OnMove(PadAxis);
        else if (BasePlayerStateMachine.IsState(PenaltyState) && !IsGoalKeeper)
        {
            // Rotates the stick a quarter turn in the ground plane, (x, z) becomes (z, -x); for
            // example a pad of (1, 0, 0) becomes (0, 0, -1).
            float x = PadAxis.z;
            PadAxis.z = -PadAxis.x;
            PadAxis.x = x;

            // When the rotated stick has a positive dot product with the opposing goal's forward
            // axis, its z is forced negative.
            bool cornering = Vector3.Dot(MyTeam.OpponentTeam.MyGoal.transform.forward, PadAxis) > 0;

            if (cornering)
                PadAxis.z = -Mathf.Abs(PadAxis.z);

            // Only the physics node snaps to the new heading; the visible transform eases toward
            // it at a rate of 10 × deltaTime per frame.
            PhysicGO.transform.rotation = Quaternion.LookRotation(PadAxis, Vector3.up);
            this.transform.rotation = Quaternion.Slerp(this.transform.rotation, PhysicGO.transform.rotation, 10 * Time.deltaTime);
        }
        else if (BasePlayerStateMachine.IsState(KickOffState))
        {
            // At kick-off, a stick pointing against the opposing goal's forward axis keeps its x,
            // while z is reduced to 0.0001 signed like the own goal's z position.
            bool cornering = Vector3.Dot(MyTeam.OpponentTeam.MyGoal.transform.forward, PadAxis) < 0;
            if (cornering)
             PadAxis.z = Mathf.Sign(MyTeam.MyGoal.transform.position.z) * 0.0001f;

            PhysicGO.transform.rotation = Quaternion.LookRotation(PadAxis, Vector3.up);
            this.transform.rotation = Quaternion.Slerp(this.transform.rotation, PhysicGO.transform.rotation, 10 * Time.deltaTime);
        }
        else
        {
            base.OnMove(PadAxis);
        }
    }

    public override void OnReceiveSMS(MessageBox mail, object sms)
    {
        base.OnReceiveSMS(mail, sms);

    }

    /// <summary>
    /// Picks which teammate should take control while the ball is not held by this team. Without
    /// ball or team, or for a stupidTeam, it falls back to an index search, trying visible players
    /// first and then any.
    /// </summary>
    public HumanPlayer GetNewChangePlayer()
    {
        HumanPlayer playerChaged = null;
        if (Ball == null || MyTeam == null || MyTeam.stupidTeam)
        {
            playerChaged = FindHumanPLayerPerIndex(true);
            if (playerChaged != null)
                return playerChaged;
            playerChaged = FindHumanPLayerPerIndex(false);
            return playerChaged;
        }


        float MinValue = float.MaxValue;
        // Only AI-controlled, non-goalkeeper teammates are scored; the lowest score wins and stays
        // null if none qualify.
        foreach(BasePlayer iajoueur in MyTeam.Players)
        {
            HumanPlayer j = iajoueur as HumanPlayer;
            if (j.control == HumanPlayer.CONTROL_TYPE.IA && !(j is HumanGoalKeeper))
            {
                // Both positions are taken in the own goal's local space with height dropped, so
                // their magnitudes measure planar distance from that goal.
                Vector3 igball = MyTeam.MyGoal.transform.InverseTransformPoint(Ball.transform.position);
                igball.y = 0;
                Vector3 igpos = MyTeam.MyGoal.transform.InverseTransformPoint(j.transform.position);
                igpos.y = 0;
                //si esta detras del balon le damos menos pondercion
                float l = igpos.magnitude;
                float l2 = igball.magnitude;
                float SqrMagnitude = (igpos - igball).sqrMagnitude;
                // A candidate farther from the own goal than the ball has its squared distance
                // multiplied by ten; for example a squared gap of 4 scores 40 and loses to an
                // unpenalised candidate at 30.
                if (l > l2)
                    SqrMagnitude *= 10;
                if (SqrMagnitude < MinValue)
                {
                    MinValue = SqrMagnitude;
                    playerChaged = j;
                }
            }
        }
        return playerChaged;
    }

    /// <summary>
    /// Chooses the next teammate for a manual switch. With no ball it simply steps to the next
    /// roster index, wrapping from the last to index 0. Otherwise it weighs the nearest visible
    /// player against the team's closest player in front of the ball, and falls back through
    /// several looser searches if both fail.
    /// </summary>
    public HumanPlayer GetChangePlayer()
    {
        HumanPlayer playerChanged = null;

        if(Ball == null)
        {
            int index = MyTeam.Players.IndexOf(this);
            index++;
            if (index >= MyTeam.Players.Count)
                index -= MyTeam.Players.Count;
            playerChanged = MyTeam.Players[index] as HumanPlayer;
            return playerChanged;
        }

        HumanPlayer Near = FindPlayerNearToBall(true);
        // The in-front candidate is discarded when it is frozen or is this player.
        HumanPlayer infrontOfBall = (MyTeam.ClosestPlayerInFrontOfBall && !MyTeam.ClosestPlayerInFrontOfBall.IsFrozen && MyTeam.ClosestPlayerInFrontOfBall != this) ? MyTeam.ClosestPlayerInFrontOfBall as HumanPlayer : null;


        if (Ball != null && MyTeam != null && !MyTeam.HasPossesion)
        {
            // When the team lacks possession and the ball lies on the same side (sign of z) as the
            // own goal, the next choice is forced to prefer the player in front of the ball.
            if (Mathf.Sign(Ball.transform.position.z) == Mathf.Sign(MyTeam.MyGoal.transform.position.z))
            {
                PreferenceToInfrontOfBall = true;
            }
        }
        
        if (MyTeam != null)
        {

            if (PreferenceToInfrontOfBall)
            {
                if (infrontOfBall != null && infrontOfBall != this && infrontOfBall.IsVisible)
                {
                    playerChanged = infrontOfBall;
                }
                else if (Near != null && Near != this)
                {
                    playerChanged = Near;
                }
            }
            else
            {
                if (Near != null && Near != this)
                {
                    playerChanged = Near;
                }
                else if (infrontOfBall != null && infrontOfBall != this && infrontOfBall.IsVisible)
                {
                    playerChanged = infrontOfBall;
                }
            }

            // Flipped after every choice, so the following call prefers the other candidate unless
            // the defending rule above forces it again.
            PreferenceToInfrontOfBall = !PreferenceToInfrontOfBall;
        }

        //si aun sigue siendo nulo buscamos hasta que este un NPJ visible si no lo buscamos por prioridad
        if (playerChanged == null)
        {
            // Fallback order: the nearest visible teammate, then a visible teammate by index, then
            // the nearest non-frozen teammate regardless of visibility, then the in-front
            // candidate, then any non-goalkeeper by index.
            playerChanged = FindFirstPlayerVisible();
            if (playerChanged == null)
                playerChanged = FindHumanPLayerPerIndex(true);
            if (playerChanged == null)
            {
                playerChanged = FindPlayerNearToBall(false);
                if (playerChanged == null)
                {
                    playerChanged = infrontOfBall;
                }

                if (playerChanged == null)
                {
                    playerChanged = FindHumanPLayerPerIndex(false);
                }
            }
        }
        MyTeam.ChooseNear = !MyTeam.ChooseNear;

        return playerChanged;
    }

    /// <summary>
    /// Returns the visible non-goalkeeper teammate with the smallest planar squared distance to the
    /// ball, excluding this player; it returns null if no teammate qualifies.
    /// </summary>
    public HumanPlayer FindFirstPlayerVisible()
    {
        HumanPlayer jugador = null;


        HumanPlayer bestValue = null;
        float MinDist = float.MaxValue;
        for (int i = 0; i < MyTeam.Players.Count; i++)
        {
            HumanPlayer j = MyTeam.Players[i] as HumanPlayer;
            if (j != this && j.IsVisible && !(j is HumanGoalKeeper))
            {
                jugador = j;
                Vector3 pos = j.transform.position;
                Vector3 ballpos = j.Ball.transform.position;
                pos.y = 0;
                ballpos.y = 0;
                float distance = (pos - ballpos).sqrMagnitude;
                if (distance < MinDist)
                {
                    bestValue = j;
                    MinDist = distance;
                }
            }
        }
        return bestValue != null ? bestValue : jugador;
    }

    /// <summary>
    /// Returns the first non-goalkeeper teammate other than this player that the index walk
    /// reaches, starting from this player's own roster index. When includeVisibility is set, that
    /// teammate must also be visible. It returns null when none match.
    /// </summary>
    public HumanPlayer FindHumanPLayerPerIndex(bool includeVisibility)
    {

        int index = MyTeam.Players.IndexOf(this);
        for (int i = 0; i < MyTeam.Players.Count; i++)
        {
            index += i;
            if (index >= MyTeam.Players.Count)
                index -= MyTeam.Players.Count;
            HumanPlayer j;
            j = MyTeam.Players[index] as HumanPlayer;
            if (!(j is HumanGoalKeeper) && j != this)
            {
                if (includeVisibility)
                {
                    if (j.IsVisible)
                     return j;
                }
                else
                    return j;
            }
        }
        return null;
    }

    /// <summary>
    /// Walks the team's distance-to-ball ordering, skipping this player and frozen players. The
    /// first remaining entry is returned, or the first visible one when includeVisibility is set.
    /// </summary>
    public HumanPlayer FindPlayerNearToBall(bool includeVisibility)
    {
        for (int i = 0; i < MyTeam.PlayersPerDistanceToBall.Count; i++)
        {
            if (MyTeam.PlayersPerDistanceToBall[i] != this)
            {
                HumanPlayer j = MyTeam.PlayersPerDistanceToBall[i] as HumanPlayer;
                if (j.IsFrozen)
                    continue;
                if (includeVisibility)
                {
                    if (j != null && j.IsVisible)
                        return j;
                }
                else
                    return j;
            }
        }
        return null;
    }

    /// <summary>
    /// Unlike FindPlayerNearToBall, this search does not skip this player, so the current player
    /// can be returned if it is still the closest visible, non-frozen one.
    /// </summary>
    public HumanPlayer GetPlayerNearFromBallAndVisible()
    {
        for (int i = 0; i < MyTeam.PlayersPerDistanceToBall.Count; i++)
        {
            HumanPlayer j = MyTeam.PlayersPerDistanceToBall[i] as HumanPlayer;
            if (j.IsVisible && !j.IsFrozen)
                return j;
        }
        return null;
    }

    /// <summary>
    /// Widens the shared Vision cone in up to three tries to find a teammate to pass to. The angle
    /// grows each try by a third of the gap to 180 degrees; for example 60° gives tries at 60, 100
    /// and 140. The search looks along the movement direction, or forward when standing still.
    /// </summary>
    private BasePlayer GetBestPlayerToPass()
    {
        float prevVisionAngle = Vision.visionAngle;

        float CorrectionAngle = 180 - prevVisionAngle;
        CorrectionAngle /= 3;

        float temporalAngle = prevVisionAngle;
        BasePlayer futurePlayerToPass = null;
        for (int i = 0; i < 3; i++)
        {
            Vision.visionAngle = temporalAngle;
            futurePlayerToPass = Vision.FindNearestPlayerInFieldVision(this, movement.sqrMagnitude != 0 ? movement.normalized : transform.forward, Vision.SEARCH_TYPE.MY_TEAM, Vision.SEARCH_ALGORITM.LESS_ANGLE);

            if (futurePlayerToPass != null && futurePlayerToPass.transform != transform)
                break;
            temporalAngle += CorrectionAngle;
        }
        // Vision.visionAngle is shared state, so the original angle is restored before any other
        // search uses it.
        Vision.visionAngle = prevVisionAngle;

        if (futurePlayerToPass == null || futurePlayerToPass.transform == transform)
            futurePlayerToPass = this == MyTeam.PlayersPerDistanceToBall[0] ? MyTeam.PlayersPerDistanceToBall[1] : MyTeam.PlayersPerDistanceToBall[0];

        return futurePlayerToPass;
    }

    protected override bool OnAccumulateOrder(AccumulatedOrder order)
    {
        return true;
    }

    public override void OnPressButton0(float intensity)
    {
        // Toggles the static pass flag declared on IAFieldPlayer on every press, whether or not a
        // shot or slide follows.
        pass = !pass;

        if (CanShoot())
        {
            bool isPenaltyTime = MyTeam != null && MyTeam.Field != null && MyTeam.Field.GameStateMachine.IsState(MyTeam.Field.penaltyState);

            if (isPenaltyTime && NetPlayer)
                NetPlayer.CmdStartPenalty();

            // Outside penalties both multipliers stay 1; during a penalty the lift is raised by
            // 35% and the force cut by 15%.
            float penalti_extra_height = 1;
            float penalti_extra_force = 1;

            if (isPenaltyTime)
            {
                penalti_extra_height = 1.35f;
                penalti_extra_force = 0.85f;
            }

            // The lift starts at the ball collider's radius plus MaxYForce scaled by intensity,
            // and is then clamped to at least MinYForce.
            float ball_nozzle = (Ball.Collider as SphereCollider).radius + (MaxYForce * intensity) * penalti_extra_height;
            ball_nozzle = Mathf.Max(ball_nozzle, MinYForce);

            // force		
            float force = Mathf.Max(isPenaltyTime ? 10 : 14, intensity * GetFinalShootingForce() * penalti_extra_force);

            // During a penalty the stick direction is ignored and the shot goes along the player's
            // facing.
            Vector3 pdir = Vector3.zero;
            //si es penalti
            if (movement.sqrMagnitude != 0 && MyTeam != null && MyTeam.Field != null && !MyTeam.Field.GameStateMachine.IsState(MyTeam.Field.penaltyState))//no tenemos que tener en cuenta al portero para determinar la direccion hacia donde queremos tirar
                pdir = movement.normalized;
            else
                pdir = this.transform.forward;
            Vector3 AimAndForce = pdir * force + Vector3.up * ball_nozzle;
            // Each component is rounded to hundredths, so 3.14159 becomes 3.14, whether the vector
            // goes to CmdShoot or to the local Shoot.
            AimAndForce.x = Mathf.Round(AimAndForce.x*100f) / 100f;
            AimAndForce.y = Mathf.Round(AimAndForce.y * 100f) / 100f;
            AimAndForce.z = Mathf.Round(AimAndForce.z * 100f) / 100f;

            int superShootIndex = 0;
            SuperShootData superShootData = GetRandomSuperShoot(ref superShootIndex);
            if (IsNetPlayer())
                NetPlayer.CmdShoot(AimAndForce, MyTeam.NextIsSuperShoot, superShootIndex);
            else
                Shoot(AimAndForce, superShootIndex);
        }
        else if (CanSlide())
        {
            if (intensity < 0.6f)
                intensity = 0.6f;

            // The slide strength is 10 plus ForceToAttackToEnemies, aimed at the ball's predicted
            // planar position 0.1 s ahead.
            if (IsNetPlayer())
                NetPlayer.CmdSlide(10 + ForceToAttackToEnemies, Ball.GetPlanarFuturePosition(0.1f));
            else
                Slide(10 + ForceToAttackToEnemies, Ball.GetPlanarFuturePosition(0.1f));
        }

        base.OnPressButton0(intensity);
    }

    protected override void OnPressButton1(float intensity)
    {
        if (CanPass())
        {
            // force we will pass to a friend, pass to the nearest friend
            BasePlayer passToPlayer = GetBestPlayerToPass();
            if (passToPlayer)
            {
                bool kickOff = ControllingBall && BasePlayerStateMachine.IsState(KickOffState);

                if (kickOff)
                {
                    // A kick-off pass is ignored during its first 0.25 s in KickOffState.
                    if (KickOffState.timeInKickOff < 0.25f)
                        return;

                    if (rp != null)
                    {
                        if (NetPlayer != null && NetPlayer.field != null)
                        {
                            NetPlayer.field.SendPrepareToRecord();
                        }
                        else
                            rp.PrepareToRecordAgain();
                    }

                    CallToStartGameWhenNotHasReceiver();
                }

                // A squared distance above 200 (about 14.1 units) chooses a high pass; anything
                // closer is low.
                PassToTarget.PASS_TYPE passTypo = (passToPlayer.transform.position - transform.position).sqrMagnitude > 200f ? PassToTarget.PASS_TYPE.HIGH : PassToTarget.PASS_TYPE.LOW;

                if (IsNetPlayer())
                {
                    // At kick-off the pass targets the receiver's current position, otherwise the
                    // spot WhereIWillStay predicts from the press intensity.
                    NetPlayer.CmdPassTo(passToPlayer.NetWorkIdentity.netId, kickOff ? passToPlayer.transform.position : passToPlayer.WhereIWillStay(intensity, this), passTypo, false);
                }
                else
                    PassTo(passToPlayer, kickOff ? passToPlayer.transform.position : passToPlayer.WhereIWillStay(intensity, this), passTypo, false);
            }

        }
        else
            if (Ball == null || Ball.Owner == null || Ball.Owner.MyTeam != MyTeam)
        {

            if (MyTeam == null)
                return;

            // When passing is not possible and the ball is loose or held by the other team, this
            // button instead hands user control to the teammate GetNewChangePlayer picks.
            HumanPlayer changePlayer = GetNewChangePlayer();
            if (changePlayer != null)
                InterChangeControl(this, changePlayer);

        }
        base.OnPressButton1(intensity);
    }

    protected override void OnPressButton2(float intensity)
    {
        if (!CanDoMagic())
            return;

        // A power-up is only spent when no super shot is already queued; it gets the press
        // intensity while this player controls the ball, otherwise -1.
        if (!MyTeam.NextIsSuperShoot)
        {
            if (ControllingBall)
                UsePowerUp(intensity);
            else
                UsePowerUp(-1);
        }

        // Checked again after the power-up, so a power-up that queues a super shot fires it
        // through the shoot button on the same press.
        if (MyTeam.NextIsSuperShoot)
            OnPressButton0(intensity);
        base.OnPressButton2(intensity);
    }

    private void UsePowerUp(float intensity)
    {
        var powerUpMgr = MyTeam.PowerUpMgr;
        if (powerUpMgr != null && powerUpMgr.CanUseAPowerUp() && powerUpUIMgr != null && powerUpUIMgr.ICanUsePowerUps())
        {
            var powerUpT = powerUpUIMgr.UsePowerUp();
            if (powerUpT != null)
            {
                var powerUpName = powerUpT.name;
                // The power-up is resolved by looking up a type whose name matches the UI object's
                // name; the networked path sends only that name plus intensity.
                var powerUp = Type.GetType(powerUpName);
                powerUpUIMgr.mgr = MyTeam.PowerUpMgr;

                if (NetPlayer == null)
                    MyTeam.PowerUpMgr.UsePowerUp(this, powerUp, powerUpUIMgr.OnFinishToUsePowerUp);
                else
                    NetPlayer.CmdUsePowerUp(powerUpName, intensity);
            }
        }
    }

    protected override void OnRotatePhysiqueNode(Quaternion MovementRotation)
    {
        base.OnRotatePhysiqueNode(MovementRotation);
    }

    protected override void OnUserLostControl()
    {
        base.OnUserLostControl();
    }

    protected override void OnUserTakeControl()
    {
        base.OnUserTakeControl();
    }

    public override void Update()
    {
        // In a multiplayer match nothing runs, not even base.Update, until a ball exists.
        if (Ball == null && GameSetup.GameMode == GameSetup.GAME_MODE.MULTIPLAYER_MATCH)
            return;
        if (isANetNPJ)
        {
            
        }
        else
        if (VisibleObject && MyTeam && !MyTeam.stupidTeam && MyTeam.Field)
        {
            IsVisible = VisibleObject.isVisible;
            // A user-controlled player that leaves the camera's view, with its AI state machine
            // disabled, gives control to the nearest visible, non-frozen teammate.
            if (!IsVisible && CanChangeOfPlayer() && !IA_ST_Machine.Enabled && control == CONTROL_TYPE.USER)
            {
                HumanPlayer playerChanged = GetPlayerNearFromBallAndVisible();
                if (playerChanged != null)
                    InterChangeControl(this, playerChanged);
            }
        }
        else if (VisibleObject == null)
        {
            
            // The skinned mesh renderer is looked up lazily, and on that frame a user-controlled
            // team also registers the player with the ArrowsMgr.
            VisibleObject = GetComponentInChildren<SkinnedMeshRenderer>();
            if(MyTeam != null && MyTeam.TeamControl == Team.TEAM_CONTROL.TC_USER)
            {
                ArrowsMgr a = GameObject.FindObjectOfType<ArrowsMgr>();
                if(a != null)
                {
                    a.AssociatePlayer(this, TeamId);
                }
            }
        }
        

        base.Update();
    }
}
