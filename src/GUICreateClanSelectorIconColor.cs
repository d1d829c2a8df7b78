using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Carousel of the clan symbol's colors: each element shows the chosen symbol painted in one
/// color (the ColorIDs of ClanFlagModel, 1.._totalElements); the middle element is the current one.
/// </summary>
public class GUICreateClanSelectorIconColor : GUICreateClanSelector
{
	private int _iconId = 1;

	public override void initElements(int initialIndex = 1, bool disableButtons = false)
	{
		base.initElements(initialIndex, disableButtons);
		_totalElements = 0;
		foreach (ClanFlagModel row in BaseModel<ClanFlagModel>.getAllExcelRows())
		{
			_totalElements = Mathf.Max(_totalElements, row.ColorID);
		}

		// Follows the symbol chosen in the sibling selector.
		GUICreateClanSelector iconSelector = transform.parent.Find("IconSelector").GetComponent<GUICreateClanSelector>();
		iconSelector.OnNewIndex -= onChangeIcon;
		iconSelector.OnNewIndex += onChangeIcon;

		int middle = _listObjects.childCount / 2;
		for (int i = 0; i < _listObjects.childCount; i++)
		{
			paint(i, colorAt(i - middle));
		}
	}

	/// <summary>
	/// Shows the new symbol in every element (signature of GUICreateClanSelector.NewIndex).
	/// </summary>
	public void onChangeIcon(int iconId, int totalIcons)
	{
		_iconId = iconId;
		Sprite icon = ClanFlagModel.getIconUI(iconId);
		for (int i = 0; i < _listObjects.childCount; i++)
		{
			_listObjects.GetChild(i).GetComponent<Image>().sprite = icon;
		}
	}

	/// <summary>
	/// The element that the move rotates to the other end gets the color that comes into view.
	/// </summary>
	public override void newIndex(bool left)
	{
		int count = _listObjects.childCount;
		int middle = count / 2;
		if (left)
		{
			paint(count - 1, colorAt(-middle));
		}
		else
		{
			paint(0, colorAt(count - 1 - middle));
		}
		base.newIndex(left);
	}

	private int colorAt(int offset)
	{
		return 1 + ((_currentIndex - 1 + offset) % _totalElements + _totalElements) % _totalElements;
	}

	private void paint(int child, int colorId)
	{
		Image image = _listObjects.GetChild(child).GetComponent<Image>();
		image.sprite = ClanFlagModel.getIconUI(_iconId);
		image.color = ClanFlagModel.getColor(colorId);
	}
}
