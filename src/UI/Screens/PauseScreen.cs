/*
 * Builds the pause overlay: a panel holding a "PAUSED" title and seven menu buttons, each of which
 * raises one event through a null-conditional invoke, so a click with no subscriber does nothing.
 * The panel is the screen's only child, and the overlay class is applied before it is built.
 */
using System;
using UnityEngine;
using UnityEngine.UIElements;
using UI.Components;

namespace UI.Screens
{
    /// <summary>
    /// Pause overlay. The buttons only raise events; the listener performs resume, restart and
    /// navigation.
    /// </summary>
    public class PauseScreen : UIScreen
    {
        /// <summary>
        /// There is one event per button. OnRestart is declared second, but its button sits fifth,
        /// because the order of panel.Add calls sets the layout, not the order of these
        /// declarations.
        /// </summary>
        public event Action OnResume;
        public event Action OnRestart;
        public event Action OnSettings;
        public event Action OnControls;
        public event Action OnAbilities;
        public event Action OnMainMenu;
        public event Action OnQuit;

        public PauseScreen() : base("pause-screen")
        {
            AddToClassList("screen--overlay");

            var panel = new VisualElement();
            panel.AddToClassList("pause-screen__panel");

            var title = new Label("PAUSED");
            title.AddToClassList("pause-screen__title");
            panel.Add(title);

            // RESUME takes the initial focus so confirming right away returns to the game. The
            // button order here sets the navigation order.
            var resumeButton = UIFactory.MenuButton("RESUME", focused: true, onClick: () => OnResume?.Invoke());
            panel.Add(resumeButton);

            var settingsButton = UIFactory.MenuButton("SETTINGS", onClick: () => OnSettings?.Invoke());
            panel.Add(settingsButton);

            var controlsButton = UIFactory.MenuButton("CONTROLS", onClick: () => OnControls?.Invoke());
            panel.Add(controlsButton);

            var abilitiesButton = UIFactory.MenuButton("ABILITIES", onClick: () => OnAbilities?.Invoke());
            panel.Add(abilitiesButton);

            // RESTART only raises OnRestart; resetting the game state is up to the handler.
            var restartButton = UIFactory.MenuButton("RESTART", onClick: () => OnRestart?.Invoke());
            panel.Add(restartButton);

            // MAIN MENU and QUIT raise separate events, so a listener can return to the title
            // without exiting.
            var mainMenuButton = UIFactory.MenuButton("MAIN MENU", onClick: () => OnMainMenu?.Invoke());
            panel.Add(mainMenuButton);

            var quitButton = UIFactory.MenuButton("QUIT", onClick: () => OnQuit?.Invoke());
            panel.Add(quitButton);

            Add(panel);
        }
    }
}
