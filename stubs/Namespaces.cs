// Stand-ins for outside namespaces that game files import but use nothing from; each needs one type to exist.
namespace Cysharp.Threading.Tasks { internal static class Placeholder { } }
namespace Ditto { internal static class Placeholder { } }
namespace FischlWorks_FogWar { internal static class Placeholder { } }
namespace MoreMountains.TopDownEngine { internal static class Placeholder { } }
namespace Sirenix.Utilities { internal static class Placeholder { } }
namespace TriInspector { internal static class Placeholder { } }
namespace QFSW.QC.Actions { internal static class Placeholder { } }
namespace UnityEngine.UIElements { internal static class Placeholder { } }
namespace UnityEngine.XR { internal static class Placeholder { } }
namespace UnityEngine.Assertions { internal static class Placeholder { } }
namespace UnityEngine.InputSystem { internal static class Placeholder { } }
