/*
 * Builds a victory overlay with a tinted trophy icon, fixed ending text and three buttons. Each
 * button only raises its event, so restarting, returning to the menu, quitting and hiding this
 * screen are all left to subscribers.
 */
using System;
using UI.Components;
using UnityEngine;
using UnityEngine.UIElements;

namespace UI.Screens
{
    // Что: victory screen shown when the game is won.
    // Value: players see the ending immediately; restart, menu and quit exits are explicit.
    public class VictoryScreen : UIScreen
    {
        public event Action OnRestart;
        public event Action OnMainMenu;
        public event Action OnQuit;

        public VictoryScreen() : base("victory")
        {
            var container = new VisualElement();
            container.AddToClassList("victory__container");

            var glyph = new Icon("trophy");
            glyph.AddToClassList("screen-title-icon");
            // Tints the icon's background image with a fixed RGBA colour at 0.85 opacity, set
            // inline rather than through a USS class.
            glyph.style.unityBackgroundImageTintColor = new Color(0.239f, 1.000f, 0.541f, 0.85f);
            container.Add(glyph);

            var title = new Label("FLowmeter replaced: oxygen generator repaired.");
            title.AddToClassList("victory__title");
            container.Add(title);

            var subtitle = new Label("Good job. End of game. Thanks for playing.");
            subtitle.AddToClassList("victory__subtitle");
            container.Add(subtitle);

            var buttons = new VisualElement();
            buttons.AddToClassList("victory__buttons");

            // Only PLAY AGAIN passes true as the second argument, the parameter SettingsScreen's
            // calls name isPrimary.
            var playAgain = UIFactory.MenuButton("PLAY AGAIN", true, () => OnRestart?.Invoke());
            buttons.Add(playAgain);

            var mainMenu = UIFactory.MenuButton("MAIN MENU", false, () => OnMainMenu?.Invoke());
            buttons.Add(mainMenu);

            var quit = UIFactory.MenuButton("QUIT", false, () => OnQuit?.Invoke());
            buttons.Add(quit);

            container.Add(buttons);
            Add(container);
        }
    }
}
