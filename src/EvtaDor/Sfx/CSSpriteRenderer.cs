using UnityEngine;

namespace EvtaDor.Sfx
{
	public static class CSSpriteRenderer
	{
		public static void setColor(SpriteRenderer spRenderer, Color c)
		{
			spRenderer.color = c;
		}
	}
}
