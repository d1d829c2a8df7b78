/*
 * Holds the translucent anti-magic range colour, in the namespace Colors.
 */
using UnityEngine;

namespace Colors
{
	public static class ColorExtensions
	{
		public static readonly Color AntiMagicRangeColor = new Color(0.6f, 0.2f, 1f, 0.25f);
	}
}
