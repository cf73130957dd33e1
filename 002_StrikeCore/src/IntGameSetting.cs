using JetBrains.Annotations;

namespace StrikeCore
{
    /// <summary>
    /// Represents a user configurable setting, this class should not be instantiated directly.
    /// </summary>
    public class IntGameSetting : NumericGameSetting<int>
    {
        private readonly string name;

        /// <summary>
        /// How much the setting is incremented or decremented by.
        /// </summary>
        public int IncrementAmount { get; }

        /// <summary>
        /// Creates a new IntGameSetting with given constraints
        /// </summary>
        /// <param name="section">The section in the config file this should be persisted to.</param>
        /// <param name="name">The name this setting should have in the config file.</param>
        /// <param name="preset">Default value for this setting</param>
        /// <param name="min">Lowest value this setting can be, inclusive.</param>
        /// <param name="max">Highest value this setting can be, inclusive.</param>
        public IntGameSetting(SectionKey section, string name, int preset, int min, int max, int increment = 1)
        {
            this.name = name;
            // Clamped against max as passed, before a negative max is raised to 0 below.
            defaultValue = Numerics.Clamp(preset, min, max);
            currentValue = defaultValue;
            minValue = min;
            // A negative max becomes 0. For example, min -10 and max -5 give the range -10..0.
            maxValue = max < 0 ? 0 : max;
            IncrementAmount = increment;
            // Settings keeps this under section for Load and Commit. Registration is not
            // deduplicated.
            Settings.RegisterSetting(section, this);
            ClampValue();
        }

        [PublicAPI]
        public static implicit operator int(IntGameSetting setting)
        {
            return setting.CurrentValue;
        }

        [PublicAPI]
        public override void Increment()
        {
            // The setter clamps, so stepping past max or min stops at the limit and does not cycle
            // round.
            CurrentValue += IncrementAmount;
            ClampValue();
        }

        [PublicAPI]
        public override void Decrement()
        {
            CurrentValue -= IncrementAmount;
            ClampValue();
        }

        public override bool ReadIni(INIParser ini, string section)
        {
            var isInConfig = ini.IsKeyExists(section, name);
            // A missing key yields defaultValue, and the setter clamps what the file held.
            CurrentValue = ini.ReadValue(section, name, defaultValue);
            // Taken after clamping, so an out-of-range file value is not seen as changed and
            // Commit will not rewrite it.
            lastSavedValue = currentValue;
            // false makes Load write the default into the file.
            return isInConfig;
        }

        public override void WriteIni(INIParser ini, string section)
        {
            ini.WriteValue(section, name, currentValue);
            lastSavedValue = currentValue;
        }
    }
}
