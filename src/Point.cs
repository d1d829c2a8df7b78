using UnityEngine;

/// <summary>
/// A grid cell. A value type: cells are copied on assignment, so a cell kept as a dictionary key or in
/// a list never changes when the variable it came from does.
/// </summary>
public struct Point
{
	public int x;
	public int y;

	public Point(int x, int y)
	{
		this.x = x;
		this.y = y;
	}

	/// <summary>
	/// Truncates, so a sector centre computed in floating point lands on its cell.
	/// </summary>
	public void set(float x, float y)
	{
		this.x = (int)x;
		this.y = (int)y;
	}

	public int distSq(Point other)
	{
		int dx = other.x - x;
		int dy = other.y - y;
		return dx * dx + dy * dy;
	}

	/// <summary>
	/// Distance in whole tiles, rounded.
	/// </summary>
	public int dist(Point other)
	{
		return Mathf.RoundToInt(Mathf.Sqrt(distSq(other)));
	}

	public float distance(Point other, float tileLength)
	{
		return Mathf.Sqrt(distSq(other)) * tileLength;
	}

	/// <summary>
	/// True for the eight cells around this one, not for the cell itself.
	/// </summary>
	public bool isNeighbourOf(Point other)
	{
		int dx = other.x - x;
		int dy = other.y - y;
		return (dx != 0 || dy != 0) && dx >= -1 && dx <= 1 && dy >= -1 && dy <= 1;
	}

	public static Point operator +(Point a, Point b)
	{
		return new Point(a.x + b.x, a.y + b.y);
	}

	public static Point operator -(Point a, Point b)
	{
		return new Point(a.x - b.x, a.y - b.y);
	}

	public static Point operator *(Point a, int k)
	{
		return new Point(a.x * k, a.y * k);
	}

	public static bool operator ==(Point a, Point b)
	{
		return a.x == b.x && a.y == b.y;
	}

	public static bool operator !=(Point a, Point b)
	{
		return a.x != b.x || a.y != b.y;
	}

	public override bool Equals(object obj)
	{
		return obj is Point && (Point)obj == this;
	}

	public override int GetHashCode()
	{
		return (x * 73856093) ^ (y * 19349663);
	}

	public override string ToString()
	{
		return "(" + x + "," + y + ")";
	}
}
