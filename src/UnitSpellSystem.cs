using System.Collections.Generic;

/// <summary>
/// The spells that have touched a unit; the newest one still running is the current one.
/// </summary>
public class UnitSpellSystem
{
	private List<Spell> spells = new List<Spell>(2);

	public UnitSpellSystem(Unit owner)
	{
	}

	public void addSpell(Spell spell)
	{
		spells.Remove(spell);
		spells.Add(spell);
	}

	public Spell getCurSpell()
	{
		for (int i = spells.Count - 1; i >= 0; i--)
		{
			if (spells[i].isDisabled() || spells[i].isDead())
			{
				spells.RemoveAt(i);
			}
			else
			{
				return spells[i];
			}
		}
		return null;
	}

	public bool isSpellPressent()
	{
		return getCurSpell() != null;
	}
}
