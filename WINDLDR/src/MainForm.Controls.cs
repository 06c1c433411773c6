/*
 * Keeps the main form's ribbon, status bar and background checks in step with the editor.
 * EnableDisableControls picks a branch by active document type (recipe, expansion module, other)
 * and by editor mode, then applies two overrides that run after every branch. The program-size bar
 * converts the compiled size into a clamped percentage against a per-PLC maximum, choosing the FBD
 * or ladder rule first. A one-shot thread-pool timer, armed by form activation through a shared
 * flag, requests tag info, and a 30-second timers-based timer watches the simulator process and
 * marshals the stop back to the UI thread with BeginInvoke.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using System.Timers;
using System.Windows.Forms;
using DevComponents.DotNetBar;
using DevComponents.DotNetBar.SuperGrid;
using FBDCompilationDeCompilation;
using FBDDataClasses;
using FBDInstructionEditor.InstructionLibrary.InstructionPageManagement;
using FBDPropertySheetManager;
using FBDScreenManager;
using FBDXMLSerialization;
using WindLDR.CommonExceptions;
using WindLDR.CommonInterfaces;
using WindLDR.CommonInterfaces.FiledBusDeviceManagement;
using WindLDR.CommonInterfaces.RungManagement;
using WindLDR.CommonInterfaces.ScriptManagement;
using WindLDR.CommonInterfaces.TagManager;
using WindLDR.ConfigurationManagement.Enums;
using WindLDR.Globals;
using WindLDR.Globals.Enums;
using WindLDR.Globals.Functions;
using WindLDR.Globals.INIFileHandler;
using WindLDR.Globals.PLCTypeDependentFunctionalities;
using WindLDR.Globals.ProgressBar;
using WindLDR.Globals.ResourceHandler;
using WindLDR.Globals.ResourceManagement;
using WindLDR.Globals.Serialization;
using WindLDR.LadderCompiler;
using WindLDR.LadderCompiler.Comparer;
using WindLDR.PLCCommunication;
using WindLDR.ProgramMemorySize.Usage;
using WindLDR.RungManagement.Editor.ES1.FBDManager;
using WindLDR.RungManagement.Editor.ES1.FBDManager.InstructionRepository;
using WindLDR.RungManagement.Editor.ES1.FBDManager.PLC_V818;
using WindLDR.RungManagement.InstructionEditor.PageGeneration.Templates.Page;
using WindLDR.RungManagement.ProgramFile;
using WindLDR.ScreenEntityManager;
using WindLDR.TagManagement;
using WindLDR.TextFileCompiler;
using WindLDR.UserControls;
using WindLDR.WebPageEditor;
using WindOINV4.Factories.BasicOperations;
using WindOINV4.WCFNetNamedPipeService;
using WLRNV4CommonLibraries.EDS;
using WLRNV4CommonLibraries.FileMenuCommands;
using TCE;
using CommunicationManager.TCE;
using WindLDR.CrossReference;
using WindLDR.Common;
using WindLDR.Data;
using WindLDR.DialogManager;
using WindLDR.FBDSerialization;
using WindLDR.Validation;
using WindLDR.FBDConfigurationManagement;
using WindLDR.FBDConfigurationManagement.PLCServersaveManager;
using WindLDR.TagManager;
using WindLDR.MachineBuilderFactory;

namespace WINDLDR
{
    using CommonClasses;
    using CommonClasses.DataClasses.ErrorLogHandler;

    public partial class MainForm : Office2007RibbonForm, IWindLDRServerToNV, IWindLDRServerToWindLDR, IWindLDRServerToSimulator
    {
        #region Method

        #region Initialize & Dispose

        /// <summary>
        /// Enables or disables the controls.
        /// </summary>
        public void EnableDisableControls()
        {
            // A recipe document is tested first, so it never reaches the mode-based branches
            // below. All editing groups are turned off whatever the mode, and only the subroutine
            // group follows the mode.
            if ((GetActiveDocument() as RecipeEditor) != null)
            {
                EnableDisableRibbonControls(this.RibInstruction, false);
                EnableDisableRibbonControls(this.RibLine, false);
                EnableDisableRibbonControls(this.RibEditing, false);
                EnableDisableRibbonControls(this.RibBookmark, false);
                EnableDisableRibbonControls(this.RibFind, false);
                EnableDisableRibbonControls(this.RibClipboard, false);

                // Only PROGRAM mode turns the subroutine group on. The clipboard modes, and any
                // other mode, leave it off.
                bool enable = false;
                if (GlobalFunctions.EditorMode == EnumEditorMode.PROGRAM)
                {
                    enable = true;
                }

                EnableDisableRibbonControls(this.RibSubroutine, enable);
                // The two user-defined macro buttons need both conditions: the PLC type must allow
                // macros and the mode must be PROGRAM. For example, a recipe document in PROGRAM
                // mode on a PLC without macro support still leaves both buttons off.
                if (GlobalFunctions.IsEnableUserDefinedMacro(GlobalFunctions.PLCType))
                {
                    this.userSubR.btnSubMenuNewUserDefinedMacro.Enabled = enable;
                    this.userSubR.btnSubMenuImportUserDefinedMacro.Enabled = enable;
                }
                else
                {
                    this.userSubR.btnSubMenuNewUserDefinedMacro.Enabled = false;
                    this.userSubR.btnSubMenuImportUserDefinedMacro.Enabled = false;
                }
            }
            else if ((this.GetActiveDocument() as ExpansionModuleEditor) != null)
            {
                // For an expansion module document in PROGRAM mode, only coil selection, copy,
                // paste and delete stay usable. Modes other than PROGRAM and the two clipboard
                // modes leave every control as it was.
                if (GlobalFunctions.EditorMode == EnumEditorMode.PROGRAM)
                {
                    this.ButtonSelectCoilMain.Enabled = true;
                    this.ButtonSelectCoil.Enabled = true;
                    this.ButtonSelectRung.Enabled = false;
                    this.ButtonSelectAll.Enabled = false;

                    this.ButtonBasicInstructions.Enabled = false;
                    this.ButtonAdvancedInstructions.Enabled = false;
                    this.ButtonMacroInstructions.Enabled = false;

                    EnableDisableRibbonControls(this.RibLine, false);

                    EnableDisableRibbonControls(this.RibBookmark, false);
                    EnableDisableRibbonControls(this.RibFind, false);

                    this.ButtonPasteMain.Enabled = true;
                    this.ButtonCopy.Enabled = true;
                    this.ButtonIncrementalPaste.Enabled = false;
                    this.ButtonCut.Enabled = false;
                    // The single-button assignments below run after this group call, so the values
                    // they write are the last ones each of those buttons receives.
                    EnableDisableRibbonControls(this.RibEditing, true);

                    this.ButtonEditCoil.Enabled = this.ButtonIncrementCoil.Enabled = this.ButtonDecrementCoil.Enabled = this.ButtonSwitchCoil.Enabled = this.ButtonEditRungComment.Enabled = this.ButtonSplitRung.Enabled = this.ButtonJoinRung.Enabled = this.ButtonEnableDisableRung.Enabled = this.ButtonInsert.Enabled = this.ButtonInsertColumn.Enabled = this.ButtonInsertLadderLine.Enabled = this.ButtonInsertRung.Enabled = this.ButtonAppend.Enabled = this.ButtonAppendLadderLine.Enabled = this.ButtonAppendColumn.Enabled = this.ButtonAppendRung.Enabled = false;
                    this.ButtonDeleteRung.Enabled = this.ButtonDeleteLadderLine.Enabled = this.ButtonDeleteColumn.Enabled = false;
                    this.ButtonDelete.Enabled = this.ButtonDeleteSelection.Enabled = true;

                    // Editor shortcuts are switched off here, and no branch of this method
                    // switches them back on.
                    TCE.TCEManager.Instance.EnableDisableShorCuts(false);
                }
                else if (GlobalFunctions.EditorMode == EnumEditorMode.CLIPBOARD || GlobalFunctions.EditorMode == EnumEditorMode.CLIPBOARD_EDITOR)
                {
                    // In the clipboard modes this branch only disables buttons. It enables
                    // nothing, so the expansion module document cannot be changed from the
                    // clipboard view.
                    this.ButtonDelete.Enabled = this.ButtonDeleteSelection.Enabled = false;

                    this.ButtonPasteMain.Enabled = this.ButtonPaste.Enabled = this.ButtonCopy.Enabled = false;

                    this.ButtonSelectRung.Enabled = false;
                    this.ButtonSelectAll.Enabled = false;

                    EnableDisableRibbonControls(this.RibBookmark, false);
                }
            }
            else if (GlobalFunctions.EditorMode == EnumEditorMode.PROGRAM)
            {
                // For any other document in PROGRAM mode, every ribbon group and view setting is
                // enabled.
                EnableDisableRibbonControls(this.RibInstruction, true);
                EnableDisableRibbonControls(this.RibLine, true);
                EnableDisableRibbonControls(this.RibEditing, true);
                EnableDisableRibbonControls(this.RibBookmark, true);
                EnableDisableRibbonControls(this.RibFind, true);
                EnableDisableRibbonControls(this.RibClipboard, true);
                EnableDisableRibbonControls(this.RibSubroutine, true);

                if (GlobalFunctions.IsEnableUserDefinedMacro(GlobalFunctions.PLCType))
                {
                    this.userSubR.btnSubMenuNewUserDefinedMacro.Enabled = true;
                    this.userSubR.btnSubMenuImportUserDefinedMacro.Enabled = true;
                }
                else
                {
                    this.userSubR.btnSubMenuNewUserDefinedMacro.Enabled = false;
                    this.userSubR.btnSubMenuImportUserDefinedMacro.Enabled = false;
                }

                this.ButtonPropertySheet.Enabled = true;
                this.ButtonToolBox.Enabled = true;
                this.ButtonZoom.Enabled = true;
                this.ButtonZoomRungWidth.Enabled = true;
                this.ButtonNoOfColumns.Enabled = true;
                this.ButtonLineWidth.Enabled = true;
                this.ButtonCommentLines.Enabled = true;
                this.ButtonIncrementalPaste.Enabled = true;
                NumberOfColumnsControlContainer.Control.Enabled = true;
                LineWidthControlContainer.Control.Enabled = true;
                CommentLinesControlContainer.Control.Enabled = true;
                // Called last in this branch, so the column button state it sets wins over the
                // broad enables above.
                this.EnabledisableColumnButton();
            }
            else if (GlobalFunctions.EditorMode == EnumEditorMode.CLIPBOARD || GlobalFunctions.EditorMode == EnumEditorMode.CLIPBOARD_EDITOR)
            {
                // The clipboard modes act as read-only views. Selection, bookmarks, goto and find
                // stay on, while replace, NO/NC inversion, delete and paste are turned off.
                this.ButtonSelectCoilMain.Enabled = this.ButtonSelectCoil.Enabled = this.ButtonSelectAll.Enabled = this.ButtonSelectRung.Enabled = true;

                EnableDisableRibbonControls(this.RibBookmark, true);

                EnableDisableRibbonControls(this.RibFind, true);

                this.ButtonGoto.Enabled = this.ButtonFindMain.Enabled = this.ButtonFindInstruction.Enabled = this.ButtonFind.Enabled = true;

                this.ButtonReplace.Enabled = this.ButtonReplaceMain.Enabled = false;

                this.ButtonInvertNONC.Enabled = false;

                this.ButtonDeleteRung.Enabled = this.ButtonDeleteLadderLine.Enabled = this.ButtonDeleteColumn.Enabled = false;

                this.ButtonDeleteSelection.Enabled = this.ButtonDelete.Enabled = false;

                this.ButtonIncrementalPaste.Enabled = this.ButtonPasteMain.Enabled = this.ButtonPaste.Enabled = false;
            }

            // This runs after every branch, so for this invoker value in PROGRAM mode New and
            // Close end up disabled, whatever was set above.
            if (GlobalFunctions.ApplicationInvoker == TALVINIAApplications.WNV4 && GlobalFunctions.EditorMode == EnumEditorMode.PROGRAM)
            {
                this.btnNew.Enabled = false;
                this.btnClose.Enabled = false;
            }

            // This also runs last, so simulation setup stays disabled while the association
            // simulation flag is set, regardless of document or mode.
            if (GlobalFunctions.IsAssociationSimulation == true)
            {
                this.ButtonSimulationSetup.Enabled = false;
            }
        }

        public void SetBarProgramSize(long curProgramSize, PROGRAM_SIZE_STATUS errorStatus)
        {

            // FBD programs and ladder programs use different maximum-size rules. The flag only
            // selects which rule builds the maximum before both reach the shared display routine.
            if (GlobalFunctions.IsFBDProgram())
            {
                SetBarProgramSizeFBD(curProgramSize, errorStatus);
            }
            else
            {
                SetBarProgramSizeLadder(curProgramSize, errorStatus);
            }
        }

        /// <summary>
        /// プログラムサイズのプログレスバーを表示する。
        /// </summary>
        /// <param name="curProgramSize"></param>
        /// <param name="maxProgramSize"></param>
        /// <param name="errorStatus"></param>
        private void SetBarProgramSizeDisp(long curProgramSize, long maxProgramSize, PROGRAM_SIZE_STATUS errorStatus)
        {
            XMLResourceManager resMgr = XMLResourceManager.Default;
            // The Initial status resets the bar to 0 and shows a current size of 0 against the
            // maximum, ignoring curProgramSize. It returns before any percentage is computed.
            if (errorStatus == PROGRAM_SIZE_STATUS.Initial)
            {
                this.progressBarSize.Value = 0;
                this.progressBarSize.ColorTable = eProgressBarItemColor.Normal;
                this.progressBarSize.Text = string.Format(resMgr.GetMLString("STATUS_BAR_PROGRAM_SIZE_0"), 0);
                this.progressBarSize.Tooltip = string.Format(resMgr.GetMLString("STATUS_BAR_PROGRAM_SIZE_ON_TOOLTIP_0"), 0, maxProgramSize);
                return;
            }

            // OtherError is drawn in the same normal colour as success. Only SizeOverError
            // switches to the error colour.
            if (errorStatus == PROGRAM_SIZE_STATUS.SizeOverError)
            {
                this.progressBarSize.ColorTable = eProgressBarItemColor.Error;
            }
            else if (errorStatus == PROGRAM_SIZE_STATUS.OtherError)
            {
                this.progressBarSize.ColorTable = eProgressBarItemColor.Normal;
            }
            else
            {
                this.progressBarSize.ColorTable = eProgressBarItemColor.Normal;
            }

            // The value is cast to double so the division keeps its fraction, and the cast to int
            // then truncates it. Examples: 19000 of 38000 gives 50. 1234 of 38000 gives 3.247,
            // which becomes 3. 40000 of 38000 gives 105, which the clamp below reduces to 100.
            int progressBarValue = (int)((double)curProgramSize * 100 / maxProgramSize);
            if (progressBarValue > 100)
            {
                progressBarValue = 100;
            }

            this.progressBarSize.Value = progressBarValue;

            // The text and tooltip show the real size, not the clamped percentage. A program over
            // its limit therefore still displays its actual size.
            this.progressBarSize.Text = string.Format(resMgr.GetMLString("STATUS_BAR_PROGRAM_SIZE_0"), curProgramSize);
            this.progressBarSize.Tooltip = string.Format(resMgr.GetMLString("STATUS_BAR_PROGRAM_SIZE_ON_TOOLTIP_0"), curProgramSize, maxProgramSize);
        }
        private void SetBarProgramSizeFBD(long curProgramSize, PROGRAM_SIZE_STATUS errorStatus)
        {
            // The -1 value is never displayed. Any PLC outside the FT1A family returns before the
            // display call, so the bar keeps whatever it showed before.
            long maxProgramSize = -1;
            if (GlobalFunctions.IsFT1A(GlobalFunctions.PLCType))
            {
                if (GlobalFunctions.IsFT1ADisplay(GlobalFunctions.PLCType))
                {
                    // Display models and the remaining FT1A models share a maximum of 38000. Only
                    // FT1A_12_VF uses 10000.
                    maxProgramSize = 38000;
                }
                else if(GlobalFunctions.PLCType == EnumPLCTypes.FT1A_12_VF)
                {
                    maxProgramSize = 10000;
                }
                else
                {
                    maxProgramSize = 38000;
                }
            }
            else
            {
                return;
            }
            SetBarProgramSizeDisp(curProgramSize, maxProgramSize, errorStatus);
        }

        /// <summary>
        /// Get max ProgramSize
        /// </summary>
        /// <param name="ifas"></param>
        /// <returns></returns>
        public static long GetMaxProgramSize(IFunctionAreaSettings ifas)
        {
            // The base limit depends on whether the 128 kb option is enabled. When mnemonics are
            // addressed in bytes it is doubled, so a base of N becomes 2N.
            long maxUserProgramSize = PLCTypeDependentFunctionality.Instance.GetMaxUserProgramSize(ifas.Is128kbEnabled);

            if (EnumMnemonicsAddressUnit.Byte == PLCTypeDependentFunctionality.Instance.GetMnemonicsAddressUnit())
            {
                maxUserProgramSize *= 2;
            }

            return maxUserProgramSize;
        }
        private void SetBarProgramSizeLadder(long curProgramSize, PROGRAM_SIZE_STATUS errorStatus)
        {
            try
            {
                // Reads the maximum from the main program's PLC function-area settings.
                IProgram ip = this.screenEntityManager.GetMainProgram();
                long maxProgramSize = GetMaxProgramSize(ip.GetPlc().GetFunctionAreaSettings());

                // The current size is doubled under the same byte-unit condition as the maximum,
                // so both numbers share one unit. The percentage stays the same, but the text
                // shows the byte count.
                if (EnumMnemonicsAddressUnit.Byte == PLCTypeDependentFunctionality.Instance.GetMnemonicsAddressUnit())
                {
                    curProgramSize *= 2;
                }
                SetBarProgramSizeDisp(curProgramSize, maxProgramSize, errorStatus);
            }
            catch
            {
            }
        }

        #endregion

        #region Other

        private INIFile GetApplicationInfo(string WindLDRApplicationInfoFileName, string WindLDRApplicationInfoFileNameOnTempFolder)
        {

            // The base INI is returned unchanged unless the temp-folder file exists. When it does,
            // only keys the base already has in the two supported-PLC sections are overwritten.
            INIFile result = INICollection.Instance.GetINIFile(WindLDRApplicationInfoFileName);

            // Overlap the WindLDRApplicationInfo.ini with the supporting PLC type field in WindLDRApplicationInfo.ini appearing in %TEMP%\TALVINIA APPLIANCES\WindLDR.NET.V<version>\
            // Overlap in a temporary ini file.
            // Overriding is done with the section name that appears in the project file saving temporary file.
            if (System.IO.File.Exists(WindLDRApplicationInfoFileNameOnTempFolder))
            {
                INIFile appTemp = INICollection.Instance.GetINIFile(WindLDRApplicationInfoFileNameOnTempFolder);
                // Corrected sections are gathered in a list first and written back in a separate
                // loop. This keeps the section collection from being changed while its keys are
                // being enumerated.
                List<Section> allMayChangeSections = new List<Section>();
                foreach (string keyOfSections in appTemp.Sections.Keys)
                {
                    Section sectionToAdd = new Section(keyOfSections);
                    Dictionary<string, string> allKeyPairs = appTemp.Sections[keyOfSections].KeyValuePair;
                    for (int indexKeyPair = 0; indexKeyPair < allKeyPairs.Count; indexKeyPair++)
                    {
                        // The temporary ini file value is old PLC name.
                        // We correct if the version old 
                        // PLC name correction
                        // - PicoMicro (KM1) 8514 thru 8517, 8521, 8523, 8527-
                        // - FC6A-ML 10401, 10402, 10095-
                        // - FC6A-MN 10403, 10097-
                        // - FC6A-HN 10404, 10096-

                        string correctedPLCNameKey = GlobalFunctions.ConvertPLCNameToV818FromBeforeV817(allKeyPairs.ToList()[indexKeyPair].Key);
                       // The key is converted to the newer PLC name before it is stored, so the
                       // overlay below matches names used by the base file.
                       sectionToAdd.AddKeyValuePair(correctedPLCNameKey, allKeyPairs.ToList()[indexKeyPair].Value);
                    }

                    allMayChangeSections.Add(sectionToAdd);
                }

                foreach (Section supporPLCSectionTemp in allMayChangeSections)
                {
                    // Each rebuilt section replaces the temp file's section of the same name, so
                    // the merge below only sees corrected keys.
                    appTemp.Sections[supporPLCSectionTemp.SectionName] = supporPLCSectionTemp;
                }

                Section supportPLCSection = result.Sections["SupportedPLCTypeForWLR"];
                Section supportPLCSectionForSimulator = result.Sections["SupportedPLCTypeForWNV3"];

                // Only the two supported-PLC sections are merged. Any other section in the temp
                // file is ignored.
                foreach (string sectionName in appTemp.Sections.Keys)
                {
                    Dictionary<string, string> allKeyPairs = appTemp.Sections[sectionName].KeyValuePair;
                    if (sectionName == "SupportedPLCTypeForWLR")
                    {
                        for (int indexKeyPair = 0; indexKeyPair < allKeyPairs.Count; indexKeyPair++)
                        {
                            string plcTypeName = allKeyPairs.ToList()[indexKeyPair].Key;
                            // A key missing from the base section is skipped, so the temp file can
                            // change existing PLC entries but cannot add new PLC types.
                            if (supportPLCSection.KeyValuePair.ContainsKey(plcTypeName))
                            {
                                supportPLCSection.KeyValuePair[plcTypeName] = allKeyPairs.ToList()[indexKeyPair].Value;
                            }
                        }
                    }
                    else if (sectionName == "SupportedPLCTypeForWNV3")
                    {
                        for (int indexKeyPair = 0; indexKeyPair < allKeyPairs.Count; indexKeyPair++)
                        {
                            string plcTypeName = allKeyPairs.ToList()[indexKeyPair].Key;
                            if (supportPLCSectionForSimulator.KeyValuePair.ContainsKey(plcTypeName))
                            {
                                supportPLCSectionForSimulator.KeyValuePair[plcTypeName] = allKeyPairs.ToList()[indexKeyPair].Value;
                            }
                        }
                    }
                }

                // Reload the temporary file.
                result.Sections["SupportedPLCTypeForWLR"] = supportPLCSection;
                result.Sections["SupportedPLCTypeForWNV3"] = supportPLCSectionForSimulator;
            }

            return result;
        }

        /// <summary>
        /// Resolves the program for the active document's diagram from the main program. A null
        /// active document throws at the DiagramID access.
        /// </summary>
        public IProgram DelegateCurrentProgram()
        {
            LDRDocument ldrDoc = this.GetActiveDocument();
            return this.ScreenManager.GetMainProgram().GetCurrentProgram(ldrDoc.DiagramID);
        }
        #endregion

        #region Window events and Subroutines

        /// <summary>
        /// Help-menu buttons forward a fixed command number to the main controller. Each number
        /// must match a command that the controller handles.
        /// </summary>
        private void btnUSBDriverInstall_Click(object sender, EventArgs e)
        {
            MainController.Instance.ExcuteFileMenuCommand(10030);
        }

        private void btnReadme_Click(object sender, EventArgs e)
        {
            MainController.Instance.ExcuteFileMenuCommand(10031);
        }

        private void btnRevHist_Click(object sender, EventArgs e)
        {
            MainController.Instance.ExcuteFileMenuCommand(9009);
        }

        private void btnVerInfo_Click(object sender, EventArgs e)
        {
            MainController.Instance.ExcuteFileMenuCommand(10032);
        }

        private void btnSoftReg_Click(object sender, EventArgs e)
        {
            MainController.Instance.ExcuteFileMenuCommand(10033);
        }

        private void btnDownloadCenter_Click(object sender, EventArgs e)
        {
            MainController.Instance.ExcuteFileMenuCommand(10034);
        }

        private void btnContactUS_Click(object sender, EventArgs e)
        {
            MainController.Instance.ExcuteFileMenuCommand(10035);
        }

        private void btnUpdateSetting_Click(object sender, EventArgs e)
        {
            // Call setting dialog.
            GlobalFunctions.LaunchUpgradeCheck(false, true);
        }

        private void btnProperty_Click(object sender, EventArgs e)
        {
            // Same forwarding pattern as the help buttons above, with this button's own command
            // number.
            MainController.Instance.ExcuteFileMenuCommand(9037);
        }

        #region My Methods

        /// <summary>
        /// Called by the thread-pool timer 100 ms after its last call ended, so two calls never
        /// overlap. It does work only after MainForm_Activated sets execGetTagInfoTimer, and it
        /// clears the flag at the end so one activation sends one request. If the request throws, the flag stays set and the next tick tries again.
        /// </summary>
        void GetTagInfo(object o)
        {
            try
            {
                if (this.execGetTagInfoTimer == false)
                {
                    return;
                }

                // Removing before adding keeps exactly one subscription even though this runs on
                // every request. Removing a handler that was never added does nothing.
                tagManager.ChangeCurrentCell -= new EventHandler<TagEventArgs>(TagManage_ChangeCurrentcell);
                tagManager.ChangeCurrentCell += new EventHandler<TagEventArgs>(TagManage_ChangeCurrentcell);

                int row = -1;
                int col = -1;
                // The current grid cell is captured before its edit is cancelled. The request then
                // carries the row and column the user was on.
                TCEManager.Instance.TCEMain.GetCurrentCell(out row, out col);
                TCEManager.Instance.TCEMain.CancelEditTCEGridView();
                NV4Communicator.Instance.GetTagInfo(this, this.tagManager, row, col);
                this.execGetTagInfoTimer = false;
            }
            finally
            {
                // Because the period is Infinite, each Change fires exactly one more callback.
                // Rescheduling in finally keeps the polling alive even when the request throws.
                this.timerGetTagInfo.Change(100, System.Threading.Timeout.Infinite);
            }
        }

        #endregion

        private void MainForm_Activated(object sender, EventArgs e)
        {
            if (this.timerGetTagInfo == null)
            {
                // Created on the first activation only. After a 100 ms delay it ticks, each tick
                // 100 ms after the last one ended, but stays idle until the flag below is set.
                this.timerGetTagInfo = new System.Threading.Timer(GetTagInfo, null, 100, System.Threading.Timeout.Infinite);
            }

            // The flag is only armed when the form is visible (non-zero opacity), the PLC type
            // requires the request and the showMainFormFlg is clear. The null test comes before
            // the method call so it cannot dereference a missing instance.
            if ((this.Opacity != 0) && (PLCTypeDependentFunctionality.Instance != null) && PLCTypeDependentFunctionality.Instance.MustExecuteGetTagInfoInNV4() && !this.showMainFormFlg)
            {
                this.execGetTagInfoTimer = true;
            }

            // ファイル名の変更があったらダイアログのファイル名を変更する
            WindLDR.DialogManager.dialogManager.ActivateFileNameConfigurationDialogs(this);
        }

        private void MainForm_Deactivate(object sender, EventArgs e)
        {
            // Uses the same visibility and PLC-type conditions as activation, minus
            // showMainFormFlg. Any open grid edit is cancelled when the form loses focus.
            if ((this.Opacity != 0) && (PLCTypeDependentFunctionality.Instance != null) && PLCTypeDependentFunctionality.Instance.MustExecuteGetTagInfoInNV4())
            {
                TCEManager.Instance.TCEMain.CancelEditTCEGridView();
            }
        }

        void TagManage_ChangeCurrentcell(object sender, TagEventArgs args)
        {
            // A null argument is ignored. Otherwise the grid cursor moves to the row and column
            // reported by the tag manager.
            if (args == null)
            {
                return;
            }

            TCEManager.Instance.TCEMain.SetCurrentCell(args.RowIndex, args.ColumnIndex);
        }

        #region Tab Stip related methods
        private void tabStrip1_MouseUp(object sender, MouseEventArgs e)
        {
            // The tabs are resynchronised after a mouse release on the tab strip.
            this.SyncronizeTab();
        }

        #endregion

        #endregion
        #endregion

        #region EDS

        /// <summary>
        /// EDS共通基本ライブラリの初期化設定を行う
        /// </summary>
        private static void InitializeEDSManager()
        {
            // A lambda is stored rather than a string, so the library reads the current project
            // temporary folder each time it needs it.
            EDSManager.Instance.FuncProjectTemporaryFolderPath = () => GlobalFunctions.ProjectTemporaryFolderPath;

            // On Windows this yields "\Talvinia\WindLDR.NET.V703\".
            EDSManager.Instance.FolderPath =
                Path.DirectorySeparatorChar + "Talvinia" +
                Path.DirectorySeparatorChar + "WindLDR.NET.V703" +
                Path.DirectorySeparatorChar;

            // Library errors are routed into the application's error log, always at Critical
            // level.
            EDSManager.Instance.ActAddErrorLog = AddErrorLog;

            EDSManager.Instance.FuncGlobalParseValue = GlobalFunctions.ParseValueGenericObject;
        }

        private static void AddErrorLog(string errMsg, string errStackTrace)
        {
            var eLog = new ErrorLog(errMsg, errStackTrace, ErrorType.Critical);
            ErrorLogHandler.Instance.AddErrorLog(eLog);
        }

        #endregion

        #region Timer

        /// <summary>
        /// Starts the association timer.
        /// </summary>
        public void StartAssociationTimer()
        {
            // The timer and its handler are created only once, so repeated starts do not attach
            // the tick handler twice. Elapsed runs on a thread-pool thread every 30 seconds while
            // enabled.
            if (this.associationTimer == null)
            {
                this.associationTimer = new System.Timers.Timer(30000);
                this.associationTimer.Elapsed += new ElapsedEventHandler(this.AssociationTimer_Tick);
            }

            // 追加 2015/09/24 再度タイマー設定
            this.associationTimer.Enabled = true;
        }

        /// <summary>
        /// stop the association timer.
        /// </summary>
        public void StopAssociationTimer()
        {
            // Stopping before the first start does nothing.
            if (this.associationTimer != null)
            {
                this.associationTimer.Enabled = false;
            }
        }

        /// <summary>
        /// Timerのイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AssociationTimer_Tick(object sender, EventArgs e)
        {
            // Defaults to ended. A zero simulator handle, a zero process id or any exception all
            // lead to the stop below.
            bool isSimulationEnd = true;
            try
            {
                //異常終了している時は、判定処理をしない
                if (GlobalFunctions.IsSimulationPLCError)
                {
                    return;
                }

                Int32 pid = 0;
                if (SimulatorCommunicator.Instance.SimulatorHandler > 0)
                {
                    MainController.GetWindowThreadProcessId(new IntPtr(SimulatorCommunicator.Instance.SimulatorHandler), out pid);
                    // 追加 2014/12/04 Processが取得できているかチェック
                    if (pid > 0)
                    {
                        // GetProcessById throws when no process has that id. The catch below then
                        // treats the simulation as ended.
                        isSimulationEnd = Process.GetProcessById(pid) == null ? true : false;
                    }
                }
            }
            catch (Exception ex)
            {
                // 追加 2014/12/04 シミュレーション終了したかどうかの判定でエラーはログを記録して処理を続行する
                isSimulationEnd = true;
                var eLog = new ErrorLog(ex.Message, ex.StackTrace, ErrorType.Error);
                ErrorLogHandler.Instance.AddErrorLog(eLog);
            }
            finally
            {
                if (isSimulationEnd == true)
                {
                    // Elapsed is not raised on the UI thread, so the stop is queued onto it with
                    // BeginInvoke without waiting for it to finish.
                    this.BeginInvoke(new Action(this.StopAssociationSimulation));
                }

                if (GlobalFunctions.IsSimulationPLCError)
                {
                    // The message is also marshalled to the UI thread and owned by the main form.
                    // It is queued on each tick that finds the error flag set.
                    this.BeginInvoke(new Action(() =>
                        {
                            MessageBox.Show(mainForm, XMLResourceManager.Default.GetMLString("ERROR_MSG_PLC_COMMUNICATION_ERROR"), XMLResourceManager.Default.GetMLString("IDS_WINDLDR", "WindLDR"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }));
                }
            }
        }
        #endregion
    }
}
