/*
 * Shows a target-cross sprite on a unit that another unit is attacking, optionally parented to the
 * target's transform. It lives only while the owner keeps attacking the same target: it destroys
 * itself when the owner switches to a different entity, when the owner leaves the attack state, or
 * when the target dies. units holds the owner at 0 and the target at 1, and destroy unsubscribes
 * all three handlers before clearing both.
 */
using UnityEngine;

namespace EvtaDor.Sfx
{
	public class HeartSeekerSfx : Sfx
	{
		private Unit[] units;
		
		public static HeartSeekerSfx create(EffectModel effectModel, Unit owner, Unit target)
		{
			var go = new GameObject("HeartSeekerSfx");
			var heartSeekerSfx = go.AddComponent<HeartSeekerSfx>();
			heartSeekerSfx.init(effectModel, owner, target);
			return heartSeekerSfx;
		}
		
		public void init(EffectModel effectModel, Unit owner, Unit  target)
		{
			init(effectModel, AdminID.getNextValidID());
			
			var spCache = SpriteCache<GarnoVikSpriteCache>.Instance;
			// Sfx.init has already added a SpriteRenderer, so this finds and reuses it instead of
			// adding a second one.
			var existingRenderer = gameObject.GetComponent<SpriteRenderer>();
			this.spRenderer = existingRenderer != null ? existingRenderer : gameObject.AddComponent<SpriteRenderer>();
			this.spRenderer.sprite = spCache.spriteFrameByName("target_cross", "textures/buildings");
			// Copied once here, so later changes to the target's sorting order are not followed.
			var order = target.getAnimSys().getSpriteRenderer().sortingOrder;
			this.spRenderer.sortingOrder = order;
			
			units = new Unit[2];
			units[0] = owner;
			units[1] = target;
			
			// When attached, the cross sits at the target's local origin at half scale; otherwise
			// its position is not set here.
			if(effectModel.AttachToParent == true)
			{
				var parent = target.getAnimSys().getTransform();
				transform.SetParent(parent);
				CSTransform.setLocalPosition(transform, 0, 0);
				CSTransform.setScale(transform, 0.5f, 0.5f);
			}
		
			owner.getTargetSys().OnTargetChanged +=handleOnTargetChanged;
			owner.OnStateChanged += onOwnerStateChanged;
			target.OnStateChanged += onTargetStateChanged;
		}
		
		void handleOnTargetChanged (BattleMapGameEntity entity, bool isBuilding)
		{
			// Entities are compared by ID, so only a switch to a different entity ends the effect.
			if (entity.getID() != units[1].getID())
			{
				destroy();
			}
		}
		
		private void onOwnerStateChanged(BattleMapGameEntity.Status state)
		{
			if (state != BattleMapGameEntity.Status.attack)
			{
				destroy();
			}
		}
		
		private void onTargetStateChanged(BattleMapGameEntity.Status state)
		{
			if (state == BattleMapGameEntity.Status.dead)
			{
				destroy();
			}
		}
		
		public void destroy()
		{
			// The handlers are removed before the array entries are cleared, because removing them
			// needs the unit references.
			units[0].OnStateChanged -=onOwnerStateChanged;
			units[1].OnStateChanged -=onTargetStateChanged;
			units[0].getTargetSys().OnTargetChanged -=handleOnTargetChanged;
			units[0] = null;
			units[1] = null;
			Object.Destroy(this.gameObject);
		}
	}
}
