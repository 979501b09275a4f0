using Abstractions;
using UnityEngine;

public class CameraManager : Singleton<CameraManager>
{
    [SerializeField] private CameraController _cameraController;

    /// <summary>
    /// Static entry point that forwards zoom requests to the CameraController held by the singleton
    /// instance.
    /// </summary>
    public static void SetZoomOffset(float offset, float speed)
    {
        Instance._cameraController.SetZoomOffset(offset, speed);
    }
}
