/*
 * Sets the main camera's culling mask whenever the Cinemachine brain on this object activates a
 * virtual camera, using a list that pairs virtual cameras with masks. The listener is attached in
 * Awake and removed in OnDestroy. A camera that is not in the list leaves the current mask
 * unchanged.
 */
using System;
using Cinemachine;
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(CinemachineBrain))]
public class CinemachineCullingMaskSwitcher : MonoBehaviour
{
    [Serializable]
    public class VCamCullingMask
    {
        public CinemachineVirtualCameraBase virtualCamera;
        public LayerMask cullingMask;
    }

    [Tooltip("Lista wirtualnych kamer i odpowiadających im culling mask")]
    public VCamCullingMask[] vcamMasks;

    private Camera mainCamera;
    private CinemachineBrain brain;

    void Awake()
    {
        // Camera.main is the first enabled camera tagged MainCamera. It is read once here, so a
        // later change of the main camera is not followed.
        mainCamera = Camera.main;
        brain = GetComponent<CinemachineBrain>();

        brain.m_CameraActivatedEvent.AddListener(OnCameraActivated);
    }

    void OnDestroy()
    {
        brain.m_CameraActivatedEvent.RemoveListener(OnCameraActivated);
    }

    /// <summary>
    /// The match compares game objects, not references. The first matching entry wins, so duplicate
    /// entries after it are ignored.
    /// </summary>
    void OnCameraActivated(ICinemachineCamera activatedCam, ICinemachineCamera vcam)
    {
        foreach (var c in vcamMasks)
        {
            if (c.virtualCamera != null && c.virtualCamera.VirtualCameraGameObject == activatedCam.VirtualCameraGameObject)
            {
                mainCamera.cullingMask = c.cullingMask;
                return;
            }
        }
    }
}
