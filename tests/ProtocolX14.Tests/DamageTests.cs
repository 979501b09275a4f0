using System.IO;
using ProtocolX14.Example;
using UnityEngine;
using Xunit;

namespace ProtocolX14.Tests
{
    public class DamageTests
    {
        private static Health SpawnHealth(float armour, float health)
        {
            new Host(TextWriter.Null);
            var go = new GameObject("Target");
            var h = go.AddComponent<Health>();
            h.SetMaxArmor(armour);
            h.SetMaxHealth(health);
            Engine.Frame(Host.FrameTime);
            return h;
        }

        [Fact]
        public void HitOnHealthTakesArmourFirstThenHealthAndALethalHitRaisesDeath()
        {
            Health h = SpawnHealth(20f, 100f);
            int deaths = 0;
            h.OnDeath += () => deaths++;

            h.TakeDamage(30f);
            Assert.Equal(0f, h.CurrentArmor);
            Assert.Equal(90f, h.CurrentHealth);

            h.AddFortify(0.5f);
            h.TakeDamage(20f);
            Assert.Equal(80f, h.CurrentHealth);

            h.RemoveFortify();
            h.TakeDamage(500f);
            Assert.Equal(0f, h.CurrentHealth);
            Assert.Equal(1, deaths);
        }
    }
}
