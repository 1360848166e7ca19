/*
 * Holds a fish model's jaw, tail animator, animator and collider, and lets callers switch tail
 * animation.
 */
using FIMSpace.FTail;
using UnityEngine;

public class FishModelBindings : MonoBehaviour
{
    public Transform Jaw;
    public TailAnimator2 TailAnimator;
    public Animator Animator;
    public Collider collider;

    void Awake()
    {
        // Keeps an inspector-assigned Animator, but the collider is always overwritten.
        Animator = Animator == null ? GetComponent<Animator>() : Animator;

        collider = GetComponent<Collider>();
    }

    public void TailSetEnable(bool setEnable)
    {
        if (TailAnimator == null)
        {
            Debug.Log(gameObject.name + " No tail animator attached");
            
            return;
        }

        TailAnimator.enabled = setEnable;
    }
}
