/*
 * Particle part of an Effect that plays nothing: playParticle is empty and isFinish is always
 * true, so it never delays completion. finish only notifies the Effect when asked.
 */
using System.Runtime.CompilerServices;

public class EffectParticle
{
	private Effect _effect;
	
	public EffectParticle (Effect effect)
	{
		_effect = effect;
	}
	
	public void playParticle(float time = 0f) {
		
	}
	
	public void finish(bool checkIfFinish = true) {
		
		
		if(checkIfFinish) {
			_effect.checkIfFinish();
		}
	}

	internal bool isFinish() {
		return true;
	}
}
