/*
 * Bait item data: base item fields plus a list of fish it attracts, reported as ItemType.Bait. Its
 * stats text shows weight, then a "Best for" list of fish names.
 */
using System.Collections.Generic;
using UnityEngine;

namespace UFS3
{
    [CreateAssetMenu(fileName = "BaitData", menuName = "Data/BaitData")]
    public class BaitData : BaseItemData, IItemType
    {
        public List<FishData> attractedFish = new List<FishData>();

        public ItemType ItemType => ItemType.Bait;

        public override string StatisticText
        {
            get
            {
                string baitInfo = $"<b>Weight:</b> {weight}g\n";

                baitInfo += "\n<size=32><b>Best for:</b></size>\n";
                var baitFishNames = new List<string>();
                attractedFish.ForEach(fish => baitFishNames.Add(fish.FishName));
                // Names are comma-joined in list order, e.g. two fish named A and B give "A, B".
                // An empty list leaves the heading with nothing under it.
                baitInfo += string.Join(", ", baitFishNames);

                return baitInfo;
            }
        }
    }
}
