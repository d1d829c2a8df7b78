/*
 * Runs the in-progress panel for the research running in the lab. init caches the child components
 * plus the researched item's big sprite, name and TID. updateData shows "<name> <Level> <next
 * level>", then refreshes the remaining time and the gem cost once a second until the panel is
 * disabled. The finish-now button opens a confirmation whose texts and button amount read getGems
 * live. On accept, the gems are spent and the dialog is told to finish the research.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GUIResearchLabProduction : MonoBehaviour
{
    private GUIResearchLabDialog _researchLabDialog;
    private ICommonModel _elemntResearching;
    private TextMeshProUGUI _upgradingText;
    private Image _graphic;
    private TextMeshProUGUI _finishNowCost;
    private TextMeshProUGUI _time;
    private TimePlanner _timePlanner;

    private TID _tidUpgrading;
    private string _nameUpgrading;

    private int _invokeId;

    public void init(GUIResearchLabDialog parent, ICommonModel model)
    {
        init(parent);
        _elemntResearching = model;
        Sprite sprite = _elemntResearching.getUIBigSprite();
        _graphic.sprite = sprite;
        _nameUpgrading = TextModel.findByNameAndReplaceLbs(_elemntResearching.getNameTID());
        _tidUpgrading = _elemntResearching.getTID();
    }

    private void init(GUIResearchLabDialog parent)
    {
        _researchLabDialog = parent;
        _upgradingText = transform.Find("UpgradingUnitText").GetComponent<TextMeshProUGUI>();
        _time = transform.Find("TimeText").GetComponent<TextMeshProUGUI>();
        _graphic = transform.Find("ItemImage").GetComponent<Image>();
        _finishNowCost = transform.Find("FinishNowButton/Cost").GetComponent<TextMeshProUGUI>();
    }

    public void updateData(TimePlanner timePlanner)
    {
        _timePlanner = timePlanner;

        // The label shows the level being researched, which is the stored level plus one. For
        // example, 2 becomes 3.
        int newLevel = (int) Singleton<DataPersistent>.Instance.getMainPlayer().getReserachInfo().getLevel(_tidUpgrading) + 1;
        string level = TextModel.findByNameAndReplaceLbs(TID.TID_WORD_LEVEL);
        _upgradingText.text = _nameUpgrading + " " + level + " " + newLevel;
        // One refresh runs now so that the texts are correct before the first repeat one second
        // later.
        updateEverySecond();

        // The method is invoked by its string name, so renaming updateEverySecond would stop these
        // repeats.
        InvokeRepeating("updateEverySecond", 1, 1);
    }

    private void updateEverySecond()
    {
        _time.text = TimeUtils.getFullTimeString(_timePlanner.remainingTotalTimeSec);
        _finishNowCost.text = getGems().ToString();
    }

    private int getGems()
    {
        // The cost comes from the seconds left at each call, so it falls as the research proceeds.
        return Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().gemsForTime((float)_timePlanner.remainingTotalTimeSec);
    }

    public void clickInFinishNow()
    {
        GUIConfirmationDialogInfo dialogInfo = new GUIConfirmationDialogInfo();
        dialogInfo.headerText = TID.TID_FINISH_NOW_HEADER;
        dialogInfo.mainText = TID.TID_FINISH_NOW_UPGRADE;
        string name = TextModel.findByNameAndReplaceLbs(_elemntResearching.getNameTID());
        dialogInfo.mainTextParameters.Add(new KeyValuePair<string, string>("<current>", name));
        dialogInfo.mainTextParameters.Add(new KeyValuePair<string, string>("<numberToUpdate>", getGems().ToString()));
        // Handing getGems itself to the confirmation lets the dialog's text and button amount
        // follow the shrinking cost.
        dialogInfo.methodUpdateText = getGems;
        dialogInfo.buttonAmountMethod = getGems;
        dialogInfo.updateText = true;
        dialogInfo.acceptMethod = acceptFinishNow;

        GUIManager.Instance.showConfirmationDialog(dialogInfo);
    }

    private void acceptFinishNow()
    {
        // The price is taken again at the moment of acceptance, not at the moment the confirmation
        // opened.
        int gems = getGems();

        // The research is finished only if the gem spend succeeds.
        if (GUIManager.Instance.spendGems(gems, _researchLabDialog.getDialog()))
        {
            _researchLabDialog.clickInFinishNow(gems);
        }
    }

    private void OnDisable()
    {
        // Stops the repeating refresh whenever the panel is disabled, for example when the dialog
        // switches to the no-production panel.
        CancelInvoke();
    }
}
