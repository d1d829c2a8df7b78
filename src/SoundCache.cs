/*
 * Keeps one lazily created, shared map from names to audio clips, filled by loading resources by
 * path or from already loaded objects keyed by name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SoundCache {
	static SoundCache instance;
	Dictionary<string, AudioClip> cache = new Dictionary<string, AudioClip>();
	SoundCache(){
	}


	public static SoundCache Instance{
		get{
			if (instance == null) {
				instance = new SoundCache ();
			}
			return instance;
		}
	}

	public void addAudioClipWithFile(string fileName){
		// A name already present is never reloaded, even if its stored clip is null.
		if (!cache.ContainsKey (fileName)) {
			AudioClip audio = Resources.Load <AudioClip>(fileName);
			cache.Add (fileName, audio);
		}
	}

	public void loadAudioClips(UnityEngine.Object [] audioFiles){

		for (int i = 0; i < audioFiles.Length; i++) {
			// Overwrites any entry with the same name; the cast throws for non-clip objects.
			cache [audioFiles [i].name] = (AudioClip)audioFiles[i];
		}
	}

	public AudioClip audioClipByFileName(string fileName){
		AudioClip clip = null;
		cache.TryGetValue (fileName, out clip);
		return clip;
	}
}
