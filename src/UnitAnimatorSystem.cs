/*
 * Loads and plays a unit's sprite animations, keeping one array slot per orientation for each
 * animation name. The lookups go through storedIndex, which maps SW, W and NW to SE, E and NE.
 * Those west-facing orientations therefore read the slots loaded under their east-facing partner.
 * The setAnim overloads take the missing name, orientation or mode from the current state and
 * defer to the base class. When finalized while owned, the animator hands itself back to
 * PoolSystem's unit animator pool.
 */
using System.Collections.Generic;
using UnityEngine;
using Cocos2D;
using Orientation = Utils.Orientation;

/// <summary>
/// A unit's animator: every animation is stored per orientation.
/// </summary>
public class UnitAnimatorSystem : AnimatorSystem
{
	private const short FPS = 60;

	public UnitAnimatorSystem(Transform spriteTransform) : base(spriteTransform)
	{
	}

	/// <summary>
	/// False when the atlas has no animation named exportName.
	/// </summary>
	public bool loadAnimation(string exportName, string animName, SpriteInfo spriteInfo, bool looping, Orientation orientation, int numOrientations)
	{
		// Presence is checked with exportName in the atlas, but the animation is registered under
		// animName.
		if (!spriteInfo.animationsDic.ContainsKey(exportName))
		{
			return false;
		}
		SpriteAnimation[] anims;
		if (!animations.TryGetValue(animName, out anims))
		{
			// The array is sized only on the first load of a name, so later loads reuse it; an
			// orientation index at or above that size throws IndexOutOfRangeException.
			anims = new SpriteAnimation[numOrientations];
			animations.Add(animName, anims);
		}
		// Loading stores at the orientation exactly as given, without storedIndex. Every animation
		// plays at FPS with speed 1, and a repeat load for the same name and orientation
		// overwrites the earlier one.
		anims[(int)orientation] = createSpriteAnimation(exportName, spriteInfo, looping, 1f, FPS, -1);
		return true;
	}

	public void setAnim(string animName, Orientation orientation)
	{
		setAnim(animName, orientation, 0);
	}

	public void setAnim(string animName, int mode)
	{
		setAnim(animName, curOrientation, mode);
	}

	public void setAnim(Orientation orientation, int mode)
	{
		setAnim(animName, orientation, mode);
	}

	public void setActionFrames(string animName, Orientation orientation, int frame, IList<System.Action> events)
	{
		// Events attach to the stored slot, so both orientations of an east/west pair share them.
		animations[animName][storedIndex(orientation)].keyFrames[frame].events = events;
	}

	public float getAnimDurationSec(string animName, Orientation orientation)
	{
		return animations[animName][storedIndex(orientation)].duration;
	}

	public float getAnimDurationUntilFrame(short frame, string animName, Orientation orientation)
	{
		// Time from the start to the given frame, for example frame 12 with a frameDuration of
		// 0.05 s gives 0.6 s.
		return frame * animations[animName][storedIndex(orientation)].frameDuration;
	}

	public int getCurFrameNumber()
	{
		return curFrame;
	}

	public SpriteRenderer getSpriteRenderer()
	{
		return spriteRenderer;
	}

	public void setAllowUpdate(bool allow)
	{
		allowUpdate = allow;
	}

	public void setSpeed(float speed)
	{
		this.speed = speed;
	}

	public void setStateTime(float time)
	{
		jumpTo(time);
	}

	public void setColor(Color color)
	{
		spriteRenderer.color = color;
	}

	public void updateSortingOrder()
	{
		// Casts the owner to BattleMapGameEntity, which throws for any other owner. The draw order
		// then follows the owner's cell on the battle map grid.
		Point cell = ((BattleMapGameEntity)owner).cell;
		spriteRenderer.sortingOrder = TileUtils.calculateLayerSortingOrder(cell, Constants.BATTLE_MAP_GRID_SPACE.numCols);
	}

	/// <summary>
	/// Goes back to the shared pool, which Unit takes it from.
	/// </summary>
	public override void finalize()
	{
		// Ownership is read before the base cleanup runs. An animator that was never attached is
		// not freed into the pool.
		bool inUse = owner != null;
		base.finalize();
		if (inUse)
		{
			PoolSystem.unitAnimSysPool.free(this);
		}
	}

	private static int storedIndex(Orientation orientation)
	{
		switch (orientation)
		{
			case Orientation.Or_SW: return (int)Orientation.Or_SE;
			case Orientation.Or_W: return (int)Orientation.Or_E;
			case Orientation.Or_NW: return (int)Orientation.Or_NE;
			default: return (int)orientation;
		}
	}
}
