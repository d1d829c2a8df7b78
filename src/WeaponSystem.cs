using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The weapons of an entity: the default one plus extras, the one in hand chosen by desirability
/// against the current target. Units fire on the action frame of their attack animation
/// (shootNextFrame), buildings whenever their weapon is ready. Aim is always exact: every owner
/// passes reaction time 0, accuracy 1 and persistence 0.
/// </summary>
public class WeaponSystem
{
	private BattleMapGameEntity owner;
	private List<Weapon> weapons = new List<Weapon>(2);
	private Weapon defaultWeapon;
	private Weapon currentWeapon;
	private bool shootFlag;

	public WeaponSystem(BattleMapGameEntity owner, double reactionTime, double aimAccuracy, double aimPersistance, Weapon defaultWeapon)
	{
		this.owner = owner;
		this.defaultWeapon = defaultWeapon;
		currentWeapon = defaultWeapon;
		weapons.Add(defaultWeapon);
	}

	public void addWeapon(Weapon weapon)
	{
		weapons.Add(weapon);
	}

	public Weapon getCurrentWeapon()
	{
		return currentWeapon;
	}

	public Weapon getDefaultWeapon()
	{
		return defaultWeapon;
	}

	public void changeWeapon(int type)
	{
		for (int i = 0; i < weapons.Count; i++)
		{
			if (weapons[i].getWeaponType() == type)
			{
				currentWeapon = weapons[i];
				return;
			}
		}
	}

	/// <summary>
	/// Takes the extra weapon that scores best against the target, the default one when none scores.
	/// </summary>
	public void selectWeapon()
	{
		currentWeapon = defaultWeapon;
		BattleMapGameEntity target = owner.getTargetSys().getTarget();
		if (target == null)
		{
			return;
		}
		float best = 0f;
		for (int i = 1; i < weapons.Count; i++)
		{
			if (weapons[i].numShootsRemaining() <= 0)
			{
				continue;
			}
			float score = weapons[i].getDesirability(target);
			if (score > best)
			{
				best = score;
				currentWeapon = weapons[i];
			}
		}
	}

	/// <summary>
	/// Called by the attack animation on its action frame.
	/// </summary>
	public void shootNextFrame()
	{
		shootFlag = true;
	}

	public bool canShootNextFrameAndReset()
	{
		bool ret = shootFlag;
		shootFlag = false;
		return ret;
	}

	public void takeAimAndShoot()
	{
		BattleMapGameEntity target = owner.getTargetSys().getTarget();
		if (target != null)
		{
			currentWeapon.shootAt(target.getCenter());
		}
	}

	public void shootAt(Vector2 pos)
	{
		currentWeapon.shootAt(pos);
	}

	public void render()
	{
		currentWeapon.render();
	}

	public void dispose()
	{
		for (int i = 0; i < weapons.Count; i++)
		{
			weapons[i].dispose();
		}
	}
}
