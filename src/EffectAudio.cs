/*
 * Plays the sound of one effect model through AudioManager and decides when that sound is over.
 * playAudio either builds an EffectAudioData with a pooled main player (plus a second player when
 * the model names a low-end sound), or marks itself finished and unsuccessful at once. The sound
 * ends when its players report done or an optional deadline passes, and finish returns the players
 * to the pool and notifies the owning Effect.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

using Random = UnityEngine.Random;

public class EffectAudio
{
	private Effect _effect;
	private EffectModel _effectModel;
	private EffectAudioData _effectAudioData;
	private float _finishGameTime;
	private bool _finish;
	private bool _sucessful;
	
	public EffectAudio(Effect effect) {
		_effect = effect;
		_effectModel = _effect.getModel();
	}
	
	public void playAudio(float time = 0f) {
		if(AudioManager.Instance.canPlaySound(getModel())) {
			_finish = false;
			
			EffectAudioData effectAudioData = new EffectAudioData();
			
			AudioPlayer soundPlayer = AudioManager.Instance.getAudioPlayer();
			
			effectAudioData.mainAudio = createMainAudio(getModel());
			effectAudioData.mainSoundPlayer = soundPlayer;
			
			if(!String.IsNullOrEmpty(getModel().LowEndSound)) {
				soundPlayer = AudioManager.Instance.getAudioPlayer();
				effectAudioData.lowAudio = createLowAudio(getModel());
				effectAudioData.lowSoundPlayer = soundPlayer;	
			}
			
			_effectAudioData = effectAudioData;
			AudioManager.Instance.playSound(this, time);
			_sucessful = true;
		} else {
			_sucessful = false;
			_finish = true;
		}
		
		// A positive time sets a real-time deadline; for example, time 2 at 10 s since startup
		// gives 12 s. Otherwise the deadline is float.MaxValue, so only the players finishing can
		// end the sound.
		if(time > 0) {
			_finishGameTime = Time.realtimeSinceStartup + time;
		} else {
			_finishGameTime = float.MaxValue;
		}
	}
	
	private Audio createMainAudio(EffectModel effectData) {
		// Model values are percentages scaled by 1/100 (80 → 0.8). While the summed volume is
		// below the maximum the normal Volume is used, otherwise LowEndVolume, and the pitch is
		// picked 50/50 between Pitch and LowEndPitch.
		return new Audio(effectData.Sound, AudioManager.Instance.getSumVolume() < AudioManager.Instance.getMaxVolume() ? effectData.Volume/100f : effectData.LowEndVolume/100f, (Random.value > 0.5f) ? effectData.Pitch/100f : effectData.LowEndPitch/100f, effectData.Looping);
	}
	
	private Audio createLowAudio(EffectModel effectData) {
		return new Audio(effectData.LowEndSound, effectData.LowEndVolume/100f, effectData.LowEndPitch/100f, effectData.Looping);
	}
	
	public void finish(bool checkIfFinish = true) {
		// Makes repeated calls do nothing, so the players go back to the pool only once.
		if(_finish) {
			return;
		}
		// Any exception while freeing is swallowed, so _finish is still set and the Effect is
		// still told.
		try {
			if(getData().mainSoundPlayer != null) {
				PoolSystem.audioSourcePrefabPool.free(getData().mainSoundPlayer.gameObject);
			}
			if(getData().lowSoundPlayer != null) {
				PoolSystem.audioSourcePrefabPool.free(getData().lowSoundPlayer.gameObject);
			}
		}
		catch {
			
		}
		_finish = true;
		if(checkIfFinish) {
			_effect.checkIfFinish();
		}
	}
	
	public bool checkIfFinish() {
		bool result = getData().isFinish() || _finishGameTime < Time.realtimeSinceStartup;
		if(result) {
			finish();
		}
		
		return result;
	}

	public bool isFinish() {
		return _finish;
	}
	
	public bool isSuccesful() {
		return _sucessful;
	}
	
	public EffectModel getModel() {
		return _effectModel;
	}
	
	public EffectAudioData getData() {
		return _effectAudioData;
	}

	public void setEffect(Effect effect) {
		_effect = effect;
	}
	
	public void setVolume(float volume) {
		getData().mainSoundPlayer.getAudioSource().volume = volume;
		
		if(getData().lowSoundPlayer != null) {
			getData().lowSoundPlayer.getAudioSource().volume = volume;
		}
	}
}
