using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the game's sound effects, jingles and background music (one object in the scene, reached
/// through EL_Singleton&lt;SoundManager&gt;.GetInstance() or SoundManager.GetInstance()).
/// The engine's audio output is a plain state holder, so this class keeps what plays itself: each
/// playing effect is a child object with an AudioSource, named "SE(Clone)_&lt;subIndex&gt;" (the
/// decorations look their loops up by that name), and ends after its clip's length unless it loops.
/// The background music is one AudioSource whose clip is null while nothing plays. Clips load from
/// Resources/Sound/{SE,BGM,Jingle}/&lt;name&gt;; missing art gives the engine's blank clip.
/// SoundManager.SubIndex.cs holds the sub index of a placed object's sounds.
/// </summary>
public partial class SoundManager : EL_Singleton<SoundManager>
{
	public enum SE
	{
		// The first five are the cats' glad voices: CharacterAnimeManager.PlayGladSE and
		// CharacterState_Decoparts_FilmRedCarpet pick one with Random.Range(0, 5).
		CatVoice1 = 0,
		CatVoice2,
		CatVoice3,
		CatVoice4,
		CatVoice5,
		BallPool,
		BarnEnter,
		BarnEnter2,
		BasketTap,
		BoatBroken,
		Casher,
		CatTap,
		CatTapAngry,
		CoinEnter,
		CoinUp,
		CommonTap,
		DRUMROLL,
		DRUMROLLSHORT,
		Departure1,
		Drum,
		Drum2,
		EnterPort,
		ExperienceEnter,
		FishRating1,
		FishRating4,
		Funassyi01,
		Funassyi02,
		Funassyi03,
		Funassyi05,
		Funassyi06,
		Funassyi07,
		Funassyi09,
		Funassyi16,
		Funassyi18,
		Funassyi19,
		Funassyi20,
		Funassyi21,
		Funassyi23,
		Funassyi26,
		Goddess10Tap,
		GoddessTap,
		HINADAN21,
		HINADAN22,
		MeowConnect,
		MeowConnect1,
		MeowConnect2,
		MeowConnect3,
		MeowConnect4,
		MeowConnect5,
		MeowConnectFailed,
		MeowConnectStart,
		NAMEKO1,
		Piano,
		PopUpTap,
		RASCAL6,
		ROLLERCOASTER,
		ROLLERCOASTER2,
		RYUGUBOOK_BOX,
		RYUGUBOOK_SOUP,
		Ripple,
		RockBreak,
		RockRemove,
		RodGet,
		RubyEnter,
		Running,
		SEASHELLGRAMOPHONE,
		SHIPDOOR,
		SailorVoice,
		Shishiodoshi,
		StarDrop,
		TOASTER,
		TRAVELER_LIKE,
		TREAD,
		Torret2,
		TreeRemove,
		Vocal,
		WATERCOASTER,
		WEDDINGARCH,
		WEDDINGGLASSTOWER,
		WEDDINGPIANO,
		gachabusy1,
		gachabusy2,
		gachaglad1,
		gachaglad2,
		gachaname1,
		gachaname2,
		gachanya1,
		gachanya2,
		gachanyanko1,
		gachanyanko2,
		gachaseeya1,
		gachaseeya2,
		gachathanks1,
		gachathanks2,
		gachawai1,
		gachawai2,
		gachayahho1,
		gachayahho2,
		gachayatta1,
		gachayatta2,
		gachayeah1,
		gachayeah2,
		mukubusy1,
		mukubusy2,
		mukufantastic1,
		mukufantastic2,
		mukuglad1,
		mukuglad2,
		mukuname1,
		mukuname2,
		mukunya1,
		mukunya2,
		mukunyanko1,
		mukunyanko2,
		mukusad1,
		mukusad2,
		mukuthanks1,
		mukuthanks2,
		mukuwai1,
		mukuwai2,
		mukuyatta1,
		mukuyatta2,
		mukuyeah1,
		mukuyeah2,
		pool,

		NONE = -1,
		None = NONE,
	}

	public enum JINGLE
	{
		LevelUp,
		FishGet,
	}

	/// <summary>Volume of the background music when nothing lowers it.</summary>
	public const float DefaultBGMVolume = 0.5f;
	/// <summary>Volume FadeToLowVolumeBGM lowers the background music to (under an instrument).</summary>
	private const float LowBGMVolume = 0.1f;
	private const string SE_PATH = "Sound/SE/";
	private const string BGM_PATH = "Sound/BGM/";
	private const string JINGLE_PATH = "Sound/Jingle/";
	private const string SE_OBJECT_NAME = "SE(Clone)_";

	private class PlayingSE
	{
		public SE se;
		public int subIndex;
		public bool loop;
		public float endTime;
		public float volume;
		public bool mute;
		public AudioSource source;
	}

	private List<PlayingSE> m_PlayingSE = new List<PlayingSE>();
	private Dictionary<string, AudioClip> m_ClipCache = new Dictionary<string, AudioClip>();

	private AudioSource m_BGMSource;
	private BGMClips m_BGM;
	private float m_BGMSetVolume = DefaultBGMVolume;
	private float m_BGMVolume;
	private bool m_BGMLowered;

	private bool m_Fading;
	private float m_FadeFrom;
	private float m_FadeTo;
	private float m_FadeTime;
	private float m_FadeElapsed;
	private bool m_FadeStop;
	private Action m_FadeCallback;

	protected override void Initialize()
	{
		GameObject bgm = new GameObject("BGM");
		bgm.transform.parent = transform;
		m_BGMSource = bgm.AddComponent<AudioSource>();
	}

	/// <summary>The island's own music.</summary>
	public static BGMClips GetMainBGM()
	{
		return BGMClips.BGM_Game_DL;
	}

	#region SE

	// True when the sound was started (off in the settings: false).
	public bool Play(SE se, int subIndex = -1)
	{
		return _Play(se, false, subIndex, 1f);
	}

	public void Play(SE se, float volume, int subIndex)
	{
		_Play(se, false, subIndex, volume);
	}

	public void PlayLoop(SE se, int subIndex = -1)
	{
		_Play(se, true, subIndex, 1f);
	}

	public bool _Play(SE se, bool loop, int subIndex, float volume)
	{
		if (se == SE.NONE || !PrefsAccessor.GetUseSE())
		{
			return false;
		}
		AudioClip clip = _LoadClip(SE_PATH + se);
		GameObject obj = new GameObject(SE_OBJECT_NAME + subIndex);
		obj.transform.parent = transform;
		AudioSource source = obj.AddComponent<AudioSource>();
		source.clip = clip;

		PlayingSE playing = new PlayingSE();
		playing.se = se;
		playing.subIndex = subIndex;
		playing.loop = loop;
		playing.endTime = Time.time + (clip != null ? clip.length : 0f);
		playing.volume = volume;
		playing.source = source;
		m_PlayingSE.Add(playing);
		return true;
	}

	public void PlayJingle(JINGLE jingle)
	{
		if (!PrefsAccessor.GetUseSE())
		{
			return;
		}
		// A jingle plays over the music like a one-shot effect of its own.
		AudioClip clip = _LoadClip(JINGLE_PATH + jingle);
		GameObject obj = new GameObject("Jingle_" + jingle);
		obj.transform.parent = transform;
		obj.AddComponent<AudioSource>().clip = clip;
		Destroy(obj, clip != null ? clip.length : 0f);
	}

	public bool IsPlayingSE(SE se)
	{
		return m_PlayingSE.Exists(p => p.se == se && _IsPlaying(p));
	}

	public float GetSELength(SE se)
	{
		AudioClip clip = _LoadClip(SE_PATH + se);
		return clip != null ? clip.length : 0f;
	}

	public void StopSE(SE se)
	{
		_Stop(p => p.se == se);
	}

	public void StopSE(int subIndex)
	{
		_Stop(p => p.subIndex == subIndex);
	}

	public void StopAllSE()
	{
		_Stop(p => true);
	}

	public void MuteSE(SE se)
	{
		m_PlayingSE.ForEach(p => { if (p.se == se) p.mute = true; });
	}

	public void DefaultVolumeSE(SE se)
	{
		m_PlayingSE.ForEach(p => { if (p.se == se) p.mute = false; });
	}

	private bool _IsPlaying(PlayingSE playing)
	{
		return playing.source != null && (playing.loop || Time.time < playing.endTime);
	}

	private void _Stop(Predicate<PlayingSE> match)
	{
		foreach (PlayingSE playing in m_PlayingSE.FindAll(match))
		{
			if (playing.source != null)
			{
				Destroy(playing.source.gameObject);
			}
			m_PlayingSE.Remove(playing);
		}
	}

	#endregion

	#region BGM

	public void PlayBGM(BGMClips clip)
	{
		m_Fading = false;
		m_BGM = clip;
		m_BGMSource.clip = _LoadClip(BGM_PATH + clip);
		m_BGMVolume = m_BGMSetVolume;
	}

	public void StopBGM()
	{
		m_Fading = false;
		m_BGMSource.clip = null;
	}

	/// <summary>The clip of the music playing now; null while no music plays.</summary>
	public AudioClip getCurrentBGM()
	{
		return m_BGMSource.clip;
	}

	public void SetBGMVolume(float volume)
	{
		m_BGMSetVolume = volume;
		m_BGMVolume = volume;
		m_BGMLowered = false;
	}

	/// <summary>Applies the BGM on/off setting (PrefsAccessor) to the music.</summary>
	public void BGM_Config_Controll()
	{
		if (PrefsAccessor.GetUseBGM())
		{
			if (m_BGMSource.clip == null)
			{
				PlayBGM(m_BGM);
			}
		}
		else
		{
			StopBGM();
		}
	}

	public void FadeoutBGM(float time, Action callback = null)
	{
		_StartFade(m_BGMVolume, 0f, time, true, callback);
	}

	public void FadeinBGM(float time, BGMClips clip, Action callback = null)
	{
		m_BGM = clip;
		m_BGMLowered = false;
		if (!PrefsAccessor.GetUseBGM())
		{
			StopBGM();
			if (callback != null)
			{
				callback();
			}
			return;
		}
		m_BGMSource.clip = _LoadClip(BGM_PATH + clip);
		_StartFade(0f, m_BGMSetVolume, time, false, callback);
	}

	public void FadeToLowVolumeBGM(float time, Action callback = null)
	{
		m_BGMLowered = true;
		_StartFade(m_BGMVolume, LowBGMVolume, time, false, callback);
	}

	/// <summary>Fades the music back to its set volume; with onlyIfLowered, only after FadeToLowVolumeBGM.</summary>
	public void FadeToDefaultVolumeBGM(float time = 1f, bool onlyIfLowered = false, Action callback = null)
	{
		if (onlyIfLowered && !m_BGMLowered)
		{
			return;
		}
		m_BGMLowered = false;
		_StartFade(m_BGMVolume, m_BGMSetVolume, time, false, callback);
	}

	private void _StartFade(float from, float to, float time, bool stop, Action callback)
	{
		m_Fading = true;
		m_FadeFrom = from;
		m_FadeTo = to;
		m_FadeTime = time;
		m_FadeElapsed = 0f;
		m_FadeStop = stop;
		m_FadeCallback = callback;
		m_BGMVolume = from;
		_UpdateFade(0f);
	}

	private void _UpdateFade(float deltaTime)
	{
		if (!m_Fading)
		{
			return;
		}
		m_FadeElapsed += deltaTime;
		if (m_FadeElapsed < m_FadeTime)
		{
			m_BGMVolume = Mathf.Lerp(m_FadeFrom, m_FadeTo, m_FadeElapsed / m_FadeTime);
			return;
		}
		m_BGMVolume = m_FadeTo;
		m_Fading = false;
		if (m_FadeStop)
		{
			m_BGMSource.clip = null;
		}
		Action callback = m_FadeCallback;
		m_FadeCallback = null;
		if (callback != null)
		{
			callback();
		}
	}

	#endregion

	private AudioClip _LoadClip(string path)
	{
		AudioClip clip;
		if (!m_ClipCache.TryGetValue(path, out clip) || clip == null)
		{
			clip = Resources.Load<AudioClip>(path);
			m_ClipCache[path] = clip;
		}
		return clip;
	}

	private void Update()
	{
		_UpdateFade(Time.deltaTime);
		// One-shot effects end after their clip; their objects go with them.
		_Stop(p => !_IsPlaying(p));
	}
}
