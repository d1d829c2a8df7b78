using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections.Generic;

/// <summary>
/// Make sure that only unique spells are applied concurrently to the same units
/// </summary>
public class SharedSpells {
	/// <summary>
	/// Per entity ID, the spells now affecting it; at most one per spell TID once init has
	/// overridden matches.
	/// </summary>
	private IDictionary<int,List<Spell>> affectingSellsOnEntity;

	public SharedSpells() {
		affectingSellsOnEntity = new Dictionary<int, List<Spell>>();
	}

	public Spell findSpellEqualAffectOnEntity( Spell spell, int entityID ) {
		List<Spell> spells;
		if ( affectingSellsOnEntity.TryGetValue( entityID, out spells ) ) {
			int count = spells.Count;
			// Scans backward, so the most recently added matching spell is returned.
			while ( count-- > 0 ) {
				if ( spells[count].spellModel.TID == spell.spellModel.TID ) {
					return spells[count];
				}
			}
		}
		return null;
	}

	/// <summary>
	/// With skipSearch set, a spell is added even if one with the same TID exists.
	/// </summary>
	private bool tryToApplyEffectOnEntity( Spell spell, int entityID, bool skipSearch =false) {
		List<Spell> spells;
		if ( affectingSellsOnEntity.TryGetValue( entityID, out spells ) ) {
			if ( !skipSearch ) {
				int count = spells.Count;
				while ( count-- > 0 ) {
					if ( spells[count].spellModel.TID == spell.spellModel.TID ) {
						return false;
					}
				}
			}

			spells.Add( spell );
		} else {
			spells = new List<Spell>(1) { spell };
			affectingSellsOnEntity.Add( entityID, spells );
		}

		return true;
	}

	public void applyEffectOnEntity( Spell spell, int entityID ) {
		// The duplicate check is skipped; callers must override or remove a same-TID spell first.
		tryToApplyEffectOnEntity( spell, entityID, true );
	}

	/// <summary>
	/// Matches by TID, not instance, so any spell of that type is removed, not only this one.
	/// </summary>
	public bool removeEffectFromEntity( Spell spell, int entityID ) {
		List<Spell> spells;
		if ( affectingSellsOnEntity.TryGetValue( entityID, out spells ) ) {
			int count = spells.Count;
			while ( count-- > 0 ) {
				if ( spells[count].spellModel.TID == spell.spellModel.TID ) {
					spells.RemoveAt( count );
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Replaces the affecting spell, assuming that there is another spell with same TID.
	/// If there is no such spell affecting the entity, it returns false, otherwise it returns true.
	/// </summary>
	/// <param name="newSpell"> the newSpell is the one that was added recently, so this one has more priority </param>
	public bool overrideEffectFromEntity( Spell newSpell, int entityID ) {
		List<Spell> spells;
		if ( affectingSellsOnEntity.TryGetValue( entityID, out spells ) ) {
			int count = spells.Count;
			while ( count-- > 0 ) {
				if ( spells[count].spellModel.TID == newSpell.spellModel.TID ) {
					// The old spell is replaced in place, keeping its slot.
					spells[count] = newSpell;
					return true;
				}
			}
		}
		return false;
	}

	public void clear() {
		affectingSellsOnEntity.Clear();
	}
}
