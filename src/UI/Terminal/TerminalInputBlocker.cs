/*
 * Disables a configured attack action while this object's terminal is marked open and the pointer
 * is over its "terminal-root" element, and restores it when either stops. Pointer events set a
 * per-instance hover flag. SetTerminalOpen, called from outside, sets the open flag and keeps the
 * static count behind AnyTerminalOpen. Static counters shared by all instances mean the first
 * instance that starts blocking disables the action, and only the last one to stop restores it.
 * The statics are reset at subsystem registration, so values from an earlier play session don't
 * carry over.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UIElements;

namespace UI.Terminal
{
    // Blocks the attack input while the pointer is over an open terminal.
    [RequireComponent(typeof(UIDocument))]
    public class TerminalInputBlocker : MonoBehaviour
    {
        /// <summary>
        /// Action to block. If it is unassigned or its action is null, StartBlocking does nothing.
        /// </summary>
        [SerializeField] private InputActionReference attackAction;

        /// <summary>
        /// Number of instances currently blocking. The action is disabled when this goes from 0 to
        /// 1 and restored when it drops back to 0.
        /// </summary>
        private static int s_activeBlockCount;
        private static int s_openTerminalCount;
        /// <summary>
        /// Action captured by the first blocker. This is the one re-enabled at the end, whatever
        /// action later blockers reference.
        /// </summary>
        private static InputAction s_blockedAction;
        /// <summary>
        /// Whether the captured action was enabled at capture time, so an action that was already
        /// off stays off after blocking ends.
        /// </summary>
        private static bool s_restoreBlockedAction;

        private UIDocument _document;
        private VisualElement _terminalRoot;
        private bool _isTerminalOpen;
        private bool _isPointerOverTerminal;
        private bool _isBlocking;

        // True while any terminal screen is open.
        public static bool AnyTerminalOpen => s_openTerminalCount > 0;

        private void Awake()
        {
            _document = GetComponent<UIDocument>();
        }

        private void OnEnable()
        {
            RegisterRootCallbacks();
        }

        private void OnDisable()
        {
            // Releases this instance's share of the block before dropping its open count, so
            // disabling the component mid-block does not leave the attack action off.
            UnregisterRootCallbacks();
            StopBlocking();
            if (_isTerminalOpen)
            {
                _isTerminalOpen = false;
                s_openTerminalCount = Mathf.Max(0, s_openTerminalCount - 1);
            }
        }

        /// <summary>
        /// Only an actual change moves the shared count, so repeated calls with the same value
        /// don't skew AnyTerminalOpen. It also retries callback registration in case terminal-root
        /// was missing at enable time.
        /// </summary>
        public void SetTerminalOpen(bool isOpen)
        {
            if (_isTerminalOpen != isOpen)
            {
                s_openTerminalCount = Mathf.Max(0, s_openTerminalCount + (isOpen ? 1 : -1));
            }

            _isTerminalOpen = isOpen;
            RegisterRootCallbacks();

            if (isOpen)
            {
                // Opening while the pointer is already over the root blocks at once, without
                // waiting for another pointer event.
                if (_isPointerOverTerminal)
                {
                    StartBlocking();
                }

                return;
            }

            // Closing clears the hover flag, so after reopening, blocking waits for a fresh
            // pointer event.
            _isPointerOverTerminal = false;
            StopBlocking();
        }

        private void RegisterRootCallbacks()
        {
            // Registers only once: a cached root means the callbacks are already attached.
            if (_terminalRoot != null || _document == null)
            {
                return;
            }

            // Looks the element up by name. If it is absent, nothing is cached and a later call
            // tries again.
            _terminalRoot = _document.rootVisualElement.Q<VisualElement>("terminal-root");
            if (_terminalRoot == null)
            {
                return;
            }

            _terminalRoot.RegisterCallback<PointerEnterEvent>(OnPointerEnterTerminal);
            _terminalRoot.RegisterCallback<PointerLeaveEvent>(OnPointerLeaveTerminal);
            _terminalRoot.RegisterCallback<PointerMoveEvent>(OnPointerMoveTerminal);
            // Pointer-down is registered for the trickle-down phase, so it reaches the root before
            // the children that handle the press.
            _terminalRoot.RegisterCallback<PointerDownEvent>(OnPointerDownTerminal, TrickleDown.TrickleDown);
        }

        private void UnregisterRootCallbacks()
        {
            if (_terminalRoot == null)
            {
                return;
            }

            _terminalRoot.UnregisterCallback<PointerEnterEvent>(OnPointerEnterTerminal);
            _terminalRoot.UnregisterCallback<PointerLeaveEvent>(OnPointerLeaveTerminal);
            _terminalRoot.UnregisterCallback<PointerMoveEvent>(OnPointerMoveTerminal);
            // The TrickleDown argument must match the one used at registration, or the down
            // callback stays attached.
            _terminalRoot.UnregisterCallback<PointerDownEvent>(OnPointerDownTerminal, TrickleDown.TrickleDown);
            _terminalRoot = null;
            // Without a root no leave event can arrive, so the hover flag is cleared here.
            _isPointerOverTerminal = false;
        }

        private void OnPointerEnterTerminal(PointerEnterEvent evt)
        {
            SetPointerOverTerminal();
        }

        private void OnPointerMoveTerminal(PointerMoveEvent evt)
        {
            SetPointerOverTerminal();
        }

        /// <summary>
        /// Defers blocking to a scheduled callback instead of blocking inside the press event. The
        /// callback rechecks both flags, since the terminal may have closed or the pointer left in
        /// between.
        /// </summary>
        private void OnPointerDownTerminal(PointerDownEvent evt)
        {
            _isPointerOverTerminal = true;

            if (_isTerminalOpen)
            {
                ScheduleStartBlocking();
            }
        }

        private void OnPointerLeaveTerminal(PointerLeaveEvent evt)
        {
            _isPointerOverTerminal = false;
            StopBlocking();
        }

        private void SetPointerOverTerminal()
        {
            _isPointerOverTerminal = true;

            if (_isTerminalOpen)
            {
                StartBlocking();
            }
        }

        private void ScheduleStartBlocking()
        {
            if (_terminalRoot == null)
            {
                return;
            }

            _terminalRoot.schedule.Execute(() =>
            {
                if (_isTerminalOpen && _isPointerOverTerminal)
                {
                    StartBlocking();
                }
            });
        }

        /// <summary>
        /// The _isBlocking guard makes this idempotent per instance, so an enter event and many
        /// move events add only one count.
        /// </summary>
        private void StartBlocking()
        {
            if (_isBlocking)
            {
                return;
            }

            InputAction action = attackAction?.action;
            if (action == null)
            {
                return;
            }

            // Only the first blocker records the action and its enabled state; later ones just add
            // to the count.
            if (s_activeBlockCount == 0)
            {
                s_blockedAction = action;
                s_restoreBlockedAction = action.enabled;

                if (action.enabled)
                {
                    action.Disable();
                }
            }

            s_activeBlockCount++;
            _isBlocking = true;
        }

        private void StopBlocking()
        {
            if (!_isBlocking)
            {
                return;
            }

            // The decrement is floored at zero, so an unbalanced stop cannot push the count
            // negative.
            s_activeBlockCount = Mathf.Max(0, s_activeBlockCount - 1);
            _isBlocking = false;

            if (s_activeBlockCount > 0)
            {
                return;
            }

            // Restores the action only if it was enabled when captured, then forgets it so the
            // next first blocker records afresh.
            if (s_blockedAction != null && s_restoreBlockedAction)
            {
                s_blockedAction.Enable();
            }

            s_blockedAction = null;
            s_restoreBlockedAction = false;
        }

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void ResetStatics()
        {
            s_activeBlockCount = 0;
            s_openTerminalCount = 0;
            s_blockedAction = null;
            s_restoreBlockedAction = false;
        }
    }
}
