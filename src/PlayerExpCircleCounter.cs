/*
 * Shows the player's experience as a level number plus a radial bar filled with the progress
 * inside that level. The tracked amount is total experience, converted to a level and remaining
 * experience on every redraw. A value change animates from the last drawn value toward the new
 * target through repeated updateValue calls and pulses the level label. A click toggles an extra
 * info panel.
 */
using Cocos2D;
using GarnoVik.Loading;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class PlayerExpCircleCounter : ResourceCounter
{
	private Image _radialImage;
	private double _lastXPValue;
	private double _lastLevelValue;
	private PlayerExperienceAditionalInfo _aditionalInfo;

	protected override void Awake()
	{
		base.Awake();
		// The inherited slider is reset to unit scale and its reference cleared; the bar image
		// found by name takes its place.
		this._sliderResourceGUI.transform.localScale = Vector3.one;
		this._sliderResourceGUI = null;
		this._radialImage = this.transform.Find("bar").GetComponent<Image>();
		this._aditionalInfo = this.transform.Find("AditionalInfo").GetComponent<PlayerExperienceAditionalInfo>();
		this.closeAditionalInfo();
	}

	protected override void changeVarValue()
	{
		int currLvl;
		int remain;
		PowerLevelExperienceModel.getLevelAndRemainingXP((int)this._currentAmount, out currLvl, out remain);
		if (this._lastLevelValue != currLvl)
		{
			this._currentResourceText.text = currLvl.ToString();
			this._lastLevelValue = currLvl;
		}
		this._maxAmount = PowerLevelExperienceModel.getMaxXP(currLvl);
		this._tempFloat = ((float) remain / (float) this._maxAmount);
		// A maximum of zero gives an infinite fraction, which is shown as an empty bar. For
		// example, remaining 50 with a maximum of 200 fills a quarter of the bar.
		if (double.IsPositiveInfinity(this._tempFloat) || double.IsNegativeInfinity(this._tempFloat))
		{
			this._tempFloat = 0;
		}
		if (this._radialImage == null)
		{
			this._radialImage = this.transform.Find("bar").GetComponent<Image>();
		}
		this._radialImage.fillAmount = (float) this._tempFloat;
		this._lastXPValue = this._currentAmount;
	}

	protected override void changeValues(int currentValue, int maxValue)
	{
		base.changeValues(currentValue, maxValue);
		// Restarts the animation from the last drawn value.
		this._currentAmount = this._lastXPValue;
		int currLvl;
		int remain;
		PowerLevelExperienceModel.getLevelAndRemainingXP((int)this._currentAmount, out currLvl, out remain);
		this._maxAmount = PowerLevelExperienceModel.getMaxXP(currLvl);
		if (this._destinyAmount != this._currentAmount)
		{
			// The step is the per-second rate times 0.05, matching the 0.05-second repeat. So 100
			// XP over a _timeToUpgrade of 2 gives 2.5 per call, over 40 calls.
			this._step = (this._destinyAmount - this._currentAmount) / this._timeToUpgrade;
			this._step *= 0.05f;
			this.InvokeRepeating("updateValue", 0.02f,
			                      0.05f);
		}
		else
		{
			changeVarValue();
		}
		float time = 0.2f;
		CCFiniteTimeAction scaleUp = new CCScaleTo(time* 0.5f, 1.5f);
		CCFiniteTimeAction scaleDown = new CCScaleTo(time* 0.5f, 1);
			
		CCSequence middleSequence = new CCSequence(scaleUp, scaleDown);
		SingletonMono<CCActionManager>.Instance.RemoveAllActionsFromTarget(this._currentResourceText.transform);
		SingletonMono<CCActionManager>.Instance.AddAction(middleSequence, this._currentResourceText.transform,false);
	}

	private void OnDestroy()
	{
		if (StartGameFlow.reLoading || GameApplication.quitting)
			return;

		this.CancelInvoke("updateValue");
		if (Singleton<DataPersistent>.Instance.getMainPlayer() != null)
			Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().removeListener(this._resource, this.changeValues);
	}

    public void clickInExp()
    {
		if (this._aditionalInfo.isActiveAndEnabled)
		{
			this.closeAditionalInfo();
		}else{
			this.openAditionalInfo();
		}
    }

    public void openAditionalInfo()
    {
		this._aditionalInfo.updateData();
		this._aditionalInfo.show(anim: false);
    }
	
    public void closeAditionalInfo()
    {
		this._aditionalInfo.hide();
    }
}
