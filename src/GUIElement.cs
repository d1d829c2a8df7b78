/*
 * Base behaviour for panels that fade and slide in and out. init hides the GameObject once, and
 * show activates it, fades its CanvasGroup in and slides it up by _distanceMove. hide runs a
 * two-pass sequence: the first pass plays the reverse animation, and the second, reached through a
 * GlobalTimePlanner timer, deactivates the object, restores its position and raises OnHide.
 * Subclasses hook activation through onEnable and onDisable.
 */
using UnityEngine;
using Cocos2D;

public class GUIElement:MonoBehaviour
{
    public delegate void VoidEvent();
    public static int TEST = 0;

    protected bool _hiden;

    public event VoidEvent OnHide;

    protected float _timeToShow = 0.2f;
    protected float _timeToHide = 0.2f;
    protected float _distanceMove = 40;
    protected int _invokeId;
    private bool _initialized;
    private bool _hiding;

    protected virtual void Awake()
    {
        if (_initialized)
            return;

        init();
    }

    public virtual void init()
    {
        if (_initialized)
            return;
        if (this.gameObject.activeSelf)
        {
            this.gameObject.SetActive(false);
        }

        _initialized = true;
    }

    public virtual void show(bool addToPopUpOpen = true)
    {
        if (!_initialized)
        {
            init();
        }
        if (!this.gameObject.activeSelf)
        {
            this.gameObject.SetActive(true);
        }

        _hiding = false;

        // Cancels any pending hide timer, so a panel shown during its hide sequence is not
        // deactivated afterwards.
        SingletonMono<GlobalTimePlanner>.Instance.unRegisterPlanner(_invokeId);
        if (!this.gameObject.activeSelf)
        {
            this.gameObject.SetActive(true);
        }

        CanvasGroup canvas = GetComponent<CanvasGroup>();
        SingletonMono<CCActionManager>.Instance.AddAction(new CCActionFadeInCanvasGroup(_timeToShow, 0, 1), canvas);

        // Drops the panel by _distanceMove, then moves it back up over _timeToShow, so it ends
        // where it started.
        transform.position += -Vector3.up * _distanceMove;
        SingletonMono<CCActionManager>.Instance.AddAction(new CCMoveBy(_timeToShow, Vector3.up * _distanceMove), transform);

        if (addToPopUpOpen && SingletonMono<GUIManager>.Instance != null)
        {
            SingletonMono<GUIManager>.Instance.setSomePopUpOpen(true);
        }
    }

    public virtual void hide(float time)
    {
        _hiding = true;
        // With _hiden set, the scheduled or direct hide call takes the final deactivate branch.
        _hiden = true;
        if (time > 0)
        {
            // The id is kept so show can unregister this timer.
            _invokeId = SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), time, new InvokeTimeFinish(hide), time).id;
        }
        else
        {
            hide();
        }
    }

    public virtual void hide()
    {
        _hiding = true;
        // First pass: starts the fade and slide out, then schedules the final pass. With
        // _timeToHide at 0.2, the final pass runs after 0.217 seconds.
        if (!_hiden)
        {
            if (_timeToHide > 0)
            {
                CCActionManager cc = SingletonMono<CCActionManager>.Instance;
                cc.AddAction(new CCActionFadeOutCanvasGroup(_timeToHide, 1, 0), GetComponent<CanvasGroup>());
                SingletonMono<CCActionManager>.Instance.AddAction(new CCMoveBy(_timeToHide, -Vector3.up * _distanceMove), transform);

                hide(_timeToHide + 0.017f);
            }
            else
            {
                hide(0);
            }
        }
        else
        {
            _hiden = false;

            if (SingletonMono<GUIManager>.Instance != null)
            {
                SingletonMono<GUIManager>.Instance.checkSomePopUpOpen(this);
            }
            this.gameObject.SetActive(false);

            _hiding = false;

            // Reset position
            if (_timeToHide > 0)
            {
                // Undoes the slide from the first pass, so the next show starts from the original
                // position; skipped when no slide was played.
                transform.position += (Vector3.up * _distanceMove);
            }

            if (OnHide != null)
            {
                OnHide();
            }
        }
    }

    public bool isHiding()
    {
        return _hiding;
    }

    public virtual bool isVisible()
    {
        return gameObject.activeSelf;
    }

    protected virtual void onEnable() { }

    protected virtual void onDisable() { }

    protected virtual void OnDestroy()
    {
        OnHide = null;
    }

    private void OnEnable()
    {
        onEnable();
    }

    private void OnDisable()
    {
        onDisable();
    }
}
