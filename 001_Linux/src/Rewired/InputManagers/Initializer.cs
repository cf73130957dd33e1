namespace Rewired.InputManagers
{
    /// <summary>
    /// Hands the host the ways to create the plug-in's classes: the joystick input manager and the
    /// element identifier tool.
    /// </summary>
    internal static class Initializer
    {
        public static object GetPlatformInitializer()
        {
            return new PlatformInitializer(
                (configVars, hardwareMapProvider, nextRewiredIdProvider, isJoystickSource, fetchJoystickValues, registerNewArrivals, nameJoysticksBySlot) =>
                    new BridgedJoystickInputManager(configVars, hardwareMapProvider, nextRewiredIdProvider, isJoystickSource, fetchJoystickValues, registerNewArrivals, nameJoysticksBySlot),
                () => new LinuxJoystickElementIdentifier());
        }
    }
}
