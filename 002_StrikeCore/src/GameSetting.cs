using JetBrains.Annotations;
using Newtonsoft.Json;

namespace StrikeCore
{
    /// <summary>
    ///     Configurable setting that acts mostly as an integer but has helper methods to return other types in a more
    ///     friendly manner.
    /// </summary>
    public class GameSetting : IntGameSetting
    {
        private readonly string name;
        private readonly int incrementAmount;

        /// <summary>
        ///     Create a new Integer config option that can hold values between min and max.
        /// </summary>
        /// <param name="section">Section of the config file to read this from.</param>
        /// <param name="name">Name of the setting for the config file.</param>
        /// <param name="preset">Value is set to if no other value is in the config file.</param>
        /// <param name="min">Lowest value allowed, inclusive.</param>
        /// <param name="max">Highest value allowed, inclusive</param>
        /// <param name="increment">Amount of increment/decrement</param>
        public GameSetting(SectionKey section, string name, int preset, int min, int max, int increment = 1) :
            base(section, name, preset, min, max, increment)
        {

        }

        /// <summary>
        ///     Create a new Integer setting that can hold value 0 or 1.
        /// </summary>
        /// <param name="section">Section of the config file to read this from.</param>
        /// <param name="name">Name of the setting for the config file.</param>
        /// <param name="preset">What this setting should be when not specified in the config.</param>
        public GameSetting(SectionKey section, string name, bool preset) : base(section, name, preset ? 1 : 0, 0, 1, 1)
        {
        }

        [PublicAPI]
        public static implicit operator bool(GameSetting gameSetting)
        {
            // Any nonzero value is true here, while GetBoolValue needs exactly 1. For a 0..2
            // setting, value 2 is true here and false there.
            return gameSetting.CurrentValue != 0;
        }

        [JsonIgnore] public bool GetBoolValue => CurrentValue == 1;

        /// <summary>
        /// Reads the value as a percentage, e.g. 75 gives 0.75.
        /// </summary>
        [JsonIgnore] public float GetFloatPercent => CurrentValue / 100f;

        /// <summary>
        /// Volume curve: the percentage raised to the power 1.53. So 50 gives about 0.346 and 100
        /// gives 1.
        /// </summary>
        [JsonIgnore] public float GetFloatVolume => (float)System.Math.Pow(CurrentValue / 100.0, 1.53);

        /// <summary>
        /// The cast truncates, so 50 gives 34, not 35.
        /// </summary>
        [JsonIgnore] public int GetCurrentVolume => (int) (GetFloatVolume * 100);

        /// <summary>
        /// Converts milliseconds to seconds, e.g. 250 gives 0.25.
        /// </summary>
        [JsonIgnore] public float GetFloatSecond => CurrentValue / 1000f;
        
        /// <summary>
        /// The cast goes through byte, so only the low 8 bits choose the ControllerType. 256 maps
        /// the same as 0.
        /// </summary>
        [JsonIgnore] public ControllerType GetControllerType => (ControllerType)(byte)currentValue;
        
        [JsonIgnore] public string GetPercentString => CurrentValue+"%";

        [JsonIgnore] public string GetIntString => CurrentValue.ToString();

        [JsonIgnore] public string GetIntMSString => CurrentValue + "ms";

    }
}
