// Stand-in for NWH Dynamic Water Physics 2: the water data provider base and the water object it answers.
using UnityEngine;

namespace NWH.DWP2.WaterObjects
{
    public class WaterObject : MonoBehaviour
    {
    }
}

namespace NWH.DWP2.WaterData
{
    public abstract class WaterDataProvider : MonoBehaviour
    {
        public abstract bool SupportsWaterHeightQueries();
        public abstract bool SupportsWaterNormalQueries();
        public abstract bool SupportsWaterFlowQueries();
        public abstract void GetWaterHeights(NWH.DWP2.WaterObjects.WaterObject waterObject, ref Vector3[] points, ref float[] waterHeights);
    }
}
