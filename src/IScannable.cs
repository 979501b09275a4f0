using UnityEngine;

public interface IScannable
{
    Transform Transform { get; }

    /// <summary>
    /// Difficulty of scanning this object, as read by the scanner.
    /// </summary>
    float ScanDifficulty { get; }

    /// <summary>
    /// Called when the scanner has completed its scan.
    /// </summary>
    void OnScanCompleted();
}
