/*
 * Splits a hit between an armor pool and health: damage is scaled by toughness, taken from armor
 * first, and any overflow reduces health, which never drops below zero.
 */
using System;

namespace ProtocolX14.Combat
{
    public readonly struct DamageResult
    {
        public readonly float Armor;
        public readonly float Health;
        public readonly bool ReachedHealth;

        public DamageResult(float armor, float health, bool reachedHealth)
        {
            Armor = armor;
            Health = health;
            ReachedHealth = reachedHealth;
        }

        /// <summary>
        /// A hit counts as lethal only when damage got past armor and left health at zero.
        /// </summary>
        public bool IsLethal => ReachedHealth && Health <= 0f;
    }

    public static class DamageResolver
    {
        /// <summary>
        /// Applies damage to an armor bar first, then health.
        /// Toughness reduce les dégâts reçus: 0.10 = -10% dégâts.
        /// </summary>
        public static DamageResult Apply(float currentArmor, float currentHealth, float damage, float toughness = 0f)
        {
            // Toughness: 0 = normal, 0.10 = réduit de 10%, etc.
            float effectiveDamage = damage * (1f - toughness);
            
            float armorAfter = currentArmor - effectiveDamage;
            float armor = Math.Max(0f, armorAfter);

            // Armor landing exactly on zero still reports ReachedHealth, though health loses
            // nothing.
            if (armorAfter > 0f)
                return new DamageResult(armor, currentHealth, false);

            // The overflow past the armor held before the hit comes off health, so armor 5, health
            // 50, damage 12 leaves health 43.
            float health = Math.Max(0f, currentHealth - (effectiveDamage - currentArmor));
            return new DamageResult(armor, health, true);
        }
    }
}
