using UnityEngine;

/// <summary>
/// Draws an attack range around a footprint: a ring at the maximum range and, when there is one, a
/// ring at the minimum range. The rings are sprites sized to the range in world units.
/// </summary>
public class RangeController : MonoBehaviour
{
	public SpriteRenderer maxRange;
	public SpriteRenderer minRange;
	private bool hasMinRange;

	public void init(int width, int height, int range, int minimumRange = 0)
	{
		setRingSize(maxRange, width, height, range);
		hasMinRange = minimumRange > 0;
		if (hasMinRange)
		{
			setRingSize(minRange, width, height, minimumRange);
		}
		minRange.enabled = hasMinRange && maxRange.enabled;
	}

	/// <summary>
	/// A range of r cells around a w x h footprint spans 2r + w cells across, seen on the isometric map.
	/// </summary>
	private static void setRingSize(SpriteRenderer ring, int width, int height, int range)
	{
		Vector2 size = TileUtils.convertCellInUnitDist(2 * range + height, 2 * range + width);
		ring.transform.localScale = new Vector3(size.x, size.y, 1f);
	}

	public SpriteRenderer getMaxSpriteRenderer()
	{
		return maxRange;
	}

	public void show(bool show)
	{
		maxRange.enabled = show;
		minRange.enabled = show && hasMinRange;
	}

	public void setColor(Color color)
	{
		maxRange.color = color;
		minRange.color = color;
	}

	public void setColor(float r, float g, float b, float a)
	{
		setColor(new Color(r, g, b, a));
	}
}
