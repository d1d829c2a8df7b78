/*
 * A scene-activated shop button whose notification badge shows a number when the given amount is
 * positive and is hidden with empty text otherwise.
 */
using TMPro;
using UnityEngine;

public class GUIShopButton : GUISceneActivation
{		
	private GameObject _notificationBadge;
	private TextMeshProUGUI _notificationNumber;

	protected override void Awake()
	{
		base.Awake();
		this.getParameter();
	}

	/// <summary>
	/// Each child is looked up by name only while its field is still unset.
	/// </summary>
	private void getParameter()
	{
		if (this._notificationBadge == null)
			this._notificationBadge = this.transform.Find("NotificationBadge").gameObject;
		if (this._notificationNumber == null)
			this._notificationNumber = this.transform.Find("NotificationText").GetComponent<TextMeshProUGUI>();
	}

	public void updateData(int amount)
	{
		// Looks up the children here if either reference is still unset.
		if (this._notificationBadge == null || this._notificationNumber == null)
			getParameter();
		if (amount > 0)
		{
			this._notificationBadge.SetActive(true);
			this._notificationNumber.text = amount.ToString();
		}
		else
		{
			this._notificationBadge.SetActive(false);
			this._notificationNumber.text = string.Empty;
		}	
	}
}
