using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A button of the battle's spawn bar for one attack item, added to an instance of the spawn button
/// prefab: its Image is the background, with "Icon", "Text" (count or mana cost), "Level" and the
/// "Selected" mark as children. Pressing it asks the UnitsButtonsManager to act on the item.
/// </summary>
public class SpawnButton : MonoBehaviour
{
	protected UnitsButtonsManager _manager;
	protected int _index;
	protected AttackItem _item;
	protected bool _selected;

	private Image _background;
	private Image _icon;
	private TextMeshProUGUI _text;
	private TextMeshProUGUI _level;
	private GameObject _selectedMark;
	private Button _button;

	public void init(UnitsButtonsManager manager, int index, AttackItem item)
	{
		_manager = manager;
		_index = index;
		_item = item;
		_background = GetComponent<Image>();
		_icon = transform.Find("Icon").GetComponent<Image>();
		_text = transform.Find("Text").GetComponent<TextMeshProUGUI>();
		_level = transform.Find("Level").GetComponent<TextMeshProUGUI>();
		_selectedMark = transform.Find("Selected").gameObject;
		_button = GetComponent<Button>();
		_button.onClick.AddListener(clickInButton);
	}

	public void clickInButton()
	{
		_manager.clickInUnitButton(this);
	}

	public int getIndex()
	{
		return _index;
	}

	public AttackItem getAttackItem()
	{
		return _item;
	}

	public void setSelected(bool selected)
	{
		_selected = selected;
		_selectedMark.SetActive(selected);
	}

	public void setText(string text)
	{
		_text.text = text;
	}

	public void setTextColor(Color color)
	{
		_text.color = color;
	}

	/// <summary>
	/// A null sprite leaves the button with its background only, as spells are drawn.
	/// </summary>
	public void setSprite(Sprite sprite)
	{
		_icon.sprite = sprite;
		_icon.enabled = sprite != null;
	}

	public void setBackroundSprite(Sprite sprite)
	{
		_background.sprite = sprite;
	}

	/// <summary>
	/// A replay only shows the army, so its buttons cannot be pressed.
	/// </summary>
	public void setLevel(int level, bool isReplay)
	{
		_level.text = level.ToString();
		_level.gameObject.SetActive(level > 0);
		_button.interactable = !isReplay;
	}

	public void enableButton()
	{
		_button.interactable = true;
		drawColorToIcon(Color.white);
	}

	public void disableButton()
	{
		_button.interactable = false;
		drawColorToIcon(Color.gray);
	}

	public void drawColorToIcon(Color color)
	{
		_icon.color = color;
		_background.color = color;
	}
}
