/*
 * Builds display strings for a resource building by taking the English TextModel entry for a text
 * id and replacing NUMBER_KEY_WORD with the figures.
 */
using System.Text;

/**
 * Handles display of resource information
 */
public class ResourceInformation : BuildingInformation
{
    public ResourceInformation(Building building)
        : base(building)
    {
    }
    /// <summary>
    /// Expects the building to be a BuildingResource, else the cast throws; the figure reads
    /// current over max, e.g. 350/1000.
    /// </summary>
    public string getResourceStorageCapacity()
    {
        BuildingResource b = (BuildingResource)building;
        string text = TextModel.findByProperty("Name", "TID_RESOURCE_STORAGE_CAPACITY").EN;
        StringBuilder numberString = new StringBuilder();
        int currentCapacity = b.getCollector().getAmount();
        int maxCapacity = building.buildingModel.ResourceMax;
        numberString.Append(currentCapacity).Append("/").Append(maxCapacity);
        text = text.Replace(NUMBER_KEY_WORD, numberString.ToString());
        return text;
    }

    public string getProductionRate()
    {
        string text = TextModel.findByProperty("Name", "TID_PRODUCTION_RATE").EN;
        StringBuilder numberString = new StringBuilder();
        // The rate comes straight from the model's ResourcePerHour, independent of what the
        // collector currently holds.
        int productionRate = building.buildingModel.ResourcePerHour;
        numberString.Append(productionRate);
        text = text.Replace(NUMBER_KEY_WORD, numberString.ToString());
        return text;
    }
}
