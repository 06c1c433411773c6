using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml.Linq;
using CommunicationManager.TCE;
using DevComponents.DotNetBar;
using WindLDR.CommonInterfaces;
using WindLDR.CommonInterfaces.TagManager;
using WindLDR.DataClasses;
using WindLDR.Forms;
using WindLDR.Globals.Enums;
using WindLDR.Globals.Functions;
using WindLDR.Globals.INIFileHandler;
using WindLDR.Globals.ResourceManagement;
using WindLDR.ScriptManager;
using WindLDR.ScriptManager.Dialogs;
using WindLDR.Serialization;
using WindLDR.ServilceActivity;
using WindOINV4.WCFNetNamedPipeService;

namespace WINDLDR
{
    public partial class MainForm
    {
        /// <summary>
        /// State of the program-size bar.
        /// </summary>
        public enum PROGRAM_SIZE_STATUS
        {
            Normal,
            Initial,
            SizeOverError,
            OtherError
        }

        private static MainForm mainForm;
        private static string[] commandLineArguments;
        private static string openFilePath;

        private CloseReason formClosingReason;
        private TALVINIAApplications invoker;
        private WindLDR.ScreenEntityManager.ScreenManager screenEntityManager;
        private FBDScreenManager.FBDScreenEntityManager fbdScreenManager;
        private WindLDR.DialogManager.dialogManager dialogManager;
        private INICollection iniCollection;
        private INIFile windLDRIniFile;
        private string selectedPLCType;
        private ToolBarService toolBarService;
        private List<string> defaultQATItems;
        private ScriptService scriptService;
        private EnumPLCTypes enumPLCTypes;
        private WCFCommunicator wcfCommunicator;
        private IComCommunicator WCFIComCommunicator;
        private IComCommunicator NV2IComCommunicator;
        private bool skipOnlineEditCautionForFC4A;
        private bool skipGeneralOnlineEditCaution;
        private volatile bool execGetTagInfoTimer;
        private bool showMainFormFlg;
        private System.Threading.Timer timerGetTagInfo;
        private System.Timers.Timer associationTimer;

        public TALVINIAApplications Invoker
        {
            get { return invoker; }
            set { invoker = value; }
        }

        public EnumEditorMode EditorMode => GlobalFunctions.EditorMode;

        public ITagProvider TagManager => tagManager;

        public WindLDR.ScreenEntityManager.ScreenManager ScreenManager => screenEntityManager;

        public InfoWindow InfoWindow => infoWindow;

        public TagCommentEditorWindow TagCommentEditorWindow => tagCommentEditorWindow;

        public string RecentlyUsedPLC => recentlyUsedPLC;

        public List<string> RecentlyUsedInstructions => recentlyUsedInstructions;

        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        private static extern IntPtr SendMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Index of the first argument after the program's path that starts with the prefix, -1 when
        /// there is none.
        /// </summary>
        private static int GetArgumentIndex(string[] arguments, string prefix)
        {
            return Array.FindIndex(arguments, 1, argument => argument.Trim().StartsWith(prefix));
        }

        /// <summary>
        /// The text after the first ':' of "/KEY:value".
        /// </summary>
        private static string GetArgumentValue(string argument)
        {
            return argument.Substring(argument.IndexOf(':') + 1);
        }

        private static bool CheckArgument(string[] arguments, string value)
        {
            return GetArgumentIndex(arguments, value) != -1;
        }

        /// <summary>
        /// The project to open at start: the first argument that names an existing file (a project
        /// opened from the file manager), else none. The configurator's /PRGFILE: is read by
        /// MainForm_Load.
        /// </summary>
        private static void GetFilePathFromArguments()
        {
            openFilePath = commandLineArguments.Skip(1).FirstOrDefault(File.Exists) ?? string.Empty;
        }

        /// <summary>
        /// Starts the association with the simulator whose handle /NV4SIMUHWND:&lt;handle&gt; gives.
        /// </summary>
        public Task<WindLDRAssociationInit> StartAssociationSimulation()
        {
            int index = GetArgumentIndex(commandLineArguments, "/NV4SIMUHWND:");
            return StartAssociationSimulation(int.Parse(GetArgumentValue(commandLineArguments[index])));
        }

        /// <summary>
        /// Waits on a worker thread, at most 5 seconds, for the simulation to signal its start.
        /// </summary>
        private Task<bool> WaitForAssocationSimulationStartup()
        {
            return Task.Run(() => GlobalFunctions.AssociationWaitHandle.WaitOne(5000));
        }

        private int DownloadWindlDRProjectForHGxG_V(string pathName)
        {
            // As for the FT2A Touch, a false result is reported as LadderCompileError.
            string projectCodPath = Path.Combine(pathName, "project.cod");
            return (MainController.Instance as LDRHGxGMainController).DownloadWindlDRProjectForHGxG_V(projectCodPath)
                ? NV4IFReturnValue.Success : NV4IFReturnValue.LadderCompileError;
        }

        /// <summary>
        /// The document of the selected tab, null when no document is open.
        /// </summary>
        public LDRDocument GetActiveDocument()
        {
            return tabStrip1.SelectedTab?.AttachedControl as LDRDocument;
        }

        /// <summary>
        /// Shows a program's main diagram in a new document tab and selects it.
        /// </summary>
        internal void OpenDocument(Ladder program)
        {
            var document = new LDRDocument { Dock = DockStyle.Fill, DiagramID = 0 };
            document.ShowRungs(program.Rungs);
            documentArea.Controls.Add(document);
            document.BringToFront();
            var tab = new TabItem
            {
                Text = Path.GetFileName(program.FileName) ?? XMLResourceManager.Default.GetMLString("UNTITLED", "Untitled"),
                AttachedControl = document
            };
            tabStrip1.Tabs.Add(tab);
            tabStrip1.SelectedTab = tab;
        }

        internal void CloseDocuments()
        {
            foreach (TabItem tab in tabStrip1.Tabs)
            {
                tab.AttachedControl.Dispose();
            }
            tabStrip1.Tabs.Clear();
        }

        /// <summary>
        /// Makes the window visible in the state. With skipTagInfo the activation does not ask the
        /// panel editor for tag info. ShowInTaskbar stays as the constructor set it: changing it
        /// recreates the window, which under Mono raises Load again.
        /// </summary>
        public void ShowMainForm(FormWindowState windowState, bool skipTagInfo, bool topMost)
        {
            showMainFormFlg = skipTagInfo;
            TopMost = topMost;
            Opacity = 1;
            WindowState = windowState;
            Show();
            Activate();
        }

        /// <summary>
        /// A close by the panel editor's CloseWindLDRWindow (UserClosing) only hides the window as
        /// the constructor does, so the program goes on serving the panel editor; its
        /// ExitWindLDRProcess (FormOwnerClosing) and every other close end the program.
        /// </summary>
        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if ((FormClosingReason == CloseReason.UserClosing) && IsHostedByPanelEditor)
            {
                e.Cancel = true;
                Opacity = 0;
            }
            // Read once: a later Application.Exit (the panel editor has ended) must not be cancelled.
            FormClosingReason = CloseReason.None;
        }

        public void ShowTabPage(LDRDocument document)
        {
            tabStrip1.SelectedTab = tabStrip1.Tabs.First(tab => tab.AttachedControl == document);
        }

        /// <summary>
        /// Brings the selected tab's document to the front, and the ribbon follows its kind.
        /// </summary>
        private void SyncronizeTab()
        {
            GetActiveDocument()?.BringToFront();
            EnableDisableControls();
        }

        private void InitialzeRibbonBarControls()
        {
            RibSubroutine.Items.AddRange(new BaseItem[] { userSubR.btnSubMenuNewUserDefinedMacro, userSubR.btnSubMenuImportUserDefinedMacro });
            MainController.MainWindow = this;
        }

        private void lblStbrSDLED_Click(object sender, EventArgs e)
        {
            MessageBox.Show(this, XMLResourceManager.Default.GetMLString("STATUS_SD_LED", "The SD LED shows the SD memory card status of the PLC while it is monitored."), lblStbrSDLED.Text);
        }

        private void lblStbrBATLED_Click(object sender, EventArgs e)
        {
            MessageBox.Show(this, XMLResourceManager.Default.GetMLString("STATUS_BAT_LED", "The BAT LED shows the battery status of the PLC while it is monitored."), lblStbrBATLED.Text);
        }

        /// <summary>
        /// The title names the trial mode.
        /// </summary>
        private void SetModeOfApplicatin()
        {
            Text = Application.ProductName + (GlobalFunctions.IsApplicationModeTrial ? " - " + XMLResourceManager.Default.GetMLString("TRIAL_MODE", "Trial Mode") : string.Empty);
        }

        private void ReadProgramTypeFromWindLDRIni()
        {
            GlobalFunctions.ProgramType = (FT1AProgramType)GlobalFunctions.ParseValueGenericObject(
                windLDRIniFile.ReadValue("Preferences", "ProgramType", FT1AProgramType.LimitedProgram.ToString()), typeof(FT1AProgramType));
        }

        /// <summary>
        /// The options of the user INI, and the texts of the UI language (a Languages name, whose
        /// first two letters name the strings file).
        /// </summary>
        private void InitWindLDROptionData(string uiLanguage)
        {
            XMLResourceManager.SetLanguage(uiLanguage.Substring(0, 2));
            WindLDROptions.WindLDROptionsData = new WindLDROptionsData
            {
                LadderPreferences = new LadderPreferences
                {
                    IsTagNameAutoCompleteChecked = windLDRIniFile.ReadValue("LadderPreferences", "TagNameAutoComplete", true),
                    NumberOfColumns = windLDRIniFile.ReadValue("LadderPreferences", "NumberOfColumns", 10),
                    LineWidth = windLDRIniFile.ReadValue("LadderPreferences", "LineWidth", 1),
                    CommentLines = windLDRIniFile.ReadValue("LadderPreferences", "CommentLines", 2)
                }
            };
        }

        private void InitToolBarSerivce()
        {
            toolBarService = new ToolBarService(this);
            toolBarService.OnElementSelectionChange += toolBarService_OnElementSelectionChange;
        }

        /// <summary>
        /// The script editor opens at the size of [ScriptFormat] (0: its default size).
        /// </summary>
        private void ReadScriptFormatSettingData(INIFile iniFile)
        {
            ScriptEditorDialog.scriptEditorformWidth = iniFile.ReadValue("ScriptFormat", "Width", 0);
            ScriptEditorDialog.scriptEditorformHeight = iniFile.ReadValue("ScriptFormat", "Height", 0);
        }

        private void readSnapToGridData()
        {
            WindLDROptions.WindLDROptionsData.FbdPreferences.SnapToGrid = windLDRIniFile.ReadValue("FBDPreferences", "SnapToGrid", true);
        }

        private void ReadPageBoundryDisplayData()
        {
            WindLDROptions.WindLDROptionsData.LadderPreferences.ShowPageBoundary = windLDRIniFile.ReadValue("Display", "PageBoundary", false);
        }

        /// <summary>
        /// Replaces the model with the first one that the ApplicationInfo section enables; false when
        /// it enables none.
        /// </summary>
        private bool SetPLCTypeFromApplicationInfo(string sectionName)
        {
            INIFile applicationInfo = GlobalFunctions.WindLDRApplicationIni;
            string plcName = applicationInfo.Sections[sectionName].KeyValuePair.Keys.FirstOrDefault(name => applicationInfo.ReadValue(sectionName, name, false));
            if (plcName == null)
            {
                return false;
            }
            selectedPLCType = plcName;
            GlobalFunctions.PLCType = GlobalFunctions.GetEnumPLCTypeFromPLCName(plcName);
            return true;
        }

        private void ShowErrorMessageForApplicationInfo()
        {
            MessageBox.Show(this, XMLResourceManager.Default.GetMLString("ERROR_MSG_APPLICATION_INFO", "The application information file is missing or damaged. Please install the program again."),
                XMLResourceManager.Default.GetMLString("IDS_WINDLDR", Application.ProductName), MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// The ribbon's texts from the strings, keyed by the tab's, group's or item's name.
        /// </summary>
        private void UpdateRibbonMenuStrings()
        {
            XMLResourceManager strings = XMLResourceManager.Default;
            foreach (RibbonTabItem tab in ribbonMain.Items)
            {
                tab.Text = strings.GetMLString(tab.Name, tab.Text);
                foreach (RibbonBar bar in tab.Panel.Controls)
                {
                    bar.Text = strings.GetMLString(bar.Name, bar.Text);
                    foreach (BaseItem item in bar.Items)
                    {
                        item.Text = strings.GetMLString(item.Name, item.Text);
                    }
                }
            }
        }

        /// <summary>
        /// The panel editor saves its projects itself (SaveWindLDRProjectAs), so Save As is hidden
        /// when it hosts the program.
        /// </summary>
        private void InitializeSaveAsButton()
        {
            btnSaveAs.Visible = !IsHostedByPanelEditor;
        }

        /// <summary>
        /// One of the panel editors (NV4, NV4_FT2J, NV4_FT1J) started the program.
        /// </summary>
        private bool IsHostedByPanelEditor
        {
            get { return invoker == TALVINIAApplications.NV4 || invoker == TALVINIAApplications.NV4_FT2J || invoker == TALVINIAApplications.NV4_FT1J; }
        }

        /// <summary>
        /// Saves the open project under a name the user chooses.
        /// </summary>
        private void btnSaveAs_Click(object sender, EventArgs e)
        {
            using (var dialog = new SaveFileDialog { Filter = "*.pjw|*.pjw" })
            {
                if (MainController.Instance.GetMainProgram() != null && dialog.ShowDialog(this) == DialogResult.OK)
                {
                    MainController.Instance.SaveProject(dialog.FileName);
                }
            }
        }

        /// <summary>
        /// The status bar's texts in the UI language, keyed by the item's name.
        /// </summary>
        private void ChangeUILanguage()
        {
            foreach (BaseItem item in MainStatusBar.Items)
            {
                item.Text = XMLResourceManager.Default.GetMLString(item.Name, item.Text);
            }
        }

        /// <summary>
        /// The recent files ([RecentFiles] File1, File2, ...) as buttons that open them.
        /// </summary>
        private void LoadFileHistory()
        {
            string path;
            for (int i = 1; (path = windLDRIniFile.ReadValue("RecentFiles", "File" + i, string.Empty)).Length > 0; i++)
            {
                var button = new ButtonItem(path, Path.GetFileName(path));
                button.Click += (sender, e) => OpenProject(((ButtonItem)sender).Name);
                recentFilesBar.Items.Add(button);
            }
        }

        /// <summary>
        /// Shows the status bar items that [StatusBar] does not turn off (key: the item's name).
        /// </summary>
        private void LoadStatusbarStateFromINI()
        {
            foreach (BaseItem item in MainStatusBar.Items)
            {
                item.Visible = windLDRIniFile.ReadValue("StatusBar", item.Name, true);
            }
        }

        /// <summary>
        /// The status bar's context menu shows or hides each item and keeps the choice in [StatusBar].
        /// </summary>
        private void InitializeStatusBarContextMenu()
        {
            var menu = new ContextMenuStrip();
            foreach (BaseItem item in MainStatusBar.Items)
            {
                var entry = new ToolStripMenuItem(item.Text) { Checked = item.Visible, CheckOnClick = true };
                entry.CheckedChanged += (sender, e) =>
                {
                    item.Visible = entry.Checked;
                    windLDRIniFile.WriteValue("StatusBar", item.Name, entry.Checked ? "1" : "0");
                };
                menu.Items.Add(entry);
            }
            MainStatusBar.ContextMenuStrip = menu;
        }

        private void InitializeApplicationmenuTooltip()
        {
            ribtabFile.Tooltip = XMLResourceManager.Default.GetMLString("APPLICATION_MENU_TOOLTIP", "New project, recent files and help");
        }

        private void LoadAutoCommentImportSettingsFromINI()
        {
            WindLDROptions.WindLDROptionsData.AutoCommentImport = windLDRIniFile.ReadValue("WindLDROptions", "AutoCommentImport", false);
        }

        /// <summary>
        /// The dialogs reach the program of the active document through this delegate (the
        /// constructor sets it too).
        /// </summary>
        private void InitializeCommonDialogDelegate()
        {
            WindLDR.DialogManager.HelperFunctions.currentProgramDelegate = DelegateCurrentProgram;
        }

        /// <summary>
        /// Each window of Layout.xml (&lt;Window Name Visible Size/&gt;) gets its visibility and its
        /// size: the height of a bottom window, the width of a side one.
        /// </summary>
        private void LoadLayout()
        {
            foreach (XElement window in XDocument.Load(LadderSerialiser.LayoutFilePath).Root.Elements("Window"))
            {
                Control control = Controls.Find((string)window.Attribute("Name"), true)[0];
                control.Visible = (bool)window.Attribute("Visible");
                if (control.Dock == DockStyle.Bottom)
                {
                    control.Height = (int)window.Attribute("Size");
                }
                else
                {
                    control.Width = (int)window.Attribute("Size");
                }
            }
        }

        private void InitMainFormForWCF()
        {
            WCFIComCommunicator = wcfCommunicator = new WCFCommunicator(this, commandLineArguments);
        }

        private void InitCommuncationForNV2()
        {
            NV2IComCommunicator = new NV2Communicator(this, commandLineArguments);
        }

        /// <summary>
        /// The documents show the program read-only, so there is no edit to undo or redo.
        /// </summary>
        private void EnableDisableUndoRedoToolstripButtons()
        {
            btnUndo.Enabled = btnRedo.Enabled = false;
        }

        private void UpdateLadderPreferencesOnMainForm()
        {
            LadderPreferences preferences = WindLDROptions.WindLDROptionsData.LadderPreferences;
            IntInputNoOfColumns.Value = preferences.NumberOfColumns;
            IntInputLineWidth.Value = preferences.LineWidth;
            IntInputCommentLines.Value = preferences.CommentLines;
        }

        /// <summary>
        /// The update is offered for the models whose expansion module software is shipped.
        /// </summary>
        private void UpdateSystemProgramUpdateButton()
        {
            btnSystemProgramUpdate.Enabled = Enum.GetValues(typeof(EnumModuleType)).Cast<EnumModuleType>().Any(module =>
                WindLDR.Globals.SystemUpdateInfo.SystemUpdateInfo.Instance.GetExModuleSystemProgramList(GlobalFunctions.PLCType, module).Count > 0);
        }

        /// <summary>
        /// Online edit changes ladder rungs in the running PLC, so it is offered for ladder programs.
        /// </summary>
        private void EnableOnlineEditButton()
        {
            btnOnlineEdit.Enabled = !GlobalFunctions.IsFBDProgram();
        }

        /// <summary>
        /// The quick access toolbar's default items.
        /// </summary>
        private void SetCustomizationDataForWindLDROptions()
        {
            defaultQATItems = new List<string> { btnNew.Name, btnUndo.Name, btnRedo.Name };
        }

        /// <summary>
        /// The quick access toolbar shows the ribbon buttons that the layout names (separated by
        /// commas), or the default ones when the layout is empty.
        /// </summary>
        private void SetQuickAccessbarButtons(string qatLayout)
        {
            List<string> names = qatLayout.Length > 0 ? qatLayout.Split(',').Select(name => name.Trim()).ToList() : defaultQATItems;
            qatBar.Items.Clear();
            qatBar.Items.AddRange(ribbonMain.Items.Cast<RibbonTabItem>().SelectMany(tab => tab.Panel.Controls.Cast<RibbonBar>())
                .SelectMany(bar => bar.Items.Cast<BaseItem>()).Where(item => names.Contains(item.Name)).ToArray());
        }

        public void EnableDisablePasteButton(bool enable)
        {
            ButtonPasteMain.Enabled = ButtonPaste.Enabled = enable;
        }

        private void UpdateRecentlyUsedFunctionBlocksFromIni()
        {
            recentlyUsedInstructions = windLDRIniFile.ReadValue("RecentlyUsedFunctionBlocks", "RecentlyUsedInstructions", string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();
        }

        private void UpdateRecentlyUsedInstructionFromIni()
        {
            recentlyUsedInstructions = windLDRIniFile.ReadValue("RecentlyUsedInstructions", "RecentlyUsedInstructions", string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();
        }

        /// <summary>
        /// The recently used instructions join the Instruction group.
        /// </summary>
        private void AddRecentlyUsedInstructionToToolBox(List<string> instructions)
        {
            RibInstruction.Items.AddRange(instructions.Select(name => new ButtonItem("Recent" + name, name)).ToArray());
        }

        private void LoadPIDMonitorSettingsPreferencesToINI()
        {
            AddMissingFactorySettings("PIDMonitor");
        }

        private void LoadPIDDMonitorSettingsPreferencesToINI()
        {
            AddMissingFactorySettings("PIDDMonitor");
        }

        /// <summary>
        /// Writes the shipped INI's keys of the section that the user INI lacks (a user INI of an
        /// older version).
        /// </summary>
        private void AddMissingFactorySettings(string section)
        {
            Section factory;
            if (INICollection.Instance.GetINIFile(LadderSerialiser.GetINIFilePath(true)).Sections.TryGetValue(section, out factory))
            {
                foreach (KeyValuePair<string, string> pair in factory.KeyValuePair.Where(pair => windLDRIniFile.ReadValue(section, pair.Key, null) == null).ToList())
                {
                    windLDRIniFile.WriteValue(section, pair.Key, pair.Value);
                }
            }
        }

        /// <summary>
        /// The mouse wheel scrolls the control under the pointer.
        /// </summary>
        private void SetHookForMouseWheel()
        {
            Application.AddMessageFilter(new MouseWheelFilter(this));
        }

        private void EnableDisableRibbonControls(RibbonBar ribbonBar, bool enable)
        {
            foreach (BaseItem item in ribbonBar.Items)
            {
                item.Enabled = enable;
            }
        }

        /// <summary>
        /// Columns can be inserted or appended up to the widest ladder and deleted down to the
        /// narrowest.
        /// </summary>
        private void EnabledisableColumnButton()
        {
            ButtonInsertColumn.Enabled = ButtonAppendColumn.Enabled = IntInputNoOfColumns.Value < IntInputNoOfColumns.MaxValue;
            ButtonDeleteColumn.Enabled = IntInputNoOfColumns.Value > IntInputNoOfColumns.MinValue;
        }
    }
}
