/*
 * Pairs a main and an optional low-end audio player with their Audio settings. isFinish is true
 * only when every player that is set has finished, and also true when none is set; finish forwards
 * to each player that is set.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

public class EffectAudioData
{
	public AudioPlayer mainSoundPlayer;
	public Audio mainAudio;
	public AudioPlayer lowSoundPlayer;
	public Audio lowAudio;
	
	public EffectAudioData() { }
	
	public bool isFinish() {
		bool isFinish = true;
		
		if(mainSoundPlayer != null) {
			isFinish &= mainSoundPlayer.isFinish();
		}
		
		if(lowSoundPlayer != null) {
			isFinish &= lowSoundPlayer.isFinish();
		}
		
		return isFinish;
	}
	
	public void finish() {
		if(mainSoundPlayer != null) {
			mainSoundPlayer.finish();
		}
		
		if(lowSoundPlayer != null) {
			lowSoundPlayer.finish();
		}
	}
}
