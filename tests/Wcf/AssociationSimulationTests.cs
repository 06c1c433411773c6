using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using CommunicationManager.TCE;
using DevComponents.DotNetBar;
using WindLDR.Globals.Enums;
using WindLDR.Globals.Functions;
using WindLDR.Tests.Program;
using WindOINV4.WCFNetNamedPipeService;
using WINDLDR;
using Xunit;

namespace WindLDR.Tests.Wcf
{
    /// <summary>
    /// The association simulation with the panel editor's simulator and its timer; the host
    /// stand-in plays the simulator.
    /// </summary>
    [Collection(MainWindowCollection.Name)]
    public class AssociationSimulationTests : IDisposable
    {
        private readonly MainWindowFixture window;

        public AssociationSimulationTests(MainWindowFixture window)
        {
            this.window = window;
            window.Dialogs.Clear();
            GlobalFunctions.PLCType = EnumPLCTypes.FC6A_C16;
        }

        /// <summary>
        /// Stops what a test left running, its timer included.
        /// </summary>
        public void Dispose()
        {
            GlobalFunctions.EditorMode = EnumEditorMode.PROGRAM;
            window.Run(() => window.Form.StopAssociationSimulation());
            SimulatorCommunicator.Instance.CloseClientProxy();
            GlobalFunctions.IsAssociationSimulation = GlobalFunctions.IsSimulationPLCError = false;
        }

        private WindLDRAssociationInit Start(int handle)
        {
            return window.Run(() => window.Form.StartAssociationSimulation(handle)).Result;
        }

        private System.Timers.Timer Timer => window.Field<System.Timers.Timer>("associationTimer");

        private static void Until(Func<bool> condition)
        {
            for (int i = 0; i < 50 && !condition(); i++)
            {
                Thread.Sleep(100);
            }
        }

        // Directly (the panel editor's call, in-process here) or at the simulator's start of the
        // program (the end of MainForm_Load), the program connects to the stand-in simulator of the
        // handle and tells it where it serves it, selects the Online tab, runs the simulation and
        // the timer. Stop ends the simulation, the link and the timer.
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void StandInSimulatorIsAssociated(bool atStart)
        {
            var startInfo = new ProcessStartInfo("mono", Path.Combine(MainWindowFixture.AppFolder, "HostStandIn.exe") + " simulator Wait 0 Wait 30000")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            };
            using (Process simulator = Process.Start(startInfo))
            {
                try
                {
                    // It serves once its first operation has run.
                    for (string line = ""; line != null && line != "Wait -> done"; line = simulator.StandardOutput.ReadLine())
                    {
                    }
                    if (atStart)
                    {
                        window.Start("/NV4SIMUHWND:" + simulator.Id, "EN_US");
                    }
                    else
                    {
                        window.Run(() => window.Field<RibbonControl>("ribbonMain").SelectedRibbonTabItem = window.Field<RibbonTabItem>("ribtabHome"));
                        WindLDRAssociationInit init = Start(simulator.Id);
                        Assert.Equal(NV4IFReturnValue.Success, init.errcode);
                        Assert.Equal("PLCSimulationSendServer PLCSimulationReceiveServer", init.NamedPipePLCSendServerName + " " + init.NamedPipePLCReceiveServerName);
                    }

                    Assert.Equal("host: Connect " + HostLink.Setting("SimulatorServer"), simulator.StandardOutput.ReadLine());
                    window.Run(() =>
                    {
                        Assert.Same(window.Field<RibbonTabItem>("ribtabOnline"), window.Field<RibbonControl>("ribbonMain").SelectedRibbonTabItem);
                        Assert.True(Timer.Enabled);
                        Assert.Equal(simulator.Id, SimulatorCommunicator.Instance.SimulatorHandler);
                        Assert.Equal(1, window.Form.AssociationSimulationState());
                        window.Form.StopAssociationSimulation();
                    });
                    Assert.False(GlobalFunctions.IsSimulationRunning);
                    Assert.Equal(0, SimulatorCommunicator.Instance.SimulatorHandler);
                    Assert.False(Timer.Enabled);
                }
                finally
                {
                    simulator.Kill();
                    simulator.WaitForExit();
                    if (atStart)
                    {
                        window.Start();
                    }
                }
            }
        }

        // Refused: a model without the association (its message is queued) and a simulation already
        // running in the editor (not taken over). Rolled back (flag cleared, link closed, no
        // simulation left running): an unreachable simulator, where the simulation had started, and
        // a command that leaves no simulation running.
        [Theory]
        [InlineData(EnumPLCTypes.OpenNet, EnumEditorMode.PROGRAM, false, false, false, "does not support the simulation")]
        [InlineData(EnumPLCTypes.FC6A_C16, EnumEditorMode.PROGRAM, true, false, false, null)]
        [InlineData(EnumPLCTypes.HG5G_V, EnumEditorMode.PROGRAM, false, true, true, null)]
        [InlineData(EnumPLCTypes.FC6A_C16, EnumEditorMode.SimulatorMode, true, true, false, null)]
        public void FailedStartIsUnknownError(EnumPLCTypes plc, EnumEditorMode mode, bool running, bool rolledBack, bool started, string message)
        {
            GlobalFunctions.PLCType = plc;
            GlobalFunctions.EditorMode = mode;
            GlobalFunctions.IsSimulationRunning = running;
            GlobalFunctions.AssociationWaitHandle.Reset();
            // A link from before, which a roll-back closes.
            SimulatorCommunicator.Instance.SimulatorHandler = 5;

            Assert.Equal(NV4IFReturnValue.UnknownError, Start(1).errcode);

            Until(() => message == null || window.Dialogs.Count > 0);
            Assert.Equal(message != null, window.Dialogs.Any(text => text.Contains(message ?? "\n")));
            Assert.False(GlobalFunctions.IsAssociationSimulation);
            Assert.Equal(rolledBack ? 0 : 5, SimulatorCommunicator.Instance.SimulatorHandler);
            Assert.Equal(running && !rolledBack, GlobalFunctions.IsSimulationRunning);
            Assert.Equal(started, GlobalFunctions.AssociationWaitHandle.WaitOne(0));
        }

        [Theory]
        [InlineData(true, EnumEditorMode.PROGRAM, true, 1)]
        [InlineData(true, EnumEditorMode.PROGRAM, false, 0)]
        [InlineData(false, EnumEditorMode.Unknown, true, 0)]
        [InlineData(false, EnumEditorMode.SimulatorMode, true, 0)]
        [InlineData(false, EnumEditorMode.PROGRAM, true, 2)]
        [InlineData(false, EnumEditorMode.PROGRAM, false, 3)]
        public void StateFollowsSimulationModeAndAssociation(bool running, EnumEditorMode mode, bool association, int state)
        {
            GlobalFunctions.IsSimulationRunning = running;
            GlobalFunctions.EditorMode = mode;
            GlobalFunctions.IsAssociationSimulation = association;

            Assert.Equal(state, window.Run(() => window.Form.AssociationSimulationState()));
        }

        // A tick with a PLC error, or without a simulator it can prove alive (under Mono none: the
        // user32 look-up of its process throws, so this live process counts as ended), queues the
        // stop; the error also queues its message.
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void TimerTickStopsTheAssociation(bool plcError)
        {
            GlobalFunctions.IsSimulationRunning = true;
            window.Run(() => window.Form.StartAssociationTimer());
            SimulatorCommunicator.Instance.SimulatorHandler = Process.GetCurrentProcess().Id;
            GlobalFunctions.IsSimulationPLCError = plcError;

            typeof(MainForm).GetMethod("AssociationTimer_Tick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(window.Form, new object[] { null, EventArgs.Empty });

            Until(() => !GlobalFunctions.IsSimulationRunning && window.Dialogs.Count == (plcError ? 1 : 0));
            Assert.False(GlobalFunctions.IsSimulationRunning);
            Assert.Equal(0, SimulatorCommunicator.Instance.SimulatorHandler);
            Assert.False(Timer.Enabled);
            Assert.Equal(plcError, window.Dialogs.Any(text => text.Contains("communication with the PLC")));
        }
    }
}
