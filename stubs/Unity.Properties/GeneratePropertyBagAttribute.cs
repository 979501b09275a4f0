// Stand-in for Unity's Properties module (Unity.Properties): the GeneratePropertyBag attribute, a marker.
using System;

namespace Unity.Properties
{
    /// <summary>Asks for a property bag to be generated for the type; here a marker only.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = false)]
    public class GeneratePropertyBagAttribute : Attribute { }
}
