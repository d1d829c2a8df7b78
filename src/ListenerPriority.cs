/// <summary>
/// Insert positions for BuildingControllerListeners; canBuild listeners run from the highest index down.
/// </summary>
public static class ListenerPriority
{
	public const int MEDIUM = 1;
}
