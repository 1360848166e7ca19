/*
 * Shared enums for RootMotion and FinalIK: an axis choice, a disable-or-hide mode, and ids for
 * biped limb chains and effectors.
 */
namespace RootMotion
{
    [System.Serializable]
    public enum Axis
    {
        X = 0,
        Y = 1,
        Z = 2,
    }

    public enum ShowIfMode
    {
        Disabled = 0,
        Hidden = 1,
    }
}

namespace RootMotion.FinalIK
{
    [System.Serializable]
    public enum FullBodyBipedChain
    {
        LeftArm = 0,
        RightArm = 1,
        LeftLeg = 2,
        RightLeg = 3,
    }

    [System.Serializable]
    public enum FullBodyBipedEffector
    {
        /// <summary>
        /// Body is 0, followed by shoulders, thighs, hands and feet as left-right pairs.
        /// </summary>
        Body = 0,
        LeftShoulder = 1,
        RightShoulder = 2,
        LeftThigh = 3,
        RightThigh = 4,
        LeftHand = 5,
        RightHand = 6,
        LeftFoot = 7,
        RightFoot = 8,
    }
}
