/*
 * Checks the INI reader and writer against real files in the temp folder. Reads of strings,
 * numbers and flags fall back to the given default, and writes reach the disk so that a new reader
 * sees them. INICollection keeps one reader for each path until that path is removed.
 */
using System;
using System.IO;
using WindLDR.Globals.INIFileHandler;
using Xunit;

namespace WindLDR.Tests.Globals
{
    public class INIFileTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so the Guid gives each test, and each
        /// ReadsBool case, a file of its own.
        /// </summary>
        private readonly string path = Path.Combine(Path.GetTempPath(), "INIFileTests_" + Guid.NewGuid() + ".ini");

        [Fact]
        public void ReadsStringsAndNumbersWithDefaults()
        {
            // Lines starting with ';' are skipped even when they hold key=value, so Skipped reads
            // its default 5. The spaces around '=' are trimmed, as the lookup of 'default plc'
            // shows.
            File.WriteAllText(path, "; comment=1\n[Preferences]\nDefault PLC = FC6A-C16\n;Skipped=2\nCount=12\nBad=x\n");
            var ini = new INIFile(path);
            // Section and key match without regard to case.
            Assert.Equal("FC6A-C16", ini.ReadValue("preferences", "default plc", "OpenNet"));
            Assert.Equal("OpenNet", ini.ReadValue("Preferences", "Missing", "OpenNet"));
            Assert.Equal(12, ini.ReadValue("Preferences", "Count", 0));
            // A value that does not parse as a number gives the default rather than an exception.
            Assert.Equal(5, ini.ReadValue("Preferences", "Bad", 5));
            Assert.Equal(5, ini.ReadValue("Preferences", "Skipped", 5));
            Assert.Equal(5, ini.ReadValue("NoSection", "Count", 5));
        }

        [Theory]
        [InlineData("1", false, true)]
        [InlineData("0", true, false)]
        [InlineData("True", false, true)]
        [InlineData("false", true, false)]
        [InlineData("yes", true, true)]
        [InlineData("", false, false)]
        public void ReadsBool(string text, bool defaultValue, bool expected)
        {
            // '1', 'True', '0' and 'false' are read as flags, while 'yes' and an empty value give
            // back the default.
            File.WriteAllText(path, "[Display]\nFlag=" + text + "\n");
            Assert.Equal(expected, new INIFile(path).ReadValue("Display", "Flag", defaultValue));
        }

        [Fact]
        public void WriteCreatesTheFileAndKeepsOtherValues()
        {
            var ini = new INIFile(path);
            // The file does not exist yet, so the first write creates it. The third write replaces
            // the key while the Display section stays.
            ini.WriteValue("Preferences", "Default PLC", "HG5G-V");
            ini.WriteValue("Display", "Decimal", "1");
            ini.WriteValue("Preferences", "Default PLC", "FT1J Touch");

            var reread = new INIFile(path);
            Assert.Equal("FT1J Touch", reread.ReadValue("Preferences", "Default PLC", string.Empty));
            Assert.Equal(1, reread.ReadValue("Display", "Decimal", 0));
        }

        [Fact]
        public void CollectionKeepsOneFileAPathUntilRemoved()
        {
            File.WriteAllText(path, "[Display]\nFactoryReset=1\n");
            INIFile first = INICollection.Instance.GetINIFile(path);
            File.WriteAllText(path, "[Display]\nFactoryReset=0\n");
            // The same instance comes back even though the file changed on disk in between.
            Assert.Same(first, INICollection.Instance.GetINIFile(path));

            // The factory reset removes the path spelt with '\' and gets it spelt with Path.Combine.
            INICollection.Instance.RemoveINIFile(Path.GetDirectoryName(path) + "\\" + Path.GetFileName(path));
            // Reading "0" proves that a new reader was built after the removal.
            Assert.Equal("0", INICollection.Instance.GetINIFile(path).ReadValue("Display", "FactoryReset", string.Empty));
            // Clears the cache entry and the file so that no later test gets them.
            INICollection.Instance.RemoveINIFile(path);
            File.Delete(path);
        }
    }
}
