using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One element of a shop list. Children: "Name" and "Info" labels, "Image", and "Lock", shown while
/// the element cannot be bought. Pressing it hands the element to GUIShop.
/// </summary>
public class GUIShopElement : MonoBehaviour
{
	protected IShopElementData _data;
	protected TextMeshProUGUI _name;
	protected TextMeshProUGUI _info;
	protected Image _image;
	protected GameObject _lock;

	protected void findChildren()
	{
		if (_name != null)
		{
			return;
		}
		_name = transform.Find("Name").GetComponent<TextMeshProUGUI>();
		_info = transform.Find("Info").GetComponent<TextMeshProUGUI>();
		_image = transform.Find("Image").GetComponent<Image>();
		_lock = transform.Find("Lock").gameObject;
		GetComponent<Button>().onClick.AddListener(clickInElement);
	}

	public void updateData(IShopElementData data)
	{
		findChildren();
		_data = data;
		_name.text = TextModel.findByNameAndReplaceLbs(data.getName());
		ICommonModel model = data.getCommonModel();
		if (model != null)
		{
			_image.sprite = model.getUISprite();
		}
		fill();
		_lock.SetActive(isBlocked());
	}

	/// <summary>
	/// Writes the element's own details into its labels.
	/// </summary>
	protected virtual void fill()
	{
		_info.text = _data.getReward().ToString();
	}

	protected virtual bool isBlocked()
	{
		return false;
	}

	public IShopElementData getData()
	{
		return _data;
	}

	public void clickInElement()
	{
		GUIShop shop = SingletonMono<GUIManager>.Instance.getGUIDialogContent(GUIManager.EDialogs.Shop).GetComponent<GUIShop>();
		shop.clickInShopElement(this, _data, isBlocked());
	}
}
