/// <summary>
/// Base for projectile movement. Subclasses set duration in their constructor and advance elapsed
/// in update, and isDone is true once elapsed reaches duration, at once if duration is 0.
/// </summary>
public abstract class ProjectileLocomotion
{
	public Projectile proj;
	public float duration;
	public float elapsed;

	public ProjectileLocomotion (Projectile proj)
	{
		this.proj = proj;
	}

	public bool isDone ()
	{
		return elapsed >= duration;
	}

	public abstract void update(float dt);
}
