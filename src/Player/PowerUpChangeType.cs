/*
 * Records whether a power-up change was an activation or a deactivation.
 */
namespace Player
{
    public enum PowerUpChangeType { Activated, Deactivated }
}
