// Stand-in for the Cocos2D action library: actions that change the alpha or colour of a sprite
// renderer or UI graphic (or a canvas group), or a sound's volume.
using UnityEngine;

namespace Cocos2D
{
	public class CCFadeTo : CCActionInterval
	{
		protected float fromAlpha;
		protected float toAlpha;

		/// <summary>
		/// The opacity here is an alpha from 0 to 1, whereas Cocos2D's CCFadeTo takes a byte from 0
		/// to 255.
		/// </summary>
		public CCFadeTo(float duration, float opacity) : base(duration)
		{
			toAlpha = opacity;
		}

		protected override void begin()
		{
			fromAlpha = CCTarget.getAlpha(target);
		}

		protected override void update(float t)
		{
			CCTarget.setAlpha(target, Mathf.Lerp(fromAlpha, toAlpha, t));
		}

		public override CCFadeTo Copy()
		{
			return new CCFadeTo(duration, toAlpha);
		}
	}

	// From transparent to opaque, whatever the alpha was.
	public class CCFadeIn : CCFadeTo
	{
		public CCFadeIn(float duration) : base(duration, 1f) { }

		protected override void begin()
		{
			fromAlpha = 0f;
		}

		public override CCFadeIn Copy()
		{
			return new CCFadeIn(duration);
		}
	}

	// From opaque to transparent, whatever the alpha was.
	public class CCFadeOut : CCFadeTo
	{
		public CCFadeOut(float duration) : base(duration, 0f) { }

		protected override void begin()
		{
			fromAlpha = 1f;
		}

		public override CCFadeOut Copy()
		{
			return new CCFadeOut(duration);
		}
	}

	// Changes red, green and blue (0..1); alpha stays.
	public class CCTintTo : CCActionInterval
	{
		private readonly Color to;
		private Color from;

		/// <summary>
		/// Cocos2D's CCTintTo takes bytes from 0 to 255; this stub takes floats from 0 to 1.
		/// </summary>
		public CCTintTo(float duration, float red, float green, float blue) : base(duration)
		{
			to = new Color(red, green, blue, 1f);
		}

		protected override void begin()
		{
			from = CCTarget.getColor(target);
		}

		protected override void update(float t)
		{
			CCTarget.setColor(target, new Color(Mathf.Lerp(from.r, to.r, t), Mathf.Lerp(from.g, to.g, t), Mathf.Lerp(from.b, to.b, t), CCTarget.getColor(target).a));
		}

		public override CCTintTo Copy()
		{
			return new CCTintTo(duration, to.r, to.g, to.b);
		}
	}

	// Turns the alpha off and on `times` times, then leaves it as it was.
	public class CCAlphaBlink : CCActionInterval
	{
		private readonly uint times;
		private float originalAlpha;

		public CCAlphaBlink(float duration, uint times) : base(duration)
		{
			this.times = times;
		}

		protected override void begin()
		{
			originalAlpha = CCTarget.getAlpha(target);
		}

		protected override void update(float t)
		{
			if (t >= 1f || times == 0)
			{
				CCTarget.setAlpha(target, originalAlpha);
				return;
			}
			float slice = 1f / times;
			CCTarget.setAlpha(target, t % slice > slice / 2f ? originalAlpha : 0f);
		}

		public override CCAlphaBlink Copy()
		{
			return new CCAlphaBlink(duration, times);
		}
	}

	public abstract class CCValueAction : CCActionInterval
	{
		protected readonly float from;
		protected readonly float to;

		protected CCValueAction(float duration, float from, float to) : base(duration)
		{
			this.from = from;
			this.to = to;
		}

		protected override void update(float t)
		{
			set(Mathf.Lerp(from, to, t));
		}

		protected abstract void set(float value);
	}

	public class CCActionFadeInCanvasGroup : CCValueAction
	{
		public CCActionFadeInCanvasGroup(float duration, float from, float to) : base(duration, from, to) { }

		protected override void set(float value)
		{
			CCTarget.canvasGroup(target).alpha = value;
		}

		public override CCActionFadeInCanvasGroup Copy()
		{
			return new CCActionFadeInCanvasGroup(duration, from, to);
		}
	}

	public class CCActionFadeOutCanvasGroup : CCActionFadeInCanvasGroup
	{
		public CCActionFadeOutCanvasGroup(float duration, float from, float to) : base(duration, from, to) { }

		public override CCActionFadeOutCanvasGroup Copy()
		{
			return new CCActionFadeOutCanvasGroup(duration, from, to);
		}
	}

	public class CCActionFadeInImage : CCValueAction
	{
		public CCActionFadeInImage(float duration, float from, float to) : base(duration, from, to) { }

		protected override void set(float value)
		{
			CCTarget.setAlpha(target, value);
		}

		public override CCActionFadeInImage Copy()
		{
			return new CCActionFadeInImage(duration, from, to);
		}
	}

	public class CCActionFadeOutImage : CCActionFadeInImage
	{
		public CCActionFadeOutImage(float duration, float from, float to) : base(duration, from, to) { }

		public override CCActionFadeOutImage Copy()
		{
			return new CCActionFadeOutImage(duration, from, to);
		}
	}

	public class CCActionFadeOutAudio : CCValueAction
	{
		public CCActionFadeOutAudio(float duration, float from, float to) : base(duration, from, to) { }

		protected override void set(float value)
		{
			CCTarget.audioSource(target).volume = value;
		}

		public override CCActionFadeOutAudio Copy()
		{
			return new CCActionFadeOutAudio(duration, from, to);
		}
	}
}
