using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace WindLDR.Globals.INIFileHandler
{
    /// <summary>
    /// An INI file: "[section]" lines, "key=value" lines and ';' comments. The file is read once
    /// when the object is made (a missing file reads as empty); WriteValue saves the whole file.
    /// </summary>
    public class INIFile
    {
        private readonly string filePath;

        public INIFile(string filePath)
        {
            this.filePath = filePath;
            Sections = new Dictionary<string, Section>(StringComparer.OrdinalIgnoreCase);
            if (!File.Exists(filePath))
            {
                return;
            }
            Section section = null;
            foreach (string line in File.ReadAllLines(filePath).Select(text => text.Trim()))
            {
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    section = GetSection(line.Substring(1, line.Length - 2).Trim());
                }
                else if (section != null && !line.StartsWith(";") && line.Contains("="))
                {
                    int equals = line.IndexOf('=');
                    section.AddKeyValuePair(line.Substring(0, equals).Trim(), line.Substring(equals + 1).Trim());
                }
            }
        }

        public Dictionary<string, Section> Sections { get; set; }

        /// <summary>
        /// The value of a key, or defaultValue when the section or key is missing.
        /// </summary>
        public string ReadValue(string section, string key, string defaultValue)
        {
            Section found;
            string value;
            return Sections.TryGetValue(section, out found) && found.KeyValuePair.TryGetValue(key, out value) ? value : defaultValue;
        }

        public int ReadValue(string section, string key, int defaultValue)
        {
            int value;
            return int.TryParse(ReadValue(section, key, string.Empty), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        /// <summary>
        /// "1" or "true" is true, "0" or "false" is false (any case); anything else gives defaultValue.
        /// </summary>
        public bool ReadValue(string section, string key, bool defaultValue)
        {
            switch (ReadValue(section, key, string.Empty).ToLowerInvariant())
            {
                case "1":
                case "true":
                    return true;
                case "0":
                case "false":
                    return false;
                default:
                    return defaultValue;
            }
        }

        /// <summary>
        /// Sets the value and saves the file at once (comments are not kept).
        /// </summary>
        public void WriteValue(string section, string key, string value)
        {
            GetSection(section).AddKeyValuePair(key, value);
            var lines = new List<string>();
            foreach (KeyValuePair<string, Section> pair in Sections)
            {
                lines.Add("[" + pair.Key + "]");
                lines.AddRange(pair.Value.KeyValuePair.Select(keyValue => keyValue.Key + "=" + keyValue.Value));
                lines.Add(string.Empty);
            }
            File.WriteAllLines(filePath, lines);
        }

        private Section GetSection(string name)
        {
            Section section;
            if (!Sections.TryGetValue(name, out section))
            {
                section = new Section(name);
                Sections[name] = section;
            }
            return section;
        }
    }

    /// <summary>
    /// One section of an INI file; keys ignore case.
    /// </summary>
    public class Section
    {
        public Section(string sectionName)
        {
            SectionName = sectionName;
            KeyValuePair = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        }

        public string SectionName { get; set; }

        public Dictionary<string, string> KeyValuePair { get; set; }

        /// <summary>
        /// Adds the key, or replaces its value when it is there.
        /// </summary>
        public void AddKeyValuePair(string key, string value)
        {
            KeyValuePair[key] = value;
        }
    }

    /// <summary>
    /// Keeps one INIFile a path, so every caller sees the same settings.
    /// </summary>
    public class INICollection
    {
        private readonly Dictionary<string, INIFile> files = new Dictionary<string, INIFile>(StringComparer.OrdinalIgnoreCase);

        public static INICollection Instance { get; } = new INICollection();

        public INIFile GetINIFile(string filePath)
        {
            INIFile file;
            if (!files.TryGetValue(Key(filePath), out file))
            {
                file = new INIFile(filePath);
                files[Key(filePath)] = file;
            }
            return file;
        }

        /// <summary>
        /// Drops the file, so the next GetINIFile reads it again.
        /// </summary>
        public void RemoveINIFile(string filePath)
        {
            files.Remove(Key(filePath));
        }

        // The callers spell one path with '\' or '/' separators (the factory reset removes one
        // spelling and gets the other), so both spellings give one key.
        private static string Key(string filePath)
        {
            return Path.GetFullPath(filePath.Replace('\\', Path.DirectorySeparatorChar));
        }
    }
}
