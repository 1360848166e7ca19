/*
 * Raises inspector events when a collider with the given tag enters or leaves this object's
 * trigger; other colliders are ignored.
 */
using UnityEngine;
using UnityEngine.Events;

public class TriggerEvent : MonoBehaviour
{
    [SerializeField] UnityEvent _onEnter;
    [SerializeField] UnityEvent _onExit;

    public string CheckTag;

    private void OnTriggerEnter(Collider other)
    {
        if (!other.CompareTag(CheckTag))
        {
            return;
        }

        _onEnter.Invoke();
    }

    private void OnTriggerExit(Collider other)
    {
        if (!other.CompareTag(CheckTag))
        {
            return;
        }

        _onExit.Invoke();
    }

}
