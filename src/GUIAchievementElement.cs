/*
 * Fills one achievement row in the dialog's scroll. init must run first: it stores the parent
 * dialog and looks up child widgets by fixed paths. update then writes an AchievementInfo into
 * those widgets: icon, optional extra image, localized title and description, either a progress
 * bar or the claim button, and the reward amounts. The claim handler passes the row's current data
 * back to the dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using TMPro;

public class GUIAchievementElement : MonoBehaviour
{
	private Image _image;
	private Image _aditionalImage;
	private TextMeshProUGUI _tittleText;
	private TextMeshProUGUI _descriptionText;

	private GameObject _bar;
	private Image _barImage;
	private TextMeshProUGUI _barAmount;
	private GameObject _claimButton;

	private TextMeshProUGUI _rewardPointText;
	private TextMeshProUGUI _rewardGemsText;

	private GUIAchievementDialog _achievement;
	/// <summary>
	/// Achievement last shown by update. clickInClaim claims this one, so update must run before
	/// the button is pressed.
	/// </summary>
	private AchievementInfo _data;

	public void init(GUIAchievementDialog parent)
	{
		_achievement = parent;
		_image = transform.Find("Graphic/Image").GetComponent<Image>();

		_aditionalImage = transform.Find("Graphic/AditionalImage").GetComponent<Image>();

		_tittleText = transform.Find("TittleText").GetComponent<TextMeshProUGUI>();
		_descriptionText = transform.Find("DescriptionText").GetComponent<TextMeshProUGUI>();

		_bar = transform.Find("ProgressBar").gameObject;
		_barImage = transform.Find("ProgressBar/Bar").GetComponent<Image>();
		_barAmount = transform.Find("ProgressBar/AmountText").GetComponent<TextMeshProUGUI>();
		_claimButton = transform.Find("ClaimButton").gameObject;

		_rewardPointText = transform.Find("Rewards/PointRewardText").GetComponent<TextMeshProUGUI>();
		_rewardGemsText = transform.Find("Rewards/GemRewardText").GetComponent<TextMeshProUGUI>();
	}

	public void update(AchievementInfo data)
	{
		_data = data;

		Sprite spr = GarnoVikSpriteCache.Instance.spriteFrameByName(_data.model.IconSWF, _data.model.IconExportNameBase);

		_image.sprite = spr;
		checkAditionalImage(data);
		_tittleText.text = TextModel.findByNameAndReplaceLbs(_data.model.TitleTID);

		// The <count> and <target> placeholders in the description text get the target count and
		// the model's action target.
		KeyValuePair<string, string> countParam = new KeyValuePair<string, string>("<count>", _data.getTargetCount().ToString());
		KeyValuePair<string, string> targetParam = new KeyValuePair<string, string>("<target>", _data.model.ActionTarget.ToString());
		_descriptionText.text = TextModel.findByNameAndReplaceLbs(_data.model.TaskDetailsTID, countParam, targetParam);

		// A finished achievement swaps the progress bar for the claim button. The activeSelf
		// checks skip SetActive calls when the state already matches.
		if (_data.isFinish())
		{
			if (_bar.activeSelf)
			{
				_bar.SetActive(false);
			}
			if (!_claimButton.activeSelf)
			{
				_claimButton.SetActive(true);
			}
		}
		else
		{
			if (!_bar.activeSelf)
			{
				_bar.SetActive(true);
			}
			if (_claimButton.activeSelf)
			{
				_claimButton.SetActive(false);
			}
			_barAmount.text = data.currentStatus + "/" + _data.getTargetCount();
			// Fill is progress over target: 3 of 10 gives 0.3. Both sides are cast to float so the
			// division is not done in integers.
			_barImage.fillAmount = (float)data.currentStatus / (float)_data.getTargetCount();
		}

		_rewardPointText.text = _data.model.AchievementPoints.ToString();
		_rewardGemsText.text = _data.model.GemsReward.ToString();
	}

	private void checkAditionalImage(AchievementInfo data)
	{
		// Only upgrade achievements whose ActionData is this exact tower string get the extra
		// crystal image. Every other row hides it, so a reused row does not keep it.
		if (data.model.Action == "ach_upgrade" &&
			data.model.ActionData == "Mana Charge Tower")
		{
			aditionaInfoForManaChargeTower(data);
		}
		else
		{
			_aditionalImage.gameObject.SetActive(false);
		}
	}

	private void aditionaInfoForManaChargeTower(AchievementInfo data)
	{
		_aditionalImage.gameObject.SetActive(true);
		string imageName = "mana_charge_crystal";
		_aditionalImage.sprite = GarnoVikSpriteCache.Instance.getBuildingSprite(imageName);
		_aditionalImage.SetNativeSize();
		// Reads the last two characters of the model name as a number, so the name must end in two
		// digits or int.Parse throws. A name ending "03" gives 3, and every id takes the default
		// position (40, 58).
		int id = int.Parse(data.model.Name.Substring(data.model.Name.Length - 2, 2));
		switch (id)
		{
			default:
				_aditionalImage.transform.localPosition = new Vector3(40f, 58f, 0f);
				break;
		}
	}

	public void clickInClaim()
	{
		_achievement.claim(_data);
	}
}
