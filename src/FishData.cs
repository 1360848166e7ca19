/*
 * Defines a species asset: its behaviour type, depth, speed, abilities, models, price per
 * kilogram, length-weight curve and accepted lures and baits. Weight is a public field that
 * FishController writes for each fish it sets up, and both the price and the length are derived
 * from it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sirenix.OdinInspector;
using UnityEngine;

[CreateAssetMenu(fileName = "fishData", menuName = "Data/FishData")]
public class FishData : ScriptableObject
{
    public Sprite icon;
    private FishData archetypeData;

    [PropertySpace(10)] public int ID = -1;
    public string fishName;

    [PropertySpace(10), EnumToggleButtons] [SerializeField]
    private Type type;

    public enum Type
    {
        neutral,
        predator,
        passivePredator
    }

    [SerializeField][EnumToggleButtons] private Deep deep;

    public enum Deep
    {
        bottom,
        overall,
        surface
    }

    [SerializeField] private float speed;

    [SerializeField] [EnumToggleButtons] private Abilites[] abilites;

    public enum Abilites
    {
        fastDash,

        staminaBoost,
        
        shine,
        
        jump,

        tailLure,
    }

    [PropertySpace(20)] [SerializeField] GameObject[] models;
    
    public float EyeDetectionDistance => eyeDetectionDistance;

    [PropertySpace(5)] [SerializeField]
    private float eyeDetectionDistance = 10f;
    public string FishName => fishName;

    public float Speed => speed;
    
    [HideInInspector] public float Hunger;
    [HideInInspector] public float Stress;
    [HideInInspector] public float LifeCycle;

    [SerializeField] float _PricePerKG = 1;
    
    /// <summary>
    /// Weight times price per kilogram: a 2.5 kg fish at 4 per kg gives 10.
    /// </summary>
    public float GetPrice => Weight * _PricePerKG;
    
    public Type BehaviourType => type;

    [PropertySpace(30), Tooltip("time = weight, value = length in cm")]
    public AnimationCurve LWR;

    [PropertySpace(30)] [ShowInInspector] public float Length => LWR.Evaluate(Weight);

    /// <summary>
    /// LINQ Min and Max throw InvalidOperationException when the curve has no keys.
    /// </summary>
    [ShowInInspector] public float MinWeight => LWR.keys.Min(k => k.time);

    [ShowInInspector] public float MaxWeight => LWR.keys.Max(k => k.time);

    [PropertySpace(10)] public float Weight = 0;

    [SerializeField] private bool _IsDebugMode = false;

    [SerializeField] private TextAsset _LWRParse = null;

    [Serializable]
    public class LureDataAttractiveness
    {
        public UFS3.LureData lureData;
        [Range(0f, 1f)] public float attractiveness = 1f;
    }
    
    [Serializable]
    public class BaitDataAttractiveness
    {
        public UFS3.BaitData baitData;
        [Range(0f, 1f)] public float attractiveness = 1f;
    }

    [SerializeField]
    private List<LureDataAttractiveness> AcceptedLuresAttractiveness = new List<LureDataAttractiveness>();
    
    [SerializeField]
    private List<BaitDataAttractiveness> AcceptedBaitsAttractiveness = new List<BaitDataAttractiveness>();
    [HideInEditorMode] public float areaDistance = 4f;

    /// <summary>
    /// Replaces LWR with keys read from a text asset, one "a,b" pair per line. The key time is the
    /// second number and the value is the first number times 0.01, so "45,1.2" gives a key at 1.2
    /// with value 0.45. Lines that do not split into two parseable numbers are logged and skipped.
    /// </summary>
    private void ParseLWR()
    {
        string[] lines = _LWRParse.text.Split(new[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
        LWR = new AnimationCurve();

        foreach (string line in lines)
        {
            string[] parts = line.Split(',');

            if (parts.Length != 2 || !float.TryParse(parts[0], out float xValue) || !float.TryParse(parts[1], out float yValue))
            {
                Debug.LogWarning("Failed to parse line: " + line);
                continue;
            }

            Keyframe k = new Keyframe(yValue, xValue * 0.01f, 0, 0);
            LWR.AddKey(k);
        }
    }

    public enum Rarity
    {
        sick = 0,
        weak = 1,
        common = 2,
        strong = 3,
        champion = 4,
        legendary = 5
    }

    public GameObject GetModel(float weight = 0f)
    {
        // Returns the first entry of models; an empty array throws IndexOutOfRangeException.
        return models[0];
    }

    /// <summary>
    /// A linear scan for a matching lure ID, ignoring attractiveness; an empty list returns false.
    /// </summary>
    public bool CheckLure(int lureID)
    {
        foreach (var lureData in AcceptedLuresAttractiveness)
        {
            if (lureData.lureData.ID == lureID)
            {
                return true;
            }
        }

        return false;
    }
    
    public bool CheckBait(int baitID)
    {
        foreach (var baitData in AcceptedBaitsAttractiveness)
        {
            if (baitData.baitData.ID == baitID)
            {
                return true;
            }
        }

        return false;
    }
    
    public FishData GetArchetype
    {
        get
        {
            // The getter logs a warning whenever an archetype is set, but still returns it.
            if (archetypeData != null) {
                Debug.LogWarning(
                    $"Archetype Data in {this} it's not null. See if that was intentional");
            }
            
            return archetypeData;
        }
        set => archetypeData = value;
    }
}
