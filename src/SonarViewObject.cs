/*
 * Moves a UI marker left each frame at the rate held in a shared variable. It sets the marker's
 * vertical position from its depth, and reports it once it passes a left-hand threshold. Awake
 * records the start position, and ResetObject returns the marker there, disables it and drops
 * every OnReachOutScreen subscriber so the object can be reused. Awake must run before
 * ResetObject.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Obvious.Soap;
using DG.Tweening;
using Obi;



public class SonarViewObject : MonoBehaviour
{
    public bool Enabled;
    public FloatVariable SonarRefreshRate;
    public FloatVariable SonarDepthSetting;
    public float Depth;
    RectTransform _RectTransform;
    public float DestroyXPos = -0.25f;

    public Vector2 MinMaxDepth;

    Vector3 _startPosition;

    public event Action<SonarViewObject> OnReachOutScreen;


    private void Awake()
    {
        _RectTransform = GetComponent<RectTransform>();
        _startPosition = _RectTransform.anchoredPosition;
    }

    public void ResetObject()
    {
        Enabled = false;
        _RectTransform.anchoredPosition = _startPosition;

        OnReachOutScreen = null;
        
    }

    private void Update()
    {
        if (!Enabled) return;

        _RectTransform.anchoredPosition -= new Vector2(1, 0) * SonarRefreshRate.Value * Time.deltaTime;


        // Lerp clamps t to 0..1, so Depth 0 maps to MinMaxDepth.y, Depth equal to
        // SonarDepthSetting maps to MinMaxDepth.x, and anything deeper stays at x; with
        // MinMaxDepth (-100, 0) and setting 50, Depth 25 gives -50.
        float MappedDepth = Mathf.Lerp(MinMaxDepth.y, MinMaxDepth.x, Depth / SonarDepthSetting.Value);

        _RectTransform.anchoredPosition = new Vector2(_RectTransform.anchoredPosition.x, MappedDepth);

        // Nothing here clears Enabled, so the event fires again on every frame the marker stays
        // past DestroyXPos, until a listener resets or disables it.
        if (_RectTransform.anchoredPosition.x < DestroyXPos)
            OnReachOutScreen?.Invoke(this);

    }
}
