/*
 * Builds the game-over view: a title, a subtitle and two buttons from UIFactory.MenuButton that
 * only raise OnRetry or OnMainMenu. Restarting or leaving is up to the subscribers. Unlike the
 * overlay screens, it adds no screen--overlay class.
 */
using System;
using UI;
using UnityEngine.UIElements;

namespace UI.Screens
{
    public class GameOverScreen : UIScreen
    {
        public event Action OnRetry;
        public event Action OnMainMenu;

        public GameOverScreen() : base("game-over")
        {
            VisualElement container = new VisualElement();
            container.AddToClassList("game-over__container");

            Label title = new Label("SIGNAL LOST");
            title.AddToClassList("game-over__title");
            container.Add(title);

            Label subtitle = new Label("Connection terminated");
            subtitle.AddToClassList("game-over__subtitle");
            container.Add(subtitle);

            VisualElement buttons = new VisualElement();
            buttons.AddToClassList("game-over__buttons");

            // The two buttons differ only in label, callback and the boolean passed to
            // UIFactory.MenuButton.
            Button retryButton = UIFactory.MenuButton("RETRY", true, () => OnRetry?.Invoke());
            buttons.Add(retryButton);

            Button mainMenuButton = UIFactory.MenuButton("MAIN MENU", false, () => OnMainMenu?.Invoke());
            buttons.Add(mainMenuButton);

            container.Add(buttons);
            Add(container);
        }
    }
}
