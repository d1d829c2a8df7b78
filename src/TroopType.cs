/// <summary>
/// Unit levels the requirement checks ask about: Troop is a unit's first level, the one that a
/// building level unlocks.
/// </summary>
public static class TroopType
{
	public const int Troop = 1;
}
