/*
 * Owns the fishing set the player holds. A numbered slot press raises the equip event for an armed
 * set from the list. Handling that event instantiates a set under the rod root, copies its
 * durability into shared damage variables and wires the set's events into Soap variables and
 * events. A press while a set is held unequips it instead. While a set exists, Update publishes
 * the rod-tip-to-lure distance, the lure position and whether the lure is in water, and holding Q
 * during fishing or fight fills a hold action that cuts the line. Entering the vehicle state or
 * destroying the gear unequips the set; gear destruction also removes it from the profile and
 * saves.
 */
using System;
using System.Linq;
using Cinemachine;
using ECM2;
using ECM2.Examples.FirstPerson;
using SOLRIVEX.KAnimationCore.Runtime.Core;
using Obvious.Soap;
using RootMotion.FinalIK;
using SoapCustomVariable;
using UFS3;
using Unity.Entities;
using UnityEngine;
using Random = UnityEngine.Random;

public class PlayerFishingGearController : MonoBehaviour
{
    [SerializeField] private ItemDataVariable currentRod;
    [SerializeField] private ScriptableEventItemData onUsePlacementItem;
    [SerializeField] private Transform rodRoot;
    [SerializeField] private FishingSetController equipedFishingSet;
    [SerializeField] private ScriptableEventFishingSetData onFishingSetEquip;
    [SerializeField] private HoldAction cutLineAction;
    
    public ScriptableListGameObject distanceSourceObjects;
    public ScriptableEventFishData OnFishCatch;
    public ScriptableEventFishingSetData OnFishingSetNotArmed;
    public ScriptableListFishingSetData FishingSetsList;
    public IntVariable spinningLureState;
    public IntVariable floatLureState;

    public PlayerProfile PlayerProfile;
    public FSMVariable PlayerState;

    public BoolVariable IsEquipped;
    public BoolVariable isQButtonPressed;

    public FloatVariable LineUnwinded;
    public FloatVariable LineTension;
    public FloatVariable AttachmentDistance;
    public FloatVariable DragSetting;
    public FloatVariable MaxGearStrength;
    public FloatVariable RodDamage;
    public FloatVariable ReelDamage;
    public FloatVariable LineDamage;
    public FloatVariable RodTensionScale;
    public FloatVariable ReelTensionScale;
    public FloatVariable LineTensionScale;
    public FloatVariable groundLength;

    public Vector3Variable AttachmentPosition;
    public GameObjectVariable bobberObject;

    public ScriptableEventInt OnSlotItemButtonPressed;

    public ScriptableEventNoParam onGearDamaged;
    public ScriptableEventNoParam onRodInDamage;
    public ScriptableEventNoParam onReelInDamage;
    public ScriptableEventNoParam onLineInDamage;

    /// <summary>
    /// C# events for components on the same object; PlayerAnimator uses equip and unequip to drive
    /// the torso weight and left-hand IK.
    /// </summary>
    public event Action<FishingSetController> OnFishingSetEquiped;
    public event Action OnFishingSetUnequip;
    public event Action OnLinePulled;
    public event Action OnGearDestroyed;
    private ECM2.Character _character;

    public FishingSetController EquipedFishingSet
    {
        get { return equipedFishingSet; }
    }


    private void Awake()
    {
        _character = GetComponent<ECM2.Character>();

        cutLineAction.OnComplete += CutLineActionOnOnComplete;
    }

    /// <summary>
    /// The hold is reset after cutting, so another cut needs a new full hold.
    /// </summary>
    private void CutLineActionOnOnComplete()
    {
        EquipedFishingSet.CutLine();
        cutLineAction.ResetHold();
    }

    private void OnEnable()
    {
        onFishingSetEquip.OnRaised += OnFishingSetEquip_OnRaised;
        onUsePlacementItem.OnRaised += OnPlaceItem;
        OnSlotItemButtonPressed.OnRaised += OnSlotItemButtonPressedOnOnRaised;
        PlayerState.OnValueChanged += PlayerStateOnOnValueChanged;
    }

    private void OnDisable()
    {
        onFishingSetEquip.OnRaised -= OnFishingSetEquip_OnRaised;
        onUsePlacementItem.OnRaised -= OnPlaceItem;
        OnSlotItemButtonPressed.OnRaised -= OnSlotItemButtonPressedOnOnRaised;
        PlayerState.OnValueChanged -= PlayerStateOnOnValueChanged;
    }

    private void PlayerStateOnOnValueChanged(State state)
    {
        // Entering the vehicle drops any held set; Unequip returns early if nothing is equipped.
        if (state == State.vehicle)
        {
            Unequip();
        }
    }

    private void OnSlotItemButtonPressedOnOnRaised(int slotID)
    {
        // Slot presses are ignored outside idle, move and vehicleFishing, so sets cannot be
        // swapped while casting or fighting.
        if ((PlayerState.Value == State.idle ||
            PlayerState.Value == State.move || PlayerState.Value == State.vehicleFishing) == false)
        {
            return;
        }

        // Slots are numbered from 1, so slot 1 reads index 0. The Count check rejects slots past
        // the end of the list, for example slot 3 when the list holds two sets.
        var index = slotID - 1;

        if (FishingSetsList.Count < slotID || FishingSetsList[index] == null)
        {
            Debug.LogError("There is no fishing set in this slot");
            return;
        }

        if (FishingSetsList[index].IsSetArmed())
        {
            // Equipping goes through the shared event, so OnFishingSetEquip_OnRaised handles it
            // the same way as equip requests raised elsewhere.
            onFishingSetEquip.Raise(FishingSetsList[index]);
        }
        else
        {
            Debug.Log("Fishing Set is not completed");
            OnFishingSetNotArmed.Raise(FishingSetsList[index]);
        }
    }

    private void RemoveItemsToEQ()
    {
        // Called after Unequip in the gear-destroyed handler. Unity defers Destroy to the end of
        // the frame, so the set's data is still readable here.
        var fishingSet = equipedFishingSet.FishingSetData;

        PlayerProfile.RemoveFishingSet(fishingSet);
    }

    private void Unequip()
    {
        // After the first call, this guard makes repeated calls do nothing.
        if (IsEquipped.Value == false)
            return;
        
        IsEquipped.Value = false;
        // groundLength is set back to 0.5 whenever a set is removed.
        groundLength.Value = 0.5f;
        distanceSourceObjects.Remove(equipedFishingSet.AttachedLure.gameObject);
        // The lure is removed from distanceSourceObjects before being destroyed, and it is
        // destroyed separately from the set object.
        Destroy(equipedFishingSet.AttachedLure.gameObject);
        Destroy(equipedFishingSet.gameObject);
        OnFishingSetUnequip?.Invoke();
    }

    private bool CheckIsAttachmentCollide()
    {
        return false;
    }

    private void OnFishingSetEquip_OnRaised(FishingSetData fishingSetData)
    {
        // Equipping requires the character to be grounded and at y of -0.9 or above.
        if(_character.IsGrounded() == false)
            return;

        if (transform.position.y < -0.9f)
            return;

        // A held set is only unequipped here. Equipping the requested set takes another event,
        // once the destroyed set reads as null.
        if(equipedFishingSet != null)
        {
            Unequip();
            return;
        }

        IsEquipped.Value = true;
        var rod = InventorManager.CreateFishingSet(rodRoot);
        rod.Initialize(fishingSetData);
        if (rod.attachedBobber)
        {
            bobberObject.Value = rod.attachedBobber.gameObject;
        }
        
        // The damage variables start at each part's durability and are later updated by the damage
        // handlers below.
        ReelDamage.Value = fishingSetData.Reel.Durabilty;
        RodDamage.Value = fishingSetData.Rod.Durabilty;
        LineDamage.Value = fishingSetData.Line.Durabilty;
        
        equipedFishingSet = rod;
        distanceSourceObjects.Add(equipedFishingSet.AttachedLure.gameObject);
        rod.lureCastEnded += () => { PlayerState.Value = State.fishing; };
        rod.OnTensionChanged += FishingSetOnOnTensionChanged;
        rod.OnLinePulled += () => OnLinePulled?.Invoke();
        rod.OnDragSettingChanged += (x) => { DragSetting.Value = x; };
        rod.OnLineLengthChanged += x => { LineUnwinded.Value = x; };
        rod.OnFishCatch += x => { OnFishCatch.Raise(x); };
        rod.OnReelDamage += (x) => { onReelInDamage.Raise(); ReelDamage.Value = x;};
        rod.OnRodDamage += (x) =>{onRodInDamage.Raise(); RodDamage.Value = x;};
        rod.OnLineDamage += (x) => { onLineInDamage.Raise(); LineDamage.Value = x;};
        // Order matters: Unequip destroys the objects, RemoveItemsToEQ still reads the set's data
        // before the deferred destroy, then listeners are notified and the profile is saved with
        // the set removed.
        rod.OnGearDestroyed += () =>
        {
            Unequip();
            RemoveItemsToEQ();
            OnGearDestroyed?.Invoke();
            onGearDamaged.Raise();
            PlayerProfile.SaveData();
        };
        rod.ApplyVariables();

        // Raised after every handler is attached, so listeners receive a fully wired set.
        OnFishingSetEquiped?.Invoke(rod);

        var gearStrenghts = new[]
        {
            fishingSetData.Rod.strength,
            fishingSetData.Reel.MaxDrag,
            fishingSetData.Line.Strength
        };
        // MaxGearStrength is the weakest part's limit: a rod strength of 8, a reel drag of 5 and a
        // line strength of 6 give 5.
        var minVals = float.PositiveInfinity;
        foreach (var f in gearStrenghts)
        {
            if (minVals > f)
            {
                minVals = f;
            }
        }

        MaxGearStrength.Value = minVals;
        
    }

    private void FishingSetOnOnTensionChanged(float tensionValue)
    {
        LineTension.Value = tensionValue;
        // LineTension is published before the null checks, so it updates even when the scales
        // below cannot be computed.
        if(equipedFishingSet == null)
            return;

        if(equipedFishingSet.FishingSetData.Rod == null)
            return;
        
        var rodMaxTens = equipedFishingSet.FishingSetData.Rod.strength;
        var reelMaxTens = equipedFishingSet.FishingSetData.Reel.MaxDrag;
        var lineMaxTens = equipedFishingSet.FishingSetData.Line.Strength;


        // Each scale is the tension as a fraction of that part's limit, capped at 1: a tension of
        // 3 on a rod of strength 6 gives 0.5, and a tension of 9 gives 1.
        RodTensionScale.Value = Mathf.Clamp01(tensionValue / rodMaxTens);
        ReelTensionScale.Value = Mathf.Clamp01(tensionValue / reelMaxTens);
        LineTensionScale.Value = Mathf.Clamp01(tensionValue / lineMaxTens);
    }

    private void Update()
    {
        // Nothing is published while no set is equipped, so the variables keep their last values.
        if (equipedFishingSet == null)
            return;
        
        var distance = Vector3.Distance(equipedFishingSet.AttachedRod.RodTipBone.position,equipedFishingSet.AttachedLure.transform.position);
        AttachmentDistance.Value = distance;
        AttachmentPosition.Value = equipedFishingSet.AttachedLure.transform.position;

        var methodType = equipedFishingSet.FishingSetData.SetType;
        var lure = equipedFishingSet.AttachedLure;
        switch (methodType)
        {
            case FishingMethodType.Spinning:
                // The lure state is 0 in water and -1 out of it. Only the variable for the set's
                // method type is written, and any other type throws.
                spinningLureState.Value = lure.isInWater ? 0 : -1;
                break;
            case FishingMethodType.Float:
                floatLureState.Value = lure.isInWater ? 0 : -1;
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
        
        switch (PlayerState.Value)
        {
            case State.fishing:
            case State.fight:
                // Each frame Q is held in fishing or fight advances the hold action, and
                // CutLineActionOnOnComplete runs when the hold completes.
                if (isQButtonPressed.Value)
                {
                    cutLineAction.Hold();
                }
                break;
        }
    }

    private void OnPlaceItem(BaseItemData item)
    {
        // The item's prefab is placed as a child of the player, 5 units ahead in local space with
        // the player's rotation, and it must carry a TentController.
        var dataPrefab = Instantiate(item.GetPrefab, transform);
        var tController = dataPrefab.GetComponent<TentController>();
        tController.ItemData = item;
        dataPrefab.transform.localPosition = Vector3.forward * 5;
        dataPrefab.transform.localRotation = Quaternion.identity;
    }
}
