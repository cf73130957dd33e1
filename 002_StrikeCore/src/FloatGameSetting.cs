using JetBrains.Annotations;

namespace StrikeCore
{
    /// <summary>
    ///     Represents a user configurable setting, this class should not be instantiated directly.
    /// </summary>
    public class FloatGameSetting : NumericGameSetting<float>
    {
        private readonly string name;
        private float incrementAmount;

        /// <summary>
        ///     Creates a new FloatGameSetting with given constraints
        /// </summary>
        /// <param name="section">The section in the config file this should be persisted to.</param>
        /// <param name="name">The name this setting should have in the config file.</param>
        /// <param name="defaultValue">Default value for this setting</param>
        /// <param name="minValue">Lowest value this setting can be, inclusive.</param>
        /// <param name="maxValue">Highest value this setting can be, inclusive.</param>
        /// <param name="incrementAmount">Amount added or subtracted per increment/decrement.</param>
        public FloatGameSetting(SectionKey section, string name, float defaultValue, float minValue, float maxValue, float incrementAmount = 0.1f)
        {
            this.name = name;
            // The default is clamped against max as passed, before a negative max is raised to 0
            // below.
            this.defaultValue = Numerics.Clamp(defaultValue, minValue, maxValue);
            currentValue = this.defaultValue;
            this.minValue = minValue;
            // A negative max is stored as 0, so the range reaches zero. For example, min -1 and
            // max -0.5 become -1..0.
            this.maxValue = maxValue < 0 ? 0 : maxValue;
            this.incrementAmount = incrementAmount;
            // Registering puts this where Load and Commit reach it. Constructing it twice
            // registers it twice.
            Settings.RegisterSetting(section, this);

            ClampValue();
        }

        [PublicAPI]
        public static implicit operator float(FloatGameSetting setting)
        {
            return setting.CurrentValue;
        }

        [PublicAPI]
        public override void Increment()
        {
            // The setter clamps, so steps stop at the limit. Repeated 0.1 steps build up float
            // rounding, so a value can land near a tenth rather than on it.
            CurrentValue += incrementAmount;
            ClampValue();
        }

        [PublicAPI]
        public override void Decrement()
        {
            CurrentValue -= incrementAmount;
            ClampValue();
        }

        public override bool ReadIni(INIParser ini, string section)
        {
            var isInConfig = ini.IsKeyExists(section, name);
            // The ini stores a double, which is narrowed to float here. A missing key yields
            // defaultValue, and the setter clamps whatever was read.
            CurrentValue = (float)ini.ReadValue(section, name, (double)defaultValue);
            // Taken after clamping, so IsChanged is false right after a load even if the file held
            // an out-of-range value.
            lastSavedValue = CurrentValue;
            // false makes Load write the default back into the file.
            return isInConfig;
        }

        public override void WriteIni(INIParser ini, string section)
        {
            ini.WriteValue(section, name, (double)currentValue);
            lastSavedValue = CurrentValue;
        }
    }
}
