/// <summary>
/// A trigger region fixed to the circular shape, handing its position, size and tile range to the
/// base.
/// </summary>
public class GameTriggerRegionTileCircle : GameTriggerRegion
{
	public GameTriggerRegionTileCircle(Point lowerLeft, int width, int height, int tileRange)
		: base(Shape.Circular, lowerLeft, width, height, tileRange)
	{
	}
}
