using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class AudioManager : SingletonMonoBehaviour<AudioManager>
{
	#region Constants
	private const string SOUNDS_ENABLED_KEY = "Is_Sounds_Enabled";
	private const string MUSIC_ENABLED_KEY = "Is_Music_Enabled";
	private static readonly string[] GAMEPLAY_THEMES = { AudioKeys.Music.GAMEPLAY_1, AudioKeys.Music.GAMEPLAY_2, AudioKeys.Music.GAMEPLAY_3 };
	#endregion

	#region Variables
	[SerializeField]
	private float soundLength = 1f;

	private readonly Dictionary<string, string> categories = new Dictionary<string, string>();
	private readonly List<SoundObject> playingSounds = new List<SoundObject>();
	private bool isInGameMuted;
	#endregion

	#region Properties
	public bool IsSoundsEnabled
	{
		get { return CustomPlayerPrefs.GetBool(SOUNDS_ENABLED_KEY, true); }
	}

	public bool IsMusicEnabled
	{
		get { return CustomPlayerPrefs.GetBool(MUSIC_ENABLED_KEY, true); }
	}

	public bool IsMenuThemePlaying
	{
		get { return IsPlaying(AudioKeys.Music.MENU); }
	}
	#endregion

	#region Unity lifecycle
	protected override void Awake()
	{
		base.Awake();
		foreach (Type category in typeof(AudioKeys).GetNestedTypes())
		{
			foreach (FieldInfo field in category.GetFields(BindingFlags.Public | BindingFlags.Static))
			{
				if (category != typeof(AudioKeys.Category) && field.IsLiteral)
				{
					categories[(string)field.GetValue(null)] = category.Name;
				}
			}
		}
	}

	private void Update()
	{
		for (int i = playingSounds.Count - 1; i >= 0; i--)
		{
			SoundObject sound = playingSounds[i];
			if (!sound.IsLoop && (sound.TimeLeft -= Time.unscaledDeltaTime) <= 0f)
			{
				playingSounds.RemoveAt(i);
			}
		}
	}
	#endregion

	#region Play and stop
	public void PlayAudioWithKey(string key, Action<SoundObject> callback = null)
	{
		Play(key, null, Vector3.zero, false, callback);
	}

	public void PlayAudioWithKey(string key, Transform source, Action<SoundObject> callback = null)
	{
		Play(key, source, Vector3.zero, false, callback);
	}

	public void PlayAudioWithKey(string key, Vector3 position)
	{
		Play(key, null, position, false, null);
	}

	public void PlaySingleAudioWithKey(string key, Transform source = null)
	{
		Play(key, source, Vector3.zero, true, null);
	}

	public void PlaySingleAudioWithKey(string key, Vector3 position)
	{
		Play(key, null, position, true, null);
	}

	public void StopAudioWithKey(string key, Transform source = null)
	{
		for (int i = playingSounds.Count - 1; i >= 0; i--)
		{
			SoundObject sound = playingSounds[i];
			if (sound.Key == key && (source == null || sound.Source == source))
			{
				playingSounds.RemoveAt(i);
				CustomDebug.Log("AudioManager: stop " + key);
			}
		}
	}
	#endregion

	#region Themes
	public void PlayMenuTheme()
	{
		StopThemes();
		Play(AudioKeys.Music.MENU, null, Vector3.zero, true, null);
	}

	public void StopMenuTheme()
	{
		StopAudioWithKey(AudioKeys.Music.MENU);
	}

	public void PlayGameplayTheme()
	{
		if (!IsPlayingAny(GAMEPLAY_THEMES))
		{
			StopThemes();
			Play(GAMEPLAY_THEMES.RandomObject(), null, Vector3.zero, true, null);
		}
	}

	public void PlayGameplayRadioTheme()
	{
		if (!IsPlaying(AudioKeys.Music.GAMEPLAY_RADIO))
		{
			StopThemes();
			Play(AudioKeys.Music.GAMEPLAY_RADIO, null, Vector3.zero, true, null);
		}
	}
	#endregion

	#region Switches
	public void EnableSounds()
	{
		CustomPlayerPrefs.SetBool(SOUNDS_ENABLED_KEY, true);
		RefreshMute();
	}

	public void DisableSounds()
	{
		CustomPlayerPrefs.SetBool(SOUNDS_ENABLED_KEY, false);
		playingSounds.RemoveAll(sound => !IsMusic(sound.Key));
	}

	public void EnableMusic()
	{
		CustomPlayerPrefs.SetBool(MUSIC_ENABLED_KEY, true);
		RefreshMute();
	}

	public void DisableMusic()
	{
		CustomPlayerPrefs.SetBool(MUSIC_ENABLED_KEY, false);
		RefreshMute();
	}

	public void MuteInGameSonds()
	{
		isInGameMuted = true;
		RefreshMute();
	}

	public void UnMuteInGameSonds()
	{
		isInGameMuted = false;
		RefreshMute();
	}
	#endregion

	#region Private functions
	private string GetCategory(string key)
	{
		string category;
		return key != null && categories.TryGetValue(key, out category) ? category : AudioKeys.Category.INGAME;
	}

	private bool IsMusic(string key)
	{
		return GetCategory(key) == AudioKeys.Category.MUSIC;
	}

	private bool IsMuted(string key)
	{
		return IsMusic(key) ? !IsMusicEnabled : isInGameMuted && GetCategory(key) == AudioKeys.Category.INGAME;
	}

	private bool IsPlaying(string key, Transform source = null)
	{
		return playingSounds.Exists(sound => sound.Key == key && (source == null || sound.Source == source));
	}

	private bool IsPlayingAny(string[] keys)
	{
		return playingSounds.Exists(sound => Array.IndexOf(keys, sound.Key) >= 0);
	}

	private void StopThemes()
	{
		playingSounds.RemoveAll(sound => IsMusic(sound.Key) && sound.Key != AudioKeys.Music.START_LEVEL);
	}

	private void RefreshMute()
	{
		foreach (SoundObject sound in playingSounds)
		{
			sound.IsMuted = IsMuted(sound.Key);
		}
	}

	private void Play(string key, Transform source, Vector3 position, bool isSingle, Action<SoundObject> callback)
	{
		if (string.IsNullOrEmpty(key) || (!IsMusic(key) && !IsSoundsEnabled) || (isSingle && IsPlaying(key, source)))
		{
			return;
		}
		string category = GetCategory(key);
		bool isLoop = (category == AudioKeys.Category.MUSIC && key != AudioKeys.Music.START_LEVEL) || category == AudioKeys.Category.AMBIENT;
		SoundObject sound = new SoundObject(key, source, position, isLoop, soundLength);
		sound.IsMuted = IsMuted(key);
		if (callback != null)
		{
			callback(sound);
		}
		playingSounds.Add(sound);
		CustomDebug.Log(string.Format("AudioManager: play {0} volume {1}{2}", key, sound.Volume, sound.IsMuted ? " (muted)" : string.Empty));
	}
	#endregion
}
