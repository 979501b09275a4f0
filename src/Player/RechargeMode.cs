/*
 * Names three recharge styles, Gradual, Burst and Accelerating, with Gradual as the zero default.
 */
namespace Player
{
    public enum RechargeMode { Gradual, Burst, Accelerating }
}
