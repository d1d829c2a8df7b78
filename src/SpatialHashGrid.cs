using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Buckets of units by world position, to find the units near a point without looking at all of them.
/// The area is width x height world units starting at offset.x and centred on offset.y; positions
/// outside fall into the border buckets.
/// </summary>
public class SpatialHashGrid
{
	private float cellSize;
	private Vector2 origin;
	private int cols;
	private int rows;
	private List<Unit>[] buckets;
	private Dictionary<Unit, int> bucketOfUnit = new Dictionary<Unit, int>();
	private List<Unit> result = new List<Unit>();

	public SpatialHashGrid(float width, float height, float cellSize, Vector2 offset)
	{
		this.cellSize = cellSize;
		origin = new Vector2(offset.x, offset.y - height * 0.5f);
		cols = Mathf.CeilToInt(width / cellSize);
		rows = Mathf.CeilToInt(height / cellSize);
		buckets = new List<Unit>[cols * rows];
		for (int i = 0; i < buckets.Length; i++)
		{
			buckets[i] = new List<Unit>();
		}
	}

	private int col(float x)
	{
		return Mathf.Clamp(Mathf.FloorToInt((x - origin.x) / cellSize), 0, cols - 1);
	}

	private int row(float y)
	{
		return Mathf.Clamp(Mathf.FloorToInt((y - origin.y) / cellSize), 0, rows - 1);
	}

	/// <summary>
	/// Puts the unit in the bucket of its position, moving it out of its old one.
	/// </summary>
	public void updateUnit(Unit unit)
	{
		Vector2 pos = unit.getPos();
		int b = row(pos.y) * cols + col(pos.x);
		int old;
		if (bucketOfUnit.TryGetValue(unit, out old))
		{
			if (old == b)
			{
				return;
			}
			buckets[old].Remove(unit);
		}
		buckets[b].Add(unit);
		bucketOfUnit[unit] = b;
	}

	public void removeUnit(Unit unit)
	{
		int old;
		if (bucketOfUnit.TryGetValue(unit, out old))
		{
			buckets[old].Remove(unit);
			bucketOfUnit.Remove(unit);
		}
	}

	/// <summary>
	/// The units in the bucket of the position and the eight around it, but the owner. The list is
	/// reused by the next call.
	/// </summary>
	public IList<Unit> getUnitColliders(Vector2 worldPos, Unit owner)
	{
		result.Clear();
		int c = col(worldPos.x);
		int r = row(worldPos.y);
		for (int y = Mathf.Max(r - 1, 0); y <= Mathf.Min(r + 1, rows - 1); y++)
		{
			for (int x = Mathf.Max(c - 1, 0); x <= Mathf.Min(c + 1, cols - 1); x++)
			{
				List<Unit> bucket = buckets[y * cols + x];
				for (int i = 0; i < bucket.Count; i++)
				{
					if (bucket[i] != owner)
					{
						result.Add(bucket[i]);
					}
				}
			}
		}
		return result;
	}

	public void clear()
	{
		for (int i = 0; i < buckets.Length; i++)
		{
			buckets[i].Clear();
		}
		bucketOfUnit.Clear();
	}
}
