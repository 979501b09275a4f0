// Stand-in for Unity's UI Toolkit (UnityEngine.UIElements): Q/Query lookups by type, name and class.
using System;
using System.Collections.Generic;

namespace UnityEngine.UIElements
{
    public static class UQueryExtensions
    {
        /// <summary>The first element (the element itself included, then descendants depth first) of type T with the name and classes given.</summary>
        public static T Q<T>(this VisualElement e, string name = null, params string[] classes) where T : VisualElement
            => e.Query<T>(name, classes).First();

        public static T Q<T>(this VisualElement e, string name = null, string className = null) where T : VisualElement
            => e.Query<T>(name, className).First();

        public static VisualElement Q(this VisualElement e, string name = null, params string[] classes)
            => e.Query<VisualElement>(name, classes).First();

        public static VisualElement Q(this VisualElement e, string name = null, string className = null)
            => e.Query<VisualElement>(name, className).First();

        public static UQueryBuilder<T> Query<T>(this VisualElement e, string name = null, params string[] classes) where T : VisualElement
            => new UQueryBuilder<T>(e, name, classes);

        public static UQueryBuilder<T> Query<T>(this VisualElement e, string name = null, string className = null) where T : VisualElement
            => new UQueryBuilder<T>(e, name, className == null ? null : new[] { className });

        public static UQueryBuilder<VisualElement> Query(this VisualElement e, string name = null, params string[] classes)
            => new UQueryBuilder<VisualElement>(e, name, classes);

        public static UQueryBuilder<VisualElement> Query(this VisualElement e, string name = null, string className = null)
            => new UQueryBuilder<VisualElement>(e, name, className == null ? null : new[] { className });
    }

    /// <summary>A query over an element and its descendants (physical hierarchy, depth first).</summary>
    public struct UQueryBuilder<T> where T : VisualElement
    {
        private readonly VisualElement _root;
        private readonly string _name;
        private readonly string[] _classes;

        public UQueryBuilder(VisualElement root, string name, string[] classes)
        {
            _root = root; _name = name; _classes = classes;
        }

        private bool Matches(VisualElement e)
        {
            if (!(e is T)) return false;
            if (!string.IsNullOrEmpty(_name) && e.name != _name) return false;
            if (_classes != null)
                foreach (var c in _classes)
                    if (!string.IsNullOrEmpty(c) && !e.ClassListContains(c)) return false;
            return true;
        }

        private void Collect(VisualElement e, List<T> into, bool firstOnly)
        {
            if (firstOnly && into.Count > 0) return;
            if (Matches(e)) into.Add((T)e);
            foreach (var c in e._children.ToArray()) Collect(c, into, firstOnly);
        }

        public List<T> ToList()
        {
            var list = new List<T>();
            if (_root != null) Collect(_root, list, false);
            return list;
        }

        public void ToList(List<T> results) => results.AddRange(ToList());

        public T First()
        {
            var list = new List<T>();
            if (_root != null) Collect(_root, list, true);
            return list.Count > 0 ? list[0] : null;
        }

        public T Last()
        {
            var list = ToList();
            return list.Count > 0 ? list[list.Count - 1] : null;
        }



        /// <summary>
        /// Build returns the same query unchanged; Unity's builder also offers Children,
        /// Descendents, Where and ForEach, which this stub lacks.
        /// </summary>
        public UQueryBuilder<T> Build() => this;
    }
}
