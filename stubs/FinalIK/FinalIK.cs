// Stand-in for Final IK (RootMotion.FinalIK): IK components and solvers hold their targets and weights; nothing is solved.
using System;
using UnityEngine;

namespace RootMotion
{
    /// <summary>Base of the IK components; the pose is left as the animation set it.</summary>
    public class SolverManager : MonoBehaviour
    {
        /// <summary>
        /// Empty in this stub, so calling it moves no bones; in Final IK it updates the solver
        /// once, for a component that is not updating itself.
        /// </summary>
        public void UpdateSolverExternal()
        {
        }
    }
}

namespace RootMotion.FinalIK
{
    [Serializable]
    public class IKSolver
    {
        public float IKPositionWeight = 1f;

        /// <summary>
        /// Empty in this stub: no pose is solved, unlike Final IK, where this solves the IK for the
        /// frame.
        /// </summary>
        public void Update()
        {
        }
    }

    [Serializable]
    public class IKSolverAim : IKSolver
    {
    }

    [Serializable]
    public class IKSolverLimb : IKSolver
    {
        public Transform target;
    }

    [Serializable]
    public class IKSolverVR : IKSolver
    {
        [Serializable]
        public class Arm
        {
            public Transform target;
        }
    }

    [Serializable]
    public class IKSolverArm : IKSolver
    {
        public float IKRotationWeight = 1f;
        public IKSolverVR.Arm arm = new IKSolverVR.Arm();
    }

    [Serializable]
    public class IKEffector
    {
        public Transform target;
        public float positionWeight;
    }

    [Serializable]
    public class IKMappingLimb
    {
        public float weight = 1f;
    }

    [Serializable]
    public class IKSolverFullBodyBiped : IKSolver
    {
        public IKEffector leftHandEffector = new IKEffector();
        public IKEffector rightHandEffector = new IKEffector();
        public IKEffector leftShoulderEffector = new IKEffector();
        public IKMappingLimb leftArmMapping = new IKMappingLimb();
        public IKMappingLimb rightArmMapping = new IKMappingLimb();
    }

    [Serializable]
    public class BipedIKSolvers
    {
        public IKSolverLimb leftHand = new IKSolverLimb();
    }

    public class LookAtIK : SolverManager
    {
    }

    public class AimIK : SolverManager
    {
        public IKSolverAim solver = new IKSolverAim();
    }

    public class ArmIK : SolverManager
    {
        public IKSolverArm solver = new IKSolverArm();
    }

    public class FullBodyBipedIK : SolverManager
    {
        public IKSolverFullBodyBiped solver = new IKSolverFullBodyBiped();
    }

    public class BipedIK : SolverManager
    {
        public BipedIKSolvers solvers = new BipedIKSolvers();
    }
}
