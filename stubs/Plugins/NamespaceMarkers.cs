// Stand-ins for plug-in namespaces the scripts name only in using lines (BadWordFilter, BestHTTP, Prime31, SimpleJSON, Unity IAP).
namespace BadWordFilter { internal static class NamespaceMarker { } }
namespace BestHTTP { internal static class NamespaceMarker { } }
namespace Prime31 { internal static class NamespaceMarker { } }
namespace SimpleJSON { internal static class NamespaceMarker { } }
namespace UnityEngine.Purchasing.Security { internal static class NamespaceMarker { } }
