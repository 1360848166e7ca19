/*
 * Reel item asset whose StatisticText lists gear ratio, max drag and spool line. For example, 5.2,
 * 8 and the default 100 give three lines ending in "5.2:1", "8kg" and "100m". The per-diameter
 * capacities are not shown.
 */
using UnityEngine;

namespace UFS3 {
    [CreateAssetMenu(fileName = "ReelData", menuName = "Data/ReelData")]
    public class ReelData : BaseItemData, IItemType {
        public ItemType ItemType => ItemType.Reel;

        public float GearRatio;
        public float MaxDrag;
        public float LineCapacity014mm;
        public float LineCapacity018mm;
        public float LineCapacity022mm;
        public float maxLineOnSpool = 100;
        public override string StatisticText {
            get {
                var output = "";

                output += $"Gear Ratio: {GearRatio}:1\n";
                output += $"Max Drag: {MaxDrag}kg\n";
                output += $"Max Line: {maxLineOnSpool}m\n";

                return output;
            }
        }
    }
}
