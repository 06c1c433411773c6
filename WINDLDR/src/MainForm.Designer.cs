using System;
using System.Drawing;
using System.Windows.Forms;
using DevComponents.DotNetBar;
using DevComponents.Editors;

namespace WINDLDR
{
    public partial class MainForm
    {
        private RibbonControl ribbonMain;
        private RibbonTabItem ribtabFile, ribtabHome, ribtabEdit, ribtabConfiguration, ribtabOnline, ribtabView;
        private RibbonPanel ribPanelConfiguration;
        private RibbonBar RibInstruction, RibLine, RibEditing, RibBookmark, RibFind, RibClipboard, RibSubroutine, recentFilesBar;
        private Bar bar1, bar2, bar3, bar4, MainStatusBar, qatBar;
        private LabelItem lblStbrSDLED, lblStbrBATLED;
        private ProgressBarItem progressBarSize;
        private ControlContainerItem NumberOfColumnsControlContainer, LineWidthControlContainer, CommentLinesControlContainer;
        private IntegerInput IntInputNoOfColumns, IntInputLineWidth, IntInputCommentLines;
        private ButtonItem btnNew, btnSaveAs, btnClose, btnUndo, btnRedo, btnPrintSettings, btnStbrMonitorNotation, btnStbForceIO,
            btnUSBDriverInstall, btnReadme, btnRevHist, btnVerInfo, btnSoftReg, btnDownloadCenter, btnContactUS, btnUpdateSetting,
            btnProperty, btnOnlineEdit, btnSystemProgramUpdate, ButtonCut, ButtonCopy, ButtonPasteMain, ButtonPaste,
            ButtonIncrementalPaste, ButtonSelectCoilMain, ButtonSelectCoil, ButtonSelectRung, ButtonSelectAll,
            ButtonBasicInstructions, ButtonAdvancedInstructions, ButtonMacroInstructions, ButtonFindMain, ButtonFind,
            ButtonFindInstruction, ButtonReplaceMain, ButtonReplace, ButtonGoto, ButtonEditCoil, ButtonIncrementCoil,
            ButtonDecrementCoil, ButtonSwitchCoil, ButtonInvertNONC, ButtonEditRungComment, ButtonSplitRung, ButtonJoinRung,
            ButtonEnableDisableRung, ButtonInsert, ButtonInsertRung, ButtonAppend, ButtonAppendRung, ButtonDelete,
            ButtonDeleteSelection, ButtonDeleteRung, ButtonInsertLadderLine, ButtonAppendLadderLine, ButtonDeleteLadderLine,
            ButtonInsertColumn, ButtonAppendColumn, ButtonDeleteColumn, ButtonDialUp, ButtonShutdown, ButtonForcedMonitor,
            ButtonInitializeDataLink, ButtonSimulationSetup, ButtonPropertySheet, ButtonToolBox, ButtonZoom,
            ButtonZoomRungWidth, ButtonNoOfColumns, ButtonLineWidth, ButtonCommentLines;
        private TabStrip tabStrip1;
        private Panel documentArea, sidePanel;
        private InfoWindow infoWindow;
        private TagCommentEditorWindow tagCommentEditorWindow;
        private PropertyWindow propertyWindow;

        /// <summary>
        /// The window: the quick access toolbar, the ribbon, the document tabs beside the tag and
        /// property windows, the info window and the status bar.
        /// </summary>
        private void InitializeComponent()
        {
            SuspendLayout();
            ribbonMain = new RibbonControl { Name = "ribbonMain", Dock = DockStyle.Top };
            ribbonMain.Items.AddRange(new BaseItem[]
            {
                ribtabFile = Tab("ribtabFile", "File", new RibbonPanel(),
                    Group("RibProject", "Project", btnNew = Button("btnNew", "New", (sender, e) => MainController.Instance.ExcuteFileMenuCommand(2000)),
                        btnSaveAs = Button("btnSaveAs", "Save As", btnSaveAs_Click),
                        btnClose = Button("btnClose", "Close", (sender, e) => MainController.Instance.CloseCurrentProject(-1, CloseReason.UserClosing)), btnPrintSettings = new ButtonItem("btnPrintSettings", "Print Settings"),
                        btnUndo = new ButtonItem("btnUndo", "Undo"), btnRedo = new ButtonItem("btnRedo", "Redo")),
                    recentFilesBar = Group("RibRecentFiles", "Recent Files"),
                    Group("RibHelp", "Help", btnUSBDriverInstall = Button("btnUSBDriverInstall", "USB Driver", btnUSBDriverInstall_Click),
                        btnReadme = Button("btnReadme", "Readme", btnReadme_Click), btnRevHist = Button("btnRevHist", "Revision History", btnRevHist_Click),
                        btnVerInfo = Button("btnVerInfo", "Version", btnVerInfo_Click), btnSoftReg = Button("btnSoftReg", "Registration", btnSoftReg_Click),
                        btnDownloadCenter = Button("btnDownloadCenter", "Downloads", btnDownloadCenter_Click),
                        btnContactUS = Button("btnContactUS", "Contact", btnContactUS_Click),
                        btnUpdateSetting = Button("btnUpdateSetting", "Update Settings", btnUpdateSetting_Click),
                        btnProperty = Button("btnProperty", "Properties", btnProperty_Click))),
                ribtabHome = Tab("ribtabHome", "Home", new RibbonPanel(),
                    RibClipboard = Group("RibClipboard", "Clipboard", ButtonCut = new ButtonItem("ButtonCut", "Cut"),
                        ButtonCopy = new ButtonItem("ButtonCopy", "Copy"), ButtonPasteMain = new ButtonItem("ButtonPasteMain", "Paste"),
                        ButtonPaste = new ButtonItem("ButtonPaste", "Paste Into"), ButtonIncrementalPaste = new ButtonItem("ButtonIncrementalPaste", "Inc. Paste"),
                        ButtonSelectCoilMain = new ButtonItem("ButtonSelectCoilMain", "Select"), ButtonSelectCoil = new ButtonItem("ButtonSelectCoil", "Coil"),
                        ButtonSelectRung = new ButtonItem("ButtonSelectRung", "Rung"), ButtonSelectAll = new ButtonItem("ButtonSelectAll", "All")),
                    RibInstruction = Group("RibInstruction", "Instruction", ButtonBasicInstructions = new ButtonItem("ButtonBasicInstructions", "Basic"),
                        ButtonAdvancedInstructions = new ButtonItem("ButtonAdvancedInstructions", "Advanced"),
                        ButtonMacroInstructions = new ButtonItem("ButtonMacroInstructions", "Macro")),
                    RibFind = Group("RibFind", "Find", ButtonFindMain = new ButtonItem("ButtonFindMain", "Find"),
                        ButtonFind = new ButtonItem("ButtonFind", "Find Next"), ButtonFindInstruction = new ButtonItem("ButtonFindInstruction", "Instruction"),
                        ButtonReplaceMain = new ButtonItem("ButtonReplaceMain", "Replace"), ButtonReplace = new ButtonItem("ButtonReplace", "Replace All")),
                    RibBookmark = Group("RibBookmark", "Bookmark", ButtonGoto = new ButtonItem("ButtonGoto", "Go To")),
                    RibSubroutine = Group("RibSubroutine", "Subroutine")),
                ribtabEdit = Tab("ribtabEdit", "Edit", new RibbonPanel(),
                    RibEditing = Group("RibEditing", "Edit", ButtonEditCoil = new ButtonItem("ButtonEditCoil", "Edit Coil"),
                        ButtonIncrementCoil = new ButtonItem("ButtonIncrementCoil", "+1"), ButtonDecrementCoil = new ButtonItem("ButtonDecrementCoil", "-1"),
                        ButtonSwitchCoil = new ButtonItem("ButtonSwitchCoil", "Switch"), ButtonInvertNONC = new ButtonItem("ButtonInvertNONC", "NO/NC"),
                        ButtonEditRungComment = new ButtonItem("ButtonEditRungComment", "Comment"), ButtonSplitRung = new ButtonItem("ButtonSplitRung", "Split"),
                        ButtonJoinRung = new ButtonItem("ButtonJoinRung", "Join"), ButtonEnableDisableRung = new ButtonItem("ButtonEnableDisableRung", "On/Off"),
                        ButtonInsert = new ButtonItem("ButtonInsert", "Insert"), ButtonInsertRung = new ButtonItem("ButtonInsertRung", "Insert Rung"),
                        ButtonAppend = new ButtonItem("ButtonAppend", "Append"), ButtonAppendRung = new ButtonItem("ButtonAppendRung", "Append Rung"),
                        ButtonDelete = new ButtonItem("ButtonDelete", "Delete"), ButtonDeleteSelection = new ButtonItem("ButtonDeleteSelection", "Delete Selection"),
                        ButtonDeleteRung = new ButtonItem("ButtonDeleteRung", "Delete Rung")),
                    RibLine = Group("RibLine", "Line", ButtonInsertLadderLine = new ButtonItem("ButtonInsertLadderLine", "Insert Line"),
                        ButtonAppendLadderLine = new ButtonItem("ButtonAppendLadderLine", "Append Line"),
                        ButtonDeleteLadderLine = new ButtonItem("ButtonDeleteLadderLine", "Delete Line"),
                        ButtonInsertColumn = new ButtonItem("ButtonInsertColumn", "Insert Column"),
                        ButtonAppendColumn = new ButtonItem("ButtonAppendColumn", "Append Column"),
                        ButtonDeleteColumn = new ButtonItem("ButtonDeleteColumn", "Delete Column"))),
                ribtabConfiguration = Tab("ribtabConfiguration", "Configuration", ribPanelConfiguration = new RibbonPanel()),
                ribtabOnline = Tab("ribtabOnline", "Online", new RibbonPanel(),
                    Group("RibCommunication", "Communication", ButtonDialUp = new ButtonItem("ButtonDialUp", "Dial Up"),
                        ButtonShutdown = new ButtonItem("ButtonShutdown", "Shutdown"), btnOnlineEdit = new ButtonItem("btnOnlineEdit", "Online Edit"),
                        btnSystemProgramUpdate = new ButtonItem("btnSystemProgramUpdate", "System Program Update")),
                    Group("RibMonitor", "Monitor", ButtonForcedMonitor = new ButtonItem("ButtonForcedMonitor", "Forced I/O"),
                        ButtonInitializeDataLink = new ButtonItem("ButtonInitializeDataLink", "Initialize Data Link")),
                    Group("RibSimulation", "Simulation", ButtonSimulationSetup = new ButtonItem("ButtonSimulationSetup", "Simulation Setup"))),
                ribtabView = Tab("ribtabView", "View", new RibbonPanel(),
                    Group("RibWindow", "Window", ButtonPropertySheet = new ButtonItem("ButtonPropertySheet", "Properties"),
                        ButtonToolBox = new ButtonItem("ButtonToolBox", "Toolbox")),
                    Group("RibZoom", "Zoom", ButtonZoom = new ButtonItem("ButtonZoom", "Zoom"), ButtonZoomRungWidth = new ButtonItem("ButtonZoomRungWidth", "Rung Width")),
                    Group("RibLadder", "Ladder", ButtonNoOfColumns = new ButtonItem("ButtonNoOfColumns", "Columns"),
                        NumberOfColumnsControlContainer = new ControlContainerItem { Name = "NumberOfColumnsControlContainer" },
                        ButtonLineWidth = new ButtonItem("ButtonLineWidth", "Line Width"), LineWidthControlContainer = new ControlContainerItem { Name = "LineWidthControlContainer" },
                        ButtonCommentLines = new ButtonItem("ButtonCommentLines", "Comment Lines"),
                        CommentLinesControlContainer = new ControlContainerItem { Name = "CommentLinesControlContainer" }))
            });
            IntInputNoOfColumns = new IntegerInput { MinValue = 7, MaxValue = 30 };
            IntInputLineWidth = new IntegerInput { MinValue = 1, MaxValue = 5 };
            IntInputCommentLines = new IntegerInput { MinValue = 0, MaxValue = 5 };

            qatBar = new Bar { Name = "qatBar", Dock = DockStyle.Top };
            tabStrip1 = new TabStrip { Name = "tabStrip1", Dock = DockStyle.Top };
            tabStrip1.MouseUp += tabStrip1_MouseUp;
            documentArea = new Panel { Name = "documentArea", Dock = DockStyle.Fill };
            documentArea.Controls.Add(tabStrip1);
            tagCommentEditorWindow = new TagCommentEditorWindow { Dock = DockStyle.Top, Height = 24 };
            propertyWindow = new PropertyWindow { Dock = DockStyle.Bottom, Height = 160 };
            TCE.TCEManager.Instance.TCEMain.Dock = DockStyle.Fill;
            sidePanel = new Panel { Name = "sidePanel", Dock = DockStyle.Right, Width = 320 };
            sidePanel.Controls.AddRange(new Control[] { TCE.TCEManager.Instance.TCEMain, tagCommentEditorWindow, propertyWindow });
            infoWindow = new InfoWindow { Name = "infoWindow", Dock = DockStyle.Bottom, Height = 140 };
            MainStatusBar = new Bar { Name = "MainStatusBar", Dock = DockStyle.Bottom };
            MainStatusBar.Items.AddRange(new BaseItem[]
            {
                btnStbrMonitorNotation = new ButtonItem("btnStbrMonitorNotation", "Decimal"),
                lblStbrSDLED = new LabelItem { Name = "lblStbrSDLED", Text = "SD" },
                lblStbrBATLED = new LabelItem { Name = "lblStbrBATLED", Text = "BAT" },
                progressBarSize = new ProgressBarItem { Name = "progressBarSize", Text = "Program Size" },
                btnStbForceIO = new ButtonItem("btnStbForceIO", "Forced I/O")
            });
            bar1 = new Bar();
            bar2 = new Bar();
            bar3 = new Bar();
            bar4 = new Bar();

            // Docked in reverse order: the bars at the top and bottom first, the documents last.
            Controls.AddRange(new Control[] { documentArea, sidePanel, infoWindow, MainStatusBar, ribbonMain, qatBar });
            Name = "MainForm";
            ClientSize = new Size(1366, 800);
            StartPosition = FormStartPosition.CenterScreen;
            Load += MainForm_Load;
            Activated += MainForm_Activated;
            Deactivate += MainForm_Deactivate;
            FormClosing += MainForm_FormClosing;
            ResumeLayout();
        }

        private static RibbonTabItem Tab(string name, string text, RibbonPanel panel, params RibbonBar[] groups)
        {
            panel.Controls.AddRange(groups);
            return new RibbonTabItem { Name = name, Text = text, Panel = panel };
        }

        private static RibbonBar Group(string name, string text, params BaseItem[] items)
        {
            var group = new RibbonBar { Name = name, Text = text };
            group.Items.AddRange(items);
            return group;
        }

        private static ButtonItem Button(string name, string text, EventHandler click)
        {
            var button = new ButtonItem(name, text);
            button.Click += click;
            return button;
        }
    }
}
