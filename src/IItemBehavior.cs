using System.Collections.Generic;

/// <summary>
/// What an item does when used (ItemModel.Behavior). A timed behavior keeps the item active until
/// its time planner completes; the entities it acts on are saved so the effect can be restored
/// when the game state is loaded again.
/// </summary>
public interface IItemBehavior
{
	bool canUse();
	/// <summary>
	/// Applies the effect; true when the item stays active (a timed effect), false when it is used
	/// up at once.
	/// </summary>
	bool use();
	void loadFromJson(IList<int> entitiesID, double completeTime);
	TimePlanner getTimePlanner();
	IList<int> getAffectedEntitiesID();
	int getCategoryCost();
	string getUseSuccessfulText();
	string getCannotUseText();
}
