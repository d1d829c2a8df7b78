using System.Collections.Generic;

/// <summary>
/// Decides what a chest gives and the strip of items the roulette spins through: random draws from the
/// chest with the prize at PRIZE_INDEX, where the spin stops. A chest that already knows its content
/// gives that.
/// </summary>
public class ChestSlotMachine
{
	public const int ROULETTE_SIZE = 20;
	public const int PRIZE_INDEX = 16;

	private ItemModel _selected;
	private List<ItemModel> _rouletteItems = new List<ItemModel>(ROULETTE_SIZE);

	public ChestSlotMachine(Item chest)
	{
		ChestModel chestModel = BaseModel<ChestModel>.getByTID((object)chest.getChestTID(), chest.getlevel());
		ChestProb chestProb = new ChestProb();
		_selected = chest.getContainsItemModel();
		if (_selected == null)
		{
			_selected = chestProb.getBestItemModel(chestModel, ChestProb.ProbType.Choosen);
		}
		for (int i = 0; i < ROULETTE_SIZE; i++)
		{
			_rouletteItems.Add(i == PRIZE_INDEX ? _selected : chestProb.getBestItemModel(chestModel, ChestProb.ProbType.Choosen));
		}
	}

	public ItemModel getElementSelected()
	{
		return _selected;
	}

	public List<ItemModel> getRouletteItems()
	{
		return _rouletteItems;
	}
}
