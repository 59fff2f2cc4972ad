/*
 * Plays sounds by id through three AudioSources that Awake adds, so Awake has to run before any
 * Play call. Clips load from Resources on first use and are cached per id, misses included, so a
 * missing clip is only looked up once. A music-change counter lets a delayed fade stop the music
 * only if nothing has changed the music in the meantime.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class SoundEffect
{
    public const string OverworldMusic = "bgm_overworld";
    public const string ButtonPress = "sfx_button_press";
    public const string ButtonConfirm = "sfx_button_confirm";
    public const string ButtonSelect = "sfx_button_select";
}

/// <summary>
/// Music, effects and ambience, one AudioSource each, with clips from Resources/Sounds/&lt;id&gt;.
/// An id without a clip plays nothing.
/// </summary>
public class AudioManager : MonoBehaviour
{
    AudioSource music;
    AudioSource effects;
    AudioSource ambience;
    readonly Dictionary<string, AudioClip> clips = new Dictionary<string, AudioClip>();
    /// <summary>
    /// Incremented by every PlayMusic and StopMusic; a pending fade compares the value it captured
    /// against this.
    /// </summary>
    int musicChange;

    void Awake()
    {
        music = gameObject.AddComponent<AudioSource>();
        effects = gameObject.AddComponent<AudioSource>();
        ambience = gameObject.AddComponent<AudioSource>();
        music.loop = true;
        ambience.loop = true;
    }

    public void PlayMusic(string id)
    {
        musicChange++;
        Play(music, id);
    }

    /// <summary>Stops the music at once, or after fade seconds unless other music starts first.</summary>
    public void StopMusic(float fade)
    {
        musicChange++;
        // A fade of zero or less stops at once; the counter was still incremented, so any earlier
        // pending fade is cancelled.
        if (fade <= 0f)
        {
            music.Stop();
            return;
        }
        StartCoroutine(StopMusicLater(musicChange, fade));
    }

    public void PlayEffect(string id)
    {
        Play(effects, id);
    }

    public void PlayAmbience(string id)
    {
        Play(ambience, id);
    }

    public void StopAmbience()
    {
        ambience.Stop();
    }

    public void PlayButtonSelect()
    {
        PlayEffect(SoundEffect.ButtonSelect);
    }

    public void PlayButtonPress(bool confirm)
    {
        PlayEffect(confirm ? SoundEffect.ButtonConfirm : SoundEffect.ButtonPress);
    }

    void Play(AudioSource source, string id)
    {
        AudioClip clip;
        if (!clips.TryGetValue(id, out clip))
        {
            clips[id] = clip = Resources.Load<AudioClip>("Sounds/" + id);
        }
        // Stopping first means a call always restarts the source, even with the same clip; a null
        // clip leaves the source stopped and empty.
        source.Stop();
        source.clip = clip;
        if (clip)
        {
            source.Play();
        }
    }

    IEnumerator StopMusicLater(int change, float fade)
    {
        yield return new WaitForSeconds(fade);
        // Example: StopMusic(2) captures 5; a PlayMusic within the next 2 seconds raises the
        // counter to 6, so this stop is skipped.
        if (change == musicChange)
        {
            music.Stop();
        }
    }
}
