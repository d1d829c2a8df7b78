using TMPro;
using UnityEngine.UI;

/// <summary>
/// Shows what a chest gave once the roulette stops: "Name", "Description" and "Image".
/// </summary>
public class GUIChestItemInfoPanel : GUIElement
{
	private TextMeshProUGUI _name;
	private TextMeshProUGUI _description;
	private Image _image;

	public void updateData(ItemModel item)
	{
		if (_name == null)
		{
			_name = transform.Find("Name").GetComponent<TextMeshProUGUI>();
			_description = transform.Find("Description").GetComponent<TextMeshProUGUI>();
			_image = transform.Find("Image").GetComponent<Image>();
		}
		_name.text = item.getName();
		_description.text = item.getDescription();
		_image.sprite = SpriteCache<GarnoVikSpriteCache>.Instance.getGUISprite(item.InCardImage);
	}

	public void clickInExit()
	{
		hide();
	}
}
