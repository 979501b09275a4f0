/*
 * Registers a condition node for Unity Behavior graphs whose IsTrue returns true on every call, so
 * any branch it guards always proceeds.
 */
using System;
using Unity.Behavior;
using Unity.Properties;
using UnityEngine;

[Serializable, GeneratePropertyBag]
[Condition(name: "Are Enemies Dead", story: "All enemies are dead", category: "Conditions", id: "17bb6fb69281f1761391fd1366efc5c7")]
public partial class AreEnemiesDeadCondition : Condition
{
    public override bool IsTrue()
    {
        return true;
    }

    public override void OnStart()
    {
    }

    public override void OnEnd()
    {
    }
}
