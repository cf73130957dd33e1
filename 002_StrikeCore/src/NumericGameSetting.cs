/*
 * Holds one setting's numeric value along with its default, its bounds and the value last written
 * to the config, while subclasses supply reading, writing and stepping. Every write through
 * CurrentValue or MaxValue re-clamps into minValue..maxValue. IsChanged compares against
 * lastSavedValue, which the int and float subclasses set in ReadIni and WriteIni.
 */
using System;
using Newtonsoft.Json;

namespace StrikeCore
{
    /// <summary>
    ///     Represents a user configurable setting.
    /// </summary>
    public abstract class NumericGameSetting<T> : IGameSetting where T:unmanaged, IComparable<T>, IEquatable<T>
    {
        /// <summary>
        /// Subclass constructors assign these fields directly, which skips clamping until they call
        /// ClampValue.
        /// </summary>
        protected T currentValue;
        protected T minValue;
        protected T maxValue;
        protected T defaultValue;
        protected T lastSavedValue;
        public abstract bool ReadIni(INIParser ini, string section);
        public abstract void WriteIni(INIParser ini, string section);
        public abstract void Increment();
        public abstract void Decrement();

        [JsonIgnore] public bool IsPresetValue => CurrentValue.Equals(defaultValue);

        /// <summary>
        /// Returns true when <see cref="CurrentValue"/> is different than what was last saved to the config in <see cref="Settings.Commit"/>.
        /// </summary>
        [JsonIgnore] public bool IsChanged => !lastSavedValue.Equals(currentValue);

        [JsonIgnore]
        public T CurrentValue
        {
            get => currentValue;
            set
            {
                currentValue = value;
                ClampValue();
            }
        }
        
        [JsonIgnore]
        public T MaxValue
        {
            get => maxValue;
            set
            {
                maxValue = value;
                ClampValue();
            }
        }

        [JsonIgnore] public T MinValue => minValue;

        [JsonIgnore] public T DefaultValue => defaultValue;

        /// <summary>
        /// Numerics.Clamp tests the minimum first, so if minValue exceeds maxValue the result is
        /// minValue; for example, min 5, max 3 and value 4 return 5.
        /// </summary>
        protected virtual void ClampValue()
        {
            currentValue = Numerics.Clamp(currentValue, minValue, maxValue);
        }

        public void Reset()
        {
            CurrentValue = defaultValue;
            ClampValue();
        }
    }
}
