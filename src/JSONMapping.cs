/// <summary>
/// Keys of the game-state JSON.
/// </summary>
public static class JSONMapping
{
	public const string RI_TID = "t";
	public const string RI_LEVEL = "l";
}
