/*
 * Contract for a setting that loads from and saves to an INI section and reports unsaved changes.
 */
namespace StrikeCore;

public interface IGameSetting
{
    bool IsChanged { get; }

    bool ReadIni(INIParser ini, string section);

    void WriteIni(INIParser ini, string section);
}
