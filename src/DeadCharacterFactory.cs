/*
 * Spawns corpses for dead units from a named prefab pool and returns them to it. The constructor
 * must run first, because it registers the pool that create and free use by key. Each corpse gets
 * its model from the unit's DeadBody name and a fresh ID.
 */
using UnityEngine;

public class DeadCharacterFactory {

	private BattleMap world;
	private Sprite sprite;
    private GameObject unitRef;
    private GameObject refPrefab;

    public DeadCharacterFactory(BattleMap world,Transform container) {
		this.world = world;

        this.refPrefab = Resources.Load<GameObject>("items/units/DeadCharacter");
        PoolSystem.initPrefabPool("DeadCharactersPool", this.refPrefab, container, 10, 0);

	}

    public DeadCharacter create(UnitModel unitModel,Team team, Point cell,Utils.Orientation or) {
        
        var corpseModel = DeadCharacterModel.FindByName(unitModel.DeadBody);
        GameObject gameObj = PoolSystem.newObject("DeadCharactersPool");
        DeadCharacter dc = gameObj.GetComponent<DeadCharacter>();
        dc.init(corpseModel,unitModel, this.world,team, cell, or,AdminID.getNextValidID());
		return dc;
	}

	public void free(DeadCharacter dc){
		PoolSystem.free ("DeadCharactersPool", dc.gameObject);
	} 
}
