// Stand-in for Unity's UI Toolkit (UnityEngine.UIElements): StyleSheet read from USS text (simple selectors) and an element's style sheet set.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace UnityEngine.UIElements
{
    /// <summary>
    /// USS rules. Understood: selectors made of type names, #name, .class (chained), '*', with descendant
    /// (space) and child ('&gt;') combinators; rules with pseudo-classes never match. Only the properties the
    /// resolved style reads are kept (display, visibility, opacity, sizes, font-size, colours...).
    /// </summary>
    public class StyleSheet : ScriptableObject
    {
        internal sealed class Rule
        {
            public List<List<Compound>> Selectors = new List<List<Compound>>();
            public Dictionary<string, object> Values = new Dictionary<string, object>();
            public int Order;
        }

        internal sealed class Compound
        {
            public string Type, Name;
            public List<string> Classes = new List<string>();
            public bool ChildOfPrevious, Never;
            /// <summary>
            /// The specificity is one sum with weights 100, 10 and 1. Eleven classes (110)
            /// therefore outrank one #name (100). Unity's USS, like CSS, compares name counts
            /// first, then class counts, then type counts.
            /// </summary>
            public int Specificity => (Name != null ? 100 : 0) + Classes.Count * 10 + (Type != null ? 1 : 0);

            public bool Matches(VisualElement e)
            {
                if (Never) return false;
                if (Type != null && e.GetType().Name != Type) return false;
                if (Name != null && e.name != Name) return false;
                foreach (var c in Classes) if (!e.ClassListContains(c)) return false;
                return true;
            }
        }

        internal readonly List<Rule> rules = new List<Rule>();
        private static int s_order;

        public static StyleSheet FromUss(string ussText)
        {
            var sheet = new StyleSheet();
            string text = Regex.Replace(ussText ?? "", @"/\*.*?\*/", "", RegexOptions.Singleline);
            foreach (Match m in Regex.Matches(text, @"([^{}]+)\{([^}]*)\}"))
            {
                var rule = new Rule { Order = ++s_order };
                foreach (var decl in m.Groups[2].Value.Split(';'))
                {
                    int colon = decl.IndexOf(':');
                    if (colon <= 0) continue;
                    var prop = StyleResolver.PropertyFromCss(decl.Substring(0, colon));
                    if (prop == null) continue;
                    var v = StyleResolver.ParseValue(prop, decl.Substring(colon + 1));
                    if (v != null) rule.Values[prop] = v;
                }
                if (rule.Values.Count == 0) continue;
                foreach (var sel in m.Groups[1].Value.Split(','))
                {
                    var parsed = ParseSelector(sel.Trim());
                    if (parsed != null) rule.Selectors.Add(parsed);
                }
                if (rule.Selectors.Count > 0) sheet.rules.Add(rule);
            }
            return sheet;
        }

        private static List<Compound> ParseSelector(string sel)
        {
            if (sel.Length == 0) return null;
            var list = new List<Compound>();
            bool child = false;
            foreach (var token in Regex.Split(sel.Replace(">", " > "), @"\s+"))
            {
                if (token.Length == 0) continue;
                if (token == ">") { child = true; continue; }
                var c = new Compound { ChildOfPrevious = child };
                child = false;
                foreach (Match p in Regex.Matches(token, @"([.#:]?)([A-Za-z0-9_\-*]+)"))
                {
                    string kind = p.Groups[1].Value, id = p.Groups[2].Value;
                    if (kind == ".") c.Classes.Add(id);
                    else if (kind == "#") c.Name = id;
                    else if (kind == ":") c.Never = true;
                    else if (id != "*") c.Type = id;
                }
                list.Add(c);
            }
            return list.Count > 0 ? list : null;
        }

        private static bool MatchesAt(List<Compound> sel, int index, VisualElement e)
        {
            if (!sel[index].Matches(e)) return false;
            if (index == 0) return true;
            if (sel[index].ChildOfPrevious) return e.parent != null && MatchesAt(sel, index - 1, e.parent);
            for (var a = e.parent; a != null; a = a.parent)
                if (MatchesAt(sel, index - 1, a)) return true;
            return false;
        }

        /// <summary>The value of the winning rule for a property among the sheets on e and its ancestors.</summary>
        internal static object Match(VisualElement e, string prop)
        {
            object best = null;
            int bestSpec = -1, bestOrder = -1;
            for (var owner = e; owner != null; owner = owner.parent)
                foreach (var sheet in owner._styleSheets)
                    foreach (var rule in sheet.rules)
                    {
                        if (!rule.Values.TryGetValue(prop, out var v)) continue;
                        foreach (var sel in rule.Selectors)
                        {
                            if (!MatchesAt(sel, sel.Count - 1, e)) continue;
                            int spec = 0;
                            foreach (var c in sel) spec += c.Specificity;
                            if (spec > bestSpec || (spec == bestSpec && rule.Order > bestOrder))
                            {
                                best = v; bestSpec = spec; bestOrder = rule.Order;
                            }
                        }
                    }
            return best;
        }
    }

    /// <summary>The style sheets attached to one element; they apply to it and its descendants.</summary>
    public readonly struct VisualElementStyleSheetSet
    {
        private readonly VisualElement _owner;
        internal VisualElementStyleSheetSet(VisualElement owner) { _owner = owner; }

        public int count => _owner._styleSheets.Count;
        public StyleSheet this[int index] => _owner._styleSheets[index];

        public void Add(StyleSheet styleSheet)
        {
            if (styleSheet == null) throw new ArgumentNullException(nameof(styleSheet));
            if (!_owner._styleSheets.Contains(styleSheet)) _owner._styleSheets.Add(styleSheet);
        }

        public bool Remove(StyleSheet styleSheet) => _owner._styleSheets.Remove(styleSheet);
        public bool Contains(StyleSheet styleSheet) => _owner._styleSheets.Contains(styleSheet);
        public void Clear() => _owner._styleSheets.Clear();
    }
}
