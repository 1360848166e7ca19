// Stand-in for NWH Dynamic Water Physics 2: the water data provider base and the water object it answers.
using NWH.DWP2.WaterData;
using UnityEngine;

namespace NWH.DWP2.WaterObjects
{
    /// <summary>
    /// Floats its Rigidbody: each fixed step it asks the scene's water data provider for the water height at this
    /// object and, when the object is at or under it, lifts the body to it and takes away its vertical speed. Above
    /// the water, or with no provider, the body falls.
    /// </summary>
    public class WaterObject : MonoBehaviour
    {
        Vector3[] _points = new Vector3[1];
        float[] _heights = new float[1];
        WaterDataProvider _provider;
        Rigidbody _body;

        void FixedUpdate()
        {
            if (_provider == null) _provider = FindFirstObjectByType<WaterDataProvider>();
            if (_provider == null) return;
            _body ??= GetComponentInParent<Rigidbody>();
            _points[0] = transform.position;
            _provider.GetWaterHeights(this, ref _points, ref _heights);
            if (_points[0].y > _heights[0]) return;
            _body.transform.position += Vector3.up * (_heights[0] - _points[0].y);
            _body.linearVelocity = Vector3.Scale(_body.linearVelocity, new Vector3(1f, 0f, 1f));
        }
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
