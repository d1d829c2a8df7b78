/*
 * Shows one shared modal dialog in one of three layouts: one button with text, two buttons, or one
 * button with an icon. Each show method clears the old runtime listeners on the buttons it uses,
 * adds the caller's callback and then ClosePanel, fills in the title and question, and switches
 * which buttons are visible. While the panel is open it holds IMGUI hot control, and the text
 * layouts also turn off TouchController. ClosePanel restores both and hides the panel object.
 */
using Facebook.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.UI;

/// <summary>
/// Modal panel
/// This panel offers choices for the player.
/// Button is optional
/// </summary>
public class ModalPanel : SingletonMono<ModalPanel>
{
    public TextMeshProUGUI title;
    public TextMeshProUGUI question;
    public Image iconImage;
    public Button okButton;
    /// <summary>
    /// Background button. In the one-button layouts a click on it does exactly what the OK button
    /// does.
    /// </summary>
    public Button bgButton;

    public GameObject modalPanelObject;

    public Button TwoButtonOk;
    public Button TwoButtonCancel;

    public ModalPanel()
    {
    }

    private void Start()
    {
        // Assigns this object to the inherited _instance field, then hides the panel so it starts
        // closed.
        _instance = this;
        setInactive();
    }

    /// <summary>
    //Choice Modal Panel 
    /// </summary>
    /// <param name="question"></param>
    public void Choice(string title, string question, string okButtonText, UnityAction okEvent, bool bgClickable = false)
    {

        // Stops touch input from reaching the scene underneath while the panel is up. ClosePanel
        // turns it back on.
        if (TouchController.Instance != null)
        {
            TouchController.Instance.enabled = false;
        }

        // A nonzero hotControl claims IMGUI mouse control, so other IMGUI controls ignore input
        // until ClosePanel sets it back to 0.
        GUIUtility.hotControl = 1;

        modalPanelObject.SetActive(true);
        // RemoveAllListeners drops the callbacks left by the previous dialog. The caller's action
        // is added before ClosePanel, so it runs while the panel is still open.
        okButton.onClick.RemoveAllListeners();
        okButton.onClick.AddListener(okEvent);
        okButton.onClick.AddListener(ClosePanel);

        bgButton.onClick.RemoveAllListeners();
        bgButton.onClick.AddListener(okEvent);
        bgButton.onClick.AddListener(ClosePanel);

        this.title.text = title;
        this.question.text = question;

        okButton.gameObject.SetActive(true);
        TwoButtonOk.gameObject.SetActive(false);
        TwoButtonCancel.gameObject.SetActive(false);
        // A null or empty text leaves the label as it was, which may be text set by an earlier
        // call.
        if (!string.IsNullOrEmpty(okButtonText))
        {
            okButton.GetComponentInChildren<TextMeshProUGUI>().text = okButtonText;
        }
    }

    /// <summary>
    //Choice Modal Panel 
    /// </summary>
    /// <param name="question"></param>
    public void ChoiceTwoButton(string title, string question, string okButtonText, string cancelButtonText, UnityAction okEvent,
        UnityAction cancelEvent)
    {
        if (TouchController.Instance != null)
        {
            TouchController.Instance.enabled = false;
        }

        GUIUtility.hotControl = 1;

        modalPanelObject.SetActive(true);

        TwoButtonOk.onClick.RemoveAllListeners();
        TwoButtonOk.onClick.AddListener(okEvent);
        TwoButtonOk.onClick.AddListener(ClosePanel);

        // No new listeners are added here, so in this layout a background click does nothing and
        // only the two buttons close the panel.
        bgButton.onClick.RemoveAllListeners();


        TwoButtonCancel.onClick.RemoveAllListeners();
        TwoButtonCancel.onClick.AddListener(cancelEvent);
        TwoButtonCancel.onClick.AddListener(ClosePanel);

        this.title.text = title;
        this.question.text = question;

        okButton.gameObject.SetActive(false);
        TwoButtonOk.gameObject.SetActive(true);
        TwoButtonCancel.gameObject.SetActive(true);

        if (!string.IsNullOrEmpty(okButtonText))
        {
            TwoButtonOk.GetComponentInChildren<TextMeshProUGUI>().text = okButtonText;
        }

        if (!string.IsNullOrEmpty(cancelButtonText))
        {
            TwoButtonCancel.GetComponentInChildren<TextMeshProUGUI>().text = cancelButtonText;
        }
    }

    /// <summary>
    //Choice Modal Panel 
    /// </summary>
    /// <param name="question"></param>
    public void Choice(string title, string question, Sprite iconImage, UnityAction okEvent, bool bgClickable = false)
    {
        // This layout leaves TouchController enabled. ClosePanel still enables it and releases hot
        // control.
        GUIUtility.hotControl = 1;

        modalPanelObject.SetActive(true);
        okButton.onClick.RemoveAllListeners();
        okButton.onClick.AddListener(okEvent);
        okButton.onClick.AddListener(ClosePanel);
        bgButton.onClick.RemoveAllListeners();
        bgButton.onClick.AddListener(okEvent);
        bgButton.onClick.AddListener(ClosePanel);
        this.title.text = title;
        this.question.text = question;
        this.iconImage.sprite = iconImage;
        this.iconImage.gameObject.SetActive(true);
        okButton.gameObject.SetActive(true);
        TwoButtonOk.gameObject.SetActive(false);
        TwoButtonCancel.gameObject.SetActive(false);
    }

    /// <summary>
    /// Closes the panel
    /// </summary>
    public void ClosePanel()
    {
        if (TouchController.Instance != null)
        {
            TouchController.Instance.enabled = true;
        }

        GUIUtility.hotControl = 0;

        setInactive();
    }

    private void setInactive()
    {
        modalPanelObject.SetActive(false);
    }
}
