/*
 * Keeps one SpellInfo per spell TID. Unlocking compares each spell model's SpellHouseLevel with
 * the main base level, either on request or whenever the building manager reports a town level
 * change, and adds newly allowed spells at level 0. Level changes apply only to TIDs already
 * present.
 */
using System.Collections.Generic;

public class SpellSys {
	private Dictionary<TID, SpellInfo> _spells;

	public SpellSys() {
		_spells = new Dictionary<TID, SpellInfo>();

		if ( Singleton<BuildingManager>.Instance != null ) {
			Singleton<BuildingManager>.Instance.OnTownLevelChange += checkNewSpellsWithLevel;
		}

		SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= handleFinishLoadScene;
		SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded += handleFinishLoadScene;
	}

	private void handleFinishLoadScene() {
	}

	public void checkNewSpells() {
		int townHallLevel = Singleton<BuildingManager>.Instance.getMainBaseLevel();
		checkNewSpellsWithLevel( townHallLevel );
	}

	private void checkNewSpellsWithLevel( int townHallLevel ) {
		foreach ( SpellModel spellModel in BaseModel<SpellModel>.getAllExcelRows() ) {
			// With a town hall level of 3, a spell needing 4 stays out until a level change to 4;
			// spells already present keep their level.
			if ( !_spells.ContainsKey( spellModel.TID ) && spellModel.SpellHouseLevel <= townHallLevel ) {
				addSpell( spellModel.TID, 0 );
			}
		}
	}

	public void addSpell( TID newSpell, int level = 0 ) {
		if ( !_spells.ContainsKey( newSpell ) ) {
			_spells.Add( newSpell, new SpellInfo( newSpell, level ) );
		}
	}

	public void spellLevelUp( TID tid ) {
		SpellInfo info;
		if ( _spells.TryGetValue( tid, out info ) ) {
			info.levelUp();
		}
	}

	public void setSpellLevel( TID tid, int level ) {
		SpellInfo info;
		if ( _spells.TryGetValue( tid, out info ) ) {
			info.setLevel( level );
		}
	}

	public void setSpells( Dictionary<TID, SpellInfo> spells ) {
		// Replaces the map with the caller's dictionary object itself, so later changes on either
		// side affect both.
		_spells = spells;
	}

	public List<SpellInfo> getAllSpellsInfo() {
		List<SpellInfo> result = new List<SpellInfo>();
		foreach ( SpellInfo info in _spells.Values ) {
			result.Add( info );
		}
		return result;
	}
}
