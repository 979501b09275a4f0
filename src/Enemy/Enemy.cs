/*
 * Base enemy component that ties a required Health to a death event and a combat flag. Start
 * subscribes to the health's death; OnDeath raises EnemyDied with this enemy, then destroys the
 * object. Areas switch the flag through EnterCombat and LeaveCombat.
 */
using System;
using Interaction;
using UnityEngine;

namespace Enemy
{
    [RequireComponent(typeof(Health))]
    public class Enemy : MonoBehaviour, IScannable
    {
        [SerializeField] protected string enemyName = "Enemy";
        public string EnemyName => enemyName;
        public event Action<Enemy> EnemyDied;
        protected Health health;
        /// <summary>
        /// Not serialized, so every instance starts out of combat.
        /// </summary>
        [NonSerialized]
        public bool isInCombat = false;
        public virtual float ScanDifficulty { get; } = 1f;

        protected virtual void OnDeath()
        {
            // Raised before Destroy so listeners can still read this enemy.
            EnemyDied?.Invoke(this);
            health.OnDeath -= OnDeath;
            Destroy(gameObject);
        }

        public void EnterCombat()
        {
            isInCombat = true;
        }

        public void LeaveCombat()
        {
            isInCombat = false;
        }

        protected virtual void Start()
        {
            health = GetComponent<Health>();
            health.OnDeath += OnDeath;
            // Adds the pulse effect only when the object lacks one, so no duplicate is added.
            if (GetComponent<Interaction.EmissivePulse>() == null)
            {
                gameObject.AddComponent<Interaction.EmissivePulse>();
            }
        }

        public Transform Transform => transform;
        public virtual void OnScanCompleted() { }
    }
}
