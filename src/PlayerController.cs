/*
 * Drives a CharacterController from Input System move callbacks and the mouse. Each unpaused frame
 * it integrates gravity, turns the body toward the cursor's point on a ground plane, and then
 * moves relative to the camera's yaw while passing local-space velocity to the animator. Speed
 * combines the base speed, SpeedMultiplier, a positive external velocity and a clamped penalty,
 * and rooting zeroes the stored input.
 */
using UnityEngine;
using UnityEngine.InputSystem;

[RequireComponent(typeof(Health))]
public class PlayerController : MonoBehaviour
{
    [Header("Camera")]
    [SerializeField] private Camera _camera;

    [Header("Movement Settings")]
    [SerializeField] private float _moveSpeed = 5f;
    public float SpeedMultiplier { get; set; }
    = 1f;

    [Header("Rotation Settings")]
    [Tooltip("Degrees per second")]
    [SerializeField] private float _rotationSpeed = 900f;

    private readonly float _gravity = -9.81f;

    private float _verticalVelocity;
    private Vector2 _moveInput;
    private Animator _animator;
    private float _externalVelocity = 0.0f; // New variable for external velocity
    private float _movementModifier = 1f;
    public CharacterController characterController;
    private Health _health;

    private bool _rooted;

    private void Start()
    {
        characterController = GetComponent<CharacterController>();
        _animator = GetComponentInChildren<Animator>();
        _animator.speed = 2f;

        _externalVelocity = 0.0f;

        _health = GetComponent<Health>();
        _health.OnDeath += OnDeath;
    }

    private void Update()
    {
        // Returning here also skips gravity and Move, so a player in mid-air hangs in place until
        // play resumes.
        if (Time.timeScale == 0.0f || !InputManager.PlayerInputEnabled)
            return;

        ApplyGravity();
        HandleRotation();
        HandleMovement();
    }

    private void OnDeath()
    {

    }

    // === Applies gravity ===
    private void ApplyGravity()
    {
        if (characterController.isGrounded && _verticalVelocity < 0)
        {
            // When grounded and falling, a small constant downward speed keeps the controller
            // pressed to the ground instead of building up. Otherwise speed grows by -9.81 per
            // second, e.g. -4.905 after half a second of falling from rest.
            _verticalVelocity = -2f;
            return;
        }

        _verticalVelocity += _gravity * Time.deltaTime;
    }

    // === Makes player face mouse direction ===
    private void HandleRotation()
    {
        if (Mouse.current == null) return;

        Vector2 mouseScreenPos = Mouse.current.position.ReadValue();

        Ray ray = _camera.ScreenPointToRay(mouseScreenPos);
        Plane groundPlane = new Plane(Vector3.up, transform.position);

        if (groundPlane.Raycast(ray, out float enter))
        {
            Vector3 hitPoint = ray.GetPoint(enter);

            Vector3 direction = hitPoint - transform.position;
            direction.y = 0f;

            // A cursor almost on top of the player gives a near-zero vector with no usable
            // heading. RotateTowards caps the turn: 900 degrees per second at 60 frames per second
            // is 15 degrees per frame.
            if (direction.sqrMagnitude > 0.001f)
            {
                Quaternion targetRotation = Quaternion.LookRotation(direction);

                transform.rotation = Quaternion.RotateTowards(
                    transform.rotation,
                    targetRotation,
                    _rotationSpeed * Time.deltaTime);
            }
        }
    }


    // === Movement (world-space, but keeps mouse-facing rotation) ===
    private void HandleMovement()
    {
        float cameraYRotation = _camera.transform.eulerAngles.y;
        Vector3 move = new(_moveInput.x, 0f, _moveInput.y);
        Vector3 cameraRelativeMove = Quaternion.AngleAxis(cameraYRotation, Vector3.up) * move;
        // Only the animator uses this local vector, so the blend values describe strafing or
        // backpedalling relative to the way the player faces.
        Vector3 localMove = transform.InverseTransformDirection(cameraRelativeMove);
        localMove = Vector3.ClampMagnitude(localMove, 1f);

        // Send local movement to animator
        _animator.SetFloat("Velocity X", localMove.x, 0.1f, Time.deltaTime);
        _animator.SetFloat("Velocity Z", localMove.z, 0.1f, Time.deltaTime);

        // Scale world-space movement by actual velocity
        cameraRelativeMove = cameraRelativeMove.normalized * (GetActualVelocity() * Time.deltaTime);

        // Apply gravity
        cameraRelativeMove.y = _verticalVelocity * Time.deltaTime;

        // The horizontal part was normalized before scaling, so any nonzero input moves at full
        // speed whatever the stick magnitude, while zero input moves only vertically.
        characterController.Move(cameraRelativeMove);
    }

    public void OnMove(InputAction.CallbackContext context)
    {
        if (_rooted)
        {
            _moveInput = Vector2.zero;
            return;
        }

        _moveInput = context.ReadValue<Vector2>();
    }

    // Method to set external velocity
    public void SetExternalVelocity(float velocity)
    {
        _externalVelocity = velocity;
    }

    public bool IsMoving => _moveInput.sqrMagnitude > 0.01f;

    private float GetActualVelocity()
    {
        // Example: base 5, multiplier 1, external 2 and penalty 0.5 give (5 + 2) × 0.5 = 3.5 units
        // per second; an external velocity of zero or less adds nothing.
        float velocity = _moveSpeed * SpeedMultiplier;

        if (_externalVelocity > 0.0f)
            velocity += _externalVelocity;

        if (!Mathf.Approximately(_movementModifier, 1.0f))
            velocity *= _movementModifier;

        return velocity;
    }

    public void ApplyMovementPenalty(float penalty)
    {
        // The penalty acts as a multiplier clamped to 0..1: 0 stops movement and 1 leaves it
        // unchanged.
        _movementModifier = Mathf.Clamp01(penalty);
    }

    public void ResetMovementPenalty()
    {
        _movementModifier = 1f;
    }

    // Also drops the stored move input, so a direction held steady through the root stops too.
    public void SetPlayerRooted() { _rooted = true; _moveInput = Vector2.zero; }
    /// <summary>
    /// Input is not restored here; movement resumes only with the next OnMove callback.
    /// </summary>
    public void SetPlayerUnRooted() => _rooted = false;
}
