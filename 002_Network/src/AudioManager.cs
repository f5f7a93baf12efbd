/*
 * Plays three kinds of sound (BGM, SE and voice), each with its own name-keyed clip dictionary and
 * its own set of AudioSource components on this GameObject. onInitialize creates the dictionaries
 * and sources, so it has to run before any load, play, stop or release call. Clips come from the
 * preload arrays or from Resources folders through load. play and stop locate clips by name, while
 * release stops a clip's sources before dropping it and unloading unused assets. The public volume
 * and mute fields reach the sources only through applyVolume.
 */
using UnityEngine;
using System.Collections.Generic;

public class AudioManager : System.SingletonMonoBehaviour<AudioManager>
{
    /// <summary>
    /// Number of AudioSource components onInitialize creates for SE and for voice. This is how many
    /// clips of that kind can sound at once, because play only uses an idle source.
    /// </summary>
    public int seSourceNum;
    public int voiceSourceNum;

    /// <summary>
    /// Copied into the dictionaries by clip name in onInitialize. A later clip with the same name
    /// replaces an earlier one there.
    /// </summary>
    public AudioClip[] preloadBgms;
    public AudioClip[] preloadSes;
    public AudioClip[] preloadVoices;

    /// <summary>
    /// These reach the sources only when applyVolume runs. onInitialize resets them to 1.0 and
    /// false, replacing any values set in the inspector.
    /// </summary>
    public float bgmVolume;
    public float voiceVolume;
    public float seVolume;
    public bool  mute;

    /// <summary>
    /// Keyed by AudioClip.name from both preload and load, so every name argument below is a clip's
    /// asset name.
    /// </summary>
    private Dictionary<string, AudioClip> mBgmClips;
    private Dictionary<string, AudioClip> mSeClips;
    private Dictionary<string, AudioClip> mVoiceClips;

    private AudioSource[] mBgmSources;
    private AudioSource[] mSeSources;
    private AudioSource[] mVoiceSources;

    //-------------------------------------------------------------------------

    ///
    /// プライベートメソッド
    /// 
    private bool load(Dictionary<string, AudioClip> audioClips, string path)
    {
        AudioClip audioClip;
        // Every clip under the Resources path is loaded. A name that is already present is kept
        // and the new clip is skipped with a warning, so the first clip loaded wins.
        AudioClip[] loadedAudioClips = Resources.LoadAll<AudioClip>(path);
        foreach (var clip in loadedAudioClips) {
            if (audioClips.TryGetValue(clip.name, out audioClip)) {
                Debug.LogWarning ("AudioClip is already loaded (" + clip.name + ")");
            } else {
                audioClips.Add (clip.name, clip);
            }
        }

        // Returns true even when the path holds no clips.
        return true;
    }

    /// <summary>
    /// With a name, only the sources playing that clip are stopped and that clip is removed. With
    /// null, every source of the kind is stopped and the dictionary is cleared. An unknown name
    /// returns before UnloadUnusedAssets.
    /// </summary>
    private void release(AudioSource[] audioSources, Dictionary<string, AudioClip> audioClips, string name)
    {
        if (name != null) {
            AudioClip audioClip;
            if (! audioClips.TryGetValue(name, out audioClip)) {
                Debug.LogWarning ("AudioClip is not found (" + name + ")");
                return;
            }

            // Must come before Remove, because stop looks the name up in this same dictionary.
            // Removing first would make stop warn and return, leaving sources still holding the
            // clip.
            this.stop (audioSources, audioClips, name);

            audioClips.Remove (audioClip.name);
        } else {
            this.stop (audioSources, audioClips);

            audioClips.Clear ();
        }

        // The clip can only be freed once no source refers to it, which is why stop sets each
        // source's clip to null.
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Uses the first source in array order that is not playing. If all are busy, the request is
    /// dropped: with 3 SE sources all playing, a fourth playSe does nothing.
    /// </summary>
    private void play(AudioSource[] audioSources, Dictionary<string, AudioClip> audioClips, string name)
    {
        AudioClip audioClip;

        if (! audioClips.TryGetValue (name, out audioClip)) {
            Debug.LogWarning ("is not loaded (" + name + ")");
            return;
        }

        foreach (var audioSource in audioSources) {
            if (audioSource.isPlaying) {
                continue;
            }

            audioSource.clip   = audioClip;
            audioSource.Play ();
            break;
        }
    }

    /// <summary>
    /// Matches sources by clip reference. Clearing clip afterwards stops the source from keeping
    /// the clip alive after a release.
    /// </summary>
    public void stop(AudioSource[] audioSources, Dictionary<string, AudioClip> audioClips, string name = null)
    {
        if (name != null) {
            AudioClip audioClip;
            if (! audioClips.TryGetValue (name, out audioClip)) {
                Debug.LogWarning ("is not loaded (" + name + ")");
                return;
            }

            foreach (var audioSource in audioSources) {
                if (audioSource.clip == audioClip) {
                    audioSource.Stop ();
                    audioSource.clip     = null;
                }
            }
        } else {

            foreach (var audioSource in audioSources) {
                audioSource.Stop ();
                audioSource.clip      = null;
            }
        }
    }

    public bool loadBgm(string path)
    {
        return this.load (mBgmClips, path);
    }

    public bool loadSe(string path)
    {
        return this.load (mSeClips, path);
    }

    public bool loadVoice(string path)
    {
        return this.load (mVoiceClips, path);
    }

    public void releaseBgm(string name = null)
    {
        this.release (mBgmSources, mBgmClips, name);
    }

    public void releaseSe(string name = null)
    {
        this.release (mSeSources, mSeClips, name);
    }

    public void releaseVoice(string name = null)
    {
        this.release (mVoiceSources, mVoiceClips, name);
    }

    public void playBgm(string name)
    {
        // Stopping every BGM source first frees the single source for the new track. This stop
        // happens even when the name is not loaded, which leaves BGM silent.
        this.stop (mBgmSources, mBgmClips);
        this.play (mBgmSources, mBgmClips, name);
    }

    public void playSe(string name)
    {
        this.play (mSeSources, mSeClips, name);
    }

    public void playVoice(string name)
    {
        this.play (mVoiceSources, mVoiceClips, name);
    }

    public void stopBgm(string name = null)
    {
        this.stop (mBgmSources, mBgmClips, name);
    }

    public void stopSe(string name = null)
    {
        this.stop (mSeSources, mSeClips, name);
    }

    public void stopVoice(string name = null)
    {
        this.stop (mVoiceSources, mVoiceClips, name);
    }

    /// <summary>
    /// Must be called after changing mute or any volume field. Each kind gets its own volume, and
    /// all kinds share the one mute flag.
    /// </summary>
    public void applyVolume()
    {
        foreach (var audioSource in mBgmSources) {
            audioSource.mute = this.mute;
        }

        foreach (var audioSource in mSeSources) {
            audioSource.mute = this.mute;
        }

        foreach (var audioSource in mVoiceSources) {
            audioSource.mute = this.mute;
        }

        foreach (var audioSource in mBgmSources) {
            audioSource.volume = this.bgmVolume;
        }

        foreach (var audioSource in mSeSources) {
            audioSource.volume = this.seVolume;
        }

        foreach (var audioSource in mVoiceSources) {
            audioSource.volume = this.voiceVolume;
        }
    }

    /// 
    /// オブジェクトの初期化
    /// 
    public override void onInitialize() {
        // Keeps the sources and loaded clips alive across scene loads.
        DontDestroyOnLoad (gameObject);

        mBgmClips = new Dictionary<string, AudioClip>();
        mSeClips = new Dictionary<string, AudioClip>();
        mVoiceClips = new Dictionary<string, AudioClip>();

        // Only one BGM source, so only one track plays at a time.
        mBgmSources = new AudioSource[1];
        mSeSources = new AudioSource[seSourceNum];
        mVoiceSources = new AudioSource[voiceSourceNum];

        if (this.seSourceNum <= 0) {
            Debug.LogWarning ("seSourceNum < 0");
        }

        if (this.voiceSourceNum <= 0) {
            Debug.LogWarning ("voiceSourceNum < 0");
        }

        if (preloadBgms != null) {
            foreach (var clip in preloadBgms) {
                mBgmClips[clip.name] = clip;
            }
        }

        if (preloadSes != null) {
            foreach (var clip in preloadSes) {
                mSeClips[clip.name] = clip;
            }
        }

        if (preloadVoices != null) {
            foreach (var clip in preloadVoices) {
                mVoiceClips[clip.name] = clip;
            }
        }

        for (int i = 0; i < mBgmSources.Length; ++i) {
            // All sources are components on this one GameObject.
            mBgmSources[i] = gameObject.AddComponent<AudioSource>();
        }

        for (int i = 0; i < mSeSources.Length; ++i) {
            mSeSources[i] = gameObject.AddComponent<AudioSource>();
        }

        for (int i = 0; i < mVoiceSources.Length; ++i) {
            mVoiceSources[i] = gameObject.AddComponent<AudioSource>();
        }

        bgmVolume   = 1.0f;
        voiceVolume = 1.0f;
        seVolume    = 1.0f;

        mute        = false;
    }

    /// 
    /// オブジェクトの終了処理
    /// 
    public override void onFinalize() {
        // Calling releaseSe with no name stops and clears SE clips only. BGM and voice clips stay
        // in their dictionaries.
        this.releaseSe ();
        Resources.UnloadUnusedAssets();
    }
}
