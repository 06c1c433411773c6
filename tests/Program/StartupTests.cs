/*
 * Starts the main window from a prepared user INI and checks what the start leaves behind in the
 * globals, in the INI it writes back and on the form. Each test calls MainWindowFixture.Prepare
 * with section/key paths and values, then window.Start, which returns the texts shown during the
 * start; an empty result means nothing was shown. The form's controls are only read inside
 * window.Run, so they are touched on the form's thread. Window.Field reaches private fields of the
 * form by their names. Every test prepares its own settings, because globals such as
 * GlobalFunctions.PLCType are static and outlive a single test.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevComponents.DotNetBar;
using WindLDR.DataClasses;
using WindLDR.Globals.Enums;
using WindLDR.Globals.Functions;
using WindLDR.Globals.INIFileHandler;
using WindLDR.Globals.Objects;
using WindLDR.Serialization;
using WINDLDR;
using WLRNV4CommonLibraries.EDS;
using Xunit;

namespace WindLDR.Tests.Program
{
    /// <summary>
    /// The start of the main window (MainForm_Load) from the user's settings.
    /// </summary>
    [Collection(MainWindowCollection.Name)]
    public class StartupTests
    {
        /// <summary>
        /// The one main window that xUnit shares across the MainWindowCollection, so these tests
        /// never run in parallel with the other classes that use it.
        /// </summary>
        private readonly MainWindowFixture window;

        public StartupTests(MainWindowFixture window)
        {
            this.window = window;
        }

        /// <summary>
        /// Reads the user INI as it is on disk after the start, giving an empty string when the
        /// section or key is absent.
        /// </summary>
        private static string UserSetting(string section, string key)
        {
            return new INIFile(MainWindowFixture.UserIni).ReadValue(section, key, string.Empty);
        }

        [Fact]
        public void StartShowsTheWindowWithANewProjectOfTheDefaultModel()
        {
            // Prepare takes pairs of a "Section/Key" path and the value to store there.
            MainWindowFixture.Prepare("Preferences/Default PLC", "FC6A-D32");
            Assert.Empty(window.Start());

            Assert.Equal(EnumPLCTypes.FC6A_D32, GlobalFunctions.PLCType);
            Assert.Equal(EnumEditorMode.PROGRAM, GlobalFunctions.EditorMode);
            window.Run(() =>
            {
                // Field looks the control up by its private field name, so renaming that field in
                // MainForm breaks these lookups.
                Assert.True(window.Field<RibbonControl>("ribbonMain").Visible);
                // A new project opens exactly one document tab.
                Assert.Single(window.Field<TabStrip>("tabStrip1").Tabs);
                Assert.True(window.Form.GetActiveDocument().Visible);
                Assert.True(window.Form.InfoWindow.Visible);
                Assert.True(window.Field<Bar>("MainStatusBar").Visible);
            });
        }

        // The saved model (an old name converted) unless ApplicationInfo disables it; then the first
        // one it enables. The model is saved as the default.
        [Theory]
        [InlineData("FC6A-MN", EnumPLCTypes.FC6A_C40_CAN, "FC6A-C40 CAN")]
        [InlineData("HG5G-V", EnumPLCTypes.HG5G_V, "HG5G-V")]
        [InlineData("FT1A-12 VF", EnumPLCTypes.OpenNet, "OpenNet")]
        public void DefaultPLCGivesTheModelAndIsWrittenBack(string saved, EnumPLCTypes model, string written)
        {
            // For example, the saved "FC6A-MN" is converted to FC6A_C40_CAN and written back as
            // "FC6A-C40 CAN". The saved "FT1A-12 VF" is disabled, so the first enabled model,
            // OpenNet, is used and written instead.
            MainWindowFixture.Prepare("Preferences/Default PLC", saved);
            Assert.Empty(window.Start());

            Assert.Equal(model, GlobalFunctions.PLCType);
            // The INI is read after Start, so this proves that the start itself wrote the chosen
            // model back.
            Assert.Equal(written, UserSetting("Preferences", "Default PLC"));
        }

        // The temp folder's ApplicationInfo overrides the models it lists (old names converted) and
        // adds none.
        [Theory]
        [InlineData("FC6A-ML=0", "FC6A-C16", EnumPLCTypes.OpenNet)]
        [InlineData("FT1A-12 VF=1", "FT1A-12 VF", EnumPLCTypes.FT1A_12_VF)]
        public void TempApplicationInfoOverridesTheSupportedModels(string overlay, string saved, EnumPLCTypes model)
        {
            MainWindowFixture.Prepare("Preferences/Default PLC", saved);
            // The overlay goes into TempFolderPath/ApplicationInfo before the start. It carries a
            // "New Model=1" key that the start must not merge in.
            string folder = Directory.CreateDirectory(Path.Combine(LadderSerialiser.TempFolderPath, "ApplicationInfo")).FullName;
            // For example, "FC6A-ML=0" (an old name) disables FC6A-C16, so the saved FC6A-C16
            // falls back to OpenNet. "FT1A-12 VF=1" enables a model that the shipped file
            // disables.
            File.WriteAllText(Path.Combine(folder, "ApplicationInfo_EN.ini"), "[SupportedPLCTypeForWLR]\n" + overlay + "\nNew Model=1\n");
            window.Start();

            Assert.Equal(model, GlobalFunctions.PLCType);
            // The merged settings are checked in GlobalFunctions.WindLDRApplicationIni, not in the
            // overlay file.
            Assert.False(GlobalFunctions.WindLDRApplicationIni.Sections["SupportedPLCTypeForWLR"].KeyValuePair.ContainsKey("New Model"));
        }

        [Theory]
        [InlineData("EN_US", "ApplicationInfo_EN.ini")]
        [InlineData("JA_JP", "ApplicationInfo_JA.ini")]
        [InlineData("DE_DE", "ApplicationInfo_DE.ini")]
        [InlineData("ES_ES", "ApplicationInfo_ES.ini")]
        [InlineData("ZH_CH", "ApplicationInfo_ZH.ini")]
        public void LanguagePicksItsApplicationInfo(string language, string fileName)
        {
            // The file name keeps the part of the language code before the underscore: EN_US gives
            // ApplicationInfo_EN.ini and ZH_CH gives ApplicationInfo_ZH.ini.
            MainWindowFixture.Prepare("WindLDROptions/SelectedLanguage", language);
            Assert.Empty(window.Start());
            Assert.Equal(fileName, GlobalFunctions.CurrentWindLDRAppliInfoFileName);
        }

        [Fact]
        public void WithoutApplicationInfoTheStartStopsWithAMessage()
        {
            // A language without an ApplicationInfo file keeps the file name it had.
            MainWindowFixture.Prepare("WindLDROptions/SelectedLanguage", "FR_FR");
            // Preset so that the test can see the name is left as it was.
            GlobalFunctions.CurrentWindLDRAppliInfoFileName = "ApplicationInfo_FR.ini";

            // The start stops before any project is created, so no main program exists afterwards.
            Assert.Contains(window.Start(), text => text.Contains("application information"));
            Assert.Null(MainController.Instance.GetMainProgram());
        }

        // FactoryReset=1 replaces the user's INI and layout with the shipped ones; with either
        // shipped file missing, nothing is replaced and the user is asked to reinstall.
        [Theory]
        [InlineData(null)]
        [InlineData("WINDLDR.ini")]
        [InlineData("Layout.xml")]
        public void FactoryResetRestoresTheShippedSettingsAndLayout(string missing)
        {
            // The user asks for FT1A-40, so the model tells whether the shipped INI replaced the
            // user's INI.
            MainWindowFixture.Prepare("Display/FactoryReset", "1", "Preferences/Default PLC", "FT1A-40");
            // A user layout that hides the info window; a visible info window afterwards shows
            // that the shipped layout replaced it.
            File.WriteAllText(LadderSerialiser.LayoutFilePath, "<Layout><Window Name=\"infoWindow\" Visible=\"false\" Size=\"50\" /></Layout>");
            // "none" only fills the path when nothing is moved; the path is not used in that case.
            string path = Path.Combine(MainWindowFixture.AppFolder, missing ?? "none");
            if (missing != null)
            {
                // The shipped file is moved aside and restored in the finally block, so later
                // tests still find it even if Start throws.
                File.Move(path, path + ".moved");
            }
            try
            {
                // A message mentioning "install" appears exactly when a shipped file is missing.
                Assert.Equal(missing != null, window.Start().Any(text => text.Contains("install")));
            }
            finally
            {
                if (missing != null)
                {
                    File.Move(path + ".moved", path);
                }
            }
            // A completed reset writes FactoryReset back as "0"; a refused reset leaves it at "1".
            Assert.Equal(missing == null ? "0" : "1", UserSetting("Display", "FactoryReset"));
            // FC6A_C16 comes from the shipped INI; FT1A-40 shows that the user's INI was kept.
            Assert.Equal(missing == null ? EnumPLCTypes.FC6A_C16 : EnumPLCTypes.FT1A_40, GlobalFunctions.PLCType);
            Assert.Equal(missing == null, window.Run(() => window.Form.InfoWindow.Visible));
        }

        // A start argument naming an existing project opens it; otherwise a new project is created.
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void StartArgumentOpensTheProject(bool exists)
        {
            MainWindowFixture.Prepare();
            // A fixed temp path, deleted first so that the false case finds no file left over from
            // an earlier run.
            string path = Path.Combine(Path.GetTempPath(), "StartupTests.pjw");
            File.Delete(path);
            if (exists)
            {
                Ladder project = Ladder.Create(EnumPLCTypes.FC6A_D32);
                project.Rungs[0].Lines.Add("LOD I0000");
                project.Save(path);
            }
            Assert.Empty(window.Start(path));

            // A newly created project has no file name.
            Assert.Equal(exists ? path : null, MainController.Instance.GetMainProgram().FileName);
            Assert.Equal(exists ? EnumPLCTypes.FC6A_D32 : EnumPLCTypes.FC6A_C16, GlobalFunctions.PLCType);
            // The first control of the document is a ListBox with one "Rung n: line" item per line
            // of the rung.
            Assert.Equal(exists, window.Run(() => ((ListBox)window.Form.GetActiveDocument().Controls[0]).Items.Contains("Rung 1: LOD I0000")));
        }

        [Theory]
        [InlineData("0", "Decimal", true)]
        [InlineData("1", "Hexadecimal", false)]
        public void StatusBarNotationFollowsTheDisplaySetting(string setting, string text, bool decimalValues)
        {
            // Traced: "0" gives decimal values and the status bar button reads "Decimal"; "1"
            // gives "Hexadecimal".
            MainWindowFixture.Prepare("Display/Decimal", setting);
            window.Start();

            Assert.Equal(decimalValues, GlobalObjects.IsOperandValuesInDec);
            Assert.Equal(text, window.Run(() => window.Field<ButtonItem>("btnStbrMonitorNotation").Text));
        }

        [Fact]
        public void ShippedEdsFilesAreImported()
        {
            MainWindowFixture.Prepare();
            string imported = Path.Combine(EDSController.GetEDSWindLDRegisteredFolderName(), "Sample.eds");
            // Deleted first, so its presence after the start proves that the start copied the
            // shipped EDS file into the registered folder.
            File.Delete(imported);
            window.Start();
            Assert.True(File.Exists(imported));
        }

        [Fact]
        public void BackupsInTheTempFolderAreOfferedForRecovery()
        {
            MainWindowFixture.Prepare();
            // A saved project left in the temp folder; the start's messages must name its full
            // path.
            string backup = Path.Combine(LadderSerialiser.TempFolderPath, "Recovered.pjw");
            Ladder.Create(EnumPLCTypes.FC6A_C16).Save(backup);
            try
            {
                Assert.Contains(window.Start(), text => text.Contains(backup));
            }
            finally
            {
                // Removed afterwards so that later starts do not offer it.
                File.Delete(backup);
            }
        }
    }
}
