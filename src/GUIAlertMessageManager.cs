/*
 * Keeps a capped stack of alert messages taken from the GUI message pool. Each new message appears
 * at the manager's position, and older ones are pushed up by a fixed distance. Once the cap is
 * reached, the oldest message is reused instead of taking a new one from the pool. The manager
 * registers itself with BothGUIManager in Start, so messages sent before then are dropped.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Cocos2D;

public class GUIAlertMessageManager : MonoBehaviour
{
    public int _maxMessages = 10;
    public float _timeToDisapear;
    public float _distance;
    private BothGUIManager _bothGUIManager;
    private List<GUIAlertMessage> _alertMessages;
    private Vector3 _distBetweenMessages;
    private Transform _transform;

    void Start()
    {
        _bothGUIManager = SingletonMono<BothGUIManager>.Instance;
        _bothGUIManager.setAlertMessages(this);

        _transform = transform;
		// The spacing is purely vertical; for example, a _distance of 30 shifts every existing
		// message by (0, 30, 0) for each new one.
		_distBetweenMessages = (Vector3)(Vector2.up * _distance);
        _alertMessages = new List<GUIAlertMessage>();

        // The handler is removed before it is added, so clearAllMessages stays subscribed at most
        // once to the action manager's reset.
        SingletonMono<CCActionManager>.Instance.onReset -= new CCActionManager.VoidEvent(clearAllMessages); 
        SingletonMono<CCActionManager>.Instance.onReset += new CCActionManager.VoidEvent(clearAllMessages);
    }

    public void addMessage(string text, Color color)
    {
        // Existing messages move up before the new one is placed at the base position, so the
        // newest message is always the bottom one.
        moveAllTop();

        GUIAlertMessage msg;
        if (_alertMessages.Count < _maxMessages)
        {
            msg = PoolSystem.guiMessagesPrefabPool.newObject().GetComponent<GUIAlertMessage>();
			msg.transform.SetParent(_transform);
			msg.transform.localScale = Vector3.one;
            msg.init(this, _timeToDisapear, transform.position, text, color);
            _alertMessages.Add(msg);
        }
        else
        {
            // Index 0 holds the oldest message, because new ones are always appended. Reusing it
            // keeps the count at _maxMessages.
            msg = _alertMessages[0];
            msg.removeEffects();
            _alertMessages.RemoveAt(0);

            // The reused message becomes the last child, so it draws above its siblings like a
            // freshly added message.
            msg.transform.SetAsLastSibling();
            msg.init(this, _timeToDisapear, transform.position, text, color);
            _alertMessages.Add(msg);
        }

        if (color == Color.red)
        {
            EffectManager.Instance.addEffectAndPlay("Error Msg", 0, 0, 0, 0, 0, null);
        }
    }

    public void moveAllTop()
    {
        for (int i = 0; i < _alertMessages.Count; i++)
        {
            _alertMessages[i].modifyPosition(_distBetweenMessages);
        }
    }
   
    public void removeMessage(GUIAlertMessage alertMessage)
    {
        _alertMessages.Remove(alertMessage);
        PoolSystem.guiMessagesPrefabPool.free(alertMessage.gameObject);
    }

    public void clearAllMessages()
    {
        // The loop runs backwards because removeMessage deletes each entry from the same list.
        for(int i = _alertMessages.Count-1; i >= 0 ; i--)
        {
            removeMessage(_alertMessages[i]);
        }
        _alertMessages.Clear();
    }
}
