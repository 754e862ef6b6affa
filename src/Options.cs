/*
 * Each setting reads and writes its own PlayerPrefs key and falls back to a fixed default when
 * that key is absent. Booleans go through GetBool and SetBool, which store them as integers. A
 * setter only stores its value: the quality, screen, input and language are changed only when Save
 * or Load runs Apply. Apply reads every property back, so what it applies is always what is
 * stored.
 */
using System;
using System.Linq;
using SmartLocalization;
using UnityEngine;

/// <summary>
/// The player's settings, kept in PlayerPrefs like CustomGameOptions: each setter stores its value
/// at once, Save writes them to disk and applies them, and Load applies the stored ones to the
/// screen, the quality settings and the language. A setting never set reads as its default (the
/// defaults match OptionsBehavior's reset).
/// </summary>
public static class Options
{
    public const string LanguageDefault = "en";

    /// <summary>
    /// A negative value means the engine's level has not been captured yet. The getter fills it in
    /// on the first read.
    /// </summary>
    private static int qualityDefault = -1;

    /// <summary>
    /// The quality level the engine ran at before the options first touched it.
    /// </summary>
    public static int QualityDefault
    {
        get
        {
            // The Quality getter passes this default as an argument, so it is evaluated on every
            // read. That means the first Apply captures the engine's level before SetQualityLevel
            // changes it.
            if (qualityDefault < 0)
            {
                qualityDefault = QualitySettings.GetQualityLevel();
            }
            return qualityDefault;
        }
    }

    /// <summary>
    /// Applies the stored graphics and language settings.
    /// </summary>
    public static void Load()
    {
        Apply();
    }

    /// <summary>
    /// Writes the settings to disk and applies them.
    /// </summary>
    public static void Save()
    {
        // Writing to disk comes first, so the values are stored even if applying them throws.
        PlayerPrefs.Save();
        Apply();
    }

    private static void Apply()
    {
        // Passing true also applies the level's expensive changes at once.
        QualitySettings.SetQualityLevel(Quality, true);
        // A value of 1 waits for every vertical blank; 0 turns vertical sync off.
        QualitySettings.vSyncCount = VSync ? 1 : 0;
        Startup.UpdateInput(Keyboard);

        var resolution = Resolution;
        // If the width or height is zero or less, the screen resolution is left as it is.
        if (resolution.width > 0 && resolution.height > 0)
        {
            Screen.SetResolution(resolution.width, resolution.height, Fullscreen, resolution.refreshRate);
        }

        var languageManager = LanguageManager.Instance;
        string language = Language;
        // A stored code that is not among the supported languages is ignored, and the current
        // language stays.
        if (languageManager.GetSupportedLanguages().Any(culture => culture.languageCode == language))
        {
            languageManager.ChangeLanguage(language);
        }
    }

    private static bool GetBool(string key, bool defaultValue)
    {
        // Any nonzero integer reads as true. The default is turned into 1 or 0 the same way, so a
        // missing key gives back defaultValue.
        return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) != 0;
    }

    private static void SetBool(string key, bool value)
    {
        PlayerPrefs.SetInt(key, value ? 1 : 0);
    }

    // Graphics

    public static int Quality
    {
        // Falls back to QualityDefault, the engine's own level, until a quality is stored.
        get { return PlayerPrefs.GetInt("options_quality", QualityDefault); }
        set { PlayerPrefs.SetInt("options_quality", value); }
    }

    /// <summary>
    /// The screen's current resolution until one is stored; a stored refresh rate of 0 means any.
    /// </summary>
    public static Resolution Resolution
    {
        get
        {
            // Only the width key is checked, because the setter always writes all three keys
            // together.
            if (!PlayerPrefs.HasKey("options_resolution_width"))
            {
                // With nothing stored, Apply sends the display's current size back with the stored
                // fullscreen flag.
                return Screen.currentResolution;
            }
            return new Resolution
            {
                width = PlayerPrefs.GetInt("options_resolution_width"),
                height = PlayerPrefs.GetInt("options_resolution_height"),
                refreshRate = PlayerPrefs.GetInt("options_resolution_refreshrate"),
            };
        }
        set
        {
            PlayerPrefs.SetInt("options_resolution_width", value.width);
            PlayerPrefs.SetInt("options_resolution_height", value.height);
            PlayerPrefs.SetInt("options_resolution_refreshrate", value.refreshRate);
        }
    }

    public static bool Fullscreen
    {
        get { return GetBool("options_fullscreen", true); }
        set { SetBool("options_fullscreen", value); }
    }

    public static bool VSync
    {
        get { return GetBool("options_vsync", false); }
        set { SetBool("options_vsync", value); }
    }

    public static bool Antialias
    {
        get { return GetBool("options_antialias", true); }
        set { SetBool("options_antialias", value); }
    }

    // Gameplay

    public static string Language
    {
        // Apply switches to the stored language only if the language manager supports it.
        get { return PlayerPrefs.GetString("options_language", LanguageDefault); }
        set { PlayerPrefs.SetString("options_language", value); }
    }

    public static bool Tooltips
    {
        get { return GetBool("options_tooltips", true); }
        set { SetBool("options_tooltips", value); }
    }

    public static bool Tutorial
    {
        get { return GetBool("options_tutorial", true); }
        set { SetBool("options_tutorial", value); }
    }

    public static bool PlayIntro
    {
        get { return GetBool("options_playintro", true); }
        set { SetBool("options_playintro", value); }
    }

    public static bool InvertedMouseDrag
    {
        get { return GetBool("options_invertedmousedrag", false); }
        set { SetBool("options_invertedmousedrag", value); }
    }

    public static bool SymbolSubtitles
    {
        get { return GetBool("options_symbolsubtitles", true); }
        set { SetBool("options_symbolsubtitles", value); }
    }

    public static bool CreationHelper
    {
        get { return GetBool("options_creationhelper", true); }
        set { SetBool("options_creationhelper", value); }
    }

    public static bool CmdTabletTooltip
    {
        get { return GetBool("options_cmdtablettooltip", true); }
        set { SetBool("options_cmdtablettooltip", value); }
    }

    public static bool TerrainTooltip
    {
        get { return GetBool("options_terraintooltip", false); }
        set { SetBool("options_terraintooltip", value); }
    }

    public static float MouseDragSpeed
    {
        get { return PlayerPrefs.GetFloat("options_mousedragspeed", 200.0f); }
        set { PlayerPrefs.SetFloat("options_mousedragspeed", value); }
    }

    public static float ZoomSpeed
    {
        get { return PlayerPrefs.GetFloat("options_zoomspeed", 1000.0f); }
        set { PlayerPrefs.SetFloat("options_zoomspeed", value); }
    }

    public static float UIScale
    {
        get { return PlayerPrefs.GetFloat("options_uiscale", 0.63125f); }
        set { PlayerPrefs.SetFloat("options_uiscale", value); }
    }

    /// <summary>
    /// The index of the keyboard layout chosen in the options screen.
    /// </summary>
    public static int Keyboard
    {
        // Apply passes this index to Startup.UpdateInput; 0 is the default.
        get { return PlayerPrefs.GetInt("options_keyboard", 0); }
        set { PlayerPrefs.SetInt("options_keyboard", value); }
    }

    /// <summary>
    /// Bulletin switches. City and commandment bulletins are on by default; follower, nature and
    /// project bulletins are off.
    /// </summary>
    public static bool EnableCityBulletin
    {
        get { return GetBool("options_bulletin_city", true); }
        set { SetBool("options_bulletin_city", value); }
    }

    public static bool EnableFollowerBulletin
    {
        get { return GetBool("options_bulletin_follower", false); }
        set { SetBool("options_bulletin_follower", value); }
    }

    public static bool EnableNatureBulletin
    {
        get { return GetBool("options_bulletin_nature", false); }
        set { SetBool("options_bulletin_nature", value); }
    }

    public static bool EnableCommandmentBulletin
    {
        get { return GetBool("options_bulletin_commandment", true); }
        set { SetBool("options_bulletin_commandment", value); }
    }

    public static bool EnableProjectBulletin
    {
        get { return GetBool("options_bulletin_project", false); }
        set { SetBool("options_bulletin_project", value); }
    }

    // Sound, normalized 0..1 (see AudioVolume)

    public static float SoundMaster
    {
        get { return PlayerPrefs.GetFloat("options_sound_master", 1.0f); }
        set { PlayerPrefs.SetFloat("options_sound_master", value); }
    }

    public static float SoundMusic
    {
        get { return PlayerPrefs.GetFloat("options_sound_music", 0.646f); }
        set { PlayerPrefs.SetFloat("options_sound_music", value); }
    }

    public static float SoundEffects
    {
        get { return PlayerPrefs.GetFloat("options_sound_effects", 1.0f); }
        set { PlayerPrefs.SetFloat("options_sound_effects", value); }
    }

    // Twitch

    public static string TwitchToken
    {
        get { return PlayerPrefs.GetString("options_twitch_token", string.Empty); }
        set { PlayerPrefs.SetString("options_twitch_token", value); }
    }

    /// <summary>
    /// Seconds a vote stays open.
    /// </summary>
    public static int TwitchPollDuration
    {
        get { return PlayerPrefs.GetInt("options_twitch_pollduration", 40); }
        set { PlayerPrefs.SetInt("options_twitch_pollduration", value); }
    }

    public static bool TwitchSubWeightOn
    {
        get { return GetBool("options_twitch_subweighton", false); }
        set { SetBool("options_twitch_subweighton", value); }
    }

    public static int TwitchSubVoteWeight
    {
        get { return PlayerPrefs.GetInt("options_twitch_subvoteweight", 2); }
        set { PlayerPrefs.SetInt("options_twitch_subvoteweight", value); }
    }

    public static bool TwitchVoteMessagesOn
    {
        get { return GetBool("options_twitch_votemessages", true); }
        set { SetBool("options_twitch_votemessages", value); }
    }

    public static bool TwitchHeavyMessagesOn
    {
        get { return GetBool("options_twitch_heavymessages", false); }
        set { SetBool("options_twitch_heavymessages", value); }
    }

    public static bool TwitchLightMessagesOn
    {
        get { return GetBool("options_twitch_lightmessages", true); }
        set { SetBool("options_twitch_lightmessages", value); }
    }

    /// <summary>
    /// How long a viewer may stay silent before being dropped (10 minutes unless stored).
    /// </summary>
    public static TimeSpan TwitchViewerInactivityTime
    {
        // Stored as a float number of minutes, so fractions are kept: 2.5 gives 2 minutes 30
        // seconds. There is no setter, so only code that writes the key directly can change it.
        get { return TimeSpan.FromMinutes(PlayerPrefs.GetFloat("options_twitch_viewerinactivityminutes", 10f)); }
    }
}
