/// <summary>
/// Where the edit and shop screens return to; stored as int in PlayerPrefs "ForceToEdit" and
/// "ForceToShop".
/// </summary>
public enum FROMWHERE
{
	FROMCYLINDER,
	FROMLEAGUE
}
