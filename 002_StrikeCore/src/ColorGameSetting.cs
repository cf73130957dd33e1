/*
 * Holds a named color setting registered with Settings. It keeps default, current and last-saved
 * values, so IsChanged reports whether the current color differs from the one last written or read
 * from INI. The color travels as three raw bytes in a binary stream, or as a hex string in an INI
 * section. The default is also kept as a hex string to serve as the INI fallback.
 */
using StrikeCore;
using System;
using System.IO;

namespace StrikeCore
{
    public class ColorGameSetting : IGameSetting
    {
        private string name;
        private HexColor defaultValue;
        private HexColor currentValue;
        private HexColor lastSavedValue;
        private string defaultAsString;
        
        
        public bool IsChanged
        {
            get { return !CurrentValue.Equals(lastSavedValue); }
        }


        public ColorGameSetting(SectionKey section, string name, HexColor preset)
        {
            currentValue = preset;
            defaultValue = preset;
            defaultAsString = HexColor.ToHexString(defaultValue, true);
            this.name = name;
            Settings.RegisterSetting(section, this);
        }


        public string Name
        {
            get { return name; }
        }

        public HexColor DefaultValue
        {
            get { return defaultValue; }
        }

        public HexColor CurrentValue
        {
            get { return currentValue; }
            set
            {
                currentValue = value;
            }
        }

        public void WriteBinary(BinaryWriter writer)
        {
            writer.Write(CurrentValue.Red);
            writer.Write(CurrentValue.Green);
            writer.Write(CurrentValue.Blue);
            // Writing marks the value as saved, while ReadBinary leaves lastSavedValue as it was.
            lastSavedValue = CurrentValue;
        }

        public void ReadBinary(BinaryReader reader)
        {
            byte value1 = reader.ReadByte();
            byte value2 = reader.ReadByte();
            byte value3 = reader.ReadByte();
            CurrentValue = new HexColor(value1, value2, value3);
        }


        public void WriteIni(INIParser parser, string section)
        {
            parser.WriteValue(section, name, HexColor.ToHexString(CurrentValue, true));
            lastSavedValue = CurrentValue;
        }

        /// <summary>
        /// A missing key yields the default string, and text that FromHexString rejects falls back
        /// to the default color. Either way the result counts as saved, and the return value only
        /// reports whether the key existed.
        /// </summary>
        public bool ReadIni(INIParser parser, string section)
        {
            var isFound = parser.IsKeyExists(section, name);
            string text = parser.ReadValue(section, name, defaultAsString);
            try
            {
                CurrentValue = HexColor.FromHexString(text);
            }
            catch(Exception)
            {
                CurrentValue = defaultValue;
            }
            lastSavedValue = CurrentValue;
            return isFound;
        }
    }
}
