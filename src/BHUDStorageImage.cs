/*
 * Maps the collector's stored amount to one of three fill levels and swaps the StorageImage sprite
 * only when the level changes. registerAllListeners reads the entity as a BuildingResource,
 * subscribes to OnAddCapacity and draws the current level at once. unRegisterAllListeners must be
 * called to drop the subscription again.
 */
using UnityEngine;

/// <summary>
/// The fill picture over a storage or collector (its "StorageImage" sprite): none while empty,
/// then "&lt;resource&gt;_&lt;storage|collector|mine&gt;_half" and "..._full" as the building's amount grows.
/// </summary>
public class BHUDStorageImage : BHUD
{
	public enum TCapacity
	{
		EMPTY,
		HALF,
		FULL
	}

	private BuildingResource _building;
	private SpriteRenderer _storageRenderer;
	/// <summary>
	/// The level last drawn; onAmountChanged compares against it so the sprite lookup runs only
	/// when the level actually changes.
	/// </summary>
	private TCapacity _capacity;

	protected override void registerAllListeners()
	{
		_building = (BuildingResource)_bmEntity;
		_storageRenderer = _bmEntity.transform.Search<SpriteRenderer>("StorageImage");
		_building.OnAddCapacity += onAmountChanged;
		// Set directly rather than through onAmountChanged: _capacity starts as EMPTY, so an empty
		// start would otherwise match and the renderer would never be switched off.
		setCapacity(getCapacity(_building.getCollector().getAmount()));
	}

	public override void unRegisterAllListeners()
	{
		_building.OnAddCapacity -= onAmountChanged;
	}

	private void onAmountChanged(int amount)
	{
		TCapacity capacity = getCapacity(amount);
		if (capacity != _capacity)
			setCapacity(capacity);
	}

	private TCapacity getCapacity(int amount)
	{
		int max = _building.getCollector().getMaxCapacity();
		// With a max of 100: amount 0 gives EMPTY, 40 gives HALF, and 100 or 120 gives FULL; a max
		// of 0 or less always gives EMPTY.
		return amount <= 0 || max <= 0 ? TCapacity.EMPTY : (amount < max ? TCapacity.HALF : TCapacity.FULL);
	}

	private void setCapacity(TCapacity capacity)
	{
		_capacity = capacity;

		_storageRenderer.enabled = capacity != TCapacity.EMPTY;
		if (capacity == TCapacity.EMPTY)
			return;

		EResource res = _building.getResource();
		string name = res.ToString().ToLower();
		// A gold collector gives "gold_mine_half", another collector gives
		// "<resource>_collector_half", and a non-collector gives "<resource>_storage_half".
		name += "_" + (_building.isBuildingCollector() ? (res == EResource.GOLD ? "mine" : "collector") : "storage");
		name += "_" + capacity.ToString().ToLower();
		_storageRenderer.sprite = SpriteCache<GarnoVikSpriteCache>.Instance.spriteFrameByName(name, "textures/buildings");
	}
}
