/*
 * Checks the WCF links between the program and the applications that host it. In-process tests
 * open services with ServiceHost or HostLink.Open and call them through HostLink.Connect proxies
 * from the test thread, while the form's own methods run through window.Run on its thread.
 * NV4Communicator.Instance is one shared object, so what InitCommunicator parses stays available
 * for later asserts. The last test starts HostStandIn.exe as a separate process and matches its
 * standard output. Tests that close the form start a new one in finally through
 * PanelEditorCallTests.StartAfterClose, so the next test finds a window.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using CommunicationManager.TCE;
using TCE;
using WindLDR.DataClasses;
using WindLDR.Globals.Enums;
using WindLDR.Globals.Functions;
using WindLDR.Tests.Program;
using WindOINV4.WCFNetNamedPipeService;
using WINDLDR;
using Xunit;

namespace WindLDR.Tests.Wcf
{
    /// <summary>
    /// The hosts' links: the panel editor's start arguments, its link over WCF and the tag-info
    /// request, the server's calls, and the starts of WINDLDR.exe from the host stand-in.
    /// </summary>
    [Collection(MainWindowCollection.Name)]
    public class HostLinkTests
    {
        /// <summary>
        /// The shared main window of the collection.
        /// </summary>
        private readonly MainWindowFixture window;

        public HostLinkTests(MainWindowFixture window)
        {
            this.window = window;
        }

        /// <summary>
        /// The panel editor's side: records the completions and tag-info requests; a request takes
        /// longer than the timer's 100 ms and moves the tag grid's cell, as the panel editor's update
        /// of the tags does.
        /// </summary>
        [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
        public class PanelEditor : INVHost
        {
            /// <summary>
            /// The error codes passed to CompleteInitializeWindLDR, in the order they arrived.
            /// </summary>
            public readonly List<int> Completions = new List<int>();

            /// <summary>
            /// A public field so that Interlocked can take it by ref; ConcurrencyMode.Multiple lets
            /// requests arrive on several threads at once.
            /// </summary>
            public int Requests;

            public void CompleteInitializeWindLDR(int errorCode) => Completions.Add(errorCode);

            public void RequestTagInfo()
            {
                Interlocked.Increment(ref Requests);
                // 300 ms spans three ticks of the 100 ms timer, so a program that did not wait for
                // the first request would send another one.
                Thread.Sleep(300);
                // Moves the grid away from the cell the test selected, so the test can see whether
                // the program restores it.
                TCEManager.Instance.TCEMain.SetCurrentCell(0, 0);
            }
        }

        /// <summary>
        /// A contract that exists only to report which thread a call runs on.
        /// </summary>
        [ServiceContract]
        public interface IThreadProbe
        {
            [OperationContract]
            bool OnFormThread();
        }

        /// <summary>
        /// A single instance, because the form object itself is the service.
        /// </summary>
        [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
        public class ProbeForm : System.Windows.Forms.Form, IThreadProbe
        {
            /// <summary>
            /// False when the call arrives on a thread other than the one that owns the form's
            /// handle.
            /// </summary>
            public bool OnFormThread() => !InvokeRequired;
        }

        // The communicators' ServiceHost runs each call on the thread of the form it serves.
        [Fact]
        public void CallsRunOnTheFormsThread()
        {
            // FreeAddress gives an unused address built on the name "Probe".
            string address = HostStandIn.Program.FreeAddress("Probe");
            window.Run(() =>
            {
                var form = new ProbeForm();
                // Reading Handle creates the window on the fixture's thread. Without a handle,
                // InvokeRequired is false on every thread, and the probe would prove nothing.
                Assert.NotEqual(System.IntPtr.Zero, form.Handle);
                HostLink.Open(null, form, typeof(IThreadProbe), address);
            });

            // Called from the test thread outside Run, so the result is true only if the host
            // moved the call onto the form's thread.
            Assert.True(HostLink.Connect<IThreadProbe>(address).OnFormThread());
        }

        [Theory]
        [InlineData("/NV4HWND:1 /HOST:h /WLR:w /LANG:EN_US /PLC:HG5G-V")]
        [InlineData("/NV4HWND:1 /HOST:h /WLR:w /PLC:HG5G-V /LANG:XX")]
        [InlineData("/NV4HWND:1 /LANG:EN_US /WLR:w /PLC:HG5G-V")]
        public void BadStartArgumentsAreArgumentError(string arguments)
        {
            // Compared with the valid arguments in the next test, these sets swap /LANG and /PLC,
            // give the unknown language XX, or leave out /HOST. The split keeps "WINDLDR.exe" as
            // the first element, like a real command line.
            Assert.False(NV4Communicator.Instance.InitCommunicator(("WINDLDR.exe " + arguments).Split(' '), window.Form));
            Assert.Equal(NV4IFReturnValue.ArgumentError, NV4Communicator.Instance.ErrorCodeAtInitialize);
        }

        // The start arguments are read, the completion reaches the panel editor, its calls run on
        // the form; activating the visible form asks it for tag info once, though the request
        // outlasts the timer's ticks, and selects the grid's cell again afterwards.
        [Fact]
        public void PanelEditorLinkCarriesCallsAndTheTagInfoRequest()
        {
            window.Start();
            // The panel editor's model for this link.
            GlobalFunctions.PLCType = EnumPLCTypes.FT2A_Touch;
            var editor = new PanelEditor();
            string hostAddress = HostStandIn.Program.FreeAddress("Host"), address = HostStandIn.Program.FreeAddress("WindLDR");
            // The editor instance serves every call, which WCF allows because the class is marked
            // InstanceContextMode.Single.
            var host = new ServiceHost(editor);
            host.AddServiceEndpoint(typeof(INVHost), HostLink.Binding(hostAddress), hostAddress);
            host.Open();
            // The same order as a host's command line: handle, host address, this program's
            // address, model, language and file.
            string[] arguments = { "WINDLDR.exe", "/NV4HWND:12", "/HOST:" + hostAddress, "/WLR:" + address, "/PLC:FT2A Touch", "/LANG:JA_JP", "/FILE:a.cod" };

            // Both calls run on the form's thread. The completion is sent to the host address, so
            // the editor records it.
            Assert.True(window.Run(() => NV4Communicator.Instance.InitCommunicator(arguments, window.Form)));
            window.Run(() => NV4Communicator.Instance.CompleteInitializeWindLDR(window.Form));

            NV4Communicator link = NV4Communicator.Instance;
            // Each value is parsed from its argument: "12", "FT2A Touch", "JA_JP" and "a.cod".
            Assert.Equal("12 FT2A Touch JA_JP a.cod", string.Join(" ", link.NV4Handler, link.PLCName, link.LanguageType, link.OpenFileName));
            Assert.Equal(new[] { NV4IFReturnValue.Success }, editor.Completions);
            // Saved as TagInfo/project.cod; the download below takes that folder.
            Ladder ladder = PanelEditorCallTests.Project("TagInfo", EnumPLCTypes.FT2A_Touch);
            ladder.SymbolTable.Tags.AddRange(new[] { "I0000", "I0001" }.Select(tag => new Tag { Address = tag }));
            ladder.Save(ladder.FileName);
            // Sent through a proxy from the test thread, as the panel editor sends it.
            Assert.Equal(NV4IFReturnValue.Success, HostLink.Connect<IWindLDRServerToNV>(address).DownloadWindLDRProject(Path.GetDirectoryName(ladder.FileName)));
            Assert.Equal(ladder.FileName, MainController.Instance.GetMainProgram().FileName);

            // Loads the project's tags into the grid and selects cell (1, 2), the cell that must
            // be selected again after the editor's request.
            TCEManager.Instance.TCEMain.RefreshTags();
            TCEManager.Instance.TCEMain.SetCurrentCell(1, 2);
            // MainForm_Activated is private, so it is invoked through reflection, on the form's
            // thread, as if the window had been activated.
            window.Run(() => typeof(MainForm).GetMethod("MainForm_Activated", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .Invoke(window.Form, new object[] { null, System.EventArgs.Empty }));
            // Waits at most 50 × 100 ms = 5 s for the first request.
            for (int i = 0; i < 50 && editor.Requests == 0; i++)
            {
                Thread.Sleep(100);
            }
            // Another 500 ms, five more timer ticks, during which a repeated request would be
            // counted.
            Thread.Sleep(500);

            Assert.Equal(1, editor.Requests);
            int row, column;
            TCEManager.Instance.TCEMain.GetCurrentCell(out row, out column);
            // The editor's request moved the grid to (0, 0); "1 2" shows that the earlier cell was
            // selected again.
            Assert.Equal("1 2", row + " " + column);
        }

        // What the server asks of the program's open project.
        [Fact]
        public void ServerCallsReportTheOpenProject()
        {
            // The name has an extension, so Project saves the project as WcfTests/Server.pjw
            // itself.
            Ladder ladder = PanelEditorCallTests.Project("Server.pjw", EnumPLCTypes.HG2G_V, "LOD I0000");
            // Rung 0 is protected, which IsPartProtect reports as true.
            ladder.PartProtectedRung = 0;
            ladder.Subroutines.Add(new Subroutine { Number = 3, Name = "Sub" });
            ladder.UserDefineMacros.Add(new UserDefineMacro { Number = 4, Name = "Macro" });
            ladder.Save(ladder.FileName);
            window.Run(() => window.Form.OpenProject(ladder.FileName));

            Assert.False(window.Run(() => window.Form.IsFBD()));
            Assert.Equal(EnumPLCTypes.HG2G_V, window.Run(() => window.Form.GetPLCType()));
            Assert.True(window.Run(() => window.Form.IsPartProtect()));
            // The main program comes first, with number -1 and an empty name, followed by the
            // subroutines and then the macros.
            Assert.Equal(new[] { "MainProgram -1 ", "Subroutine 3 Sub", "UserDefineMacro 4 Macro" },
                window.Run(() => window.Form.GetProgramInfo()).Select(info => info.Type + " " + info.Number + " " + info.Name));
            // The main program is written next to the project, with the .main extension, and its
            // path is returned.
            string main = window.Run(() => window.Form.WriteMainProgram());
            Assert.Equal(Path.ChangeExtension(ladder.FileName, ".main"), main);
            Assert.Contains("LOD I0000", File.ReadAllText(main));
        }

        [Fact]
        public void ServerExitClosesWithoutAskingToSave()
        {
            window.Start();
            try
            {
                // Marks the project as modified; Dialogs staying empty proves that the exit asked
                // nothing.
                window.Run(() => MainController.Instance.SetModifiedFlag(-1, true));

                window.Run(() => window.Form.ExitWindLDR());

                Assert.False(MainController.Instance.IsProjectModified());
                Assert.True(window.Run(() => window.Form.IsDisposed));
                Assert.Empty(window.Dialogs);
            }
            finally
            {
                // The exit disposed the form, so a new one is started for the next tests.
                PanelEditorCallTests.StartAfterClose(window);
            }
        }

        // WINDLDR.exe started by the stand-in as each host starts it, over WCF.
        [Theory]
        [InlineData("nv4 HG5G-V EN_US IsChanged Exit force", "host: CompleteInitializeWindLDR 0|IsChanged -> 6|Exit -> 0|host: WINDLDR.exe ended, exit code 0")]
        [InlineData("nv4 HG5G-V XX", "host: CompleteInitializeWindLDR 3|host: WINDLDR.exe ended")]
        [InlineData("nv4 FC6A-C16 EN_US Exit force", "host: CompleteInitializeWindLDR 5|Exit -> 0")]
        [InlineData("sub {project} GetPLCType GetProgramInfo Complete ExitWindLDR", "host: RegisterWindLDR net.tcp://|host: CompleteInitializeWindLDR Successful|GetPLCType -> FT1J_Touch|GetProgramInfo -> [{Type=MainProgram Number=-1 Name=}, {Type=Subroutine Number=1 Name=Init}]|host: CloseProgress|Complete -> done|host: WINDLDR.exe ended")]
        public void StandInStartsTheProgramAsItsHostDoes(string arguments, string lines)
        {
            MainWindowFixture.Prepare();
            // The server's project, which the /SUB start opens for the server's calls.
            string project = Path.Combine(Path.GetTempPath(), "server.pjw");
            // Subroutine 1 "Init" is what the expected GetProgramInfo line lists after the main
            // program.
            Ladder ladder = Ladder.Create(EnumPLCTypes.FT1J_Touch);
            ladder.Subroutines.Add(new Subroutine { Number = 1, Name = "Init", Parent = ladder });
            ladder.Save(project);
            arguments = arguments.Replace("{project}", project);
            // Runs HostStandIn.exe from the application folder under mono. UseShellExecute must be
            // false for the output to be redirected.
            var startInfo = new ProcessStartInfo("mono", Path.Combine(MainWindowFixture.AppFolder, "HostStandIn.exe") + " " + arguments)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            };
            string output;
            using (Process standIn = Process.Start(startInfo))
            {
                // The whole output is read before waiting for the exit, so a full pipe cannot
                // block the child while the test waits for it.
                output = standIn.StandardOutput.ReadToEnd();
                standIn.WaitForExit();
            }

            int at = 0;
            // The expected fragments are separated by '|'. Text after a fragment is not checked,
            // so "WINDLDR.exe ended" matches with any exit code.
            foreach (string line in lines.Split('|'))
            {
                // Each search starts where the previous fragment was found, so the fragments must
                // appear in the given order.
                at = output.IndexOf(line, at);
                Assert.True(at >= 0, line + " in " + output);
            }
        }
    }
}
