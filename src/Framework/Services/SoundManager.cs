/*
 * A lazily created singleton that outlives scene loads plays music and effects through three audio
 * sources built in Awake: a looping music source carrying a low-pass filter that starts off, and
 * two effect sources on one child, one mixing overlapping one-shots and one holding a single
 * replaceable clip. The mute setters write straight to these sources, so they need Awake to have
 * run first.
 */
using System.Collections.Generic;
using UnityEngine;

// Plays the background music and the sound effects; keeps the mute flags and the muffled ("low-pass") music under dialogs.
public class SoundManager : MonoBehaviour
{
    /// <summary>
    /// Cutoff in hertz; sound above it is cut while the filter is on.
    /// </summary>
    private const float LOWPASS_CUTOFF = 1200f;

    private static SoundManager _instance;

    private readonly Dictionary<string, AudioClip> _clips = new Dictionary<string, AudioClip>();
    private AudioSource _music;
    private AudioLowPassFilter _lowpass;
    private AudioSource _sfx;
    private AudioSource _exclusiveSfx;
    private bool _muteMusic;
    private bool _muteSfx;

    public static SoundManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new GameObject("SoundManager").AddComponent<SoundManager>();
                DontDestroyOnLoad(_instance.gameObject);
            }
            return _instance;
        }
    }

    public bool MuteMusic
    {
        get { return _muteMusic; }
        set
        {
            _muteMusic = value;
            _music.mute = value;
        }
    }

    public bool MuteSfx
    {
        get { return _muteSfx; }
        set
        {
            _muteSfx = value;
            _sfx.mute = value;
            _exclusiveSfx.mute = value;
            // Only the exclusive source is stopped; one-shots already playing on _sfx are silenced
            // by its mute flag instead.
            if (value)
            {
                _exclusiveSfx.Stop();
            }
        }
    }

    private void Awake()
    {
        GameObject music = new GameObject("MusicSource");
        music.transform.parent = transform;
        _music = music.AddComponent<AudioSource>();
        _music.loop = true;
        // The filter sits on the music's own object, so muffling never reaches the effects.
        _lowpass = music.AddComponent<AudioLowPassFilter>();
        _lowpass.cutoffFrequency = LOWPASS_CUTOFF;
        _lowpass.enabled = false;

        GameObject sfx = new GameObject("SfxSource");
        sfx.transform.parent = transform;
        _sfx = sfx.AddComponent<AudioSource>();
        _exclusiveSfx = sfx.AddComponent<AudioSource>();
    }

    public AudioClip GetClip(string path)
    {
        AudioClip clip;
        if (!_clips.TryGetValue(path, out clip))
        {
            clip = Resources.Load<AudioClip>(path);
            // Misses are cached too: a path that loaded null returns null later without another
            // load.
            _clips[path] = clip;
        }
        return clip;
    }

    public void PlaySfx(string path, bool exclusive = false)
    {
        PlaySfx(GetClip(path), exclusive);
    }

    // An exclusive effect (jingle, voice, long sound) replaces the exclusive effect that still plays; others mix freely.
    public void PlaySfx(AudioClip clip, bool exclusive = false)
    {
        // Muted effects are dropped, not queued, so unmuting plays nothing asked for meanwhile.
        if (_muteSfx || clip == null)
        {
            return;
        }

        if (exclusive)
        {
            _exclusiveSfx.Stop();
            _exclusiveSfx.clip = clip;
            _exclusiveSfx.Play();
        }
        else
        {
            _sfx.PlayOneShot(clip);
        }
    }

    // Loops the music; the same music already playing goes on. Muted music plays silently (unmuting resumes it).
    public void PlayMusic(string path)
    {
        AudioClip clip = GetClip(path);
        // Clips come from the cache, so the same path yields the same object and playback carries
        // on.
        if (_music.clip == clip && _music.isPlaying)
        {
            return;
        }

        _music.Stop();
        _music.clip = clip;
        _music.Play();
    }

    public void StopMusic()
    {
        _music.Stop();
    }

    // Muffles the music (while a dialog is open).
    public void Lowpass(bool enabled)
    {
        _lowpass.enabled = enabled;
    }
}
