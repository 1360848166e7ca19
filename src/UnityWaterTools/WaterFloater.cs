/*
 * Each physics step, projects the object's position onto a WaterSurface taken from the GameWater
 * singleton at Start, and records whether the object is below it. While under water, it applies a
 * constant upward force. InWater raises OnWaterEnter only on a change, with true on entering and
 * false on leaving.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering.HighDefinition;

namespace UnityWaterTools
{
    public class WaterFloater : MonoBehaviourExtended
    {
        public Rigidbody rbody;

        public float depthBefSub;
        public bool useDisplacement;
        public float displacementAmount = 1f;
        public int floaters;
        public float waterDrag;
        public float waterAngularDrag;

        /// <summary>
        /// The tolerance and iteration limit are shared by every projection this component makes.
        /// </summary>
        private WaterSearchParameters waterSearchParameters = new() { error = 0.01f, maxIterations = 8 };
        private WaterSearchResult     waterSearchResult;

        public WaterSurface water;

        public event System.Action<bool> OnWaterEnter;
        
        bool inWater;
        public bool InWater
        {
            get => inWater;
            private set
            {
                // The event fires before the field is updated, so a handler reading InWater still
                // sees the old value.
                if(value == inWater) return;
                
                OnWaterEnter?.Invoke(value);
                inWater = value;
            }
        }

        void Start()
        {
            SetToWaterSurface();
        }

        void SetToWaterSurface()
        {
            water = MonoBehaviourSingleton<GameWater>.Instance.WaterSurface;
        }
        
        void FixedUpdate()
        {
            if(water is null) return;
            
            // Start and target are both the current position, so the search begins where the
            // object is.
            waterSearchParameters.startPositionWS = transform.position;
            waterSearchParameters.targetPositionWS = transform.position;
            water.ProjectPointOnWaterSurface(waterSearchParameters, out waterSearchResult);

            // Strictly below: an object exactly at the surface height counts as out of the water.
            if (transform.position.y < waterSearchResult.projectedPositionWS.y)
            {
                InWater = true;
            }
            else
            {
                InWater = false;
            }

            if (useDisplacement && inWater)
            {
                // A fixed force is applied every physics step while submerged. It does not scale
                // with depth.
                rbody.AddForce(Vector3.up * displacementAmount, ForceMode.Force);
            }
        }
    }
}
