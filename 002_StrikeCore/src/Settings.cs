using System;
using System.IO;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;

namespace StrikeCore
{
    /// <summary>
    /// Handles game configuration through ini files and provides specific methods to read and store values as needed.
    /// </summary>
    public static class Settings
    {
        /// <summary>
        /// Settings are grouped by file and section. Bags keep no order and allow duplicates, so
        /// the write order within a section is not fixed.
        /// </summary>
        private static ConcurrentDictionary<SectionKey, ConcurrentBag<IGameSetting>> gameSettings =
            new ConcurrentDictionary<SectionKey, ConcurrentBag<IGameSetting>>();

        /// <summary>
        /// Maps a file name to its disk path, or to the "%internal%" marker for configs held in
        /// memory.
        /// </summary>
        private static ConcurrentDictionary<string, string> fileNameToFilePath = new ConcurrentDictionary<string, string>();

        /// <summary>
        /// naming the internal config files as they are, sure, unless there is a name collision with any file on disk
        /// </summary>
        private static ConcurrentDictionary<string, string> fileNameToInternalData = new ConcurrentDictionary<string, string>();

        /// <summary>
        /// This section has an empty file name, which Commit skips, so settings registered here are
        /// never written.
        /// </summary>
        public static SectionKey NoSection = new SectionKey("", "tmp");
        private static bool isInit = false;
        private static string gameVersion;
        public static string GameVersion
        {
            set => gameVersion = value;
        }

        /// <summary>
        /// Register a config so createConfig can make it if not found.
        /// </summary>
        /// <param name="fileName">A string to register a path to</param>
        /// <param name="filePath">The path on the user system that the ini file should be saved to.</param>
        public static string RegisterConfigFileName(string fileName, string filePath)
        {
            // Re-registering replaces the path. Dropping any internal data makes OpenIni read the
            // disk file from now on.
            fileNameToFilePath[fileName] = filePath;

            //remove the file if previously internal, in case of a config on disk get made to override it in the future
            if (fileNameToInternalData.ContainsKey(fileName))
            {
                fileNameToInternalData.Remove(fileName, out _);
            }

            return fileName;
        }

        public static string RegisterInternalConfigFileName(string fileName, string configFileData)
        {
            //fake out file path so the rest of the code works
            fileNameToFilePath[fileName] = "%internal%";
            fileNameToInternalData[fileName] = configFileData;

            return fileName;
        }

        public static void RegisterSetting(SectionKey section, IGameSetting setting)
        {
            // No duplicate check: a setting registered twice is read and written twice.
            gameSettings.GetOrAdd(section, _ => new ConcurrentBag<IGameSetting>()).Add(setting);
        }

        /// <summary>
        /// Safely open ini file from disk or from internal register.
        /// </summary>
        private static INIParser OpenIni(string fileName)
        {
            // Returns null for unregistered names, so callers must check for it.
            if (!fileNameToFilePath.ContainsKey(fileName))
            {
                return null;
            }

            INIParser ini = new INIParser();
            string filePath = fileNameToFilePath[fileName];

            if (filePath == "%internal%")
            {
                ini.OpenFromString(fileNameToInternalData[fileName]);
            }
            else
            {
                ini.Open(filePath);
            }

            return ini;
        }

        public static IEnumerable<string> QueryConfigSections(string fileName)
        {
            // This is an iterator: nothing opens until enumeration starts. Close runs only once
            // the last section has been yielded.
            INIParser ini = OpenIni(fileName);

            if (ini == null)
            {
                yield break;
            }

            foreach (string section in ini.GetSections())
            {
                yield return section;
            }

            ini.Close();
        }

        public static void InitSettings()
        {
            // Runs once per process, and later calls return at once.
            if (isInit)
                return;

            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                // Prefix match on the full name, so any assembly whose name starts with a listed
                // prefix is skipped.
                if (!assembly.FullName.StartsWith("Unity") &&
                    !assembly.FullName.StartsWith("System") &&
                    !assembly.FullName.StartsWith("Rewired") &&
                    !assembly.FullName.StartsWith("Beebyte") &&
                    !assembly.FullName.StartsWith("Mono")) //Don't waste time checking base libraries.
                {
                    // If a type in an assembly cannot load, GetTypes throws. isInit then stays
                    // false and the next call scans again.
                    foreach (Type assemblyType in assembly.GetTypes())
                    {
                        // A static class is abstract and sealed in metadata, so it passes this
                        // check. An init method on a non-sealed class is never called.
                        if (!assemblyType.IsSealed || !assemblyType.IsClass) //only sealed classes, static ones included, are eligible
                            continue;

                        foreach (MethodInfo method in assemblyType.GetRuntimeMethods())
                        {
                            // GetRuntimeMethods includes non-public methods. They are invoked with
                            // no arguments, so one with parameters throws. The order across types
                            // is not fixed.
                            if (!method.IsStatic || method.GetCustomAttribute<SettingsInitAttribute>() == null) continue;

                            method.Invoke(null, null);
                            
                        }
                    }
                }
            }

            isInit = true;
        }

        public static SectionKey RegisterSection(string fileName, string section)
        {
            // A fresh key is looked up, so SectionKey must compare by file and section name for an
            // existing bag to be found.
            SectionKey sectionObj = new SectionKey(fileName, section);
            gameSettings.GetOrAdd(sectionObj, _ => new ConcurrentBag<IGameSetting>());

            return sectionObj;
        }

        /// <summary>
        /// target ini is open, write all known variables that match a section
        /// </summary>
        private static void SaveSection(INIParser ini, SectionKey section)
        {
            // Throws if section was never registered.
            foreach (var setting in gameSettings[section])
            {
                setting.WriteIni(ini, section.SectionName);
            }
        }

        public static string DeleteFile(string filename)
        {
            // Throws KeyNotFoundException for an unregistered name. The registration and in-memory
            // settings stay; only the disk file goes.
            string filePath = fileNameToFilePath[filename];
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }

            return filePath;
        }

        public static void DeleteSection(SectionKey sectionName)
        {
            // Dropped from memory first, so the section stops loading and committing even if the
            // file cannot be opened.
            gameSettings.TryRemove(sectionName, out _);

            var ini = OpenIni(sectionName.FileName);
            if (ini == null)
                return;
            ini.SectionDelete(sectionName.SectionName);
            ini.Close();
        }

        public static void DeleteFullFileCache(string filename)
        {
            // Keys is a snapshot, so removing entries during the loop is allowed. The path mapping
            // goes only if at least one section of this file was registered. Afterwards, Load on
            // this name throws and OpenIni returns null.
            foreach (var setting in gameSettings.Keys)
            {
                if (setting.FileName == filename)
                {
                    gameSettings.TryRemove(setting, out _);

                    fileNameToFilePath.TryRemove(filename, out _);

                    fileNameToInternalData.TryRemove(filename, out _);
                }
            }
        }
        public static void RenameSection(SectionKey oldSection, SectionKey newSection)
        {
            //we just remove and re-add it, as it's the same section file open manually. Settings
            //already registered under the new name stay, and the old section's join them.
            gameSettings.TryRemove(oldSection, out var bag);
            var target = gameSettings.GetOrAdd(newSection, _ => new ConcurrentBag<IGameSetting>());
            if (bag != null)
                foreach (var setting in bag) target.Add(setting);
            
            // Only the new section's file is opened, so both keys must name the same file for the
            // old section to be deleted from disk.
            var ini = OpenIni(newSection.FileName);
            if (ini == null)
                return;
            ini.SectionDelete(oldSection.SectionName);
            // Rewrites every setting under the new name and updates their saved values.
            SaveSection(ini, newSection);
            ini.Close();
        }

        /// <summary>
        /// Create a stable list of keys
        /// so that unit test to perform ok later.
        /// sorted the config files and then the sections.
        /// </summary>
        private static List<SectionKey> SortedSectionKeys()
        {
            var dictionaryKeys = new List<SectionKey>(gameSettings.Keys);

            if (dictionaryKeys.Count <= 1)
            {
                return dictionaryKeys;
            }

            dictionaryKeys.Sort((x, y) =>
            {
                // Sorts by file name, then by section name, using culture-sensitive string
                // comparison.
                int byFile = x.FileName.CompareTo(y.FileName); //alphabetic
                return byFile != 0 ? byFile : x.SectionName.CompareTo(y.SectionName); //alphabetic
            });

            return dictionaryKeys;
        }

        /// <summary>
        /// Reads a given config file into memory,
        /// don't use this unless you know what you are doing,
        /// tests for settings should be against default values,
        /// wanted or not this could actually change user configuration. 
        /// </summary>
        public static void Load(string fileName)
        {
            // The name must be registered or the lookup throws. With no file on disk nothing is
            // read, and Commit(true) writes every setting of every registered file, not only this
            // one.
            if (fileNameToFilePath[fileName] != "%internal%" && !File.Exists(fileNameToFilePath[fileName]))
            {
                Logging.Log.LogFormatInfo("Writing default config {0}", fileNameToFilePath[fileName],
                    "Load", "E:\\development\\2guitargame\\Assets\\Scripts\\StrikeCore\\Settings.cs", 329);
                Commit(true);
                return;
            }

            var sortedSectionKeys = SortedSectionKeys();
            var ini = OpenIni(fileName);
            if (ini == null)
                return;

            foreach (var section in sortedSectionKeys)
            {
                if (section.FileName != fileName)
                {
                    continue;
                }

                foreach (var setting in gameSettings[section])
                {
                    // A key missing from the file gets its default written, so the file gains
                    // every registered key.
                    if (!setting.ReadIni(ini, (section.SectionName)))
                    {
                        setting.WriteIni(ini, section.SectionName);
                    }
                }
            }

            // Close flushes the changes. If it fails, the values already read stay in memory and
            // only the write-back is lost.
            try
            {
                ini.Close();
            }
            catch (Exception)
            {
                Logging.Log.LogError("Error flushing ini file to disk skipping write back.",
                    "Load", "E:\\development\\2guitargame\\Assets\\Scripts\\StrikeCore\\Settings.cs", 362);
            }
        }

        /// <summary>
        /// Commits all changes to allocated config files.
        /// </summary>
        /// <param name="forceAll">When true, it just writes all the things and resets the last saved value for all <see cref="IGameSetting"/>.</param>
        public static void Commit(bool forceAll = false)
        {
            // One ini is open at a time and is swapped when the file changes. Sections come in
            // dictionary order, so a file whose sections are not adjacent is opened again, relying
            // on the earlier Close having written it.
            INIParser ini = null;
            string target = "";
            var sortedSectionKeys = SortedSectionKeys();
            foreach (KeyValuePair<SectionKey, ConcurrentBag<IGameSetting>> section in gameSettings)
            {
                var sectionKey = section.Key;
                if (sectionKey.FileName == "")
                {
                    continue;
                }

                foreach (var setting in section.Value)
                {
                    // Unchanged settings are skipped, so a file with no changes is never opened.
                    if (!setting.IsChanged && !forceAll)
                    {
                        continue;
                    }

                    string lookup = sectionKey.FileName;

                    // Unregistered files are skipped without a message.
                    if (!fileNameToFilePath.ContainsKey(lookup))
                    {
                        continue;
                    }

                    if (target != lookup)
                    {
                        if (ini != null)
                        {
                            try
                            {
                                ini.Close();
                            }
                            catch (Exception)
                            {
                                Logging.Log.LogError("Error flushing ini file to disk skipping write back.",
                                   "Commit", "E:\\development\\2guitargame\\Assets\\Scripts\\StrikeCore\\Settings.cs", 405);
                            }
                            
                            // Cleared so a file whose Close failed is not used again.
                            ini = null;
                        }

                        target = lookup;
                        ini = OpenIni(target);
                    }
                    // ini is non-null here: OpenIni only returns null for unregistered names, and
                    // those were skipped above.
                    setting.WriteIni(ini, sectionKey.SectionName);
                }
            }

            // Null means nothing changed, so nothing was opened and there is nothing to flush.
            if (ini == null)
            {
                return;
            }
            try
            {
                ini.Close();
            }
            catch (Exception)
            {
                Logging.Log.LogError("Error flushing ini file to disk skipping write back.",
                   "Commit", "E:\\development\\2guitargame\\Assets\\Scripts\\StrikeCore\\Settings.cs", 428);
            }

            ini = null;
        }
    }

    /// <summary>
    /// Marks static methods that InitSettings calls once, with no arguments, on sealed or static
    /// classes.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public class SettingsInitAttribute : Attribute
    {
    }
}
