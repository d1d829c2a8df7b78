/*
 * Base for sprite effects. init registers the entity id, stores the effect model and adds a
 * SpriteRenderer that the other members act on. play and stop toggle the running flag that
 * subclasses check in update. setPos(from, to) stretches and rotates the sprite so it spans the
 * two points.
 */
using UnityEngine;

namespace EvtaDor.Sfx
{
	public abstract class Sfx : BaseGameEntity
	{
		protected bool running;
		
		public EffectModel effectModel;
		public SpriteRenderer spRenderer;
		
		public void init(EffectModel effectModel, int id)
		{
			init(id);
			
			this.effectModel = effectModel;
			// Adds a new renderer on every call, so spRenderer is null until init has run.
			this.spRenderer = gameObject.AddComponent<SpriteRenderer>();
		}


		public virtual void play() 
		{
			running = true;
		}
		
		public virtual void stop()
		{
			running = false;
		}
		
		public bool isRunning()
		{
			return running;
		}
		
		public void setVisible(bool visible)
		{
			spRenderer.enabled = visible;
		}
		
		public void setSortingOrder(int sortingO)
		{
			spRenderer.sortingOrder = sortingO;
		}
		
		public void setColor(Color c)
		{
			CSSpriteRenderer.setColor(spRenderer, c);
		}
		
		public Color getColor()
		{
			return spRenderer.color;
		}
		
		protected void setPos(Vector2 from, Vector2 to)
		{
			var vec = to - from;
			var angle = Vector2Utils.angleDegree(from, to);
			setPos(from);
			// For example, from (0,0) to (3,4) the distance is 5, so the x scale becomes 4.75 and
			// the y scale 1.
			CSTransform.setScale(transform, Utils.fastMagnitude(vec.x, vec.y) * 0.95f, 1f);
			CSTransform.setRotationZ(transform, angle);
		}
	}
}
