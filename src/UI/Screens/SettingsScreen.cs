/*
 * Builds a settings overlay whose sliders start from PlayerPrefs and whose display dropdowns start
 * from the engine's current screen and quality state. Nothing is written while the user edits.
 * ApplySettings, run by APPLY, stores the slider values and vsync count and pushes resolution,
 * window mode, quality and vsync to the engine. It also sets the listener volume and calls the
 * injected music-volume callback. BACK only raises OnBack, so edits that were not applied are
 * never saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UI.Components;
using UnityEngine;
using UnityEngine.UIElements;

namespace UI.Screens
{
    // Что: экран настроек: громкость, чувствительность мыши, разрешение, режим экрана, качество и вертикальная синхронизация.
    // Ценность: значения сохраняются в PlayerPrefs и применяются по кнопке APPLY.
    public class SettingsScreen : UIScreen
    {
        /// <summary>
        /// Shared by the music slider's creation and LoadSettings so both fall back to the same 0.3
        /// when no value is stored.
        /// </summary>
        private const float DefaultMusicVolume = 0.3f;

        /// <summary>
        /// Raised by BACK; the screen does not hide itself, so the subscriber decides what happens
        /// next.
        /// </summary>
        public event Action OnBack;

        // Game-system controls: volume + sensitivity.
        private readonly Slider _masterVolume;
        private readonly Slider _sfxVolume;
        private readonly Slider _musicVolume;
        private readonly Slider _mouseSensitivity;
        /// <summary>
        /// Receives the music slider value on apply; if it is null that step is skipped.
        /// </summary>
        private readonly Action<float> _setMusicVolume;

        // Display settings (owned by the engine).
        private readonly DropdownField _resolution;
        private readonly DropdownField _fullscreen;
        private readonly DropdownField _quality;
        private readonly DropdownField _vsync;
        /// <summary>
        /// One entry per distinct size; it is only used to build the dropdown labels, since
        /// ApplySettings parses the chosen label back into numbers.
        /// </summary>
        private readonly List<Resolution> _resolutions;

        public SettingsScreen(Action<float> setMusicVolume) : base("settings-screen")
        {
            _setMusicVolume = setMusicVolume;

            AddToClassList("screen--overlay");

            // Central panel.
            var panel = new VisualElement();
            panel.AddToClassList("settings-screen__panel");

            var title = new Label("SETTINGS");
            title.AddToClassList("settings-screen__title");
            panel.Add(title);

            var scroll = new ScrollView(ScrollViewMode.Vertical);
            scroll.AddToClassList("settings-screen__scroll");

            // Audio & controls (game systems).
            AddSectionLabel(scroll, "AUDIO");
            _masterVolume = CreateSlider(scroll, "Master Volume", "master_volume", 0.8f);
            _sfxVolume = CreateSlider(scroll, "SFX Volume", "sfx_volume", 1.0f);
            _musicVolume = CreateSlider(scroll, "Music Volume", "music_volume", DefaultMusicVolume);

            AddSectionLabel(scroll, "CONTROLS");
            _mouseSensitivity = CreateSlider(scroll, "Mouse Sensitivity", "mouse_sensitivity", 0.5f);

            // Display.
            AddSectionLabel(scroll, "DISPLAY");
            // Modes that share a size collapse to the one with the highest refresh rate; for
            // example, 1920x1080 at 60 Hz and at 144 Hz become a single 1920x1080 entry.
            _resolutions = Screen.resolutions
                .GroupBy(r => (r.width, r.height))
                .Select(g => g.OrderByDescending(r => r.refreshRateRatio.value).First())
                .ToList();
            var resNames = _resolutions.Select(r => $"{r.width}x{r.height}").ToList();

            _resolution = CreateDropdown(scroll, "Resolution", resNames);
            // Preselects the current window size in the same "WxH" format as the labels.
            _resolution.value = $"{Screen.width}x{Screen.height}";

            _fullscreen = CreateDropdown(scroll, "Fullscreen", new List<string> { "Fullscreen", "Windowed", "Borderless" });
            // Any mode other than exclusive fullscreen or windowed, such as a maximized window, is
            // shown as Borderless.
            _fullscreen.value = Screen.fullScreenMode switch
            {
                FullScreenMode.ExclusiveFullScreen => "Fullscreen",
                FullScreenMode.Windowed => "Windowed",
                _ => "Borderless",
            };

            _quality = CreateDropdown(scroll, "Quality", QualitySettings.names.ToList());
            _quality.value = QualitySettings.names[QualitySettings.GetQualityLevel()];

            // Re-reads the sliders already seeded in CreateSlider and restores the stored vsync
            // count before the user sees the screen, so the VSync dropdown below shows it.
            LoadSettings();

            _vsync = CreateDropdown(scroll, "VSync", new List<string> { "Off", "Every V-Blank", "Every Second V-Blank" });
            _vsync.value = QualitySettings.vSyncCount switch
            {
                1 => "Every V-Blank",
                2 => "Every Second V-Blank",
                _ => "Off",
            };

            panel.Add(scroll);

            // Buttons.
            var buttons = new VisualElement();
            buttons.AddToClassList("settings-screen__buttons");

            var applyBtn = UIFactory.MenuButton("APPLY", isPrimary: true, ApplySettings);
            buttons.Add(applyBtn);

            var backBtn = UIFactory.MenuButton("BACK", isPrimary: false, () => OnBack?.Invoke());
            buttons.Add(backBtn);

            panel.Add(buttons);
            Add(panel);
        }

        private static void AddSectionLabel(VisualElement parent, string text)
        {
            var label = new Label(text);
            label.AddToClassList("settings-screen__section");
            parent.Add(label);
        }

        private static Slider CreateSlider(VisualElement parent, string label, string key, float defaultValue)
        {
            var row = new VisualElement();
            row.AddToClassList("settings-screen__row");

            var lbl = new Label(label);
            lbl.AddToClassList("settings-screen__label");
            row.Add(lbl);

            // The 0..1 range is set in the constructor before the value,
            // so the stored value is not clamped to the default range.
            var slider = new Slider(0f, 1f)
            {
                value = PlayerPrefs.GetFloat(key, defaultValue)
            };
            slider.AddToClassList("settings-slider");
            row.Add(slider);

            parent.Add(row);
            return slider;
        }

        /// <summary>
        /// The first choice is selected at first; each caller overwrites it with the current engine
        /// value.
        /// </summary>
        private static DropdownField CreateDropdown(VisualElement parent, string label, List<string> choices)
        {
            var row = new VisualElement();
            row.AddToClassList("settings-screen__row");

            var lbl = new Label(label);
            lbl.AddToClassList("settings-screen__label");
            row.Add(lbl);

            var dropdown = new DropdownField(choices, 0);
            dropdown.AddToClassList("settings-dropdown");
            row.Add(dropdown);

            parent.Add(row);
            return dropdown;
        }

        /// <summary>
        /// Uses the same keys and defaults as the CreateSlider calls, so the sliders end up at the
        /// values they already hold.
        /// </summary>
        private void LoadSettings()
        {
            _masterVolume.value = PlayerPrefs.GetFloat("master_volume", 0.8f);
            _sfxVolume.value = PlayerPrefs.GetFloat("sfx_volume", 1.0f);
            _musicVolume.value = PlayerPrefs.GetFloat("music_volume", DefaultMusicVolume);
            _mouseSensitivity.value = PlayerPrefs.GetFloat("mouse_sensitivity", 0.5f);

            // The other display dropdowns keep the current runtime value;
            // only the stored vsync setting is restored here.
            if (PlayerPrefs.HasKey("vsync"))
            {
                // Applies the stored count to the engine as soon as the screen is built, not only
                // on APPLY.
                QualitySettings.vSyncCount = PlayerPrefs.GetInt("vsync");
            }
        }

        private void ApplySettings()
        {
            // Game-system settings (read by the systems that own them).
            PlayerPrefs.SetFloat("master_volume", _masterVolume.value);
            PlayerPrefs.SetFloat("sfx_volume", _sfxVolume.value);
            PlayerPrefs.SetFloat("music_volume", _musicVolume.value);
            PlayerPrefs.SetFloat("mouse_sensitivity", _mouseSensitivity.value);

            // Display settings apply through the engine.
            var parts = _resolution.value.Split('x');
            // A label like "1280x720" splits into 1280 and 720. If the value has no single 'x', or
            // either part is not an integer, both resolution and window mode stay unchanged.
            if (parts.Length == 2
                && int.TryParse(parts[0], out var width)
                && int.TryParse(parts[1], out var height))
            {
                // Borderless maps to FullScreenWindow, the inverse of the constructor's mapping.
                var mode = _fullscreen.value == "Fullscreen" ? FullScreenMode.ExclusiveFullScreen
                    : _fullscreen.value == "Windowed" ? FullScreenMode.Windowed
                    : FullScreenMode.FullScreenWindow;
                Screen.SetResolution(width, height, mode);
            }

            // Looks the name up again because the dropdown holds text; -1 means no match, and the
            // quality level stays as it is.
            var qualityIndex = Array.IndexOf(QualitySettings.names, _quality.value);
            if (qualityIndex >= 0)
            {
                QualitySettings.SetQualityLevel(qualityIndex);
            }

            QualitySettings.vSyncCount = _vsync.value switch
            {
                "Every V-Blank" => 1,
                "Every Second V-Blank" => 2,
                _ => 0,
            };
            // Stores the count just given to the engine so LoadSettings restores it the next time
            // the screen is built.
            PlayerPrefs.SetInt("vsync", QualitySettings.vSyncCount);

            // Game systems pick the values up immediately.
            AudioListener.volume = _masterVolume.value;
            _setMusicVolume?.Invoke(_musicVolume.value);

            // Flushes the PlayerPrefs writes above to storage before the toast confirms them.
            PlayerPrefs.Save();
            HUDController.ShowToast("Settings applied", ToastType.Success);
        }
    }
}
