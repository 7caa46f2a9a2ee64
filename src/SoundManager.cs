/*
 * Plays sound effects and music on two AudioSources, picking clips by index. Effects obey
 * GameSettings.sound and music obeys GameSettings.music. Every play first sets the source's volume
 * from GameSettings.volume.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    public AudioSource effectsSource;
    public AudioSource musicSource;
    // Effects by index: 5 the door opening, 6 the door closing.
    public AudioClip[] sounds;
    // Tracks by index: 1 plays in a level.
    public AudioClip[] music;
    public AudioClip carSelectedSound;

    public void PlaySound(int index)
    {
        if (GameSettings.sound)
        {
            Play(effectsSource, sounds[index]);
        }
    }
    public void PlayMusic(int index)
    {
        // The clip is stored even when music is off, so a later StartMusic can play it.
        musicSource.clip = music[index];
        StartMusic();
    }
    public void StartMusic()
    {
        if (GameSettings.music)
        {
            Play(musicSource, musicSource.clip);
        }
    }
    public void CarSelected()
    {
        if (GameSettings.sound)
        {
            Play(effectsSource, carSelectedSound);
        }
    }
    void Play(AudioSource source, AudioClip clip)
    {
        source.clip = clip;
        source.volume = GameSettings.volume;
        source.Play();
    }
}
