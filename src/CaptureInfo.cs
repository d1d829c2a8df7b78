/// <summary>
/// A PVE node the player holds: which node, when it was taken and when its production was last
/// collected (server seconds).
/// </summary>
public class CaptureInfo
{
	public string PVEId;
	public int PVELvl;
	public Point PVEPos;
	public TID PVEType;
	public double timeCaptured;
	public double lastProcessTime;
}
