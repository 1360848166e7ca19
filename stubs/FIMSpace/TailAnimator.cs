// Stand-in for FIMSpace Tail Animator: the tail-motion component, switched on and off by the game.
namespace FIMSpace.FTail
{
    public class TailAnimator2 : UnityEngine.MonoBehaviour
    {
    }
}
