using System;
using UnityEngine;

/// <summary>
/// Parts a clan flag is made of: icon IconID (its big-map sprite ExportName and its GUI sprite
/// IconUIExportName) and color ColorID (RGB 0-255). A row may give an icon, a color or both.
/// </summary>
[Serializable]
public class ClanFlagModel : BaseModel<ClanFlagModel>
{
	public string Name;
	public int IconID;
	public string ExportName;
	public string IconUIExportName;
	public int ColorID;
	public int RedColor;
	public int GreenColor;
	public int BlueColor;

	/// <summary>
	/// White for a color id without a row.
	/// </summary>
	public static Color getColor(int colorID)
	{
		ClanFlagModel row = findByProperty("ColorID", colorID);
		return row == null ? Color.white : new Color(row.RedColor / 255f, row.GreenColor / 255f, row.BlueColor / 255f);
	}

	public static Sprite getIconUI(int iconID)
	{
		ClanFlagModel row = findByProperty("IconID", iconID);
		return row == null ? null : SpriteCache<GarnoVikSpriteCache>.Instance.getGUISprite(row.IconUIExportName);
	}
}
