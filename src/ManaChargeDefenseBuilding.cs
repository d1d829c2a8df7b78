/*
 * Beam defense that charges from mana spent in battle. Each time the player spends mana, the
 * amount is added to manaUsed and divided by the model's threshold; the whole part is the phase,
 * capped at the model maximum. A higher phase raises the weapon's damage multiplier, beam color
 * and phase, plays an effect, and wakes the building from inactive into detection. The fractional
 * progress and phase changes are published through the two events.
 */
using UnityEngine;

public class ManaChargeDefenseBuilding : DefenseBuilding
{


	public delegate void PhasePCChanged(float curPhasePC);

	public delegate void PhaseChanged(int curPhase);



	private ManaChargePhaseAmountDefBuilding mcpadb;
	private WeaponBeam weapon;

	private int phase;
	private int manaUsed;
	private bool reachedMaxPhases;
	/// <summary>
	/// Lets one destroy call skip disposing mcpadb after a deactivation, then resets so a later
	/// destroy disposes it.
	/// </summary>
	private bool FIX_ME_DestroyNow = true;

	public event PhasePCChanged OnPhasePCChanged;
	public event PhaseChanged OnPhaseChanged;


	public override void initDefense()
	{
		base.initDefense();
		float attackSpeed = buildingModel.AttackSpeed;
		int damage = buildingModel.Damage;
		// Fire period is the inverse of attack speed, for example speed 2 gives 0.5.
		weapon = new WeaponBeam(this, damage, 1.0f / attackSpeed);
		weaponSys = new WeaponSystem(this, 0, 1, 0, weapon);

		if (SceneManager.Instance.isAttackOrReplay())
		{
			SceneManager.Instance.OnBattleMapSceneWasLoaded += handleOnBattleMapSceneWasLoaded;
		}
		targSys.OnTargetChanged += handleOnTargetChanged;
		// Starts inactive; only a phase increase from spent mana activates it.
		stateMachine.setCurrentState(InactiveState.Instance);
	}

	protected override void onEndBattleHandler()
	{
		base.onEndBattleHandler();
		targSys.setTarget(null);
	}

	private void handleOnTargetChanged(BattleMapGameEntity entity, bool isBuilding)
	{
		// A new target refills the beam's shots and stops the current beam.
		weapon.setShoots(weapon.getMaxShoots());
		weapon.stop();
	}

	private void handleOnBattleMapSceneWasLoaded()
	{
		battleMap.getAttackManager().getBattleController().getAttackItems().OnUpdateManaCounter
			+= HandleOnUpdateManaCounter;
		// Unsubscribes itself so the mana counter is hooked only once.
		SceneManager.Instance.OnBattleMapSceneWasLoaded -= handleOnBattleMapSceneWasLoaded;
	}

	protected override void desactivateDefense()
	{
		if (weaponSys != null) weaponSys.dispose();
		if (mcpadb != null) FIX_ME_DestroyNow = false; //This is a nasty hack
		base.desactivateDefense();
	}

	public override void destroy()
	{
		base.destroy();
		if (weaponSys != null)
			weaponSys.dispose();
		if (mcpadb != null)
		{
			if (FIX_ME_DestroyNow)
			{
				//Bad way of fixing 
				mcpadb.dispose();
				mcpadb = null;
			}
			FIX_ME_DestroyNow = true;
		}
	}

	protected override void takeHitPoints(int val)
	{
		// Hits on an already dead building are ignored; the killing hit stops the beam and
		// releases mcpadb once.
		if (hitPoints > 0)
		{
			base.takeHitPoints(val);
			if (hitPoints <= 0)
			{
				if (defenseActive)
				{
					weapon.stop();
				}
				if (mcpadb != null)
				{
					mcpadb.dispose();
					mcpadb = null;
				}
			}
		}
	}

	//Handler that receive the events of mana recovered or spent 
	private void HandleOnUpdateManaCounter(int current, int modify)
	{
		// Only spending counts (negative modify), and only while alive, active and below the phase
		// cap.
		if (defenseActive && hitPoints > 0 && modify < 0 && !reachedMaxPhases)
		{
			manaUsed += -modify;
			//Check the resulting phase
			float phasePc = (float)manaUsed / (float)buildingModel.ManaChargeManaThreshold;
			// Example: threshold 10 with 25 spent gives 2.5, phase 2, and 0.5 reported as
			// progress.
			int realPhase = (int)phasePc;
			if (realPhase >= buildingModel.ManaChargeMaxPhases)
			{
				reachedMaxPhases = true;
				realPhase = buildingModel.ManaChargeMaxPhases;
			}
			//With each increment, check if multiplier and level has changed
			//Generate an effect
			if (realPhase > phase)
			{
				phase = realPhase;
				EffectManager.Instance.addEffectAndPlay(reachedMaxPhases ? "Mana charge tower level max"
					: "Mana charge tower level up");
				if (stateMachine.isInState(InactiveState.Instance))
				{// If I'm having a lvl up
				 //I'm storing something in my battery, I can attack others!!!!! :=)
					stateMachine.setCurrentState(DetectUnitsDefenseBuildingState.Instance);
				}
				int multiplier = buildingModel.getManaChargeMultiplier(realPhase);
				weapon.setDmgMultiplier(multiplier);
				weapon.setPhase(realPhase);
				weapon.setBeamColor(ColorExtensions.getManaChargePhaseColor(realPhase));
				if (OnPhaseChanged != null) OnPhaseChanged(realPhase);
			}
			//Add the floating element
			FloatingElementInfo fei = EffectLibrary.createFloatingElementInfoText(center.x, center.y + 1.4f, -modify,
				new Color(1.0f, 0, 0));
			battleMap.addFloatingElement(fei);
			if (OnPhasePCChanged != null) OnPhasePCChanged(phasePc - realPhase);
		}
	}

	public int getPhase()
	{
		return phase;
	}

	public void setmcpadb(ManaChargePhaseAmountDefBuilding mcpadb)
	{
		this.mcpadb = mcpadb;
	}
}
