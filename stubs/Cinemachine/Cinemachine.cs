// Stand-in for Cinemachine 2.x: virtual cameras hold priority and targets; the brain's live camera is the top priority one, and the brain puts its camera there.
using System;
using UnityEngine;
using UnityEngine.Events;

namespace Cinemachine
{
    public interface ICinemachineCamera
    {
        GameObject VirtualCameraGameObject { get; }
    }

    /// <summary>Holds priority and targets; remembers when it was last enabled, as ties go to the latest.</summary>
    public abstract class CinemachineVirtualCameraBase : MonoBehaviour, ICinemachineCamera
    {
        static long _enables;
        internal long enableOrder;
        public int m_Priority = 10;

        public int Priority { get => m_Priority; set => m_Priority = value; }
        public abstract Transform Follow { get; set; }
        public abstract Transform LookAt { get; set; }
        public GameObject VirtualCameraGameObject => this == null ? null : gameObject;

        void OnEnable() => enableOrder = ++_enables;

        /// <summary>The camera's pose: at Follow (plus a transposer's offset, turned with Follow's heading), else here; facing LookAt, else as this object.</summary>
        internal void State(out Vector3 position, out Quaternion rotation)
        {
            CinemachineTransposer body = GetComponentInChildren<CinemachineTransposer>(true);
            position = Follow == null ? transform.position : Follow.position + (body == null ? Vector3.zero : Quaternion.Euler(0f, Follow.eulerAngles.y, 0f) * body.m_FollowOffset);
            rotation = LookAt == null || LookAt.position == position ? transform.rotation : Quaternion.LookRotation(LookAt.position - position);
        }
    }

    public class CinemachineVirtualCamera : CinemachineVirtualCameraBase
    {
        public Transform m_LookAt;
        public Transform m_Follow;

        public override Transform LookAt { get => m_LookAt; set => m_LookAt = value; }
        public override Transform Follow { get => m_Follow; set => m_Follow = value; }

        /// <summary>The pipeline stage of type T, on this object or a child (Cinemachine keeps it on a hidden child).</summary>
        public T GetCinemachineComponent<T>() where T : CinemachineComponentBase => GetComponentInChildren<T>(true);
    }

    /// <summary>A pipeline stage; it reads its targets from the virtual camera above it.</summary>
    public abstract class CinemachineComponentBase : MonoBehaviour
    {
        public CinemachineVirtualCameraBase VirtualCamera => GetComponentInParent<CinemachineVirtualCameraBase>(true);

        public Transform FollowTarget
        {
            get
            {
                CinemachineVirtualCameraBase vcam = VirtualCamera;
                return vcam == null ? null : vcam.Follow;
            }
        }
    }

    public class CinemachineTransposer : CinemachineComponentBase
    {
        public Vector3 m_FollowOffset = Vector3.back * 10f;
    }

    public class CinemachineOrbitalTransposer : CinemachineTransposer
    {
    }

    public class CinemachineBrain : MonoBehaviour
    {
        [Serializable]
        public class VcamActivatedEvent : UnityEvent<ICinemachineCamera, ICinemachineCamera>
        {
        }

        /// <summary>Raised with (incoming, outgoing) in LateUpdate when the live camera changes.</summary>
        public VcamActivatedEvent m_CameraActivatedEvent = new VcamActivatedEvent();
        CinemachineVirtualCameraBase _live;

        /// <summary>The enabled virtual camera with the highest priority; on a tie the one enabled last.</summary>
        public ICinemachineCamera ActiveVirtualCamera
        {
            get
            {
                CinemachineVirtualCameraBase best = null;
                foreach (CinemachineVirtualCameraBase c in FindObjectsOfType<CinemachineVirtualCameraBase>())
                {
                    if (c.isActiveAndEnabled && (best == null || c.Priority > best.Priority
                        || (c.Priority == best.Priority && c.enableOrder > best.enableOrder)))
                    {
                        best = c;
                    }
                }
                return best;
            }
        }

        /// <summary>Each frame the camera on this object takes the live virtual camera's pose.</summary>
        void LateUpdate()
        {
            var live = (CinemachineVirtualCameraBase)ActiveVirtualCamera;
            if (live == null)
            {
                return;
            }
            live.State(out Vector3 position, out Quaternion rotation);
            transform.SetPositionAndRotation(position, rotation);
            if (ReferenceEquals(live, _live))
            {
                return;
            }
            CinemachineVirtualCameraBase outgoing = _live;
            _live = live;
            m_CameraActivatedEvent.Invoke(live, outgoing == null ? null : outgoing);
        }
    }
}
