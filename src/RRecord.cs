/// <summary>
/// Something the scene's ReplayPlayer records while Game.Game_Mode is RECORD and plays back
/// afterwards. Records register themselves with ReplayPlayer.Ekle.
/// </summary>
public interface RRecord
{
	/// <summary>
	/// Drops everything recorded so far.
	/// </summary>
	void Reset();

	/// <summary>
	/// Takes one frame; time is the recording clock of the ReplayPlayer.
	/// </summary>
	void Record(float time);

	/// <summary>
	/// Plays time more seconds of the recording. A forced call only shows the current frame, with
	/// no time passing and no event fired.
	/// </summary>
	void Play(float time, bool animatorPaused, bool forced = false);

	/// <summary>
	/// Moves playback to the given frame.
	/// </summary>
	void SetFrame(int value);
}
