/*
 * A guide state machine that leads the player from a treasure caravan to the item inventory. From
 * an empty starting state it moves to an arrow on the caravan once a treasure caravan has stopped.
 * If an inventory item already contains an item, it goes straight to the arrow on the inventory
 * button instead. The caravan state waits for that caravan to be removed, and the inventory state
 * ends the guide once the items dialog is visible.
 */
using GarnoVik.Loading;
using UnityEngine;

public class UHFirstChest : UserHelperStateMachine
{
    public override void init()
    {
        // firstState and trInit are reused: each block creates a state, links the previous
        // transition to it, and adds that state's own transition.
        UserHelperState firstState = new UHSFirstChestInit(this);
        setFirstState(firstState);
        UserHelperTransition trInit = new UHTFirstChestInit(this);        
        firstState.addTransition(trInit);        
        UserHelperTransition trTreasure = new UHTFirstChestWithTreasure(this);        
        firstState.addTransition(trTreasure);

        //Show continue in caravan
        firstState = new UHSFirstChestArrowCaravan(this);
        trInit.setNextState(firstState);
        trInit = new UHTFirstChestClickInCaravan(this);
        firstState.addTransition(trInit);
        
        //("ITEM INVENTORY: Click to continue")
        firstState = new UHSFirstChestArrowInventoryButton(this);
        trTreasure.setNextState(firstState);
        // trInit is the caravan-click transition at this point, so both routes end in the
        // inventory-button state.
        trInit.setNextState(firstState);

        trInit = new UHTFirstChestFinish(this);
        firstState.addTransition(trInit);

        // Base init runs last, after the whole graph is linked.
        base.init();
    }

    public override void nextState()
    {
        base.nextState();
        // Only the helper's own end (the items dialog opened) writes the flag, locally and on the server, so the
        // helper is not started again; leaving the village stops it through finish alone.
        if (isFinish())
            Singleton<SaveSys>.Instance.setString("CHEST_COLLECTED", "1", SaveSys.Mode.LocalAndServer);
    }
}

public class UHSFirstChestArrowCaravan : UserHelperState
{
    public UHSFirstChestArrowCaravan(UserHelperStateMachine stateMachine)
        : base(stateMachine)
    {

    }

    /// <summary>
    /// Hands the caravan transition the treasure caravan that has stopped; when there are several,
    /// the last one in the list is kept. The cast relies on the caravan-click transition being this
    /// state's first transition, as UHFirstChest.init adds it.
    /// </summary>
    public override void init()
    {
        CaravanManager cm = Singleton<DataPersistent>.Instance.getMainPlayer().getCaravanM();
        System.Collections.Generic.List<Caravan> caravans = cm.getCaravans();
        if (caravans.Count > 0)
        {
            for (int i = 0; i < caravans.Count; i++)
            {
                if (caravans[i].isTreasureCaravan() && !caravans[i].isMoving())
                {
                    ((getTransitions()[0]) as UHTFirstChestClickInCaravan).setCaravan(caravans[i]);
                }
            }
        }
    }

    public override void finish()
    {
    }
}

public class UHSFirstChestArrowInventoryButton : UserHelperState
{
    private GUIArrow _arrow;
    private float _movement = 25f;
    private float _time = 0.4f;

    public UHSFirstChestArrowInventoryButton(UserHelperStateMachine stateMachine)
        : base(stateMachine)
    {

    }

    public override void init()
    {
        GameObject obj = GameObject.Find("InventoryButton");
        Vector3 pos = obj.transform.position;
        RectTransform rect = obj.GetComponent<RectTransform>();

        // Moves the arrow half the button's width to the left and one full height up, converting
        // the rect size to world units with lossyScale; for example, a size of 100x80 at scale
        // 0.01 shifts it 0.5 left and 0.8 up.
        pos -= Vector3.right * rect.lossyScale.x * (rect.sizeDelta.x / 2f);
        pos += Vector3.up * rect.lossyScale.y * (rect.sizeDelta.y);

        // Uses the screen-space arrow, unlike the world-space arrow of the spell house states.
        _arrow = SingletonMono<BothGUIManager>.Instance.getOtherGUIByName(BothGUIManager.GUIElements.GUIArrowScreen).GetComponent<GUIArrow>();
        _arrow.setPosition(pos);
        _arrow.setMovements(Vector3.up * _movement);
        _arrow.setTime(_time);
        _arrow.startAnimation();
    }

    public override void finish()
    {
        _arrow.finishAnimation();
    }
}

public class UHSFirstChestInit : UserHelperState
{
    public UHSFirstChestInit(UserHelperStateMachine stateMachine)
        : base(stateMachine)
    {

    }

    public override void init()
    {
    }

    public override void finish()
    {
    }
}

public class UHTFirstChestClickInCaravan : UserHelperTransition
{
    private Caravan _caravan;

    public UHTFirstChestClickInCaravan(UserHelperStateMachine stateMachine)
        : base(stateMachine)
    {
    }

    public override bool checkChangeState()
    {
        // Also true when init found no stopped treasure caravan and left _caravan null, in which
        // case the state is passed at once.
        bool retVal = _caravan == null || _caravan.isBeingRemoved();
        return retVal;
    }

    public void setCaravan(Caravan caravan)
    {
        _caravan = caravan;
    }
}

public class UHTFirstChestFinish : UserHelperTransition
{
    public UHTFirstChestFinish(UserHelperStateMachine stateMachine)
        : base(stateMachine)
    {
    }

    public override bool checkChangeState()
    {
        GameObject obj = GameObject.Find("ItemsDialog");
        if (obj != null)
        {
            // Only an ItemsDialog that exists and is visible ends the guide.
            return obj.GetComponent<GUIItemDialog>().isVisible();
        }
        return false;
    }
}

public class UHTFirstChestInit : UserHelperTransition
{
    public UHTFirstChestInit(UserHelperStateMachine stateMachine)
        : base(stateMachine)
    {
    }

    public override bool checkChangeState()
    {
        // Uses the same search as the caravan state's init: any treasure caravan that is not
        // moving.
        CaravanManager cm = Singleton<DataPersistent>.Instance.getMainPlayer().getCaravanM();
        System.Collections.Generic.List<Caravan> caravans = cm.getCaravans();
        if (caravans.Count > 0)
        {
            for (int i = 0; i < caravans.Count; i++)
            {
                if (caravans[i].isTreasureCaravan() && !caravans[i].isMoving())
                {
                    return true;
                }
            }
        }
        return false;
    }
}

public class UHTFirstChestWithTreasure : UserHelperTransition
{
    public UHTFirstChestWithTreasure(UserHelperStateMachine stateMachine)
        : base(stateMachine)
    {
    }

    public override bool checkChangeState()
    {
        // True as soon as any inventory item's model reports ContainsItem.
        System.Collections.Generic.List<Item> items = Singleton<DataPersistent>.Instance.getMainPlayer().getItemInventory().getAllItems();
        for (int j = 0; j < items.Count; j++)
        {
            if (items[j]._model.ContainsItem)
            {
                return true;
            }
        }
        return false;
    }
}
