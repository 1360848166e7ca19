/*
 * Lure item data, reported as ItemType.Lure. It holds attracted fish, an optional rotation axis, a
 * size and a twitch speed. Its stats text shows size, weight and a "Best for" list of fish names.
 */
using System.Collections.Generic;
using UnityEngine;

namespace UFS3
{
    [CreateAssetMenu(fileName = "LureData", menuName = "Data/LureData")]
    public class LureData : BaseItemData, IItemType
    {
        public List<FishData> attractedFish = new List<FishData>();

        [Tooltip("If 0 then lure rotate freely, use this for stabilize lure rotation axis")]
        public Vector3 axisNormal;

        public float size;
        public float twitchySpeed = 1f;

        public ItemType ItemType => ItemType.Lure;

        public override string StatisticText
        {
            get
            {
                // size is multiplied by 100 for display, so 0.05 shows as "5cm".
                var lureInfo = $"<b>Size:</b> {size * 100}cm\n";
                lureInfo += $"<b>Weight:</b> {weight}g\n";

                lureInfo += "\n<size=32><b>Best for:</b></size>\n";
                var lureFishNames = new List<string>();
                attractedFish.ForEach(fish => lureFishNames.Add(fish.FishName));
                // Names are joined with ", " in list order; an empty list leaves the heading bare.
                lureInfo += string.Join(", ", lureFishNames);

                return lureInfo;
            }
        }
    }
}
