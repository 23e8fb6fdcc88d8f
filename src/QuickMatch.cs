/*
 * Screen with game-mode and match-time text selectors; Start subscribes to both change events, but
 * the handlers are empty, so no choice is acted on here.
 */
using UnityEngine;
using UnityEngine.UI;

public class QuickMatch : UIScreen
{
    public TextSelector GameMode, MatchTime;

    protected override void Start ()
    {
        base.Start();

		GameMode.onChangeValue += GameMode_onChangeValue;
		MatchTime.onChangeValue += MatchTime_onChangeValue;
    }

    void MatchTime_onChangeValue (BaseSelector<string> selector, int value)
    {
        
    }

    void GameMode_onChangeValue (BaseSelector<string> selector, int value)
    {

      
    }

    protected override void Update ()
    {
        base.Update();
    }
}
