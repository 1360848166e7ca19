/*
 * Serializable state enums for fish behaviour and for player activity.
 */
namespace SoapCustomVariable
{
    [System.Serializable]
    public enum FishState
    {
        idle = 0,
        patrol = 1,
        seek = 2,
        eat = 3,
        followTarget = 4,
        chase = 5,
        fight = 6,
        catched = 7,
    }

    /// <summary>
    /// Sent over FishNet as its Int32 value by methods sq and sv, so renumbering members changes
    /// what both sides decode.
    /// </summary>
    [System.Serializable]
    public enum State
    {
        idle = 0,
        move = 1,
        prepare = 2,
        casting = 3,
        fishing = 4,
        baitFlies = 5,
        fight = 6,
        fishView = 7,
        collectFish = 8,
        throwFish = 9,
        vehicle = 10,
        swiming = 11,
        flyModeDebug = 12,
        vehicleFishing = 13,
        preciseCastIdle = 14,
        preciseCastThrow = 15,
        run = 16,
    }
}
