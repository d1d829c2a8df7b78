/*
 * Shared colour constants plus helpers that pick a colour for a mana charge phase, make a random
 * opaque colour and format a colour as hex.
 */
using UnityEngine;

public static class ColorExtensions
{
	public static readonly Color lightRed = new Color(1f, 0.45f, 0.45f, 1f);
	public static readonly Color darkYellow = new Color(0.8f, 0.65f, 0f, 1f);
	public static readonly Color DarkOrchid = new Color(0.6f, 0.196f, 0.8f, 1f);
	public static readonly Color DodgerBlue = new Color(0.118f, 0.565f, 1f, 1f);
	public static readonly Color HPBarGreenColor = new Color(0.2f, 0.85f, 0.2f, 1f);
	public static readonly Color HPBarRedColor = new Color(0.9f, 0.15f, 0.15f, 1f);
	public static readonly Color PoisonColor = new Color(0.55f, 0.2f, 0.75f, 1f);
	public static readonly Color QuestEmptyBtnColor = new Color(0.6f, 0.6f, 0.6f, 1f);
	public static readonly Color GainManaBottleTextColor = new Color(0.3f, 0.6f, 1f, 1f);
	public static readonly Color SmokeColorSpell = new Color(0.5f, 0.5f, 0.5f, 0.35f);
	public static readonly Color DieForManaSpell = new Color(0.2f, 0.3f, 0.9f, 0.35f);

	private static readonly Color[] manaChargePhaseColors = new Color[] {
		new Color(0.35f, 0.6f, 1f, 1f),
		new Color(0.55f, 0.35f, 1f, 1f),
		new Color(0.95f, 0.3f, 0.8f, 1f),
		new Color(1f, 0.25f, 0.25f, 1f)
	};

	/// <summary>
	/// Phases start at 1; phases past the last colour keep the last one.
	/// </summary>
	public static Color getManaChargePhaseColor(int phase)
	{
		// Phase 1 maps to index 0 and phase 4 to index 3; phase 0 or below gives the first colour
		// and phase 7 gives the last.
		return manaChargePhaseColors[Mathf.Clamp(phase - 1, 0, manaChargePhaseColors.Length - 1)];
	}

	public static Color getRandomColor()
	{
		// Only the RGB channels are random; alpha is always 1.
		return new Color(Random.value, Random.value, Random.value, 1f);
	}

	public static class ColorToHex
	{
		public static string ColorToHexString(Color c)
		{
			// Alpha is dropped and six hex digits are returned, so (1, 0.45, 0.45) becomes
			// "FF7373", because 0.45*255 = 114.75 rounds to 115, which is 0x73.
			return toByte(c.r).ToString("X2") + toByte(c.g).ToString("X2") + toByte(c.b).ToString("X2");
		}

		private static int toByte(float v)
		{
			// The clamp keeps a channel outside the 0 to 1 range within 0 to 255.
			return Mathf.Clamp(Mathf.RoundToInt(v * 255f), 0, 255);
		}
	}
}
