// Stand-in for the studio's shared library: the Galnefen.Shared.UI namespace (imported; nothing from it is used here).
namespace Galnefen.Shared.UI
{
    internal static class SharedUINamespace
    {
    }
}
