// Stand-in for the Cocos2D action library: actions that scale (x and y) or turn (about z) a transform.
using UnityEngine;

namespace Cocos2D
{
	public class CCScaleTo : CCActionInterval
	{
		protected Vector2 endScale;
		protected Vector2 startScale;

		public CCScaleTo(float duration, float scale) : this(duration, scale, scale) { }
		public CCScaleTo(float duration, float scaleX, float scaleY) : base(duration)
		{
			endScale = new Vector2(scaleX, scaleY);
		}

		protected override void begin()
		{
			startScale = CCTarget.transform(target).localScale;
		}

		protected void setScale(Vector2 s)
		{
			Transform tr = CCTarget.transform(target);
			tr.localScale = new Vector3(s.x, s.y, tr.localScale.z);
		}

		protected override void update(float t)
		{
			setScale(Vector2.Lerp(startScale, endScale, t));
		}

		public override CCScaleTo Copy()
		{
			return new CCScaleTo(duration, endScale.x, endScale.y);
		}
	}

	public class CCScaleBy : CCScaleTo
	{
		private readonly float by;

		public CCScaleBy(float duration, float scale) : base(duration, scale)
		{
			by = scale;
		}

		protected override void begin()
		{
			base.begin();
			endScale = startScale * by;
		}

		public CCScaleBy Reverse()
		{
			return new CCScaleBy(duration, 1f / by);
		}

		public override CCScaleBy Copy()
		{
			return new CCScaleBy(duration, by);
		}
	}

	public class CCRotateBy : CCActionInterval
	{
		private readonly float angle;
		private float startAngle;

		public CCRotateBy(float duration, float angle) : base(duration)
		{
			this.angle = angle;
		}

		protected override void begin()
		{
			startAngle = CCTarget.transform(target).localEulerAngles.z;
		}

		protected override void update(float t)
		{
			Transform tr = CCTarget.transform(target);
			Vector3 e = tr.localEulerAngles;
			tr.localEulerAngles = new Vector3(e.x, e.y, startAngle + angle * t);
		}

		public override CCRotateBy Copy()
		{
			return new CCRotateBy(duration, angle);
		}
	}
}
