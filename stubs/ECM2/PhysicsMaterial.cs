// Stand-in for Easy Character Movement 2 (ECM2): its physics material asset.
namespace ECM2
{
    public class PhysicsMaterial : UnityEngine.ScriptableObject
    {
    }
}
