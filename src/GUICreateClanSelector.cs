/*
 * Runs a horizontal carousel of the children under Mask/Objects with a 1-based, wrapping index.
 * Each arrow click starts a CCMoveBy slide of one step, blocks further clicks through _moving, and
 * registers a timer that calls finishMove when the slide ends. finishMove snaps the container back
 * one step and moves an end child to the other end, so the container returns to its start position
 * while the child order rotates. hide cancels a running slide and jumps straight to that end
 * state. Subclasses and listeners learn the new index through newIndex and OnNewIndex.
 */
using Cocos2D;
using UnityEngine;

public class GUICreateClanSelector : MonoBehaviour
{
    public delegate void NewIndex(int newIndex, int totalIndex);
    public NewIndex OnNewIndex;

    protected RectTransform _listObjects;
    /// <summary>
    /// The index is 1-based. _totalElements must be positive before any arrow is clicked, because
    /// both index updates take a modulo by it.
    /// </summary>
    protected int _currentIndex = 1;
    protected int _totalElements;

    public float _distanceX = 140;
    public float _animDuration = 0.2f;

    private bool _moving;
    private bool _toLeft;
    private Vector3 _startPosition;

    /// <summary>
    /// Id of the finish timer, kept so that hide can unregister it.
    /// </summary>
    private int _invokeId;

    public virtual void initElements(int initialIndex = 1, bool disableButtons = false)
    {
        _listObjects = transform.Find("Mask/Objects").GetComponent<RectTransform>();
        _currentIndex = initialIndex;
        disableArrows(disableButtons);
    }

    public virtual void newIndex(bool left)
    {
        if (OnNewIndex != null)
            OnNewIndex(_currentIndex, _totalElements);
    }

    public void clickInRightButton()
    {
        if (_moving)
        {
            return;
        }

        _startPosition = _listObjects.position;
        // The step is multiplied by lossyScale.x so the slide covers one slot even when the
        // selector is scaled.
        SingletonMono<CCActionManager>.Instance.AddAction(new CCMoveBy(_animDuration, Vector2.right * _distanceX * transform.lossyScale.x), _listObjects);
        _moving = true;
        _toLeft = false;

        _invokeId = SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(
            AdminID.getNextValidID(),
            _animDuration,
            new InvokeTimeFinish(new Battle(finishMove)),
            _animDuration).id;

        // Steps down with wraparound. With 5 elements, index 1 becomes -1 and then 1 + (5 - 1) % 5
        // = 5; index 3 becomes 1 and then 1 + 6 % 5 = 2. Adding _totalElements keeps the modulo
        // operand non-negative.
        _currentIndex-=2;
        _currentIndex = 1 + (_totalElements + _currentIndex) % _totalElements;
        newIndex(true);
    }

    public void clickInLeftButton()
    {
        if (_moving)
        {
            return;
        }

        _startPosition = _listObjects.position;
        SingletonMono<CCActionManager>.Instance.AddAction(new CCMoveBy(_animDuration, Vector2.right * -_distanceX * transform.lossyScale.x), _listObjects);
        _moving = true;
        _toLeft = true;
        _invokeId = SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(
            AdminID.getNextValidID(),
            _animDuration,
            new InvokeTimeFinish(new Battle(finishMove)),
            _animDuration).id;
        // Steps up with wraparound. With 5 elements, index 5 becomes 1 + 0 = 1 and index 2 becomes
        // 3.
        _currentIndex = 1 + _currentIndex%_totalElements;
        newIndex(false);
    }

    private void finishMove()
    {
        _moving = false;

        // The offset reverses the slide that just ended, and the sibling move puts the child that
        // scrolled out of view on the opposite side.
        if (_toLeft)
        {
            _listObjects.position += Vector3.right * _distanceX * transform.lossyScale.x;
            _listObjects.GetChild(0).SetAsLastSibling();
        }
        else
        {
            _listObjects.position += Vector3.right * -_distanceX * transform.lossyScale.x;
            _listObjects.GetChild(_listObjects.childCount - 1).SetAsFirstSibling();
        }
    }

    private void disableArrows(bool disableButtons)
    {
        foreach (UIButton button in GetComponentsInChildren<UIButton>())
        {
            button.interactable = !disableButtons;
        }
    }

    public void hide()
    {
        SingletonMono<GlobalTimePlanner>.Instance.unRegisterPlanner(_invokeId);
        SingletonMono<CCActionManager>.Instance.RemoveAllActionsFromTarget(_listObjects);
        if (_moving)
        {
            // Puts the container where the slide would have ended before finishMove shifts it
            // back, so a cancelled slide leaves the same state as a finished one.
            _listObjects.position = _startPosition + Vector3.right * (_toLeft ? -_distanceX : _distanceX) * transform.lossyScale.x;
            finishMove();
        }
    }
}
