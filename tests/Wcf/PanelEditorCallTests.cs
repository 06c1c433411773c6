/*
 * Calls MainForm's IWindLDRServerToNV methods directly on the form's thread through window.Run,
 * without WCF. The tests check the return codes, the project that is open afterwards, the info
 * window and the files written. Project writes ladder projects under the temp WcfTests folder,
 * which HostLinkTests uses too. Open loads a project through OpenProject and returns the program
 * as the form loaded it. The constructor turns interface logging off, and only the logging test
 * turns it on and off again. Tests that exit the form restart it in finally with StartAfterClose.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CommunicationManager.TCE;
using WindLDR.DataClasses;
using WindLDR.DataClasses.PLCs.FunctionAreaSettings;
using WindLDR.Globals.Enums;
using WindLDR.Globals.Functions;
using WindLDR.Tests.Program;
using WindOINV4.WCFNetNamedPipeService;
using WINDLDR;
using Xunit;

namespace WindLDR.Tests.Wcf
{
    /// <summary>
    /// The panel editor's calls (IWindLDRServerToNV), run on the main window's thread as the form's
    /// service runs them.
    /// </summary>
    [Collection(MainWindowCollection.Name)]
    public class PanelEditorCallTests
    {
        /// <summary>
        /// The shared main window of the collection.
        /// </summary>
        private readonly MainWindowFixture window;

        public PanelEditorCallTests(MainWindowFixture window)
        {
            this.window = window;
            // xUnit makes a new instance for every test, so logging is off at the start of each
            // one.
            GlobalFunctions.IsSaveAppInterfaceLog = false;
        }

        /// <summary>
        /// A project in its own folder (project.cod, or the file name given) with these lines in its
        /// rung; its settings reserve I0005 (the stop input).
        /// </summary>
        internal static Ladder Project(string folder, EnumPLCTypes plc, params string[] lines)
        {
            // The cast to FAS_FC6A is applied to every model given here, touch and HG models
            // included.
            Ladder ladder = Ladder.Create(plc);
            ladder.Rungs[0].Lines.AddRange(lines);
            ((FAS_FC6A)ladder.Plc.FunctionAreaSettings).StopInput = 5;
            string path = Path.Combine(Path.GetTempPath(), "WcfTests", folder);
            // Traced: "Server.pjw" has an extension and becomes the file itself; "TagInfo" becomes
            // TagInfo/project.cod.
            path = Path.HasExtension(path) ? path : Path.Combine(path, "project.cod");
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // Callers read the saved path back from FileName.
            ladder.Save(path);
            return ladder;
        }

        private Ladder Open(EnumPLCTypes plc, params string[] lines)
        {
            // The file is named after the model, for example "FT2A_Touch.pjw", and is overwritten
            // each time that model is opened.
            string path = Project(plc + ".pjw", plc, lines).FileName;
            Assert.True(window.Run(() => window.Form.OpenProject(path)));
            // Returns the program the form loaded, not the saved object, so edits made through it
            // change the open project.
            return (Ladder)MainController.Instance.GetMainProgram();
        }

        private T Call<T>(System.Func<MainForm, T> call)
        {
            // Runs the call on the form's thread and returns its result to the test thread.
            return window.Run(() => call(window.Form));
        }

        /// <summary>
        /// Starts a new main window after one was closed: closing disposed the tag grid it held.
        /// </summary>
        internal static void StartAfterClose(MainWindowFixture window)
        {
            // The grid control is replaced on the form's thread before the start.
            window.Run(() => TCE.TCEManager.Instance.TCEMain = new TCE.TCEMainControl());
            window.Start();
        }

        // The model's controller opens and compiles the folder's project.cod and shows it; errors
        // stay LadderCompileError, warnings make Success a Warning; the info window lists them.
        [Theory]
        [InlineData(EnumPLCTypes.FT2A_Touch, "LOD I0000", NV4IFReturnValue.Success, null)]
        [InlineData(EnumPLCTypes.FT1J_Touch, "XYZ I0000", NV4IFReturnValue.LadderCompileError, "Error: rung 1: unknown instruction XYZ")]
        [InlineData(EnumPLCTypes.HG5G_V, "LOD I0005", NV4IFReturnValue.Warning, "Warning: rung 1: I0005 is used by the function area settings (")]
        public void DownloadOpensAndCompilesTheFoldersProject(EnumPLCTypes plc, string line, int result, string message)
        {
            // The model that the panel editor named at start.
            GlobalFunctions.PLCType = plc;
            // The folder, for example DownloadHG5G_V, not the file, is what the call takes.
            string folder = Path.GetDirectoryName(Project("Download" + plc, plc, line).FileName);

            // The call returns an int, compared here with the NV4IFReturnValue constants.
            Assert.Equal(result, Call(form => form.DownloadWindLDRProject(folder)));

            Assert.Equal(Path.Combine(folder, "project.cod"), MainController.Instance.GetMainProgram().FileName);
            window.Run(() =>
            {
                // Shows that the downloaded project is the active document.
                Assert.Equal("Rung 1: " + line, ((ListBox)window.Form.GetActiveDocument().Controls[0]).Items[0]);
                var messages = window.Form.InfoWindow.Controls.OfType<ListBox>().Single().Items.Cast<string>().ToList();
                Assert.Equal(message == null ? 0 : 1, messages.Count);
                // Traced: "XYZ" is an unknown instruction and gives an error; I0005 is the
                // reserved stop input (StopInput = 5) and gives a warning. StartsWith is used
                // because the warning text goes on after "(".
                Assert.True(message == null || messages[0].StartsWith(message));
            });
        }

        [Fact]
        public void DownloadOfAFilePathIsUnknownError()
        {
            GlobalFunctions.PLCType = EnumPLCTypes.FT2A_Touch;
            string file = Project("DownloadFile", EnumPLCTypes.FT2A_Touch, "LOD I0000").FileName;

            // The path of project.cod instead of its folder.
            Assert.Equal(NV4IFReturnValue.UnknownError, Call(form => form.DownloadWindLDRProject(file)));
        }

        // A type change modifies the project; SaveAs writes a .pjw that OpenProject reads back and
        // makes the project unmodified; another extension is refused.
        [Theory]
        [InlineData(EnumPLCTypes.FT2A_Touch, EnumPLCTypes.FT1J_Touch)]
        [InlineData(EnumPLCTypes.HG5G_V, EnumPLCTypes.HG2G_V)]
        public void ChangedTypeIsSavedAndReadBack(EnumPLCTypes plc, EnumPLCTypes target)
        {
            Open(plc, "LOD I0001");
            string path = Path.Combine(Path.GetTempPath(), "WcfTests", "Saved.pjw");
            // Deleted first, so the file read back below can only come from this save.
            File.Delete(path);
            Assert.Equal(NV4IFReturnValue.WindLDRDataNoChanged, Call(form => form.IsWindLDRDataChanged()));

            Assert.Equal(NV4IFReturnValue.Success, Call(form => form.ChangeWindLDROIType((int)target, 0)));
            Assert.Equal(NV4IFReturnValue.WindLDRDataChanged, Call(form => form.IsWindLDRDataChanged()));
            // The .txt path is refused with ArgumentError and leaves the project still modified.
            Assert.Equal(NV4IFReturnValue.ArgumentError, Call(form => form.SaveWindLDRProjectAs(Path.ChangeExtension(path, ".txt"))));
            Assert.Equal(NV4IFReturnValue.Success, Call(form => form.SaveWindLDRProjectAs(path)));
            // A successful save clears the modified state.
            Assert.Equal(NV4IFReturnValue.WindLDRDataNoChanged, Call(form => form.IsWindLDRDataChanged()));

            // Another project is opened first, so the OpenProject that follows reloads Saved.pjw
            // from disk.
            Open(EnumPLCTypes.FC6A_C16);
            Assert.True(Call(form => form.OpenProject(path)));
            var ladder = (Ladder)MainController.Instance.GetMainProgram();
            Assert.Equal(target, ladder.Plc.PLCType);
            Assert.Equal("LOD I0001", ladder.Rungs[0].Lines.Single());
        }

        // The HGxG_V conversion takes only HGxG_V models; FTxJ models take the endian.
        [Fact]
        public void TypeOutsideTheFamilyIsUnknownErrorAndFTxJTakesTheEndian()
        {
            Open(EnumPLCTypes.HG5G_V);
            // HG5G_V to FC6A_C16 leaves the HGxG_V family, so the call fails and the global model
            // stays HG5G_V.
            Assert.Equal(NV4IFReturnValue.UnknownError, Call(form => form.ChangeWindLDROIType((int)EnumPLCTypes.FC6A_C16, 0)));
            Assert.Equal(EnumPLCTypes.HG5G_V, GlobalFunctions.PLCType);

            Ladder ladder = Open(EnumPLCTypes.FT1J_Touch);
            // The endian is set on the open project.
            Assert.Equal(NV4IFReturnValue.Success, Call(form => form.UpdateWindLDREndian(1)));
            Assert.Equal(1, ladder.Endian);
        }

        // With no project opened yet, FT1J converts the FT1A project the panel editor named: a new
        // FT1J project with its rungs and tags, and the endian, compiled again.
        [Fact]
        public void FT1AProjectIsConvertedToFT1J()
        {
            Ladder ft1a = Project("Ft1a.pjw", EnumPLCTypes.FT1A_Touch, "LOD I0005");
            // The tag that must be carried into the new FT1J project.
            ft1a.SymbolTable.Tags.Add(new Tag { Address = "I0005", Name = "Stop" });
            ft1a.Save(ft1a.FileName);
            // The file the panel editor named with /FILE.
            NV4Communicator.Instance.OpenFileName = ft1a.FileName;
            GlobalFunctions.ProjectTemporaryFolderPath = null;

            Assert.Equal(NV4IFReturnValue.Success, Call(form => form.ChangeWindLDROIType((int)EnumPLCTypes.FT1J_Touch, 1)));

            var ladder = (Ladder)MainController.Instance.GetMainProgram();
            Assert.Equal(EnumPLCTypes.FT1J_Touch, ladder.Plc.PLCType);
            Assert.Equal(1, ladder.Endian);
            Assert.Equal("LOD I0005", ladder.Rungs.Single().Lines.Single());
            // A nonzero program size shows the new project was compiled.
            Assert.NotEqual(0, ladder.ProgramSize);
            Assert.Equal("Stop", ladder.SymbolTable.Tags.Single().Name);
            Assert.False(GlobalFunctions.ProgramDeviceAddressTranslationMode);
        }

        // Rows 2 onward of the expansion list are the slots, numbered from 1.
        [Fact]
        public void ExpansionModulesAreTheSlotsOfTheList()
        {
            Ladder ladder = Open(EnumPLCTypes.HG2G_V);
            // Two module rows added to the first list; they must come back as slots 1 and 2, in
            // this order.
            ladder.FC6AExpansionModulesInfo.FC6AExpansionModuleList[0].AddRange(new[] { "FC6A-N08B1", "FC6A-J4A1" }
                .Select(module => new WindLDR.CommonInterfaces.RungManagement.FC6AExpansionModuleRow { FC6AExpansionModuleType = module }));

            var modules = Call(form => form.GetExpansionModuleInfoInExpansionModuleEditorDialog());

            Assert.Equal(new[] { "1 FC6A-N08B1", "2 FC6A-J4A1" }, modules.Select(module => module.SlotNumber + " " + module.ModuleName));
        }

        [Theory]
        [InlineData(ExpansionModuleType.Analog, "FC6A_A8MR")]
        [InlineData(ExpansionModuleType.Digital, "FC6A_D8TR")]
        [InlineData(7, null)]
        public void SystemSoftwareIsListedByModuleType(int type, string file)
        {
            Open(EnumPLCTypes.HG5G_V);

            // Traced: Analog lists PLC/FC6A_A8MR_<Version>.bin and Digital lists FC6A_D8TR files;
            // type 7 gives an empty list.
            var software = Call(form => form.GetExpansionModuleSystemsoftware(type));

            // Empty exactly for the type that has no file name.
            Assert.Equal(file == null, software.Count == 0);
            Assert.All(software, item => Assert.Equal(
                Path.Combine(MainWindowFixture.AppFolder, "PLC", file + "_" + item.Version + ".bin"), item.RelativePathToBinFile));
        }

        // The panel editor is told the tags it changed and the names they had, once.
        [Fact]
        public void TagInfoIsToldOnceThenCleared()
        {
            var table = Open(EnumPLCTypes.FT2A_Touch).SymbolTable;
            table.TagInfoNV4.Add(new Tag { Address = "I0000", Name = "Start", Comment = "button" });
            table.OriginalTagInfoNV4.Add(new Tag { Address = "I0000", Name = "Run" });

            // Item1 holds the changed tags and Item2 the names they had before.
            var first = Call(form => form.GetTagInfo());
            var second = Call(form => form.GetTagInfo());

            Assert.Equal("I0000/Start/button", string.Join(",", first.Item1.Select(tag => tag.Address + "/" + tag.Name + "/" + tag.Comment)));
            Assert.Equal(new[] { "Run" }, first.Item2);
            // The first call cleared both lists, so the second call returns nothing.
            Assert.Empty(second.Item1);
            Assert.Empty(second.Item2);
        }

        // Unsaved, the exit is refused; forced, the temporary folder goes and the window closes.
        [Fact]
        public void ExitIsRefusedUnsavedAndForcedDeletesTheTemporaryFolder()
        {
            window.Start();
            try
            {
                Open(EnumPLCTypes.FT2A_Touch);
                // The project is now unsaved, which makes the unforced exit refuse.
                window.Run(() => MainController.Instance.SetModifiedFlag(-1, true));

                // Without the flag the exit returns ExitNoSave, and the window stays visible.
                Assert.Equal(NV4IFReturnValue.ExitNoSave, Call(form => form.ExitWindLDRProcess()));
                Assert.True(Call(form => form.Visible));
                Assert.Equal(NV4IFReturnValue.Success, Call(form => form.ExitWindLDRProcess(true)));
                // The forced exit deletes the project's temporary folder.
                Assert.False(Directory.Exists(GlobalFunctions.ProjectTemporaryFolderPath));
                Assert.True(Call(form => form.IsDisposed));
            }
            finally
            {
                StartAfterClose(window);
            }
        }

        // Show makes the hidden window visible; for a panel editor Close hides only a visible one
        // and the exit closes it.
        [Fact]
        public void ShowAndCloseTheWindow()
        {
            window.Start();
            try
            {
                // Invoker marks the panel editor as the host; opacity 0 hides the window as before
                // its first Show.
                window.Run(() => { window.Form.Invoker = TALVINIAApplications.Touch; window.Form.Opacity = 0; });
                // Close leaves a hidden window as it is; it is not disposed.
                Assert.Equal(NV4IFReturnValue.Success, Call(form => form.CloseWindLDRWindow()));
                Assert.False(Call(form => form.IsDisposed));

                // Show sets the opacity to 1.
                Assert.Equal(NV4IFReturnValue.Success, Call(form => form.ShowWindLDRWindow()));
                Assert.Equal(1, Call(form => form.Opacity));
                // Close hides the window again through its opacity instead of disposing it.
                Assert.Equal(NV4IFReturnValue.Success, Call(form => form.CloseWindLDRWindow()));
                Assert.Equal(0, Call(form => form.Opacity));
                Assert.False(Call(form => form.IsDisposed));
                // Only the forced exit closes the form.
                Call(form => form.ExitWindLDRProcess(true));
                Assert.True(Call(form => form.IsDisposed));
            }
            finally
            {
                StartAfterClose(window);
            }
        }

        // With interface logging on, each call writes direction, call, argument and result.
        [Fact]
        public void EachCallIsLoggedWhenLoggingIsOn()
        {
            Open(EnumPLCTypes.FT2A_Touch);
            string log = CommonClasses.DataClasses.ErrorLogHandler.ErrorLogHandler.Instance.InterfaceLogFilePath;
            // Deleted first, so the log holds only the three calls below.
            File.Delete(log);
            GlobalFunctions.IsSaveAppInterfaceLog = true;

            window.Run(() =>
            {
                window.Form.SaveWindLDRProjectAs("x.txt");
                window.Form.IsWindLDRDataChanged();
                window.Form.GetExpansionModuleSystemsoftware(7);
            });
            // Off again before the asserts, so later calls in the collection write nothing.
            GlobalFunctions.IsSaveAppInterfaceLog = false;

            // Each line is split at tabs and its first field dropped. The .txt save is refused as
            // in ChangedTypeIsSavedAndReadBack. IsWindLDRDataChanged takes no argument, which
            // leaves an empty field and a double space. Type 7 logs its list count instead of a
            // return code.
            Assert.Equal(new[]
            {
                "NV4->WLR SaveWindLDRProjectAs x.txt 3", "NV4->WLR IsWindLDRDataChanged  6",
                "NV4->WLR GetExpansionModuleSystemsoftware 7 version list count = 0"
            }, File.ReadAllLines(log).Select(line => string.Join(" ", line.Split('\t').Skip(1))));
        }
    }
}
