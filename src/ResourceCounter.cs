using GarnoVik.Loading;
using TMPro;
using UnityEngine;

/// <summary>
/// HUD counter of one of the main player's resources: a text and a bar (x-scale = amount / max)
/// that count up or down to a new amount over _timeToUpgrade seconds.
/// </summary>
public class ResourceCounter : MonoBehaviour
{
	public EResource _resource;
	public float _timeToUpgrade = 0.5f;

	protected TextMeshProUGUI _currentResourceText;
	protected Transform _sliderResourceGUI;

	protected double _currentAmount;
	protected double _destinyAmount;
	protected double _maxAmount;
	protected double _step;
	protected double _tempFloat;

	private int _lastStepFrame = -1;

	protected virtual void Awake()
	{
		_currentResourceText = transform.Find("Text").GetComponent<TextMeshProUGUI>();
		_sliderResourceGUI = transform.Find("bar");
		_currentResourceText.text = "0";

		SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= sceneloaded;
		SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded += sceneloaded;
		Singleton<DataPersistent>.Instance.OnPlayerWasLoaded -= handleOnPlayerWasLoaded;
		Singleton<DataPersistent>.Instance.OnPlayerWasLoaded += handleOnPlayerWasLoaded;
		if (Singleton<DataPersistent>.Instance.getMainPlayer() != null)
		{
			handleOnPlayerWasLoaded(Singleton<DataPersistent>.Instance.getMainPlayer(), true);
		}
	}

	private void handleOnPlayerWasLoaded(Player p, bool isMainPlayer)
	{
		if (!isMainPlayer)
			return;
		ResourceManager rm = p.getResourceM();
		rm.removeListener(_resource, changeValues);
		rm.addListener(_resource, changeValues);
		changeValues(rm.getCurrentValue(_resource), rm.getMaxValue(_resource));
	}

	/// <summary>
	/// Shown in a loaded village while the player can hold the resource (its cap is above 0).
	/// </summary>
	protected virtual void sceneloaded()
	{
		ResourceManager rm = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM();
		gameObject.SetActive(rm.getMaxValue(_resource) > 0);
		changeValues(rm.getCurrentValue(_resource), rm.getMaxValue(_resource));
	}

	/// <summary>
	/// Resource listener: a running count jumps to where it was heading and a new count starts
	/// from there.
	/// </summary>
	protected virtual void changeValues(int currentValue, int maxValue)
	{
		CancelInvoke("updateValue");
		_currentAmount = _destinyAmount;
		_destinyAmount = currentValue;
		_maxAmount = maxValue;
		if (_destinyAmount != _currentAmount && _timeToUpgrade > 0f)
		{
			_step = (_destinyAmount - _currentAmount) / _timeToUpgrade * 0.05f;
			InvokeRepeating("updateValue", 0.02f, 0.05f);
		}
		else
		{
			_currentAmount = _destinyAmount;
			changeVarValue();
		}
	}

	protected void updateValue()
	{
		// A subclass that restarts the count after the base call leaves two repeats running: one
		// step per frame.
		if (_lastStepFrame == Time.frameCount)
			return;
		_lastStepFrame = Time.frameCount;

		_currentAmount += _step;
		if ((_step > 0 && _currentAmount >= _destinyAmount) || (_step < 0 && _currentAmount <= _destinyAmount) || _step == 0)
		{
			_currentAmount = _destinyAmount;
			CancelInvoke("updateValue");
		}
		changeVarValue();
	}

	protected virtual void changeVarValue()
	{
		_currentResourceText.text = _currentAmount.ToString("0.");
		if (_sliderResourceGUI != null)
		{
			_tempFloat = _maxAmount > 0 ? _currentAmount / _maxAmount : 0;
			CSTransform.setScale(_sliderResourceGUI, Mathf.Clamp01((float)_tempFloat), 1);
		}
	}

	protected virtual void OnDestroy()
	{
		if (StartGameFlow.reLoading || GameApplication.quitting)
			return;

		CancelInvoke("updateValue");
		if (SingletonMono<SceneManager>.Instance != null)
			SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= sceneloaded;
		Singleton<DataPersistent>.Instance.OnPlayerWasLoaded -= handleOnPlayerWasLoaded;
		if (Singleton<DataPersistent>.Instance.getMainPlayer() != null)
			Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().removeListener(_resource, changeValues);
	}
}
