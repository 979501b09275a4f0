// Stand-in for Unity's Behavior package (Unity.Behavior.GraphFramework): the namespace some nodes import; the game uses nothing from it.
namespace Unity.Behavior.GraphFramework
{
    internal static class GraphFrameworkNamespace { }
}
