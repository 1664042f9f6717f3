/*
 * Connects the options screen's controls to the game's quality, sound and difficulty managers.
 * Awake checks the control references, then subscribes to the apply and reset buttons and to both
 * volume controls. Start either applies options saved in PlayerPrefs or fills the controls from
 * the current settings. Apply copies every control into an OptionsData, applies it and saves it.
 * After options are applied, a flag makes Update start a coroutine that reads the settings back
 * into the controls a frame later.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class OptionsControllerComponent : MonoBehaviour
{
    #region Events

    #endregion Events

    #region Internal types

    #endregion Internal types
    #region Inspector variables

    public SimpleButtonComponent applyButton;
    public ISimpleValueComponent fullscreenValue;
    public ISimpleValueComponent vSyncValue;
    public ISimpleValueComponent resolutionValue;
    public ISimpleValueComponent qualityLevelValue;
    public ISimpleValueComponent antiAliasingValue;
    public ISimpleValueComponent volumeValue;
    public ISimpleValueComponent musicVolumeValue;
    public SimpleButtonComponent resetButton;
    public ISimpleValueComponent difficultyLevelValue;

    #endregion Inspector variables
    #region Properties

    /// <summary>
    /// Set after options are applied. Update reacts by scheduling a delayed refresh of the
    /// controls, and the coroutine clears it again.
    /// </summary>
    private bool ValuesChanged { get; set; }

    #endregion Properties
    #region Event handling

    #endregion Event handling
    #region Unity methods

    private void Awake ()
    {
        {
            if (applyButton == null)
            {
                throw new System.NullReferenceException("applyButton");
            }
            applyButton.Clicked += this.ApplyButton_Clicked;
        }

        // A missing reference throws here in Awake, so a badly set up screen fails as soon as it
        // loads rather than on the first click.
        if (fullscreenValue == null)
        {
            throw new System.NullReferenceException("fullscreenCheckbox");
        }
        if (vSyncValue == null)
        {
            throw new System.NullReferenceException("vSyncValue");
        }
        if (resolutionValue == null)
        {
            throw new System.NullReferenceException("resolutionSelection");
        }
        if (qualityLevelValue == null)
        {
            throw new System.NullReferenceException("qualityLevelValue");
        }
        if (antiAliasingValue == null)
        {
            throw new System.NullReferenceException("antialiasingValue");
        }
        if (musicVolumeValue == null)
        {
            throw new System.NullReferenceException("musicVolumeValue");
        }
        // Both volume controls push their value to the SoundManager as soon as it changes, without
        // waiting for Apply. UpdateControlsValues later reads back whatever volume was last set
        // this way.
        musicVolumeValue.ValueChanged += this.MusicVolumeValue_ValueChanged;
        if (volumeValue == null)
        {
            throw new System.NullReferenceException("volumeValue");
        }
        volumeValue.ValueChanged += this.VolumeValue_ValueChanged;
        if (resetButton == null)
        {
            throw new System.NullReferenceException("resetButton");
        }
        resetButton.Clicked += ResetButton_Clicked;
    }

    private void Start ()
    {
        // The key is the enum's name, which is the same string OptionsData builds with
        // Enum.GetName. Saved options are applied at once, but the controls are refreshed only
        // through the flag, a frame later.
        if (PlayerPrefs.HasKey(PlayerPrefsKey.OptionsData.ToString()) == true)
        {
            OptionsData optionsData = OptionsData.LoadOptionsDataFromPlayerPrefs();
            optionsData.Apply();
            this.ValuesChanged = true;
        }
        else
        {
            UpdateControlsValues();
        }
    }

    /// <summary>
    /// Reads the live settings, not saved data. Anti-aliasing is passed as a string because that
    /// control holds text, for example 4 becomes "4", and ApplyButton_Clicked parses it back with
    /// int.Parse.
    /// </summary>
    public void UpdateControlsValues ()
    {
        QualitySettingsData qualitySettings = GameRoot.Instance.QualitySettingsManager.GetQualitySettings();
        fullscreenValue.SetValue(qualitySettings.FullScreen);
        vSyncValue.SetValue(qualitySettings.VSync);
        resolutionValue.SetValue(qualitySettings.Resolution);
        qualityLevelValue.SetValue(qualitySettings.QualityLevel);
        antiAliasingValue.SetValue(qualitySettings.AntiAliasing.ToString());
        musicVolumeValue.SetValue(GameRoot.Instance.SoundManager.MusicVolume);
        volumeValue.SetValue(GameRoot.Instance.SoundManager.Volume);
        difficultyLevelValue.SetValue(GameRoot.Instance.DifficultyLevelManager.DifficultyLevel);
    }

    /// <summary>
    /// Each cast must match the boxed type that control returns (Resolution, bool, int, string,
    /// float), or the cast throws. A non-numeric anti-aliasing string makes int.Parse throw.
    /// Options are applied before they are saved. The flag makes the controls show the resulting
    /// settings on a later frame.
    /// </summary>
    private void ApplyButton_Clicked (object sender, EventArgs args)
    {
        OptionsData optionsData = new OptionsData();
        optionsData.Resolution = (Resolution)resolutionValue.GetValue();
        optionsData.FullScreen = (bool)fullscreenValue.GetValue();
        optionsData.VSync = (bool)vSyncValue.GetValue();
        optionsData.QualityLevel = (int)qualityLevelValue.GetValue();
        optionsData.AntiAliasing = int.Parse((string)antiAliasingValue.GetValue());
        optionsData.Volume = (float)volumeValue.GetValue();
        optionsData.MusicVolume = (float)musicVolumeValue.GetValue();
        optionsData.DifficultyLevel = (int)difficultyLevelValue.GetValue();
        optionsData.Apply();
        this.ValuesChanged = true;
        optionsData.SaveOptionsDataInPlayerPrefs();
    }

    /// <summary>
    /// Discards edits that were not applied by re-reading the current settings into the controls.
    /// </summary>
    private void ResetButton_Clicked (object sender, EventArgs args)
    {
        this.UpdateControlsValues();
    }

    private void VolumeValue_ValueChanged (object sender, EventArgs args)
    {
        GameRoot.Instance.SoundManager.Volume = (float)volumeValue.GetValue();
    }

    private void MusicVolumeValue_ValueChanged (object sender, EventArgs args)
    {
        GameRoot.Instance.SoundManager.MusicVolume = (float)musicVolumeValue.GetValue();
    }

    /// <summary>
    /// Runs every frame but does nothing until the flag is set.
    /// </summary>
    private void Update ()
    {
        if (this.ValuesChanged == false)
        {
            return;
        }
        StartCoroutine(WaitOneFrameAndUpdate());
    }

    /// <summary>
    /// The flag is cleared before the first yield. Otherwise Update would start another coroutine
    /// on each frame while this one waits. The controls are re-read only after the next frame has
    /// ended, so they show what the managers report then rather than right after Apply.
    /// </summary>
    private IEnumerator WaitOneFrameAndUpdate()
    {
        this.ValuesChanged = false;
        yield return null;
        yield return new WaitForEndOfFrame();
        this.UpdateControlsValues();
    }

    #endregion Unity methods
    #region Methods

    #endregion Methods
}
