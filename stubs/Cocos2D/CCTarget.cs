// Stand-in for the Cocos2D action library: how an action reaches the part of its target it changes
// (a transform, a colour or alpha, a canvas group, a sound volume).
using UnityEngine;
using UnityEngine.UI;

namespace Cocos2D
{
	internal static class CCTarget
	{
		private static GameObject gameObjectOf(object target)
		{
			var c = target as Component;
			return c != null ? c.gameObject : target as GameObject;
		}

		public static Transform transform(object target)
		{
			var t = target as Transform;
			if (t != null) return t;
			GameObject go = gameObjectOf(target);
			return go != null ? go.transform : null;
		}

		public static RectTransform rectTransform(object target)
		{
			return transform(target) as RectTransform;
		}

		// A sprite renderer or UI graphic, else one found next to the target.
		private static object colored(object target)
		{
			if (target is SpriteRenderer || target is Graphic) return target;
			GameObject go = gameObjectOf(target);
			if (go == null) return null;
			SpriteRenderer sr = go.GetComponent<SpriteRenderer>();
			if (sr != null) return sr;
			return go.GetComponent<Graphic>();
		}

		public static CanvasGroup canvasGroup(object target)
		{
			var cg = target as CanvasGroup;
			if (cg != null) return cg;
			GameObject go = gameObjectOf(target);
			return go != null ? go.GetComponent<CanvasGroup>() : null;
		}

		public static AudioSource audioSource(object target)
		{
			var a = target as AudioSource;
			if (a != null) return a;
			GameObject go = gameObjectOf(target);
			return go != null ? go.GetComponent<AudioSource>() : null;
		}

		public static Color getColor(object target)
		{
			object c = colored(target);
			if (c is SpriteRenderer) return ((SpriteRenderer)c).color;
			if (c is Graphic) return ((Graphic)c).color;
			return Color.white;
		}

		public static void setColor(object target, Color color)
		{
			object c = colored(target);
			if (c is SpriteRenderer) ((SpriteRenderer)c).color = color;
			else if (c is Graphic) ((Graphic)c).color = color;
		}

		// Alpha of the colour, or of a canvas group when the target has no colour.
		public static float getAlpha(object target)
		{
			if (colored(target) == null)
			{
				CanvasGroup cg = canvasGroup(target);
				return cg != null ? cg.alpha : 1f;
			}
			return getColor(target).a;
		}

		public static void setAlpha(object target, float alpha)
		{
			if (colored(target) == null)
			{
				CanvasGroup cg = canvasGroup(target);
				if (cg != null) cg.alpha = alpha;
				return;
			}
			Color c = getColor(target);
			c.a = alpha;
			setColor(target, c);
		}
	}
}
