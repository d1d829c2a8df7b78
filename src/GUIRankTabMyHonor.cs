/*
 * Drives the personal-honor tab of the rank dialog: an upper scroll list of the player's honor
 * tiers and a lower list of clan honor tiers, shown only when the player has a clan. init caches
 * the UI nodes and then builds both lists, either at once or after the battle map scene loads.
 * Both lists reuse a fixed set of child elements, filled by index from the loaded rows. The scroll
 * views are given the full row count, and the public update methods fill any given element for a
 * given row position. updateData re-reads player and clan honor and refreshes both lists.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using GarnoVik.LeaderBoard;

public class GUIRankTabMyHonor : MonoBehaviour
{
    public GUIRankDialog _rankDialog;
    public GUIRankMyHonorElement _prefabElemnt;
    private int _currentHonor;
    private int _currentClanHonor;
    private HonorModel[] _allHonor;
    private ClanHonorModel[] _allClanHonor;
    private Transform _topList;
    private Transform _botList;
    private GameObject _noClan;
    private GameObject _clan;
    private TextMeshProUGUI _currentHonorText;
    private TextMeshProUGUI _currentHonorClanText;
    private HonorModel _currentModel;
    private ClanHonorModel _currentClanModel;
    private ClanInfo _clanInfo;

    public void init(GUIRankDialog parent)
    {
       
        _rankDialog = parent;
        _topList = transform.Find("Top/Scroll/Content");
        _currentHonorText = transform.Find("Top/CurrentHonor/HonorText").GetComponent<TextMeshProUGUI>();

        _clan = transform.Find("Bot/Clan").gameObject;
        _noClan = transform.Find("Bot/NoClan").gameObject;
        _botList = transform.Find("Bot/Clan/Scroll/Content");
        _currentHonorClanText = transform.Find("Bot/Clan/CurrentHonor/HonorText").GetComponent<TextMeshProUGUI>();

        // While the game is still starting, building is deferred until the battle map scene has
        // loaded, because both builders read player data; each builder removes its own handler, so
        // it runs only once.
        if(SingletonMono< SceneManager>.Instance.isStartingTheGame())
        {
            SceneManager.Instance.OnBattleMapSceneWasLoaded += generateTopBar;
            SceneManager.Instance.OnBattleMapSceneWasLoaded += generateBotBar;
        }
        else
        {
            generateTopBar();
            generateBotBar();
        }
    }

    private void generateTopBar()
    {
        SceneManager.Instance.OnBattleMapSceneWasLoaded -= generateTopBar;
        _allHonor = BaseModel<HonorModel>.getAllExcelRows();

        _currentHonor = DataPersistent.Instance.getMainPlayer().getHonor().getPoints();
        // The row whose Name equals this model's Name is highlighted as the player's next tier.
        _currentModel = HonorModel.getNextHonorModel(_currentHonor);

        _currentHonorText.text = _currentHonor.ToString();

        GUIRankMyHonorElement aux;
        int i = 0;
        // Child i shows row i, so the list must not hold more children than _allHonor has rows.
        foreach (Transform tAux in _topList)
        {
            aux = tAux.GetComponent<GUIRankMyHonorElement>();
            aux.init(this);
            aux.updateData(_currentHonor, _allHonor[i], _allHonor[i].Name == _currentModel.Name);
            i++;
        }

        // The scroll is given the total row count, which can exceed the number of pooled children.
        transform.Find("Top/Scroll").GetComponent<UIInfiniteScroll>().SetNumElements(_allHonor.Length);
    }

    private void generateBotBar()
    {
        SceneManager.Instance.OnBattleMapSceneWasLoaded -= generateBotBar;
        _allClanHonor = BaseModel<ClanHonorModel>.getAllExcelRows();

        GUIRankClanHonorElement aux;
        // Clan elements only receive their owner here; their data is filled by updataBotData once
        // clan info is known.
        foreach (Transform tAux in _botList)
        {
            aux = tAux.GetComponent<GUIRankClanHonorElement>();
            aux.init(this);
        }

        transform.Find("Bot/Clan/Scroll").GetComponent<UIInfiniteScroll>().SetNumElements(_allClanHonor.Length);
    }

    public void updateHonorElement(GameObject rankElement, int pos)
    {
        rankElement.GetComponent<GUIRankMyHonorElement>().updateData(_currentHonor, _allHonor[pos],  _allHonor[pos].Name == _currentModel.Name);
    }
    public void updateHonorClanElement(GameObject rankElement, int pos)
    {
        // When there is no next clan tier, an empty name is compared, so null is never
        // dereferenced.
        string currentClanHonorName = _currentClanModel == null ? string.Empty : _currentClanModel.Name;

        rankElement.GetComponent<GUIRankClanHonorElement>().updateData(_clanInfo, _currentClanHonor, _allClanHonor[pos], _allClanHonor[pos].Name == currentClanHonorName);
    }

    /// <summary>
    /// Top list first, then clan list; each re-reads its source data before redrawing.
    /// </summary>
    public void updateData()
    {
        updataTopData();
        updataBotData();
    }

    private void updataTopData()
    {
        // Points are re-read on every refresh so the highlighted tier follows progress made since
        // the list was built.
        _currentHonor = DataPersistent.Instance.getMainPlayer().getHonor().getPoints();
        _currentModel = HonorModel.getNextHonorModel(_currentHonor);

        _currentHonorText.text = _currentHonor.ToString();

        GUIRankMyHonorElement aux;
        int i = 0;
        foreach (Transform tAux in _topList)
        {
            aux = tAux.GetComponent<GUIRankMyHonorElement>();
            aux.init(this);
            aux.updateData(_currentHonor, _allHonor[i], _allHonor[i].Name == _currentModel.Name);
            i++;
        }

        // Scrolls back to the first row after the refresh.
        transform.Find("Top/Scroll").GetComponent<UIInfiniteScroll>().moveTop();
    }

    private void updataBotData()
    {
        // Without a clan, only the NoClan panel is shown and the clan fields keep their old
        // values; the activeSelf checks skip SetActive calls that change nothing.
        if(!DataPersistent.Instance.getMainPlayer().getClanSys().hasClan())
        {
            if(!_noClan.activeSelf)
            {
                _noClan.SetActive(true);
            }

            if(_clan.activeSelf)
            {
                _clan.SetActive(false);
            }
            return;
        }

        if (!_clan.activeSelf)
        {
            _clan.SetActive(true);
        }

        if (_noClan.activeSelf)
        {
            _noClan.SetActive(false);
        }
         
        // _clanInfo and _currentClanHonor are stored in fields because updateHonorClanElement
        // reuses them for rows filled later.
        _clanInfo = new ClanInfo(DataPersistent.Instance.getMainPlayer().getClanSys().getClanInfo());
        _currentClanHonor = _clanInfo.honor;
        _currentHonorClanText.text = _currentClanHonor.ToString();
        _currentClanModel = ClanHonorModel.getNextHonorModel(_currentClanHonor);
        string currentClanHonorName = _currentClanModel == null ? string.Empty : _currentClanModel.Name;

        GUIRankClanHonorElement aux;
        int i = 0;
        foreach (Transform tAux in _botList)
        {
            aux = tAux.GetComponent<GUIRankClanHonorElement>();
            aux.init(this);
            aux.updateData(_clanInfo, _currentClanHonor, _allClanHonor[i], _allClanHonor[i].Name == currentClanHonorName);
            i++;
        }

        transform.Find("Bot/Clan/Scroll").GetComponent<UIInfiniteScroll>().moveTop();
    }

    public void hide()
    {
    }

    public GUIRankDialog getRankDialog()
    {
        return _rankDialog;
    }
}
