/*
 * Shared per-entity lists of spell IDs; SmokeBombSpell uses them to count overlapping smoke
 * sources.
 */
using System.Collections.Generic;

public class SpellBlackBoard {
	public IDictionary<int, List<int>> entiesSpellsCount;

	public SpellBlackBoard() {
		entiesSpellsCount = new Dictionary<int, List<int>>( 30 );
	}
}
