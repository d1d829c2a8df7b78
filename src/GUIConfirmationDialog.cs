/*
 * init finds the children once, wires the three buttons and registers the dialog with
 * BothGUIManager. open takes a GUIConfirmationDialogInfo, clears the answered flag, fills the
 * texts and shows or hides the parts before showing the dialog. While an info with updateText is
 * open and unanswered, Update calls updateTexts every frame, so the count in the main text and the
 * button amount stay current. The _answered flag lets only the first press of accept, cancel or
 * the background act in each opening.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The shared yes/no dialog, opened through BothGUIManager with a GUIConfirmationDialogInfo. Children:
/// "Background" (Button), "Dialog/Header/Text", "Dialog/Content/Text", "Dialog/Content/RateUs",
/// "Dialog/Footer/Accept" (Button, with "Text" and "Amount" labels) and "Dialog/Footer/Cancel"
/// (Button, with "Text").
/// </summary>
public class GUIConfirmationDialog : GUIElement
{
	public delegate void AcceptButton();
	public delegate void CancelButton();
	public delegate int UpdateButtonAmount();

	private TextMeshProUGUI _headerText;
	private TextMeshProUGUI _mainText;
	private GameObject _rateUs;
	private Button _acceptButton;
	private TextMeshProUGUI _acceptText;
	private TextMeshProUGUI _amountText;
	private Button _cancelButton;
	private TextMeshProUGUI _cancelText;
	private Button _background;

	private GUIConfirmationDialogInfo _info;
	private bool _answered;

	public override void init()
	{
		base.init();
		// A header that is already set means the children were found earlier, so a second init
		// neither looks them up again nor adds duplicate listeners.
		if (_headerText != null)
		{
			return;
		}
		_headerText = transform.Find("Dialog/Header/Text").GetComponent<TextMeshProUGUI>();
		_mainText = transform.Find("Dialog/Content/Text").GetComponent<TextMeshProUGUI>();
		_rateUs = transform.Find("Dialog/Content/RateUs").gameObject;
		_acceptButton = transform.Find("Dialog/Footer/Accept").GetComponent<Button>();
		_acceptText = _acceptButton.transform.Find("Text").GetComponent<TextMeshProUGUI>();
		_amountText = _acceptButton.transform.Find("Amount").GetComponent<TextMeshProUGUI>();
		_cancelButton = transform.Find("Dialog/Footer/Cancel").GetComponent<Button>();
		_cancelText = _cancelButton.transform.Find("Text").GetComponent<TextMeshProUGUI>();
		_background = transform.Find("Background").GetComponent<Button>();

		_acceptButton.onClick.AddListener(clickInAccept);
		_cancelButton.onClick.AddListener(clickInCancel);
		_background.onClick.AddListener(clickInBackground);
		SingletonMono<BothGUIManager>.Instance.setConfirmationDialog(this);
	}

	public void open(GUIConfirmationDialogInfo info)
	{
		_info = info;
		_answered = false;
		_headerText.text = TextModel.findByNameAndReplaceLbs(info.headerText, info.headerParameters.ToArray());
		updateTexts();
		_acceptText.text = TextModel.findByNameAndReplaceLbs(info.buttonAcceptText);
		_cancelText.text = TextModel.findByNameAndReplaceLbs(info.buttonCancelText);
		_cancelButton.gameObject.SetActive(!info.oneButton);
		_amountText.gameObject.SetActive(info.buttonAmountMethod != null);
		_background.gameObject.SetActive(info.bgEnable);
		_background.interactable = info.bgClickable;
		_rateUs.SetActive(info.isRateUs);
		show();
	}

	private void Update()
	{
		if (_info != null && _info.updateText && !_answered)
		{
			updateTexts();
		}
	}

	private void updateTexts()
	{
		// ToArray makes a fresh array, so replacing the count never changes
		// info.mainTextParameters. For example, a "<count>" pair becomes "7" when methodUpdateText
		// returns 7, while other pairs pass through unchanged.
		KeyValuePair<string, string>[] parameters = _info.mainTextParameters.ToArray();
		if (_info.updateText && _info.methodUpdateText != null)
		{
			for (int i = 0; i < parameters.Length; i++)
			{
				// Only the "<count>" key is replaced, and methodUpdateText is called again for
				// each such pair.
				if (parameters[i].Key == "<count>")
				{
					parameters[i] = new KeyValuePair<string, string>("<count>", _info.methodUpdateText().ToString());
				}
			}
		}
		_mainText.text = TextModel.findByNameAndReplaceLbs(_info.mainText, parameters);
		if (_info.buttonAmountMethod != null)
		{
			_amountText.text = _info.buttonAmountMethod().ToString();
		}
	}

	public void clickInAccept()
	{
		if (_answered)
		{
			return;
		}
		// The flag is set before hide and the callback, so a repeated press during them does
		// nothing.
		_answered = true;
		// Hidden first, so a dialog the callback opens waits for this one through OnHide.
		hide();
		if (_info.acceptMethod != null)
		{
			_info.acceptMethod();
		}
	}

	public void clickInCancel()
	{
		if (_answered)
		{
			return;
		}
		_answered = true;
		hide();
		if (_info.cancelMethod != null)
		{
			_info.cancelMethod();
		}
	}

	public void clickInBackground()
	{
		// _info is null until the first open; a background press acts as cancel only when the
		// current info allows background clicks.
		if (_info != null && _info.bgClickable)
		{
			clickInCancel();
		}
	}
}
