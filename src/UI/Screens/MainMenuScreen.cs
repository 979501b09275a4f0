/*
 * Builds the title menu: a container with a title label, a version label and a column of six
 * buttons made by UIFactory.MenuButton, each wired to raise one of the six events below. The click
 * handlers read the event field at click time through a null-conditional invoke, so listeners can
 * subscribe after construction, and a click with no listener does nothing.
 */
using System;
using UnityEngine;
using UnityEngine.UIElements;
using UI.Components;

namespace UI.Screens
{
    /// <summary>
    /// Title menu. Each button only raises an event, so the listener decides what the button does.
    /// </summary>
    public class MainMenuScreen : UIScreen
    {
        public event Action OnPlay;
        public event Action OnSettings;
        public event Action OnControls;
        public event Action OnAbilities;
        public event Action OnCredits;
        public event Action OnQuit;

        public MainMenuScreen() : base("main-menu")
        {
            var container = new VisualElement();
            container.AddToClassList("main-menu__container");

            // Display strings are fixed here, not localized.
            var title = new Label("PROTOCOL X14");
            title.AddToClassList("main-menu__title");
            container.Add(title);

            var version = new Label("v0.1.0");
            version.AddToClassList("main-menu__version");
            container.Add(version);

            // Buttons are added in the order below, which sets their order in the column.
            var buttons = new VisualElement();
            buttons.AddToClassList("main-menu__buttons");

            // PLAY receives initial focus so keyboard or gamepad navigation starts here.
            var playButton = UIFactory.MenuButton("PLAY", focused: true, onClick: () => OnPlay?.Invoke());
            buttons.Add(playButton);

            var settingsButton = UIFactory.MenuButton("SETTINGS", onClick: () => OnSettings?.Invoke());
            buttons.Add(settingsButton);

            var controlsButton = UIFactory.MenuButton("CONTROLS", onClick: () => OnControls?.Invoke());
            buttons.Add(controlsButton);

            var abilitiesButton = UIFactory.MenuButton("ABILITIES", onClick: () => OnAbilities?.Invoke());
            buttons.Add(abilitiesButton);

            var creditsButton = UIFactory.MenuButton("CREDITS", onClick: () => OnCredits?.Invoke());
            buttons.Add(creditsButton);

            // QUIT only raises OnQuit; closing the application is left to whichever handler
            // subscribes.
            var quitButton = UIFactory.MenuButton("QUIT", onClick: () => OnQuit?.Invoke());
            buttons.Add(quitButton);

            // The button column is added after the title and version labels, so it follows them
            // inside the container.
            container.Add(buttons);
            Add(container);
        }
    }
}
