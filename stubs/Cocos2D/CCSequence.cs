// Stand-in for the Cocos2D action library: actions that run others one after another, forever, or
// nothing for a while.
using System.Linq;

namespace Cocos2D
{
	public class CCSequence : CCActionInterval
	{
		private readonly CCFiniteTimeAction[] actions;
		private int index;

		public CCSequence(params CCFiniteTimeAction[] actions) : base(0f)
		{
			this.actions = actions;
		}

		// The steps' durations may change while the sequence runs.
		public override float Duration { get { return actions.Sum(a => a.Duration); } }

		internal override void start(object target)
		{
			this.target = target;
			index = 0;
			if (actions.Length > 0) actions[0].start(target);
		}

		internal override bool isDone { get { return index >= actions.Length; } }

		internal override float step(float dt)
		{
			while (index < actions.Length)
			{
				dt = actions[index].step(dt);
				if (!actions[index].isDone) return 0f;
				index++;
				if (index < actions.Length) actions[index].start(target);
			}
			return dt;
		}

		protected override void update(float t) { }

		public override CCSequence Copy()
		{
			return new CCSequence(actions.Select(a => (CCFiniteTimeAction)a.Copy()).ToArray());
		}
	}

	public class CCRepeatForever : CCAction
	{
		private readonly CCFiniteTimeAction inner;

		public CCRepeatForever(CCFiniteTimeAction action)
		{
			inner = action;
		}

		internal override void start(object target)
		{
			base.start(target);
			inner.start(target);
		}

		internal override bool isDone { get { return false; } }

		internal override float step(float dt)
		{
			float left = inner.step(dt);
			// Restarts at once with the time left over; an inner action that takes no time runs once a frame.
			while (inner.isDone)
			{
				inner.start(target);
				if (left <= 0f || left >= dt) break;
				dt = left;
				left = inner.step(left);
			}
			return 0f;
		}

		public override CCRepeatForever Copy()
		{
			return new CCRepeatForever((CCFiniteTimeAction)inner.Copy());
		}
	}

	public class CCDelayTime : CCActionInterval
	{
		public CCDelayTime(float duration) : base(duration) { }

		protected override void update(float t) { }

		public override CCDelayTime Copy()
		{
			return new CCDelayTime(duration);
		}
	}
}
