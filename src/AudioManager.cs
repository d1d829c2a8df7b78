/*
 * Decides whether effect sounds may start, plays them, and tracks every started effect under its
 * model name until it finishes. A caller first asks canPlaySound, which applies a short per-name
 * delay, a per-category cap and a per-name instance cap, and on success reserves a category slot
 * and starts the delay; playSound then starts the effect's audio players and records it. A
 * repeating poll set up in Start counts delays down, drops finished effects, frees their category
 * slots and updates a running volume sum. Music and SFX volumes are loaded from SaveSys and
 * written back whenever they change. Start must run before any other member, because it creates
 * the collections they use.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using GarnoVik.Loading;

public class AudioManager : SingletonMono<AudioManager>
{
    /// <summary>
    /// Bounded counter of active sounds in one category; current stays within 0..max. With max 2,
    /// two add calls make it full, and a third add leaves it at 2.
    /// </summary>
    public class CategoriesSound
    {
        public int max;
        public int current;

        public CategoriesSound(int maxSounds)
        {
            current = 0;
            max = maxSounds;
        }

        public bool isFull()
        {
            // With max 0 this is already true at current 0, so such a category blocks every sound.
            return current == max;
        }

        public void add()
        {
            current = Mathf.Min(current + 1, max);
        }

        public void remove()
        {
            current = Mathf.Max(current - 1, 0);
        }

        public void reset()
        {
            current = 0;
        }
    }

    /// <summary>
    /// Remaining seconds before a sound name may pass canPlaySound again.
    /// </summary>
    public class AudioDelay
    {
        public string sound;
        public float delay;

        public AudioDelay(string newSound, float time)
        {
            sound = newSound;
            delay = time;
        }
    }

    public enum ESoundCategories
    {
        Melee = 0,
        Spawn,
        Range,
    }

    [Header("Sum volumes")]
    public float _sumVolume;
    /// <summary>
    /// Overwritten from globals in Start, so the inspector value does not last.
    /// </summary>
    public int _maxVolume;

    [Header("Others")]
    public AudioPlayer _audioPlayerPrefab;
    public Transform _audioSourcePoolContainer;

    /// <summary>
    /// Seconds between polls, and also the amount each delay is reduced by on every poll.
    /// </summary>
    public float _frequencyTime = 0.1f;
    public float _delayTime = 0.1f;

    /// <summary>
    /// Keyed by effect model name; a name is removed once its list is empty, so Count &gt; 0 means
    /// something is tracked.
    /// </summary>
    Dictionary<string, List<EffectAudio>> _audiosPlaying;
    List<AudioDelay> _audiosDelay;

    int _index;
    List<EffectAudio> _audioPlayerList;
    /// <summary>
    /// Finished effects are collected here and removed after enumeration, because changing the
    /// dictionary inside its foreach would throw.
    /// </summary>
    List<EffectAudio> _effectToDelete;

    bool _someAudioPlaying;
    float _volumeMusic;
    float _volumeSFX;

    Dictionary<string, CategoriesSound> _maxCategoriesSound;

    public void Start()
    {
        _audiosDelay = new List<AudioDelay>();
        _audiosPlaying = new Dictionary<string, List<EffectAudio>>();
        _effectToDelete = new List<EffectAudio>();

        PoolSystem.initAudioSourcePrefabPool(_audioPlayerPrefab.gameObject, _audioSourcePoolContainer);

        setSomeAudioPlaying(false);

        InvokeRepeating("updateAudios", _frequencyTime, _frequencyTime);

        initCategories();

        // This replaces any value set in the inspector.
        _maxVolume = GlobalsModel.FindByName("SOUND_MAX_VOLUME").NumberValue;
        _sumVolume = 0.0f;

        initAudioConfiguration();

	    SceneManager.Instance.OnBattleMapSceneStartLoading += onBattleMapStart;
    }

    void onBattleMapStart(IScene oldScene, IScene newScene)
    {
        // This unsubscribes first, so the saved volumes are reloaded only on the first battle map
        // load.
        SceneManager.Instance.OnBattleMapSceneStartLoading -= onBattleMapStart;
        initAudioConfiguration();
    }

    /// <summary>
    /// Rebuilds the table with fresh zero counters, keyed by the enum names that
    /// EffectModel.SoundCategory is matched against. The caps are read from globals.
    /// </summary>
    public void initCategories()
    {
        _maxCategoriesSound = new Dictionary<string, CategoriesSound>();
        string key = ESoundCategories.Melee.ToString();
        int val = GlobalsModel.FindByName("SOUND_CATEGORY_MELEE").NumberValue;
        _maxCategoriesSound.Add(key, new CategoriesSound(val));

        key = ESoundCategories.Range.ToString();
        val = GlobalsModel.FindByName("SOUND_CATEGORY_RANGE").NumberValue;
        _maxCategoriesSound.Add(key, new CategoriesSound(val));

        key = ESoundCategories.Spawn.ToString();
        val = GlobalsModel.FindByName("SOUND_CATEGORY_SPAWN").NumberValue;
        _maxCategoriesSound.Add(key, new CategoriesSound(val));
    }

    /// <summary>
    /// A blank saved value means full volume 1. If either value fails to parse, both volumes fall
    /// back to 1 and the raw saved strings are logged.
    /// </summary>
    public void initAudioConfiguration()
    {
        try
        {
            string s = Singleton<SaveSys>.Instance.getString("MusicVolume", "1");
            s = s.Trim();
            if (string.IsNullOrEmpty(s))
            {
                _volumeMusic = 1.0f;
            }
            else
            {
                _volumeMusic = float.Parse(s);
            }

            s = Singleton<SaveSys>.Instance.getString("SFXVolume", "1");
            s = s.Trim();
            if (string.IsNullOrEmpty(s))
            {
                _volumeSFX = 1.0f;
            }
            else
            {
                _volumeSFX = float.Parse(s);
            }
        }
        catch
        {
            _volumeMusic = _volumeSFX = 1.0f;
            Debug.LogError("SFX:" + Singleton<SaveSys>.Instance.getString("SFXVolume", "1") + " MUSIC:" + Singleton<SaveSys>.Instance.getString("MusicVolume", "1"));
        }
    }

    /// <summary>
    /// Does not check canPlaySound itself. Music names follow the music mute, all other names the
    /// SFX mute. The low layer is played only when that player exists.
    /// </summary>
    public void playSound(EffectAudio effectAudio, float time = 0)
    {
        List<EffectAudio> v;
        if (!_audiosPlaying.TryGetValue(effectAudio.getModel().Name, out v))
        {
            v = new List<EffectAudio>();
            _audiosPlaying.Add(effectAudio.getModel().Name, v);
        }

        bool m;
        if (soundIsMusic(effectAudio.getModel().Name))
        {
            m = isMuteMusic();
        }
        else
        {
            m = isMuteSFX();
        }

        effectAudio.getData().mainSoundPlayer.playSound(effectAudio.getData().mainAudio, m, 0.0f);
        if (effectAudio.getData().lowSoundPlayer != null)
        {
            effectAudio.getData().lowSoundPlayer.playSound(effectAudio.getData().lowAudio, m, 0.0f);
        }

        _sumVolume += effectAudio.getData().mainAudio.getVolume() * 100;

        v.Add(effectAudio);
        // Turns polling back on so this effect will be checked for completion.
        setSomeAudioPlaying(true);
    }

    /// <summary>
    /// A SoundMaxCount of 0 or less means no per-name limit; with a limit of 3 and 3 instances
    /// tracked, this returns false. A true result starts the delay, so a second call with the same
    /// name inside _delayTime returns false.
    /// </summary>
    public bool canPlaySound(EffectModel effectModel)
    {
        if (isDelayed(effectModel.Name))
        {
            return false;
        }

        List<EffectAudio> v = null;
        CategoriesSound categories = null;

        if (!string.IsNullOrEmpty(effectModel.SoundCategory) && _maxCategoriesSound != null && _maxCategoriesSound.TryGetValue(effectModel.SoundCategory, out categories))
        {
            if (categories.isFull())
            {
                return false;
            }
        }
        if (_audiosPlaying.TryGetValue(effectModel.Name, out v))
        {
            if (effectModel.SoundMaxCount > 0 && v.Count >= effectModel.SoundMaxCount)
            {
                return false;
            }
        }

        // The slot is reserved only after every check has passed, so a rejected request takes no
        // slot.
        if (categories != null)
        {
            categories.add();
        }
        addDelaySound(effectModel.Name, _delayTime);
        return true;
    }

    public AudioPlayer getAudioPlayer()
    {
        return PoolSystem.audioSourcePrefabPool.newObject().GetComponent<AudioPlayer>();
    }

    void checkIfSomeAudioPlaying()
    {
        setSomeAudioPlaying((_audiosPlaying.Count > 0) ? true : false);
    }

    void setSomeAudioPlaying(bool playing)
    {
        _someAudioPlaying = playing;
        // The component's enabled state follows the flag.
        enabled = playing;
    }

    void updateAudios()
    {
        if (!_someAudioPlaying)
        {
            return;
        }
        // Delays count down only on polls that get past the check above, so while nothing is
        // tracked their remaining times do not change.
        updateTimesDelayed(_frequencyTime);

        _index = 0;
        foreach (KeyValuePair<string, List<EffectAudio>> kvp in _audiosPlaying)
        {
            _audioPlayerList = kvp.Value;
            _index = _audioPlayerList.Count - 1;
            while (_index >= 0)
            {
                if (_audioPlayerList[_index].checkIfFinish())
                {
                    _effectToDelete.Add(_audioPlayerList[_index]);
                }
                --_index;
            }
        }

        if (_effectToDelete.Count > 0)
        {
            string sound;
            string sc;
            int listCount = _effectToDelete.Count;
            _index = listCount - 1;
            while (_index >= 0)
            {
                sound = _effectToDelete[_index].getModel().Name;

                // The category slot is given back only for effects that report success.
                if (_effectToDelete[_index].isSuccesful())
                {
                    CategoriesSound categories = null;
                    sc = _effectToDelete[_index].getModel().SoundCategory;
                    if (!string.IsNullOrEmpty(sc))
                    {
                        if (_maxCategoriesSound != null && _maxCategoriesSound.TryGetValue(sc, out categories))
                        {
                            categories.remove();
                        }
                    }
                }

                _sumVolume -= _effectToDelete[_index].getData().mainAudio.getVolume() * 100;

                _audiosPlaying[sound].Remove(_effectToDelete[_index]);
                // Dropping the empty list keeps the dictionary Count valid for
                // checkIfSomeAudioPlaying.
                if (_audiosPlaying[sound].Count <= 0)
                {
                    _audiosPlaying.Remove(sound);
                }
                --_index;
            }
            _effectToDelete.Clear();

            checkIfSomeAudioPlaying();
        }
    }

    /// <summary>
    /// The comparison is exact and case-sensitive; only these five names count as music, and every
    /// other name is SFX.
    /// </summary>
    public bool soundIsMusic(string sound)
    {
        if (string.Compare(sound, "Village") == 0 ||
            string.Compare(sound, "PreBattle") == 0 ||
            string.Compare(sound, "Battle") == 0 ||
            string.Compare(sound, "WinBattle") == 0 ||
            string.Compare(sound, "LostBattle") == 0)
        {
            return true;
        }
        return false;
    }

    public void setMuteMusic(bool mute)
    {
        // Unmuting always sets full volume 1, not the level that was set before muting.
        setVolumeMusic((mute) == true ? 0 : 1);
    }

    public bool isMuteMusic()
    {
        return (_volumeMusic == 0.0f) ? true : false;
    }

    /// <summary>
    /// Applies to tracked effects whose name is a music name, then saves the clamped value locally
    /// and to the server.
    /// </summary>
    public void setVolumeMusic(float volume)
    {
        _volumeMusic = Mathf.Clamp01(volume);

        foreach (KeyValuePair<string, List<EffectAudio>> kvp in _audiosPlaying)
        {
            if (soundIsMusic(kvp.Key))
            {
                for (int i = kvp.Value.Count - 1; i >= 0; --i)
                {
                    kvp.Value[i].setVolume(volume);
                }
            }
        }

        Singleton<SaveSys>.Instance.setString("MusicVolume", _volumeMusic.ToString(), SaveSys.Mode.LocalAndServer);
    }

    public float getVolumeMusic()
    {
        return _volumeMusic;
    }

    public void setMuteSFX(bool mute)
    {
        setVolumeSFX((mute) == true ? 0 : 1);
    }

    public bool isMuteSFX()
    {
        return (_volumeSFX == 0.0f) ? true : false;
    }

    /// <summary>
    /// Same as setVolumeMusic, but for every tracked name that is not music.
    /// </summary>
    public void setVolumeSFX(float volume)
    {
        _volumeSFX = Mathf.Clamp01(volume);

        foreach (KeyValuePair<string, List<EffectAudio>> kvp in _audiosPlaying)
        {
            if (!soundIsMusic(kvp.Key))
            {
                for (int i = kvp.Value.Count - 1; i >= 0; --i)
                {
                    kvp.Value[i].setVolume(volume);
                }
            }
        }

        Singleton<SaveSys>.Instance.setString("SFXVolume", _volumeSFX.ToString(), SaveSys.Mode.LocalAndServer);
    }

    public float getVolumeSFX()
    {
        return _volumeSFX;
    }


    /// <summary>
    /// An existing delay for the same name is kept as it is, not restarted.
    /// </summary>
    public void addDelaySound(string newSound, float time)
    {
        if (!isDelayed(newSound))
        {
            _audiosDelay.Add(new AudioDelay(newSound, time));
        }
    }

    public void updateTimesDelayed(float dt)
    {
        // Iterates backward so RemoveAt does not skip the entry after a removed one. A delay of
        // 0.1 polled with dt 0.1 reaches 0 and is removed on the first poll.
        for (int i = _audiosDelay.Count - 1; i >= 0; --i)
        {
            _audiosDelay[i].delay -= dt;
            if (_audiosDelay[i].delay <= 0.0f)
            {
                _audiosDelay.RemoveAt(i);
            }
        }
    }

    public bool isDelayed(string newAudio)
    {
        for (int i = 0; i < _audiosDelay.Count; ++i)
        {
            if (_audiosDelay[i].sound.CompareTo(newAudio) == 0)
            {
                return true;
            }
        }
        return false;
    }

    public float getMaxVolume()
    {
        return _maxVolume;
    }

    public float getSumVolume()
    {
        return _sumVolume;
    }

    void OnDestroy()
    {
        // While the game is reloading or quitting, the repeating invoke is left in place.
        if (StartGameFlow.reLoading || GameApplication.quitting)
            return;
        
        CancelInvoke();
    }
}
