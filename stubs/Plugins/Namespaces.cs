// Stand-ins for the SDKs that the game names only in a `using` line and never calls (DOTween,
// Spine, I2 Localization, Zenject, Emerald AI, World Political Map, Graphy, UnityTimer, ...):
// empty namespaces. C# needs a type in a namespace for `using` to find it, hence one placeholder
// class each.
namespace DG.Tweening { internal static class NamespaceMarker { } }
namespace DG.Tweening.Core { internal static class NamespaceMarker { } }
namespace DG.Tweening.Plugins.Options { internal static class NamespaceMarker { } }
namespace Spine.Unity { internal static class NamespaceMarker { } }
namespace I2.Loc { internal static class NamespaceMarker { } }
namespace Zenject { internal static class NamespaceMarker { } }
namespace Raven.Execute { internal static class NamespaceMarker { } }
namespace EmeraldAI { internal static class NamespaceMarker { } }
namespace EmeraldAI.Utility { internal static class NamespaceMarker { } }
namespace WPM { internal static class NamespaceMarker { } }
namespace Tayx.Graphy { internal static class NamespaceMarker { } }
namespace UnityTimer { internal static class NamespaceMarker { } }
namespace Callalix { internal static class NamespaceMarker { } }
namespace Purchasing.Common { internal static class NamespaceMarker { } }
namespace SWIM { internal static class NamespaceMarker { } }
namespace BaseBuilding { internal static class NamespaceMarker { } }
namespace Util { internal static class NamespaceMarker { } }
