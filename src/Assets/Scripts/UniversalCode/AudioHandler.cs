/*
 * Keeps one object with three audio sources: music, one-shot sounds and pitched one-shots. Every
 * volume is options' master volume times its music or sound volume. Static calls go through self,
 * so sounds asked for while self is unset are dropped. Other objects add their own sources to
 * SoundSources, and UpdateVolume or UpdateMeepleVolume must be called again after options change.
 */
using System.Collections.Generic;
using UnityEngine;

//Plays the sound effects and the soundtrack at the volumes set in options.
public class AudioHandler : MonoBehaviour
{
    public static AudioHandler self;
    public static List<AudioSource> SoundSources = new List<AudioSource>();   //other objects' sources that follow the sound volume

    AudioSource music;
    AudioSource sound;
    AudioSource pitched;

    void Awake()
    {
        // Any second copy destroys itself, so self keeps pointing at the first object, which
        // survives scene loads.
        if (self != null && self != this)
        {
            Destroy(gameObject);
            return;
        }
        self = this;
        DontDestroyOnLoad(gameObject);
        music = gameObject.AddComponent<AudioSource>();
        sound = gameObject.AddComponent<AudioSource>();
        pitched = gameObject.AddComponent<AudioSource>();
        UpdateVolume();
    }

    public static void UpdateVolume()
    {
        // Destroyed sources compare equal to null in Unity, so they are dropped before the loop
        // sets volumes; sound 0.8 with master 0.5 gives 0.4.
        SoundSources.RemoveAll(s => s == null);
        for (int i = 0; i < SoundSources.Count; i++)
        {
            SoundSources[i].volume = options.soundVolume * options.masterVolume;
        }
        if (self != null)
        {
            self.music.volume = options.musicVolume * options.masterVolume;
        }
    }

    //meeple and mobs are heard at half volume when not on the layer being viewed
    public static void UpdateMeepleVolume()
    {
        // Sources on other layers get half: with vol 0.4, a meeple on another z plays at 0.2.
        float vol = options.soundVolume * options.masterVolume;
        for (int i = 0; i < meeple.meeps.Count; i++)
        {
            if (meeple.meeps[i].aud != null)
                meeple.meeps[i].aud.volume = meeple.meeps[i].p.z == playerBuilder.self.p.z ? vol : vol / 2f;
        }
        for (int i = 0; i < mob.mobs.Count; i++)
        {
            if (mob.mobs[i].aud != null)
                mob.mobs[i].aud.volume = mob.mobs[i].p.z == playerBuilder.self.p.z ? vol : vol / 2f;
        }
    }

    //volume -10: the plain sound volume (UI sounds)
    public static void PlaySound(AudioClip clip, float volume = -10)
    {
        if (self == null)
            return;
        // -10 marks the default, so a caller passing -10 explicitly also gets the plain sound
        // volume.
        if (volume == -10)
            volume = options.soundVolume * options.masterVolume;
        self.sound.PlayOneShot(clip, volume);
    }

    //name: path under Resources/Audio
    public static void PlaySound(string name, float volume = -10)
    {
        PlaySound(Resources.Load("Audio/" + name) as AudioClip, volume);
    }

    public static void PlaySoundPitched(string name, float pitch)
    {
        AudioClip clip = Resources.Load("Audio/" + name) as AudioClip;
        if (self == null)
            return;
        // Pitch is set on its own source, so changing it leaves the plain sound source at normal
        // pitch.
        self.pitched.pitch = pitch;
        self.pitched.PlayOneShot(clip, options.soundVolume * options.masterVolume);
    }

    //force: replace what is playing; else the track starts only if none is playing
    public void newSoundtrack(AudioClip clip, bool force = true)
    {
        bool success;
        newSoundtrack(clip, force, out success);
    }

    public void newSoundtrack(AudioClip clip, bool force, out bool success)
    {
        // Without force, a track already playing is left alone and success comes back false.
        success = force || !music.isPlaying;
        if (!success)
            return;
        music.Stop();
        music.clip = clip;
        music.volume = options.musicVolume * options.masterVolume;
        music.Play();
    }

    public void ExitAllSounds()
    {
        music.Stop();
        sound.Stop();
        pitched.Stop();
        SoundSources.RemoveAll(s => s == null);
        for (int i = 0; i < SoundSources.Count; i++)
        {
            SoundSources[i].Stop();
        }
    }
}
