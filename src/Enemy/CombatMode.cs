/*
 * Lists the combat modes None, Encounter and Wave, with None as the zero default.
 */
namespace Enemy
{
    public enum CombatMode
    {
        None,
        Encounter,
        Wave
    }
}
