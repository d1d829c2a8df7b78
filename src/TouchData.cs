using UnityEngine;

/// <summary>
/// One finger (or the mouse) for the touch delegates: its id, its screen position and its phase in
/// this frame.
/// </summary>
public class TouchData
{
	public enum TouchPhase
	{
		Began,
		Moved,
		Stationary,
		Release
	}

	public int buttonId;
	public Vector2 position;
	public TouchPhase phase;
}
