using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The inventory's panel for the selected item: name, description and picture under "Content", with
/// the use button ("Content/UseButton") enabled for a chest (it opens it) or when the item can be activated, and the info
/// button ("Content/InfoButton") only for items that have info.
/// </summary>
public class GUIItemSelectionPanel : MonoBehaviour
{
	private GameObject _content;
	private TextMeshProUGUI _name;
	private TextMeshProUGUI _description;
	private Image _image;
	private Button _useButton;
	private GameObject _infoButton;

	private void findChildren()
	{
		if (_content != null)
		{
			return;
		}
		_content = transform.Find("Content").gameObject;
		_name = transform.Find("Content/Name").GetComponent<TextMeshProUGUI>();
		_description = transform.Find("Content/Description").GetComponent<TextMeshProUGUI>();
		_image = transform.Find("Content/Image").GetComponent<Image>();
		_useButton = transform.Find("Content/UseButton").GetComponent<Button>();
		_infoButton = transform.Find("Content/InfoButton").gameObject;
	}

	public void showItem(Item item, bool canActive)
	{
		findChildren();
		ItemModel model = item.getModel();
		_content.SetActive(true);
		_name.text = model.getName();
		_description.text = model.getDescription();
		_image.sprite = SpriteCache<GarnoVikSpriteCache>.Instance.getGUISprite(model.InCardImage);
		_useButton.interactable = canActive || model.ContainsItem;
		_infoButton.SetActive(model.HasInfo);
	}

	public void hideItem()
	{
		findChildren();
		_content.SetActive(false);
	}
}
