using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The face of an item card: its picture ("Image") and its level ("Level").
/// </summary>
public class GUIItemItemNormal : GUIItemItem
{
	private Image _image;
	private TextMeshProUGUI _level;

	public override void init(GUIItemDialog itemDialog, int index)
	{
		base.init(itemDialog, index);
		_image = transform.Find("Image").GetComponent<Image>();
		_level = transform.Find("Level").GetComponent<TextMeshProUGUI>();
	}

	public override void updateData(ItemModel item)
	{
		_image.sprite = SpriteCache<GarnoVikSpriteCache>.Instance.getGUISprite(item.InCardImage);
		_level.text = item.Level.ToString();
	}
}
