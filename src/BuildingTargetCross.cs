/*
 * Plays a short pulsing marker at an entity's center, with one marker per entity id held in a
 * static map. A repeat request while one plays reuses it; otherwise a pooled object starts the
 * pulse. When the sequence or the battle ends, the marker returns to the pool and leaves the map.
 */
using UnityEngine;
using System.Collections.Generic;
using Cocos2D;

/**
 * This handles what happens after a building finish an attack, the little red or green square appears and shrinks or something like that
 */
public class BuildingTargetCross : BaseGameEntity {
	public SpriteRenderer spRenderer;

	private bool actionsFinish;
	private static IDictionary<int, BuildingTargetCross> idToBuildingCross = new Dictionary<int, BuildingTargetCross>(20); // used when there are multiple targets for one entity
	private int idKey;
	private CCScaleTo[] scaleTo;
	private CCSequence seq;

	public static void create(BattleMapGameEntity entity) {
		BuildingTargetCross buildingTC = null;
		bool isStillPlaying = idToBuildingCross.TryGetValue(entity.getID(), out buildingTC);
		if (!isStillPlaying) {
			buildingTC = PoolSystem.newObject("buildingTargetCrossPool").GetComponent<BuildingTargetCross>();
			idToBuildingCross.Add(entity.getID(), buildingTC);
		}
		buildingTC.init(entity, isStillPlaying);
	}

	protected override void Awake() {
		base.Awake();
		// Six 0.12 s steps alternating between scale 0.7 and 1.0, about 0.72 s in all, then the
		// shared finish callback.
		this.scaleTo = new CCScaleTo[]{ new CCScaleTo(0.12f, 0.7f), new CCScaleTo(0.12f, 1.0f), new CCScaleTo(0.12f, 0.7f), new CCScaleTo(0.12f, 1.0f), new CCScaleTo(0.12f, 0.7f), new CCScaleTo(0.12f, 1.0f)};
		var call = new CCCallFunc(this.onCompleteOrEndBattle);
		this.seq = new CCSequence(scaleTo[0], scaleTo[1], scaleTo[2], scaleTo[3], scaleTo[4], scaleTo[5], call);
	}
	public bool init(BattleMapGameEntity entity, bool isStillPlaying) {
		// A marker already playing keeps its position and running sequence; only its scale steps
		// are re-initialised with a 0.1 s duration.
		if (isStillPlaying) {
			for (int i = 0; i < this.scaleTo.Length; i++) {
				this.scaleTo[i].InitWithDuration(0.1f);
			}
		}
		else {
			idKey = entity.getID();
			setPos(entity.getCenter());
			BattleMap.Instance.getAttackManager().getBattleController().OnEndBattle += this.onCompleteOrEndBattle;
			CCActionManager.Instance.AddAction(this.seq, this.transform, false);
		}
		actionsFinish = false;
		return true;
	}

	private void onCompleteOrEndBattle() {
		// The flag makes this run once whether reached from the sequence or from OnEndBattle; it
		// also unsubscribes and parks the object off-screen.
		if (!actionsFinish) {
			this.actionsFinish = true;
			BattleMap.Instance.getAttackManager().getBattleController().OnEndBattle -= this.onCompleteOrEndBattle;
			PoolSystem.free("buildingTargetCrossPool", gameObject);
			idToBuildingCross.Remove(idKey);
			setPos(-1000, -1000);
		}
	}
}
