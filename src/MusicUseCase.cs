using System;
using UnityEngine;

/// <summary>
/// Pairs a music track with what decides whether that track is currently wanted, so
/// <see cref="GlobalAudioManager"/> can pick what should be playing from the use cases that
/// announce their states without hardcoding each one's own detection logic.
/// </summary>
public abstract class MusicUseCase : MonoBehaviour
{
    [SerializeField]
    private AudioClip clip;

    // Use case with higher priority decides the music while several are active at once (e.g. the
    // boss above the normal hub track).
    [SerializeField]
    private int priority;

    /// <summary>
    /// Raised whenever anything callers may care about changes; the manager re-evaluates its music
    /// on every such notification.
    /// </summary>
    public event Action<MusicUseCase> StateChanged;

    /// <summary>
    /// Whether this use case is currently wanting the music.
    /// Implementations call <see cref="NotifyStateChanged"/> whenever the value changes.
    /// </summary>
    public abstract bool IsActive { get; }

    /// <summary>
    /// Virtual so a use case can change its track, which the manager notices on the next state
    /// change.
    /// </summary>
    public virtual AudioClip Clip => clip;

    public int Priority => priority;

    /// <summary>
    /// Concrete types signal here once they know their own state may have changed.
    /// </summary>
    protected void NotifyStateChanged()
    {
        // Must also be called when Clip changes, or the manager keeps playing the old track.
        StateChanged?.Invoke(this);
    }
}
