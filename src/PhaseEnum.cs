/*
 * BlackboardEnum lets Unity Behavior graphs store these three phases as blackboard values.
 */
using Unity.Behavior;

[BlackboardEnum]
public enum PhaseEnum
{
    Phase1,
    Phase2,
    Phase3,
}
