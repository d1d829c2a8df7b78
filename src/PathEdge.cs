using UnityEngine;

/// <summary>
/// One straight leg of a path, between two world positions.
/// </summary>
public class PathEdge
{
	public Vector2 source;
	public Vector2 destination;

	public PathEdge(Vector2 source, Vector2 destination)
	{
		this.source = source;
		this.destination = destination;
	}
}
