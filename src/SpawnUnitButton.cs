using UnityEngine;

/// <summary>
/// A unit or squad of the spawn bar, showing how many are left; an empty one is greyed out.
/// </summary>
public class SpawnUnitButton : SpawnButton
{
	public void setSpriteUnselect(Sprite sprite)
	{
		setSprite(sprite);
	}

	public void changeInNumUnits(AttackItem item)
	{
		int remaining = item.getRemainingCount();
		setText(remaining.ToString());
		drawColorToIcon(remaining > 0 ? Color.white : Color.gray);
	}

	public bool isSelected()
	{
		return _selected;
	}
}
