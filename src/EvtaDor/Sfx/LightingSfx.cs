/*
 * A lightning sprite animation stretched between two points. In one-shot mode it plays the full
 * "lighting" frame set once and then calls dispose itself through a CCSequence. In looping mode it
 * drops the last three frames and repeats until a caller invokes dispose. The sorting order comes
 * from the grid cell of its position once setPos has placed it.
 */
using UnityEngine;
using Cocos2D;

namespace EvtaDor.Sfx
{
	public class LightingSfx : Sfx
	{
		private bool destroyWhenAnimFinish;
		
		public static LightingSfx create(Vector2 from, Vector2 to, bool destroyWhenAnimFinish = false)
		{
			var go = new GameObject("LightingSfx");
			var lightningSfx = go.AddComponent<LightingSfx>();
			lightningSfx.init(from, to, destroyWhenAnimFinish);
			return lightningSfx;
		}
		
		public void init(Vector2 from, Vector2 to, bool destroyWhenAnimFinish)
		{
			init(null, AdminID.getNextValidID());
			
			this.destroyWhenAnimFinish = destroyWhenAnimFinish;
			loadAnimation(destroyWhenAnimFinish);
			
			setPos(from, to);
			// setPos has to run first, because calculateSortingOrder reads the position it sets.
			setSortingOrder(calculateSortingOrder());
		}
		
		private int calculateSortingOrder()
		{
			var cell = GridExtensions.worldSpaceToGridSpace(position, Constants.BATTLE_MAP_GRID_SPACE);
			return TileUtils.calculateLayerSortingOrder(cell.x, cell.y, Constants.BATTLE_MAP_GRID_SPACE.numCols);
		}
		
		private void loadAnimation(bool destroyWhenAnimFinish)
		{
			var spCache = SpriteCache<GarnoVikSpriteCache>.Instance;
			var spInfo = spCache.spriteInfo("units_projectiles_carts");
			var animInfo = spInfo.animationsDic["lighting"];
			var animFrameNames = animInfo.animFrameNames;	
			// With 10 frames, one-shot mode uses all 10 and looping mode uses frames 0 to 6;
			// looping mode needs at least three frames.
			var frameCount = destroyWhenAnimFinish? animFrameNames.Length : animFrameNames.Length - 3;
			var animFrame = new Sprite[frameCount];
			for (int i = 0; i < frameCount; i++)
			{
				animFrame[i] = spCache.spriteFrameByName(animFrameNames[i], spInfo.virtualName);
			}
			
			var spriteAnim = new SpriteAnimation(animFrame, true, 0.3f, 60, -1);
			var anim = new CCAnimate(spriteAnim, 1);
			if (destroyWhenAnimFinish)
			{
				// Runs after the single play of the animation, so the effect removes itself
				// without any caller.
				var callFuncAction = new CCCallFunc (dispose);
				var sequenceAction = new CCSequence(anim, callFuncAction);
				CCActionManager.Instance.AddAction(sequenceAction, this.spRenderer, false);
			}
			else
			{
				var animLoop = new CCRepeatForever(anim);
				CCActionManager.Instance.AddAction(animLoop, this.spRenderer, false);
			}
		}
		
		public void dispose()
		{
			// In one-shot mode the sequence is already at its final step when it calls dispose, so
			// only the looping action is removed explicitly.
			if (!destroyWhenAnimFinish)
			{
				CCActionManager.Instance.RemoveAllActionsFromTarget(this.spRenderer);
			}
			Object.Destroy(this.gameObject);
		}
	}
}
