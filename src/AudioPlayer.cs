using UnityEngine;

/// <summary>
/// A pooled AudioSource that plays one Audio. A sound that does not loop counts as finished once its
/// clip length, scaled by the pitch, has passed.
/// </summary>
public class AudioPlayer : MonoBehaviour
{
	private AudioSource _source;
	private Audio _audio;
	private float _endTime;
	private bool _finished = true;

	public AudioSource getAudioSource()
	{
		if (_source == null)
		{
			_source = GetComponent<AudioSource>();
		}
		return _source;
	}

	public void playSound(Audio audio, bool mute, float delay)
	{
		_audio = audio;
		AudioSource source = getAudioSource();
		source.clip = SoundCache.Instance.audioClipByFileName(audio.getSound());
		source.volume = audio.getVolume();
		source.pitch = audio.getPitch();
		source.loop = audio.isLoop();
		source.mute = mute;
		if (delay > 0f)
		{
			source.PlayDelayed(delay);
		}
		else
		{
			source.Play();
		}
		_finished = false;
		float length = source.clip != null ? source.clip.length : 0f;
		_endTime = Time.realtimeSinceStartup + delay + length / Mathf.Max(Mathf.Abs(source.pitch), 0.01f);
	}

	public bool isFinish()
	{
		return _finished || (!_audio.isLoop() && Time.realtimeSinceStartup >= _endTime);
	}

	public void finish()
	{
		_finished = true;
		getAudioSource().Stop();
	}
}
