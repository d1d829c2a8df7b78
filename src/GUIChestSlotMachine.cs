using System.Collections.Generic;
using Cocos2D;
using UnityEngine;

/// <summary>
/// The chest roulette of the inventory: a strip of item cards ("List", a UIList) that slides until
/// the prize is in the middle, after which the inventory shows what was won.
/// </summary>
public class GUIChestSlotMachine : GUIElement
{
	public float _spinTime = 3f;

	private GUIItemDialog _itemDialog;
	private UIList _list;
	private ChestSlotMachine _slotMachine;
	private List<GameObject> _elements = new List<GameObject>();
	private int _spinInvokeId;

	public void init(GUIItemDialog itemDialog)
	{
		base.init();
		_itemDialog = itemDialog;
		_list = transform.Find("List").GetComponent<UIList>();
	}

	public ChestSlotMachine generateSlotMachine(Item chest, ItemInventory inventory)
	{
		_slotMachine = new ChestSlotMachine(chest);
		return _slotMachine;
	}

	public void generateRoulletteElements()
	{
		freeElements();
		List<ItemModel> items = _slotMachine.getRouletteItems();
		for (int i = 0; i < items.Count; i++)
		{
			GameObject element = PoolSystem.guiRouletteInventoryItemPrefabPool.newObject();
			element.transform.SetParent(_list.transform, false);
			GUIItemItemNormal card = element.GetComponent<GUIItemItemNormal>();
			card.init(null, i);
			card.updateData(items[i]);
			_elements.Add(element);
		}
		_list.Reposition(true);
	}

	/// <summary>
	/// Starts the spin from the first card; it ends on the prize after _spinTime.
	/// </summary>
	public void initRoullette()
	{
		Transform listTransform = _list.transform;
		Vector3 start = listTransform.localPosition;
		start.x = 0f;
		listTransform.localPosition = start;
		Vector3 end = start + Vector3.left * ChestSlotMachine.PRIZE_INDEX * (_list._cellSize.x + _list._spacing.x);
		SingletonMono<CCActionManager>.Instance.RemoveAllActionsFromTarget(listTransform);
		SingletonMono<CCActionManager>.Instance.AddAction(new CCLocalMoveTo(_spinTime, end), listTransform, false);
		SingletonMono<GlobalTimePlanner>.Instance.unRegisterPlanner(_spinInvokeId);
		_spinInvokeId = SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), _spinTime, new InvokeTimeFinish(finishRoullette)).id;
	}

	private void finishRoullette()
	{
		_itemDialog.openRouletteInfo();
	}

	private void freeElements()
	{
		for (int i = 0; i < _elements.Count; i++)
		{
			PoolSystem.guiRouletteInventoryItemPrefabPool.free(_elements[i]);
		}
		_elements.Clear();
	}
}
