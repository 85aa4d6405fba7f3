/*
 * Keeps one music player alive across scenes and plays lobby or game music, sound effects and menu
 * clicks through static calls. These calls do nothing when no instance exists. Awake destroys any
 * later copy, so the first instance survives scene loads. Game music resumes from the position
 * saved when a fade back to the lobby began. Fades run as one coroutine on the "Music" mixer
 * parameter, and starting a fade stops any fade still in progress.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;

public class MusicManager : MonoBehaviour
{
    /// <summary>
    /// The single instance the static methods use. The first Awake sets it.
    /// </summary>
    private static MusicManager instance;
    
    [Header("---------- Audio Sources ----------")]
    [SerializeField] private AudioMixer audioMixer;
    public AudioSource musicSource;
    public AudioSource SFXSource;
    
    [Header("---------- Clips ----------")]
    public AudioClip lobby;
    public AudioClip game;
    public AudioClip alertClip;
    
    [Header("---------- Menu Clips ----------")]
    public AudioClip buttonPress;
    public AudioClip changeSlider;
    
    /// <summary>
    /// Lets SwitchToGameMusic return early when the game track is already flagged as playing, so
    /// the track isn't restarted.
    /// </summary>
    private bool playingGameMusic = false;
    
    /// <summary>
    /// Playback position of the game track, in seconds. FadeToLobbyCoroutine stores it and the game
    /// track restores it when it starts again.
    /// </summary>
    private float savedGameMusicTime = 0f;
    
    private Coroutine fadeCoroutine;
    
    [SerializeField] AudioMixerGroup sfxMixerGroup;

    void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(this.gameObject);
            return;
        }
        
        instance = this;
        DontDestroyOnLoad(this.gameObject);
    }
    
    private void Start()
    {
        SwitchToLobbyMusic();
    }
    
    private void SwitchToGameMusic()
    {
        if (playingGameMusic)
        {
            return;
        }
        
        playingGameMusic = true;
        musicSource.Stop();
        musicSource.clip = game;
        // Resumes where the game track was left; it is 0 until a lobby fade has saved a position.
        musicSource.time = savedGameMusicTime;
        musicSource.loop = true;
        musicSource.Play();
    }
    
    private void SwitchToLobbyMusic()
    {
        playingGameMusic = false;
        musicSource.Stop();
        musicSource.clip = lobby;
        musicSource.loop = true;
        musicSource.Play();
    }
    
    private void PlaySound(AudioClip clip, float pitch)
    {
        // Each sound gets its own short-lived GameObject and AudioSource, so overlapping sounds
        // don't cut each other off.
        GameObject tempGO = new GameObject("TempAudio");
        AudioSource audioSource = tempGO.AddComponent<AudioSource>();
        audioSource.outputAudioMixerGroup = sfxMixerGroup;
        audioSource.clip = clip;
        audioSource.pitch = pitch;
        audioSource.Play();
        // A higher pitch finishes sooner, so the lifetime is the clip length divided by pitch: a 1
        // s clip at pitch 2 is removed after 0.5 s.
        Destroy(tempGO, clip.length / pitch);
    }

    private void PlayMenuSound(bool isButton)
    {
        if (isButton)
        {
            PlaySound(buttonPress, Random.Range(1, 1));
        }
        else
        {
            PlaySound(changeSlider, Random.Range(1, 1));
        }
    }

    
    public static void FadeToLobbyMusic()
    {
        if (instance == null)
        {
            return;
        }
        if (instance.fadeCoroutine != null)
        {
            instance.StopCoroutine(instance.fadeCoroutine);
        }
        
        instance.fadeCoroutine = instance.StartCoroutine(instance.FadeToLobbyCoroutine());
    }
    
    public static void FadeToGameMusic()
    {
        if (instance == null) {
            return;
        }
        if (instance.fadeCoroutine != null)
        {
            instance.StopCoroutine(instance.fadeCoroutine);
        }
        
        instance.fadeCoroutine = instance.StartCoroutine(instance.FadeToGameCoroutine());
    }
    
    public static void SwitchToMusic(string musicType)
    {
        if (instance != null)
        {
            // Any string other than "Game", "Lobby" or "Stop" is ignored.
            if (musicType == "Game")
            {
                instance.SwitchToGameMusic();
            }
            else if (musicType == "Lobby")
            {
                instance.SwitchToLobbyMusic();
            }
            else if (musicType == "Stop")
            {
                instance.musicSource.Stop();
            }
        }
    }
        
    public static void PlaySFX(AudioClip audio, float min, float max)
    {
        if (instance != null) {
            // Each call picks its own pitch between min and max, so repeated effects vary.
            instance.PlaySound(audio, Random.Range(min, max));
        }
    }
    
    public static void Alert()
    {
        if (instance != null) {
            instance.PlaySound(instance.alertClip, 1);
        }
    }
    
    public static void MenuSFX(bool isButton) 
    {
        if (instance != null) {
            instance.PlayMenuSound(isButton);
        }
    }
    
    private IEnumerator FadeToLobbyCoroutine()
    {
        
        // Saved before the fade starts so the game track can later resume where it stopped.
        savedGameMusicTime = musicSource.time;
        playingGameMusic = false;

        // Mixer values are in decibels, and -80 dB acts as silence. A new clip stops the source,
        // so the swap waits until the old track has faded out.
        yield return FadeVolume(PlayerPrefs.GetFloat("MusicVolume"), -80f, 0.5f);

        musicSource.clip = lobby;
        musicSource.loop = true;
        musicSource.Play();

        yield return FadeVolume(-80f, PlayerPrefs.GetFloat("MusicVolume"), 1.5f);
    }

    private IEnumerator FadeToGameCoroutine()
    {
        playingGameMusic = true;

        yield return FadeVolume(PlayerPrefs.GetFloat("MusicVolume"), -80f, 0.5f);

        musicSource.clip = game;
        musicSource.time = savedGameMusicTime;
        musicSource.loop = true;
        musicSource.Play();

        yield return FadeVolume(-80f, PlayerPrefs.GetFloat("MusicVolume"), 1.5f);
    }

    /// <summary>
    /// Sets the mixer value once per frame using unscaled time, so fades still run while
    /// Time.timeScale is zero. The loop stops short of the target, so the last SetFloat puts it
    /// exactly there. Example: a 0.5 s fade from 0 to -80 sets -40 at 0.25 s.
    /// </summary>
    private IEnumerator FadeVolume(float startVolume, float targetVolume, float duration)
    {
        float time = 0;
        while (time < duration)
        {
            audioMixer.SetFloat("Music", Mathf.Lerp(startVolume, targetVolume, time / duration));
            time += Time.unscaledDeltaTime;
            yield return null;
        }
        audioMixer.SetFloat("Music", targetVolume);
    }
}
