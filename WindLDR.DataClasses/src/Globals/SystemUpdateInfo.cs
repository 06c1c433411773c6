using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using WindLDR.Globals.Enums;
using WindLDR.Globals.Functions;
using WindLDR.Globals.INIFileHandler;

namespace WindLDR.Globals.SystemUpdateInfo
{
    /// <summary>
    /// The expansion-module system software shipped in PLC\SystemUpdateInfo.ini: a section a PLC
    /// family and module type ("[FC6A.FC6A_A8MR]"), each key a version, its value the file name
    /// (without ".bin") in the PLC folder.
    /// </summary>
    public class SystemUpdateInfo
    {
        private readonly INIFile file = new INIFile(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PLC", "SystemUpdateInfo.ini"));

        public static SystemUpdateInfo Instance { get; } = new SystemUpdateInfo();

        /// <summary>
        /// The versions in the file's order; none for a model without a list.
        /// </summary>
        public List<string> GetExModuleSystemProgramList(EnumPLCTypes plcType, EnumModuleType moduleType)
        {
            Section section;
            return file.Sections.TryGetValue(SectionName(plcType, moduleType), out section) ? section.KeyValuePair.Keys.ToList() : new List<string>();
        }

        /// <summary>
        /// The file name of a version, or "" when it is not listed.
        /// </summary>
        public string GetSystemFilename(EnumPLCTypes plcType, string version, EnumModuleType moduleType)
        {
            return file.ReadValue(SectionName(plcType, moduleType), version, string.Empty);
        }

        /// <summary>
        /// The version as a number: the version times 100 ("1.20" and "1.2" give 120).
        /// </summary>
        public int GetSystemVersionNumber(string version)
        {
            return (int)(decimal.Parse(version, CultureInfo.InvariantCulture) * 100);
        }

        // The HGxG_V panels take FC6A expansion modules, so they share the FC6A lists.
        private static string SectionName(EnumPLCTypes plcType, EnumModuleType moduleType)
        {
            string family = GlobalFunctions.IsFC6A(plcType) || GlobalFunctions.IsHGxG_V(plcType) ? "FC6A" : plcType.ToString();
            return family + "." + moduleType;
        }
    }
}
