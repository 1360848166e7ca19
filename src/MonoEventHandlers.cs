/*
 * Re-raises Unity's lifecycle callbacks as inspector events, so scene objects can react to Awake,
 * OnEnable, Start, OnDisable and OnDestroy, which Unity calls in that order.
 */
using UnityEngine;
using UnityEngine.Events;

public class MonoEventHandlers : MonoBehaviour
{
    public UnityEvent OnAwakeRaised;
    public UnityEvent OnStartRaised;
    public UnityEvent OnEnableRaised;
    public UnityEvent OnDisableRaised;
    public UnityEvent OnDestroyRaised;

    private void Awake()
    {
        OnAwakeRaised?.Invoke();
    }

    private void OnDisable()
    {
        OnDisableRaised?.Invoke();
    }

    private void OnDestroy()
    {
        OnDestroyRaised?.Invoke();
    }

    void Start()
    {
        OnStartRaised?.Invoke();
    }

    void OnEnable()
    {
        OnEnableRaised?.Invoke();
    }
}
