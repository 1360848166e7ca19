/*
 * Fishing line item data, reported as ItemType.Line, with a line type, a strength defaulting to 5
 * and a length defaulting to 100.
 */
using UnityEngine;

namespace UFS3
{
    [CreateAssetMenu(fileName = "LineData", menuName = "Data/LineData")]
    public class LineData : BaseItemData, IItemType
    {
        public LineType lineType;
        public float Strength = 5f;
        public float Length = 100f;
         

        public ItemType ItemType => ItemType.Line;

        public override string StatisticText
        {
            get
            {
                string lineInfo = string.Empty;

                lineInfo += $"<b>Type:</b> {lineType}\n";
                // Values are printed unchanged with fixed units, so the defaults show "Strength:
                // 5kg" and "Length: 100m".
                lineInfo += $"<b>Strength:</b> {Strength}kg\n";
                lineInfo += $"<b>Length:</b> {Length}m\n";
     

                return lineInfo;
            }
        }
    }
}
