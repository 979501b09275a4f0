// Stand-in for Unity's UI Toolkit (UnityEngine.UIElements): VisualTreeAsset read from UXML text, cloned into element trees.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace UnityEngine.UIElements
{
    /// <summary>The element a cloned tree is put under.</summary>
    public class TemplateContainer : VisualElement
    {
        public TemplateContainer() { }
        public TemplateContainer(string templateId) { this.templateId = templateId; }
        public string templateId { get; }
    }

    /// <summary>
    /// A UXML document. Elements are matched by local name: VisualElement, Label, Button, TextElement, ScrollView,
    /// Slider, DropdownField, Image, TemplateContainer, or any VisualElement subclass with a parameterless
    /// constructor (by full or short type name, e.g. UI.Components.Bar); unknown kinds become VisualElement.
    /// Attributes: name, class, text, style (inline USS), tooltip, focusable, picking-mode, label, low-value,
    /// high-value, value, choices, index, mode, and [UxmlAttribute] properties in kebab-case. Style and Template
    /// elements are ignored.
    /// </summary>
    public class VisualTreeAsset : ScriptableObject
    {
        private XElement _rootXml;

        public static VisualTreeAsset FromUxml(string xmlText)
        {
            var doc = XDocument.Parse(xmlText ?? "<UXML/>");
            return new VisualTreeAsset { _rootXml = doc.Root };
        }

        public TemplateContainer Instantiate() => CloneTree();

        public TemplateContainer CloneTree()
        {
            var container = new TemplateContainer(name);
            CloneTree(container);
            return container;
        }

        /// <summary>Adds the document's top-level elements to target.</summary>
        public void CloneTree(VisualElement target)
        {
            if (_rootXml == null || target == null) return;
            var nodes = _rootXml.Name.LocalName == "UXML" ? _rootXml.Elements() : new[] { _rootXml };
            foreach (var x in nodes)
            {
                var e = Build(x);
                if (e != null) target.Add(e);
            }
        }

        private static VisualElement Build(XElement x)
        {
            string kind = x.Name.LocalName;
            // A Style element's sheet is never loaded, so its rules never reach the elements; in
            // Unity, Style attaches the USS file it names to the parent element.
            if (kind == "Style" || kind == "Template" || kind == "AttributeOverrides") return null;
            var e = Create(kind);
            foreach (var a in x.Attributes())
                if (!a.IsNamespaceDeclaration) Apply(e, a.Name.LocalName, a.Value);
            foreach (var child in x.Elements())
            {
                var c = Build(child);
                if (c != null) e.Add(c);
            }
            return e;
        }

        private static VisualElement Create(string kind)
        {
            switch (kind)
            {
                case "VisualElement": return new VisualElement();
                case "Label": return new Label();
                case "Button": return new Button();
                case "TextElement": return new TextElement();
                case "ScrollView": return new ScrollView();
                case "Slider": return new Slider();
                case "DropdownField": return new DropdownField();
                case "Image": return new Image();
                // Instance builds only a container holding the element's own nested children, and
                // Template declarations are skipped, so no template's contents are cloned in; in
                // Unity, an Instance clones the document named by its template attribute.
                case "TemplateContainer": case "Instance": return new TemplateContainer();
            }
            var type = FindElementType(kind);
            return type != null ? (VisualElement)Activator.CreateInstance(type) : new VisualElement();
        }

        private static readonly Dictionary<string, Type> s_types = new Dictionary<string, Type>();

        private static Type FindElementType(string kind)
        {
            if (s_types.TryGetValue(kind, out var cached)) return cached;
            Type found = null;
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException ex) { types = ex.Types.Where(t => t != null).ToArray(); }
                foreach (var t in types)
                {
                    if (!typeof(VisualElement).IsAssignableFrom(t) || t.IsAbstract || t.GetConstructor(Type.EmptyTypes) == null) continue;
                    // A short name also matches here, taking the first such type found unless a
                    // full-name match turns up; Unity resolves a UXML element only through its
                    // namespace, given by a prefix or the full name.
                    if (t.FullName == kind) { found = t; break; }
                    if (t.Name == kind && found == null) found = t;
                }
                if (found != null && found.FullName == kind) break;
            }
            s_types[kind] = found;
            return found;
        }

        private static void Apply(VisualElement e, string attr, string value)
        {
            switch (attr)
            {
                case "name": e.name = value; return;
                case "class":
                    foreach (var c in value.Split(new[] { ' ', '\t', '\n' }, StringSplitOptions.RemoveEmptyEntries)) e.AddToClassList(c);
                    return;
                case "style":
                    foreach (var decl in value.Split(';'))
                    {
                        int colon = decl.IndexOf(':');
                        if (colon > 0) e._inline.SetFromUss(decl.Substring(0, colon), decl.Substring(colon + 1));
                    }
                    return;
                case "tooltip": e.tooltip = value; return;
                case "focusable": e.focusable = IsTrue(value); return;
                case "picking-mode": e.pickingMode = value == "Ignore" ? PickingMode.Ignore : PickingMode.Position; return;
                case "enabled": e.SetEnabled(IsTrue(value)); return;
            }
            if (attr == "text" && e is TextElement te) { te.text = value; return; }
            if (e is ScrollView sv && attr == "mode" && Enum.TryParse(value, out ScrollViewMode m)) { sv.mode = m; return; }
            if (e is Slider s)
            {
                if (attr == "label") { s.label = value; return; }
                if (attr == "low-value") { s.lowValue = F(value); return; }
                if (attr == "high-value") { s.highValue = F(value); return; }
                if (attr == "value") { s.SetValueWithoutNotify(F(value)); return; }
            }
            if (e is DropdownField d)
            {
                if (attr == "label") { d.label = value; return; }
                if (attr == "choices") { d.choices = value.Split(',').Select(v => v.Trim()).ToList(); return; }
                if (attr == "index" && int.TryParse(value, out int i)) { d.SetValueWithoutNotify(i >= 0 && i < d.choices.Count ? d.choices[i] : null); return; }
                if (attr == "value") { d.SetValueWithoutNotify(value); return; }
            }
            SetUxmlAttribute(e, attr, value);
        }

        /// <summary>Sets the [UxmlAttribute] property whose (kebab-case) name matches, converting the text.</summary>
        private static void SetUxmlAttribute(VisualElement e, string attr, string value)
        {
            foreach (var p in e.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                var mark = p.GetCustomAttribute<UxmlAttributeAttribute>();
                if (mark == null || !p.CanWrite) continue;
                if ((mark.name ?? Kebab(p.Name)) != attr) continue;
                object v = p.PropertyType == typeof(string) ? value
                    : p.PropertyType.IsEnum ? Enum.Parse(p.PropertyType, value, true)
                    : Convert.ChangeType(value, p.PropertyType, CultureInfo.InvariantCulture);
                p.SetValue(e, v);
                return;
            }
        }

        private static string Kebab(string name)
        {
            var chars = new List<char>();
            for (int i = 0; i < name.Length; i++)
            {
                if (char.IsUpper(name[i]) && i > 0) chars.Add('-');
                chars.Add(char.ToLowerInvariant(name[i]));
            }
            return new string(chars.ToArray());
        }

        private static bool IsTrue(string v) => string.Equals(v, "true", StringComparison.OrdinalIgnoreCase);
        private static float F(string v) => float.Parse(v, NumberStyles.Float, CultureInfo.InvariantCulture);
    }
}
