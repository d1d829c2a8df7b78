/*
 * A building's beam weapon: each shot hits the current target while a BeamSfx and an attack effect
 * are shown. Per-hit damage rises after 3 and 9 hits in a row and is scaled by a multiplier. The
 * counter starts at int.MaxValue, so int.MaxValue minus numShootsLeft counts the hits so far, and
 * the first hit shows the beam and starts the sound. setPhase sets the sound's pitch and volume.
 * stop hides the beam and removes the effect; dispose also destroys the beam.
 */
using EvtaDor.Sfx;
using UnityEngine;


public class WeaponBeam : Weapon
{
	private BeamSfx beam;
	private BattleMapGameEntity curTarget;
	/// <summary>
	/// Scales each hit's damage, and stays 0 until setDmgMultiplier is called.
	/// </summary>
	private int dgmMult;

	private int phase;

	private Effect _effect;

	public WeaponBeam(Building owner, int damage,float rateOfFire) 
		: base(340009, int.MaxValue,int.MaxValue ,owner, damage,0,0,false,rateOfFire)
	{
		Vector2 pos =  owner.getCenter();
		// The beam starts 0.9 units above the building's center.
		pos.y += 0.9f;
		beam = BeamSfx.create(pos);
		stop();
	}

	public override void shootAt(Vector2 pos)
	{

		if (isReadyForNextShot() && numShootsLeft > 0)
		{
			// Computed before the decrement, so it is 0 on the first hit.
			int consecHits = int.MaxValue - numShootsLeft;
			// Damage uses the count of earlier hits; for example, the fourth hit sees 3 and gets
			// DamageAfter3Hits times dgmMult.
			int damageThisHit = getDamagPerHits() * dgmMult;
			
			numShootsLeft --;
			UpdateTimeWeaponIsNextAvailable();

			// The target's ID is read for the damage message below, so a target must be present.
			BattleMapGameEntity target = buildingOwner.getTargetSys().getTarget();

			
			beam.setTarget(target);
			
			if (consecHits==0)
			{
				beam.setVisible(true);
				beam.play();
				_effect = EffectManager.Instance.addEffectAndPlay(buildingOwner.buildingModel.AttackEffect);

				setPitchAndvolume(phase);
			}
			
			SingletonMono<MessageDispatcher>.Instance.DispatchMsg(0.0, buildingOwner.getID(), target.getID(), MessageType.Msg_TakeHitPoints, damageThisHit, true, true);
		}
		
	}

	private void setPitchAndvolume (int phase)
	{
		if(beam.isRunning() && _effect != null){
			float pitch = 0;
			float volume = 0;
			
			// Phases outside 1 to 4 leave pitch and volume at 0.
			switch(phase){
			case 1:
				pitch = 1f;
				volume = 50f;
				break;
			case 2:
				pitch = 1.5f;
				volume = 70f;
				break;
			case 3:
				pitch = 2f;
				volume = 60f;
				break;
			case 4:
				pitch = 2.5f;
				volume = 55f;
				break;
			}
			
			// Each link in the audio chain may be missing, and any null leaves the sound
			// unchanged.
			EffectAudio effAudio = _effect.getEffectAudio();
			
			if(effAudio != null){
				EffectAudioData data = effAudio.getData();
				
				if(data != null){
					AudioPlayer player = data.mainSoundPlayer;
					
					if(player != null){
						AudioSource source = player.getAudioSource();
						
						if(source != null){
							source.pitch = pitch;
							source.volume = volume;
						}
					}
				}
			}
		}
	}
	
	public int getDamagPerHits(){
		int consecHits = int.MaxValue - numShootsLeft;
		if(consecHits >= 9){
			return buildingOwner.buildingModel.DamageAfter9Hits;
		}
		else if(consecHits >= 3){
			return buildingOwner.buildingModel.DamageAfter3Hits;
		}
		else
		{
			return buildingOwner.buildingModel.Damage;
		}
	}

	public void stop()
	{
		beam.stop();
		beam.setVisible(false);

		if(_effect != null){
			EffectManager.Instance.removeEffect(_effect);
			_effect = null;
		}
	}

	public override void dispose ()
	{
		base.dispose();
		beam.destroy();
		EffectManager.Instance.removeEffect(_effect);
		_effect = null;
	}


	public void setDmgMultiplier(int mult)
	{
		dgmMult = mult;
	}

	public void setPhase(int phase)
	{
		this.phase = phase;
		setPitchAndvolume(phase);
	}

	public void setBeamColor(Color c)
	{
		beam.setColor(c);
	}
	
	public Effect getEffect(){
		return _effect;
	}
}
