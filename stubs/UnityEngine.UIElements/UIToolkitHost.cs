// Stand-in for Unity's UI Toolkit (UnityEngine.UIElements): host side (for the engine loop, the example and tests) — tick, text view, clicks, keys.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;

namespace UnityEngine.UIElements
{
    /// <summary>What the engine does for the UI each frame, plus the "screen as text" and input helpers.</summary>
    public static class UIToolkitHost
    {
        /// <summary>Runs the scheduled items that are due (unscaled real time) on every live panel and reports geometry changes. Call once per frame.</summary>
        public static void Tick()
        {
            long now = Scheduler.NowMs;
            foreach (var p in Panel.live.ToArray())
                if (p.attached) p.Tick(now);
        }

        /// <summary>Roots of the enabled UIDocuments, lowest sortingOrder first (drawn first).</summary>
        public static IReadOnlyList<VisualElement> Roots =>
            Panel.live.Select((p, i) => (p, i))
                .OrderBy(t => t.p.document != null ? t.p.document.sortingOrder : 0f).ThenBy(t => t.i)
                .Select(t => t.p.visualTree).ToList();

        /// <summary>True when the element and all its ancestors have display not None, visibility Visible and opacity above 0.</summary>
        public static bool IsShown(VisualElement e)
        {
            for (var x = e; x != null; x = x.parent)
            {
                var rs = x.resolvedStyle;
                if (rs.display == DisplayStyle.None || rs.visibility == Visibility.Hidden || rs.opacity <= 0f) return false;
            }
            return true;
        }

        /// <summary>
        /// The visible elements that show something (text, buttons, fields, images, meters, coloured shapes), one per line, indented by
        /// their depth among the listed elements: Type#name.classes "text".
        /// </summary>
        public static string Describe(VisualElement root)
        {
            var sb = new StringBuilder();
            if (root != null && IsShown(root)) DescribeInto(root, 0, sb);
            return sb.ToString();
        }

        /// <summary>Describe for the roots of all enabled UIDocuments, in drawing order.</summary>
        public static string Describe()
        {
            var sb = new StringBuilder();
            foreach (var r in Roots) sb.Append(Describe(r));
            return sb.ToString();
        }

        private static void DescribeInto(VisualElement e, int depth, StringBuilder sb)
        {
            var rs = e.resolvedStyle;
            if (rs.display == DisplayStyle.None || rs.visibility == Visibility.Hidden || rs.opacity <= 0f) return;
            string line = Line(e);
            if (line != null)
            {
                sb.Append(' ', depth * 2).Append(line).Append('\n');
                depth++;
            }
            foreach (var c in e._children.ToArray()) DescribeInto(c, depth, sb);
        }

        private static string Line(VisualElement e)
        {
            string value;
            switch (e)
            {
                case Button b: value = Quote(b.text); break;
                case TextElement t when !string.IsNullOrEmpty(t.text): value = Quote(t.text); break;
                case Slider s: value = Quote(s.label) + " = " + s.value.ToString("0.###", CultureInfo.InvariantCulture); break;
                case DropdownField d: value = Quote(d.label) + " = " + Quote(d.value ?? ""); break;
                case Image i when i.image != null || i.sprite != null: value = "(picture)"; break;
                // A meter: an element filled to a percentage of its track.
                case VisualElement m when m.style.width.value.unit == LengthUnit.Percent && m.style.width.keyword == StyleKeyword.Undefined:
                    value = m.style.width.value.value.ToString("0.#", CultureInfo.InvariantCulture) + "%"; break;
                // A shape: an element with no children, painted only by its background colour.
                case VisualElement v when v.childCount == 0 && v.resolvedStyle.backgroundColor.a > 0f:
                    Color c = v.resolvedStyle.backgroundColor;
                    value = $"(shape #{Mathf.RoundToInt(c.r * 255f):X2}{Mathf.RoundToInt(c.g * 255f):X2}{Mathf.RoundToInt(c.b * 255f):X2})"; break;
                default: return null;
            }
            var sb = new StringBuilder(e.GetType().Name);
            if (!string.IsNullOrEmpty(e.name)) sb.Append('#').Append(e.name);
            foreach (var c in e.GetClasses())
                if (!c.StartsWith("unity-", StringComparison.Ordinal)) sb.Append('.').Append(c);
            if (value.Length > 0) sb.Append(' ').Append(value);
            if (!e.enabledInHierarchy) sb.Append(" (disabled)");
            if (e.panel != null && e.panel.focusController.focusedElement == e) sb.Append(" (focused)");
            return sb.ToString();
        }

        private static string Quote(string s) => s == null ? "\"\"" : "\"" + s.Replace("\n", "\\n") + "\"";

        /// <summary>
        /// Clicks the topmost visible, enabled Button under root whose text (or the text of its labels, alone or
        /// joined) matches, trimmed and ignoring case: sends PointerDown, PointerUp and Click to it. False if none.
        /// </summary>
        public static bool Click(VisualElement root, string text)
        {
            var button = FindButton(root, text);
            if (button == null) return false;
            ClickElement(button);
            return true;
        }

        /// <summary>Click over the roots of all enabled UIDocuments, the topmost document first.</summary>
        public static bool Click(string text)
        {
            foreach (var r in Roots.Reverse())
            {
                var b = FindButton(r, text);
                if (b != null) { ClickElement(b); return true; }
            }
            return false;
        }

        /// <summary>
        /// Sets the visible Slider (a number) or DropdownField (one of its choices) in the same row as the visible Label
        /// that reads label, trimmed and ignoring case, so its ChangeEvent goes out as a drag or a pick would. Null when
        /// set, else the one line that says what was wrong, with nothing changed.
        /// </summary>
        public static string Set(string label, string value)
        {
            string want = label.Trim();
            var field = Roots.Reverse().SelectMany(r => r.Query<Label>().ToList())
                .Where(l => l.parent != null && Same(l.text, want) && IsShown(l))
                .SelectMany(l => l.parent.Children().Where(IsShown))
                .FirstOrDefault(f => f is Slider || f is DropdownField);
            switch (field)
            {
                case Slider slider:
                    if (!float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out float number)) return $"'{value}' is not a number";
                    slider.value = number;
                    return null;
                case DropdownField dropdown:
                    string choice = dropdown.choices.FirstOrDefault(c => Same(c, value));
                    if (choice == null) return $"'{value}' is not one of {want}'s choices: {string.Join(", ", dropdown.choices)}";
                    dropdown.value = choice;
                    return null;
                default:
                    return $"no visible field '{want}'";
            }
        }

        /// <summary>The button Click would press, or null.</summary>
        public static Button FindButton(VisualElement root, string text)
        {
            if (root == null || text == null) return null;
            string want = text.Trim();
            Button found = null;
            foreach (var b in root.Query<Button>().ToList())
            {
                if (!b.enabledInHierarchy || b.pickingMode == PickingMode.Ignore || !IsShown(b)) continue;
                if (Matches(b, want)) found = b;   // later in tree order draws on top
            }
            return found;
        }

        private static bool Matches(Button b, string want)
        {
            if (Same(b.text, want)) return true;
            var parts = b.Query<TextElement>().ToList().Where(t => t != b && !string.IsNullOrEmpty(t.text) && IsShown(t)).Select(t => t.text.Trim()).ToList();
            if (parts.Count == 0) return false;
            return parts.Any(p => Same(p, want)) || Same(string.Join(" ", parts), want);
        }

        private static bool Same(string a, string b) => a != null && string.Equals(a.Trim(), b, StringComparison.OrdinalIgnoreCase);

        /// <summary>Pointer down (which focuses a focusable element), pointer up, then click, all targeted at the element.</summary>
        public static void ClickElement(VisualElement element)
        {
            var r = element.worldBound;
            var pos = new Vector3(r.x + r.width / 2f, r.y + r.height / 2f, 0f);
            using (var down = PointerDownEvent.GetPooled())
            {
                down.position = pos; down.localPosition = new Vector3(r.width / 2f, r.height / 2f, 0f);
                element.SendEvent(down);
                if (!down.isDefaultPrevented && element.focusable) element.Focus();
            }
            using (var up = PointerUpEvent.GetPooled())
            {
                up.position = pos; up.localPosition = new Vector3(r.width / 2f, r.height / 2f, 0f);
                element.SendEvent(up);
            }
            using (var click = ClickEvent.GetPooled())
            {
                click.position = pos; click.localPosition = new Vector3(r.width / 2f, r.height / 2f, 0f); click.clickCount = 1;
                element.SendEvent(click);
            }
        }

        /// <summary>
        /// Sends KeyDown to the focused element if it lies under target, else to target itself. Afterwards, unless
        /// the default was prevented: Return/KeypadEnter/Space send NavigationSubmit (a focused Button clicks),
        /// Tab/DownArrow/UpArrow move the focus to the next/previous focusable visible element of the panel.
        /// </summary>
        public static void SendKeyDown(VisualElement target, KeyCode key)
        {
            if (target == null) return;
            var dest = target;
            if (target.panel?.focusController.focusedElement is VisualElement f && target.Contains(f)) dest = f;
            Deliver(dest, key);
        }

        /// <summary>SendKeyDown to the focused element of the last focused panel, else to the topmost visible document root.</summary>
        public static void SendKeyDown(KeyCode key)
        {
            VisualElement dest = null;
            if (Panel.lastFocused != null && Panel.lastFocused.attached)
                dest = Panel.lastFocused.focusController.focusedElement as VisualElement;
            if (dest == null) dest = Roots.Reverse().FirstOrDefault(IsShown);
            if (dest != null) Deliver(dest, key);
        }

        private static void Deliver(VisualElement dest, KeyCode key)
        {
            bool prevented;
            using (var evt = KeyDownEvent.GetPooled(CharacterOf(key), key))
            {
                dest.SendEvent(evt);
                prevented = evt.isDefaultPrevented;
            }
            if (prevented) return;
            string k = key.ToString();
            if (k == "Return" || k == "KeypadEnter" || k == "Space")
            {
                using (var submit = NavigationSubmitEvent.GetPooled()) dest.SendEvent(submit);
            }
            else if (k == "Tab" || k == "DownArrow") MoveFocus(dest, +1);
            else if (k == "UpArrow") MoveFocus(dest, -1);
        }

        private static void MoveFocus(VisualElement from, int step)
        {
            var panel = from.panel;
            if (panel == null) return;
            var all = panel.visualTree.Query<VisualElement>().ToList().Where(e => e.canGrabFocus).ToList();
            if (all.Count == 0) return;
            int i = all.IndexOf(from);
            int next = i < 0 ? (step > 0 ? 0 : all.Count - 1) : (i + step + all.Count) % all.Count;
            all[next].Focus();
        }

        private static char CharacterOf(KeyCode key)
        {
            string k = key.ToString();
            if (k.Length == 1 && char.IsLetter(k[0])) return char.ToLowerInvariant(k[0]);
            if (k.Length == 6 && k.StartsWith("Alpha", StringComparison.Ordinal)) return k[5];
            if (k == "Space") return ' ';
            if (k == "Return" || k == "KeypadEnter") return '\n';
            return '\0';
        }
    }
}
