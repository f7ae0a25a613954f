/*
 * Picks one of three quality presets, turns it into per-area quality levels and applies them to
 * Unity's quality index, keeping the result in static state that other code reads. Init runs once:
 * it reads the preset name stored in PlayerPrefs, or on first start picks one from the Android SDK
 * level, and applies it without storing it. SetQuality and SetBatterySaveMode follow the same
 * path, which stores the preset, sets the Unity level and raises
 * EventManager.QualitySettingsChanged. DrawDebugGUI skips presets and edits single fields of the
 * current settings.
 */
using UnityEngine;

public class QualityManager
{
    #region Static properties and functions
    /// <summary>
    /// Set before any work is done, so every later call to Init returns at once.
    /// </summary>
    private static bool _init = false;
    public enum QualityPreset
    {
        Low,
        Medium,
        High
    }
    public enum QualityLevel
    {
        Low,
        Medium,
        High
    }
    private const string qualityPresetKey = "QualityPreset";
    private const string batterySaveModeKey = "BatterySaveMode";
    /// <summary>
    /// Before Init this is the enum default, Low, and SetBatterySaveMode re-applies whatever is
    /// held here.
    /// </summary>
    private static QualityPreset _selectedQualityPreset;
    /// <summary>
    /// A struct, so the getter returns a copy; changing that copy does not change the applied
    /// settings.
    /// </summary>
    private static QualityLevelSettings _qualitySettings;
    private static bool _batterySaveMode;

    public static QualityLevelSettings qualitySettings
    {
        get
        {
            return _qualitySettings;
        }
    }

    public static QualityPreset selectedQualityPreset
    {
        get
        {
            return _selectedQualityPreset;
        }
    }

    public static bool batterySaveMode
    {
        get
        {
            return _batterySaveMode;
        }
    }

    /// <summary>
    /// Applies the saved quality preset, or a device based default on first start
    /// </summary>
    public static void Init()
    {
        if (_init)
            return;
        _init = true;

        QualityPreset preset;

        // Check if the user already uses the application
        if (PlayerPrefs.HasKey(qualityPresetKey))
        {
            preset = GetQualitySettings(PlayerPrefs.GetString(qualityPresetKey));
        }
        else // It seems like the application is starting first time
        {
            // An SDK level above 20 gives High and anything else Low; this choice is applied with
            // save false, so it is worked out again on each start until a preset is stored.
            preset = Device.GetAndoridSDKLevel() > 20 ? QualityPreset.High : QualityPreset.Low;
        }

        SetQuality(preset, _batterySaveMode, false);
    }

    private static QualityLevelSettings GetQualitySettings(QualityPreset preset, bool batterySaveMode = false)
    {
        QualityLevelSettings s = new QualityLevelSettings();

        // Medium and Low share the default branch, so both give Game Low, Particle Medium,
        // Material Medium; High gives Game Medium, Particle High, Material Medium.
        switch (preset)
        {
            case QualityPreset.High:
                s.gameQuality = QualityLevel.Medium;
                s.particleQuality = QualityLevel.High;
                s.materialQuality = QualityLevel.Medium;
                break;
            default: /// Medium & Low
                s.gameQuality = QualityLevel.Low;
                s.particleQuality = QualityLevel.Medium;
                s.materialQuality = QualityLevel.Medium;
                break;
        }

        return s;
    }

    public static void SetQuality(string presetName)
    {
        // The name is parsed to a preset first, then applied with the current battery flag and
        // stored, since save defaults to true.
        SetQuality(GetQualitySettings(presetName), _batterySaveMode);
    }

    private static void SetQuality(QualityPreset preset, bool batterySaveMode, bool save = true)
    {
        Debug.Log(" * Game Quality Preset: " + preset + " - Battery Save Mode: " + Ixtefen.Utils.ConvertToString(batterySaveMode));
        
        _selectedQualityPreset = preset;

        // Apply Qulaity Settings according to selected preset
        SetQualitySettings(GetQualitySettings(preset, batterySaveMode));

        // Store selected Quality Preset value for further calls
        if(save)
            PlayerPrefs.SetString(qualityPresetKey, preset.ToString());
    }

    /// <summary>
    /// Re-applies the current preset through SetQuality with its default save, so the preset name
    /// is written to PlayerPrefs even when save here is false; only the battery entry follows save.
    /// </summary>
    public static void SetBatterySaveMode(bool enabled, bool save = true)
    {
        _batterySaveMode = enabled;

        // Re-apply quality settings to take the battery save changes
        SetQuality(_selectedQualityPreset, enabled);

        // Save battery save status
        if (save)
            PlayerPrefs.SetString(batterySaveModeKey, Ixtefen.Utils.ConvertToShortString(enabled));
    }

    /// <summary>
    /// Applies the selected quality preset settings
    /// </summary>
    /// <param name="settings"></param>
    private static void SetQualitySettings(QualityLevelSettings settings)
    {
        _qualitySettings = settings;
        // Unity quality index 0 for Low and 1 for Medium or High; true lets Unity apply expensive
        // changes at once.
        QualitySettings.SetQualityLevel(settings.gameQuality == QualityLevel.Low ? 0 : 1, true);
        EventManager.QualitySettingsChanged(settings);
    }

    /// <summary>
    /// Get the quality settings object according to the given name
    /// </summary>
    /// <param name="type"></param>
    /// <returns>Quality Preset</returns>
    private static QualityPreset GetQualitySettings(string type)
    {
        QualityPreset qp = QualityPreset.High;
        try
        {
            // Enum.Parse is case sensitive and throws on null or unknown names; "medium", for
            // example, lands in the catch and the method returns High.
            qp = (QualityPreset)System.Enum.Parse(typeof(QualityPreset), type);
        }
        catch (System.Exception e)
        {
            Debug.LogWarning("Undefined Quality Presets: " + type + " - Message: " + e.Message);
        }
        return qp;
    }
    #endregion

    public struct QualityLevelSettings
    {
        public QualityLevel gameQuality;
        public QualityLevel particleQuality;
        public QualityLevel materialQuality;

        public QualityLevelSettings(QualityLevel aGameQuality, QualityLevel aParticleQuality, QualityLevel aMaterialQuality)
        {
            gameQuality = aGameQuality;
            particleQuality = aParticleQuality;
            materialQuality = aMaterialQuality;
        }
    }

    /// <summary>
    /// Very simple debug menu allowing to test particle effects and shader settings while the game is running
    /// </summary>
    public static void DrawDebugGUI()
    {
        // Must run inside OnGUI, since it draws with GUI.Button. Buttons are 120 by 30; origin.x
        // is 130 from the right edge, with Game at origin.x minus 240, Material at minus 120 and
        // Particle at origin.x, one row per QualityLevel from y 60.
        Vector2 size = new Vector2(120, 30);
        Vector2 origin = new Vector2(Screen.width - size.x - 10, 60);

        // Game Quality Level
        System.Array qualities = System.Enum.GetValues(typeof(QualityLevel));
        for (int i = 0; i < qualities.Length; i++)
        {
            QualityLevel quality = (QualityLevel) qualities.GetValue(i);
            if (GUI.Button(new Rect(new Vector2(origin.x - (size.x * 2), origin.y + (i * size.y)), size), "Game " + quality.ToString()))
            {
                // Copies the current struct, changes one field and re-applies it; the preset and
                // PlayerPrefs stay untouched.
                QualityLevelSettings settings = _qualitySettings;
                settings.gameQuality = quality;
                SetQualitySettings(settings);
            }
        }

        // Material Quality Level
        for (int i = 0; i < qualities.Length; i++)
        {
            QualityLevel quality = (QualityLevel) qualities.GetValue(i);
            if (GUI.Button(new Rect(new Vector2(origin.x - size.x, origin.y + (i * size.y)), size), "Material " + quality.ToString()))
            {
                QualityLevelSettings settings = _qualitySettings;
                settings.materialQuality = quality;
                SetQualitySettings(settings);
            }
        }

        // Particle Quality Level
        for (int i = 0; i < qualities.Length; i++)
        {
            QualityLevel quality = (QualityLevel) qualities.GetValue(i);
            if (GUI.Button(new Rect(new Vector2(origin.x, origin.y + (i * size.y)), size), "Particle " + quality.ToString()))
            {
                QualityLevelSettings settings = _qualitySettings;
                settings.particleQuality = quality;
                SetQualitySettings(settings);
            }
        }
    }
}
