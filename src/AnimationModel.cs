using System;

/// <summary>
/// A unit animation; Name is "&lt;unit name&gt;_&lt;animation&gt;", e.g. "Footman_attack".
/// ActionFrame is the frame on which the action (the hit of an attack) happens.
/// </summary>
[Serializable]
public class AnimationModel : BaseModel<AnimationModel>
{
	public string Name;
	public string ExportName;
	public bool Looping;
	public int ActionFrame;
}
