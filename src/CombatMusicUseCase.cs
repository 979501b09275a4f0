/*
 * A music use case that is active while CombatState reports combat and that picks the encounter or
 * wave clip by the current combat mode, returning null for other modes. It notifies a state change
 * when enabled and on every combat mode change.
 */
using Enemy;
using UnityEngine;

public class CombatMusicUseCase : MusicUseCase
{
    [SerializeField] private AudioClip encounterClip;
    [SerializeField] private AudioClip waveClip;

    public override bool IsActive => CombatState.InCombat;
    
    public override AudioClip Clip => CombatState.CurrentMode switch
    {
        CombatMode.Encounter => encounterClip,
        CombatMode.Wave => waveClip,
        _ => null
    };

    private void OnEnable()
    {
        CombatState.OnCombatModeChanged += OnCombatModeChanged;
        NotifyStateChanged();
    }

    private void OnDisable()
    {
        CombatState.OnCombatModeChanged -= OnCombatModeChanged;
    }

    private void OnDestroy()
    {
        // Removing a handler that is no longer attached leaves the event unchanged, so
        // unsubscribing here after OnDisable is harmless.
        CombatState.OnCombatModeChanged -= OnCombatModeChanged;
    }

    private void OnCombatModeChanged(CombatMode _)
    {
        NotifyStateChanged();
    }
}
