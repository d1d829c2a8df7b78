/*
 * Groups the optional audio, particle and image parts of one played effect and tracks when all of
 * them are done. Parts are attached through the setters and started by playEffects, and each part
 * calls back into checkIfFinish when it ends. Once every attached part reports finished, the
 * effect asks its EffectManager to remove it with no delay and flags itself as being removed.
 * finish forces that path by finishing each part.
 */
using System.Runtime.CompilerServices;
using Cocos2D;
using UnityEngine;

public class Effect
{
	public EffectModel _effectModel;
	private EffectAudio _audio;
	private EffectParticle _particle;
	private EffectImage _image;
	private EffectManager _effectManager;
	private bool _isFinish;
	private bool _beingRemoved;
	
	public Effect(EffectManager effectManager, EffectModel effectModel) {
		_effectModel = effectModel;
		_effectManager = effectManager;
	}
	
	/// <summary>
	/// Each duration goes only to its own part, and parts that were never set are skipped.
	/// </summary>
	public void playEffects(float durationAudio = 0f, float durationParticle = 0f, float durationImage = 0f) {
		if(_audio != null) {
			playAudio(durationAudio);
		}
		
		if(_particle != null) {
			playParticle(durationParticle);
		}
		
		if(_image != null) {
			playImage(durationImage);
		}
	}
	
	public void playAudio(float durationAudio = 0f) {
		if(_audio != null) {
			_audio.playAudio(durationAudio);
		}
	}

	public void playParticle(float durationParticle = 0f) {
		if( _particle != null) {
			 _particle.playParticle(durationParticle);
		}
	}

	public void playImage(float durationImage = 0f) {
		if(_image != null) {
			_image.playImage(durationImage);
		}
	}
	
	public void checkIfFinish() {
		// Starts as true and ANDs in each present part, so a missing part never holds the effect
		// back. With audio done but the image still running the result is false, and with no parts
		// at all it is true at once.
		bool isFinish = true;
		
		if(_audio != null) {
			isFinish &= _audio.isFinish();
		}
		
		if(_image != null) {
			isFinish &= _image.isFinish();
		}
		
		if(_particle != null) {
			isFinish &= _particle.isFinish();
		}
		
		_isFinish = isFinish;
		
		if(isFinish) {
			removeEffect();
		}
	}
	
	public void removeEffect() {
		_effectManager.removeEffect(this, 0f);
		_beingRemoved = true;
	}
	
	public void destroy() {
		if(_image) {
			_image.destroy();
		}
		
		// Clears any Cocos2D actions still running on the main audio player so they stop acting on
		// it.
		if(_audio != null && _audio.getData() != null && CCActionManager.Instance.NumberOfRunningActionsInTarget(_audio.getData().mainSoundPlayer) > 0) {
			CCActionManager.Instance.RemoveAllActionsFromTarget(_audio.getData().mainSoundPlayer);
		}
	}

	public void finish(bool checkIfFinish = true) {
		// Skipped once checkIfFinish has recorded completion; otherwise each part's finish may
		// itself call back into checkIfFinish when checkIfFinish is true.
		if(!_isFinish) {
			if(_audio != null) {
				_audio.finish(checkIfFinish);
			}
			
			if(_image != null) {
				_image.finish(checkIfFinish);
			}
			
			if(_particle != null) {
				_particle.finish(checkIfFinish);
			}
		}
	}

	public void setEffectAudio(EffectAudio audio) {
		_audio = audio;
	}
	
	public EffectAudio getEffectAudio() {
		return _audio;
	}

	public void setEffectParticle(EffectParticle particle) {
		_particle = particle;
	}
	
	public EffectParticle getEffectParticle() {
		return _particle;
	}

	public void setEffectImage(EffectImage image) {
		_image = image;
	}
	
	public EffectImage getEffectImage() {
		return _image;
	}

	public EffectModel getModel() {
		return _effectModel;
	}
	
	public bool isFinish() {
		return _isFinish;
	}
	
	public bool hasAudio() {
		return _audio != null;
	}
	
	public bool hasImage() {
		return _image != null;
	}
	
	public bool hasParticle() {
		return _particle != null;
	}
	
	public bool isBeingRemoved() {
		return _beingRemoved;
	}
	
	public void setBeingRemoved(bool p) {
		_beingRemoved = p;
	}
}
