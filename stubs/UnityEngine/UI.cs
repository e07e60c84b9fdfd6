// Stand-in for the Unity engine: the UnityEngine.UI namespace, imported by the code but unused.
namespace UnityEngine.UI
{
    internal static class Placeholder { }
}
