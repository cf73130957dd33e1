// Stand-ins for the game engine's key codes and for host namespaces the plug-in names only in
// using lines.
namespace UnityEngine
{
    public enum KeyCode { None, Plus, Minus, Equals, KeypadPlus, KeypadMinus }
}

namespace Rewired.Error { internal static class Namespace { } }

namespace Rewired.Utils.Libraries.TinyJson { internal static class Namespace { } }

namespace Rewired.ComponentControls.Effects { internal static class Namespace { } }

namespace Rewired.InternalExtensionMethods { internal static class Namespace { } }
