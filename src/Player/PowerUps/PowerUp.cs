/*
 * Serializable settings for one power-up: the enemy name it is looked up by, HUD name and
 * description, the weapon and optional ability it grants, and its duration in seconds. DisplayName
 * falls back to sourceEnemyName when displayName is null, empty or whitespace.
 */
using System;
using Player.Abilities;
using Player.Weapons;
using UnityEngine;

namespace Player.PowerUps
{
    [Serializable]
    public class PowerUp
    {
        public string sourceEnemyName;
        [Tooltip("Player-facing weapon name shown in the HUD (falls back to sourceEnemyName).")]
        public string displayName;

        [Tooltip("Short player-facing summary of the weapon + SPACE ability.")]
        [TextArea(2, 4)]
        public string description;

        public PlayerWeapon weapon;

        public float durationInSeconds;
        public AbilityController abilityController;

        public string DisplayName =>
            string.IsNullOrWhiteSpace(displayName) ? sourceEnemyName : displayName;
    }
}
