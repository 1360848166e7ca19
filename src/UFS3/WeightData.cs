/*
 * Weight item asset; StatisticText has no setter or initializer, so it returns null.
 */
using UnityEngine;

namespace UFS3 {
    [CreateAssetMenu(fileName = "WeightData", menuName = "Data/WeightData")]
    public class WeightData : BaseItemData, IItemType {
        public ItemType ItemType => ItemType.Weight;
        public override string StatisticText { get; }
    }
}
