using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the player's crown count, the league sprite for that count and a badge with the number of
/// earned but uncollected gem rewards, all refreshed together each time the battle map scene loads.
/// </summary>
public class GUICrownCounter : MonoBehaviour
{
    private Image _image;
    private TextMeshProUGUI _text;
    private GameObject _notificationBadge;
    private TextMeshProUGUI _notificationBadgeText;

    public GUICrownCounter() { }

    void Start()
    {
        // Child paths are resolved once; if a child is missing, Find returns null and the chained
        // GetComponent or gameObject access throws.
        _text = transform.Find("Text/Text").GetComponent<TextMeshProUGUI>();
        _image = transform.Find("Symbol").GetComponent<Image>();
        _notificationBadge = transform.Find("RankingButton/NotificationBadge").gameObject;
        _notificationBadgeText = transform.Find("RankingButton/NotificationBadge/NotificationBadgeText").GetComponent<TextMeshProUGUI>();

        // Start runs no refresh, so the counter, sprite and badge keep their scene defaults until
        // this event first fires.
        SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded += new SceneManager.Loaded(sceneloaded);
    }

    protected virtual void sceneloaded()
    {
        changeValue();
        changeLeagueImage();
        updateNotificationBadge();
    }

    private void changeValue()
    {
        int crowns = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getCrowns();
        _text.text = crowns.ToString();
    }

    private void changeLeagueImage()
    {
        int crowns = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getCrowns();
        // The league is chosen from the crown count alone, and its ExportName is the key for the
        // GUI sprite.
        LeaguesModel leaguesModel = LeaguesModel.getByCrowns(crowns);
        _image.sprite = SpriteCache<GarnoVikSpriteCache>.Instance.getGUISprite(leaguesModel.ExportName);
    }

    public void updateNotificationBadge()
    {
        // Counts gem-type honor rows the player has earned but not yet collected.
        int __needToCollect = 0;

        Honor __honor = Singleton<DataPersistent>.Instance.getMainPlayer().getHonor();
        int __honorValue = __honor.getPoints();

        HonorModel[] __honorModels = HonorModel.getAllExcelRows();
        // Rows are scanned in table order and the scan stops at the first row whose Points is
        // above the player's honor, so later rows are never counted. With honor 200, a row of 200
        // points is earned.
        for (int __i = 0; __i < __honorModels.Length && __honorValue >= __honorModels[__i].Points; __i++)
        {
            if (!__honorModels[__i].IsGemsType)
            {
                continue;
            }

            // A gem row's Name is parsed as the collected-pack index, so a non-numeric Name throws
            // a FormatException.
            if (!__honor.isGemsPackCollectedHonorIndx(int.Parse(__honorModels[__i].Name)))
            {
                __needToCollect++;
            }
        }

        // A count of zero hides the badge; for example, two uncollected gem rows show it with "2".
        if (__needToCollect <= 0)
        {
            _notificationBadge.SetActive(false);
        }
        else
        {
            _notificationBadge.SetActive(true);
            _notificationBadgeText.text = __needToCollect.ToString();
        }
    }

    /// <summary>
    /// Button handler that opens the league dialog.
    /// </summary>
    public void clickInInfo()
    {
        SingletonMono<GUIManager>.Instance.openDialog(GUIManager.EDialogs.LeagueDialog);
    }

    /// <summary>
    /// Button handler that opens the ranking dialog.
    /// </summary>
    public void clickInRankingButton()
    {
        SingletonMono<GUIManager>.Instance.openDialog(GUIManager.EDialogs.RankDialog);
    }
}
