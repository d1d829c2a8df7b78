/// <summary>
/// An info dialog that lists units by type and level and lets the player remove them.
/// </summary>
public interface IInfoDialogWithUnits
{
	void removeUnit(TID tid, int level);
}
