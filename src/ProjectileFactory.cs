/*
 * Builds projectiles from pooled copies of one prefab, with one pool per projectile class.
 * createProjectile creates the class's pool on first use, takes an object from it, makes sure it
 * has a Projectile component, then sets the sprite and a fresh impact behaviour and initialises
 * it. free finalises the projectile and returns it to the pool named after its runtime type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pools projectiles per class (the model's ProjectileClass) on the "items/projectiles/Projectile"
/// prefab, a sprite renderer object; the impact behaviour is the class named by ImpactBehaviour.
/// </summary>
public class ProjectileFactory
{
	private const string POOL_PREFIX = "ProjectilesPool_";
	private readonly BattleMap world;
	private readonly Transform container;
	private readonly GameObject projectileRef;
	/// <summary>
	/// Names of pools already created; HashSet.Add returns false for a name already present, so
	/// each class's pool is set up only once.
	/// </summary>
	private readonly HashSet<string> pools = new HashSet<string>();

	public ProjectileFactory(BattleMap world, Transform container)
	{
		this.world = world;
		this.container = container;
		projectileRef = Resources.Load<GameObject>("items/projectiles/Projectile");
	}

	public Projectile createProjectile(ProjectileModel model, BattleMapGameEntity shooter, int damage, int damageRadius, Vector2 target, bool showDamageFloatingNumberOnInpact, bool criticalHit)
	{
		string projectileClass = string.IsNullOrEmpty(model.ProjectileClass) ? typeof(Projectile).Name : model.ProjectileClass;
		string poolName = POOL_PREFIX + projectileClass;
		if (pools.Add(poolName))
		{
			PoolSystem.initPrefabPool(poolName, projectileRef, container, 0, 100);
		}
		GameObject go = PoolSystem.newObject(poolName);
		// A pooled object keeps the component added on its first use, so reuse skips AddComponent.
		// Type.GetType with a bare name searches only the calling assembly and mscorlib.
		Projectile projectile = go.GetComponent<Projectile>() ?? (Projectile)go.AddComponent(Type.GetType(projectileClass));
		projectile.spRenderer.sprite = SpriteCache<GarnoVikSpriteCache>.Instance.spriteFrameByName(model.ExportName, model.ExportNameBase);

		// A new impact behaviour is created for every projectile, so no state is shared between
		// shots.
		Type impactType = string.IsNullOrEmpty(model.ImpactBehaviour) ? typeof(ImpactDamageBehaviour) : Type.GetType(model.ImpactBehaviour);
		Projectile.IProjImpactBehaviour impact = (Projectile.IProjImpactBehaviour)Activator.CreateInstance(impactType);
		projectile.init(world, shooter, target, damage, damageRadius, model, showDamageFloatingNumberOnInpact, criticalHit, impact);
		return projectile;
	}

	public void free(Projectile projectile)
	{
		projectile.finalize();
		// The pool name is rebuilt from the component's runtime type name, which matches the name
		// used at creation when ProjectileClass is that type's simple name.
		PoolSystem.free(POOL_PREFIX + projectile.GetType().Name, projectile.gameObject);
	}
}
