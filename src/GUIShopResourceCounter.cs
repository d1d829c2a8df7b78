/*
 * Keeps a text label showing the main player's current amount of one resource. It registers a
 * resource listener once the main player exists, either at once in Awake or later from the
 * player-loaded event. OnEnable resyncs the text if the value changed while the object was
 * disabled.
 */
using UnityEngine;
using GarnoVik.Loading;

public class GUIShopResourceCounter : MonoBehaviour
{
	public EResource _resource;
    public int _curValue;	
	private TMPro.TextMeshProUGUI _currentResourceText;

	void Awake()
	{
		_currentResourceText = this.transform.Find("Text").GetComponent<TMPro.TextMeshProUGUI>();
		_currentResourceText.text = "0";

        // Removing before adding leaves at most one subscription from this component.
        Singleton<DataPersistent>.Instance.OnPlayerWasLoaded -= handleOnPlayerWasLoaded;
        Singleton<DataPersistent>.Instance.OnPlayerWasLoaded += handleOnPlayerWasLoaded;
        if (Singleton<DataPersistent>.Instance.getMainPlayer() != null)
        {
            handleOnPlayerWasLoaded(Singleton<DataPersistent>.Instance.getMainPlayer(), true);
            changeValues(Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().getCurrentValue(_resource),
                Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().getMaxValue(_resource));
        }
    }

    private void handleOnPlayerWasLoaded(Player p, bool isMainPlayer)
    {
        if (isMainPlayer)
        {
            ResourceManager rm = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM();
            rm.addListener(_resource, changeValues);
        }
    }
    
    void OnEnable()
	{
        if (Singleton<DataPersistent>.Instance.getMainPlayer() == null)
            return;
        int currentValue = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().getCurrentValue(_resource);
        if (currentValue != _curValue)
        {
            changeValues(currentValue, Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().getMaxValue(_resource));
        }
    }

	public void changeValues(int currentValue, int maxValue)
	{
		// The "0." format prints the integer with no decimal part; maxValue is received but not
		// displayed.
		_currentResourceText.text = currentValue.ToString("0.");
        _curValue = currentValue;
    }

    void OnDestroy()
    {
        // Except while reloading or quitting, unsubscribes from both the load event and the
        // resource listener.
        if (StartGameFlow.reLoading || GameApplication.quitting)
            return;

        Singleton<DataPersistent>.Instance.OnPlayerWasLoaded -= handleOnPlayerWasLoaded;
        Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().removeListener(_resource, changeValues);        
    }
}
