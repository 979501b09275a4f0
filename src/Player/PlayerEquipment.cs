/*
 * Chooses which weapon the player uses and turns attack and scan input into actions. The mode
 * switches between the default weapon and a special weapon supplied by power-ups. A scanned enemy
 * activates a power-up keyed by the enemy's name. The power-up controller's change event then
 * flows back into OnPowerUpChanged, which switches mode and raises OnEquipmentModeChanged.
 */
using System;
using Player.PowerUps;
using Player.Weapons;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Serialization;

namespace Player
{
    [RequireComponent(typeof(PlayerPowerUpsController))]
    public class PlayerEquipment : MonoBehaviour
    {
        public event Action<EquipmentMode> OnEquipmentModeChanged;

        [SerializeField] private Transform handsLevelPoint;
        [FormerlySerializedAs("_attackAction")]
        [SerializeField] private InputActionReference attackAction;
        [SerializeField] private InputActionReference scanAction;
        [FormerlySerializedAs("_equipmentModeToggleAction")]
        [SerializeField] private InputActionReference equipmentModeToggleAction;
        [FormerlySerializedAs("_scanner")]
        [SerializeField] private Scanner scanner;
        [SerializeField] private PlayerWeapon defaultWeapon;

        private PlayerWeapon _specialWeapon;
        private bool _useSpecialWeapon;
        private EquipmentMode _equipmentMode;
        private PlayerPowerUpsController _powerUpsController;

        public EquipmentMode CurrentMode => _equipmentMode;

        /// <summary>
        /// Any other mode yields null, which LaserSight reads as "no laser".
        /// </summary>
        public PlayerWeapon CurrentWeapon => _equipmentMode switch
        {
            EquipmentMode.DefaultWeapon  => defaultWeapon,
            EquipmentMode.SpecialWeapon  => _specialWeapon,
            _                            => null,
        };

        void Start()
        {
            _powerUpsController = GetComponent<PlayerPowerUpsController>();
            // These subscriptions are made in Start, so OnDestroy null-checks its targets before
            // unsubscribing.
            _powerUpsController.OnPowerUpChanged += OnPowerUpChanged;
            scanner.EnemyScanned += OnEnemyScanned;
        }

        private void OnDestroy()
        {
            if (_powerUpsController != null)
                _powerUpsController.OnPowerUpChanged -= OnPowerUpChanged;

            if (scanner != null)
                scanner.EnemyScanned -= OnEnemyScanned;
        }

        /// <summary>
        /// This enables or disables the whole action map that owns the attack action, not just that
        /// one action.
        /// </summary>
        public void EnableInput() => attackAction.action.actionMap.Enable();

        public void DisableInput() => attackAction.action.actionMap.Disable();

        void Update()
        {
            // All input is ignored while the game is paused or player input is turned off.
            if (Time.timeScale == 0 || !InputManager.PlayerInputEnabled) return;

            // attacking takes priority and interrupts an ongoing scan
            if (attackAction.action.IsPressed())
            {
                // IsPressed is true on every frame the button is held, so Attack runs every held
                // frame.
                Attack();
                if (scanner.IsScanning)
                {
                    scanner.StopScanning();
                    // The early return happens only if a scan was running. It skips the scan
                    // checks for this frame.
                    return;
                }
            }

            // A scan starts on press and stops on release, so it lasts only while the button is
            // held.
            if (scanAction.action.WasPressedThisFrame() && !scanner.IsScanning)
                scanner.StartScanning();

            if (scanAction.action.WasReleasedThisFrame() && scanner.IsScanning)
                scanner.StopScanning();
        }

        void Attack()
        {
            switch (_equipmentMode)
            {
                case EquipmentMode.DefaultWeapon:  defaultWeapon.Attack(); break;
                case EquipmentMode.SpecialWeapon:  _specialWeapon.Attack(); break;
                // Any mode other than the two weapon modes throws.
                default: throw new ArgumentOutOfRangeException();
            }
        }

        private void OnEnemyScanned(object sender, Scanner.EnemyScannedEventArgs args)
        {
            // The scanned enemy's name is the key for the power-up to activate.
            _powerUpsController.ActivatePowerUp(args.EnemyController.EnemyName);
        }

        private void OnPowerUpChanged(PowerUpChangeType type, PowerUp powerUp)
        {
            // The special weapon is taken from every change event, so it becomes null when the
            // event carries no power-up; the outgoing one is kept so its attack can be cancelled.
            PlayerWeapon outgoingSpecialWeapon = _specialWeapon;
            // This flag is written on each change event.
            _useSpecialWeapon = type == PowerUpChangeType.Activated;
            _specialWeapon    = powerUp?.weapon;

            // power-up activated while using the default weapon — switch to the special weapon
            if (_equipmentMode == EquipmentMode.DefaultWeapon && type == PowerUpChangeType.Activated)
            {
                // Switching away cancels any ongoing default-weapon attack first. An Activated
                // event while already in SpecialWeapon mode only replaces _specialWeapon and
                // raises no mode event.
                _equipmentMode = EquipmentMode.SpecialWeapon;
                defaultWeapon.CancelAttack();
                OnEquipmentModeChanged?.Invoke(_equipmentMode);
            }

            // special weapon's power-up ran out — back to the default weapon
            if (_equipmentMode == EquipmentMode.SpecialWeapon &&
                type == PowerUpChangeType.Deactivated)
            {
                _equipmentMode = EquipmentMode.DefaultWeapon;
                outgoingSpecialWeapon?.CancelAttack();
                OnEquipmentModeChanged?.Invoke(_equipmentMode);
            }
        }
    }
}
