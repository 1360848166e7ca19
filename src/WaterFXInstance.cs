/*
 * Base for water effects. Init registers the instance with the FX manager under its hash code and
 * with the sliced update loop. Deactivate removes only the manager entry, and OnDestroy removes
 * the update registration; _manager is set only by Init, so anything using it needs Init first.
 */
using UnityEngine;
using UnityEngine.Rendering.HighDefinition;

public abstract class WaterFXInstance : MonoBehaviour, IBatchUpdate
{
    [HideInInspector] public bool IsVisible = false;
    [SerializeField] private UpdateManager.UpdateMode _updateMode = UpdateManager.UpdateMode.Always;
    protected WaterFXManager _manager;
    protected Assets.Code.Scripts.Pool<WaterDecal> _pool;
    [SerializeField] protected float _decalAmplitude = 0.5f;
    [SerializeField] protected float _decalDecaySpeed = 1f;

    public abstract void UpdateFX();
    public abstract void BatchUpdate();

    protected virtual void Init()
    {
        _manager = WaterFXManager.GetInstance();
        _manager.AddFXInstance(GetHashCode(), this);
        UpdateManager.RegisterSlicedUpdate(this, _updateMode);
    }

    protected virtual void Deactivate()
    {
        // Skips removal when Init never ran.
        if (_manager == null) return;
        _manager.RemoveFXInstance(GetHashCode());
    }

    protected virtual void OnDestroy()
    {
        UpdateManager.DeregisterSlicedUpdate(this);
    }
}
