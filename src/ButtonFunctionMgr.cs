/*
 * Relabels on-screen buttons to match the game situation through a three-state machine owned by
 * ButtonFunctionMgr. Each state's OnBegin writes one of the three localization ids of every
 * enabled ButtonInfo into its text. State1 covers possession by the user's team, State2 the other
 * side or no ball, and State3 a user-controlled goalkeeper in a penalty. Each state's OnUpdate
 * checks these conditions every frame and switches state. A language change or a
 * DISCONNECT_GAMEPAD message rewrites the labels by rerunning the current state's OnBegin.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class State1 : BaseState<ButtonFunctionMgr>
{
	public override void OnBegin (ButtonFunctionMgr Owner, BaseState<ButtonFunctionMgr> fromState)
	{
		Owner.SetInAction1();
	}
	
	public override void OnActivateStateMachine(ButtonFunctionMgr Owner)
	{
		
	}
	
	public override void OnDisactivateStateMachine(ButtonFunctionMgr Owner)
	{
		
	}
	
	public override void OnUpdate (ButtonFunctionMgr Owner)
	{
        // Without a ball the labels fall back to state2, which waits until a ball exists.
        if(Owner.Ball == null)
        {
            Owner.stateMachine.SetState(Owner.state2);
            return;
        }

        // Penalty control by the user's goalkeeper outranks possession.
        if(Owner.IsThePlayerControllingToGoalKeeper())
        {
            Owner.stateMachine.SetState(Owner.state3);
            return;
        }
        
        if(Owner.Ball.Owner != null)
        {
            if (!Owner.IsInMyTeam(Owner.Ball.Owner))
            {
                Owner.stateMachine.SetState(Owner.state2);
            }
        }
        else if(Owner.Ball.Owner == null)
        {
            // Loose ball: && binds tighter than ||, so this switches when the last owner was on
            // the other team, or was ours while our team has no ReceivingPlayer. IsInMyTeam(null)
            // is true, so a ball with no LastOwner stays in state1.
            if(!Owner.IsInMyTeam(Owner.Ball.LastOwner) || Owner.IsInMyTeam(Owner.Ball.LastOwner) && Owner.Ball.LastOwner != null && 
                Owner.Ball.LastOwner.MyTeam != null && Owner.Ball.LastOwner.MyTeam.ReceivingPlayer == null)
            {
                Owner.stateMachine.SetState(Owner.state2);
            }
        }
	}
	
	public override void OnFixedUpdate (ButtonFunctionMgr Owner)
	{
		
	}
	public override void OnFinish(ButtonFunctionMgr Owner, BaseState<ButtonFunctionMgr> toState)
	{
		
	}

}

public class State2 : BaseState<ButtonFunctionMgr>
{
	public override void OnBegin (ButtonFunctionMgr Owner, BaseState<ButtonFunctionMgr> fromState)
	{
		Owner.SetInAction2();
	}
	
	public override void OnActivateStateMachine(ButtonFunctionMgr Owner)
	{
		
	}
	
	public override void OnDisactivateStateMachine(ButtonFunctionMgr Owner)
	{
		
	}
	
	public override void OnUpdate (ButtonFunctionMgr Owner)
	{
        if (Owner.Ball == null)
        {
            return;
        }

        if (Owner.IsThePlayerControllingToGoalKeeper())
        {
            Owner.stateMachine.SetState(Owner.state3);
            return;
        }

        if (Owner.Ball.Owner != null)
        {
            if (Owner.IsInMyTeam(Owner.Ball.Owner))
            {
                Owner.stateMachine.SetState(Owner.state1);
            }
        }
        else if (Owner.Ball.Owner == null && Owner.IsInMyTeam(Owner.Ball.LastOwner) 
            && Owner.Ball.LastOwner != null && Owner.Ball.LastOwner.MyTeam != null 
            && Owner.Ball.LastOwner.MyTeam.ReceivingPlayer)
        {
            // Returns to state1 for a loose ball last touched by our team while that team has a
            // ReceivingPlayer.
            Owner.stateMachine.SetState(Owner.state1);
        }
    }

    public override void OnFixedUpdate (ButtonFunctionMgr Owner)
	{
		
	}
	public override void OnFinish(ButtonFunctionMgr Owner, BaseState<ButtonFunctionMgr> toState)
	{
		
	}
}

public class State3 : BaseState<ButtonFunctionMgr>
{
    public override void OnBegin (ButtonFunctionMgr Owner, BaseState<ButtonFunctionMgr> fromState)
	{
		Owner.SetInAction3();
	}
	
	public override void OnActivateStateMachine(ButtonFunctionMgr Owner)
	{
		
	}
	
	public override void OnDisactivateStateMachine(ButtonFunctionMgr Owner)
	{
		
	}
	
	public override void OnUpdate (ButtonFunctionMgr Owner)
	{
        // Leaving the penalty goes to state1, which re-checks possession on its next update.
        if (!Owner.IsThePlayerControllingToGoalKeeper())
        {
            Owner.stateMachine.SetState(Owner.state1);
            return;
        }
    }

    public override void OnFixedUpdate (ButtonFunctionMgr Owner)
	{
		
	}
	public override void OnFinish(ButtonFunctionMgr Owner, BaseState<ButtonFunctionMgr> toState)
	{
		
	}
}

public class ButtonFunctionMgr : SceneMailer
{
    public Team playerTeam;

	public StateMachine<ButtonFunctionMgr> stateMachine;
	
	public State1 state1 = new State1();
    public State2 state2 = new State2();
    public State3 state3 = new State3();
    
	public List<ButtonInfo> Buttons = new List<ButtonInfo>();
    public FieldBall Ball;
    LocalizationMgr localization;

    /// <summary>
    /// A null player or a missing user team counts as ours; e.g. before playerTeam is found, every
    /// owner is treated as friendly.
    /// </summary>
    public bool IsInMyTeam(BasePlayer player)
    {
        if(player == null || playerTeam == null)
        {
            return true;
        }

        for(int p = 0; p < playerTeam.Players.Count; p++)
        {
            if(playerTeam.Players[p] == player)
            {
                return true;
            }
        }

        return false;
    }

    // Use this for initialization
    protected override void Start()
    {
        base.Start();
        
		stateMachine = new StateMachine<ButtonFunctionMgr>(this);
        Ball = FindObjectOfType<FieldBall>();
        localization = FindObjectOfType<LocalizationMgr>();
        
        localization.OnLanguageChange += Localization_OnLanguageChange;
        stateMachine.SetState(state1);

        // The first team with TC_USER control becomes playerTeam; this runs after state1 is set,
        // so the starting labels are from state1.
        Team[] teams = FindObjectsOfType<Team>();

        foreach(Team t in teams)
        {
            if(t.TeamControl == Team.TEAM_CONTROL.TC_USER)
            {
                playerTeam = t;
                break;
            }
        }
    }

    public bool IsThePlayerControllingToGoalKeeper ()
    {
        if (!playerTeam)
        {
            return false;
        }

        if (playerTeam.GoalKeeper == null)
        {
            return false;
        }

        HumanGoalKeeper gk = playerTeam.GoalKeeper as HumanGoalKeeper;
        // Only a user-controlled HumanGoalKeeper in its penalty state counts; an AI-controlled
        // keeper or any other keeper type gives false.
        if (gk != null && gk.control == HumanPlayer.CONTROL_TYPE.USER && gk.IsInPenaltyState())
        {
            return true;
        }

        return false;
    }

    public override void OnReceiveEnuSMS(MessageBox mail, ENUMSMS_TYPE type)
    {
        base.OnReceiveEnuSMS(mail, type);

        switch(type)
        {
            case ENUMSMS_TYPE.DISCONNECT_GAMEPAD:

                if (stateMachine.GetCurrentState() != null)
                {
                    // Passing the current state as both target and source reapplies its labels
                    // without a transition.
                    stateMachine.GetCurrentState().OnBegin(this, stateMachine.GetCurrentState());
                }
                break;

            default:
                
                break;
                
        }
    }
    protected override void OnDestroy()
    {
        base.OnDestroy();
        
        if(localization != null)
            localization.OnLanguageChange -= Localization_OnLanguageChange;
    }

    private void Localization_OnLanguageChange(LocalizationMgr mgr)
    {
        stateMachine.GetCurrentState().OnBegin(this, stateMachine.GetCurrentState());
    }
    
    /// <summary>
    /// Each SetInAction skips missing, disabled or inactive buttons, so a hidden button keeps its
    /// old text until a state change while it is shown.
    /// </summary>
    public void SetInAction1()
    {
        foreach(ButtonInfo info in Buttons)
        {		
            if (info.Button != null)
            {
                if (info.Enabled())
                {
                    info.Action1(localization);
                }
            }
        }
    }
    
    public void SetInAction2()
    {
        foreach(ButtonInfo info in Buttons)
        {		
            if (info.Button != null)
            {
                if (info.Enabled())
                {
                    info.Action2(localization);
                }
            }
        }
    }
    
    public void SetInAction3()
    {
        foreach(ButtonInfo info in Buttons)
        {		
            if (info.Button != null)
            {
                if (info.Enabled())
                {
                    info.Action3(localization);
                }
            }
        }
    }

    // Update is called once per frame
    void Update ()
    {
        // The ball is searched for every frame until found, so one spawned after Start is picked
        // up.
        if(Ball == null)
        {
            Ball = FindObjectOfType<FieldBall>();
        }
        
        if (stateMachine.Enabled)
        {
            stateMachine.Update();
        }
    }

}
