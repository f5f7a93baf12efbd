// Stand-in for the audio toolkit that AudioToolkitManager drives (AudioController and AudioObject). Nothing is
// heard: it keeps the global and per-category volumes as given, which music plays and from what time, and which
// sounds are playing. Music plays until it is stopped or replaced (the cross-fade is not modelled: the old music
// stops at once); the stand-in has no clip data, so any other sound counts as playing for SoundLength seconds.
// Play times follow the real clock, as audio does.
using System;
using System.Collections.Generic;
using UnityEngine;

// One sound that was played.
public class AudioObject
{
	readonly float mStartTime;
	readonly float mPlayedAt;
	float mStoppedAt = -1f;

	internal AudioObject(string audioID, float startTime, float delay)
	{
		this.audioID = audioID;
		mStartTime = startTime;
		mPlayedAt = Time.realtimeSinceStartup + delay;
	}

	public string audioID { get; private set; }

	// The play position in seconds.
	public float audioTime
	{
		get { return mStartTime + Math.Max(0f, (mStoppedAt >= 0f ? mStoppedAt : Time.realtimeSinceStartup) - mPlayedAt); }
	}

	internal bool isStopped { get { return mStoppedAt >= 0f; } }

	// Stops the sound; the fade-out is not modelled, so it stops at once and keeps its position.
	public void Stop(float fadeOut)
	{
		if (mStoppedAt < 0f) mStoppedAt = Time.realtimeSinceStartup;
	}
}

// The controller that a prefab brings into the scene. The first one awake is Instance; the others (extra
// controllers with more sounds) share its state.
public class AudioController : MonoBehaviour
{
	// How long a sound other than music counts as playing.
	const float SoundLength = 1f;

	static AudioController sInstance;
	static float sGlobalVolume = 1f;
	static readonly Dictionary<string, float> sCategoryVolumes = new Dictionary<string, float>();
	static readonly List<AudioObject> sPlaying = new List<AudioObject>();
	static readonly Dictionary<string, float> sMusicStopTimes = new Dictionary<string, float>();
	static AudioObject sMusic;

	// Seconds over which one music fades into the next (kept only).
	public float musicCrossFadeTime;

	public static AudioController Instance { get { return sInstance; } }

	void Awake()
	{
		if (sInstance == null) sInstance = this;
	}

	public static void SetGlobalVolume(float volume) { sGlobalVolume = volume; }
	public static float GetGlobalVolume() { return sGlobalVolume; }

	// A category that was never set plays at full volume, 1.
	public static void SetCategoryVolume(string category, float volume) { sCategoryVolumes[category] = volume; }
	public static float GetCategoryVolume(string category)
	{
		float volume;
		return sCategoryVolumes.TryGetValue(category, out volume) ? volume : 1f;
	}

	public static AudioObject PlayMusic(string audioID)
	{
		return PlayMusic(audioID, 1f, 0f, 0f, false);
	}

	// Plays music from startTime, after delay seconds; with continuous, from where this music last stopped.
	public static AudioObject PlayMusic(string audioID, float volume, float delay, float startTime, bool continuous)
	{
		StopMusic(0f);
		float stoppedAt;
		if (continuous && sMusicStopTimes.TryGetValue(audioID, out stoppedAt)) startTime = stoppedAt;
		sMusic = new AudioObject(audioID, startTime, delay);
		sPlaying.Add(sMusic);
		return sMusic;
	}

	public static AudioObject Play(string audioID)
	{
		Prune();
		AudioObject sound = new AudioObject(audioID, 0f, 0f);
		sPlaying.Add(sound);
		return sound;
	}

	// Stops the music that is playing and remembers where it stopped.
	public static void StopMusic(float fadeOut)
	{
		if (sMusic != null) sMusic.Stop(fadeOut);
		Prune();
	}

	public static void StopAll(float fadeOut)
	{
		StopMusic(fadeOut);
		foreach (AudioObject sound in sPlaying) sound.Stop(fadeOut);
		Prune();
	}

	// The music that is playing, or null when none is.
	public static AudioObject GetCurrentMusic()
	{
		Prune();
		return sMusic;
	}

	// The sounds that are playing, music included; nothing is ever paused here.
	public static List<AudioObject> GetPlayingAudioObjects(bool includePaused)
	{
		Prune();
		return new List<AudioObject>(sPlaying);
	}

	// Drops the sounds that were stopped or have played to their end; stopped music leaves its position behind.
	static void Prune()
	{
		sPlaying.RemoveAll(sound => sound.isStopped || (sound != sMusic && sound.audioTime >= SoundLength));
		if (sMusic != null && sMusic.isStopped)
		{
			sMusicStopTimes[sMusic.audioID] = sMusic.audioTime;
			sMusic = null;
		}
	}
}
