using System.Collections.Generic;

/// <summary>
/// A trigger that waits startDelay seconds, then stays active durationActive seconds (or fires
/// once when that is 0). While active it fires every targetPerSec seconds, or every frame when
/// that is 0.
/// </summary>
public class LimitedLifeTimeTrigger : GameTrigger
{
	private float targetPerSec;
	private float startDelay;
	private float durationActive;
	private float elapsed;
	private float nextFire;

	public void init(BattleMap world, AffectToTeam affectTeam, AffectToEntities affectEntities, bool shared, TID tid, float targetPerSec, Point centerCell, float startDelay, float durationActive)
	{
		setup(world, affectTeam, affectEntities, shared, tid);
		this.targetPerSec = targetPerSec;
		this.startDelay = startDelay;
		this.durationActive = durationActive;
		elapsed = 0f;
		nextFire = startDelay;
		transform.setPosition(GridExtensions.gridSpaceToWorldSpace(centerCell, Constants.BATTLE_MAP_GRID_SPACE));
	}

	public override void update(float dt, IList<Unit> defenderUnits, IList<Building> defenderBuildings, IList<Unit> attackerUnits, IList<DeadCharacter> deadCharacters)
	{
		if (toBeRemoved)
		{
			return;
		}
		elapsed += dt;
		if (elapsed < startDelay)
		{
			return;
		}
		if (elapsed >= nextFire)
		{
			fire(defenderUnits, defenderBuildings, attackerUnits, deadCharacters);
			nextFire = targetPerSec > 0f ? nextFire + targetPerSec : elapsed;
		}
		if (durationActive <= 0f || elapsed >= startDelay + durationActive)
		{
			setToBeRemovedFromGame();
		}
	}
}
