/*
 * Holds the named waypoint list for one automated test, plus flags that tell
 * AutoPerformanceTestManager whether to take memory snapshots and profiler logs. Awake copies the
 * waypoint positions into an array, so GetPointPosition reports where points were at Awake, while
 * GetPointTransform returns the live transform used for camera aiming. CorrectPointPositions moves
 * points up until a downward raycast finds ground, then places each one 1.5 units above it.
 */
using UnityEngine;

namespace AutoPerformanceTests
{
    public class AutoPerformanceTestSetup : MonoBehaviour
    {
        [field: SerializeField] public string TestName { get; private set; }

        [SerializeField] private Transform[] _pointsToWalkAlong;

        [SerializeField] private bool _takeMemorySnapshots = true;
        [SerializeField] private bool _recordProfiler      = true;

        private Vector3[] _pointPositions;

        public bool TakeMemorySnapshots => _takeMemorySnapshots;
        public bool RecordProfiler      => _recordProfiler;

        /// <summary>
        /// Valid only after Awake has built the positions array.
        /// </summary>
        public int PointsCount => _pointPositions.Length;

        public Vector3 GetPointPosition(int i)
        {
            return _pointPositions[i];
        }

        public Transform GetPointTransform(int i)
        {
            return _pointsToWalkAlong[i];
        }

        private void SnapPoints()
        {
            CorrectPointPositions();
        }

        private void Awake()
        {
            GeneratePositionsArray();
        }

        #region Position Validation

        private void CorrectPointPositions()
        {
            for (int i = 0; i < _pointsToWalkAlong.Length; i++)
            {
                RaycastHit hit;
                Ray        ray = new Ray(_pointsToWalkAlong[i].position, -Vector3.up);

                // Raises the point 1 unit at a time until a downward ray hits any collider.
                while (!Physics.Raycast(ray, out hit))
                {
                    _pointsToWalkAlong[i].position += new Vector3(0f, 1f, 0f);
                    ray = new Ray(_pointsToWalkAlong[i].position, -Vector3.up);
                }

                _pointsToWalkAlong[i].position += PositionYOffset(i, hit);
            }
        }

        private Vector3 PositionYOffset(int i, RaycastHit hit)
        {
            // The result moves the point to 1.5 units above the hit. For example, ground 4 units
            // below gives an offset of -2.5, and ground 0.5 below gives +1.
            float   offset = 1.5f - hit.distance;
            Vector3 result = Vector3.zero;

            result.y += offset;
            return result;
        }

        #endregion

        /// <summary>
        /// Later moves of the transforms do not change these copies.
        /// </summary>
        private void GeneratePositionsArray()
        {
            _pointPositions = new Vector3[_pointsToWalkAlong.Length];

            for (int i = 0; i < _pointsToWalkAlong.Length; i++)
            {
                _pointPositions[i] = _pointsToWalkAlong[i].position;
            }
        }
    }
}
