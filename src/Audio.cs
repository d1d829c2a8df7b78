/// <summary>
/// One sound to play: the clip name in SoundCache and how to play it.
/// </summary>
public class Audio
{
	private string _sound;
	private float _volume;
	private float _pitch;
	private bool _loop;

	public Audio(string sound, float volume, float pitch, bool loop)
	{
		_sound = sound;
		_volume = volume;
		_pitch = pitch;
		_loop = loop;
	}

	public string getSound()
	{
		return _sound;
	}

	public float getVolume()
	{
		return _volume;
	}

	public float getPitch()
	{
		return _pitch;
	}

	public bool isLoop()
	{
		return _loop;
	}
}
