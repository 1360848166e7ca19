/*
 * Sets up and controls a fishing line. Initialize attaches the rope start to the rod tip and
 * connects either the lure or a bobber rig to the tip. It then publishes the lure and whether the
 * float method is used, activates every child and builds the rod line through the guides.
 * SetUnrolledLineValue clamps the unrolled length between the ground setting and spool capacity
 * and reports when the line is fully pulled in.
 */
using Obi;
using Obvious.Soap;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FishingLine : MonoBehaviour
{

    public event Action OnLinePulled;
    public void SetUnrolledLineValue(float lentgth)
    {
        LineLength = lentgth;

        // 0.2 clamps to 0.5 and fires OnLinePulled, and 150 clamps to 100. Exact equality holds
        // because Clamp returns the bound itself.
        LineLength = Mathf.Clamp(LineLength, _groundSetting, _LineOnSpool);
        if (LineLength == _groundSetting)
        {
            OnLinePulled?.Invoke();
        }
    }

    public float LineLength = .5f;
    private float _groundSetting = 0.5f;
    private float _LineOnSpool = 100f;
    private float _LineThickness = 0.0007f;

    [SerializeField] private ObiParticleAttachment startParticleAttachment;
    [SerializeField] private bool isLureConnect;
    [SerializeField] private Lure lure;
    [SerializeField] private BobberController bobberController;
    [SerializeField] private ScriptableEventGameObject onLureInit;
    [SerializeField] private RodLine rodLine;
    [SerializeField] private BoolVariable isFloatingMethodUsed;
    [SerializeField] private Rope fishingRope;
    public void EnableLineRenderers()
    {
        foreach (var rope in GetComponentsInChildren<ObiRopeExtrudedRenderer>().ToList())
        {
            rope.enabled = true;
        }
    }

    public void SetObiRopeStretch(float value)
    {
        fishingRope.LineLength_OnValueChanged(value);
    }

    public void Initialize(Transform rodTarget, Rigidbody tipRb, List<Transform> guides)
    {
        startParticleAttachment.target = tipRb.transform;

        transform.position = rodTarget.position;
        if (isLureConnect)
        {
            lure.SetJoint(tipRb);
            lure.EnableCollision(false);
            isFloatingMethodUsed.Value = false;
        }
        else
        {
            bobberController.SetJoint(tipRb);
            bobberController.gameObject.SetActive(true);
            lure.gameObject.SetActive(true);
            lure.EnableCollision(false);
            isFloatingMethodUsed.Value = true;

            var bouyancy = GetComponentInChildren<Buoyancy>();

            // The bobber rig floats on the scene's shared water surface.
            bouyancy.targetSurface = GameWater.Instance.WaterSurface;
        }
        onLureInit.Raise(lure.gameObject);

        // Includes inactive objects, so every child hidden in the prefab, and this object itself,
        // is switched on before the line is built.
        GetComponentsInChildren<Transform>(true).ToList().ForEach(i =>
        {
            i.gameObject.SetActive(true);
        });
        rodLine.GenerateLineRendererRope(guides.ToArray(), _LineThickness);
    }
}
