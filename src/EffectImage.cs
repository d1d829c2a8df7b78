/*
 * Places a visual effect on the battle map and judges its end by elapsed real time. init gives it
 * a new ID in the world, sets its position, center and cell in the battle-map grid, and records
 * the start time. isFinish then compares the seconds since that moment with secondsAlive, and
 * finish notifies the owning Effect when one is set.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using System.Collections;

public class EffectImage : BattleMapGameEntity
{
	public Effect _effect;
	public EffectModel _model;

	//used to debug the effect
	private float _debugSecondsAlive;
	private float _debugTimeStamp;

	public EffectImage() {
		
	}

	public virtual bool init(BattleMap world, EffectModel model, Vector2 worldPos, float secondsAlive, Effect effect = null) {

		init(AdminID.getNextValidID(), world);

		setPos(worldPos);
		updateCenter();
		updateCellFromPos(Constants.BATTLE_MAP_GRID_SPACE);
		_effect = effect;

		_debugTimeStamp = Time.realtimeSinceStartup;
		_debugSecondsAlive = secondsAlive;

		return true;
	}

	public void playImage(float time = 0) {
		// A non-zero time starts a coroutine that destroys this GameObject after that many
		// seconds; a time of zero leaves its lifetime to destroy.
		if(time != 0) {
			StartCoroutine(waitAndDestroy(time));
		}
	}

	IEnumerator waitAndDestroy(float waitTime) {
		yield return new WaitForSeconds(waitTime);
		GameObject.Destroy(this.gameObject);
	}

	public virtual void finish(bool checkIfFinish = true) {
		if(checkIfFinish && _effect != null) {
			_effect.checkIfFinish();
		}
	}

	public virtual bool isFinish() {
		

		if(_debugTimeStamp >= 0) {
			return Time.realtimeSinceStartup - _debugTimeStamp >= _debugSecondsAlive;
		}

		return false;
	}

	public override void destroy() {
		base.destroy();
		GameObject.Destroy(this.gameObject);
	}
}
