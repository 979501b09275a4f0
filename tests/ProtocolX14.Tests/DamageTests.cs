/*
 * Checks how damage splits between armour and health, both through the player's Health component
 * in the scene and directly through DamageResolver.Apply with the armour, health, damage and
 * optional fortify factor.
 */
using ProtocolX14.Combat;
using ProtocolX14.Example;
using Xunit;

namespace ProtocolX14.Tests
{
    public class DamageTests
    {
        [Fact]
        public void HitOnThePlayersHealthTakesArmourFirstThenHealthAndALethalHitRaisesDeath()
        {
            Game.Playing();
            var health = GameScene.Player.GetComponent<Health>();
            int deaths = 0;
            health.OnDeath += () => deaths++;

            // 130 damage against 100 armour and 100 health: armour takes 100, and the remaining 30
            // leaves health at 70.
            health.TakeDamage(130f);
            Assert.Equal(0f, health.CurrentArmor);
            Assert.Equal(70f, health.CurrentHealth);

            // A fortify of 0.5 halves the hit: 20 becomes 10, taking health from 70 to 60.
            health.AddFortify(0.5f);
            health.TakeDamage(20f);
            Assert.Equal(60f, health.CurrentHealth);

            health.RemoveFortify();
            // Without fortify, 500 damage stops health at 0, not below, and OnDeath fires exactly
            // once.
            health.TakeDamage(500f);
            Assert.Equal(0f, health.CurrentHealth);
            Assert.Equal(1, deaths);
        }

        [Fact]
        public void ArmourEndingAtZeroReachesHealthWithNoOverflowAndOnlyZeroHealthIsLethal()
        {
            // Damage equal to the armour reaches health but moves none of it, so health stays 50
            // and the hit is not lethal.
            DamageResult exact = DamageResolver.Apply(20f, 50f, 20f);
            Assert.True(exact.ReachedHealth);
            Assert.Equal(50f, exact.Health);
            Assert.False(exact.IsLethal);

            DamageResult kept = DamageResolver.Apply(20f, 50f, 10f);
            Assert.False(kept.ReachedHealth);
            Assert.Equal(10f, kept.Armor);

            // Halved by fortify, 10 damage takes 5 health to 0, which is lethal, while 8 leaves 1.
            Assert.True(DamageResolver.Apply(0f, 5f, 10f, 0.5f).IsLethal);
            Assert.False(DamageResolver.Apply(0f, 5f, 8f, 0.5f).IsLethal);
        }
    }
}
