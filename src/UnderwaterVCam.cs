/*
 * On start, it finds the active AttachmentBody objects and aims the virtual camera's Follow and
 * LookAt at one whose IsHeadingAttach is true.
 */
using Cinemachine;
using UnityEngine;

public class UnderwaterVCam : MonoBehaviour
{
    private CinemachineVirtualCamera vcam;

    private void Start()
    {
        vcam = GetComponent<CinemachineVirtualCamera>();

        AttachmentBody[] attachBody = FindObjectsByType<AttachmentBody>(FindObjectsInactive.Exclude, FindObjectsSortMode.None);

        // If several match, the last one in the unsorted result wins.
        foreach(AttachmentBody component in attachBody)
        {
            if (component.IsHeadingAttach)
            {
                vcam.Follow = component.transform;
                vcam.LookAt = component.transform;
            }
        }
    }
}
