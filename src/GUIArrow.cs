/*
 * Runs a looping bob on an arrow: startAnimation activates the object and adds a Cocos2D action
 * that moves it by _movementPosition and back to where it stood, repeating forever.
 * finishAnimation removes that action and hides the object. Set the position, offset and duration
 * before startAnimation, since it captures the start position.
 */
using Cocos2D;
using UnityEngine;

public class GUIArrow : MonoBehaviour
{
    public float _animationDuration;
    public Vector3 _movementPosition;
    private Vector3 _initialPos;
    private bool _isAnimating;

    private void Start()
    {
        // Skips hiding when startAnimation already ran before Start, so an arrow started early
        // stays visible.
        if (!_isAnimating)
            init();
    }

    public virtual void init()
    {
        show(false);
    }

    public void show(bool show)
    {
        if (show)
        {
            startAnimation();
        }
        else
        {
            finishAnimation();
        }
    }

    public void startAnimation()
    {
        this.gameObject.SetActive(true);
        _initialPos = transform.position;

        CCMoveBy moveBackward = new CCMoveBy(_animationDuration, _movementPosition);
        // With the arrow at (0, 0, 0), a movement of (0, 25, 0) and a duration of 0.4, it rises to
        // y 25 in 0.4 s and returns in 0.4 s, so one cycle takes 0.8 s.
        CCMoveTo moveForward = new CCMoveTo(_animationDuration, _initialPos);
        CCSequence moveAction = new CCSequence(moveBackward, moveForward);
        CCRepeatForever moveForever = new CCRepeatForever(moveAction);

        SingletonMono<CCActionManager>.Instance.AddAction(moveForever, transform);
        _isAnimating = true;
    }

    public void finishAnimation()
    {
        SingletonMono<CCActionManager>.Instance.RemoveAllActionsFromTarget(transform);
        this.gameObject.SetActive(false);
        _isAnimating = false;
    }

    public void setPosition(Vector3 position) { transform.position = position; }

    public void setMovements(Vector3 movement) { _movementPosition = movement; }

    public void setTime(float time) { _animationDuration = time; }

    public bool isAnimated() { return _isAnimating;  }
}
