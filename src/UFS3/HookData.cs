/*
 * Hook item data with a hook type and two size values, reported as ItemType.Hook. Its stats text
 * lists type, size and weight, one per line.
 */
using UnityEngine;

namespace UFS3
{
    [CreateAssetMenu(fileName = "HookData", menuName = "Data/HookData")]
    public class HookData : BaseItemData, IItemType
    {
        public HookType hookType;

        public float size;
        public float hookSize;

        public ItemType ItemType => ItemType.Hook;

        public override string StatisticText
        {
            get
            {
                string hookInfo = string.Empty;

                hookInfo += "<b>Type:</b> " + hookType.ToString() + "\n";

                // Only hookSize is printed, after a '#', e.g. 6 gives "Size: #6"; the size field
                // plays no part in this text.
                hookInfo += "<b>Size:</b> #" + hookSize.ToString() + "\n";
                hookInfo += "<b>Weight:</b> " + weight.ToString() + "g" + "\n";

                return hookInfo;
            }
        }
    }
}
