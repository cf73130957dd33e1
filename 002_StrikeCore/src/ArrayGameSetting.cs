/*
 * An abstract base for a named setting that holds an array of values. The constructor registers it
 * with Settings under the given section, and subclasses supply the INI reading and writing. The
 * preset is kept as the default, while a clone of it becomes the editable current value. AddValue
 * grows that current array by appending only values it does not already contain.
 */
using System;
using System.Collections.Generic;

namespace StrikeCore
{
    public abstract class ArrayGameSetting<T> : IGameSetting
    {
        protected string name;
        protected T[] defaultValue;
        protected T[] currentValue;
        protected T[] lastSavedValue;

        public bool IsChanged
        {
            get { return !currentValue.Equals(lastSavedValue); }
        }


        public ArrayGameSetting(SectionKey section, string name, T[] preset)
        {
            // Cloning means that writes to elements of the current array, for example through
            // CurrentValue, do not reach the default array.
            currentValue = (T[])preset.Clone();
            defaultValue = preset;
            this.name = name;
            Settings.RegisterSetting(section, this);
        }


        public string Name
        {
            get { return name; }
        }

        public int Count
        {
            get { return currentValue.Length; }
        }

        public T[] CurrentValue
        {
            get { return currentValue; }
            set
            {
                currentValue = value;
            }
        }

        /// <summary>
        /// Duplicates are found with Equals, and a match returns without any change.
        /// </summary>
        public void AddValue(T newValue)
        {
            foreach(var value in currentValue)
            {
                if(value.Equals(newValue))
                {
                    return;
                }
            }

            // Example: a current array [a, b] plus c gives [a, b, c]. The new value goes into the
            // last slot first, then CopyTo fills indexes 0 and 1 with the old items.
            T[] newCurrentValue = new T[Count + 1];
            newCurrentValue[newCurrentValue.Length - 1] = newValue;
            currentValue.CopyTo(newCurrentValue, 0);
            currentValue = newCurrentValue;

        }

        public abstract void WriteIni(INIParser parser, string section);
        public abstract bool ReadIni(INIParser parser, string section);
    }
}
