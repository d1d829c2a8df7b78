/*
 * Plays a looping hand gesture between two points. startAnimation resets the hand to transparent
 * at _firstPos, and GlobalTimePlanner callbacks then chain fadeIn, repeated moving steps and
 * fadeOut, which hands back to fadeIn after _delayRepetat. Each step stores the planner id of the
 * next call in _invokeId, so finishAnimation can unregister the pending callback before hiding the
 * objects and unloading the sprite.
 */
using UnityEngine;
using UnityEngine.UI;
using Cocos2D;

public class GUIHandSpell : MonoBehaviour
{
    public float _delayStarFade;
    public float _timeFadding;
    public float _timeMoving;
    public float _delayRepetat;
    public Image _hand;
    public Vector3 _firstPos;
    public Vector3 _lastPos;
    public Vector3 _offsetLastPos;

    public float _steps;

    private Vector3 _aux;
    private float _timeAux;
    private float _timeMovement;
    private int _invokeId;
    private bool _isAnimating;
    private bool _spriteSet;

    public void Start()
    {
        init();
    }

    public void init()
    {
        // Scales the offset in place by the world x scale, so each further call multiplies it
        // again.
        _offsetLastPos *= transform.lossyScale.x;
    }

    public void setSprite(bool set)
    {
        if (set)
        {
            // The sprite is loaded on demand and unloaded again in finishAnimation, tracked
            // through _spriteSet.
            _hand.sprite = Resources.Load<Sprite>("tutorial/drag_spell_pink_hand");
            _spriteSet = true;
        }
        else
        {
            Resources.UnloadAsset(_hand.sprite);
            _spriteSet = false;
        }
    }

    public void startAnimation() {
        if(!_spriteSet)
        {
            setSprite(true);
        }        

        _isAnimating = true;

        this.gameObject.SetActive(true);
        _hand.gameObject.SetActive(true);

        this.transform.position = _firstPos;
        Color color = _hand.color;
        color = new Color(1f, 1f, 1f, 0f);
        _hand.color = color;

        _invokeId = SingletonMono<GlobalTimePlanner>.Instance
            .createAndRegisterTimePlanerNow(AdminID.getNextValidID(), _delayStarFade, new InvokeTimeFinish(fadeIn), _delayStarFade).id;
    }

    public void fadeIn()
    {
        this.transform.position = _firstPos;
        Color color = _hand.color;
        color = new Color(1f, 1f, 1f, 0f);
        _hand.color = color;

        _hand.gameObject.SetActive(true);
        SingletonMono<CCActionManager>.Instance.AddAction(new CCFadeIn(_timeFadding), _hand);

        _aux = _firstPos;
        // Resets the movement clock so each loop starts again from the first point.
        _timeAux = 0f;

        _invokeId = SingletonMono<GlobalTimePlanner>.Instance
            .createAndRegisterTimePlanerNow(AdminID.getNextValidID(), _timeFadding, new InvokeTimeFinish(moving), _timeFadding).id;
    }

    public void moving()
    {
        // Advances by a fixed _steps per tick, not by real elapsed time. With _steps 0.05 and
        // _timeMoving 1, the fraction is 0.95 after 19 ticks and 1.0 after 20, which passes the
        // 0.98 check and calls fadeOut.
        _timeAux += _steps;
        _timeMovement = _timeAux / _timeMoving;
        _aux = Vector3.Lerp(_firstPos, _lastPos + _offsetLastPos, _timeMovement);
        this.transform.position = _aux;

        if (_timeMovement >= 0.98f)
        {
            fadeOut();
        }
        else
        {
            _invokeId = SingletonMono<GlobalTimePlanner>.Instance
                .createAndRegisterTimePlanerNow(AdminID.getNextValidID(), _steps, new InvokeTimeFinish(moving), _steps).id;
        }

    }

    public void fadeOut()
    {
        // Snaps to the exact target, because moving stops once the fraction passes 0.98 rather
        // than at 1.
        this.transform.position = _lastPos + _offsetLastPos;
        this.CancelInvoke("moving");
        SingletonMono<CCActionManager>.Instance.AddAction(new CCFadeOut(_timeFadding), _hand);

        // Waits for the fade plus the repeat delay before the loop starts again at fadeIn.
        _invokeId = SingletonMono<GlobalTimePlanner>.Instance
                .createAndRegisterTimePlanerNow(AdminID.getNextValidID(), _timeFadding + _delayRepetat, new InvokeTimeFinish(fadeIn), _timeFadding + _delayRepetat).id;
    }

    public void finishAnimation()
    {
        SingletonMono<GlobalTimePlanner>.Instance.unRegisterPlanner(_invokeId);
        this.gameObject.SetActive(false);
        _hand.gameObject.SetActive(false);
        _isAnimating = false;

        if (_spriteSet)
        {
            setSprite(false);
        }
    }

    public void setFirstPos(Vector3 pos) { _firstPos = pos; }

    public void setLastPos(Vector3 pos) { _lastPos = pos; }

    public bool isAnimating() { return _isAnimating; }
    
}
