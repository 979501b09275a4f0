/*
 * Static helpers over Unity's global time scale, using the singleton instance to remember the
 * startup physics step and the scale saved by Pause.
 */
using Abstractions;
using UnityEngine;

public class TimeManager : Singleton<TimeManager>
{
    private float _defaultFixedDeltaTime;

    // === For paused functionality ===
    private float _timeScaleCache;

    protected override void Awake()
    {
        base.Awake();
        _defaultFixedDeltaTime = Time.fixedDeltaTime;
    }

    public static void ApplySlowMotion(float scale)
    {
        // Set slow-motion time scale (0.25 = quarter speed, 0 = freeze time)
        float clampedScale = Mathf.Clamp(scale, 0f, 1f);
        // The physics step shrinks with the scale, e.g. 0.25 turns a 0.02 s step into 0.005 s,
        // which keeps physics updates per real second constant.
        Time.timeScale = clampedScale;

        // Adjust physics update step
        Time.fixedDeltaTime = Instance._defaultFixedDeltaTime * clampedScale;
    }

    public static void ResetSlowMotion()
    {
        Time.timeScale = 1f;
        Time.fixedDeltaTime = Instance._defaultFixedDeltaTime;
    }

    public static void Pause()
    {
        Instance._timeScaleCache = Time.timeScale;
        Time.timeScale = 0f;
    }

    public static void Resume()
    {
        // The cache starts at zero, so calling Resume before any Pause leaves time stopped.
        Time.timeScale = Instance._timeScaleCache;
    }

    public static bool IsSlowMotionActive()
    {
        return Time.timeScale < 1f;
    }
}
