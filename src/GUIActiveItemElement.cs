/*
 * One row of the active-item dialog: it shows an item's card, its category cost and icon, and, for
 * items that are not units, a remaining-time label updated every second. init caches the child
 * components once and stores the owning dialog; updateData then fills them from an Item. Info and
 * remove clicks are forwarded to the owning dialog. A two-stage flip swaps between the item face
 * and a description face: firstAnimation squeezes the visible face to zero width, a timer calls
 * secondAnimation to swap and widen the other face, and a second timer calls finishAnims to toggle
 * _showingInfo.
 */
using Cocos2D;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GUIActiveItemElement : MonoBehaviour
{
	GUIActiveItemDialog _parent;
    GUIItemItemNormal _normalObject;
    Item _item;

    TextMeshProUGUI _categoryCost;
    Image _imageCategory;

    GameObject _timeObject;
    TextMeshProUGUI _remainingTime;
    /// <summary>
    /// Planner that GlobalTimePlanner holds under the item behavior's planner id; it drives the
    /// remaining-time text.
    /// </summary>
    TimePlanner _timePlan;

    bool _initialized = false;

    Transform _itemTransform;
    Transform _infoTransform;
    TextMeshProUGUI _infoText;

    /// <summary>
    /// Tells which face is visible. It flips only in finishAnims, so both animation stages read the
    /// value from before the flip.
    /// </summary>
    public bool _showingInfo = false;
    public bool _doingAnim = false;
    public float _animTime = 0.3f;

    public void init(GUIActiveItemDialog dialog)
    {
		// The dialog is assigned before the early return, so a reused row points to the dialog
		// that is using it now.
		_parent = dialog;

        // A row that was already initialized skips the Find lookups.
        if (_initialized) return;

		_normalObject = transform.Find("Item/ItemElementNormal").GetComponent<GUIItemItemNormal>();
		_normalObject.init(null, 0);

        _itemTransform = transform.Find("Item");
        _infoTransform = transform.Find("ItemInfo");
        _infoText = _infoTransform.Find("Text").GetComponent<TextMeshProUGUI>();
        _infoTransform.gameObject.SetActive(false);

		_imageCategory = transform.Find("CategoryImage").GetComponent<Image>();
		_categoryCost = transform.Find("CategoryCost").GetComponent<TextMeshProUGUI>();

		_timeObject = transform.Find("RemainingTime").gameObject;
		_remainingTime = transform.Find("RemainingTime/Remaining").GetComponent<TextMeshProUGUI>();

        _initialized = true;
    }

    public void updateData(Item item)
    {
        TimePlanner plan = item.getBehavior().getTimePlanner();
		// The comparison is case-insensitive through ToUpper; a category of "units" becomes
		// "UNITS", which matches, so the timer is hidden.
		if (item.getCategory().ToUpper().CompareTo(EItemCategory.UNITS.ToString()) != 0)
		{
			_timeObject.SetActive(true);
			_timePlan = SingletonMono<GlobalTimePlanner>.Instance.findTimePlanner(plan.id);
		}
		else
		{
			_timeObject.SetActive(false);
		}
        _item = item;
        _normalObject.updateData(item.getModel());

        // An empty replacement array resolves the description key without substitutions.
        string text = TextModel.findByNameAndReplaceLbs(_item.getModel().ItemDescription, new System.Collections.Generic.KeyValuePair<string, string>[] { });
        _infoText.text = text;

        _categoryCost.text = item.getBehavior().getCategoryCost().ToString();
		_imageCategory.sprite = item.getCategorySprite();
	}

    public void clickInInfo()
    {
        _parent.clickInInfo(_item.getModel());
    }

    public void firstAnimation()
    {
        _doingAnim = true;

        // Scales to (0, 1), so only the width collapses, over _animTime seconds.
        CCScaleTo scale = new CCScaleTo(_animTime, 0f, 1f);
        if(!_showingInfo)
        {
            SingletonMono<CCActionManager>.Instance.AddAction(scale, _itemTransform);
        }
        else
        {
            SingletonMono<CCActionManager>.Instance.AddAction(scale, _infoTransform);
        }
        // The timer has the same duration as the shrink, so secondAnimation fires as it ends.
        SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), _animTime,
            new InvokeTimeFinish(secondAnimation), 1f);
    }

    public void secondAnimation()
    {
        if(!_showingInfo)
        {
            _itemTransform.gameObject.SetActive(false);

            // The incoming face starts at zero width before it is activated, so it widens into
            // view instead of appearing at full size.
            _infoTransform.transform.localScale = new Vector3(0f, 1f, 1f);
            _infoTransform.gameObject.SetActive(true);

            SingletonMono<CCActionManager>.Instance.AddAction(new CCScaleTo(_animTime, 1f, 1f), _infoTransform);
        }
        else
        {
            _infoTransform.gameObject.SetActive(false);

            _itemTransform.transform.localScale = new Vector3(0f, 1f, 1f);
            _itemTransform.gameObject.SetActive(true);

            SingletonMono<CCActionManager>.Instance.AddAction(new CCScaleTo(_animTime, 1f, 1f), _itemTransform);
        }

        SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), _animTime,
            new InvokeTimeFinish(finishAnims), 1f);
    }

    private void finishAnims()
    {
        _doingAnim = false;
        // The flip is recorded only after both stages finish.
        _showingInfo = !_showingInfo;
    }

    public void clickInRemoveItem()
	{
        _parent.clickInDestroyItem(_item);
	}

	private void OnEnable()
	{
		// Unity stops coroutines when an object is disabled, so the ticker restarts on each
		// enable, and only if a planner is set.
		if (_timePlan != null)
		{
			StartCoroutine(updateCorutine());
		}
	}

	private IEnumerator updateCorutine()
	{
		// Runs until the row is disabled or destroyed, updating the text once per second.
		while (true)
		{
			_remainingTime.text = TimeUtils.getTimeString(_timePlan.remainingTotalTimeSec);
			yield return new WaitForSeconds(1);
		}
	}

    public Item getItem()
    {
        return _item;
    }
}
