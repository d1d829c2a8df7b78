// Stand-in for the Cocos2D action library: the action base classes. An action is started on a target
// and then stepped by CCActionManager with each frame's delta time.
namespace Cocos2D
{
	public abstract class CCAction
	{
		protected object target;

		internal virtual void start(object target)
		{
			this.target = target;
		}

		internal abstract bool isDone { get; }

		// Advances by dt and returns the part of dt that was left over once the action is done.
		internal abstract float step(float dt);

		public abstract CCAction Copy();
	}

	public abstract class CCFiniteTimeAction : CCAction
	{
		protected float duration;

		public virtual float Duration { get { return duration; } }
	}

	public abstract class CCActionInterval : CCFiniteTimeAction
	{
		protected float elapsed;

		protected CCActionInterval(float duration)
		{
			this.duration = duration;
		}

		// Changes the duration; a running action keeps its elapsed time.
		public void InitWithDuration(float duration)
		{
			this.duration = duration;
		}

		internal override void start(object target)
		{
			base.start(target);
			elapsed = 0f;
			begin();
		}

		internal override bool isDone { get { return elapsed >= duration; } }

		internal override float step(float dt)
		{
			elapsed += dt;
			float d = duration > 0f ? duration : 0f;
			update(d > 0f ? System.Math.Min(1f, elapsed / d) : 1f);
			return elapsed >= d ? System.Math.Min(dt, elapsed - d) : 0f;
		}

		// Reads the target's starting state.
		protected virtual void begin() { }

		// Sets the target's state for the fraction t (0..1) of the duration.
		protected abstract void update(float t);
	}

	public abstract class CCActionInstant : CCFiniteTimeAction
	{
		private bool done;

		internal override void start(object target)
		{
			base.start(target);
			done = false;
		}

		internal override bool isDone { get { return done; } }

		internal override float step(float dt)
		{
			if (!done)
			{
				done = true;
				execute();
			}
			return dt;
		}

		protected abstract void execute();
	}
}
