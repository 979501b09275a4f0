using System.Collections;
using System.Linq;
using UnityEngine;

/// <summary>
/// Drives the long-running music track. Each MusicUseCase on the same GameObject voices one situation
/// in the game (boss fight, in the hub, dying, ...) with its own clip and priority; whenever any use
/// case changes state, the active one is resolved (enabled and currently active, highest priority wins)
/// and the music crossfades between two AudioSource layers to its clip - unless the same use case is
/// still active and its clip is already the one audible, which is left playing.
/// </summary>
public class GlobalAudioManager : MonoBehaviour
{
    // Default for the music volume slider the first time, when no saved setting exists.
    private const float DefaultMusicVolume = 0.3f;

    [SerializeField]
    [Min(0f)]
    private float fadeDuration = 1f;

    // Ceiling for the volume both layers get, backed by the music volume slider.
    [SerializeField]
    [Range(0f, 1f)]
    private float musicVolume = DefaultMusicVolume;

    [SerializeField]
    private AudioSource primarySource;

    [SerializeField]
    private AudioSource secondarySource;

    // Use cases found on this manager's own GameObject, in no particular order.
    private MusicUseCase[] _useCases;

    // Use case whose clip is dictating the music right now, if any is wanting music at all.
    private MusicUseCase _activeUseCase;

    // Fade currently running, if any, so a new change can interrupt it cleanly.
    private Coroutine _transition;

    // Clip the running fade is heading to (null when it fades to silence).
    private AudioClip _fadeTarget;

    private void Awake()
    {
        // The saved slider value overrides the inspector value on every load.
        musicVolume = PlayerPrefs.GetFloat("music_volume", DefaultMusicVolume);
        ConfigureSource(primarySource);
        ConfigureSource(secondarySource);
        // Only use cases on this same GameObject are found, once; ones added later are never
        // subscribed.
        _useCases = GetComponents<MusicUseCase>();
    }

    /// <summary>
    /// Set ceiling both layers fade towards; called when the player drags the settings slider.
    /// Both layers are rescaled on the spot, so the new volume shows up immediately
    /// instead of waiting for the next fade.
    /// </summary>
    public void SetMusicVolume(float volume)
    {
        float previousVolume = musicVolume;
        musicVolume = Mathf.Clamp01(volume);

        // Each layer keeps its share of the ceiling: a layer at 0.15 under 0.3 goes to 0.3 when
        // the ceiling rises to 0.6.
        if (previousVolume > 0f)
        {
            primarySource.volume = primarySource.volume / previousVolume * musicVolume;
            secondarySource.volume = secondarySource.volume / previousVolume * musicVolume;
        }
        else
        {
            // Volume starting from zero leaves the layers with no ratio left to rescale against,
            // so every playing layer picks up the new ceiling outright.
            if (primarySource.isPlaying)
            {
                primarySource.volume = musicVolume;
            }

            if (secondarySource.isPlaying)
            {
                secondarySource.volume = musicVolume;
            }
        }
    }

    private void OnEnable()
    {
        foreach (MusicUseCase useCase in _useCases)
        {
            useCase.StateChanged += OnUseCaseStateChanged;
        }

        // Use cases may already be active when this manager turns on (for example a scene that loads
        // straight into one of them), and no state change will be raised to announce that.
        RefreshMusic();
    }

    private void OnDisable()
    {
        foreach (MusicUseCase useCase in _useCases)
        {
            useCase.StateChanged -= OnUseCaseStateChanged;
        }

        if (_transition != null)
        {
            StopCoroutine(_transition);
        }

        StopSource(primarySource);
        StopSource(secondarySource);
        // Cleared so that enabling again restarts the music even if the same use case is still
        // active.
        _activeUseCase = null;
    }

    private void OnUseCaseStateChanged(MusicUseCase _)
    {
        RefreshMusic();
    }

    private void RefreshMusic()
    {
        // A manager with no enabled, active use case wants silence, which counts as wanting no clip.
        MusicUseCase useCase = _useCases
            .Where(useCase => useCase.isActiveAndEnabled && useCase.IsActive)
            .OrderByDescending(useCase => useCase.Priority)
            .FirstOrDefault();
        // A chosen use case with no clip is treated like silence and fades everything out.
        AudioClip nextClip = useCase != null ? useCase.Clip : null;

        // Same use case with its clip already audible, or already fading in: leave it alone rather
        // than restarting the track from the beginning.
        if (useCase == _activeUseCase && (_transition != null ? _fadeTarget : CurrentClip) == nextClip)
        {
            return;
        }

        _activeUseCase = useCase;
        StartTransition(nextClip);
    }

    // The clip on whichever layer is louder right now, or null when that layer is not playing.
    private AudioClip CurrentClip
    {
        get
        {
            // Ties favour the primary layer, matching the outgoing pick in StartTransition, so
            // both agree on which layer is audible.
            AudioSource audible = primarySource.volume >= secondarySource.volume
                ? primarySource
                : secondarySource;
            return audible.isPlaying ? audible.clip : null;
        }
    }

    private void StartTransition(AudioClip nextClip)
    {
        _fadeTarget = nextClip;
        // A new change mid-fade interrupts it: the new fade starts from the volumes the layers
        // currently sit at.
        if (_transition != null)
        {
            StopCoroutine(_transition);
        }

        // The louder layer fades out and the quieter one is reused, so at most two clips ever
        // overlap.
        AudioSource outgoing = primarySource.volume >= secondarySource.volume
            ? primarySource
            : secondarySource;
        AudioSource incoming = outgoing == primarySource ? secondarySource : primarySource;

        if (nextClip == null)
        {
            _transition = StartCoroutine(FadeOut());
            return;
        }

        // Clears whatever the reused layer held from an interrupted fade before loading the new
        // clip.
        StopSource(incoming);
        incoming.clip = nextClip;
        incoming.time = 0f;
        incoming.volume = 0f;
        incoming.Play();
        _transition = StartCoroutine(Crossfade(outgoing, incoming));
    }

    private IEnumerator Crossfade(AudioSource outgoing, AudioSource incoming)
    {
        // If the ceiling shifts mid-fade the fading layer slides along with it rather than jumping,
        // preserving exactly where this fade currently is relative to the ceiling.
        float outgoingStartRatio = musicVolume > 0f ? outgoing.volume / musicVolume : 0f;
        float elapsed = 0f;

        while (elapsed < fadeDuration)
        {
            // Unscaled time keeps fades running while the game is paused with timeScale at zero.
            elapsed += Time.unscaledDeltaTime;
            // A zero duration jumps straight to the end volumes instead of dividing by zero.
            float progress = fadeDuration <= 0f ? 1f : Mathf.Clamp01(elapsed / fadeDuration);
            outgoing.volume = Mathf.Lerp(outgoingStartRatio * musicVolume, 0f, progress);
            // The incoming layer always starts at zero here, since StartTransition has just reset
            // it.
            incoming.volume = Mathf.Lerp(0f, musicVolume, progress);
            yield return null;
        }

        // Run after the loop so the final volumes are exact even when the last step overshot.
        StopSource(outgoing);
        incoming.volume = musicVolume;
        _transition = null;
    }

    private IEnumerator FadeOut()
    {
        // Measured across both layers, since an interrupted transition may have left either one
        // mid-fade, so the silence fades from wherever the music currently was instead of jumping.
        float primaryStartRatio = musicVolume > 0f ? primarySource.volume / musicVolume : 0f;
        float secondaryStartRatio = musicVolume > 0f ? secondarySource.volume / musicVolume : 0f;
        float elapsed = 0f;

        while (elapsed < fadeDuration)
        {
            elapsed += Time.unscaledDeltaTime;
            float progress = fadeDuration <= 0f ? 1f : Mathf.Clamp01(elapsed / fadeDuration);
            primarySource.volume = Mathf.Lerp(primaryStartRatio * musicVolume, 0f, progress);
            secondarySource.volume = Mathf.Lerp(secondaryStartRatio * musicVolume, 0f, progress);
            yield return null;
        }

        StopSource(primarySource);
        StopSource(secondarySource);
        _transition = null;
    }

    private static void ConfigureSource(AudioSource source)
    {
        source.playOnAwake = false;
        source.loop = true;

        // Music applies everywhere equally, with no spatial falloff.
        source.spatialBlend = 0f;

        // Starts silent so CurrentClip and the louder-layer pick see no layer as audible before
        // the first fade.
        source.volume = 0f;
    }

    private static void StopSource(AudioSource source)
    {
        source.Stop();
        source.clip = null;
        source.volume = 0f;
    }
}
