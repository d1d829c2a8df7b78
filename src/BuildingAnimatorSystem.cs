/*
 * An animator for buildings: each animation name maps to a one-element SpriteAnimation array, and
 * playback always uses orientation N.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using Cocos2D;
using System;

public class BuildingAnimatorSystem : AnimatorSystem {

	public BuildingAnimatorSystem(Transform spriteTransform) : base(spriteTransform){ }

	/// <summary>
	/// Loading under an existing animStr replaces its entry, so reloads do not add duplicates. The
	/// method always returns true.
	/// </summary>
	public bool loadAnimation(string buildingName_anim, string animStr, SpriteInfo spriteInfo, bool looping, float speed=1, short fps = 60, short actionFrame = -1){

		SpriteAnimation anim = createSpriteAnimation(buildingName_anim, spriteInfo, looping, speed, fps, actionFrame);
		SpriteAnimation[] animsTmp = new SpriteAnimation[]{anim};

		if(animations.ContainsKey(animStr)){
			animations[animStr] = animsTmp;
		}else{
			animations.Add(animStr, animsTmp);
		}

		return true;
	}

	public void setAnim(string animName, int animationMode=0) {
		setAnim(animName, Utils.Orientation.Or_N, animationMode); //no orienable buildings
	}

	public void setActionFrames(string animStr, int frame, IList<System.Action> actions)
	{
		// Only the first animation of the entry is touched, and animStr must already be loaded
		// with frame inside its key frames.
		animations [animStr] [0].keyFrames [frame].events = actions;
	}

}
