/*
 * Gives a static entry point that returns Rewired's platform initializer, typed as object, and
 * hidden from editor browsing.
 */
namespace Rewired.Utils.Platforms.Linux
{
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    [System.ComponentModel.Browsable(false)]
    public static class Main
    {
        public static object GetPlatformInitializer()
        {
            return Rewired.InputManagers.Initializer.GetPlatformInitializer();
        }
    }
}
