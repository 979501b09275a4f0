/*
 * Builds a static overlay listing key bindings under category headings, inside a vertical scroll
 * view, plus a back button that raises OnBack. Each AddCategory and AddRow call appends to the
 * scroll view as it runs, so call order is display order. The rows are display text only; nothing
 * here reads or changes the real input bindings.
 */
using System;
using UI;
using UnityEngine;
using UnityEngine.UIElements;

namespace UI.Screens
{
    public class ControlsScreen : UIScreen
    {
        public event Action OnBack;

        public ControlsScreen() : base("controls-screen")
        {
            AddToClassList("screen--overlay");

            VisualElement panel = new VisualElement();
            panel.AddToClassList("controls-screen__panel");

            Label title = new Label("CONTROLS");
            title.AddToClassList("controls-screen__title");
            panel.Add(title);

            ScrollView scroll = new ScrollView(ScrollViewMode.Vertical);
            scroll.AddToClassList("controls-screen__scroll");

            AddCategory(scroll, "MOVEMENT");
            AddRow(scroll, "WASD",          "Move");
            AddRow(scroll, "MOUSE",          "Aim");
            AddRow(scroll, "SHIFT (hold)",  "Sprint (out of combat)");

            AddCategory(scroll, "COMBAT");
            AddRow(scroll, "LMB",       "Fire weapon");
            AddRow(scroll, "RMB (hold)", "Scan enemy");
            AddRow(scroll, "SPACE",      "Use scanned ability");

            AddCategory(scroll, "INTERACTION");
            AddRow(scroll, "E", "Interact");

            AddCategory(scroll, "OTHER");
            AddRow(scroll, "ESC", "Pause");
            AddRow(scroll, "M", "Map");

            panel.Add(scroll);

            // Only raises OnBack; closing the screen is left to whoever subscribes.
            Button backButton = new Button(() => OnBack?.Invoke()) { text = "BACK" };
            backButton.AddToClassList("menu-button");
            backButton.AddToClassList("menu-button--primary");
            backButton.style.alignSelf = Align.Center;
            backButton.style.marginTop = 20;
            panel.Add(backButton);

            Add(panel);
        }

        /// <summary>
        /// Adds a heading label directly to the scroll view. It is not a container, so the rows
        /// after it are its siblings and the grouping is visual only.
        /// </summary>
        private static void AddCategory(VisualElement parent, string text)
        {
            Label label = new Label(text);
            label.AddToClassList("controls-screen__category");
            parent.Add(label);
        }

        /// <summary>
        /// Appends one row holding two labels, key then action, so the row's class can lay them out
        /// side by side.
        /// </summary>
        private static void AddRow(VisualElement parent, string key, string action)
        {
            VisualElement row = new VisualElement();
            row.AddToClassList("controls-screen__row");

            Label keyLabel = new Label(key);
            keyLabel.AddToClassList("controls-screen__key");
            row.Add(keyLabel);

            Label actionLabel = new Label(action);
            actionLabel.AddToClassList("controls-screen__action");
            row.Add(actionLabel);

            parent.Add(row);
        }
    }
}
