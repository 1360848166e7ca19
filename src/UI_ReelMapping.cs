/*
 * Animates a reel dial: the drag setting sets target scales for a circle group and a rotator, and
 * the line length sets the rotator's angle and a length label. Handlers only change targets;
 * Update eases the transforms toward them each frame, and Start snaps the scales so the first
 * frame does not animate.
 */
using System.Collections.Generic;
using Obvious.Soap;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UI_ReelMapping : MonoBehaviour
{
    public FloatVariable DragSetting;
    
    public FloatVariable LineLength;
    public FloatVariable LineOnSpool;
    
    [SerializeField]
    private RectTransform _CirclesParent;

    [SerializeField]
    private float _CirclesMinScale = 23;
    [SerializeField]
    private float _CirclesMaxScale = 15;

    [SerializeField]
    private RectTransform _RotatorParent;

    [SerializeField]
    private float _RotatorMinScale = .9374835f;
    [SerializeField]
    private float _RotatorMaxScale = .725f;

    [SerializeField]
    private TextMeshProUGUI _LineLengthText;

    [SerializeField]
    private float _AnimationSpeed = 1;

    [SerializeField]
    private Color _DangerMinColor;
    [SerializeField]
    private Color _DangerMaxColor;
    
    [SerializeField]
    private List<Image> _Circles;

    private Vector3 _CircleScale;
    private Vector3 _RotatorScale;
    private Quaternion _RotatorLocalRotation;

    private void Start()
    {
        SetScale(DragSetting.Value);

        _CirclesParent.localScale = _CircleScale;
        _RotatorParent.localScale = _RotatorScale;

        // The dial snaps too, to the target set by OnEnable from the current line length.
        _RotatorParent.localRotation = _RotatorLocalRotation;
    }

    private void OnEnable()
    {
        // Runs before Start, so the rotation target exists when Start copies it.
        LineLengthOnOnValueChanged(LineLength.Value);
        LineLength.OnValueChanged += LineLengthOnOnValueChanged;

        DragSetting.OnValueChanged += SetScale;
    }

    private void OnDisable()
    {
        LineLength.OnValueChanged -= LineLengthOnOnValueChanged;
        
        DragSetting.OnValueChanged -= SetScale;
    }

    private void LineLengthOnOnValueChanged(float length)
    {
        // Below 10 one decimal is shown, otherwise none: 4.56 gives "4.6m" and 12.3 gives "12m";
        // the spool figure is read here, so it refreshes only when the length changes.
        _LineLengthText.text = length.ToString(length >= 10 ? "F0" : "F1") + "m /\n" + LineOnSpool.Value.ToString("F0") + "m";

        // The dial turns -60 degrees about Z per unit of length; a length of 1.5 gives -90
        // degrees.
        _RotatorLocalRotation = Quaternion.AngleAxis(length * -60, Vector3.forward);
    }

    private void SetScale(float value)
    {
        // Mathf.Lerp clamps the drag to 0–1; with the defaults, drag 0.5 gives circles 19 and
        // rotator about 0.831, so more drag shrinks both.
        _CircleScale = Vector3.one * Mathf.Lerp(_CirclesMinScale, _CirclesMaxScale, DragSetting.Value);
        _RotatorScale = Vector3.one * Mathf.Lerp(_RotatorMinScale, _RotatorMaxScale, DragSetting.Value);
    }
    
    private void Update()
    {
        _CirclesParent.localScale = Vector3.Slerp(_CirclesParent.localScale, _CircleScale, Time.deltaTime * _AnimationSpeed);
        _RotatorParent.localScale = Vector3.Slerp(_RotatorParent.localScale, _RotatorScale, Time.deltaTime * _AnimationSpeed);
        _RotatorParent.localRotation = Quaternion.Slerp(_RotatorParent.localRotation, _RotatorLocalRotation, Time.deltaTime * _AnimationSpeed);
    }
}
