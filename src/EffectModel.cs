using System;

/// <summary>
/// A visual and/or sound effect played by name. Rows sharing a Name are variants; one is picked
/// at random each time the effect plays.
/// </summary>
[Serializable]
public class EffectModel : BaseModel<EffectModel>
{
	public string Name;
	public string SpriteSheet;
	public string ExportName;
	public string ParticleEmitter;
	public bool AttachToParent;

	public string Sound;
	public int Volume;
	public int Pitch;
	public string LowEndSound;
	public int LowEndVolume;
	public int LowEndPitch;
	public bool Looping;
	public string SoundCategory;
	public int SoundMaxCount;
}
