using System;
using System.Collections.Generic;
using UnityEngine;
using Cocos2D;
using Orientation = Utils.Orientation;

/// <summary>
/// Plays frame animations on one SpriteRenderer. Each animation name holds one SpriteAnimation per
/// stored orientation (buildings store one); west-facing orientations play the east-facing frames
/// mirrored. Effect actions (rage, poison...) tint the sprite while active.
/// </summary>
public class AnimatorSystem
{
	[Flags]
	public enum ActionFlags
	{
		None = 0,
		Boosted = 1 << 0,
		GettingPosses = 1 << 1,
		Heal = 1 << 2,
		Poison = 1 << 3,
		Possesed = 1 << 4,
		Rage = 1 << 5,
		Revive = 1 << 6,
		Slow = 1 << 7,
		Smoke = 1 << 8
	}

	public Dictionary<string, SpriteAnimation[]> animations = new Dictionary<string, SpriteAnimation[]>();
	public string animName;

	protected BaseGameEntity owner;
	protected Transform transform;
	protected SpriteRenderer spriteRenderer;
	protected SpriteAnimation curAnim;
	protected Orientation curOrientation;
	protected float stateTime;
	protected int curFrame = -1;
	protected float speed = 1f;
	protected bool allowUpdate = true;

	private ActionFlags actions;
	private readonly Dictionary<ActionFlags, float> actionTimeLeft = new Dictionary<ActionFlags, float>();

	public AnimatorSystem(Transform spriteTransform)
	{
		setTransform(spriteTransform);
	}

	public void init(BaseGameEntity owner)
	{
		this.owner = owner;
		actions = ActionFlags.None;
		actionTimeLeft.Clear();
		allowUpdate = true;
		stateTime = 0f;
		curFrame = -1;
	}

	public void setTransform(Transform spriteTransform)
	{
		transform = spriteTransform;
		spriteRenderer = spriteTransform != null ? spriteTransform.GetComponent<SpriteRenderer>() : null;
	}

	public Transform getTransform()
	{
		return transform;
	}

	public SpriteAnimation createSpriteAnimation(string exportName, SpriteInfo spriteInfo, bool looping, float speed, short fps, short actionFrame)
	{
		SpriteInfo.AnimationInfo info = spriteInfo.animationsDic[exportName];
		Sprite[] frames = new Sprite[info.animFrameNames.Length];
		for (int i = 0; i < frames.Length; i++)
		{
			frames[i] = SpriteCache<GarnoVikSpriteCache>.Instance.spriteFrameByName(info.animFrameNames[i], spriteInfo.virtualName);
		}
		return new SpriteAnimation(frames, looping, speed, fps, actionFrame);
	}

	/// <summary>
	/// Mode 0 starts the animation from its first frame; any other mode keeps the elapsed time, so
	/// turning while walking does not restart the step.
	/// </summary>
	public void setAnim(string animName, Orientation orientation, int mode)
	{
		if (transform != null)
		{
			Utils.setOrientation(ref orientation, transform);
		}
		SpriteAnimation[] anims;
		if (!animations.TryGetValue(animName, out anims))
		{
			return;
		}
		this.animName = animName;
		curOrientation = orientation;
		curAnim = anims[Mathf.Min((int)orientation, anims.Length - 1)];
		if (mode == 0)
		{
			stateTime = 0f;
		}
		if (curAnim.keyFrames.Length > 0)
		{
			curFrame = frameAt(stateTime);
			if (spriteRenderer != null)
			{
				spriteRenderer.sprite = curAnim.keyFrames[curFrame].sprite;
			}
		}
	}

	/// <summary>
	/// Moves the animation to a time; the frame there is entered (its events run) on the next
	/// update.
	/// </summary>
	protected void jumpTo(float time)
	{
		stateTime = time;
		curFrame = curAnim != null && curAnim.keyFrames.Length > 0 ? frameAt(time) - 1 : -1;
	}

	public void update(float dt)
	{
		updateActions(dt);
		if (!allowUpdate || curAnim == null || curAnim.keyFrames.Length == 0)
		{
			return;
		}
		stateTime += dt * speed;
		showFrame(frameAt(stateTime));
	}

	/// <summary>
	/// Runs the events of every frame entered since the last one shown, wrapping round in a loop.
	/// </summary>
	private void showFrame(int frame)
	{
		if (curAnim == null || curAnim.keyFrames.Length == 0 || frame == curFrame)
		{
			return;
		}
		int n = curAnim.keyFrames.Length;
		int f = curFrame;
		while (f != frame)
		{
			f = (f + 1) % n;
			SpriteAnimation.KeyFrame key = curAnim.keyFrames[f];
			if (key.events != null)
			{
				for (int i = 0; i < key.events.Count; i++)
				{
					key.events[i]();
				}
			}
		}
		curFrame = frame;
		if (spriteRenderer != null)
		{
			spriteRenderer.sprite = curAnim.keyFrames[frame].sprite;
		}
	}

	private int frameAt(float time)
	{
		int n = curAnim.keyFrames.Length;
		int frame = (int)(time / curAnim.frameDuration);
		return curAnim.looping ? frame % n : Mathf.Min(frame, n - 1);
	}

	public void setSortingOrder(int order)
	{
		spriteRenderer.sortingOrder = order;
	}

	public void rndStartStateTime(float maxSec)
	{
		jumpTo(UnityEngine.Random.Range(0f, maxSec));
	}

	public void scheduleUpdate()
	{
		SingletonMono<BattleBatchUpdate>.Instance.schedule(update);
	}

	public virtual void finalize()
	{
		BattleBatchUpdate batch = SingletonMono<BattleBatchUpdate>.Instance;
		if (batch != null)
		{
			batch.unschedule(update);
		}
		actions = ActionFlags.None;
		actionTimeLeft.Clear();
		applyActionsColor();
		curAnim = null;
		owner = null;
	}

	#region actions
	/// <summary>
	/// A duration of 0 keeps the action until finishAction.
	/// </summary>
	public void addAction(ActionFlags action, float duration = 0f)
	{
		actions |= action;
		if (duration > 0f)
		{
			actionTimeLeft[action] = duration;
		}
		else
		{
			actionTimeLeft.Remove(action);
		}
		applyActionsColor();
	}

	public void finishAction(ActionFlags action)
	{
		actions &= ~action;
		actionTimeLeft.Remove(action);
		applyActionsColor();
	}

	private void updateActions(float dt)
	{
		if (actionTimeLeft.Count == 0)
		{
			return;
		}
		List<ActionFlags> ended = null;
		List<ActionFlags> running = new List<ActionFlags>(actionTimeLeft.Keys);
		for (int i = 0; i < running.Count; i++)
		{
			float left = actionTimeLeft[running[i]] - dt;
			actionTimeLeft[running[i]] = left;
			if (left <= 0f)
			{
				(ended = ended ?? new List<ActionFlags>()).Add(running[i]);
			}
		}
		if (ended != null)
		{
			for (int i = 0; i < ended.Count; i++)
			{
				finishAction(ended[i]);
			}
		}
	}

	/// <summary>
	/// The most important active action decides the tint; none leaves the sprite white.
	/// </summary>
	protected virtual void applyActionsColor()
	{
		if (spriteRenderer == null)
		{
			return;
		}
		Color c = Color.white;
		if ((actions & ActionFlags.Smoke) != 0) c = new Color(1f, 1f, 1f, 0.4f);
		else if ((actions & (ActionFlags.Possesed | ActionFlags.GettingPosses)) != 0) c = new Color(0.7f, 0.4f, 1f, 1f);
		else if ((actions & ActionFlags.Poison) != 0) c = new Color(0.6f, 1f, 0.4f, 1f);
		else if ((actions & ActionFlags.Rage) != 0) c = new Color(1f, 0.5f, 0.5f, 1f);
		else if ((actions & ActionFlags.Slow) != 0) c = new Color(0.5f, 0.8f, 1f, 1f);
		else if ((actions & ActionFlags.Boosted) != 0) c = new Color(1f, 0.9f, 0.5f, 1f);
		else if ((actions & ActionFlags.Heal) != 0) c = new Color(1f, 1f, 0.7f, 1f);
		else if ((actions & ActionFlags.Revive) != 0) c = new Color(1f, 1f, 1f, 0.6f);
		spriteRenderer.color = c;
	}
	#endregion
}
