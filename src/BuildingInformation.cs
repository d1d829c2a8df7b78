/// <summary>
/// Base of the texts that describe a building; a text marks where its number goes with
/// NUMBER_KEY_WORD.
/// </summary>
public class BuildingInformation
{
	protected const string NUMBER_KEY_WORD = "<number>";

	protected Building building;

	public BuildingInformation(Building building)
	{
		this.building = building;
	}
}
