/// <summary>
/// The unit (name and level) another unit turns into, and for how long.
/// </summary>
public interface IUnitTransform
{
	string getUnitName();
	int getUnitLevel();
	float getTransfDuration();
}
