/*
 * Shows the main player's achievements in a recycled scroll list and handles claiming their
 * rewards. init caches the points label and the scroll, and hands each pooled row a reference to
 * this dialog. updateData fetches the achievement system, writes the points total and rebuilds
 * _listAchievements with finished entries first, each group in descending priority. The scroll
 * then asks updateScroll to fill or hide the row at each position. claim applies the rewards and
 * rebuilds everything.
 */
using UnityEngine;
using System.Collections.Generic;
using TMPro;
using PelriTor.Framework.TriggerSys;
using Warlanders.Networking;

public class GUIAchievementDialog : GUIDialogContent
{
	private TextMeshProUGUI _achievementAmount;
	/// <summary>
	/// Display order that updateScroll indexes by row position. It is replaced on every rebuild.
	/// </summary>
	private List<AchievementInfo> _listAchievements;

	private UIInfiniteScroll _scroll;

	private AchievementSys _achievementSys;

	protected override void init()
	{
		base.init();
		_achievementAmount = transform.Find("Top/Bar/Text").GetComponent<TextMeshProUGUI>();
		_scroll = transform.Find("Bot/Scroll").GetComponent<UIInfiniteScroll>();

		initElements();
	}

	private void initElements()
	{
		foreach (Transform element in _scroll.content)
		{
			element.GetComponent<GUIAchievementElement>().init(this);
		}
	}

	protected override void updateData()
	{
		_achievementSys = Singleton<DataPersistent>.Instance.getMainPlayer().getAchievementSys();
		updateAchievement();
		updateContaintList();
	}

	private void updateAchievement()
	{
		int points = _achievementSys.getAchievementsPoints();
		_achievementAmount.text = points.ToString();
	}

	public void updateContaintList()
	{
		Dictionary<TAction, List<AchievementInfo>> allAch = _achievementSys.getAllAchivementsInProgress();
		List<AchievementInfo> isFinish = new List<AchievementInfo>();
		List<AchievementInfo> notFinish = new List<AchievementInfo>();

		foreach (var actionTypeList in allAch)
		{
			for (int i = actionTypeList.Value.Count - 1; i >= 0; --i)
			{
				if (actionTypeList.Value[i].isFinish())
				{
					isFinish.Add(actionTypeList.Value[i]);
				}
				else
				{
					notFinish.Add(actionTypeList.Value[i]);
				}
			}
		}
		// List.Sort is unstable, so achievements with equal priority have no guaranteed order in
		// the result.
		isFinish.Sort(sortAchievementByPriority);
		notFinish.Sort(sortAchievementByPriority);

		_listAchievements = new List<AchievementInfo>();
		_listAchievements.AddRange(isFinish);
		_listAchievements.AddRange(notFinish);

		int total = _listAchievements.Count;
		_scroll.SetNumElements(total);
		_scroll.moveTop();
	}

	/// <summary>
	/// Orders by descending priority: priority 5 sorts ahead of 3, and equal priorities compare as
	/// 0.
	/// </summary>
	int sortAchievementByPriority(AchievementInfo ach1, AchievementInfo ach2)
	{
		if (ach1.model.Priority > ach2.model.Priority)
		{
			return -1;
		}
		else if (ach1.model.Priority < ach2.model.Priority)
		{
			return 1;
		}
		return 0;
	}

	public void updateScroll(GameObject toUpdate, int pos)
	{
		// A position past the end of the list, such as pos 7 with six achievements, hides the row
		// rather than filling it.
		if (pos >= _listAchievements.Count)
		{
			if (toUpdate.activeSelf)
			{
				toUpdate.SetActive(false);
			}
		}
		else
		{
			if (!toUpdate.activeSelf)
			{
				toUpdate.SetActive(true);
			}
			toUpdate.GetComponent<GUIAchievementElement>().update(_listAchievements[pos]);
		}
	}

	public override void hide()
	{
		base.hide();
	}

	public void claim(AchievementInfo data)
	{
		int gemsReward = data.model.GemsReward;
		int pointsReward = data.model.AchievementPoints;

		// Points and gems are applied locally and the gem amount is sent through Client as the
		// third AddResource field. The achievement is removed before updateData redraws the list
		// and points.
		Singleton<DataPersistent>.Instance.getMainPlayer().getAchievementSys().addAchievementsPoints(pointsReward);
		Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().modifyCurrentValue(EResource.GEMS, gemsReward, null);
		Client.sendCmd(CMD.AddResource, this, new string[] { "0", "0", gemsReward.ToString(), "0" });
		Singleton<DataPersistent>.Instance.getMainPlayer().getAchievementSys().removeAchievements(data, true);
		EffectManager.Instance.addEffectAndPlay("Open treasure Box");

		updateData();
	}
}
