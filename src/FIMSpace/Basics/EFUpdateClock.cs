/*
 * Lists Unity's three update callbacks as choices for when work runs.
 */
namespace FIMSpace.Basics
{
    public enum EFUpdateClock
    {
        Update = 0,
        LateUpdate = 1,
        FixedUpdate = 2,
    }
}
