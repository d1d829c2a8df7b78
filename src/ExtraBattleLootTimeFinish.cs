/*
 * On timer completion, removes the held item from the main player's item inventory; a null item or
 * missing inventory skips the removal.
 */
using UnityEngine;

public class ExtraBattleLootTimeFinish : TimePlanner.ITimePlannerComplete
{
	private Item _item;

	public ExtraBattleLootTimeFinish(Item item)
	{
		_item = item;
	}
	
	public void onTimeComplete()
	{
		if( _item == null){
			return;
		}

		ItemInventory itemInventory = Singleton<DataPersistent>.Instance.getMainPlayer().getItemInventory();
		if(itemInventory != null){
			itemInventory.destroyItem(_item);
		}
	}
}
