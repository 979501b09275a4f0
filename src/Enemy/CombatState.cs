/*
 * Tracks how many combat sources are active across the game and reports one combined mode. Areas
 * call EnterCombat and ExitCombat in pairs with the same mode, and the two counters decide
 * CurrentMode, with any active wave taking priority over encounters. Events fire only when that
 * combined mode actually changes.
 */
using System;
using UnityEngine;

namespace Enemy
{
    public static class CombatState
    {
        private static int _activeEncounters;
        private static int _activeWaves;

        public static bool InCombat => CurrentMode != CombatMode.None;
        /// <summary>
        /// Example: one encounter and one wave give Wave; ending the wave gives Encounter; ending
        /// both gives None.
        /// </summary>
        public static CombatMode CurrentMode =>
            _activeWaves > 0 ? CombatMode.Wave :
            _activeEncounters > 0 ? CombatMode.Encounter :
            CombatMode.None;

        /// <summary>
        /// Fires true when combat starts from None and false when it returns to None, not on Wave
        /// and Encounter switches.
        /// </summary>
        public static event Action<bool> OnCombatChanged;
        public static event Action<CombatMode> OnCombatModeChanged;

        public static void EnterCombat(CombatMode mode)
        {
            CombatMode previousMode = CurrentMode;
            switch (mode)
            {
                case CombatMode.Encounter:
                    _activeEncounters++;
                    break;
                case CombatMode.Wave:
                    _activeWaves++;
                    break;

                default:
                    throw new ArgumentOutOfRangeException(nameof(mode), mode, null);
            }

            NotifyChanges(previousMode);
        }

        public static void ExitCombat(CombatMode mode)
        {
            CombatMode previousMode = CurrentMode;
            switch (mode)
            {
                case CombatMode.Encounter:
                    // Clamped at zero so an unmatched exit cannot make the count negative.
                    _activeEncounters = Mathf.Max(0, _activeEncounters - 1);
                    break;
                case CombatMode.Wave:
                    _activeWaves = Mathf.Max(0, _activeWaves - 1);
                    break;

                default:
                    throw new ArgumentOutOfRangeException(nameof(mode), mode, null);
            }

            NotifyChanges(previousMode);
        }

        private static void NotifyChanges(CombatMode previousMode)
        {
            CombatMode currentMode = CurrentMode;
            // Example: with an encounter active, a wave entering turns Encounter into Wave, so
            // only OnCombatModeChanged fires; a second wave changes nothing and fires neither.
            if (previousMode == currentMode)
            {
                return;
            }

            if (previousMode == CombatMode.None || currentMode == CombatMode.None)
            {
                OnCombatChanged?.Invoke(currentMode != CombatMode.None);
            }

            OnCombatModeChanged?.Invoke(currentMode);
        }

        /// <summary>
        /// Also drops subscribers so handlers from a previous play session are not called.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void ResetStatics()
        {
            _activeEncounters = 0;
            _activeWaves = 0;
            OnCombatChanged = null;
            OnCombatModeChanged = null;
        }
    }
}
