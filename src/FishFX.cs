/*
 * Spawns fading water decals behind a moving fish and a mass-scaled splash when it enters the
 * water. Start registers it with the FX manager and sliced updates and takes a decal pool. Each
 * batch update ages live decals, returns finished ones, and may add one at the fish's position;
 * destruction deregisters it and releases live decals.
 */
using UnityEngine;
using UnityEngine.Rendering.HighDefinition;

public class FishFX : WaterFXInstance
{
    [SerializeField] private float _splashSizeMultiplier = 0.1f;
    [SerializeField] WaterDecal _decalPrefab;
    [SerializeField] private float _maxFishDepth = -0.2f;
    private FishController _fishController;
    private WaterBody _waterBody;
    private struct DecalInstanceData
    {
        public WaterDecal Decal;
        public float StartTime;
        public float StartAmplitude;
    }
    const float INTERVAL = 0.05f;
    float _time;
    System.Collections.Generic.List<DecalInstanceData> _activeDecals;


    void Awake()
    {
        _fishController = GetComponent<FishController>();
        _waterBody = GetComponent<WaterBody>();
        _waterBody.OnWaterChangeState += OnWaterEnterExit;
        _activeDecals = new System.Collections.Generic.List<DecalInstanceData>();
        IsVisible = false;
    }

    // Use this for initialization
    void Start()
    {
        Init();
        _pool = _manager.GetPool(_decalPrefab);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        base.Deactivate();
        // Decals still fading go back to the pool, which outlives the fish.
        foreach (var active in _activeDecals)
        {
            if (active.Decal) _pool.Reclaim(active.Decal);
        }

        _waterBody.OnWaterChangeState -= OnWaterEnterExit;
    }

    private void OnWaterEnterExit(bool inWater)
    {
        if (inWater)
        {
            // Splash size scales with mass; e.g. mass 20 gives 0.1 × 20 = 2.
            _manager.CreateSplash(
                transform.position,
                _splashSizeMultiplier * _fishController.Mass
            );
        }
    }

    public override void BatchUpdate()
    {
        UpdateFX();
    }

    public override void UpdateFX()
    {
        //Update active decals
        float normalizedTime = 0f;
        for (int i = _activeDecals.Count - 1; i >= 0; --i)
        {
            // With decay speed 1, a decal 0.5 s old gets time 0.5, half its start amplitude and
            // scale 0.6; at 1 s it is reclaimed.
            normalizedTime = Mathf.Clamp01((Time.realtimeSinceStartup - _activeDecals[i].StartTime) * _decalDecaySpeed);
            if (normalizedTime >= 1f)
            {
                _pool.Reclaim(_activeDecals[i].Decal);
                _activeDecals.RemoveAt(i);
                continue;
            }
            _activeDecals[i].Decal.amplitude = (1f - normalizedTime) * _activeDecals[i].StartAmplitude;
            _activeDecals[i].Decal.transform.localScale = new Vector3(normalizedTime + 0.1f, 1, normalizedTime + 0.1f);
        }

        //Don't instance decals in every frame but in intervals
        _time += Time.deltaTime;
        // No decal while hidden, within the interval, below the depth limit, or at speeds up to √2
        // (about 1.41); comparing squared magnitude avoids a square root.
        if (!IsVisible || _time < INTERVAL || transform.position.y < _maxFishDepth || _fishController.Velocity.sqrMagnitude <= 2) return;
        // The timer resets only when a decal spawns, so after a gated stretch the next eligible
        // frame spawns at once.
        _time = 0f;

        //Instance Decal
        WaterDecal decal = _pool.GetInstance();
        decal.amplitude = _decalAmplitude;
        decal.transform.position = transform.position;
        decal.transform.rotation = Quaternion.identity;
        decal.transform.localScale = Vector3.zero;
        decal.gameObject.SetActive(true);

        // Start amplitude falls as the fish rises: Lerp clamps y to 0–1, so with amplitude 0.5, y
        // at or below 0 gives 0.5 × 0.2 = 0.1, y 0.5 gives 0.05, and y 1 or more gives 0.
        _activeDecals.Add(new DecalInstanceData()
        {
            Decal = decal,
            StartTime = Time.realtimeSinceStartup,
            StartAmplitude = _decalAmplitude * -Mathf.Lerp(_maxFishDepth, 0, transform.position.y)
        });
    }
}
