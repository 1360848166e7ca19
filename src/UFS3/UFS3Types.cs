/*
 * Hook shapes and line materials; UFS3.LineType is separate from the global LineType.
 */
namespace UFS3
{
    public enum HookType
    {
        aberdeen = 0,
        bait_holder = 1,
        weedless = 2,
        treble = 3,
        circle = 4,
        uptide = 5,
        crab = 6,
    }

    public enum LineType
    {
        monofilament = 0,
        fluorocarbon = 1,
        braided = 2,
        copolymer = 3,
    }
}
