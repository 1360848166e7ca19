using System;
using Obi;
using Obvious.Soap;
using UFS3;
using UnityEngine;

/// <summary>
/// The equipped rig built from a fishing set: rod and reel from their item prefabs, the line (with
/// its lure, or bobber and hook) from FishingLineManager. It casts, pays out and winds line, works
/// out the line tension, wears the gear under it, and hooks, lands and releases fish.
/// Tension is in kg: a hooked fish pulls with its mass, less as it tires, more while the line is wound
/// or the rod lifted; past the drag (the drag setting's share of the reel's maximum drag) the reel gives line.
/// </summary>
public class FishingSetController : MonoBehaviour
{
    public FloatVariable groundSetting;
    [SerializeField] private FloatVariable ThrowDistance;
    [SerializeField] private FloatVariable lineLength;

    public event Action lureCastEnded;
    public event Action OnLinePulled;
    public event Action OnGearDestroyed;
    public event Action<float> OnTensionChanged;
    public event Action<float> OnDragSettingChanged;
    public event Action<float> OnLineLengthChanged;
    public event Action<float> OnRodDamage;
    public event Action<float> OnReelDamage;
    public event Action<float> OnLineDamage;
    public event Action<float> OnLineReeled;
    public event Action<FishData> OnFishCatch;

    public FishingSetData FishingSetData { get; private set; }
    public Rod AttachedRod { get; private set; }
    public Reel AttachedReel { get; private set; }
    public FishingLine AttachedLine { get; private set; }
    public Lure AttachedLure { get; private set; }
    public BobberController attachedBobber { get; private set; }
    public Hook AttachedHook { get; private set; }
    public FishController HookedFish { get; private set; }
    public ObiSolver Solver { get; set; }

    public float rodPullValue;
    public float Tension { get; private set; }
    /// <summary>The drag as a share (0..1) of the reel's maximum drag.</summary>
    public float DragSetting { get; private set; }

    /// <summary>From the rod tip to the end of the line: the lure, or the bobber of a float set.</summary>
    public float LureDistance => Vector3.Distance(AttachedRod.RodTipBone.position, LineEnd.position);

    private float DragKg => DragSetting * FishingSetData.Reel.MaxDrag;

    private Transform LineEnd => attachedBobber != null ? attachedBobber.transform : AttachedLure.transform;

    private const float MinLineLength = 0.5f;
    private bool _isBailOpen;
    private bool _isLureFlying;
    private float _castTime;
    private float _reeledThisStep;
    private FishController _caughtFish;
    private bool _isDestroyed;

    public void Initialize(FishingSetData fishingSetData)
    {
        FishingSetData = fishingSetData;

        AttachedRod = Instantiate(fishingSetData.Rod.GetPrefab, transform).GetComponent<Rod>();
        AttachedRod.Initialize(fishingSetData.Rod);
        AttachedReel = Instantiate(fishingSetData.Reel.GetPrefab, transform).GetComponent<Reel>();
        AttachedReel.Initialize(fishingSetData.Reel);
        AttachedRod.AttachReel(AttachedReel.transform);

        bool isFloat = fishingSetData.SetType == FishingMethodType.Float;
        FishingLineManager.Instance.OnFishingLineCreated += OnFishingLineCreated;
        FishingLineManager.Instance.CreateLine(isFloat ? LineType.Float : LineType.Spinning, AttachedRod.RodGuides.Guides, this);
        FishingLineManager.Instance.OnFishingLineCreated -= OnFishingLineCreated;

        AttachedLure = AttachedLine.GetComponentInChildren<Lure>(true);
        if (isFloat)
        {
            attachedBobber = AttachedLine.GetComponentInChildren<BobberController>(true);
            Instantiate(fishingSetData.Bobber.GetPrefab, attachedBobber.transform);
            AttachedHook = Instantiate(fishingSetData.Hook.GetPrefab, AttachedLure.transform).GetComponent<Hook>();
            Instantiate(fishingSetData.Bait.GetPrefab, AttachedHook.baitPlace);
            AttachedLure.Initialize(fishingSetData.Bait);
        }
        else
        {
            Instantiate(fishingSetData.Lure.GetPrefab, AttachedLure.transform);
            AttachedLure.Initialize(fishingSetData.Lure);
        }

        AttachedRod.SetIKTarget(AttachedLure.transform);
        AttachedLine.OnLinePulled += FishingLine_OnLinePulled;
        AttachedLure.OnFishEat += Lure_OnFishEat;
        AttachedLure.OnFishSpit += Lure_OnFishSpit;

        DragSetting = 0.5f;
        SetLineLength(MinLineLength);
    }

    private void OnFishingLineCreated(FishingLine line)
    {
        AttachedLine = line;
    }

    /// <summary>
    /// Sends the current drag, line length and tension to the listeners wired after Initialize.
    /// </summary>
    public void ApplyVariables()
    {
        OnDragSettingChanged?.Invoke(DragSetting);
        OnLineLengthChanged?.Invoke(AttachedLine.LineLength);
        OnTensionChanged?.Invoke(Tension);
    }

    /// <summary>
    /// Sets the line out, kept by FishingLine between 0.5 m and the spool; the lure (or the bobber of
    /// a float set, whose hook hangs the ground setting below it) is held within that length.
    /// </summary>
    public void SetLineLength(float length, bool force = false)
    {
        AttachedLine.SetUnrolledLineValue(length);
        float line = AttachedLine.LineLength;
        // With the bail open the spool lets line go freely, so the end is held only by what is on it.
        float limit = _isBailOpen ? FishingSetData.Reel.maxLineOnSpool : line;
        if (attachedBobber != null)
        {
            attachedBobber.GetComponent<ConfigurableJoint>().linearLimit = new SoftJointLimit { limit = limit };
            AttachedLure.SetLureJointDistance(Mathf.Max(0.1f, groundSetting.Value));
        }
        else
        {
            AttachedLure.SetLureJointDistance(limit);
        }

        if (force)
        {
            LineEnd.position = AttachedRod.RodTipBone.position + (LineEnd.position - AttachedRod.RodTipBone.position).normalized * Mathf.Min(line, LureDistance);
        }

        lineLength.Value = line;
        OnLineLengthChanged?.Invoke(line);
    }

    /// <summary>
    /// Pays line out (positive) or winds it in (negative). Winding gains no line while the fish pulls
    /// harder than the drag lets the reel hold.
    /// </summary>
    public void UnwindLine(float amount)
    {
        if (amount < 0f && HookedFish != null && Tension >= DragKg)
        {
            amount = 0f;
        }

        _reeledThisStep += amount;
        AttachedReel.SpinReel(-amount);
        SetLineLength(AttachedLine.LineLength + amount);
        OnLineReeled?.Invoke(amount);
    }

    /// <summary>
    /// Changes the drag by the given share of the reel's maximum drag, between none and all of it.
    /// </summary>
    public void AddDrag(float amount)
    {
        DragSetting = Mathf.Clamp01(DragSetting + amount);
        OnDragSettingChanged?.Invoke(DragSetting);
    }

    public void OpenBail()
    {
        _isBailOpen = true;
    }

    /// <summary>
    /// Throws the lure from the rod tip at 45 degrees along the thrower's facing, fast enough to fly
    /// the charged throw distance; the open bail pays line out until it lands.
    /// </summary>
    public void Cast(Transform thrower)
    {
        _isBailOpen = true;
        _isLureFlying = true;
        _castTime = Time.time;

        Transform end = LineEnd;
        Rigidbody body = end.GetComponent<Rigidbody>();
        end.position = AttachedRod.RodTipBone.position;
        body.isKinematic = false;
        body.detectCollisions = true;
        AttachedLure.SetKinematic(false);

        float distance = Mathf.Max(1f, ThrowDistance.Value);
        Vector3 direction = (thrower.forward + Vector3.up).normalized;
        body.linearVelocity = direction * Mathf.Sqrt(distance * Physics.gravity.magnitude);
        SetLineLength(MinLineLength + 0.1f);
    }

    /// <summary>
    /// Releases a hooked fish and brings the lure back to the rod tip, with the line wound in.
    /// </summary>
    public void CutLine()
    {
        ReleaseFish();
        _isBailOpen = false;
        _isLureFlying = false;
        LineEnd.position = AttachedRod.RodTipBone.position;
        AttachedLure.transform.position = AttachedRod.RodTipBone.position;
        SetLineLength(MinLineLength);
    }

    private void FixedUpdate()
    {
        if (_isDestroyed || AttachedLine == null)
        {
            return;
        }

        float distance = LureDistance;
        if (_isBailOpen)
        {
            SetLineLength(Mathf.Max(AttachedLine.LineLength, distance + 0.2f));
        }

        if (_isLureFlying && Time.time - _castTime > 0.2f && (AttachedLure.isInWater || AttachedLure.isGrounded || AttachedLure.IsCollide()))
        {
            _isLureFlying = false;
            _isBailOpen = false;
            SetLineLength(distance + 0.2f);
            lureCastEnded?.Invoke();
        }

        UpdateTension(distance);
        _reeledThisStep = 0f;
    }

    private void UpdateTension(float distance)
    {
        float tension = 0f;
        bool winding = _reeledThisStep < 0f;
        if (HookedFish != null && !_isBailOpen)
        {
            // A hooked fish keeps the line taut: it pulls with its mass, less as it tires, more while
            // the line is wound in or the rod lifted.
            tension = HookedFish.Mass * (0.3f + 0.5f * HookedFish.stamina + (winding ? 0.3f : 0f) + rodPullValue * 0.3f);
        }
        else if (winding && !_isBailOpen && distance >= AttachedLine.LineLength - 0.05f)
        {
            tension = 0.1f;
        }

        // Past the drag the reel gives line, so the pull on the gear stays at the drag setting.
        if (tension > DragKg)
        {
            SetLineLength(AttachedLine.LineLength + (tension - DragKg) * Time.deltaTime);
            tension = DragKg;
        }

        if (!Mathf.Approximately(tension, Tension))
        {
            Tension = tension;
            OnTensionChanged?.Invoke(tension);
        }

        WearGear(tension);
    }

    /// <summary>
    /// A part under more than its load wears in proportion to the overload: the rod past its minimum
    /// strength, the reel past 80% of its maximum drag, the line past 80% of its strength. A worn-out
    /// part, or the rod or line pulled to its breaking strength, destroys the set.
    /// </summary>
    private void WearGear(float tension)
    {
        FishingSetData set = FishingSetData;
        bool broken = Wear(set.Rod, tension, set.Rod.StrengthMin, OnRodDamage) || tension >= set.Rod.StrengthMax;
        broken |= Wear(set.Reel, tension, set.Reel.MaxDrag * 0.8f, OnReelDamage);
        broken |= Wear(set.Line, tension, set.Line.Strength * 0.8f, OnLineDamage) || tension >= set.Line.Strength;

        if (broken)
        {
            _isDestroyed = true;
            ReleaseFish();
            OnGearDestroyed?.Invoke();
        }
    }

    private static bool Wear(BaseItemData part, float tension, float load, Action<float> onDamage)
    {
        if (tension <= load)
        {
            return false;
        }

        part.Durabilty = Mathf.Max(0f, part.Durabilty - Time.deltaTime * (tension - load) / Mathf.Max(0.01f, load));
        onDamage?.Invoke(part.Durabilty);
        return part.Durabilty <= 0f;
    }

    private void Lure_OnFishEat(FishController fish)
    {
        HookedFish = fish;
        fish.AttachToFishingSet(this);
    }

    private void Lure_OnFishSpit()
    {
        HookedFish = null;
        _caughtFish = null;
    }

    /// <summary>
    /// Wound in to the end: a hooked fish is landed, once, and stays on the line until it is kept or
    /// released (it lets go of the lure then); with no fish the line is simply pulled in.
    /// </summary>
    private void FishingLine_OnLinePulled()
    {
        if (HookedFish == null)
        {
            OnLinePulled?.Invoke();
        }
        else if (HookedFish != _caughtFish)
        {
            _caughtFish = HookedFish;
            HookedFish.Catch();
            OnFishCatch?.Invoke(HookedFish.FishData);
        }
    }

    private void ReleaseFish()
    {
        if (HookedFish != null && HookedFish != _caughtFish)
        {
            HookedFish.Throw(Vector3.zero);
        }

        HookedFish = null;
    }

    private void OnDestroy()
    {
        ReleaseFish();
        if (Solver != null)
        {
            FishingLineManager.KillSolver(Solver);
        }
    }
}
