/*
 * Refreshes which world-map nodes get scene objects, but only on the first call after opening or
 * closing, or once the camera has moved at least four cells on either axis since the last refresh.
 */
using UnityEngine;

/// <summary>
/// Gives scene objects to the loaded nodes around the camera as it scrolls.
/// </summary>
public class BigMapNodeScroll
{
	private const int REPRESENT_RADIUS = 24;
	private const int CELLS_MOVED_BEFORE_UPDATE = 4;

	private Point lastCenter;
	private bool represented;

	public void representNodesOnCamera()
	{
		represent(GridExtensions.worldSpaceToGridSpace(Camera.main.transform.position, Constants.BIG_MAP_GRID_SPACE));
	}

	public void update(Point cameraCell)
	{
		// With the last centre at (10,10), a camera at (13,12) changes nothing, while a camera at
		// (14,10) triggers a refresh.
		if (!represented || Mathf.Abs(cameraCell.x - lastCenter.x) >= CELLS_MOVED_BEFORE_UPDATE
			|| Mathf.Abs(cameraCell.y - lastCenter.y) >= CELLS_MOVED_BEFORE_UPDATE)
		{
			represent(cameraCell);
		}
	}

	private void represent(Point center)
	{
		lastCenter = center;
		represented = true;
		SingletonMono<BigMap>.Instance.getGraph().representNodesAround(center, REPRESENT_RADIUS);
	}

	public void onClose()
	{
		// Clearing the flag makes the next update refresh no matter how far the camera has moved.
		represented = false;
	}
}
