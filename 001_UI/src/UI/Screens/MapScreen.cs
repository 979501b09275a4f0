using System;
using UnityEngine;
using UnityEngine.UIElements;

namespace UI.Screens
{
    /// <summary>
    /// Deck map overlay. Rooms are described by RoomInfo, with world-space rects meant for the
    /// fixed-size canvas.
    /// </summary>
    public class MapScreen : UIScreen
    {
        public readonly struct RoomInfo
        {
            public readonly string Name;
            public readonly Rect WorldRect;
            public RoomInfo(string name, Rect worldRect) { Name = name; WorldRect = worldRect; }
        }

        /// <summary>
        /// The canvas size is fixed in pixels rather than following the panel, so positions on it
        /// stay in a stable coordinate space.
        /// </summary>
        private const float CanvasWidth = 760f;
        private const float CanvasHeight = 480f;
        private const float Padding = 24f;

        private readonly VisualElement _canvas;

        public event Action OnClose;

        public MapScreen() : base("map-screen")
        {
            // The overlay class keeps the underlying screen visible behind the panel.
            AddToClassList("screen--overlay");

            var panel = new VisualElement();
            panel.AddToClassList("map-screen__panel");

            var title = new Label("DECK MAP");
            title.AddToClassList("map-screen__title");
            panel.Add(title);

            _canvas = new VisualElement();
            _canvas.AddToClassList("map-screen__canvas");
            _canvas.style.width = CanvasWidth;
            _canvas.style.height = CanvasHeight;
            panel.Add(_canvas);

            var hint = new Label("[ESC] CLOSE");
            hint.AddToClassList("map-screen__hint");
            panel.Add(hint);

            // Focused on open so the close action is reachable without a pointer; [ESC] handling
            // is done elsewhere.
            var closeButton = UIFactory.MenuButton("CLOSE", focused: true, onClick: () => OnClose?.Invoke());
            closeButton.style.alignSelf = Align.Center;
            closeButton.style.marginTop = 14;
            panel.Add(closeButton);

            Add(panel);
        }
    }
}
