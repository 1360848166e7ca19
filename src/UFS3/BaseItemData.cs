/*
 * Shared asset data for every item kind: ID, grid footprint, level requirement, icon, description,
 * price, prefab, durability, weight and a use event. Subclasses supply StatisticText and implement
 * IItemType. The base ItemType property casts this to IItemType, so a subclass lacking that
 * interface throws InvalidCastException when it is read.
 */
using Obvious.Soap;
using UnityEngine;

namespace UFS3
{
    [CreateAssetMenu(fileName = "ItemData", menuName = "Data/ItemData")]
    public abstract class BaseItemData : ScriptableObject
    {
        public int ID;

        /// <summary>
        /// Width and Height both start at 1 and together form Size, e.g. 2 and 3 give (2, 3).
        /// </summary>
        [HideInInspector] public int Width = 1;
        [HideInInspector] public int Height = 1;

        public int requiredLevel;

        [SerializeField] private Sprite icon;

        [SerializeField] private string description;

        [SerializeField] private float price;

        [SerializeField] private GameObject prefab;

        public float Durabilty = 1f;
        public float weight;

        public Vector2Int GridPosition;

        [SerializeField] private ScriptableEventItemData OnUse;

        
        public float Price => price;
        public Vector2Int Size => new(Width, Height);
        public string Description => description;
        public Sprite Icon => icon;
        public GameObject GetPrefab => prefab;
        /// <summary>Each item kind answers through its IItemType.</summary>
        public ItemType ItemType => ((IItemType)this).ItemType;
        public abstract string StatisticText { get; }


        public void Use()
        {
            // With no use event assigned, Use only logs a warning. Otherwise Raise passes this
            // item to the event's listeners.
            if (OnUse == null)
            {
                Debug.LogWarning("Empty event on baseitemdata");
                return;
            }
            OnUse.Raise(this);
        }
    }
}
