// Stand-in for Ultimate Chat Box (TankAndHealerStudioAssets): shows each chat line as a text under the box and runs the input field (Return opens it, submitting sends the text).
using System;
using TMPro;
using UnityEngine;

namespace TankAndHealerStudioAssets
{
    public class UltimateChatBox : MonoBehaviour
    {
        /// <summary>How a message's username and text look.</summary>
        [Serializable]
        public class ChatStyle
        {
            public Color usernameColor = Color.white;
            public bool usernameBold;
            public Color messageColor = Color.white;
        }

        /// <summary>The field the player types into; its onSubmit sends the text while the field is enabled.</summary>
        public TMP_InputField InputField;

        public event Action<string> OnInputFieldSubmitted;
        public event Action OnInputFieldEnabled;
        public event Action OnInputFieldDisabled;

        public bool InputFieldEnabled { get; private set; }

        private TMP_InputField _hooked;

        private void Awake() => Hook();

        private void Start() => Hook();

        private void Hook()
        {
            if (InputField == null || _hooked == InputField)
                return;
            if (_hooked != null)
                _hooked.onSubmit.RemoveListener(Submit);
            _hooked = InputField;
            InputField.interactable = InputFieldEnabled;
            InputField.onSubmit.AddListener(Submit);
        }

        /// <summary>Return opens the closed input field; Return in the open field submits its text.</summary>
        private void Update()
        {
            Hook();
            if (!Input.GetKeyDown(KeyCode.Return))
                return;
            if (!InputFieldEnabled)
                EnableInputField();
            else
                Submit(InputField != null ? InputField.text : "");
        }

        /// <summary>A line "username: message" under the box, after the earlier ones.</summary>
        public void RegisterChat(string username, string message, ChatStyle style)
        {
            var line = new GameObject("Line", typeof(RectTransform));
            line.transform.SetParent(transform, false);
            line.AddComponent<TextMeshProUGUI>().text = $"{username}: {message}";
        }

        public void EnableInputField()
        {
            if (InputFieldEnabled)
                return;
            InputFieldEnabled = true;
            if (InputField != null)
                InputField.interactable = true;
            OnInputFieldEnabled?.Invoke();
        }

        public void DisableInputField()
        {
            if (!InputFieldEnabled)
                return;
            InputFieldEnabled = false;
            if (InputField != null)
            {
                InputField.interactable = false;
                InputField.text = "";
            }
            OnInputFieldDisabled?.Invoke();
        }

        /// <summary>Sends non-blank text through OnInputFieldSubmitted, then clears and closes the field.</summary>
        private void Submit(string text)
        {
            if (!InputFieldEnabled)
                return;
            if (!string.IsNullOrWhiteSpace(text))
                OnInputFieldSubmitted?.Invoke(text);
            DisableInputField();
        }
    }

    public static class UltimateChatBoxStyles
    {
        public static readonly UltimateChatBox.ChatStyle boldUsername = new UltimateChatBox.ChatStyle
        {
            usernameBold = true
        };

        public static readonly UltimateChatBox.ChatStyle errorUsername = new UltimateChatBox.ChatStyle
        {
            usernameColor = new Color(1f, 0.25f, 0.25f, 1f),
            usernameBold = true,
            messageColor = new Color(1f, 0.25f, 0.25f, 1f)
        };

        public static readonly UltimateChatBox.ChatStyle greenUsername = new UltimateChatBox.ChatStyle
        {
            usernameColor = new Color(0.25f, 1f, 0.25f, 1f),
            usernameBold = true
        };
    }
}
