using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A shared progress bar over an entity under construction or upgrade: the "Bar" image fills with
/// the work done and the "Text" label shows the time left, both read from the controller's bar
/// helper.
/// </summary>
public class BHUDUpgradeBarParent : BHUD
{
	private Image _bar;
	private TextMeshProUGUI _text;
	private BarHelper _barHelper;

	public override void init()
	{
		base.init();
		if (_bar == null)
		{
			_bar = transform.Find("Bar").GetComponent<Image>();
			_text = transform.Find("Text").GetComponent<TextMeshProUGUI>();
		}
	}

	public void setupWith(BattleMapGameEntity battleMapEntity, bool selected)
	{
		if (selected)
		{
			_bmEntity = battleMapEntity;
			_barHelper = battleMapEntity.getController().getBarHelper();
			setPositionInMiddleTop();
			updateBar();
			show();
		}
		else
		{
			hide();
			_bmEntity = null;
			_barHelper = null;
		}
	}

	public BattleMapGameEntity getBattleMapEntity()
	{
		return _bmEntity;
	}

	private void LateUpdate()
	{
		updateBar();
	}

	private void updateBar()
	{
		if (_barHelper == null)
		{
			return;
		}
		_bar.fillAmount = _barHelper.getPertentageCompletedInversed();
		_text.text = TimeUtils.getTimeString(_barHelper.getRemainingTime());
	}
}
