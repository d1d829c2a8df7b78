/// <summary>
/// Something the attacker deploys in a battle: units of one kind, the support squad or a spell.
/// It starts with getStartCount() deployments and counts the ones spawned.
/// </summary>
public abstract class AttackItem
{
	protected int startCount;
	protected int spawnCount;
	/// <summary>
	/// False when the item is not offered: in a replay, an item the recorded battle never used.
	/// </summary>
	protected bool hasSpawn = true;

	public abstract TID getAttackItemTID();
	public abstract TID getTID();
	public abstract int getLevel();

	public int getStartCount() { return startCount; }
	public int getSpawnCount() { return spawnCount; }
	public int getRemainingCount() { return startCount - spawnCount; }

	public bool getHasSpawn() { return hasSpawn; }
	public void setSpawn(bool hasSpawn) { this.hasSpawn = hasSpawn; }

	public virtual bool isMoreThanZero() { return getRemainingCount() > 0; }
	public virtual bool canSpawn() { return getRemainingCount() > 0; }

	public virtual void spawn()
	{
		spawnCount++;
	}
}
