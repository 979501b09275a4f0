// Stand-in for Unity's Behavior package (Unity.Behavior): the attributes the game puts on its nodes and enums (NodeDescription, Condition, BlackboardEnum); markers only.
using System;

namespace Unity.Behavior
{
    /// <summary>Describes a node for the graph editor.</summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class NodeDescriptionAttribute : Attribute
    {
        public NodeDescriptionAttribute(string name = "", string description = "", string icon = "",
            string story = "", string category = "", string id = "")
        {
            Name = name; Description = description; Icon = icon; Story = story; Category = category; Id = id;
        }

        public string Name { get; }
        public string Description { get; }
        public string Icon { get; }
        public string Story { get; }
        public string Category { get; }
        public string Id { get; }
    }

    /// <summary>Describes a condition for the graph editor: (name, description, story, category, id).</summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class ConditionAttribute : NodeDescriptionAttribute
    {
        public ConditionAttribute(string name = "", string description = "", string story = "",
            string category = "", string id = "")
            : base(name: name, description: description, story: story, category: category, id: id) { }
    }

    /// <summary>Marks an enum usable as a blackboard variable type.</summary>
    [AttributeUsage(AttributeTargets.Enum)]
    public class BlackboardEnumAttribute : Attribute { }
}
