/// <summary>
/// A shared progress bar over a building being repaired; it works like the upgrade bar.
/// </summary>
public class BHUDRepairBarParent : BHUDUpgradeBarParent
{
}
