using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Timers;
using System.Windows.Forms;
using CommonClasses.DataClasses.ErrorLogHandler;
using CommonInterfaces;
using CommunicationManager.TCE;
using WindLDR.CommonInterfaces.RungManagement;
using WindLDR.CommonInterfaces.TagManager;
using WindLDR.ConfigurationManagement;
using WindLDR.DataClasses;
using WindLDR.Globals.Enums;
using WindLDR.Globals.Functions;
using WindLDR.Globals.INIFileHandler;
using WindLDR.Globals.Objects;
using WindLDR.Globals.PLCCommunication;
using WindLDR.Globals.PLCTypeDependentFunctionalities;
using WindLDR.Globals.ResourceManagement;
using WindLDR.Globals.Structures;
using WindLDR.LadderCompiler;
using WindLDR.MessageHandler;
using WindLDR.Serialization;

namespace WINDLDR
{
    /// <summary>
    /// The controller of the open project; Instance is the one of the current PLC family. The
    /// project, its modified flag and the addresses its function area settings reserve are static,
    /// so they stay when the family changes.
    /// </summary>
    public abstract class MainController
    {
        // File menu commands that open a document or link of the shipped [Help] settings.
        private static readonly Dictionary<int, string> HelpKeys = new Dictionary<int, string>
        {
            { 9009, "RevisionHistory" }, { 10030, "USBDriver" }, { 10031, "Readme" },
            { 10033, "SoftwareRegistration" }, { 10034, "DownloadCenter" }, { 10035, "ContactUs" }
        };

        private static MainController instance;
        private static Ladder program;
        private static bool modified;
        private static System.Timers.Timer exitTimer;

        /// <summary>
        /// The main window, which shows the open program.
        /// </summary>
        internal static MainForm MainWindow { get; set; }

        public static MainController Instance
        {
            get
            {
                EnumPLCTypes type = GlobalFunctions.PLCType;
                Type family = GlobalFunctions.IsHGxG_V(type) ? typeof(LDRHGxGMainController)
                    : GlobalFunctions.IsFT1J(type) ? typeof(LDRFT1JMainController)
                    : GlobalFunctions.IsFT2ATouch(type) ? typeof(LDRFT2ATouchMainController) : typeof(LDRMainController);
                if (instance?.GetType() != family)
                {
                    instance = (MainController)Activator.CreateInstance(family);
                }
                return instance;
            }
        }

        public ProjectState CurrentFileState { get; set; }

        private static CommunicationDataSerializer CommunicationData
        {
            get { return new CommunicationDataSerializer("WINDLDR.ini", "Talvinia", GlobalFunctions.GetWindLDRFolderName()); }
        }

        [DllImport("user32.dll")]
        public static extern uint GetWindowThreadProcessId(IntPtr hWnd, out int processId);

        /// <summary>
        /// The open program, null when none is open.
        /// </summary>
        public IProgramEditor GetMainProgram()
        {
            return program;
        }

        public bool IsProjectModified()
        {
            return modified;
        }

        public void SetModifiedFlag(int programId, bool modified)
        {
            MainController.modified = modified;
            MainWindow?.ScreenManager.DelegateEnableUndoMenuItem?.Invoke();
        }

        public ISymbolTable CreateSymbolTable(int symbolTableId)
        {
            return new SymbolTable { SymbolTableID = symbolTableId };
        }

        /// <summary>
        /// SizeOverError past the model's maximum program size, OtherError when the last compile had
        /// errors, else Normal.
        /// </summary>
        public MainForm.PROGRAM_SIZE_STATUS GetProgramErrorStatus()
        {
            long size = program.ProgramSize * (PLCTypeDependentFunctionality.Instance.GetMnemonicsAddressUnit() == EnumMnemonicsAddressUnit.Byte ? 2 : 1);
            if (size > MainForm.GetMaxProgramSize(program.Plc.FunctionAreaSettings))
            {
                return MainForm.PROGRAM_SIZE_STATUS.SizeOverError;
            }
            return MessageHandler.Messages.HasErrors ? MainForm.PROGRAM_SIZE_STATUS.OtherError : MainForm.PROGRAM_SIZE_STATUS.Normal;
        }

        /// <summary>
        /// Runs a file menu command; 0 on success.
        /// </summary>
        public int ExcuteFileMenuCommand(int commandId, int[] parameters = null)
        {
            string helpKey;
            switch (commandId)
            {
                case 2000:
                    Open(Ladder.Create(GlobalFunctions.PLCType));
                    return 0;
                case 5000:
                    GlobalFunctions.EditorMode = EnumEditorMode.PROGRAM;
                    break;
                case 5011:
                    PLCSimulation.Toggle();
                    break;
                case 9037:
                    if (program == null)
                    {
                        return 1;
                    }
                    MessageBox.Show(MainWindow, string.Format(
                        XMLResourceManager.Default.GetMLString("PROJECT_PROPERTIES_0", "File name: {0}\nPLC model: {1}\nProgram size: {2}\nRungs: {3}"),
                        program.FileName, GlobalFunctions.GetPLCName(program.Plc.PLCType), program.ProgramSize, program.Rungs.Count),
                        XMLResourceManager.Default.GetMLString("PROJECT_PROPERTIES", "Project Properties"));
                    return 0;
                case 10032:
                    AssemblyName assembly = Assembly.GetExecutingAssembly().GetName();
                    MessageBox.Show(MainWindow, assembly.Name + " " + assembly.Version, XMLResourceManager.Default.GetMLString("VERSION_INFORMATION", "Version Information"));
                    return 0;
                default:
                    return HelpKeys.TryGetValue(commandId, out helpKey) ? OpenHelp(helpKey) : 1;
            }
            MainWindow?.EnableDisableControls();
            return 0;
        }

        /// <summary>
        /// Opens a project file (.pjw); false for another extension or a file that cannot be read.
        /// </summary>
        public bool OpenFile(string extension, string filePath)
        {
            return string.Equals(extension, ".pjw", StringComparison.OrdinalIgnoreCase) && OpenProjectFile(filePath, false);
        }

        /// <summary>
        /// Opens a project file and makes its model the current one; a recovered backup keeps no file
        /// name, as it has no save location yet. False when the file cannot be read.
        /// </summary>
        public bool OpenProjectFile(string filePath, bool isBackup)
        {
            Ladder ladder = TryLoad(filePath);
            if (ladder == null)
            {
                return false;
            }
            if (isBackup)
            {
                ladder.FileName = null;
            }
            GlobalFunctions.PLCType = ladder.Plc.PLCType;
            Open(ladder);
            return true;
        }

        /// <summary>
        /// Asks whether to recover; on Yes opens the newest backup and returns true.
        /// </summary>
        public bool ShowProjectRecoveryDialog(ArrayList backedUpProjects)
        {
            List<string> files = backedUpProjects.Cast<string>().OrderBy(File.GetLastWriteTimeUtc).ToList();
            string text = XMLResourceManager.Default.GetMLString("PROJECT_RECOVERY_0", "Backups of unsaved projects were found:\n{0}\n\nOpen the newest one?");
            return MessageBox.Show(MainWindow, string.Format(text, string.Join("\n", files)), XMLResourceManager.Default.GetMLString("IDS_WINDLDR", "WindLDR"),
                MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes && OpenProjectFile(files.Last(), true);
        }

        public void CloseCurrentProject(int programId, CloseReason reason)
        {
            ReInitalizeInstanceValue();
            MainWindow?.CloseDocuments();
            MainWindow?.EnableDisableControls();
        }

        /// <summary>
        /// Forgets the open project.
        /// </summary>
        public void ReInitalizeInstanceValue()
        {
            if (program != null)
            {
                Ladder.TagManager?.DeleteSymbolTable(program.SymbolTable.SymbolTableID);
            }
            program = null;
            modified = false;
            GlobalFunctions.EditorMode = EnumEditorMode.Unknown;
        }

        /// <summary>
        /// Replaces the program's rungs and tags with those of an FT1A project file.
        /// </summary>
        public void ReadFT1AProject(string path, ILadder target)
        {
            Ladder source = Ladder.Load(path), ladder = (Ladder)target;
            ladder.Rungs.Clear();
            ladder.Rungs.AddRange(source.Rungs);
            ladder.SymbolTable.Tags.Clear();
            ladder.SymbolTable.Tags.AddRange(source.SymbolTable.Tags);
            MainWindow?.GetActiveDocument()?.Invalidate();
        }

        /// <summary>
        /// Compiles the open program again with the addresses that its function area settings
        /// reserve now, which the compile warns about.
        /// </summary>
        public void ReplaceDeviceAddressList()
        {
            Compiler.Compile(program, program.Plc.FunctionAreaSettings.GetUsedDeviceAddress(program));
        }

        /// <summary>
        /// Reads the connection settings of the current model from the user INI.
        /// </summary>
        public void InitializeCommunicationManager()
        {
            GlobalObjects.CommSettings = CommunicationSettings.GetInstance(GlobalFunctions.PLCType);
            CommunicationData.Read(GlobalFunctions.PLCType, GlobalObjects.CommSettings);
        }

        /// <summary>
        /// Saves the connection settings in the user INI.
        /// </summary>
        public void UpdateCommunicationSettings()
        {
            CommunicationData.Write(GlobalObjects.CommSettings);
        }

        /// <summary>
        /// Opens the program that the configurator named, or a new one when it named none.
        /// </summary>
        public void SupplyHandleInformationToWCF(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                ExcuteFileMenuCommand(2000);
            }
            else
            {
                OpenFile(Path.GetExtension(filePath), filePath);
            }
        }

        /// <summary>
        /// The quick access toolbar shows the ribbon's own items, whose texts follow the language
        /// already.
        /// </summary>
        public void UpdateQATDisplayForMultilingual()
        {
        }

        /// <summary>
        /// The program has no instruction selection to show properties of.
        /// </summary>
        public void ShowPropertySheetForSelectedInstruction()
        {
        }

        public void ActivatePrintPreview()
        {
            PrintPreviewService.Activate();
        }

        /// <summary>
        /// Checks every second whether the panel editor still runs.
        /// </summary>
        public void SetWindLDRExitTimer(ElapsedEventHandler handler)
        {
            exitTimer = new System.Timers.Timer(1000);
            exitTimer.Elapsed += handler;
            exitTimer.Start();
        }

        /// <summary>
        /// Ends the program when the panel editor's process (NV4Handler, its id) has ended.
        /// </summary>
        public void nv4Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            int processId;
            try
            {
                if (int.TryParse(NV4Communicator.Instance.NV4Handler, out processId))
                {
                    using (Process process = Process.GetProcessById(processId))
                    {
                        if (!process.HasExited)
                        {
                            return;
                        }
                    }
                }
            }
            catch (ArgumentException)
            {
                // No process has the id.
            }
            exitTimer.Stop();
            MainWindow.BeginInvoke(new Action(Application.Exit));
        }

        /// <summary>
        /// Makes the program the open one: program mode, its temporary folder, its symbol table
        /// registered, the reserved addresses taken, compiled and shown.
        /// </summary>
        protected void Open(Ladder ladder)
        {
            program = ladder;
            modified = false;
            GlobalFunctions.EditorMode = EnumEditorMode.PROGRAM;
            GlobalFunctions.ProjectTemporaryFolderPath = Directory.CreateDirectory(
                Path.Combine(LadderSerialiser.TempFolderPath, "Project" + Process.GetCurrentProcess().Id)).FullName;
            Ladder.TagManager?.AddSymbolTable(ladder.SymbolTable);
            ReplaceDeviceAddressList();
            MainWindow?.CloseDocuments();
            MainWindow?.OpenDocument(ladder);
            MainWindow?.EnableDisableControls();
        }

        /// <summary>
        /// Opens the project file and tells whether it compiled without errors.
        /// </summary>
        protected bool Download(string projectCodPath)
        {
            Open(Ladder.Load(projectCodPath));
            return !MessageHandler.Messages.HasErrors;
        }

        /// <summary>
        /// Saves the open project under the name; false when it cannot be written.
        /// </summary>
        public bool SaveProject(string fileName)
        {
            try
            {
                program.Save(fileName);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                return false;
            }
            SetModifiedFlag(-1, false);
            return true;
        }

        /// <summary>
        /// Opens the file the panel editor named, or a new project of the current model when it
        /// named none; false when the file cannot be read.
        /// </summary>
        public bool OpenNV4File()
        {
            string path = NV4Communicator.Instance.OpenFileName;
            Ladder ladder = string.IsNullOrEmpty(path) ? Ladder.Create(GlobalFunctions.PLCType) : TryLoad(path);
            if (ladder != null)
            {
                Open(ladder);
            }
            return ladder != null;
        }

        /// <summary>
        /// Deletes the open project's temporary folder.
        /// </summary>
        public void DeleteTemporaryFolders()
        {
            string folder = GlobalFunctions.ProjectTemporaryFolderPath;
            if (folder != null && Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
        }

        private static Ladder TryLoad(string path)
        {
            Ladder ladder = null;
            HostLink.Try(() => ladder = Ladder.Load(path));
            return ladder;
        }

        /// <summary>
        /// Opens the document (under the program's Help folder) or link that the shipped [Help]
        /// setting names; 1 when the setting or the document is missing or nothing opens it.
        /// </summary>
        private static int OpenHelp(string key)
        {
            string target = INICollection.Instance.GetINIFile(LadderSerialiser.GetINIFilePath(true)).ReadValue("Help", key, string.Empty);
            if (!target.Contains("://"))
            {
                target = Path.Combine(ConfigurationManager.ApplicationPath, "Help", target);
                if (!File.Exists(target))
                {
                    return 1;
                }
            }
            // Mono's shell execute does not hand documents to xdg-open, so it is run directly there.
            try
            {
                Process.Start(Environment.OSVersion.Platform == PlatformID.Unix
                    ? new ProcessStartInfo("xdg-open", "\"" + target + "\"") { UseShellExecute = false }
                    : new ProcessStartInfo(target) { UseShellExecute = true })?.Dispose();
                return 0;
            }
            catch (Win32Exception e)
            {
                // No program opens it (e.g. no xdg-open).
                ErrorLogHandler.Instance.AddErrorLog(new ErrorLog(e.Message, e.StackTrace, ErrorType.Error));
                return 1;
            }
        }
    }
}
