/*
 * Builds the visual part of an effect. Names that match one of the fixed branches get an instance
 * of the EffectImage prefab initialised with no model: most attach a coloured attack-range circle,
 * and "ray" attaches a sprite. An empty name gets a plain blinking circle. Any other name becomes
 * a component class name that is added to a new GameObject by reflection and initialised with its
 * EffectModel and owning Effect. Several branches end with a blink or fade action on the circle's
 * max-range sprite.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class EffectImageFactory {

    private BattleMap world;

    private GameObject effectPrefabRef;
	private IDictionary<string,GameObject> particleEmittersRef;

	public EffectImageFactory(BattleMap world) {
		this.world = world;
        // The prefab is loaded once here and instantiated for every circle-based and ray effect.
        effectPrefabRef = Resources.Load<GameObject>("items/effects/EffectImage");
	}

	public EffectImage createEffect(string effectName, float posX = 0, float posY = 0, float radius = 0, float duration = 0,  float angleD = 0, Effect effect = null, object objModel = null) {
        
		EffectImage g = null;
		Vector2 pos = new Vector2(posX,posY);

        // An empty name gives a default circle, with no colour set, that blinks out at the end of
        // its duration.
        if (string.IsNullOrEmpty(effectName))
        {
            GameObject effectGo = UnityEngine.Object.Instantiate(effectPrefabRef);

            RangeController rc = ComplementFactory.createRange();
            rc.transform.SetParent(effectGo.transform);
            // The float radius is truncated to whole units, so 2.9 gives 2. The block size is 2x2
            // here and 1x1 in most other branches.
            rc.init(2, 2, (int)radius, 0);
            rc.show(true);
            g = effectGo.GetComponent<EffectImage>();

            g.init (world, null, pos, duration);
            addBlinking(duration, rc.getMaxSpriteRenderer());
        }
		else if (effectName.Equals ("AOE Projectile")) {
			// A red translucent circle that stays for the whole duration without blinking.
			GameObject effectGo = UnityEngine.Object.Instantiate (effectPrefabRef);

			RangeController rc = ComplementFactory.createRange();
			rc.transform.SetParent(effectGo.transform);
			rc.init(2, 2, (int)radius, 0);
			rc.show(true);
			rc.setColor(new Color(1, 0, 0, 0.2f));

			g = effectGo.GetComponent<EffectImage> ();

			g.init (world, null, pos, duration);
		}
		else if (effectName.Equals ("Pump Tower Hit") || effectName.Equals ("Ice tower attack")) {
			GameObject effectGo = UnityEngine.Object.Instantiate (effectPrefabRef);

			RangeController rc = ComplementFactory.createRange();
			rc.transform.SetParent(effectGo.transform);
			rc.init(2, 2, (int)radius, 0);
			// Also draws a short magenta debug line from the hit position, lasting 5 seconds.
			DebugUtils.drawLine (pos, pos + new Vector2(0.5f, 0.5f), Color.magenta, 5f);
			rc.show(true);
			rc.setColor(new Color(1, 0, 0, 0.2f));

			g = effectGo.GetComponent<EffectImage> ();

			g.init (world, null, pos, duration);
		}
        else if (effectName.Equals ("Heal predeploy")){
            // Circles that call addBlinking start blinking three seconds before their duration
            // ends.
            GameObject effectGo = UnityEngine.Object.Instantiate (effectPrefabRef);

            RangeController rc = ComplementFactory.createRange();
            rc.transform.SetParent(effectGo.transform);
            rc.init(1, 1, (int)radius, 0);
            rc.show(true);
            rc.setColor(new Color(0, 1, 0, 0.5f));
            g = effectGo.GetComponent<EffectImage>();
            g.init (world, null, pos, duration);
            addBlinking(duration, rc.getMaxSpriteRenderer());
        }
        else if(effectName.Equals("Smoke predeploy"))
        {
            GameObject effectGo = UnityEngine.Object.Instantiate (effectPrefabRef);
            RangeController rc = ComplementFactory.createRange();
            rc.transform.SetParent(effectGo.transform);
            rc.init(1, 1, (int)radius, 0);
            rc.show(true);
            rc.setColor(ColorExtensions.SmokeColorSpell);
            g = effectGo.GetComponent<EffectImage>();
            g.init (world, null, pos, duration);
            addBlinking(duration, rc.getMaxSpriteRenderer());
        }
        else if(effectName.Equals("Die for Mana Cast"))
        {
            GameObject effectGo = UnityEngine.Object.Instantiate (effectPrefabRef);
            RangeController rc = ComplementFactory.createRange();
            rc.transform.SetParent(effectGo.transform);
            rc.init(1, 1, (int)radius, 0);
            rc.show(true);
            rc.setColor(ColorExtensions.DieForManaSpell);
            g = effectGo.GetComponent<EffectImage>();
            g.init (world, null, pos, duration);
            addBlinking(duration, rc.getMaxSpriteRenderer());
        }
		else if (effectName.Equals ("Heal predeployRed")){
			GameObject effectGo = UnityEngine.Object.Instantiate (effectPrefabRef);

			RangeController rc = ComplementFactory.createRange();
			rc.transform.SetParent(effectGo.transform);
			rc.init(1, 1, (int)radius, 0);
			rc.show(true);
			rc.setColor(new Color(1, 0, 0, 0.5f));
			g = effectGo.GetComponent<EffectImage>();
			g.init (world, null, pos, duration);
		}

		else if (effectName.Equals ("Freeze predeploy")){
			GameObject effectGo = UnityEngine.Object.Instantiate (effectPrefabRef);

			RangeController rc = ComplementFactory.createRange();
			rc.transform.SetParent(effectGo.transform);
			rc.init(1, 1, (int)radius, 0);
			rc.show(true);
			rc.setColor(0, 1, 1, 0.2f);
			g = effectGo.GetComponent<EffectImage>();
			g.init (world, null, pos, duration);
		} else if (effectName.Equals ("ray")) {
			GameObject effectGo = UnityEngine.Object.Instantiate (effectPrefabRef);

			SpriteRenderer spriteRenderer = effectGo.AddComponent<SpriteRenderer>();
			spriteRenderer.sprite = SpriteCache<GarnoVikSpriteCache>.Instance.spriteFrameByName("ray", "textures/upc");

			Transform parentduplicate = effectGo.transform;
			parentduplicate.SetParent (effectGo.transform);

			g = effectGo.GetComponent<EffectImage>();
			g.init (world, null, pos, duration);
		} else if(effectName.Equals ("Resurrection Cast")){
            GameObject effectGo = UnityEngine.Object.Instantiate (effectPrefabRef);
            RangeController rc = ComplementFactory.createRange();
            rc.transform.SetParent(effectGo.transform);
            rc.init(1, 1, (int)radius, 0);
            rc.show(true);
            rc.setColor(Color.yellow);
            g = effectGo.GetComponent<EffectImage>();
            g.init(world, null, pos, duration);

            Cocos2D.CCFadeTo f = new Cocos2D.CCFadeTo(1.0f, 0f);
            SingletonMono<Cocos2D.CCActionManager>.Instance.AddAction(f, rc.getMaxSpriteRenderer());
        }else if (effectName.Equals ("Attack Building Cast") )
		{
            // objModel must be a SpellModel here. Both the image lifetime and the blink timing use
            // StartDelay + DurationActive and ignore duration: 2 + 6 gives 8 seconds, with
            // blinking from 5 to 8.
            SpellModel model = (SpellModel) objModel;
            GameObject effectGo = UnityEngine.Object.Instantiate (effectPrefabRef);
			RangeController rc = ComplementFactory.createRange();
			rc.transform.SetParent(effectGo.transform);
			rc.init(1, 1, (int)radius, 0);
			rc.show(true);
            rc.setColor(new Color(0.7f, 0.5f, 0.8f, 0.3f));
			g = effectGo.GetComponent<EffectImage>();
            g.init(world, null, pos, model.StartDelay + model.DurationActive);
            addBlinking(model.StartDelay + model.DurationActive, rc.getMaxSpriteRenderer());
		} else if (effectName.Equals ("UndetectableBuilding Cast") ) {
			GameObject effectGo = UnityEngine.Object.Instantiate (effectPrefabRef);
			RangeController rc = ComplementFactory.createRange();
			rc.transform.SetParent(effectGo.transform);
			rc.init(1, 1, (int)radius, 0);
			rc.show(true);
            rc.setColor(new Color(0.7f, 0.5f, 0.8f, 0.3f));
			g = effectGo.GetComponent<EffectImage>();
			g.init(world, null, pos, duration);
            SpellModel model = (SpellModel) objModel;
            addBlinking(model.StartDelay + model.DurationActive, rc.getMaxSpriteRenderer());
		}else if (effectName.Equals("Dogs Cast")){
            GameObject effectGo = UnityEngine.Object.Instantiate (effectPrefabRef);
            RangeController rc = ComplementFactory.createRange();
            rc.transform.SetParent(effectGo.transform);
            rc.init(1, 1, (int)radius, 0);
            rc.show(true);
            rc.setColor(Color.yellow);
            g = effectGo.GetComponent<EffectImage>();
            g.init(world, null, pos, duration);

            Cocos2D.CCFadeTo f = new Cocos2D.CCFadeTo(1.0f, 0f);
            SingletonMono<Cocos2D.CCActionManager>.Instance.AddAction(f, rc.getMaxSpriteRenderer());
        }
		else {
			// Fallback for model-backed effects: spaces are stripped and the name is prefixed, so
			// "Fire Ball" looks for a component class named EffectImageFireBall. Type.GetType with
			// a bare name only finds types in the calling assembly or mscorlib.
			string classname = "EffectImage" + effectName.Replace(" ", string.Empty);

            var effectModel = EffectModel.FindByName(effectName);
            GameObject target = new GameObject (classname);

			Type type = Type.GetType (classname);
			g = target.AddComponent (type) as EffectImage;
			g.init (world, effectModel, pos, duration, effect);
		}

        return g;
    }


    /// <summary>
    /// Waits totalDuration minus 3 seconds, then blinks 10 times over the last 3 seconds, so
    /// blinking ends when the effect does; with an 8-second duration it waits 5.
    /// </summary>
    private void addBlinking(float totalDuration, SpriteRenderer spR){
        const uint TIMES = 10u;
        const float BLINK_DURATION = 3f;
        Cocos2D.CCAlphaBlink blinkAction = new Cocos2D.CCAlphaBlink(BLINK_DURATION, TIMES);
        Cocos2D.CCFiniteTimeAction delayTime = new Cocos2D.CCDelayTime(totalDuration - BLINK_DURATION);
        Cocos2D.CCSequence seq = new Cocos2D.CCSequence(delayTime, blinkAction);
        SingletonMono<Cocos2D.CCActionManager>.Instance.AddAction(seq, spR);
    }
}
