/// <summary>
/// Mutable holder with no behavior of its own: a revision number, feature flags such as rumble,
/// hat, touchpad, sensors and battery, per-type force feedback effect flags, and an effect count.
/// </summary>
internal class DeviceCapabilities {
    public int revision;
    public bool supportsRumble;
    public bool hasHat;
    public bool hasForceFeedback;
    public bool hasTouchpad;
    public bool hasGyro;
    public bool hasAccelerometer;
    public bool hasBattery;
    public bool isWireless;
    public bool hasLeds;
    public bool isVirtual;
    public bool hasMotion;
    public bool hasDpad;
    public bool hasSensors;
    public bool isCalibrated;
    public bool isEnabled;
    public bool HasSine, HasConstant, HasSquare, HasTriangle, HasSawUp, HasSawDown, HasRamp, HasSpring,
        HasFriction, HasDamper, HasInertia, HasCustom, HasGain, HasAutocenter, HasRumble;
    public int EffectCount;
}
