/*
 * A node in the quest graph that holds a Quest, its display state, a selection flag and a level.
 * setState and setSelected store the new value before raising their events, so listeners such as
 * QuestButtonGUI read the updated node. dispose clears all subscribers at once.
 */
using UnityEngine;
using Warlanders.Networking;


public class QuestGraphNode : GraphNode
{
    public delegate void SelectionChanged(int indx, bool selected);
    public delegate void StateChanged(State state);
    /// <summary>
    /// The first member is the enum's default value, so a new node is DoneOrEmpty until setState is
    /// called.
    /// </summary>
    public enum State
    {
        DoneOrEmpty,
        NotDoing,
        Doing,
        Complete,
        Available,
        NotAvaliable
    };

    public event SelectionChanged OnSelectionChanged;

    public event StateChanged OnStateChanged;

    private Quest quest;

    /// <summary>
    /// Changed only through setState, which raises OnStateChanged.
    /// </summary>
    private State state;

    private bool selected;

    private int level;

    public QuestGraphNode(Quest q, int indx) : base(indx)
    {
        setQuest(q);
        selected = false;
    }

    //-------------------------------------
    //--- getters & setters
    //-------------------------------------

    public void setQuest(Quest q)
    {
        quest = q;
    }

    public bool isDone()
    {
        return state == QuestGraphNode.State.DoneOrEmpty;
    }

    public bool isDoing()
    {
        return state == QuestGraphNode.State.Doing;
    }

    public bool isComplete()
    {
        return state == QuestGraphNode.State.Complete;
    }

    public bool isAvailable()
    {
        return state == QuestGraphNode.State.Available;
    }

    public bool isNotAvaliable()
    {
        return state == QuestGraphNode.State.NotAvaliable;
    }

    public bool isSelected()
    {
        return selected;
    }

    public State getState()
    {
        return state;
    }

    public int getLevel()
    {
        return level;
    }

    public void setLevel(int level)
    {
        this.level = level;
    }

    /// <summary>
    /// Fires even when the state does not change, so listeners refresh every time.
    /// </summary>
    public void setState(State state)
    {
        this.state = state;
        if(OnStateChanged != null)
        {
            OnStateChanged(state);
        }
    }

    public Quest getQuest()
    {
        return quest;
    }

    /// <summary>
    /// Passes the base class's index, so a listener can tell which node changed.
    /// </summary>
    public void setSelected(bool selected)
    {
        this.selected = selected;
        if(OnSelectionChanged != null)
        {
            OnSelectionChanged(index, selected);
        }
    }

    /// <summary>
    /// Drops every subscriber, including ones that never unsubscribed.
    /// </summary>
    public void dispose()
    {
        OnSelectionChanged = null;
        OnStateChanged = null;
    }

};
