/*
 * Loads saved audio and control settings into the options UI at Start and saves each later change
 * to PlayerPrefs. Volumes are mixer decibel values. They are written to the "Music" and "SFX"
 * mixer parameters and to the PlayerPrefs keys that MusicManager's fades read back. loadingPrefs
 * stays true until the end of the first frame. The callbacks that loading fires therefore play no
 * click sound, and the slider handlers also skip reapplying the value.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SettingSaver : MonoBehaviour
{
    [SerializeField] private AudioMixer audioMixer;
    [SerializeField] private Slider musicSlider;
    [SerializeField] private Slider SFXSlider;
    [SerializeField] private Toggle turningToggle;
    [SerializeField] private Toggle mouseToggle;
    [SerializeField] private Toggle rotateToggle;
    private bool loadingPrefs = true;

    void Start()
    {
        if (PlayerPrefs.HasKey("MusicVolume"))
        {
            LoadMusicVolume();
        }
        else
        {
            // With no saved value, the slider's current value becomes the stored volume.
            ApplyMusicVolume(musicSlider.value);
        }

        if (PlayerPrefs.HasKey("SFXVolume"))
        {
            LoadSFXVolume();
        }
        else
        {
            ApplySFXVolume(SFXSlider.value);
        }

        if (PlayerPrefs.HasKey("PreciseTurning"))
        {
            LoadTurningToggle();
        }
        else
        {
            // A missing toggle key is created as off, and the toggle itself is left untouched.
            PlayerPrefs.SetInt("PreciseTurning", 0);
        }
        
        if (PlayerPrefs.HasKey("AlwaysRotate"))
        {
            LoadAlwaysRotateToggle();
        }
        else
        {
            PlayerPrefs.SetInt("AlwaysRotate", 0);
        }

        if (PlayerPrefs.HasKey("MouseDisabled"))
        {
            LoadMouseToggle();
        }
        else
        {
            PlayerPrefs.SetInt("MouseDisabled", 0);
        }
        
        StartCoroutine(FinishLoading());
    }
    
    IEnumerator FinishLoading() {
        // Waiting to the end of the frame lets the UI callbacks fired by the loaded values run
        // while loadingPrefs is still true.
        yield return new WaitForEndOfFrame();
        loadingPrefs = false;
    }

    private void ApplyMusicVolume(float volume)
    {
        // Anything below -50 snaps to -80, so the bottom of the slider range mutes fully. For
        // example, -55 is stored as -80, while -50 stays -50.
        if (volume < -50)
        {
            volume = -80f;
        }
        audioMixer.SetFloat("Music", volume);
        PlayerPrefs.SetFloat("MusicVolume", volume);
    }

    private void ApplySFXVolume(float volume)
    {
        if (volume < -50)
        {
            volume = -80f;
        }
        audioMixer.SetFloat("SFX", volume);
        PlayerPrefs.SetFloat("SFXVolume", volume);
    }

    public void SetMusicVolume()
    {
        if (loadingPrefs) {
            return;
        }
        
        float volume = musicSlider.value;
        MusicManager.MenuSFX(false);
        ApplyMusicVolume(volume);
    }

    public void SetSFXVolume()
    {
        if (loadingPrefs) {
            return;
        }

        float volume = SFXSlider.value;
        MusicManager.MenuSFX(false);
        ApplySFXVolume(volume);
    }

    private void LoadMusicVolume()
    {
        float volume = PlayerPrefs.GetFloat("MusicVolume");
        // Setting the slider can fire its change callback. SetMusicVolume ignores that call while
        // loading, and the value is applied directly on the next line.
        musicSlider.value = volume;
        ApplyMusicVolume(volume);
    }

    private void LoadSFXVolume()
    {
        float volume = PlayerPrefs.GetFloat("SFXVolume");
        SFXSlider.value = volume;
        ApplySFXVolume(volume);
    }
    
    public void ChangeTurningToggle()
    {
        if (!loadingPrefs) {
            MusicManager.MenuSFX(true);
        }
        // The toggle state is saved even while loading; only the click sound waits for loading to
        // finish.
        PlayerPrefs.SetInt("PreciseTurning", turningToggle.isOn ? 1 : 0);
    }
    
    private void LoadTurningToggle()
    {
        turningToggle.isOn = PlayerPrefs.GetInt("PreciseTurning") == 1;
    }
    
    public void ChangeRotateToggle()
    {
        if (!loadingPrefs) {
            MusicManager.MenuSFX(true);
        }
        PlayerPrefs.SetInt("AlwaysRotate", rotateToggle.isOn ? 1 : 0);
    }
    
    public void ChangeMouseToggle()
    {
        if (!loadingPrefs) {
            MusicManager.MenuSFX(true);
        }
        PlayerPrefs.SetInt("MouseDisabled", mouseToggle.isOn ? 1 : 0);
        // Reads back the key just written, so the cursor follows mouseToggle.isOn: hidden and
        // locked when on, visible and free when off.
        if (PlayerPrefs.GetInt("MouseDisabled")==1){
            Cursor.visible = false;
            Cursor.lockState = CursorLockMode.Locked;
        } else {
            Cursor.visible = true;
            Cursor.lockState = CursorLockMode.None;
        }
    }
    
    private void LoadMouseToggle() => mouseToggle.isOn = PlayerPrefs.GetInt("MouseDisabled") == 1;
    
    private void LoadAlwaysRotateToggle() => rotateToggle.isOn = PlayerPrefs.GetInt("AlwaysRotate") == 1;
}
