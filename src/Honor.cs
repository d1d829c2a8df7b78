/// <summary>
/// The main player's honor points, and which honor gems packs were collected: bit i of the mask is
/// the gems pack i (see HonorModel.honorToGemsIndx).
/// </summary>
public class Honor
{
	private int points;
	private int collectedGemsPacks;

	public void setHonor(int points, short collectedGemsPacks)
	{
		this.points = points;
		this.collectedGemsPacks = (ushort)collectedGemsPacks;
	}

	public int getPoints()
	{
		return points;
	}

	/// <summary>
	/// honorIndx is the index of the HonorModel row (its Name).
	/// </summary>
	public bool isGemsPackCollectedHonorIndx(int honorIndx)
	{
		return (collectedGemsPacks & (1 << HonorModel.honorToGemsIndx(honorIndx))) != 0;
	}
}
