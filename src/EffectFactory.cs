/*
 * Assembles an Effect from up to three parts, image, audio and particle, chosen by the effect's
 * model data. A name is resolved to a model first. Names without a model are accepted only if they
 * are on the built-in debug list, and those get an image only. Images are built by
 * EffectImageFactory, while the audio and particle parts are constructed directly around the
 * effect.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class EffectFactory  {

	private EffectManager _effectManager;
    private EffectImageFactory _effectImageFactory;

    /// <summary>
    /// Overwritten on every createEffect call; it holds the effect currently being built.
    /// </summary>
    private Effect _currentEffect;

    public EffectFactory(BattleMap world, EffectManager effectManager) {
        _effectManager = effectManager;
        _effectImageFactory = new EffectImageFactory(world);
    }

    public Effect createEffect(string effectName, float secondsAlive = 0, float posX = 0, float posY = 0, float debugDamageRad = 0, float angleD = 0, object objectModel = null) {
        
        if (string.IsNullOrEmpty(effectName)) {
            return null;
        }
        
        var currentModel = getEffectModel(effectName);
        
        // Empty names and unknown non-debug names yield null rather than an empty effect.
        if (currentModel==null && ! isDebugEffect(effectName)) {
            return null;
        }
        
        _currentEffect = new Effect(_effectManager, currentModel);

        if (hasImage(effectName, currentModel)) {
            _currentEffect.setEffectImage(createEffectImage(effectName, currentModel, posX, posY, debugDamageRad, secondsAlive, angleD, _currentEffect, objectModel));
        }
        // A debug effect with no model stops here, because the audio and particle checks read
        // fields of the model.
        if (currentModel == null) {
            return _currentEffect;
        }

        if (hasAudio(effectName, currentModel)) {
            _currentEffect.setEffectAudio(createEffectAudio(effectName, _currentEffect));
        }
        if (hasParticle(effectName, currentModel)) {
            _currentEffect.setEffectParticle(createEffectParticle(effectName, _currentEffect));
        }

        return _currentEffect;
    }

    private bool hasImage(string effectName, EffectModel model) {
        // Debug names always get an image, so hasImage never reads a null model for them.
        if(isDebugEffect(effectName))
            return true;
        return !string.IsNullOrEmpty(model.SpriteSheet);
    }

    private bool hasAudio(string effectName, EffectModel model) {
        return !string.IsNullOrEmpty(model.Sound);
    }

    private bool hasParticle(string effectName, EffectModel model) {
        return !string.IsNullOrEmpty(model.ParticleEmitter);
    }

    /// <summary>
    /// Several models may share a name, and one is picked at random on each call. Three matches
    /// give an index from 0 to 2, because the upper bound of the integer Random.Range is exclusive.
    /// </summary>
    private EffectModel getEffectModel(string effectName) {
        int oModel = 0;
        List<EffectModel> listOfModels = EffectModel.FindAllByProperty("Name", effectName);
        if (listOfModels == null || listOfModels.Count <= 0)
        {
            return null;
        }
        oModel =  UnityEngine.Random.Range(0, listOfModels.Count);
        return listOfModels[oModel];
    }

    private EffectImage createEffectImage(string effectName, EffectModel model, float posX, float posY , float debugDamageRad, float secondsAlive, float angleD, Effect effect, object objModel) {
        return _effectImageFactory.createEffect(effectName, posX, posY, debugDamageRad, secondsAlive,  angleD, effect, objModel);
    }

    private EffectAudio createEffectAudio(string effectName, Effect effect) {
        return new EffectAudio(effect);
    }

    private EffectParticle createEffectParticle(string effectName, Effect effect) {
        return new EffectParticle(effect);
    }

    /// <summary>
    /// Matches exactly and case-sensitively against a fixed list of names.
    /// </summary>
    public static bool isDebugEffect(string effectName) {
         return effectName == "Freeze predeploy" || effectName == "Cone Tower Hit"
                || effectName == "Pump Tower Hit" || effectName == "Ice tower attack"
                || effectName == "AOE Projectile" || effectName == "Heal predeployRed"
                || effectName == "ray" || effectName == "Dogs Cast" || effectName == "Heal predeploy"
                || effectName == "Resurrection Cast" || effectName == "Attack Building Cast"
                || effectName == "Smoke predeploy" || effectName == "Die for Mana Cast";
    }
}
