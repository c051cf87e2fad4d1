// Stand-in for plugin namespaces that the app only names in `using` lines (not the original code): each needs one
// public type to exist. Namespace LoopScrollRect hides the class in app files; src/Namespaces.cs has the fix.
namespace BestHTTP.SocketIO { public static class NamespaceMarker { } }
namespace BestHTTP.SignalRCore.Messages { public static class NamespaceMarker { } }
namespace BestHTTP.SecureProtocol.Org.BouncyCastle.Asn1.X509 { public static class NamespaceMarker { } }
namespace Lean.Touch { public static class NamespaceMarker { } }
namespace GooglePlayGames.BasicApi { public static class NamespaceMarker { } }
namespace DarkTonic.MasterAudio { public static class NamespaceMarker { } }
namespace Ricimi { public static class NamespaceMarker { } }
namespace QuokkaIndieStudio.DrawingUITexture { public static class NamespaceMarker { } }
namespace QuokkaIndieStudio.DrawingUITexture.GPU { public static class NamespaceMarker { } }
namespace SimpleJSON { public static class NamespaceMarker { } }
namespace LoopScrollRect { public static class NamespaceMarker { } }
