using System.Collections.Generic;

public class CaptureManager
{
	private readonly List<CaptureInfo> captures = new List<CaptureInfo>();

	/// <summary>
	/// A node captured again replaces its earlier entry.
	/// </summary>
	public void addCaptureInfo(CaptureInfo info)
	{
		captures.RemoveAll(c => c.PVEId == info.PVEId);
		captures.Add(info);
	}
}
