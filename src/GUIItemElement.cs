using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One inventory slot: an item card ("ItemElementNormal"), an empty slot ("ItemElementEmpty") or a
/// locked one ("ItemElementLock"). Only the first locked slot can be bought; pressing it asks to
/// unlock it, and pressing an item selects it.
/// </summary>
public class GUIItemElement : MonoBehaviour
{
	public enum ItemElementType
	{
		NORMAL,
		EMPTY,
		LOCK
	}

	private GUIItemDialog _itemDialog;
	private int _index;
	private ItemElementType _type;
	private bool _buyableLock;
	private GUIItemItemNormal _normal;
	private GameObject _empty;
	private GameObject _lock;
	private GameObject _lockPrice;
	private GameObject _selection;

	public void init(GUIItemDialog itemDialog, int index)
	{
		_itemDialog = itemDialog;
		_index = index;
		if (_normal == null)
		{
			_normal = transform.Find("ItemElementNormal").GetComponent<GUIItemItemNormal>();
			_empty = transform.Find("ItemElementEmpty").gameObject;
			_lock = transform.Find("ItemElementLock").gameObject;
			_lockPrice = _lock.transform.Find("Price").gameObject;
			_selection = transform.Find("Selection").gameObject;
			GetComponent<Button>().onClick.AddListener(clickInElement);
		}
		_normal.init(itemDialog, index);
		setSelected(false);
	}

	public void updateData(ItemModel item, ItemElementType type)
	{
		_type = type;
		_normal.gameObject.SetActive(type == ItemElementType.NORMAL);
		_empty.SetActive(type == ItemElementType.EMPTY);
		_lock.SetActive(type == ItemElementType.LOCK);
		_buyableLock = false;
		if (type == ItemElementType.NORMAL)
		{
			_normal.updateData(item);
		}
		else if (type == ItemElementType.LOCK && !_itemDialog.isFirstLock())
		{
			// The slots are filled in order, so the first lock met is the next one to buy.
			_itemDialog.setFirstLock();
			_buyableLock = true;
		}
		_lockPrice.SetActive(_buyableLock);
	}

	public void setSelected(bool selected)
	{
		_selection.SetActive(selected);
	}

	public void clickInElement()
	{
		switch (_type)
		{
			case ItemElementType.NORMAL:
				_itemDialog.clickInItem(_index);
				break;
			case ItemElementType.LOCK:
				if (_buyableLock)
				{
					_itemDialog.clickInUnlockItem(_index);
				}
				break;
		}
	}
}
