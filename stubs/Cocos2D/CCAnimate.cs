// Stand-in for the Cocos2D action library: frame animations. A SpriteAnimation is a list of frames,
// each with a sprite and the callbacks to run when it shows; CCAnimate shows them on a SpriteRenderer.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Cocos2D
{
	public class SpriteAnimation
	{
		public class KeyFrame
		{
			public Sprite sprite;
			public IList<Action> events;
		}

		public KeyFrame[] keyFrames;
		public bool looping;
		public float speed;
		public int fps;
		// The frame at which the animation's action happens (a hit, a shot); -1 when none.
		public int actionFrame;

		public SpriteAnimation(Sprite[] frames, bool looping, float speed, int fps, int actionFrame)
		{
			keyFrames = new KeyFrame[frames.Length];
			for (int i = 0; i < frames.Length; i++)
				keyFrames[i] = new KeyFrame { sprite = frames[i] };
			this.looping = looping;
			this.speed = speed;
			this.fps = fps;
			this.actionFrame = actionFrame;
		}

		public float frameDuration { get { return 1f / (fps * speed); } }
		public float duration { get { return keyFrames.Length * frameDuration; } }
	}

	// Shows every frame once, starting at startFrame (wrapping round to the frames before it).
	public class CCAnimate : CCActionInterval
	{
		private readonly SpriteAnimation animation;
		private readonly int startFrame;
		private int shown;

		public CCAnimate(SpriteAnimation animation, int startFrame) : base(animation.duration)
		{
			this.animation = animation;
			this.startFrame = startFrame;
		}

		protected override void begin()
		{
			shown = -1;
		}

		protected override void update(float t)
		{
			int n = animation.keyFrames.Length;
			if (n == 0) return;
			int upTo = Math.Min(n - 1, (int)(t * n));
			while (shown < upTo)
			{
				shown++;
				SpriteAnimation.KeyFrame frame = animation.keyFrames[(startFrame + shown) % n];
				var sr = target as SpriteRenderer ?? CCTarget.transform(target).GetComponent<SpriteRenderer>();
				sr.sprite = frame.sprite;
				if (frame.events != null)
					foreach (Action a in frame.events) a();
			}
		}

		public override CCAnimate Copy()
		{
			return new CCAnimate(animation, startFrame);
		}
	}
}
