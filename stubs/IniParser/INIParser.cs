// Stand-in for the INIParser class the game takes from outside code that no registry serves.
// Holds only the members StrikeCore calls; parsing and writing are handed on to the
// ini-parser-netstandard package.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using IniParser.Model;
using IniParser.Parser;

public class INIParser
{
    private IniData data = new IniData();
    private string filePath;

    /// <summary>Reads the file if it is there; Close writes it back, creating it.</summary>
    public void Open(string path)
    {
        filePath = path;
        data = File.Exists(path) ? new IniDataParser().Parse(File.ReadAllText(path)) : new IniData();
    }

    /// <summary>Reads the text; Close writes nothing.</summary>
    public void OpenFromString(string text)
    {
        filePath = null;
        data = new IniDataParser().Parse(text);
    }

    public void Close()
    {
        if (filePath != null)
            File.WriteAllText(filePath, data.ToString(), Encoding.UTF8);
        filePath = null;
    }

    public bool IsKeyExists(string section, string key) =>
        data.Sections.ContainsSection(section) && data[section].ContainsKey(key);

    public string ReadValue(string section, string key, string defaultValue) =>
        IsKeyExists(section, key) ? data[section][key] : defaultValue;

    public int ReadValue(string section, string key, int defaultValue) =>
        int.TryParse(ReadValue(section, key, null), NumberStyles.Integer, CultureInfo.InvariantCulture, out int value) ? value : defaultValue;

    public double ReadValue(string section, string key, double defaultValue) =>
        double.TryParse(ReadValue(section, key, null), NumberStyles.Float, CultureInfo.InvariantCulture, out double value) ? value : defaultValue;

    public void WriteValue(string section, string key, string value)
    {
        if (!data.Sections.ContainsSection(section))
            data.Sections.AddSection(section);
        if (!data[section].ContainsKey(key))
            data[section].AddKey(key);
        data[section][key] = value;
    }

    public void WriteValue(string section, string key, int value) =>
        WriteValue(section, key, value.ToString(CultureInfo.InvariantCulture));

    public void WriteValue(string section, string key, double value) =>
        WriteValue(section, key, value.ToString("R", CultureInfo.InvariantCulture));

    public void KeyDelete(string section, string key)
    {
        if (data.Sections.ContainsSection(section))
            data[section].RemoveKey(key);
    }

    public void SectionDelete(string section) => data.Sections.RemoveSection(section);

    public string[] GetSections() => data.Sections.Select(s => s.SectionName).ToArray();

    /// <summary>Throws KeyNotFoundException for a section that is not there.</summary>
    public string[] GetKeys(string section)
    {
        if (!data.Sections.ContainsSection(section))
            throw new KeyNotFoundException(section);
        return data[section].Select(k => k.KeyName).ToArray();
    }
}
