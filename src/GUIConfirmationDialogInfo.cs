using System.Collections.Generic;

/// <summary>
/// What a confirmation dialog shows and does: header and main text with their label values, the
/// button texts, one button (usually paying gems, with the amount from buttonAmountMethod) or accept
/// and cancel, and the callbacks. With updateText the "&lt;count&gt;" label is read again from
/// methodUpdateText while the dialog is open.
/// </summary>
public class GUIConfirmationDialogInfo
{
	public TID headerText;
	public List<KeyValuePair<string, string>> headerParameters = new List<KeyValuePair<string, string>>();
	public TID mainText;
	public List<KeyValuePair<string, string>> mainTextParameters = new List<KeyValuePair<string, string>>();

	public TID buttonAcceptText = TID.TID_WORD_OK;
	public TID buttonCancelText = TID.TID_WORD_CANCEL;

	public bool oneButton;
	public bool bgEnable = true;
	public bool bgClickable = true;
	public bool isRateUs;

	public bool updateText;
	public GUIConfirmationDialog.UpdateButtonAmount methodUpdateText;

	public GUIConfirmationDialog.AcceptButton acceptMethod;
	public GUIConfirmationDialog.CancelButton cancelMethod;
	public GUIConfirmationDialog.UpdateButtonAmount buttonAmountMethod;
}
