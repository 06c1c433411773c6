/*
 * Presses the main window's ribbon buttons and calls its file commands, checking what each one
 * opens or shows. External opens are caught by a script named xdg-open placed first on PATH, which
 * records its argument in a file that the tests poll. Dialogs are caught by the fixture, which
 * closes them and keeps their texts. SaveProject builds small saved projects that the other window
 * tests open too. All tests share one window, so each starts by clearing the record file and the
 * dialog list.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using DevComponents.DotNetBar;
using WindLDR.CommonInterfaces.RungManagement;
using WindLDR.DataClasses;
using WindLDR.Globals.Enums;
using WindLDR.Globals.Functions;
using WINDLDR;
using Xunit;

namespace WindLDR.Tests.Program
{
    /// <summary>
    /// The help and backstage buttons' file menu commands, and opening a project in the window.
    /// </summary>
    [Collection(MainWindowCollection.Name)]
    public class FileMenuCommandTests
    {
        // A fake xdg-open, first on PATH, writes what it is asked to open (the file appears whole).
        private static readonly string Opened = Path.Combine(Path.GetTempPath(), "WindLDR.Tests.xdg" + Process.GetCurrentProcess().Id, "opened.txt");

        private readonly MainWindowFixture window;

        /// <summary>
        /// Runs once before any test of the class. It creates the folder named after the process
        /// ID, writes the script, makes it executable and puts the folder in front of PATH for this
        /// process and the processes it starts.
        /// </summary>
        static FileMenuCommandTests()
        {
            string folder = Directory.CreateDirectory(Path.GetDirectoryName(Opened)).FullName, script = Path.Combine(folder, "xdg-open");
            // $$ is the shell's PID, giving each call its own scratch file, which mv then moves
            // onto Opened.
            File.WriteAllText(script, "#!/bin/sh\necho \"$1\" > " + Opened + ".$$ && mv " + Opened + ".$$ " + Opened + "\n");
            // WaitForExit makes sure the script is executable before any test can start it.
            Process.Start("chmod", "+x " + script).WaitForExit();
            Environment.SetEnvironmentVariable("PATH", folder + ":" + Environment.GetEnvironmentVariable("PATH"));
        }

        public FileMenuCommandTests(MainWindowFixture window)
        {
            this.window = window;
            // A record left by an earlier test would otherwise satisfy LastOpened at once.
            File.Delete(Opened);
            window.Dialogs.Clear();
        }

        /// <summary>
        /// A saved project of the model with these rungs (lines separated by ';').
        /// </summary>
        internal static string SaveProject(string name, EnumPLCTypes plc, params string[] rungs)
        {
            Ladder ladder = Ladder.Create(plc);
            // The rungs that Create supplies are dropped, so the project holds exactly the given
            // ones.
            ladder.Rungs.Clear();
            ladder.Rungs.AddRange(rungs.Select(rung => new Rung { Lines = rung.Split(';').ToList() }));
            // The file goes straight into the temp folder under the given name, so calls with the
            // same name overwrite each other.
            string path = Path.Combine(Path.GetTempPath(), name);
            ladder.Save(path);
            return path;
        }

        private void Click(string button)
        {
            // The click is raised on the window's own thread through the fixture, and any dialog
            // it shows is closed by the fixture's timer.
            window.Run(() => window.Item(button).RaiseClick());
        }

        private static string LastOpened()
        {
            // Waits up to 50 × 100 ms, five seconds, for the script to run. If the file never
            // appears, ReadAllText throws and the test fails.
            for (int i = 0; i < 50 && !File.Exists(Opened); i++)
            {
                Thread.Sleep(100);
            }
            // echo ends the record with a newline, which is trimmed off.
            return File.ReadAllText(Opened).TrimEnd('\n');
        }

        [Theory]
        [InlineData("btnReadme", "Help/Readme.txt")]
        [InlineData("btnRevHist", "Help/RevisionHistory.txt")]
        [InlineData("btnUSBDriverInstall", "Help/USBDriver.txt")]
        [InlineData("btnSoftReg", "https://www.example.com/registration")]
        [InlineData("btnDownloadCenter", "https://www.example.com/download")]
        [InlineData("btnContactUS", "https://www.example.com/contact")]
        public void HelpButtonOpensItsDocumentOrLink(string button, string target)
        {
            Click(button);

            // Links are expected as they are; documents are expected as full paths under the
            // application folder.
            Assert.Equal(target.Contains("://") ? target : Path.Combine(MainWindowFixture.AppFolder, target), LastOpened());
        }

        [Fact]
        public void MissingHelpDocumentOpensNothing()
        {
            string readme = Path.Combine(MainWindowFixture.AppFolder, "Help", "Readme.txt");
            // The readme is moved aside and restored in finally, so a failing assertion does not
            // leave the folder without it.
            File.Move(readme, readme + ".away");
            try
            {
                // Calls command 10031 directly; with the readme absent it must return a non-zero
                // result.
                Assert.NotEqual(0, window.Run(() => MainController.Instance.ExcuteFileMenuCommand(10031)));
            }
            finally
            {
                File.Move(readme + ".away", readme);
            }
            // The pause gives any script that was started time to write its record before the
            // check that none appeared.
            Thread.Sleep(300);
            Assert.False(File.Exists(Opened));
        }

        [Fact]
        public void VersionButtonShowsTheProgramsNameAndVersion()
        {
            Click("btnVerInfo");

            // The expected text uses the built assembly's version, so the check follows whatever
            // version is built.
            Assert.Contains(window.Dialogs, text => text.Contains("WINDLDR " + typeof(MainForm).Assembly.GetName().Version));
        }

        [Fact]
        public void PropertyButtonShowsTheProjectsProperties()
        {
            // Two instructions counted 1 each plus MOV(W) counted 3 give the program size 5
            // checked below.
            string path = SaveProject("Properties.pjw", EnumPLCTypes.FC6A_D32, "LOD I0000;OUT Q0000", "MOV(W) D0010 D0020");
            window.Run(() => window.Form.OpenProject(path));

            Click("btnProperty");

            // Single also proves that opening the project showed no dialog of its own.
            string text = Assert.Single(window.Dialogs);
            Assert.Contains("File name: " + path, text);
            Assert.Contains("PLC model: FC6A-D32", text);
            Assert.Contains("Program size: 5", text);
            Assert.Contains("Rungs: 2", text);
        }

        [Fact]
        public void UpdateSettingButtonShowsTheUpdateSettings()
        {
            Click("btnUpdateSetting");

            Assert.Contains(window.Dialogs, text => text.StartsWith("Update Settings"));
        }

        [Fact]
        public void OpenProjectOpensTheFileInTheOnlyTab()
        {
            string first = SaveProject("First.pjw", EnumPLCTypes.FC6A_C16, "LOD I0000;OUT Q0000");
            string second = SaveProject("Second.pjw", EnumPLCTypes.HG2G_V, "LOD I0001;OUT Q0001");
            // The project is marked modified first, so the IsProjectModified check below shows
            // that opening clears the flag.
            window.Run(() => MainController.Instance.SetModifiedFlag(-1, true));

            // && runs the second open only if the first succeeds. Moving to the second project's
            // model also replaces MainController.Instance with that model's controller type.
            Assert.True(window.Run(() => window.Form.OpenProject(first) && window.Form.OpenProject(second)));

            var ladder = (Ladder)MainController.Instance.GetMainProgram();
            Assert.Equal(second, ladder.FileName);
            Assert.Equal("LOD I0001", ladder.Rungs[0].Lines[0]);
            Assert.Equal(EnumPLCTypes.HG2G_V, GlobalFunctions.PLCType);
            Assert.IsType<LDRHGxGMainController>(MainController.Instance);
            Assert.Equal(EnumEditorMode.PROGRAM, GlobalFunctions.EditorMode);
            Assert.False(MainController.Instance.IsProjectModified());
            // The tag manager's table -1 is the ladder's own table object.
            Assert.Same(ladder.SymbolTable, window.Form.TagManager.GetSymbolTable(-1));
            // Controls are read on the UI thread. After two opens only one tab remains; it bears
            // the second file's name and holds the active document.
            window.Run(() =>
            {
                TabItem tab = Assert.Single(window.Field<TabStrip>("tabStrip1").Tabs);
                Assert.Equal("Second.pjw", tab.Text);
                Assert.Same(window.Form.GetActiveDocument(), tab.AttachedControl);
            });
        }

        [Fact]
        public void UnreadableFileKeepsTheOpenProject()
        {
            string path = SaveProject("Kept.pjw", EnumPLCTypes.FC6A_C16, "LOD I0000");
            string broken = Path.Combine(Path.GetTempPath(), "Broken.pjw");
            // Content that is not a project must make OpenProject return false, as must a missing
            // file, and neither may replace the open project.
            File.WriteAllText(broken, "not a project");
            window.Run(() => window.Form.OpenProject(path));

            Assert.False(window.Run(() => window.Form.OpenProject(broken)));
            Assert.False(window.Run(() => window.Form.OpenProject(broken + ".missing")));

            Assert.Equal(path, MainController.Instance.GetMainProgram().FileName);
        }

        [Fact]
        public void CreateSymbolTableActionReplacesTableMinusOne()
        {
            window.Run(() => window.Form.OpenProject(SaveProject("Tags.pjw", EnumPLCTypes.FC6A_C16, "LOD I0000")));
            var ladder = (Ladder)MainController.Instance.GetMainProgram();
            ladder.SymbolTable.Tags.Add(new Tag { Address = "I0000", Name = "Start" });

            // CreateSymbolTableAction is private, so it is called by reflection on the UI thread.
            window.Run(() => typeof(MainForm).GetMethod("CreateSymbolTableAction", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(window.Form, null));

            // The new table is empty, keeps ID -1 and is also set on the PLC, so the tag manager
            // and the PLC hold the same object.
            var table = (SymbolTable)window.Form.TagManager.GetSymbolTable(-1);
            Assert.Empty(table.Tags);
            Assert.Equal(-1, table.SymbolTableID);
            Assert.Same(table, ladder.GetPlc().SymbolTable);
        }

        [Theory]
        [InlineData(0, "main")]
        [InlineData(3, "Sub3")]
        [InlineData(Ladder.MacroDiagramBase + 3, "Mac3")]
        public void CurrentProgramFollowsTheActiveDocument(int diagramId, string name)
        {
            // The subroutine and the macro share the number 3, so only the diagram ID, offset by
            // Ladder.MacroDiagramBase for macros, tells them apart.
            Ladder ladder = Ladder.Create(EnumPLCTypes.FC6A_C16);
            ladder.Subroutines.Add(new Subroutine { Number = 3, Name = "Sub3" });
            ladder.UserDefineMacros.Add(new UserDefineMacro { Number = 3, Name = "Mac3" });
            string path = Path.Combine(Path.GetTempPath(), "Diagrams.pjw");
            ladder.Save(path);

            IProgram program = window.Run(() =>
            {
                window.Form.OpenProject(path);
                // The active document's DiagramID decides what DelegateCurrentProgram returns: 0
                // the main program, 3 subroutine 3, and MacroDiagramBase plus 3 macro 3.
                window.Form.GetActiveDocument().DiagramID = diagramId;
                return window.Form.DelegateCurrentProgram();
            });

            // The main program is neither ISubroutine nor IUserDefineMacro, so the null-coalescing
            // chain falls through to "main".
            Assert.Equal(name, (program as ISubroutine)?.Name ?? (program as IUserDefineMacro)?.Name ?? "main");
            // Whatever diagram is active, GetCurrentProgram(0) on the result leads back to the
            // main program.
            Assert.Same(MainController.Instance.GetMainProgram(), program.GetCurrentProgram(0));
        }
    }
}
