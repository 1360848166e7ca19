/*
 * Each frame this reads Unity's legacy Input and writes the results into shared Soap variables and
 * events, which other components observe. Gameplay input is read first and menu keys second. While
 * the inventory, cursor control, debug mode, day-time window, feedback form or chat box is active,
 * gameplay input is reset to neutral instead. It also subscribes in OnEnable and unsubscribes in
 * OnDisable to changes of four of those flags. Toggling any of them resets input, and toggling
 * cursor control also frees or locks the cursor.
 */
using Obvious.Soap;
using UnityEngine;

namespace UFS3
{
    public class PlayerInput : MonoBehaviour
    {
        public BoolVariable IsInventoryEnabled;
        public Vector2Variable MovementDirection;

        public ScriptableEventNoParam OnJumpButtonPressed;
        public ScriptableEventNoParam OnJumpButtonReleased;
        public ScriptableEventNoParam OnInventoryButtonPressed;
        public ScriptableEventNoParam OnMainMenuButtonPressed;
        public ScriptableEventNoParam OnCameraChangeButtonPressed;

        public Vector2Variable MouseInput;

        public BoolVariable IsRunPressed;

        public BoolVariable IsFlashLightPress;

        public BoolVariable isPhonePressed;

        public ScriptableEventBool OnLeftMouseButtonPressed;
        public ScriptableEventBool OnRightMouseButtonPressed;

        public BoolVariable IsLeftMouseButtonPressed;
        public BoolVariable IsRightMouseButtonPressed;

        //player slots
        public ScriptableEventInt OnSlotItemPressed;

        public FloatVariable OnDragSettingButtonScroll;
        public BoolVariable IsDebugModeEnabled;
        public BoolVariable IsCursorControlEnabled;

        public BoolVariable isQButtonPressed;
        public BoolVariable isZoomButtonPressed;

        public BoolVariable isChangeDayTimeButtonPressed;
        public BoolVariable isDayTimeWindowEnabled;

        public BoolVariable isFeedbackFormEnabled;

        public BoolVariable isChatButtonPressed;
        public BoolVariable isChatCancelButtonPressed;

        public BoolVariable IsChatboxActive;
        public BoolVariable ReverseLook;

        private void OnEnable()
        {
            IsCursorControlEnabled.OnValueChanged += IsCursorControlEnabledOnOnValueChanged;
            IsDebugModeEnabled.OnValueChanged += IsDebugModeEnabledOnOnValueChanged;
            IsInventoryEnabled.OnValueChanged += IsInventoryEnabledOnOnValueChanged;
            isFeedbackFormEnabled.OnValueChanged += IsFeedbackFormEnabledOnOnValueChanged;
        }

        private void IsFeedbackFormEnabledOnOnValueChanged(bool isEnabled)
        {
            ResetInput();
        }

        private void OnDisable()
        {
            IsCursorControlEnabled.OnValueChanged -= IsCursorControlEnabledOnOnValueChanged;
            IsDebugModeEnabled.OnValueChanged -= IsDebugModeEnabledOnOnValueChanged;
            IsInventoryEnabled.OnValueChanged -= IsInventoryEnabledOnOnValueChanged;
            isFeedbackFormEnabled.OnValueChanged -= IsFeedbackFormEnabledOnOnValueChanged;
        }

        private void IsInventoryEnabledOnOnValueChanged(bool isEnabled)
        {
            ResetInput();
        }

        private void IsDebugModeEnabledOnOnValueChanged(bool isEnabled)
        {
            ResetInput();
        }

        private void IsCursorControlEnabledOnOnValueChanged(bool value)
        {
            // While the inventory is open, toggling cursor control leaves the cursor state
            // untouched.
            if (IsInventoryEnabled.Value) return;

            // Freeing the cursor also clears held input, so for example a held mouse button does
            // not stay true while the cursor is used.
            if (value)
            {
                Cursor.lockState = CursorLockMode.Confined;
                Cursor.lockState = CursorLockMode.None;
                Cursor.visible = true;
                ResetInput();
            }
            else
            {
                Cursor.lockState = CursorLockMode.Locked;
                Cursor.visible = false;
            }
        }

        /// <summary>
        /// Clears held values and one-frame pulses so nothing stays stuck when a blocking state
        /// starts. Events and isChatCancelButtonPressed are left alone.
        /// </summary>
        private void ResetInput()
        {
            IsLeftMouseButtonPressed.Value = false;
            IsRightMouseButtonPressed.Value = false;
            MouseInput.Value = Vector2.zero;
            MovementDirection.Value = Vector2.zero;
            IsRunPressed.Value = false;
            isZoomButtonPressed.Value = false;
            isQButtonPressed.Value = false;
            OnDragSettingButtonScroll.Value = 0f;
            isChangeDayTimeButtonPressed.Value = false;
            isPhonePressed.Value = false;
            IsFlashLightPress.Value = false;
            isChatButtonPressed.Value = false;
        }

        private void Update()
        {
            HandlePlayerInput();
            MenuInput();
        }

        private void MenuInput()
        {
            if (isDayTimeWindowEnabled.Value) return;
            if (isFeedbackFormEnabled.Value) return;
            if (IsChatboxActive.Value) return;


            if (Input.GetKeyUp(KeyCode.I))
            {
                OnInventoryButtonPressed.Raise();
            }

            if (Input.GetKeyUp(KeyCode.Escape))
            {
                OnMainMenuButtonPressed.Raise();
            }
        }

        private void HandlePlayerInput()
        {
            // Read before the blocking check so releasing Left Control can clear the block.
            // Holding it is what enables cursor control.
            IsCursorControlEnabled.Value = Input.GetKey(KeyCode.LeftControl);
            // Also set before the check, because the chat box being active is itself a blocking
            // state that returns early below.
            isChatCancelButtonPressed.Value = Input.GetKeyUp(KeyCode.Escape);

            // When any of these flags is on, input is zeroed every frame and none of the keys
            // below are read.
            if (IsInventoryEnabled.Value || IsCursorControlEnabled.Value || IsDebugModeEnabled.Value ||
                isDayTimeWindowEnabled.Value || isFeedbackFormEnabled.Value || IsChatboxActive.Value)
            {
                ResetInput();
                return;
            }

            var inputDirection = new Vector2(
                Input.GetAxisRaw("Horizontal"),
                Input.GetAxisRaw("Vertical"));
            // Clamping keeps diagonals from being faster, e.g. raw (1, 1) with length about 1.414
            // becomes about (0.707, 0.707).
            MovementDirection.Value = Vector2.ClampMagnitude(inputDirection, 1f);

            IsRunPressed.Value = Input.GetKey(KeyCode.LeftShift);
            MouseInput.Value = new Vector2(Input.GetAxisRaw("Mouse X"), Input.GetAxisRaw("Mouse Y"));

            // Inverts only vertical look, e.g. (0.3, 0.2) becomes (0.3, -0.2).
            if (ReverseLook.Value)
            {
                MouseInput.Value = new Vector2(MouseInput.Value.x, -MouseInput.Value.y);
            }

            isZoomButtonPressed.Value = Input.GetKey(KeyCode.Z);

            // Because of the else, if Jump goes down and up in the same frame only the press event
            // is raised.
            if (Input.GetButtonDown("Jump"))
            {
                OnJumpButtonPressed.Raise();
            }
            else if (Input.GetButtonUp("Jump"))
            {
                OnJumpButtonReleased.Raise();
            }


            // Zero on frames without scrolling, so the value is a per-frame delta rather than a
            // held setting.
            OnDragSettingButtonScroll.Value = Input.mouseScrollDelta.y;

            // Left mouse is published twice: this event fires once per press or release edge, and
            // IsLeftMouseButtonPressed below holds the state between edges.
            if (Input.GetMouseButtonDown(0))
            {
                OnLeftMouseButtonPressed.Raise(true);
            }

            if (Input.GetMouseButtonUp(0))
            {
                OnLeftMouseButtonPressed.Raise(false);
            }

            // if press T
            isChangeDayTimeButtonPressed.Value = Input.GetKeyDown(KeyCode.T);


            if (Input.GetMouseButtonDown(0))
            {
                IsLeftMouseButtonPressed.Value = true;
            }

            if (Input.GetMouseButtonUp(0))
            {
                IsLeftMouseButtonPressed.Value = false;
            }

            // GetKeyDown makes M, F, T and Tab one-frame pulses, while Z, Q and Left Shift use
            // GetKey and stay true while held.
            isPhonePressed.Value = Input.GetKeyDown(KeyCode.M);
            IsFlashLightPress.Value = Input.GetKeyDown(KeyCode.F);

            // Right mouse raises its event and sets its held flag together on each edge.
            if (Input.GetMouseButtonDown(1))
            {
                OnRightMouseButtonPressed.Raise(true);
                IsRightMouseButtonPressed.Value = true;
            }

            isQButtonPressed.Value = Input.GetKey(KeyCode.Q);

            if (Input.GetMouseButtonUp(1))
            {
                OnRightMouseButtonPressed.Raise(false);
                IsRightMouseButtonPressed.Value = false;
            }

            // Slot numbers are raised as 1 and 2, matching the keys rather than a zero-based
            // index.
            if (Input.GetKeyDown(KeyCode.Alpha1))
            {
                OnSlotItemPressed.Raise(1);
            }

            if (Input.GetKeyDown(KeyCode.Alpha2))
            {
                OnSlotItemPressed.Raise(2);
            }

            isChatButtonPressed.Value = Input.GetKeyDown(KeyCode.Tab);

            if (Input.GetKeyDown(KeyCode.C))
            {
                OnCameraChangeButtonPressed.Raise();
            }
        }
    }
}
