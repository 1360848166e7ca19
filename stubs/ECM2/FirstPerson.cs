// Stand-in for ECM2's first-person example: the first-person character and its mouse look.
using UnityEngine;

namespace ECM2.Examples.FirstPerson
{
    /// <summary>A Character that turns only by look input (rotation mode None).</summary>
    public class FirstPersonCharacter : Character
    {
        /// <summary>The first-person camera's parent; CharacterLook pitches it.</summary>
        public Transform cameraParent;

        public FirstPersonCharacter()
        {
            rotationMode = RotationMode.None;
        }
    }

    /// <summary>
    /// While isLookingEnabled, each frame turns the character by Input "Mouse X" and pitches the
    /// FirstPersonCharacter's cameraParent by "Mouse Y" (degrees per axis unit, pitch held in -80..80).
    /// </summary>
    public class CharacterLook : MonoBehaviour
    {
        const float MinPitch = -80f, MaxPitch = 80f;

        public bool isLookingEnabled = true;

        float _pitch;

        void Update()
        {
            if (!isLookingEnabled) return;
            transform.Rotate(Vector3.up, Input.GetAxis("Mouse X"), Space.World);
            Transform cam = GetComponent<FirstPersonCharacter>()?.cameraParent;
            if (cam == null) return;
            _pitch = Mathf.Clamp(_pitch - Input.GetAxis("Mouse Y"), MinPitch, MaxPitch);
            cam.localRotation = Quaternion.Euler(_pitch, 0f, 0f);
        }
    }
}
