// Stand-in for the game's API: namespaces that add-on files import without calling anything in them.
// C# needs a type in a namespace for a using directive to name it, so each holds one empty marker.
namespace MegaCrit.Sts2.Core.Nodes { public static class NodesNamespace { } }
namespace MegaCrit.Sts2.Core.Nodes.GodotExtensions { public static class GodotExtensionsNamespace { } }
