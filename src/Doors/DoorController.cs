/*
 * Base door that opens when an allowed collider enters its trigger and closes when the last one
 * leaves, unless a key lock or a combat lock holds it shut. Subclasses supply the motion through
 * OpenDoor and CloseDoor. A TriggerRelay forwards enter and exit events. A visitor whose
 * KeyInventory holds every required key is registered with InteractionSubscriptionManager, and
 * Interact then consumes the keys and unlocks. While a combat lock is set, key locking, unlocking
 * and interaction do nothing. Every lock change ends in RefreshLockIndicator, which recolours
 * child indicator renderers and lights.
 */
using System;
using System.Collections.Generic;
using Interaction;
using UI;
using UI.Components;
using UnityEngine;
using UnityEngine.Events;

namespace Doors
{
    public abstract partial class DoorController : Interactable
    {
        [SerializeField] private LayerMask allowedLayers;
        /// <summary>
        /// Keys still needed to open the door. Duplicates are allowed, and each needs its own copy
        /// in the inventory. A non-empty list set in the inspector makes the door start key-locked.
        /// </summary>
        [SerializeField] private List<string> doorKeys = new();

        [SerializeField] private TriggerRelay doorTrigger;
        
        private bool isKeyLocked;
        private bool isCombatLocked;

        protected abstract void OpenDoor();
        protected abstract void CloseDoor();

        [SerializeField] private Material unlockedEmissionMaterial;
        [SerializeField] private Material lockedEmissionMaterial;
        [Tooltip("Used while the door is key-locked (not combat-locked). Falls back to the locked material when unset.")]
        [SerializeField] private Material keyLockedEmissionMaterial;

        /// <summary>
        /// Interaction is offered only while a key lock is in place and no combat lock blocks
        /// lifting it.
        /// </summary>
        public override bool CanInteract => isKeyLocked && !isCombatLocked;
        protected bool IsCombatLocked => isCombatLocked;

        public void LockDoorWithKey(string key)
        {
            // Ignored during combat, so the key is not recorded either.
            if (isCombatLocked) return;
            isKeyLocked = true;
            // Added even if already listed, so locking twice with "A" needs two "A" keys to open.
            doorKeys.Add(key);
            CloseDoor();
            RefreshLockIndicator();
        }

        public void UnlockDoor()
        {
            if (isCombatLocked) return;
            isKeyLocked = false;
            // Drops every key at once, whereas UnlockDoorWithKeys removes only the listed ones.
            doorKeys.Clear();
            // With nobody inside, the door stays closed until the next trigger entry opens it.
            if (_insideColliders.Count > 0)
            {
                OpenDoor();
            }
            RefreshLockIndicator();
        }

        /// <summary>
        /// Takes one copy of each listed key off the lock; the door stays key-locked while any key
        /// remains.
        /// </summary>
        public void UnlockDoorWithKeys(List<string> keys)
        {
            if (isCombatLocked) return;
            // Iterates a copy, since the caller may pass doorKeys itself.
            foreach (var key in new List<string>(keys))
                doorKeys.Remove(key);
            // Example: keys [A, A, B] minus [A] leaves [A, B], so the door stays key-locked.
            isKeyLocked = doorKeys.Count > 0;
            // As in UnlockDoor, a collider already inside opens the door once no key holds it.
            if (!isKeyLocked && _insideColliders.Count > 0)
            {
                OpenDoor();
            }
            RefreshLockIndicator();
        }

        public void CombatLockDoor()
        {
            // Set even when the door is already key-locked; the key lock is kept and applies again
            // after CombatUnlockDoor.
            isCombatLocked = true;
            CloseDoor();
            RefreshLockIndicator();
        }

        public void CombatUnlockDoor()
        {
            isCombatLocked = false;
            // Reopens for whoever is still inside the trigger, but only if no key lock remains.
            if (_insideColliders.Count > 0 && !isKeyLocked)
            {
                OpenDoor();
            }
            RefreshLockIndicator();
        }

        protected virtual void Awake()
        {
            // Without a relay no entries are seen, so presence never opens the door.
            doorTrigger?.onTriggerEnter.AddListener(OnTriggerEnter);
            doorTrigger?.onTriggerExit.AddListener(OnTriggerExit);
            isKeyLocked = doorKeys is { Count: > 0 };
            // Must run before the first refresh, which iterates the gathered array.
            GatherLockIndicators();
            RefreshLockIndicator();
        }

        private void GatherLockIndicators()
        {
            var groups = new List<LockIndicatorGroup>();
            // Only direct children are matched, ignoring case; renderers and lights come from each
            // matched child's whole subtree, inactive ones included.
            foreach (Transform child in transform)
            {
                if (child.name.StartsWith(lockIndicatorNamePrefix, StringComparison.OrdinalIgnoreCase))
                {
                    groups.Add(new LockIndicatorGroup(
                        child.GetComponentsInChildren<MeshRenderer>(true),
                        child.GetComponentsInChildren<Light>(true)));
                }
            }
            _lockIndicators = groups.ToArray();
        }

        /// <summary>
        /// One indicator child's renderers and lights, recoloured together.
        /// </summary>
        private readonly struct LockIndicatorGroup
        {
            public readonly MeshRenderer[] Renderers;
            public readonly Light[] Lights;

            public LockIndicatorGroup(MeshRenderer[] renderers, Light[] lights)
            {
                Renderers = renderers;
                Lights = lights;
            }
        }

        [Header("Lock Indicator")]
        [Tooltip("Child GameObjects whose name starts with this prefix are treated as lock indicators (their MeshRenderers + Lights track lock state).")]
        [SerializeField] private string lockIndicatorNamePrefix = "LockIndicator";
        [SerializeField] private Color unlockedLightColor = new(0.35f, 0.56f, 0.89f);
        [SerializeField] private Color lockedLightColor = new(1f, 0.2f, 0.2f);
        /// <summary>
        /// Material slot on each indicator renderer that receives the swapped material and the
        /// tint; a slot beyond a renderer's material count skips the swap.
        /// </summary>
        [SerializeField] private int emissionMaterialIndex = 1;

        private LockIndicatorGroup[] _lockIndicators = Array.Empty<LockIndicatorGroup>();

        private static readonly int BaseColorId     = Shader.PropertyToID("_BaseColor");
        private static readonly int EmissionColorId = Shader.PropertyToID("_EmissionColor");

        private void RefreshLockIndicator()
        {
            // Only key locks get a per-key tint; combat and unlocked states show their material's
            // own colour, while lights still take the state colour.
            bool tintEnabled = !isCombatLocked && isKeyLocked;

            for (int i = 0; i < _lockIndicators.Length; i++)
            {
                Material material;
                Color color;
                if (isCombatLocked)
                {
                    // Combat locks are shared and clear between encounters; the key color would imply it's permanent.
                    material = lockedEmissionMaterial;
                    color = lockedLightColor;
                }
                else if (isKeyLocked)
                {
                    material = keyLockedEmissionMaterial != null ? keyLockedEmissionMaterial : lockedEmissionMaterial;
                    color = doorKeys.Count > 0 ? KeyColors.Get(doorKeys[KeyIndexForIndicator(i)]) : lockedLightColor;
                }
                else
                {
                    material = unlockedEmissionMaterial;
                    color = unlockedLightColor;
                }

                ApplyLockIndicator(_lockIndicators[i], material, color, tintEnabled);
            }
        }

        /// <summary>
        /// Spreads keys across indicators in order. Example: 4 indicators and 2 keys give indices
        /// 0, 0, 1, 1; 2 indicators and 3 keys give 0 and 1, so the third key has no indicator. The
        /// clamp keeps the index inside the key list.
        /// </summary>
        private int KeyIndexForIndicator(int indicatorIndex) =>
            Mathf.Clamp(indicatorIndex * doorKeys.Count / _lockIndicators.Length, 0, doorKeys.Count - 1);

        /// <summary>
        /// Created on first tint and reused; SetPropertyBlock copies the block's values into each
        /// renderer, so one instance serves every indicator.
        /// </summary>
        private MaterialPropertyBlock _indicatorTint;

        private void ApplyLockIndicator(LockIndicatorGroup indicator, Material material, Color color, bool tint)
        {
            MaterialPropertyBlock block = null;
            if (tint)
            {
                _indicatorTint ??= new MaterialPropertyBlock();
                _indicatorTint.SetColor(BaseColorId, color);
                _indicatorTint.SetColor(EmissionColorId, color * 3f);
                block = _indicatorTint;
            }

            foreach (var renderer in indicator.Renderers)
            {
                if (renderer == null) continue;
                if (material != null)
                {
                    // sharedMaterials returns a copy of the array, so the edited array must be
                    // assigned back for the swap to take effect.
                    var shared = renderer.sharedMaterials;
                    if (emissionMaterialIndex >= 0 && emissionMaterialIndex < shared.Length)
                    {
                        shared[emissionMaterialIndex] = material;
                        renderer.sharedMaterials = shared;
                    }
                }
                // When untinted, the null block clears the slot's earlier tint, so a door leaving
                // the key-locked state loses its key colour.
                if (emissionMaterialIndex >= 0) renderer.SetPropertyBlock(block, emissionMaterialIndex);
            }

            foreach (var light in indicator.Lights)
            {
                if (light != null) light.color = color;
            }
        }

        /// <summary>
        /// Removes the relay listeners so a relay outliving this door stops calling into it.
        /// </summary>
        private void OnDestroy()
        {
            doorTrigger?.onTriggerEnter.RemoveListener(OnTriggerEnter);
            doorTrigger?.onTriggerExit.RemoveListener(OnTriggerExit);
        }

        /// <summary>
        /// Raised by a subclass when the door starts opening, with the
        /// world-space position of the doorway threshold.
        /// </summary>
        public event Action<Vector3> OnDoorOpened;
        protected void RaiseOpened(Vector3 thresholdPosition) => OnDoorOpened?.Invoke(thresholdPosition);

        /// <summary>
        /// Layer bit test. Example: an object on layer 8 passes only if bit 256 is set in the mask.
        /// </summary>
        private bool IsAllowed(Collider other) =>
            (allowedLayers.value & (1 << other.gameObject.layer)) != 0;

        #region Trigger Handling
        
        private void OnTriggerEnter(Collider other)
        {
            if (!IsAllowed(other))
                return;
            
            // The inventory is stored only for a key-locked door outside combat. The subscription,
            // which makes Interact reachable, also needs every key to be present.
            if (!isCombatLocked && other.TryGetComponent(out KeyInventory keyRing) && isKeyLocked)
            {
                _keyInventory = keyRing;
                if (keyRing.ContainsKeys(doorKeys)) 
                    SubscribeToUnlockAction();
            }

            // Added for every allowed collider, key holder or not; the hash set ignores a collider
            // already counted.
            _insideColliders.Add(other);

            if (!isKeyLocked && !isCombatLocked)
            {
                OpenDoor();
            }
        }

        private void OnTriggerExit(Collider other)
        {
            if (!IsAllowed(other))
                return;
            
            // Any collider carrying a KeyInventory ends the subscription on leaving and clears the
            // stored inventory.
            if (other.TryGetComponent(out KeyInventory _))
            {
                UnSubscribeToUnlockAction();
            }
            
            _insideColliders.Remove(other);

            // Closes only when the last tracked collider is gone; locked doors were already closed
            // when the lock was set.
            if (_insideColliders.Count == 0 && !isCombatLocked && !isKeyLocked)
            {
                CloseDoor();
            }
        }

        #endregion

        #region Subscribe / Unsubscribe Functionality

        /// <summary>
        /// Allowed colliders currently inside the trigger. Unlocking checks this to decide whether
        /// to open right away.
        /// </summary>
        private readonly HashSet<Collider> _insideColliders = new HashSet<Collider>();
        private KeyInventory _keyInventory;

        private void SubscribeToUnlockAction()
        {
            InteractionSubscriptionManager.Subscribe(this);
        }

        private void UnSubscribeToUnlockAction()
        {
            InteractionSubscriptionManager.UnSubscribe(this);
            _keyInventory = null;
        }

        /// <summary>
        /// Fires when the player presses the interaction key while subscribed.
        /// Consumes one of each matching key and unlocks the door, then tears
        /// down the subscription so further presses are ignored.
        /// </summary>
        public override void Interact()
        {
            // Needs the inventory stored on entry, which OnTriggerEnter records only for a
            // key-locked door.
            if (_keyInventory == null || !isKeyLocked || isCombatLocked) return;

            // Checked again because keys may have been spent, or the lock changed, since the
            // subscription was made.
            if (!_keyInventory.ContainsKeys(doorKeys))
            {
                HUDController.ShowToast("Seems like the door is locked, I should find a key", ToastType.Warning);
                
                return;
            }

            // Copied first because UnlockDoorWithKeys empties doorKeys, and the toast still needs
            // the names.
            var consumedKeys = new List<string>(doorKeys);

            _keyInventory.ConsumeKeys(doorKeys);
            UnlockDoorWithKeys(doorKeys);
            InteractionSubscriptionManager.UnSubscribe(this);

            string names = string.Join(", ", consumedKeys);
            string pluralSuffix = consumedKeys.Count > 1 ? "s" : "";
            // Example: keys [BOSS 1, SECRET] give "Door opened! Consumed BOSS 1, SECRET keys".
            HUDController.ShowToast($"Door opened! Consumed {names} key{pluralSuffix}", ToastType.Success);
        }
        
        #endregion
    }
}
