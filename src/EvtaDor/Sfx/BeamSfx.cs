/*
 * A looping beam animation stretched from a fixed start point to a target entity's center. init
 * registers the entity, schedules updates, loads the "beam" frames from the sprite cache and
 * starts a repeat-forever action on the renderer. play resumes that action and takes its sorting
 * order from the target's blocking cell, while stop pauses it and moves the beam off-screen.
 * update re-aims the beam while running. init sets the target to null, so setTarget must supply
 * one before play, which dereferences it.
 */
using Cocos2D;
using System;
using UnityEngine;

namespace EvtaDor.Sfx
{
	public class BeamSfx : Sfx
	{
		private Vector2 from;
		private BattleMapGameEntity target;
		private Regulator regulator;
		
		public static BeamSfx create(Vector2 from)
		{
			var go = new GameObject("BeamSfx");
			var beamSfx = go.AddComponent<BeamSfx>();
			beamSfx.init(from);
			return beamSfx;
		}
		
		public void init(Vector2 from)
		{
			init(null, AdminID.getNextValidID());
			
			this.setTarget(null);
			scheduleUpdate();
			
			// play calls setReady on it, and update re-aims only while isReady reports true.
			this.regulator = new Regulator(30f, true);
			
			this.from = from;
			
			var spCache = SpriteCache<GarnoVikSpriteCache>.Instance;
			var spInfo = spCache.spriteInfo("units_projectiles_carts");
			var animInfo = spInfo.animationsDic["beam"];
			var animFrameNames = animInfo.animFrameNames;
			var animFrame = new Sprite[animFrameNames.Length];
			for (var i = 0; i < animFrameNames.Length; i++)
			{
				animFrame[i] = spCache.spriteFrameByName(animFrameNames[i], spInfo.virtualName);
			}
			var spriteAnim = new SpriteAnimation(animFrame, true, 0.3f, 60, -1);
			var anim = new CCAnimate(spriteAnim, 0);
			var animLoop = new CCRepeatForever(anim);
			// The animation starts running as soon as it is added; play and stop later resume and
			// pause it.
			CCActionManager.Instance.AddAction(animLoop, this.spRenderer, false);
		}
		
		public void setTarget(BattleMapGameEntity target)
		{
			this.target=target;
		}
		
		public override void play()
		{
			base.play();
			CCActionManager.Instance.ResumeTarget(this.spRenderer);
			var cell = target.getBlockingCenterCell();
			setSortingOrder(TileUtils.calculateLayerSortingOrder(cell.x, cell.y, Constants.BATTLE_MAP_GRID_SPACE.numCols));

			this.regulator.setReady();
		}
		
		public override void stop()
		{
			base.stop();
			CCActionManager.Instance.PauseTarget(this.spRenderer);
			// Moves the beam far outside the view rather than disabling the renderer.
			setPos(new Vector2(-1000, -1000));
		}
		
		
		public override void update(float dt)
		{
			if (running && this.regulator.isReady())
			{
				setPos(from, target.getCenter());
			}
		}
		
		
		/// <summary>
		/// Stops updates and removes the animation actions before destroying the GameObject.
		/// </summary>
		public void destroy()
		{	
			unschedule();
			CCActionManager.Instance.RemoveAllActionsFromTarget(this.spRenderer);
			UnityEngine.Object.Destroy(this.gameObject);
		}
	}
}
