/*
 * Hold-to-sprint with stamina. Each frame it decides whether the player wants to sprint: the
 * action is held, the player is moving and not in combat. It switches PlayerController's speed
 * multiplier between sprintSpeedMultiplier and 1. Stamina drains while sprinting and regenerates
 * after a delay once sprinting stops. Changes are reported through OnStaminaChanged, which Start
 * also raises once so listeners see the initial full value.
 */
using System;
using UnityEngine;
using UnityEngine.InputSystem;

namespace Player
{
    [RequireComponent(typeof(PlayerController))]
    public class PlayerSprint : MonoBehaviour
    {
        [Header("Input")]
        [SerializeField] // hold to sprint
        InputActionReference sprintAction;

        [Header("Speed")]
        [SerializeField] float sprintSpeedMultiplier = 1.6f;

        [Header("Stamina")]
        [SerializeField] float maxStamina = 100f;
        [SerializeField] float staminaDrainRate = 25f;  // units per second while sprinting
        [SerializeField] float staminaRegenRate = 20f;
        /// <summary>
        /// Seconds after the last sprinting frame before regeneration begins.
        /// </summary>
        [SerializeField] float regenDelay = 1f;
        /// <summary>
        /// This only gates starting a sprint; a sprint already running continues down to 0.
        /// </summary>
        [SerializeField] float minStaminaToSprint = 10f; // need a little to start a sprint

        PlayerController _controller;
        InputAction _action;

        float _stamina;
        float _regenPauseUntil;
        bool _isSprinting;

        public event Action<float, float> OnStaminaChanged; // current, max

        public bool IsSprinting => _isSprinting;
        public float CurrentStamina => _stamina;
        public float MaxStamina => maxStamina;

        void Awake()
        {
            _controller = GetComponent<PlayerController>();
            // Set in Awake so stamina is full before Start reports it.
            _stamina = maxStamina;
        }

        void Start()
        {
            // A serialized reference is used if set; otherwise the project-wide actions are
            // searched for one named Sprint.
            _action = sprintAction != null ? sprintAction.action : InputSystem.actions?.FindAction("Sprint");

            if (_action == null) Debug.LogWarning("[PlayerSprint] No Sprint action found; sprint disabled.", this);

            OnStaminaChanged?.Invoke(_stamina, maxStamina);
        }

        void Update()
        {
            // Respect the global freeze signals.
            if (Time.timeScale == 0f || !InputManager.PlayerInputEnabled) return;

            // Block sprinting while in combat, and only sprint into motion
            // (no burning stamina while standing still).
            bool wantsSprint = _action != null && _action.IsPressed() && _controller.IsMoving && !Enemy.CombatState.InCombat;

            // While sprinting, only the wish to sprint is rechecked, not the minimum stamina.
            if (_isSprinting)
            {
                if (!wantsSprint) StopSprint();
            }
            else if (wantsSprint && _stamina >= minStaminaToSprint)
            {
                _isSprinting = true;
                _controller.SpeedMultiplier = sprintSpeedMultiplier;
            }

            float previous = _stamina;

            if (_isSprinting)
            {
                // Example: a drain of 25 per second empties 100 stamina in 4 seconds of sprinting.
                _stamina = Mathf.Max(0f, _stamina - staminaDrainRate * Time.deltaTime);
                // Pushed forward on every sprinting frame, so regeneration starts regenDelay after
                // the sprint ends.
                _regenPauseUntil = Time.time + regenDelay;
                if (_stamina <= 0f) StopSprint(); // exhausted
            }
            else if (Time.time >= _regenPauseUntil && _stamina < maxStamina)
            {
                // With the defaults, refilling from 0 takes the 1 s delay plus 5 s of
                // regeneration.
                _stamina = Mathf.Min(maxStamina, _stamina + staminaRegenRate * Time.deltaTime);
            }

            // The event fires only on a real change, so a full bar while idle raises nothing.
            if (!Mathf.Approximately(previous, _stamina))
            {
                OnStaminaChanged?.Invoke(_stamina, maxStamina);
            }
        }

        void StopSprint()
        {
            _isSprinting = false;
            _controller.SpeedMultiplier = 1f;
        }

        // Never leave the player stuck at sprint speed (e.g. disabled mid-sprint).
        void OnDisable() => StopSprint();
    }
}
