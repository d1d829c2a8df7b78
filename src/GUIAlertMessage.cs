/*
 * Shows one pooled alert line. It sets the line's text, colour and position, then lets it fade out
 * after a delay through the Cocos2D action manager. Pooling, list order and removal are handled by
 * the owning GUIAlertMessageManager.
 */
using UnityEngine;
using TMPro;
using Cocos2D;

public class GUIAlertMessage : MonoBehaviour
{
    private GUIAlertMessageManager _messageManager;
    private Transform _transform;
    private TextMeshProUGUI _text;
    private int _invokeId;
    public float _timeToFade = 1.0f;

    public void init(GUIAlertMessageManager messageManager, float time, Vector3 position, string text, Color color)
    {
        _transform = transform;
        _messageManager = messageManager;

        _text = transform.Find("Text").GetComponent<TextMeshProUGUI>();
        _text.text = text;
        _text.color = color;
        _transform.position = position;

        // A pooled object reused from the manager may still run its previous fade; that fade is
        // cleared so that only the new sequence affects the text.
        if (SingletonMono<CCActionManager>.Instance.NumberOfRunningActionsInTarget(_text) > 0)
        {
            SingletonMono<CCActionManager>.Instance.RemoveAllActionsFromTarget(_text);
        }

        // The text stays fully visible for the given delay and then fades over _timeToFade. For
        // example, a delay of 2 and a fade time of 1 leave it fully faded 3 seconds after init.
        CCFiniteTimeAction delay = new CCDelayTime(time);
        CCFiniteTimeAction fadeOut = new CCFadeOut(_timeToFade);
        CCSequence seq = new CCSequence(delay, fadeOut);
        SingletonMono<CCActionManager>.Instance.AddAction(seq, _text);
    }

    public void removeEffects()
    {
        SingletonMono<CCActionManager>.Instance.RemoveAllActionsFromTarget(_text);
    }

    public void removeMessage()
    {
        // Hands the message back to the manager, which drops it from its list and frees its
        // GameObject to the pool.
        _messageManager.removeMessage(this);        
    }

    public void modifyPosition(Vector3 modifyPos)
    {
        _transform.localPosition += modifyPos;
    }
}
