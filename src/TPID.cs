/// <summary>
/// Values a unit leaves in the navigation grid cells it covers. Negative, so they never equal a
/// TID standing on a cell.
/// </summary>
public enum TPID
{
	PATH_ID_FREE = 0,
	PATH_ID_UNIT = -1,
	PATH_ID_STATIC = -2
}
