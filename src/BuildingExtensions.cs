using UnityEngine;

public static class BuildingExtensions
{
	/// <summary>
	/// Dresses a town hall with the decorations of the honor tier reached with honor; a piece the
	/// tier has no sprite for is hidden.
	/// </summary>
	public static void setupHonor(int honor, SpriteRenderer middle, SpriteRenderer back, SpriteRenderer top)
	{
		HonorModel model = HonorModel.getHonorModel(honor);
		setDecoration(middle, model.THDecMiddleExportName, model.THDecExportNameBase);
		setDecoration(back, model.THDecBackExportName, model.THDecExportNameBase);
		setDecoration(top, model.THDecTopExportName, model.THDecExportNameBase);
	}

	private static void setDecoration(SpriteRenderer renderer, string exportName, string exportNameBase)
	{
		renderer.enabled = !string.IsNullOrEmpty(exportName);
		if (renderer.enabled)
		{
			renderer.sprite = SpriteCache<GarnoVikSpriteCache>.Instance.spriteFrameByName(exportName, exportNameBase);
		}
	}
}
