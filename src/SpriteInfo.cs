using System.Collections.Generic;

/// <summary>
/// What the game knows about one sprite atlas: the path its frames load from (virtualName) and its
/// animations by name, each an ordered list of frame names.
/// </summary>
public class SpriteInfo
{
	public class AnimationInfo
	{
		public string name;
		public string[] animFrameNames;

		public AnimationInfo(string name, string[] animFrameNames)
		{
			this.name = name;
			this.animFrameNames = animFrameNames;
		}
	}

	public string virtualName;
	public Dictionary<string, AnimationInfo> animationsDic = new Dictionary<string, AnimationInfo>();

	public SpriteInfo(string virtualName)
	{
		this.virtualName = virtualName;
	}
}
