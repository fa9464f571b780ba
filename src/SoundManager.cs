/*
 * Plays background music and sound effects from a persistent singleton built from a prefab. Clips
 * are found by "type/name" keys, first in a cache that LoadSound fills with every effect listed in
 * effectSoundName, then from the sound bundle. Effects play on pooled SoundObject instances, at
 * most five per clip, tracked in ActiveSoundInfo records; a finished object leaves its clip's list
 * and goes back to the pool. Music and effect on/off flags are read from PlayerPrefsManager on
 * init, ChangeVolume and RefreshStatus.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SoundManager : MonoBehaviour 
{
	private static SoundManager s_instance;
	
	protected Transform m_cachedTransform = null;

	public GameObject soundSourcePool;

	public AudioSource bgmSource;

	private Queue<SoundObject> m_soundObjectPool = new Queue<SoundObject> ();

	/// <summary>
	/// Per-clip record: the sound objects now assigned to the clip, the slot used last, and the
	/// time of the last play, which PlaySound uses to drop quick repeats.
	/// </summary>
	public class ActiveSoundInfo
	{
		public List<SoundObject> activeSoundObjList = new List<SoundObject>();
		public int index;
		public float lastPlayTime;
	}
	/// <summary>
	/// Keyed by clip; entries are never removed here, only their lists shrink as objects finish.
	/// </summary>
	private Dictionary<AudioClip, ActiveSoundInfo> m_activeSoundInfo = new Dictionary<AudioClip, ActiveSoundInfo>();

	/// <summary>
	/// Cache from "type/name" path to loaded clip, shared by LoadSound and _GetAudioClip.
	/// </summary>
	private Dictionary<string, AudioClip> m_sounds = new Dictionary<string, AudioClip>();

    public static SoundManager instance
    {
        get
        {
            if (s_instance == null)
            {
                CreateSoundManager();
            }
            return s_instance;
        }
    }

	public Transform cachedTransform
	{
		get
		{
			if (m_cachedTransform == null)
			{
				m_cachedTransform = transform;
			}
			return m_cachedTransform;
		}
	}

	private bool m_isInited = false;

    private bool m_bgmOn;
    private bool m_effectOn;

    private float m_bgmVolume;
    private float m_effectVolume;

    /// <summary>
    /// Member names become the folder part of clip paths through ToString, so renaming one changes
    /// the path it loads.
    /// </summary>
    public enum SoundType
    {
        bgm = 0,
        character,
        effect,
		enemy,
		ingame,
        outofindex
    }

	public enum AudioSourceType
	{
		bgm = 0,
		effect,
        loopEffect,
		character,
        hit,
        voice
	}

	public enum bgmSoundName
	{
		none = -1,
		bgm_ingame = 0,
		bgm_ingame_boss,
		main_bgm,
		bgm_fever,
		result_lose,
		result_win,
		minigame_bgm,
		outofindex,
	}

	public enum characterSoundName
	{
		none = -1,
		outofindex,
	}

	/// <summary>
	/// LoadSound walks the members from block_bomb_basic up to but not including outofindex, so a
	/// new effect must sit before outofindex to be preloaded; each name is also the clip's file
	/// name.
	/// </summary>
	public enum effectSoundName
	{
		none = -1,
		block_bomb_basic,
		block_bomb_special,
		block_fail,
		combo_1,
		combo_2,
		combo_3,
		combo_4,
		combo_5,
		combo_6,
		combo_7,
		combo_8,
		combo_9,
		move_large,
		move_medium,
		move_small,
		btn_main,
		block_ice,
		btn_equip,
		btn_fail,
		btn_sub,
		buy,
		countdown,
		fever_voice,
		get_star,
		hit_basic,
		hit_critical,
		item_bomb,
		item_get,
		levelup,
		passive_ready,
		ready_go,
		result_lose,
		result_win,
		skill_barrier,
		skill_enemy,
		stage_clear,
		stage_fail,
		title_voice,
		upgrade,
		bomb_big,
		door,
		skill_blind,
		skill_bomb,
		skill_change_block,
		skill_death,
		skill_dragon,
		skill_Invincibility,
		skill_reflect,
		skill_restriction,
		skill_revival,
		skill_special_block,
		skill_status_strange,
		combo_attack_5,
		combo_attack_7,
		combo_attack_9,
		turn_dragon,
		turn_enemy,
		skill_ready,
		active_skill_voice_1,
		meteo_1,
		meteo_2,
		active_skill_voice_2,
		active_skill_voice_3,
		get_droptem,
		skill_heal,
		level_up,
		player_levelup,
		warning,
		score,
		boss_ready,
		status_fire,
		status_blind,
		status_curse,
		status_death,
		status_frost,
		skill_ready_monster,
		btn_success,
		throwSound,
		minigame_fail,
		minigame_clear,
		gold,
		outofindex,
	}
    
	public enum ingameSoundName
	{
		none = -1,
		outofindex,
	}
	/// <summary>
	/// Last music name requested; PlayBgm compares against it to avoid reloading the same track.
	/// </summary>
	private string m_prevBgm = string.Empty;

    /// <summary>
    /// Adds an AudioListener to the new object only when the scene has none.
    /// </summary>
    public static void CreateSoundManager()
    {
        if (s_instance == null)
        {
            GameObject prefab = ResourcesManager.LoadAsset<GameObject>(AssetManager.AssetBundleType.None, "Sound/SoundManager");


            GameObject newData = GameObject.Instantiate(prefab);

			AudioListener[] audioListenerList = GameObject.FindObjectsOfType(typeof(AudioListener)) as AudioListener[];

			if(audioListenerList == null || audioListenerList.Length == 0)
			{
				newData.AddComponent<AudioListener>();
			}

			s_instance = newData.GetComponent<SoundManager>();
		}
	}

    private void Awake()
    {
        DontDestroyOnLoad(gameObject);

		_init ();
    }

    /// <summary>
    /// Clearing the static reference lets the instance property build a fresh manager after this
    /// one is destroyed.
    /// </summary>
    private void OnDestroy()
    {
        s_instance = null;
    }


	public void init()
	{
		_init ();
	}

    /// <summary>
    /// Runs once per instance; volumes start at 1 and the flags come from saved settings.
    /// </summary>
    private void _init()
    {
		if (!m_isInited) 
		{
            m_bgmVolume = 1f;
            m_effectVolume = 1f;

			m_bgmOn = PlayerPrefsManager.IsOnMusic ();
			m_effectOn = PlayerPrefsManager.IsOnSFX ();

		    LoadSound ();

			m_isInited = true;
		}
	}

    /// <summary>
    /// Volumes are reset to 1, then music is stopped or resumed to match the setting; the effect
    /// flag is only stored and takes hold on the next effect request.
    /// </summary>
    public void ChangeVolume()
    {
        m_bgmVolume = 1f;
        m_effectVolume = 1f;

		m_bgmOn = PlayerPrefsManager.IsOnMusic ();
		if(m_bgmOn == false)
		{
			StopBgm();
		}
		else
		{
			if(bgmSource.isPlaying == false)
			{
				PlayBgm();
			}
		}

		m_effectOn = PlayerPrefsManager.IsOnSFX ();
    }

    public void setParent(Transform parent)
    {
        transform.parent = parent;
        transform.localPosition = Vector3.zero;
    }

    public void setParent(Camera camera)
    {
        transform.parent = camera.transform;
        transform.localPosition = Vector3.zero;
    }
    
	public void SoundClear()
	{
		m_sounds.Clear ();
	}

	public void LoadSound()
	{
		m_sounds.Clear();

		string strPath = string.Empty;

		// Example: combo_1 gives the key "effect/combo_1". Clips that fail to load are skipped, so
		// _GetAudioClip later tries the sound bundle for them.
		for (effectSoundName sound = effectSoundName.block_bomb_basic; sound < effectSoundName.outofindex; sound++) 
		{
			strPath = string.Format("{0}/{1}", SoundType.effect.ToString(), sound.ToString());
			
			AudioClip clip = ResourcesManager.LoadAsset<AudioClip>(AssetManager.AssetBundleType.None, strPath);
			
			if(clip != null)
			{
				m_sounds.Add(strPath, clip);
			}
		}
	}
		
    public void StopBgm()
    {
        bgmSource.Stop();
    }

	public void PlayBgm()
	{
		bgmSource.Play();
	}

    /// <summary>
    /// A new name always replaces the clip and is remembered even when loading fails or music is
    /// off, so a later call with the same name only resumes playback, and only if music is on.
    /// </summary>
    public void PlayBgm(SoundType soundType, string name, float volume = 1f)
    {
        if (m_prevBgm != name)
        {
            AudioClip clip = _GetAudioClip(soundType, name);

            if (clip != null)
            {
                bgmSource.clip = clip;

                if (m_bgmOn)
                {
                    bgmSource.volume = m_bgmVolume * volume;
                    bgmSource.loop = true;
                    bgmSource.pitch = 1f;
                    bgmSource.Play();
                }
            }
            m_prevBgm = name;
        }
        else if (m_bgmOn)
        {
            PlayBgm();
        }
    }

	/// <summary>
	/// Reuses a pooled object when one is queued; otherwise creates one under soundSourcePool at
	/// its local origin.
	/// </summary>
	private SoundObject GetSoundObject()
	{
		if(m_soundObjectPool.Count > 0)
		{
			return m_soundObjectPool.Dequeue();
		}

        GameObject prefab = ResourcesManager.LoadAsset<GameObject>(AssetManager.AssetBundleType.None, "Sound/SoundObject");


		GameObject newObject = GameObject.Instantiate (prefab);

		newObject.transform.parent = soundSourcePool.transform;
		newObject.transform.localPosition = Vector3.zero;

		return newObject.GetComponent<SoundObject>();
	}

	/// <summary>
	/// Stops the object in the last used slot, clamped to the list end because finished objects are
	/// removed from the list; stopping runs its end action, which returns it to the pool.
	/// </summary>
	public void StopSound(SoundType soundType, string name)
	{
		AudioClip clip = _GetAudioClip(soundType, name);
		
		if (clip != null) 
		{
			if(m_activeSoundInfo.ContainsKey(clip))
			{
				ActiveSoundInfo activeSoundInfo = m_activeSoundInfo[clip];

				if(activeSoundInfo.activeSoundObjList.Count > 0)
				{
					activeSoundInfo.activeSoundObjList[Mathf.Min(activeSoundInfo.index, activeSoundInfo.activeSoundObjList.Count - 1)].StopSound();
				}
			}
		}
	}

	/// <summary>
	/// Same slot handling as PlaySound but without the 0.1 second repeat filter, so every call
	/// plays.
	/// </summary>
	public void PlayUISound(SoundType soundType, string name, bool isLoop = false)
	{
		if (m_effectOn == false) 
		{
			return;
		}

		AudioClip clip = _GetAudioClip(soundType, name);
		
		if (clip != null) 
		{
			ActiveSoundInfo activeSoundInfo = null;
			
			if(m_activeSoundInfo.ContainsKey(clip))
			{
				activeSoundInfo = m_activeSoundInfo[clip];
			}
			else
			{
				activeSoundInfo = new ActiveSoundInfo();
				
				m_activeSoundInfo.Add(clip, activeSoundInfo);
			}

			// With five objects already on this clip the slot index advances cyclically and that
			// object is restarted, e.g. index 4 becomes 0. Below five a pooled or new object is
			// appended and becomes the current slot.
			if(activeSoundInfo.activeSoundObjList.Count >= 5)
			{
				activeSoundInfo.index = (activeSoundInfo.index + 1)%5;
			}
			else
			{
				activeSoundInfo.activeSoundObjList.Add(GetSoundObject());
				activeSoundInfo.index = activeSoundInfo.activeSoundObjList.Count - 1;
			}

			activeSoundInfo.lastPlayTime = RealTime.time;

			SoundObject soundObj = activeSoundInfo.activeSoundObjList[activeSoundInfo.index];

			// Takes the object off this clip's list and pools it once playback ends or is stopped.
			soundObj.PlaySound(clip, delegate{
				activeSoundInfo.activeSoundObjList.Remove(soundObj);
				
				m_soundObjectPool.Enqueue(soundObj);		
			}, m_effectVolume, isLoop);
		}
	}


	public void PlaySound(SoundType soundType, string name, bool isLoop = false)
	{
		if (m_effectOn == false) 
		{
			return;
		}

		AudioClip clip = _GetAudioClip(soundType, name);

		if (clip != null) 
		{
			ActiveSoundInfo activeSoundInfo = null;

			if(m_activeSoundInfo.ContainsKey(clip))
			{
				activeSoundInfo = m_activeSoundInfo[clip];

				// A second request for the same clip within 0.1 seconds of the last one is
				// dropped.
				if(activeSoundInfo.lastPlayTime + 0.1f > RealTime.time)
				{
					return;
				}
			}
			else
			{
				activeSoundInfo = new ActiveSoundInfo();
				
				m_activeSoundInfo.Add(clip, activeSoundInfo);
			}

			// Same five-slot rotation as in PlayUISound.
			if(activeSoundInfo.activeSoundObjList.Count >= 5)
			{
				activeSoundInfo.index = (activeSoundInfo.index + 1)%5;
			}
			else
			{
				activeSoundInfo.activeSoundObjList.Add(GetSoundObject());
				activeSoundInfo.index = activeSoundInfo.activeSoundObjList.Count - 1;
			}

			activeSoundInfo.lastPlayTime = RealTime.time;

			SoundObject soundObj = activeSoundInfo.activeSoundObjList[activeSoundInfo.index];

			soundObj.PlaySound(clip, delegate{
				activeSoundInfo.activeSoundObjList.Remove(soundObj);

				m_soundObjectPool.Enqueue(soundObj);		
			}, m_effectVolume, isLoop);
		}
	}

	/// <summary>
	/// Example: SoundType.effect with "btn_main" gives "effect/btn_main". A clip loaded here is
	/// cached; a failed load is not, so it is retried on every call.
	/// </summary>
	private AudioClip _GetAudioClip(SoundType soundType, string name)
	{
		string fileName = string.Format("{0}/{1}", soundType.ToString(), name);

		AudioClip clip = null;

		if(m_sounds.ContainsKey(fileName))
		{
			clip = m_sounds[fileName];
		}
		else
		{
			clip = ResourcesManager.LoadAsset<AudioClip>(AssetManager.AssetBundleType.Sound, fileName);
			
			if(clip != null)
			{
				m_sounds.Add(fileName, clip);
			}
		}

		return clip;
	}

	/// <summary>
	/// Only updates the flags; music already playing is neither stopped nor started.
	/// </summary>
	public void RefreshStatus()
	{
		m_bgmOn = PlayerPrefsManager.IsOnMusic ();
		m_effectOn = PlayerPrefsManager.IsOnSFX ();
	}
}
