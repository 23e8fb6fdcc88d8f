using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Score of a penalty shootout. Each side kicks five times, then one more each (sudden death) until
/// a round leaves them apart. The series is decided as soon as one side can no longer catch up, and
/// onFinishPenalties is then called with whether the local side won.
/// </summary>
public class PenaltyResultMgr : MonoBehaviour
{
	public delegate void PenaltiesCallback(PenaltyResultMgr mgr, bool winnerIsLocal);
	public PenaltiesCallback onFinishPenalties;

	const int PenaltiesPerTeam = 5;

	public int LocalResult = 0;
	public int VisitorResult = 0;
	int LocalShoots = 0;
	int VisitorShoots = 0;

	// The score texts of the panel.
	public Text LocalText;
	public Text VisitorText;

	public void Show(bool yes)
	{
		gameObject.SetActive(yes);
	}

	public void SetLocalResult(bool scored)
	{
		LocalShoots++;
		if (scored)
			LocalResult++;
		UpdateResult();
	}

	public void SetVisitorResult(bool scored)
	{
		VisitorShoots++;
		if (scored)
			VisitorResult++;
		UpdateResult();
	}

	/// <summary>
	/// Kicks left for each side are counted up to the current round, at least the first five; for
	/// example 3-0 after three kicks each is decided, since two kicks left can give at most 2.
	/// </summary>
	void UpdateResult()
	{
		if (LocalText != null)
			LocalText.text = LocalResult.ToString();
		if (VisitorText != null)
			VisitorText.text = VisitorResult.ToString();

		int rounds = Mathf.Max(PenaltiesPerTeam, Mathf.Max(LocalShoots, VisitorShoots));
		int localLeft = rounds - LocalShoots;
		int visitorLeft = rounds - VisitorShoots;

		if (LocalResult > VisitorResult + visitorLeft)
		{
			Finish(true);
		}
		else if (VisitorResult > LocalResult + localLeft)
		{
			Finish(false);
		}
	}

	void Finish(bool winnerIsLocal)
	{
		if (onFinishPenalties != null)
			onFinishPenalties(this, winnerIsLocal);
	}
}
