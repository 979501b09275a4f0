/*
 * Displays a fixed-size deck-map overlay of rooms and the player's position, with a close button
 * that raises OnClose. Each call to Rebuild clears the canvas and redraws it from the room list
 * and the position it is given, so no map state is kept between calls.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UIElements;

namespace UI.Screens
{
    public class MapScreen : UIScreen
    {
        /// <summary>
        /// Rebuild reads the x axis of WorldRect as world X and its y axis as world Z.
        /// </summary>
        public readonly struct RoomInfo
        {
            public readonly string Name;
            public readonly Rect WorldRect;
            public RoomInfo(string name, Rect worldRect) { Name = name; WorldRect = worldRect; }
        }

        /// <summary>
        /// The canvas has a fixed size in pixels, and Padding stays free on every side, which
        /// leaves 712 by 432 pixels for the rooms.
        /// </summary>
        private const float CanvasWidth = 760f;
        private const float CanvasHeight = 480f;
        private const float Padding = 24f;

        private readonly VisualElement _canvas;

        /// <summary>
        /// The close button only raises this event.
        /// </summary>
        public event Action OnClose;

        public MapScreen() : base("map-screen")
        {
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

            var closeButton = UIFactory.MenuButton("CLOSE", focused: true, onClick: () => OnClose?.Invoke());
            closeButton.style.alignSelf = Align.Center;
            closeButton.style.marginTop = 14;
            panel.Add(closeButton);

            Add(panel);
        }

        /// <summary>
        /// Redraws the canvas: all rooms scaled together to fit inside the padding, world X to the
        /// right and world Z up, each room labelled with its name, and a marker at the player.
        /// </summary>
        public void Rebuild(List<RoomInfo> rooms, Vector3 playerPosition)
        {
            _canvas.Clear();
            // Without rooms there is nothing to scale against, so the map stays empty.
            if (rooms.Count == 0) return;

            // Starts from the first room and widens to the union of all room rects.
            var world = rooms[0].WorldRect;
            foreach (var room in rooms)
                world = Rect.MinMaxRect(Mathf.Min(world.xMin, room.WorldRect.xMin), Mathf.Min(world.yMin, room.WorldRect.yMin),
                    Mathf.Max(world.xMax, room.WorldRect.xMax), Mathf.Max(world.yMax, room.WorldRect.yMax));
            // Example: rooms spanning 100 by 50 units give min(712 / 100, 432 / 50) = 7.12 pixels
            // per unit. One shared factor keeps the proportions, and the 0.01 floor avoids
            // division by zero when all rooms have no width or height.
            float scale = Mathf.Min((CanvasWidth - 2f * Padding) / Mathf.Max(world.width, 0.01f),
                (CanvasHeight - 2f * Padding) / Mathf.Max(world.height, 0.01f));

            foreach (var room in rooms)
            {
                var roomElement = new Label(room.Name);
                roomElement.AddToClassList("map-screen__room");
                // The label is anchored at the room's top-left corner on screen, which is its xMin
                // and largest Z.
                Place(roomElement, room.WorldRect.xMin, room.WorldRect.yMax);
                roomElement.style.width = room.WorldRect.width * scale;
                roomElement.style.height = room.WorldRect.height * scale;
                _canvas.Add(roomElement);
            }

            var marker = new VisualElement();
            marker.AddToClassList("map-screen__player");
            // The player position is not clamped, so a player beyond the rooms' bounds can land in
            // the padding or off the canvas.
            Place(marker, playerPosition.x, playerPosition.z);
            _canvas.Add(marker);

            // Canvas Y grows downwards, so the world's largest Z sits at the top padding.
            void Place(VisualElement element, float worldX, float worldZ)
            {
                element.style.position = Position.Absolute;
                // Example: an element at world.xMin gets left = 24, and one at world.yMax gets top
                // = 24.
                element.style.left = Padding + (worldX - world.xMin) * scale;
                element.style.top = Padding + (world.yMax - worldZ) * scale;
            }
        }
    }
}
