/*
 * Turns the interface log on and off through a temporary INI file and writes one entry in each
 * state. It then checks the log file for the first call name only. Shared statics are saved and
 * restored around the test.
 */
using System;
using System.IO;
using CommonClasses.DataClasses.ErrorLogHandler;
using WindLDR.Globals.Functions;
using WindLDR.Globals.INIFileHandler;
using Xunit;

namespace WindLDR.Tests.Globals
{
    public class ErrorLogHandlerTests
    {
        [Fact]
        public void InterfaceLogIsWrittenOnlyWhileTheIniTurnsItOn()
        {
            INIFile savedIni = GlobalFunctions.WindLDRIni;
            bool savedLog = GlobalFunctions.IsSaveAppInterfaceLog;
            string iniPath = Path.Combine(Path.GetTempPath(), "ErrorLogHandlerTests_" + Guid.NewGuid() + ".ini");
            // Names unique to each run keep entries from earlier runs of the same log file from
            // matching.
            string onCall = "On" + Guid.NewGuid(), offCall = "Off" + Guid.NewGuid();
            try
            {
                GlobalFunctions.WindLDRIni = new INIFile(iniPath);
                GlobalFunctions.WindLDRIni.WriteValue("Log", "InterfaceLog", "1");
                // The handler keeps its on/off state until told to reread, so each INI write must
                // be followed by this call.
                ErrorLogHandler.Instance.ReadValuesFromIniFile();
                ErrorLogHandler.Instance.AddSentAppInterfaceLogNV4("NV4->WLR", onCall, "C:\\Project", "0");

                GlobalFunctions.WindLDRIni.WriteValue("Log", "InterfaceLog", "0");
                ErrorLogHandler.Instance.ReadValuesFromIniFile();
                ErrorLogHandler.Instance.AddSentAppInterfaceLogNV4("NV4->WLR", offCall, string.Empty, "0");

                string log = File.ReadAllText(ErrorLogHandler.Instance.InterfaceLogFilePath);
                Assert.Contains("\tNV4->WLR\t" + onCall + "\tC:\\Project\t0", log);
                Assert.DoesNotContain(offCall, log);
            }
            finally
            {
                // WindLDRIni and the log flag are process-wide, so both are restored for other
                // tests even when an assertion fails.
                GlobalFunctions.WindLDRIni = savedIni;
                GlobalFunctions.IsSaveAppInterfaceLog = savedLog;
                File.Delete(iniPath);
            }
        }
    }
}
