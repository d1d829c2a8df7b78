using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.UI;
using GarnoVik.Loading;
using GarnoVik;

/// <summary>
/// Modal panel
/// This panel offers choices for the player.
/// Button is optional
/// </summary>
public class ModalPanelNewBtn : MonoBehaviour
{

    // Singleton instance.
    private static ModalPanelNewBtn modalPanel;

    private StartGameFlow _startGameFlow;

    private void Awake()
    {
        // The instance is cached before hide() because FindObjectOfType does not find inactive
        // objects. A later lookup would then fail.
        Instance();
        hide();
        // This needs an active GameObject named "StartGameFlow" with a StartGameFlow component.
        // Otherwise this line throws.
        _startGameFlow = GameObject.Find("StartGameFlow").GetComponent<StartGameFlow>();
    }

    // Returns the instance of this singleton.
    public static ModalPanelNewBtn Instance()
    {
        if (!modalPanel)
        {
            modalPanel = FindObjectOfType(typeof(ModalPanelNewBtn)) as ModalPanelNewBtn;
            if (!modalPanel)
                Debug.LogError("There needs to be one active ModalPanel script on a GameObject in your scene.");
        }

        return modalPanel;
    }

    /// <summary>
    /// Shows the panel
    /// </summary>
    public void show()
    {
        this.gameObject.SetActive(true);
    }

    /// <summary>
    /// The reload is started first and the prompt is hidden afterwards.
    /// </summary>
    public void clickInButton()
    {
        _startGameFlow.reload();
        hide();
    }

    /// <summary>
    /// Closes the panel
    /// </summary>
    public void hide()
    {
        this.gameObject.SetActive(false);
    }
}
