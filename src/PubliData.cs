/*
 * Serializable shapes for JsonUtility: a container holding a removal-time factor and a list of
 * entries, each with a title and media URLs.
 */
using System.Collections.Generic;

[System.Serializable]
public class PubliDataContainer
{
	/// <summary>
	/// PubliPlayer multiplies the video duration by this to get the countdown before closing is
	/// allowed; -1 means the whole duration.
	/// </summary>
	public float TimeForRemove = 0.25f;
	public List<PubliData> AllContent = new List<PubliData>();
}
[System.Serializable]
public class PubliData
{
	public string GameTitle;
	public string IconURL;
	public string LargeImageURL;
	public string VideoURL;
	public string DownloadURL;
}
