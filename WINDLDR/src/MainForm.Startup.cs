/*
 * Holds the process entry point, the form constructor, the form's fields and the calls that let an
 * external caller start, query and stop association simulation. Main reads the command line to
 * pick an invoker, runs a licence check for standalone starts, stores global settings, builds the
 * static mainForm and runs the message loop. The constructor reads the invoker stored by Main to
 * decide whether the window starts hidden. The association methods drive simulation through file
 * menu command 5011, the global flags IsSimulationRunning and IsAssociationSimulation, and the
 * shared SimulatorCommunicator. The association timer is started after a successful start or a
 * finished device sync, and is stopped by StopAssociationSimulation.
 */
#region NameSpace References
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using WindLDR.Globals.ResourceManagement;
using DevComponents.DotNetBar;
using DevComponents.DotNetBar.SuperGrid;
using WindLDR.Serialization;
using WindLDR.OutputWindow;
using WindLDR.ValidationController;
using WindLDR.UpDownLoad;
using WindLDR.Globals;
using WindLDR.Globals.Enums;
using WindLDR.Globals.Constants;

using System.ServiceModel;
using WindOINV4.WCFNetNamedPipeService;
using WindLDR.Globals.HelperFunctions;
using System.Security.Policy;
using WindLDR;
using WindLDR.CommonInterfaces;
using WindLDR.Globals.Functions;
using FBCommonInterfaces;


using WindLDR.TagManager;
using WindLDR.ScreenEntityManager;
using WindLDR.CommonInterfaces.TagManager;
using WindLDR.CommonInterfaces.ScreenEntityManager;
using WindLDR.UpDownLoad.SerialPortEventHandler;
using WindLDR.Globals.PLCTypeDependentFunctionalities;
using WindLDR.Globals.MessageHandlers;
#endregion NameSpace References

namespace WINDLDR
{
    public partial class MainForm : DevComponents.DotNetBar.Office2007RibbonForm, IWindLDRServerToNV, IWindLDRServerToWindLDR, IWindLDRServerToSimulator
    {
        #region public Methods

        #region NV4 associationSimulation 
        /// <summary>
        /// Starts simulation for the external caller identified by handle and reports the outcome
        /// in a WindLDRAssociationInit. Success is reported only when command 5011 returns 0,
        /// simulation is flagged running, the startup wait yields true and the communicator
        /// initialises; every other path ends in the rollback block below.
        /// </summary>
        public async System.Threading.Tasks.Task<WindLDRAssociationInit> StartAssociationSimulation(int handle)
        {
            // Starting from UnknownError makes each early return and each unfinished path report
            // failure.
            WindLDRAssociationInit status = new WindLDRAssociationInit
            {
                errcode = NV4IFReturnValue.UnknownError
            };
            // An already running editor-mode simulation is refused before any flag is touched, so
            // the rollback block is skipped and that simulation keeps running.
            if (GlobalFunctions.IsSimulationRunning && mainForm.EditorMode == EnumEditorMode.EditorMode)
            {
                return status;
            }
            if (!PLCTypeDependentFunctionality.Instance.SupportsAssociationSimulationMode())
            {
                // BeginInvoke queues the message box on the form's thread, so this method returns
                // failure without waiting for the user to close it.
                this.BeginInvoke((Action)(() =>
                {
                    MessageBox.Show(this, XMLResourceManager.Default.GetMLString("ERROR_MSG_PLC_NOT_SUPPORTED_ASSOCATION_SIMULATION"), XMLResourceManager.Default.GetMLString("IDS_WINDLDR", "WindLDR"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                }));
                return status;
            }
            try
            {
                // The flag is raised before the command runs and is cleared again by the rollback
                // block if any later step fails.
                GlobalFunctions.IsAssociationSimulation = true;
                // Resetting the handle here makes it start unsignalled for this attempt.
                GlobalFunctions.AssociationWaitHandle.Reset();
                if (MainController.Instance.ExcuteFileMenuCommand(5011) == 0 && GlobalFunctions.IsSimulationRunning)
                {
                    // Awaited, so the caller's thread is not blocked while simulation comes up.
                    bool isStarted = await WaitForAssocationSimulationStartup();
                    // The handle is passed as its decimal text, e.g. 1234 becomes "1234", together
                    // with this form.
                    if (isStarted && CommunicationManager.TCE.SimulatorCommunicator.Instance.InitCommunicator(handle.ToString(), this))
                    {
                        ribbonMain.SelectedRibbonTabItem = ribtabOnline;
                        status.errcode = NV4IFReturnValue.Success;
                        // The pipe names are filled only on success; on failure the caller gets
                        // them unset.
                        status.NamedPipePLCSendServerName = AssociationSimulation.NAMEDPIPE_PLC_SENDSERVER_NAME;
                        status.NamedPipePLCReceiveServerName = AssociationSimulation.NAMEDPIPE_PLC_RECEIVE_SENDSERVER_NAME;
                        // The timer starts last, after every success field has been set.
                        StartAssociationTimer();
                    }
                }
            }
            catch (Exception e)
            {
                // An exception thrown after Success was set, e.g. by StartAssociationTimer, turns
                // the result back into failure here so the rollback still runs.
                status.errcode = NV4IFReturnValue.UnknownError;
                CommonClasses.DataClasses.ErrorLogHandler.ErrorLogHandler.Instance.AddErrorLog(new CommonClasses.DataClasses.ErrorLogHandler.ErrorLog(e.Message, e.StackTrace, WindLDR.Globals.Enums.ErrorType.ApplicationException));
            }
            // Rollback clears the association flag and closes the client proxy even if it was
            // never initialised, and issues command 5011 again only while simulation is still
            // flagged running.
            if (status.errcode != NV4IFReturnValue.Success)
            {
                GlobalFunctions.IsAssociationSimulation = false;
                CommunicationManager.TCE.SimulatorCommunicator.Instance.CloseClientProxy();
                if (GlobalFunctions.IsSimulationRunning)
                {
                    MainController.Instance.ExcuteFileMenuCommand(5011);
                }
            }
            return status;
        }

        /// <summary>
        /// Does nothing unless simulation is flagged running. Whatever happens inside, the finally
        /// block clears IsSimulationRunning and closes the proxy, so an exception while stopping
        /// still leaves the flag false.
        /// </summary>
        public void StopAssociationSimulation()
        {

            if (!GlobalFunctions.IsSimulationRunning)
            {
                return;
            }
            try
            {
                StopAssociationTimer();
                // Command 5011 is issued only in editor mode; in other modes only the timer is
                // stopped.
                if (mainForm.EditorMode == EnumEditorMode.EditorMode)
                {
                    MainController.Instance.ExcuteFileMenuCommand(5011);
                }

            }
            catch (Exception e)
            {
                CommonClasses.DataClasses.ErrorLogHandler.ErrorLogHandler.Instance.AddErrorLog(new CommonClasses.DataClasses.ErrorLogHandler.ErrorLog(e.Message, e.StackTrace, WindLDR.Globals.Enums.ErrorType.ApplicationException));
            }
            finally
            {
                GlobalFunctions.IsSimulationRunning = false;
                CommunicationManager.TCE.SimulatorCommunicator.Instance.CloseClientProxy();
            }
        }

        /// <summary>
        /// Returns a numeric state where the first matching test wins. Worked cases: running in
        /// editor mode with the association flag gives 1. Running in editor mode without the flag
        /// gives 0. Not running with mode Unknown or SimulatorMode gives 0 even with the flag set.
        /// Not running in another mode with the flag set gives 2. Anything else keeps 3.
        /// </summary>
        public int AssociationSimulationState()
        {
            var result = 3; //Simulator not started

            if (GlobalFunctions.IsSimulationRunning && mainForm.EditorMode == EnumEditorMode.EditorMode && GlobalFunctions.IsAssociationSimulation)
                result = 1; //Simulator started
            else if ((GlobalFunctions.IsSimulationRunning && mainForm.EditorMode == EnumEditorMode.EditorMode) || (mainForm.EditorMode == EnumEditorMode.Unknown || mainForm.EditorMode == EnumEditorMode.SimulatorMode))
                result = 0; //Simulator Stopped
            else if (GlobalFunctions.IsAssociationSimulation)
                result = 2; //Simulator Paused

            return result;
        }

        /// <summary>
        /// Restarts the same association timer that a successful start uses.
        /// </summary>
        public void SynchronizeDeviceComplete()
        {
            StartAssociationTimer();
        }
        #endregion NV4 associationSimulation

        #endregion

        #region Private Member Variables
        nint mouseWheelHookID = IntPtr.Zero;

        //Objects of UserControl Home Ribbon
        private WINDLDR.UserControls.Home.Clipboard userCB = new WINDLDR.UserControls.Home.Clipboard();
        private WINDLDR.UserControls.Home.Subroutine userSubR = new WINDLDR.UserControls.Home.Subroutine();
        private WINDLDR.UserControls.Home.Instruction userInstr = new WINDLDR.UserControls.Home.Instruction();
        private WINDLDR.UserControls.Home.Text userText = new WINDLDR.UserControls.Home.Text();
        private WINDLDR.UserControls.Home.Line userLine = new WINDLDR.UserControls.Home.Line();
        private WINDLDR.UserControls.Home.Editing userEditing = new WINDLDR.UserControls.Home.Editing();
        private WINDLDR.UserControls.Home.Bookmark userBookmark = new WINDLDR.UserControls.Home.Bookmark();
        private WINDLDR.UserControls.Home.Find userFind = new WINDLDR.UserControls.Home.Find();
        private WINDLDR.UserControls.Home.Program userPrgm = new WINDLDR.UserControls.Home.Program();
        private WINDLDR.UserControls.Home.Arrange arrangePrgm = new WINDLDR.UserControls.Home.Arrange();
        //Objects of UserControl Online Tab
        private WINDLDR.UserControls.Online.Transfer userTransfer = new WINDLDR.UserControls.Online.Transfer();
        private WINDLDR.UserControls.Online.PLC userPLC = new WINDLDR.UserControls.Online.PLC();
        private WINDLDR.UserControls.Online.Monitors userMonitor = new WINDLDR.UserControls.Online.Monitors();
        private WINDLDR.UserControls.Online.Simulation userSimulation = new WINDLDR.UserControls.Online.Simulation();
        private WINDLDR.UserControls.Online.AS_Interface userASInterface = new WINDLDR.UserControls.Online.AS_Interface();
        private WINDLDR.UserControls.Online.Communication userCommunication = new WINDLDR.UserControls.Online.Communication();
        //Objects of UserControl Configuration Ribbon 
        private WINDLDR.UserControls.Configuration.PLCs UCPLCs = new WINDLDR.UserControls.Configuration.PLCs();
        private WINDLDR.UserControls.Configuration.FunctionAreaSettings UCFunctionalArea = new WINDLDR.UserControls.Configuration.FunctionAreaSettings();
        private WINDLDR.UserControls.Configuration.RemoteIOSlave UCRemoteIOSlave = new WINDLDR.UserControls.Configuration.RemoteIOSlave();
        private WINDLDR.UserControls.Configuration.SDCard USDCard = new WINDLDR.UserControls.Configuration.SDCard();
        //Objects of UserControl View Ribbon 
        private WINDLDR.UserControls.View.Workspace UCWorkspace = new WINDLDR.UserControls.View.Workspace();
        private WINDLDR.UserControls.View.ShowHide UCShowHide = new WINDLDR.UserControls.View.ShowHide();
        private WINDLDR.UserControls.View.Ladder UCLadder = new WINDLDR.UserControls.View.Ladder();
        private WINDLDR.UserControls.View.Font UCFont = new WINDLDR.UserControls.View.Font();
        private WINDLDR.UserControls.View.Zoom UCZoom = new WINDLDR.UserControls.View.Zoom();
        private WINDLDR.UserControls.View.Window UCWindow = new WINDLDR.UserControls.View.Window();


        private FT1AProgramType activeEditor = FT1AProgramType.LADDER_EDITOR;

        /// <summary>
        /// This one provider is handed to Ladder, ScreenManager and FBDScreenEntityManager in the
        /// constructor, so all three work on the same tags.
        /// </summary>
        private ITagProvider tagManager = new WindLDR.TagManager.TagProvider();

        private string monitoringLadderFile = string.Empty;
        private int foundRungIndex = -1;
        List<string> recentlyUsedInstructions = new List<string>();
        private string recentlyUsedPLC = string.Empty;
        bool ToolboxVisibleState = true;
        bool propertySheetVisibleState = true;
        int maxButtonItemWidth = 260;
        Dictionary<Toolbars, bool> toolbarAutoHideStatusTable = new Dictionary<Toolbars, bool>();

        private System.Drawing.Printing.PrintDocument printDocument = new System.Drawing.Printing.PrintDocument();

        System.Collections.ArrayList allBackedupProjects = new System.Collections.ArrayList();

        public Command CommandZoom = new Command();

        bool isConnectionImageShown = true;
        List<TabItem> backupTabItemList = new List<TabItem>();
        string backupSelectedTabName = string.Empty;
        public List<DockContainerItem> WNVGridList = new List<DockContainerItem>();

        private readonly IntPtr HWND_TOP = new IntPtr(0);

        /// <summary>
        /// Read-only static view of openFilePath; no setter exists here.
        /// </summary>
        public static string OpenFilePath
        {
            get
            {
                return openFilePath;
            }
        }

        public CloseReason FormClosingReason
        {
            get { return formClosingReason; }
            set { formClosingReason = value; }
        }
        #endregion

        #region GUI Draw functions

        /// <summary>
        /// 
        /// Constructor of MainForm
        /// 
        /// </summary>
        public MainForm()
        {
            // Must run first, because the following lines use controls it creates, such as the
            // status labels, the bars and the rung buttons.
            InitializeComponent();

            lblStbrSDLED.Click += new EventHandler(lblStbrSDLED_Click);
            lblStbrBATLED.Click += new EventHandler(lblStbrBATLED_Click);

            InitialzeRibbonBarControls();
            // The shared tag provider is assigned before the screen managers are built with it.
            WindLDR.DataClasses.Ladder.TagManager = tagManager;
            screenEntityManager = new WindLDR.ScreenEntityManager.ScreenManager(tagManager);
            fbdScreenManager = new global::FBDScreenManager.FBDScreenEntityManager(tagManager);
            dialogManager = new WindLDR.DialogManager.dialogManager(System.IO.Path.GetDirectoryName(Application.ExecutablePath));
            // The Keys type converter parses shortcut text such as "Shift+Control+Delete" into a
            // key value, which is then cast to eShortcut.
            TypeConverter converter = TypeDescriptor.GetConverter(typeof(Keys));
            ButtonDeleteRung.Shortcuts.Add((eShortcut)converter.ConvertFromInvariantString("Shift+Control+Delete"));
            ButtonInsertRung.Shortcuts.Add((eShortcut)converter.ConvertFromInvariantString("Shift+Control+Insert"));
            // The bars are hidden only at run time, so the designer still shows them.
            if (!DesignMode)
            {
                bar1.Hide();
                bar2.Hide();
                bar3.Hide();
                bar4.Hide();
            }

            // ApplicationInvoker is set in Main before this constructor runs. For these three
            // invokers the form starts minimized, leaves the taskbar and has zero opacity, so it
            // stays invisible.
            if ((GlobalFunctions.ApplicationInvoker == TALVINIAApplications.TE)
                || (GlobalFunctions.ApplicationInvoker == TALVINIAApplications.FPWINPcom)
                || (GlobalFunctions.ApplicationInvoker == TALVINIAApplications.SUB))
            {
                this.WindowState = FormWindowState.Minimized;
                this.ShowInTaskbar = false;
                this.MinimizeBox = false;
                this.Opacity = 0;
                this.MaximizeBox = true;
                this.FormBorderStyle = FormBorderStyle.Sizable;
            }
            else if ((GlobalFunctions.ApplicationInvoker == TALVINIAApplications.Touch) || (GlobalFunctions.ApplicationInvoker == TALVINIAApplications.FT1J))
            {
                this.ShowInTaskbar = false;
                this.Opacity = 0;
            }


            //Assign method to delegate
            WindLDR.DialogManager.HelperFunctions.currentProgramDelegate = new WindLDR.DialogManager.HelperFunctions.CurrentProgramDelegate(DelegateCurrentProgram);
        }

        /// <summary>
        /// A change of element selection refreshes the property sheet for the selected instruction.
        /// </summary>
        private void toolBarService_OnElementSelectionChange(object sender, EventArgs e)
        {
            MainController.Instance.ShowPropertySheetForSelectedInstruction();
        }
        #endregion

        /// <summary>
        /// Windows Forms needs a single-threaded apartment for clipboard, drag-and-drop and common
        /// dialogs.
        /// </summary>
        [STAThread]
        private static void Main()
        {
            // GetCommandLineArgs puts the executable path at index 0, so index 4 used below is the
            // fourth argument after it.
            commandLineArguments = Environment.GetCommandLineArgs();
            bool showWindow = false;
            // The /SHOW: value is compared with "True" ignoring case, e.g. "/SHOW:true" sets
            // showWindow. Without the argument the index is -1 and the window is never hidden by
            // this option.
            int showArgumentIndex = GetArgumentIndex(commandLineArguments, "/SHOW:");
            if (showArgumentIndex != -1)
            {
                showWindow = string.Compare(GetArgumentValue(commandLineArguments[showArgumentIndex]), bool.TrueString, true) == 0;
            }

            // The first matching test picks the invoker, and later tests are skipped. With no
            // match it stays None.
            TALVINIAApplications invoker = TALVINIAApplications.None;
            if (CheckArgument(commandLineArguments, "/WCFHWND:"))
            {
                invoker = TALVINIAApplications.WCFClient;
            }
            else if (CheckArgument(commandLineArguments, "AOU"))
            {
                invoker = TALVINIAApplications.AOU;
            }
            else if (CheckArgument(commandLineArguments, "/NV2HWND:"))
            {
                invoker = TALVINIAApplications.TE;
            }
            else if (commandLineArguments.Any(arg => arg.Trim().StartsWith("/NV4HWND:")))
            {
                // With fewer than five entries the process ends at once, before any UI exists,
                // because index 4 is read next.
                if (commandLineArguments.Length < 5)
                {
                    return;
                }
                // The PLC type is looked up from argument 4 and stored globally before the form
                // exists. It then decides between Touch, FT1J and FPWINPcom.
                GlobalFunctions.PLCType = GlobalFunctions.GetEnumPLCTypeFromPLCName(CommunicationManager.TCE.NV4Communicator.Instance.GetPLCName(commandLineArguments[4]));
                if (GlobalFunctions.IsFT2ATouch(GlobalFunctions.PLCType))
                {
                    invoker = TALVINIAApplications.Touch;
                }
                else if (GlobalFunctions.IsFT1J(GlobalFunctions.PLCType))
                {
                    invoker = TALVINIAApplications.FT1J;
                }
                else
                {
                    invoker = TALVINIAApplications.FPWINPcom;
                }
            }
            else if (CheckArgument(commandLineArguments, "/SUB"))
            {
                invoker = TALVINIAApplications.SUB;
            }
            else if (commandLineArguments.Any(arg => arg.Trim().StartsWith("/NV4SIMUHWND:")))
            {
                invoker = TALVINIAApplications.NV4Simulator;
            }

            try
            {
                // Only None, WCFClient, AOU and NV4Simulator reach the licence check.
                if (invoker != TALVINIAApplications.TE && invoker != TALVINIAApplications.FPWINPcom && invoker != TALVINIAApplications.SUB
                    && invoker != TALVINIAApplications.Touch && invoker != TALVINIAApplications.FT1J)
                {
                    Application.EnableVisualStyles();
                    Application.SetCompatibleTextRenderingDefault(false);
                    // The default of 2 means that a missing KeyCheck.exe ends the process. Exit
                    // code 0 selects full mode, 1 selects trial mode, and any other code also ends
                    // the process.
                    int keyCheckResult = 2;
                    string keyCheckPath = Application.StartupPath + "\\KeyCheck\\KeyCheck.exe";
                    if (System.IO.File.Exists(keyCheckPath))
                    {
                        System.Diagnostics.Process keyCheckProcess = System.Diagnostics.Process.Start(keyCheckPath, "1");
                        // Startup blocks until the checker exits, so its exit code is final.
                        keyCheckProcess.WaitForExit();
                        keyCheckResult = keyCheckProcess.ExitCode;
                    }
                    if (keyCheckResult == 0)
                    {
                        GlobalFunctions.IsApplicationModeTrial = false;
                    }
                    else if (keyCheckResult == 1)
                    {
                        GlobalFunctions.IsApplicationModeTrial = true;
                    }
                    else
                    {
                        return;
                    }
                }
                else if (invoker != TALVINIAApplications.TE)
                {
                    // FPWINPcom, SUB, Touch and FT1J get visual styles without a licence check. TE
                    // gets neither step.
                    Application.EnableVisualStyles();
                    Application.SetCompatibleTextRenderingDefault(false);
                    if (invoker == TALVINIAApplications.SUB || invoker == TALVINIAApplications.Touch || invoker == TALVINIAApplications.FT1J)
                    {
                        // Run only for SUB, Touch and FT1J. The matching Stop sits in the finally
                        // block at the end of Main.
                        DisableKeyborad.Run();
                    }
                }
            }
            catch
            {
                // Any exception during this setup ends the process without a message.
                return;
            }

            // The splash screen appears only for None, AOU and NV4Simulator.
            if (invoker != TALVINIAApplications.WCFClient && invoker != TALVINIAApplications.TE && invoker != TALVINIAApplications.FPWINPcom
                && invoker != TALVINIAApplications.Touch && invoker != TALVINIAApplications.FT1J && invoker != TALVINIAApplications.SUB)
            {
                WindLDR.UserControls.Splash.ShowSplash();
            }

            GetFilePathFromArguments();
            CommonClasses.DataClasses.ErrorLogHandler.ErrorLogHandler.Instance.RegisterErrorLogDelegate();
            // Stored before the form is built, because the constructor reads ApplicationInvoker.
            GlobalFunctions.ApplicationInvoker = invoker;
            // The temporary config path is set before the config is copied and before the form is
            // created.
            Common.Defines.StaticVariables.TCE_REFERENCE_CONFIG_PATH = WindLDR.Serialization.LadderSerialiser.GetTemporaryFolderPath();
            WindLDR.Serialization.LadderSerialiser.CopyConfigToSymbolFactoryFolder();
            // The static mainForm is the instance that the association methods check for its
            // editor mode.
            mainForm = new MainForm();
            mainForm.Invoker = invoker;
            // The form is hidden only when /SHOW: is present with a value other than true.
            if (showArgumentIndex != -1 && !showWindow)
            {
                mainForm.Opacity = 0;
                mainForm.ShowInTaskbar = false;
            }
            try
            {
                // An exception escaping the message loop is logged and written to the console
                // instead of ending the process with an unhandled exception.
                Application.Run(mainForm);
            }
            catch (Exception e)
            {
                CommonClasses.DataClasses.ErrorLogHandler.ErrorLogHandler.Instance.AddErrorLog(new CommonClasses.DataClasses.ErrorLogHandler.ErrorLog(e.Message, e.StackTrace, WindLDR.Globals.Enums.ErrorType.ApplicationException));
                Console.WriteLine("Error in MainForm load: " + e.Message);
            }
            finally
            {
                // Stop runs for every invoker, including those for which Run was never called.
                DisableKeyborad.Stop();
            }
        }
    }
}
