/*
 * Shows a badge with the number of inventory entries whose model contains an item, and keeps it in
 * step with the main player's inventory. After each battle map scene load it subscribes to the
 * inventory's item-change event and recounts at once, and every later item change triggers the
 * recount again.
 */
using GarnoVik.Loading;
using TMPro;
using UnityEngine;

public class GUIItemInventoryButton : GUISceneActivation
{   
	private GameObject _chestAmountContainer;
	private TextMeshProUGUI _chestAmount;

	protected override void Awake()
	{
		base.Awake();

		_chestAmountContainer = this.transform.Find("NotificationBadge").gameObject;
		_chestAmount = this.transform.Find("NotificationText").GetComponent<TextMeshProUGUI>();
			
		SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded += this.onFinishLoad;
	}
		
	private void onFinishLoad()
	{		
		Singleton<DataPersistent>.Instance.getMainPlayer().getItemInventory().OnItemChange += this.onItemChange;
			
		this.checkChestAmount();
	}
		
	private void onItemChange(int index, Item item)
	{
		checkChestAmount();
	}

	private void checkChestAmount()
	{
		// This is also true once the badge object has been destroyed; in that case the inventory
		// listener is removed and the badge is left alone.
		if(_chestAmountContainer == null)
		{
			Singleton<DataPersistent>.Instance.getMainPlayer().getItemInventory().OnItemChange -= this.onItemChange;
			return;
		}

		ItemInventory inventory = Singleton<DataPersistent>.Instance.getMainPlayer().getItemInventory();
		bool break_loop = false;
		Item item;
		int count_items = 0;

		// Counting stops at the first entry that neither contains an item nor is an item. For
		// entries [contains, contains, neither, contains] the count is 2.
		for (int i = 0; i<inventory.getAllItems().Count && !break_loop; i++)
		{
			item = inventory.getAllItems()[i];
			if(item._model.ContainsItem)
			{
				count_items++;
			}
			else if(!item.isItem())
			{
				break_loop = true;
			}
		}

		if(count_items > 0)
		{
			_chestAmountContainer.SetActive(true);
			_chestAmount.text = count_items.ToString();
		}
		else
		{
			_chestAmountContainer.SetActive(false);
			_chestAmount.text = string.Empty;
		}
	}

	protected override void OnDestroy()
	{
		if (StartGameFlow.reLoading || GameApplication.quitting)
			return;

		base.OnDestroy();
		Singleton<DataPersistent>.Instance.getMainPlayer().getItemInventory().OnItemChange -= this.onItemChange;
		SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= this.onFinishLoad;
	}
}
