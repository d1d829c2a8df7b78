/// <summary>
/// A spell of the spawn bar; UnitsButtonsManager enables it while there is mana enough for it.
/// </summary>
public class SpawnSpellButton : SpawnButton
{
}
