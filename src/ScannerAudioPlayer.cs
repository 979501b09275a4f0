/*
 * Plays a rising progress cue timed to end as a scan ends. Scanner events start, stop and complete
 * a session, and tracker callbacks feed progress into a smoothed progress-per-second estimate.
 * Update uses that estimate to start the non-looping clip once enough progress exists and the
 * remaining scan time fits the clip slowed to its lowest pitch. It then keeps retuning the pitch
 * so the clip's remaining audio matches the remaining scan time. Completion reuses the stop path
 * and then plays the success sound.
 */
using Player;
using UnityEngine;

public class ScannerAudioPlayer : MonoBehaviour
{
    private const float MinProgressSpeed = 0.001f;

    [SerializeField] private AudioSource progressAudioSource;
    [SerializeField] private AudioSource successAudioSource;
    [SerializeField] private Scanner scanner;
    [SerializeField] private float minProgressPitch = 0.75f;
    [SerializeField] private float maxProgressPitch = 1.35f;
    [SerializeField] private float pitchSmoothingSpeed = 4f;
    [SerializeField] private float progressSpeedSmoothing = 6f;
    [SerializeField] private float minProgressToStartRise = 0.15f;
    [SerializeField] private float rearmEtaMultiplier = 1.4f;
    [SerializeField] private float progressDropRearmThreshold = 0.08f;

    private float defaultProgressPitch = 1f;
    private ScanProgressTracker scanProgressTracker;

    private bool isScanning;
    private float scanProgress;
    private float previousScanProgress;
    private float smoothedProgressSpeed;
    private float lastProgressSampleTime;
    private float riseStartProgress;
    private bool riseStarted;

    private void Awake()
    {
        if (progressAudioSource != null)
        {
            // The inspector pitch is kept so every reset returns to it.
            defaultProgressPitch = progressAudioSource.pitch;
        }

        if (scanner != null)
        {
            scanProgressTracker = scanner.GetComponent<ScanProgressTracker>();
            if (scanProgressTracker != null)
            {
                scanProgressTracker.OnProgressChanged += SetScanProgress;
            }

            scanner.OnScanStarted += HandleScanStarted;
            scanner.OnScanCompleted += HandleScanCompleted;
            scanner.OnScanStopped += HandleScanStopped;
        }
    }

    private void Update()
    {
        // The clip must be checked because both rise paths read clip.length.
        if (!isScanning || progressAudioSource == null || progressAudioSource.clip == null)
        {
            return;
        }

        if (riseStarted)
        {
            UpdatePlayingRise();
            return;
        }

        TryStartRise();
    }

    private void UpdatePlayingRise()
    {
        if (!progressAudioSource.isPlaying)
        {
            // Once the clip ends on its own, the cue resets and TryStartRise may start it again on
            // a later frame.
            ResetProgressAudio();
            riseStarted = false;
            return;
        }

        // Progress falling back past the threshold, e.g. below 0.42 for a rise started at 0.5,
        // restarts the wait from scratch.
        if (scanProgress < riseStartProgress - progressDropRearmThreshold)
        {
            ResetProgressAudio();
            riseStarted = false;
            return;
        }

        float estimatedRemainingScanTime = GetEstimatedRemainingScanTime();
        float remainingAudioTime =
            Mathf.Max(0f, progressAudioSource.clip.length - progressAudioSource.time);

        if (estimatedRemainingScanTime <= 0f || remainingAudioTime <= 0f)
        {
            return;
        }

        float remainingAudioDurationAtMinPitch = remainingAudioTime / minProgressPitch;
        // If the scan now looks too slow for the audio left, even at lowest pitch plus a margin,
        // the cue is dropped: 1 s of audio at pitch 0.75 lasts 1.33 s, and the 1.4 multiplier puts
        // the limit near 1.87 s.
        if (estimatedRemainingScanTime >
            remainingAudioDurationAtMinPitch * rearmEtaMultiplier)
        {
            ResetProgressAudio();
            riseStarted = false;
            return;
        }

        // Example: 1 s of audio and 0.8 s of scan left give a target pitch of 1.25.
        float targetPitch = Mathf.Clamp(
            remainingAudioTime / estimatedRemainingScanTime,
            minProgressPitch,
            maxProgressPitch);

        // This approach is exponential and independent of frame rate: at speed 4 and 60 frames per
        // second each frame closes about 6.4% of the gap.
        float smoothing = 1f - Mathf.Exp(-pitchSmoothingSpeed * Time.deltaTime);
        progressAudioSource.pitch = Mathf.Lerp(progressAudioSource.pitch, targetPitch, smoothing);
    }

    private void TryStartRise()
    {
        if (scanProgress < minProgressToStartRise)
        {
            return;
        }

        float estimatedRemainingScanTime = GetEstimatedRemainingScanTime();
        if (estimatedRemainingScanTime <= 0f)
        {
            return;
        }

        float audioDuration = progressAudioSource.clip.length;
        float audioDurationAtMinPitch = audioDuration / minProgressPitch;

        // A 2 s clip at minimum pitch 0.75 stretches to about 2.67 s, so an estimate of 3 s keeps
        // waiting, while 2.5 s starts the clip at pitch 2 / 2.5 = 0.8.
        if (estimatedRemainingScanTime > audioDurationAtMinPitch)
        {
            return;
        }

        float targetPitch = Mathf.Clamp(
            audioDuration / estimatedRemainingScanTime,
            minProgressPitch,
            maxProgressPitch);

        progressAudioSource.Stop();
        progressAudioSource.loop = false;
        progressAudioSource.time = 0f;
        progressAudioSource.pitch = targetPitch;
        progressAudioSource.Play();
        riseStarted = true;
        riseStartProgress = scanProgress;
    }

    private float GetEstimatedRemainingScanTime()
    {
        // Returns -1 to signal no estimate while progress is stalled; otherwise, for example,
        // progress 0.4 at 0.2 per second leaves 3 s.
        if (smoothedProgressSpeed <= MinProgressSpeed)
        {
            return -1f;
        }

        return Mathf.Max(0f, 1f - scanProgress) / smoothedProgressSpeed;
    }

    private void OnDestroy()
    {
        if (scanner != null)
        {
            if (scanProgressTracker != null)
            {
                scanProgressTracker.OnProgressChanged -= SetScanProgress;
            }

            scanner.OnScanStarted -= HandleScanStarted;
            scanner.OnScanStopped -= HandleScanStopped;
            scanner.OnScanCompleted -= HandleScanCompleted;
        }
    }

    private void SetScanProgress(float progress)
    {
        if (!isScanning)
        {
            return;
        }

        progress = Mathf.Clamp01(progress);
        float currentTime = Time.time;
        float deltaTime = currentTime - lastProgressSampleTime;
        // Two samples at the same Time.time skip the speed update but still store the progress.
        // Decreases count as zero speed, so the estimate decays instead of going negative.
        if (deltaTime > 0f)
        {
            float instantProgressSpeed =
                Mathf.Max(0f, progress - previousScanProgress) / deltaTime;
            float smoothing = 1f - Mathf.Exp(-progressSpeedSmoothing * deltaTime);
            smoothedProgressSpeed = Mathf.Lerp(
                smoothedProgressSpeed,
                instantProgressSpeed,
                smoothing);
        }

        previousScanProgress = progress;
        scanProgress = progress;
        lastProgressSampleTime = currentTime;
    }

    private void HandleScanStarted()
    {
        isScanning = true;
        // The reset stamps the sample clock with the start time, so the first progress callback
        // measures speed from the start of the scan.
        ResetScanState();
        if (progressAudioSource == null)
        {
            return;
        }

        ResetProgressAudio();
    }

    private void HandleScanStopped()
    {
        isScanning = false;
        ResetScanState();
        if (progressAudioSource == null)
        {
            return;
        }

        ResetProgressAudio();
    }

    private void ResetScanState()
    {
        scanProgress = 0f;
        previousScanProgress = 0f;
        smoothedProgressSpeed = 0f;
        lastProgressSampleTime = Time.time;
        riseStartProgress = 0f;
        riseStarted = false;
    }

    private void ResetProgressAudio()
    {
        progressAudioSource.Stop();
        progressAudioSource.loop = false;
        progressAudioSource.pitch = defaultProgressPitch;
        progressAudioSource.time = 0f;
    }

    private void HandleScanCompleted()
    {
        HandleScanStopped();
        if (successAudioSource != null)
        {
            successAudioSource.Play();
        }
    }
}
