using System;
using UnityEngine;

/// <summary>
/// A resource (Name as the tables write it: "Gold", "Food", ...), its icon and the effect played
/// when it is collected.
/// </summary>
[Serializable]
public class ResourceModel : BaseModel<ResourceModel>
{
	public string Name;
	public TID TID;
	public string NameTID;
	public string IconExportName;
	public string CollectEffect;

	/// <summary>
	/// Null for a resource without a row (builders, population...).
	/// </summary>
	public static Sprite getResourceIcon(EResource resource)
	{
		ResourceModel model = getByTID(ResourceManager.EResourceToTID(resource));
		return model == null ? null : SpriteCache<GarnoVikSpriteCache>.Instance.getGUISprite(model.IconExportName);
	}

	public static Sprite getResourceIcon(string resourceName)
	{
		ResourceModel model = FindByName(resourceName);
		return model == null ? null : SpriteCache<GarnoVikSpriteCache>.Instance.getGUISprite(model.IconExportName);
	}
}
