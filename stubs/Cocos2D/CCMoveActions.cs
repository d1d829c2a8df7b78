// Stand-in for the Cocos2D action library: actions that move a transform in x and y (z stays).
using UnityEngine;

namespace Cocos2D
{
	public abstract class CCPositionAction : CCActionInterval
	{
		private readonly bool local;
		protected Vector2 startPosition;

		protected CCPositionAction(float duration, bool local) : base(duration)
		{
			this.local = local;
		}

		protected override void begin()
		{
			Transform t = CCTarget.transform(target);
			startPosition = local ? (Vector2)t.localPosition : (Vector2)t.position;
		}

		protected void setPosition(Vector2 p)
		{
			Transform t = CCTarget.transform(target);
			if (local) t.localPosition = new Vector3(p.x, p.y, t.localPosition.z);
			else t.position = new Vector3(p.x, p.y, t.position.z);
		}
	}

	public class CCMoveTo : CCPositionAction
	{
		protected readonly Vector2 endPosition;

		public CCMoveTo(float duration, Vector2 position) : this(duration, position, false) { }
		protected CCMoveTo(float duration, Vector2 position, bool local) : base(duration, local)
		{
			endPosition = position;
		}

		protected override void update(float t)
		{
			setPosition(Vector2.Lerp(startPosition, endPosition, t));
		}

		public override CCMoveTo Copy()
		{
			return new CCMoveTo(duration, endPosition);
		}
	}

	public class CCLocalMoveTo : CCMoveTo
	{
		public CCLocalMoveTo(float duration, Vector2 position) : base(duration, position, true) { }

		public override CCLocalMoveTo Copy()
		{
			return new CCLocalMoveTo(duration, endPosition);
		}
	}

	public class CCMoveBy : CCPositionAction
	{
		protected readonly Vector2 delta;

		public CCMoveBy(float duration, Vector2 delta) : this(duration, delta, false) { }
		protected CCMoveBy(float duration, Vector2 delta, bool local) : base(duration, local)
		{
			this.delta = delta;
		}

		protected override void update(float t)
		{
			setPosition(startPosition + delta * t);
		}

		public CCMoveBy Reverse()
		{
			return new CCMoveBy(duration, -delta);
		}

		public override CCMoveBy Copy()
		{
			return new CCMoveBy(duration, delta);
		}
	}

	public class CCLocalMoveBy : CCMoveBy
	{
		public CCLocalMoveBy(float duration, Vector2 delta) : base(duration, delta, true) { }

		public override CCLocalMoveBy Copy()
		{
			return new CCLocalMoveBy(duration, delta);
		}
	}

	// Moves by delta while hopping `jumps` times, each hop `height` high.
	public class CCJumpBy : CCPositionAction
	{
		private readonly Vector2 delta;
		private readonly float height;
		private readonly int jumps;

		public CCJumpBy(float duration, Vector2 position, float height, int jumps) : base(duration, false)
		{
			delta = position;
			this.height = height;
			this.jumps = jumps;
		}

		protected override void update(float t)
		{
			float frac = (t * jumps) % 1f;
			float y = height * 4f * frac * (1f - frac) + delta.y * t;
			setPosition(startPosition + new Vector2(delta.x * t, y));
		}

		public CCJumpBy Reverse()
		{
			return new CCJumpBy(duration, -delta, height, jumps);
		}

		public override CCJumpBy Copy()
		{
			return new CCJumpBy(duration, delta, height, jumps);
		}
	}

	public class CCBezierConfig
	{
		public Vector2 ControlPoint1;
		public Vector2 ControlPoint2;
		public Vector2 EndPosition;
		// Filled by whoever builds the curve: its length and the angle (degrees) it starts at.
		public float nPointsLen;
		public float startAngleD;

		internal static Vector2 at(Vector2 p0, Vector2 p1, Vector2 p2, Vector2 p3, float t)
		{
			float u = 1f - t;
			return p0 * (u * u * u) + p1 * (3f * u * u * t) + p2 * (3f * u * t * t) + p3 * (t * t * t);
		}

		// The point at t on the curve whose points are relative to the origin (x, y).
		public Vector2 lerp(float t, float x, float y)
		{
			return new Vector2(x, y) + at(Vector2.zero, ControlPoint1, ControlPoint2, EndPosition, t);
		}
	}

	// Moves along a cubic curve from where the target is through the config's (world) points.
	public class CCBezierTo : CCPositionAction
	{
		private readonly CCBezierConfig config;

		public CCBezierTo(float duration, CCBezierConfig config) : base(duration, false)
		{
			this.config = config;
		}

		protected override void update(float t)
		{
			setPosition(CCBezierConfig.at(startPosition, config.ControlPoint1, config.ControlPoint2, config.EndPosition, t));
		}

		public override CCBezierTo Copy()
		{
			return new CCBezierTo(duration, config);
		}
	}

	// Changes a RectTransform's size.
	public class CCResizeTo : CCActionInterval
	{
		private readonly Vector2 endSize;
		private Vector2 startSize;

		public CCResizeTo(float duration, float width, float height) : base(duration)
		{
			endSize = new Vector2(width, height);
		}

		protected override void begin()
		{
			startSize = CCTarget.rectTransform(target).sizeDelta;
		}

		protected override void update(float t)
		{
			CCTarget.rectTransform(target).sizeDelta = Vector2.Lerp(startSize, endSize, t);
		}

		public override CCResizeTo Copy()
		{
			return new CCResizeTo(duration, endSize.x, endSize.y);
		}
	}
}
