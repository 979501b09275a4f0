/*
 * Places the camera each LateUpdate on a sphere around a target: pitch and yaw give a rotation,
 * the camera is pulled back along that rotation by a distance, and then it is aimed at the target.
 * A zoom offset eases toward a target value and is added both to the perspective distance and, for
 * orthographic cameras, to the ortho size. Shake adds random jitter for a set time after the
 * camera is aimed.
 */
using System;
using UnityEngine;

public class CameraController : MonoBehaviour
{
    [Header("Target")]
    [SerializeField] private Transform _target;
    
    [Header("Isometric Angle")]
    [SerializeField, Range(15f, 80f)] private float _pitch = 45f;
    [SerializeField, Range(-180f, 180f)] private float _yaw = 45f;
    
    [Header("Distance (Perspective — fixed distance from target)")]
    [SerializeField, Range(3f, 30f)] private float _distance = 12f;

    [Header("Size (Orthographic — fixed camera size)")]
    [SerializeField, Range(2f, 20f)] private float _orthoSize = 8f;

    [Header("Offset")]
    [SerializeField] private Vector3 _targetOffset = Vector3.zero;

    [Header("Shake")]
    [SerializeField, Range(0.01f, 0.5f)] private float _defaultShakeIntensity = 0.03f;
    [SerializeField, Range(0.05f, 0.5f)] private float _defaultShakeDuration = 0.1f;

    private Camera _camera;
    private float _shakeDuration;
    private float _shakeIntensity;

    private float _zoomOffset;
    private float _zoomOffsetTarget;
    private float _zoomSpeed;

    private void Awake()
    {
        _camera = GetComponent<Camera>();
    }

    private void LateUpdate()
    {
        // With no target the camera stays where it is, and zoom easing and the shake timer pause
        // as well.
        if (!_target) return;

        // MoveTowards moves at most _zoomSpeed units per second. For example, an offset going from
        // 0 to a target of 4 at speed 2 takes two seconds, and a speed of zero freezes the offset.
        _zoomOffset = Mathf.MoveTowards(_zoomOffset, _zoomOffsetTarget, _zoomSpeed * Time.deltaTime);

        Vector3 focusPoint = _target.position + _targetOffset;
        Quaternion rotation = Quaternion.Euler(_pitch, _yaw, 0f);

        // Orthographic: lower orthographicSize = zoomed in, higher = zoomed out
        if (_camera != null && _camera.orthographic)
        {
            _camera.orthographicSize = _orthoSize + _zoomOffset;
        }

        // Perspective: lower distance = zoomed in, higher = zoomed out
        Vector3 offset = rotation * new Vector3(0f, 0f, -(_distance + _zoomOffset));

        transform.position = focusPoint + offset;
        transform.LookAt(focusPoint);
        
        if (_shakeDuration > 0)
        {
            // Jitter is added after LookAt, so it moves the camera without re-aiming it. The
            // position is rebuilt from scratch each frame, so the jitter never builds up.
            transform.position += UnityEngine.Random.insideUnitSphere * _shakeIntensity;
            _shakeDuration -= Time.deltaTime;
        }
    }
    
    /// <summary>
    /// A new shake replaces any running one rather than stacking with it.
    /// </summary>
    public void Shake(float intensity, float duration)
    {
        _shakeIntensity = intensity;
        _shakeDuration = duration;
    }

    public void Shake()
    {
        Shake(_defaultShakeIntensity, _defaultShakeDuration);
    }

    public float Pitch
    {
        get => _pitch;
        // Clamped to the same range as the inspector slider, so code cannot set a pitch the
        // inspector forbids.
        set => _pitch = Mathf.Clamp(value, 15f, 80f);
    }

    public float Yaw
    {
        get => _yaw;
        set => _yaw = Mathf.Clamp(value, -180f, 180f);
    }

    public void SetZoomOffset(float offset, float speed)
    {
        _zoomOffsetTarget = offset;
        _zoomSpeed = speed;
    }
}
