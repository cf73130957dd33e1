/*
 * Two string settings that load from and save to an INI section. StringArrayGameSetting stores one
 * key per element, the setting's name plus an index. On load it renumbers the surviving keys into
 * a gap-free run starting at 0 and deletes keys whose suffix isn't a number. StringGameSetting
 * holds a single value and caches a tag-stripped copy and a colour-resolved copy each time it is
 * set. It also records the last saved or loaded value so IsChanged can compare against it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace StrikeCore;

public class StringArrayGameSetting : ArrayGameSetting<string>
{
    public StringArrayGameSetting(SectionKey section, string name, string[] preset) : base(section, name, preset)
    {
    }

    public override bool ReadIni(INIParser parser, string section)
    {
        try
        {
            List<string> list = [];
            // The array's own keys are sorted by numeric suffix so values load in index order, and a
            // suffix that doesn't parse sorts as 0. ToArray takes a snapshot because the loop deletes
            // and writes keys in the same section.
            foreach (string key in parser.GetKeys(section).Where(s => s.StartsWith(name)).OrderBy(s => uint.TryParse(s.Substring(name.Length), out uint result) ? result : 0).ToArray())
            {
                // A key that shares the prefix but whose remainder doesn't parse as a uint, such
                // as a longer setting name, is deleted on the else branch.
                if (uint.TryParse(key.Substring(name.Length), out uint oldIndex))
                {
                    int index = list.Count;
                    list.Add(parser.ReadValue(section, key, ""));
                    // Example: keys Foo0, Foo2 and Foo5 load as indexes 0, 1 and 2. Foo2 is
                    // rewritten as Foo1, and Foo5 as Foo2, which is free by then because Foo2 was
                    // already deleted.
                    if (oldIndex != index)
                    {
                        // Reindex
                        parser.KeyDelete(section, key);
                        parser.WriteValue(section, Name + index, list[index]);
                    }
                }
                else
                {
                    // Remove invalid key
                    parser.KeyDelete(section, key);
                }
            }
            CurrentValue = list.ToArray();
            lastSavedValue = CurrentValue;
        }
        catch (KeyNotFoundException)
        {
            // CurrentValue keeps its previous value here; only an empty first entry is written.
            parser.WriteValue(section, Name + 0, "");
        }

        // Returns true on both paths, unlike StringGameSetting.ReadIni, which reports whether the
        // key existed.
        return true;
    }

    public override void WriteIni(INIParser parser, string section)
    {
        int b = 0;
        foreach (string value in CurrentValue)
        {
            parser.WriteValue(section, Name + b, value);
            ++b;
        }
        // Removes keys left over from a longer saved array. With a saved length of 4 and a current
        // length of 2, it writes Foo0 and Foo1, then deletes Foo2 and Foo3.
        if (lastSavedValue != null && currentValue.Length < lastSavedValue.Length)
        {
            for (; b < lastSavedValue.Length; ++b)
                parser.KeyDelete(section, Name + b);
        }
        lastSavedValue = currentValue;
    }
}

public class StringGameSetting : IGameSetting
{
    /// <summary>
    /// string.Equals here is ordinal and treats two nulls as equal.
    /// </summary>
    public bool IsChanged => !string.Equals(currentValue, lastSavedValue);

    private readonly string name, defaultValue;

    private string currentValue, lastSavedValue;

    // Mainly for optimisation purposes
    protected string currentValueNoTags = string.Empty;
    protected string currentValueDisplay = string.Empty;

    public StringGameSetting(SectionKey section, string name, string preset)
    {
        CurrentValue = preset;
        defaultValue = preset;
        this.name = name;
        // Passes itself to Settings.RegisterSetting once its fields are set.
        Settings.RegisterSetting(section, this);
    }

    public static implicit operator string(StringGameSetting setting) => setting.CurrentValue;

    public string CurrentValue
    {
        get => currentValue;
        // Both derived strings are rebuilt on every set, so reading CurrentValueNoTags and
        // CurrentValueDisplay costs nothing. The value must not be null, because StripTags calls
        // Contains on it.
        set
        {
            currentValue = value;
            currentValueNoTags = StringUtils.StripTags(value);
            currentValueDisplay = StringUtils.ReplaceColorNames(value);
        }
    }

    public string CurrentValueNoTags => currentValueNoTags;

    public string CurrentValueDisplay => currentValueDisplay;

    public void WriteBinary(BinaryWriter writer)
    {
        writer.Write(CurrentValue);
        lastSavedValue = CurrentValue;
    }

    public void ReadBinary(BinaryReader reader)
    {
        // Unlike ReadIni, this leaves lastSavedValue unchanged, so IsChanged compares the value
        // just read against the last saved one.
        CurrentValue = reader.ReadString();
    }

    public void WriteIni(INIParser parser, string section)
    {
        parser.WriteValue(section, name, CurrentValue);
        lastSavedValue = CurrentValue;
    }

    public bool ReadIni(INIParser parser, string section)
    {
        // The result reports whether the key was present. When it isn't, the preset default is
        // loaded and counts as saved.
        bool result = parser.IsKeyExists(section, name);
        CurrentValue = parser.ReadValue(section, name, defaultValue);
        lastSavedValue = CurrentValue;
        return result;
    }
}
