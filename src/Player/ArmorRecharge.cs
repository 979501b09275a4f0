/*
 * Restores the armor of the sibling Health component after the owner stops taking damage. It
 * subscribes to Health's events and runs a three-state machine. A drop in armor or health since
 * the previous event puts it into Cooldown with a fresh delay. Update counts that delay down, and
 * Recharging then repairs armor toward MaxBaseArmor in Burst, Accelerating or Constant mode until
 * none is missing. Death drops it back to Idle.
 */
using UI;
using UnityEngine;

namespace Player
{
    [RequireComponent(typeof(Health))]
    public class ArmorRecharge : MonoBehaviour
    {
        [Header("Mode")]
        [SerializeField] private RechargeMode _rechargeMode = RechargeMode.Accelerating;

        [Header("Timing")]
        [SerializeField] private float _rechargeDelay = 5f;

        [Header("Rates")]
        [SerializeField] private float _rechargeRate = 15f;
        [SerializeField] private float _maxRechargeRate = 40f;
        [SerializeField] private float _accelerationTime = 3f;

        private Health _health;
        private ScreenEffectsController _screenEffectsController;
        private State _state = State.Idle;
        private float _cooldownTimer;
        private float _rechargeElapsed;
        /// <summary>
        /// Negative values mean no baseline has been recorded yet, so the first event sets a
        /// baseline and is never counted as a hit.
        /// </summary>
        private float _lastArmor = -1f;
        private float _lastHealth = -1f;

        public bool IsRecharging => _state == State.Recharging;

        private void Awake()
        {
            _health = GetComponent<Health>();
            _screenEffectsController = FindFirstObjectByType<ScreenEffectsController>();
        }

        private void OnEnable()
        {
            _health.OnHealthChanged += OnHealthChanged;
            _health.OnDeath += OnDeath;
        }

        private void OnDisable()
        {
            _health.OnHealthChanged -= OnHealthChanged;
            _health.OnDeath -= OnDeath;
        }

        private void OnDeath() => _state = State.Idle;

        private void OnHealthChanged(HealthChangedArgs args)
        {
            // first call just captures the baseline and is not treated as damage
            bool tookDamage = (_lastArmor >= 0f && args.CurrentArmor  < _lastArmor) ||
                              (_lastHealth >= 0f && args.CurrentHealth < _lastHealth);
            // The baseline updates on every event, heals and repairs included, so a later hit is
            // compared with the latest values. For example, armor recharged from 30 to 40 and then
            // hit to 35 counts as damage.
            _lastArmor  = args.CurrentArmor;
            _lastHealth = args.CurrentHealth;

            if (!tookDamage) return;

            // reset on every hit
            _cooldownTimer = _rechargeDelay;
            // Clearing the elapsed time means a hit during recharging restarts the acceleration
            // from the base rate.
            _rechargeElapsed = 0f;
            _state = State.Cooldown;
        }

        private void Update()
        {
            if (_state == State.Idle) return;

            switch (_state)
            {
                case State.Cooldown:   UpdateCooldown();   break;
                case State.Recharging: UpdateRecharging(); break;
            }
        }

        private void UpdateCooldown()
        {
            _cooldownTimer -= Time.deltaTime;
            if (_cooldownTimer > 0f) return;

            // cooldown expired — start recharging if armor needs it
            if (_health.MaxBaseArmor - _health.CurrentArmor <= 0f)
            {
                // If armor is already full when the delay ends, the component goes idle with no
                // heal flash.
                _state = State.Idle;
                return;
            }

            _state = State.Recharging;
            _rechargeElapsed = 0f;
            // The flash fires once per recharge start. The null check covers scenes with no
            // ScreenEffectsController.
            _screenEffectsController?.TriggerHealFlash();
        }

        private void UpdateRecharging()
        {
            float missing = _health.MaxBaseArmor - _health.CurrentArmor;

            // goes idle when armor reaches max
            if (missing <= 0f)
            {
                _state = State.Idle;
                return;
            }

            float amount;
            switch (_rechargeMode)
            {
                case RechargeMode.Burst:
                    // Burst restores all missing armor in a single frame.
                    _health.Repair(missing);
                    _state = State.Idle;
                    return;

                case RechargeMode.Accelerating:
                    _rechargeElapsed += Time.deltaTime;
                    // t ramps from 0 to 1 over _accelerationTime. A zero or negative time skips
                    // the ramp and avoids dividing by zero.
                    float t = _accelerationTime > 0f ? Mathf.Clamp01(_rechargeElapsed / _accelerationTime) : 1f;
                    float rate = Mathf.Lerp(_rechargeRate, _maxRechargeRate, t);
                    // With rate 15, max 40 and 3 s: at 1.5 s, t is 0.5 and the rate is 27.5 per
                    // second. At 60 fps that is about 0.46 per frame. Capping at missing keeps the
                    // repair from going past max.
                    amount = Mathf.Min(rate * Time.deltaTime, missing);
                    break;

                default: // Constant
                    amount = Mathf.Min(_rechargeRate * Time.deltaTime, missing);
                    break;
            }

            _health.Repair(amount);
        }

        private enum State { Idle, Cooldown, Recharging }
    }
}
