/*
 * Bobber item data, reported as ItemType.Bobber; its stats text shows only the weight in grams.
 */
using UnityEngine;

namespace UFS3
{
    [CreateAssetMenu(fileName = "Data/BobberData", menuName = "Data/BobberData")]
    public class BobberData : BaseItemData, IItemType
    {
        public ItemType ItemType => ItemType.Bobber;

        public override string StatisticText => $"<b>Weight:</b> {weight}g\n";
    }
}
