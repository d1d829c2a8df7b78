/*
 * Keeps one shared list of running effects, builds them through a factory, and removes them either
 * at once or after an audio fade. addEffectAndPlay creates an effect, starts it and records it.
 * removeEffect, removeEffectByName and clearEffects finish entries and drop them from that list. A
 * positive fade passes the effect's sound players to fade-out actions and registers a timed
 * EffectFadeOutComplete, which goes back through the shared instance to remove the effect with no
 * fade. dispose empties the list and drops the shared instance, so the next access to Instance
 * builds a new manager.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Cocos2D;

[System.Serializable]
public class EffectManager
{
    /// <summary>
    /// Created lazily by Instance and set back to null by dispose.
    /// </summary>
    private static EffectManager instance;

    EffectFactory _effectFactory;
    AudioManager _audioMan;
    List<Effect> _listEffects;

    private EffectManager()
    {
        // The factory receives this manager and whatever battle map is current when the manager is
        // built, so a manager rebuilt after dispose uses the map current at that time.
        _effectFactory = new EffectFactory(BattleMap.Instance, this);

        _listEffects = new List<Effect>();
        _audioMan = AudioManager.Instance;
    }
    
    public static EffectManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new EffectManager();
            }

            return instance;
        }
    }

    /// <summary>
    /// Zero defaults pass straight to the factory, and duration is also the play length given to
    /// playEffects.
    /// </summary>
    public Effect addEffectAndPlay(string effectName, float duration = 00f, float posX = .0f, float posY = .0f, float debugDamageRad = .0f, float angle = .0f, System.Object objModel = null)
    {
        if (string.IsNullOrEmpty(effectName))
        {
            return null;
        }
        Effect obj = _effectFactory.createEffect(effectName, duration, posX, posY, debugDamageRad, angle, objModel);
        if (obj != null)
            obj.playEffects(.0f, .0f, duration);

        _listEffects.Add(obj);
        return obj;
    }

    public void removeEffect(Effect effect, float timeFade = 0f)
    {        
        // A call for an effect already marked as being removed returns without doing anything.
        if (effect == null || effect.isBeingRemoved())
        {
            return;
        }
        
        // A non-positive fade removes the effect at once. A positive fade fades the audio first
        // when the effect has audio; an effect without audio is removed at once.
        if(timeFade <= 0f)
        {
            // Matching uses Effect.Equals, so an effect that is not in the list is left untouched.
            Effect foundEffect = _listEffects.Find(effect.Equals);
            if(foundEffect != null)
            {
                if (!foundEffect.isFinish())
                {
                    foundEffect.finish();
                }

                foundEffect.destroy();
                _listEffects.Remove(foundEffect);

            }
        }
        else
        {
            if (effect.hasAudio())
            {
                removeEffectAudio(effect, timeFade);
            }
            else
            {
                removeEffect(effect);
            }
        }
        
    }
   
    private void removeEffectAudio(Effect effect, float timeFade = 0F)
    {
        try
        {
            if (effect == null || effect.getEffectAudio() == null || effect.getEffectAudio().getData() == null)
            {
                return;
            }
            AudioPlayer player = effect.getEffectAudio().getData().mainSoundPlayer;
            // The fade starts from the lower of the category volume and the player's current
            // source volume. For example, an SFX volume of 0.8 and a source at 0.5 give a fade
            // from 0.5 to 0 over timeFade.
            float volume = _audioMan.soundIsMusic(effect.getModel().Name) == true ? _audioMan.getVolumeMusic() : _audioMan.getVolumeSFX();
            volume = Math.Min(effect.getEffectAudio().getData().mainSoundPlayer.getAudioSource().volume, volume);
            CCActionFadeOutAudio fadeOutAct = new CCActionFadeOutAudio(timeFade, volume, 0);
            CCActionManager.Instance.AddAction(fadeOutAct, player);

            player = effect.getEffectAudio().getData().lowSoundPlayer;
            if(player != null)
            {
                // The low player's starting volume is also capped by the value already chosen for
                // the main player.
                volume = Math.Min(effect.getEffectAudio().getData().lowSoundPlayer.getAudioSource().volume, volume);
                fadeOutAct = new CCActionFadeOutAudio(timeFade, volume, 0);
                CCActionManager.Instance.AddAction(fadeOutAct, player);
            }

            // Once timeFade has passed, the callback removes the effect with no fade, and until
            // then the effect stays in the list.
            GlobalTimePlanner.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), timeFade, new EffectFadeOutComplete(effect), timeFade);
        }
        catch (Exception e)
        {
            Debug.LogError("FIxme: " + e);
        }
    }

    public void getEffectByName(string effect)
    {
        for(int i = _listEffects.Count - 1 ; i >= 0 ; i--)
        {
            if(_listEffects[i] == null)
            {
                continue;
            }
        }
    }

    public void removeEffectByName(string effect, float timeFade = 0F)
    {
        List<Effect> removeEffects = new List<Effect>();
        // Walking backwards lets removeEffect drop the current entry during the scan without
        // skipping the entries still to be checked.
        for (int i = _listEffects.Count - 1; i >= 0; i--)
        {
            if (_listEffects[i] == null)
            {
                continue;
            }
            if (_listEffects[i].getModel() != null && (_listEffects[i].getModel().Name).CompareTo(effect) == 0)
            {                
                if(timeFade <= 0)
                {
                    removeEffects.Add(_listEffects[i]);
                }
                else
                {
                    removeEffect(_listEffects[i], timeFade);
                }
                
            }
        }

        // Effects matched with no fade are finished and taken out of the list only after the scan.
        // Unlike removeEffect, this path does not call destroy.
        for (int i = removeEffects.Count - 1; i >= 0; i--)
        {
            removeEffects[i].finish();
            _listEffects.Remove(removeEffects[i]);
        }
    }

    public void clearEffects()
    {
        // Finishes and destroys each non-null effect, then empties the list. A finished effect may
        // remove itself from the list, so it is held before finish.
        for (int i = _listEffects.Count - 1; i >= 0; i--)
        {
            Effect effect = _listEffects[i];
            if (effect != null)
            {
                effect.finish();
                effect.destroy();
                continue;
            }
        }
        _listEffects.Clear();
    }

    public void dispose()
    {
        clearEffects();
        // Without this reset, Instance would keep returning the emptied manager.
        instance = null;
    }

    class EffectFadeOutComplete : TimePlanner.ITimePlannerComplete
    {
        Effect _effect;
        public EffectFadeOutComplete(Effect effect)
        {
            _effect = effect;
        }

        /// <summary>
        /// Runs when the registered timer completes and removes the effect through whatever shared
        /// instance exists at that moment.
        /// </summary>
        public void onTimeComplete()
        {
            if(_effect != null)
            {
                EffectManager.Instance.removeEffect(_effect);
            }
        }
    }
}
