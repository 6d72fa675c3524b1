/*
 * Holds the click and menu-music audio sources in one instance that is found lazily and kept
 * across scene loads. Menus play the click sound, and GameManager pauses the music when gameplay
 * starts.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    [Header("Audio Sources")]
    public AudioSource buttonClickSource;
    public AudioSource menuMusicSource;

    private static SoundManager instance;
    public static SoundManager GetInstance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<SoundManager>();
            }
            return instance;
        }
    }

    public void PlayButtonClickSound()
    {
        buttonClickSource.Play();
    }

    public void PlayMusic()
    {
        menuMusicSource.Play();
    }

    public void StopMusic()
    {
        // Pauses the source rather than stopping it; LoadSettings calls PlayMusic again in the
        // menu.
        menuMusicSource.Pause();
    }

    public void SetSoundVolume(float volume)
    {
        buttonClickSource.volume = volume;
    }

    public void SetMusicVolume(float volume)
    {
        menuMusicSource.volume = volume;
    }

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }
}
