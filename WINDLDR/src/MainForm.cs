/*
 * Handles the calls that the NV4 side makes into the main form, as the "NV4->WLR" log tag shows:
 * downloading, saving and converting the project, showing or closing the window, reporting
 * changes, and returning expansion-module, system-software and tag data. Most handlers return an
 * NV4IFReturnValue code. Any exception is logged as Critical and turned into UnknownError or an
 * empty result, and a finally block records the call's input and outcome through
 * AddSentAppInterfaceLogNV4. Work goes to MainController.Instance, cast to the controller for
 * GlobalFunctions.PLCType: FT2A Touch, FT1J, or the HGxG_V path for anything else. Shared state
 * includes GlobalFunctions.PLCType, ProgramDeviceAddressTranslationMode,
 * NV4Communicator.Instance.OpenFileName and mainForm. Simulator focus passing and queries from
 * other WindLDR instances are answered here as well.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.ServiceModel;
using System.Windows.Forms;

using WindLDR.CommonInterfaces.RungManagement;
using WindLDR.CommonInterfaces.TagManager;
using WindLDR.ConfigurationManagement;
using WindLDR.DataClasses.PLCs.FunctionAreaSettings;

using WindLDR.Globals;
using WindLDR.Globals.Enums;
using WindLDR.Globals.Constants;
using WindLDR.Globals.Functions;
using WindLDR.Globals.SystemUpdateInfo;

using WindOINV4.WCFNetNamedPipeService;

namespace WINDLDR
{
    using CommonClasses.DataClasses.ErrorLogHandler;
    using CommunicationManager.TCE;

	/// <summary>
	/// Main form.
	/// </summary>
	public partial class MainForm : DevComponents.DotNetBar.Office2007RibbonForm, WindLDR.CommonInterfaces.IWindLDRServerToWindLDR, WindOINV4.WCFNetNamedPipeService.IWindLDRServerToNV, WindOINV4.WCFNetNamedPipeService.IWindLDRServerToSimulator {

        #region IWindLDRServerToNV Members

        /// <summary>
        /// Looks for "project.cod" directly inside the given folder and hands it to the FT2A Touch
        /// controller. A false result becomes LadderCompileError; otherwise Success. If the
        /// controller is not an LDRFT2ATouchMainController, the `as` cast yields null and the call
        /// throws to the caller's catch.
        /// </summary>
        private int DownloadWindlDRProjectForFT2ATouch(string pathName)
        {
            int ret = NV4IFReturnValue.Success;

            // projectCodPath 取得
            string projectCodPath = System.IO.Path.Combine(pathName, "project.cod");

            if (!(MainController.Instance as LDRFT2ATouchMainController).DownloadWindlDRProjectForFTxJ(projectCodPath))
            {
                ret = NV4IFReturnValue.LadderCompileError;
                return ret;
            }
            return ret;
        }

        /// <summary>
        /// Same flow as the FT2A Touch download, but the project.cod path goes to the FT1J
        /// controller's DownloadWindlDRProjectForFTxJ.
        /// </summary>
        private int DownloadWindlDRProjectForFT1J(string pathName)
        {
            int ret = NV4IFReturnValue.Success;

            // projectCodPath 取得
            string projectCodPath = System.IO.Path.Combine(pathName, "project.cod");

            if (!(MainController.Instance as LDRFT1JMainController).DownloadWindlDRProjectForFTxJ(projectCodPath))
            {
                ret = NV4IFReturnValue.LadderCompileError;
                return ret;
            }
            return ret;
        }

		/// <summary>
		/// Download WindLDR Project
		/// </summary>

		/// <param name="pathName">ダウンロードするプロジェクトのパス</param>
		public int DownloadWindLDRProject(string pathName)
		{
			// ret is the value the finally block logs, so every return path assigns it first; the
			// logged code then matches what the caller receives.
			int ret = NV4IFReturnValue.Success;

			try
			{
                // ダウンロードするプロジェクトのパスにファイル名が含まれている場合
                if ((File.GetAttributes(pathName) & FileAttributes.Directory) != FileAttributes.Directory)
                {
                    // Only a directory is accepted; a path that names a file is logged as an Error
                    // and answered with UnknownError. A path that does not exist makes
                    // File.GetAttributes throw, which ends in the catch as UnknownError.
                    var error = new ErrorLog(
                        "The file name is set in the file path.",
                        string.Empty,
                        ErrorType.Error);

                    ErrorLogHandler.Instance.AddErrorLog(error);
                    ret = NV4IFReturnValue.UnknownError;
                    return ret;
                }

                // Dispatch by the current PLC type: FT2A Touch, then FT1J, and every other type
                // falls to the HGxG_V download.
                if (GlobalFunctions.IsFT2ATouch(GlobalFunctions.PLCType))
                {
                    ret = DownloadWindlDRProjectForFT2ATouch(pathName);
                }
                else if (GlobalFunctions.IsFT1J(GlobalFunctions.PLCType))
                {
                    ret = DownloadWindlDRProjectForFT1J(pathName);
                }
                else // HGxG_V
                {
                    ret = DownloadWindlDRProjectForHGxG_V(pathName);
                }

                // The follow-up steps run only when the PLC type supports both the LAD/FBD main
                // window and the NV4 interface. They update the size bar, place error markers,
                // refresh the ladder view and show messages, and they can turn Success into
                // Warning.
                if (WindLDR.Globals.PLCTypeDependentFunctionalities.PLCTypeDependentFunctionality.Instance.SupportsLADorFBDMainWindow() &&
                    WindLDR.Globals.PLCTypeDependentFunctionalities.PLCTypeDependentFunctionality.Instance.SupportsNV4Interface())
                {
                    // The error status is read for every download but used only when the download
                    // reported a compile error.
                    MainForm.PROGRAM_SIZE_STATUS programErrorStatus = MainController.Instance.GetProgramErrorStatus();
                    CommonInterfaces.IProgramEditor mainProgram = MainController.Instance.GetMainProgram();
                    if (ret == NV4IFReturnValue.LadderCompileError)
                    {
                        mainForm.SetBarProgramSize(mainProgram.ProgramSize, programErrorStatus);

                        WindLDR.CommonInterfaces.IMessageList messageList = WindLDR.MessageHandler.MessageHandler.GetCurrentMessageList();
                        for (int i = 0; i < messageList.Count(); i++)
                        {
                            WindLDR.CommonInterfaces.IError error = messageList.GetMessage(i);
                            // Each message gets a screen point so it can be located in the editor.
                            // The rung index is lowered by one before conversion, e.g. RungIndex 3
                            // is passed as 2.
                            error.ErrorMousePoint = WindLDR.ScreenEntityManager.CoordinatesConverstion.GetScreenPointFromLogicalPoint((IProgram)mainProgram, error.RungIndex - 1, error.ErrorPositionOnRung);
                        }
                    }
                    else
                    {
                        // Apart from the compile-error case, the size bar is always shown with
                        // Normal status, whatever GetProgramErrorStatus returned.
                        mainForm.SetBarProgramSize(mainProgram.ProgramSize, PROGRAM_SIZE_STATUS.Normal);
                    }

                    //MainControllerでLDR画面を入力モードに切り替え、Refreshを行う
                    if (mainForm.EditorMode == EnumEditorMode.Ladder) {
                        // Runs only while the editor is in Ladder mode. The active document is
                        // then invalidated so it repaints; the null check covers the case where no
                        // document tab is open.
                        MainController.Instance.ExcuteFileMenuCommand(5000, new int[0]);
                        if (mainForm.GetActiveDocument() != null) {
                            mainForm.GetActiveDocument().Invalidate();
                        }
                    }
                    // The message window is shown for every outcome before the final code is
                    // settled.
                    mainForm.InfoWindow.ShowErrorMessages(true);
                    if ((ret == NV4IFReturnValue.Success) &&
                       (WindLDR.MessageHandler.MessageHandler.GetCurrentMessageList().Count() > 0))
                    {
                      // A Success result with any message left in the current list is returned as
                      // Warning. For example, a clean download that leaves two messages gives
                      // Warning; error codes are returned unchanged.
                      ret = NV4IFReturnValue.Warning;
                    }
                }

                return ret;
			}
			catch (Exception ex)
			{
				// This also catches a failed controller cast or a missing path, so the NV4 caller
				// always gets a code instead of an exception.
				var error = new ErrorLog(ex.Message, ex.StackTrace, ErrorType.Critical); 
				ErrorLogHandler.Instance.AddErrorLog(error);

       	        ret = NV4IFReturnValue.UnknownError;
				return ret; 
			}
            finally
            {
                // Runs on every exit, including the early returns, and records the path and the
                // final code.
                ErrorLogHandler.Instance.AddSentAppInterfaceLogNV4("NV4->WLR", "DownloadWindLDRProject", pathName, ret.ToString());
            }
		}
		
		/// <summary>
		/// SaveWindLDRProjectAs
		/// </summary>

		/// <param name="fileName">ファイル名</param>
		public int SaveWindLDRProjectAs(string fileName)
		{
			// Starts as Success and is changed only by the extension check, a failed save or an
			// exception.
			int ret = NV4IFReturnValue.Success;

			try
			{
                // 拡張子が .pjw ではない場合
                if (Path.GetExtension(fileName).ToLowerInvariant() != ".pjw")
                {
                    // The extension check ignores case, so "proj.PJW" is saved while "proj.txt" or
                    // a name with no extension returns ArgumentError without saving. A null name
                    // makes GetExtension return null, so ToLowerInvariant throws and the result is
                    // UnknownError.
                    ret = NV4IFReturnValue.ArgumentError;
                    return ret; 
                }

                bool saveProjectResult = false;
                if (GlobalFunctions.IsFT2ATouch(GlobalFunctions.PLCType) ||
                    GlobalFunctions.IsFT1J(GlobalFunctions.PLCType))
                {
                    // FT1J goes through the same LDRFT2ATouchMainController cast as FT2A Touch. If
                    // the current controller cannot be cast to that type, the null reference
                    // throws into the catch.
                    saveProjectResult = (MainController.Instance as LDRFT2ATouchMainController).SaveProject(fileName);
                }
                else // HGxG_V
                {
                    // Every type other than FT2A Touch and FT1J uses the HGxG controller's
                    // NV4-specific save.
                    saveProjectResult = (MainController.Instance as LDRHGxGMainController).SaveProjectForNV4(fileName);
                }

                if (!saveProjectResult)
				{
                    // A false result from either save method is reported as SaveError, which is
                    // separate from an exception (UnknownError).
                    ret = NV4IFReturnValue.SaveError;
                    return ret; 
				}

				return ret;
			}
			catch (Exception ex)
			{
				var error = new ErrorLog(ex.Message, ex.StackTrace, ErrorType.Critical); 
				ErrorLogHandler.Instance.AddErrorLog(error);

       	ret = NV4IFReturnValue.UnknownError;
				return ret; 
			}
            finally
            {
                ErrorLogHandler.Instance.AddSentAppInterfaceLogNV4("NV4->WLR", "SaveWindLDRProjectAs", fileName, ret.ToString());
            }
		}

		/// <summary>
		/// ChangeWindLDROIType
		/// </summary>

		/// <param name="plcType">plcType</param>

        public int ChangeWindLDROIType(int plcType, int endian)
		{
			// Any failure in either conversion path becomes UnknownError, except the ArgumentError
			// codes that the FT1A route can return.
			int ret = NV4IFReturnValue.Success;

			try
			{
                // Both FT2A Touch and FT1J Touch targets take the FTxJ conversion. Every other
                // plcType value, including unknown numbers, falls through to the HGxG_V conversion
                // below.
                if ((plcType == (int)EnumPLCTypes.FT2A_Touch) || (plcType == (int)EnumPLCTypes.FT1J_Touch))
                {
                    // FT1J_Touch で 前回がFT1A_Touchだった場合はそのままAPでFT1J_Touchに変換する
                    if ((GlobalFunctions.ProjectTemporaryFolderPath == null) && (plcType == (int)EnumPLCTypes.FT1J_Touch))
                    {
                        // The FT1A route is chosen only when ProjectTemporaryFolderPath is null
                        // and the target is FT1J Touch. An FT2A Touch target never takes it, and
                        // endian is used only on this route.
                        ret = ChangeTypeFromFT1AToFTxJ(plcType, endian);
                    }
                    else
                    {
                        // Otherwise the current main program is converted in place; a false result
                        // from NV4Communicator becomes UnknownError.
                        ILadder mainProgram = (MainController.Instance as LDRFT2ATouchMainController).GetMainProgram() as ILadder;
                        if (!NV4Communicator.Instance.ChangePLCTypeForFTxJ(plcType, mainProgram))
                        {
                            ret = NV4IFReturnValue.UnknownError;
                        }
                    }
                    // Returns here so an FTxJ target never reaches the HGxG_V conversion.
                    return ret;
                }

                // The HGxG_V path ignores endian and converts the main program held by the HGxG
                // controller.
                ILadder mainProgramHGxG_V = (MainController.Instance as LDRHGxGMainController).GetMainProgram() as ILadder;
                if (!NV4Communicator.Instance.ChangePLCTypeForHGxGV(plcType, mainProgramHGxG_V))
                {
                    ret = NV4IFReturnValue.UnknownError;
                }
                return ret;
			}
			catch (Exception ex)
			{
				var error = new ErrorLog(ex.Message, ex.StackTrace, ErrorType.Critical); 
				ErrorLogHandler.Instance.AddErrorLog(error);

                ret = NV4IFReturnValue.UnknownError;
				return ret; 
			}
            finally
            {
                // Only plcType is logged as input; endian does not appear in the log entry.
                ErrorLogHandler.Instance.AddSentAppInterfaceLogNV4("NV4->WLR", "ChangeWindLDROIType", plcType.ToString(), ret.ToString());
            }
		}

        /// <summary>
        /// FT1AからFTxJ系への機種変換を実施する
        /// </summary>
        private int ChangeTypeFromFT1AToFTxJ(int plcType, int endian)
        {
            // result carries two checks in turn: first the open of the FT1J project, then the type
            // conversion.
            bool result = false;
            int ret = NV4IFReturnValue.Success;
            try
            {
                // Stays null unless the target is FT1J Touch; any other target returns before it
                // is used.
                ILadder program = null;
                //OpenFinishDownloadRungをNullにしないと 変換前のFT1Aの-Xのx目を表示してしまう
                string path = NV4Communicator.Instance.OpenFileName;
                // The original file name is kept in path for ReadFT1AProject below, so it must be
                // read before this line clears it. The shared property is not restored afterward.
                NV4Communicator.Instance.OpenFileName = string.Empty;

                // FT1ATouchTmpPro.pjw ファイルを WindLDR にオープンする

                // NV4からのDownload終了後の表示を-Xが0にするため 変換元がFT1Aの時だけ
                // 変換先と同じ機種でOpenする（表記も同じIDEC__FT1J__Touchにすること）
                // 変換先が他の機種でもOpenNV4ならNV4の機種は変換前の機種にしたいので、ここは使わない
                if (plcType == (int)EnumPLCTypes.FT1J_Touch)
                {
                    // The global PLC type is switched before the open, so code that reads
                    // GlobalFunctions.PLCType during OpenNV4File already sees FT1J Touch.
                    GlobalFunctions.PLCType = EnumPLCTypes.FT1J_Touch;

                    // FT1A -> FT1J のときのアドレス変換は無しとし、
                    // OpenNV4File()も見据えて、変換モードを有効にする
                    GlobalFunctions.ProgramDeviceAddressTranslationMode = true;

                    // NV4は変換前の機種にしたいのでOpenNV4Fileではない。
                    // FT1ATouchのPJWが相手なので、これでもオープンできるはず。
                    // FT1J と同じ扱いでOpenNV4Fileを呼ぶとFT1Aを読めないので。
                    result = ((LDRFT1JMainController)(MainController.Instance)).OpenNV4File();

                    // The program is taken from the FT1J controller after the open, so it is the
                    // newly opened FT1J program that receives the FT1A data.
                    program = ((LDRFT1JMainController)(MainController.Instance)).GetMainProgram() as ILadder;
                }
                else
                {
                    // Only FT1J Touch is a valid target here; ChangeWindLDROIType routes nothing
                    // else to this method, so this branch acts as a guard.
                    ret = NV4IFReturnValue.ArgumentError;
                    return ret;
                }
                if (!result)
                {
                    // A failed open is reported as ArgumentError, not UnknownError.
                    ret = NV4IFReturnValue.ArgumentError;
                    return ret;
                }

                // The FT1A project at the saved path is read into the newly opened program, and
                // then converted using the target type, this form and the endian value.
                MainController.Instance.ReadFT1AProject(path, program);
                result = NV4Communicator.Instance.ChangePLCTypeForFT1AToFTxJ(plcType, program, this, endian);
                if (!result)
                {
                    // On success, the device address list is rebuilt only after the conversion has
                    // changed the function area settings, so it reflects the new type.
                    ret = NV4IFReturnValue.UnknownError;
                }
                else
                {
                    //機種変換でfunctionareasttingを更新した後にDeviceAddressListを更新する
                    MainController.Instance.ReplaceDeviceAddressList();
                }
                return ret;
            }
            catch (Exception e)
            {
                // Exceptions are logged here and also produce a second log entry: the outer
                // ChangeWindLDROIType logs its own call as well.
                var error = new ErrorLog(e.Message, e.StackTrace, ErrorType.Critical);
                ErrorLogHandler.Instance.AddErrorLog(error);
                ret = NV4IFReturnValue.UnknownError;
                return ret;
            }
            finally
            {
                // The translation mode set for the FT1J open is switched off on every exit,
                // including errors and early returns, so later opens do not run in translation
                // mode.
                GlobalFunctions.ProgramDeviceAddressTranslationMode = false;
                ErrorLogHandler.Instance.AddSentAppInterfaceLogNV4("NV4->WLR", "ChangeTypeFromFT1AToFTxJ", plcType.ToString(), ret.ToString());
            }
        }
		/// <summary>
		/// Shows WindLDR Window
		/// </summary>
		public int ShowWindLDRWindow()
		{
			// The result is UnknownError only if stopping the keyboard mechanism, showing the form
			// or selecting the tab throws.
			int ret = NV4IFReturnValue.Success;

			try
			{
                // attach 時のキーボード送信機構の中止
                if (GlobalFunctions.ApplicationInvoker == TALVINIAApplications.AttachedNV4 ||
                    GlobalFunctions.ApplicationInvoker == TALVINIAApplications.AttachedNV4standalone)
                {
                    // The keyboard mechanism is stopped only when WindLDR was started attached to
                    // NV4, either form of attachment.
                    DisableKeyborad.Stop();
                }
                // The active document is captured before the form is maximized, and its tab is
                // selected again afterward, so the same program stays in front.
                var activeDocument = GetActiveDocument();
                ShowMainForm(FormWindowState.Maximized, false, false);
                if (activeDocument != null)
                {
                    ShowTabPage(activeDocument);
                }

				return ret;
			}
			catch (Exception ex)
			{
				var error = new ErrorLog(ex.Message, ex.StackTrace, ErrorType.Critical); 
				ErrorLogHandler.Instance.AddErrorLog(error);

                ret = NV4IFReturnValue.UnknownError;
				return ret; 
			}
            finally
            {
                ErrorLogHandler.Instance.AddSentAppInterfaceLogNV4("NV4->WLR", "ShowWindLDRWindow", string.Empty, ret.ToString());
            }

		}

		/// <summary>
		/// Check is WindLDR Data changed.
		/// </summary>
		/// <returns></returns>
		public int IsWindLDRDataChanged()
		{
			// The default answer is "not changed". An exception gives UnknownError, which
			// ExitWindLDRProcess treats the same as "changed" because it only checks for
			// inequality with WindLDRDataNoChanged.
			int ret = NV4IFReturnValue.WindLDRDataNoChanged;

			try
			{            
				if (MainController.Instance.IsProjectModified())
				{
                    ret = NV4IFReturnValue.WindLDRDataChanged;
				}
                return ret;
			}
			catch (Exception ex)
			{
				var error = new ErrorLog(ex.Message, ex.StackTrace, ErrorType.Critical); 
				ErrorLogHandler.Instance.AddErrorLog(error);

                ret = NV4IFReturnValue.UnknownError;
                return ret; 
			}
            finally
            {
                ErrorLogHandler.Instance.AddSentAppInterfaceLogNV4("NV4->WLR", "IsWindLDRDataChanged", string.Empty, ret.ToString());
            }
		}

		/// <summary>
		/// Closes the form as if the user had closed it, but only when the form can be seen.
		/// </summary>
		public int CloseWindLDRWindow()
		{
			int ret = NV4IFReturnValue.Success;

			try
			{
			    // A hidden form or one with zero opacity is left open, and Success is still
			    // returned.
			    if (mainForm.Visible && (0 !=  mainForm.Opacity))
                {
					// The reason is set before Close so that code reading FormClosingReason during
					// closing sees UserClosing.
					mainForm.FormClosingReason = CloseReason.UserClosing;
					mainForm.Close();
                }                
				return ret;
			}
			catch (Exception ex)
			{
				var error = new ErrorLog(ex.Message, ex.StackTrace, ErrorType.Critical);
				ErrorLogHandler.Instance.AddErrorLog(error);

                ret = NV4IFReturnValue.UnknownError;
				return ret; 
			}
            finally
            {
                ErrorLogHandler.Instance.AddSentAppInterfaceLogNV4("NV4->WLR", "CloseWindLDRWindow", string.Empty, ret.ToString());
            }
		}


        /// <summary>
        /// Gets the info of current units.
        /// </summary>
        /// <returns>A list of information of the slots in expansion module editor dialog.</returns>
        public List<ExpansionModuleInfo> GetExpansionModuleInfoInExpansionModuleEditorDialog()
        {
            // Filled in slot order. On error it is emptied, so the caller gets either the full
            // list or an empty list.
            List<ExpansionModuleInfo> retModuleInfo = new List<ExpansionModuleInfo>();

            // The lambda reads retModuleInfo when the finally block runs, so the log shows the
            // final list: "module count = 0" after an error.
            Func<string> getAPIResult = () =>
            {
                string ret = string.Format("module count = {0}", retModuleInfo.Count);
                foreach (ExpansionModuleInfo moduleInfo in retModuleInfo)
                {
                    ret += string.Format(",#{0}, {1}",
                        moduleInfo.SlotNumber,
                        moduleInfo.ModuleName);
                }

                return ret;
            };
            try
            {
                var mainProgram = (MainController.Instance.GetMainProgram() as ILadder);
                // The settings must be FAS_HGxG; for any other PLC type the cast yields null, and
                // reading MaxExpansionModule throws, giving an empty list.
                var fasHGxG = (mainProgram.GetPlc().GetFunctionAreaSettings() as FAS_HGxG);
                var exsetting = mainProgram.FC6AExpansionModulesInfo;

                for (int i = 0, count = fasHGxG.MaxExpansionModule; i < count; i++)
                {
                    // Row 2+i of the first list holds slot i+1, so the first two rows are skipped.
                    // The loop stops at the smaller of MaxExpansionModule and the row count minus
                    // two; for example, with 5 rows and a maximum of 7, it reads rows 2 to 4 as
                    // slots 1 to 3.
                    if (exsetting.FC6AExpansionModuleList[0].Count - 2 <= i)
                    {
                        break;
                    }
                    var row = exsetting.FC6AExpansionModuleList[0][2 + i];
                    ExpansionModuleInfo moduleInfo;

                    moduleInfo.SlotNumber = i + 1;
                    // The module type string is copied into the returned struct.
                    moduleInfo.ModuleName = string.Copy(row.FC6AExpansionModuleType);

                    retModuleInfo.Add(moduleInfo);
                }
            }
            catch (Exception ex)
            {
                ErrorLog error = new ErrorLog(ex.Message, ex.StackTrace, ErrorType.Critical);
                ErrorLogHandler.Instance.AddErrorLog(error);
                // Entries added before the exception are discarded, so a partial list is never
                // returned.
                retModuleInfo.Clear();
            }
            finally
            {
                ErrorLogHandler.Instance.AddSentAppInterfaceLogNV4("NV4->WLR", "GetExpansionModuleInfoInExpansionModuleEditorDialog", "nothing", getAPIResult());
            }

            return retModuleInfo;
        }

        /// <summary>
        /// Gets the available system software of the specified expansion module type.
        /// </summary>
        /// <param name="expansionModuleType">Expansion module type whose available system software will be retrieved.</param>
        /// <returns>A list of available system software.</returns>
        public List<ExpansionModuleSystemSoftware> GetExpansionModuleSystemsoftware(int expansionModuleType)
        {
            // The version list and the file names both come from this shared instance, keyed by
            // the current PLC type.
            WindLDR.Globals.SystemUpdateInfo.SystemUpdateInfo systemProgramInfo = WindLDR.Globals.SystemUpdateInfo.SystemUpdateInfo.Instance;
            List<ExpansionModuleSystemSoftware> retSystemSoftware = new List<ExpansionModuleSystemSoftware>();

            // Function to get the relative path to .bin file in the folder of WindLDR.exe
            Func<EnumModuleType, string, string> getRelativePathToFile =
                (moduleType, version) =>
                {
                    var filename = systemProgramInfo.GetSystemFilename(
                        GlobalFunctions.PLCType,
                        version,
                        moduleType);
                    // The result starts with ConfigurationManager.ApplicationPath, then the PLC
                    // folder and the system file name with ".bin". For example, a file name X
                    // gives ApplicationPath\PLC\X.bin on Windows.
                    return ConfigurationManager.ApplicationPath +
                        Path.DirectorySeparatorChar + "PLC" + Path.DirectorySeparatorChar + filename + ".bin";
                };

            // Function to get the string the API returns.
            Func<string> getAPIResult = () =>
            {
                // Builds the log text as a count followed by ",itemN, version, path" for each
                // entry, in list order.
                int i = 0;
                string ret = string.Format("version list count = {0}", retSystemSoftware.Count);
                foreach (ExpansionModuleSystemSoftware item in retSystemSoftware)
                {
                    ret +=
                        string.Format(",item{0}, {1}, {2}",
                        i,
                        item.Version,
                        item.RelativePathToBinFile);
                    ++i;
                }

                return ret;
            };

            try
            {
                EnumModuleType moduleType;

                // Each expansion category maps to one module type, Analog to FC6A_A8MR and Digital
                // to FC6A_D8TR, which selects the version list. Any other value throws, which is
                // logged and gives an empty list.
                if (expansionModuleType == ExpansionModuleType.Analog)
                {
                    moduleType = EnumModuleType.FC6A_A8MR;
                }
                else if (expansionModuleType == ExpansionModuleType.Digital)
                {
                    moduleType = EnumModuleType.FC6A_D8TR;
                }
                else
                {
                    throw new Exception(
                        string.Format("An unknown expansionModuleType(={0}) is set.",
                        expansionModuleType));
                }

                foreach (string version in
                    systemProgramInfo.GetExModuleSystemProgramList(GlobalFunctions.PLCType, moduleType))
                {
                    ExpansionModuleSystemSoftware item;

                    // Version holds the number from GetSystemVersionNumber, while the file path is
                    // built from the raw version string.
                    item.Version = systemProgramInfo.GetSystemVersionNumber(version);
                    item.RelativePathToBinFile = getRelativePathToFile(moduleType, version);

                    retSystemSoftware.Add(item);
                }
            }
            catch (Exception ex)
            {
                ErrorLogHandler.Instance.AddErrorLog(
                    new ErrorLog(ex.Message, ex.StackTrace, ErrorType.Critical));
                // A failure partway through drops the versions already collected.
                retSystemSoftware.Clear();
            }
            finally
            {
                ErrorLogHandler.Instance.AddSentAppInterfaceLogNV4("NV4->WLR", "GetExpansionModuleSystemsoftware", expansionModuleType.ToString(), getAPIResult());
            }

            return retSystemSoftware;
        }

        /// <summary>
        /// Exit WindLDR process
        /// </summary>
        public int ExitWindLDRProcess(bool isForce = false)
        {
            // Success unless cleanup or closing throws; both steps record UnknownError in ret and
            // continue.
            int ret = NV4IFReturnValue.Success;

            try
            {
                // Unless forced, unsaved changes, or an error while checking for them, return
                // ExitNoSave at once: nothing is deleted, the form stays open and no
                // ExitWindLDRProcess log entry is written.
                if (!isForce && IsWindLDRDataChanged() != NV4IFReturnValue.WindLDRDataNoChanged)
                {
                    return NV4IFReturnValue.ExitNoSave;
                }

                // NV4 ExitWindLDRProcess処理 一時フォルダ削除
                if (GlobalFunctions.IsHGxG_V(GlobalFunctions.PLCType))
                {
                    (MainController.Instance as LDRHGxGMainController).DeleteTemporaryFolders();
                }
                else if (GlobalFunctions.IsFT2ATouch(GlobalFunctions.PLCType) ||
                    GlobalFunctions.IsFT1J(GlobalFunctions.PLCType))
                {
                    (MainController.Instance as LDRMainController).DeleteTemporaryFolders();
                }
            }

            catch (Exception ex)
            {
                // Temporary folders are deleted only for HGxG_V, FT2A Touch and FT1J types. A
                // failure here is logged, but the form is still closed by the next block.
                var error = new ErrorLog(ex.Message, ex.StackTrace, ErrorType.Critical);
                ErrorLogHandler.Instance.AddErrorLog(error);
                ret = NV4IFReturnValue.UnknownError;
            }

            try
            {
                // FormOwnerClosing marks this close as coming from the owner, as opposed to the
                // UserClosing reason that CloseWindLDRWindow sets.
                mainForm.FormClosingReason = CloseReason.FormOwnerClosing;
                mainForm.Close();
            }
            catch (Exception ex)
            {
                var error = new ErrorLog(ex.Message, ex.StackTrace, ErrorType.Critical);
                ErrorLogHandler.Instance.AddErrorLog(error);
                ret = NV4IFReturnValue.UnknownError;
            }

            // Without a finally block, this entry is written only once both steps have run, never
            // on the early ExitNoSave return.
            ErrorLogHandler.Instance.AddSentAppInterfaceLogNV4("NV4->WLR", "ExitWindLDRProcess", "", ret.ToString());

            return ret;
        }


        /// <summary>
        /// Refer to the description of the ITagManager.GetTagInfo(int symbolTableId) function.
        /// </summary>
        /// <returns>a list of TagInfo</returns>
        public Tuple<List<TagInfo>, List<string>> GetTagInfo()
        {
            // Stays null only if Tuple.Create is never reached; both the normal path and the catch
            // assign it.
            Tuple<List<TagInfo>, List<string>> tagInfoResult = null;
            List<TagInfo> tagInfo = new List<TagInfo>();
            List<string> txts = new List<string>();
            ISymbolTable symbolTable = null;
            try
            {
                // Symbol table -1 is the one that CreateSymbolTableAction registers.
                symbolTable = mainForm.TagManager.GetSymbolTable(-1);
                if (!NV4Communicator.Instance.GetTagInfoToNV4(symbolTable, out tagInfo, out txts))
                {
                    // A false result from the communicator is answered with two empty lists, not
                    // an error code.
                    tagInfo = new List<TagInfo>();
                    txts = new List<string>();
                }

                tagInfoResult = Tuple.Create(tagInfo, txts);

                // The NV4 tag buffers in the symbol table are cleared only after the result tuple
                // has been built from the lists.
                symbolTable.ClearOriginalTagInfoNV4();
                symbolTable.ClearTagInfoNV4();
            }

            catch (Exception ex)
            {
                var error = new ErrorLog(ex.Message, ex.StackTrace, ErrorType.Critical);
                ErrorLogHandler.Instance.AddErrorLog(error);
                // The caller gets empty lists, but the finally log still uses the tagInfo and txts
                // locals, which may hold data from before the exception.
                tagInfoResult = Tuple.Create(new List<TagInfo>(), new List<string>());
            }
            finally
            {
                // The tag part of the log is empty unless saving of interface logs is switched on;
                // see GetTagInfoString.
                ErrorLogHandler.Instance.AddSentAppInterfaceLogNV4("NV4->WLR", "GetTagInfo", "", GetTagInfoString(tagInfo) + " " + string.Join(",", txts));
            }

            return tagInfoResult;
        }

        /// <summary>
        /// Refer to the description of the ILadder.UpdateWindLDREndian function.
        /// </summary>
        public int UpdateWindLDREndian(int endian)
        {
            int ret = NV4IFReturnValue.Success;

            try
            {
                // Only the FT2A Touch controller type is cast here; any other controller gives a
                // null reference, which is reported as UnknownError.
                ILadder mainProgram = (MainController.Instance as LDRFT2ATouchMainController).GetMainProgram() as ILadder;
                NV4Communicator.Instance.UpdateWindLDREndian(mainProgram, endian);
                return ret;
            }
            catch (Exception ex)
            {
                var error = new ErrorLog(ex.Message, ex.StackTrace, ErrorType.Critical);
                ErrorLogHandler.Instance.AddErrorLog(error);

                ret = NV4IFReturnValue.UnknownError;
                return ret;
            }
            finally
            {
                // The endian value is not recorded; the input field of the log entry is empty.
                ErrorLogHandler.Instance.AddSentAppInterfaceLogNV4("NV4->WLR", "UpdateWindLDREndian", string.Empty, ret.ToString());
            }
        }

        /// <summary>
        /// Joins the tags as "Address/Name/Comment" entries separated by commas, e.g. two tags give
        /// "A1/n1/c1,A2/n2/c2". It returns an empty string when interface logging is off, so no
        /// string is built.
        /// </summary>
        private string GetTagInfoString(List<TagInfo> tagInfo)
        {
            var ret = string.Empty;

            if (!GlobalFunctions.IsSaveAppInterfaceLog)
            {
                return ret;
            }

            var count = tagInfo.Count;
            for (int i = 0; i < count; ++i)
            {
                // The comma goes before every entry except the first; the first entry always
                // contains "/", so ret is no longer empty after it.
                if (!string.IsNullOrEmpty(ret))
                {
                    ret += ",";
                }
                var item = tagInfo[i];
                ret += item.Address + "/" + item.Name + "/" + item.Comment;
            }

            return ret;
        }
        #endregion

        protected void CreateSymbolTableAction()
        {
            // ID -1 is the same table ID that GetTagInfo reads through the tag manager.
            int SymbolTableID = -1;

            ISymbolTable symbolTable = MainController.Instance.CreateSymbolTable(SymbolTableID);
            symbolTable.SymbolTableID = SymbolTableID;
            // Any existing table with this ID is deleted before the new one is added, so the tag
            // manager holds one table for it. The same instance is then attached to the main
            // program's PLC.
            tagManager.DeleteSymbolTable(SymbolTableID);
            tagManager.AddSymbolTable(symbolTable);

            (MainController.Instance.GetMainProgram() as WindLDR.CommonInterfaces.RungManagement.ILadder).GetPlc().SymbolTable = symbolTable;
        }

        /// <summary>
        /// Opens a project file while the file state is set to the simulation-off opening state.
        /// Exceptions are not caught here and reach the caller.
        /// </summary>
        public bool OpenProject(string filePath)
        {
            try
            {
                // 自動判別モードが強制的にTrunOnされてしまっているので、現在のステータスをTurnOnにする。
                MainController.Instance.CurrentFileState = ProjectState.PROJECT_OPENING_SIMULATION_TURNOFF;
                // The open runs while the state is PROJECT_OPENING_SIMULATION_TURNOFF.
                return MainController.Instance.OpenProjectFile(filePath, false);
            }
            finally
            {
                // The state is reset to PROJECT_OPENING_SIMULATION_TURNON whether the open
                // succeeds, fails or throws.
                MainController.Instance.CurrentFileState = ProjectState.PROJECT_OPENING_SIMULATION_TURNON;
            }
        }

        #region IWindLDRServerToSimImpl members
        /// <summary>
        /// Brings the window with the given handle to the foreground, as the simulator requests.
        /// </summary>
        public void PassFocus(IntPtr hWnd)
        {
            SetForegroundWindow(hWnd);
        }
        #endregion
        #region IWindLDRServerToWindLDR members
        /// <summary>
        /// Reports whether the current program is FBD, as decided by GlobalFunctions.
        /// </summary>
        public bool IsFBD()
        {
            return GlobalFunctions.IsFBDProgram();
        }

        public EnumPLCTypes GetPLCType()
        {
            // Returns the PLC type held globally, which ChangeTypeFromFT1AToFTxJ can change.
            return GlobalFunctions.PLCType;
        }

        public bool IsPartProtect()
        {
            // A main program that is not an ILadder, or is null, is reported as not protected.
            var programEdit = MainController.Instance.GetMainProgram() as ILadder;
            if (null == programEdit)
            {
                return false;
            }
            // A PartProtectedRung of -1 means no protected rung; any other value counts as part
            // protection.
            return programEdit.PartProtectedRung != -1;
        }

        public void CompleteInitializeWindLDR()
        {
            // Closes the progress display held by WindLDRCommunicator once initialization is
            // complete.
            WindLDRCommunicator.Instance.CloseProgress();
        }

        public void ExitWindLDR()
        {
                // The modified flag is cleared on all programs before Close, so the close sees no
                // modified programs.
                mainForm.ScreenManager.SetModifiedFlagForAllPrograms(false);
                mainForm.Close();
        }

        public string WriteMainProgram()
        {
            // The file is placed beside the main program's file, with the extension changed to
            // ".main"; FileMode.Create overwrites any existing file of that name.
            string fileName = Path.ChangeExtension(MainController.Instance.GetMainProgram().FileName, ".main");
            ILadder mainProgram = MainController.Instance.GetMainProgram() as ILadder;
            using (FileStream stream = new FileStream(fileName, FileMode.Create, FileAccess.Write))
            {
                // The serializer writes the main program together with the symbol table that
                // matches the program's ID.
                var serializer = new WindLDR.Serialization.LadderProgramSerializer(90500);
                serializer.WriteLadderProgram(stream, mainProgram,
                    mainForm.TagManager.GetSymbolTable(mainProgram.ID));
            }
            // The path is returned so the caller can locate the written file.
            return fileName;
        }

        public List<WindLDR.Globals.Structures.ProgramInfo> GetProgramInfo()
        {
            List<WindLDR.Globals.Structures.ProgramInfo> retLst = new List<WindLDR.Globals.Structures.ProgramInfo>();

            WindLDR.CommonInterfaces.RungManagement.ILadder mainProgram = MainController.Instance.GetMainProgram() as WindLDR.CommonInterfaces.RungManagement.ILadder;
            // The main program always comes first, with number -1 and an empty name. Subroutines
            // follow, then user-defined macros, each in collection order.
            retLst.Add(new WindLDR.Globals.Structures.ProgramInfo(WindLDR.Globals.Structures.ProgramInfo.Types.MainProgram, -1, string.Empty));

            foreach (WindLDR.CommonInterfaces.RungManagement.ISubroutine subroutine in mainProgram.Subroutines)
            {
                retLst.Add(new WindLDR.Globals.Structures.ProgramInfo(WindLDR.Globals.Structures.ProgramInfo.Types.Subroutine, subroutine.Number, subroutine.Name));
            }

            foreach (WindLDR.CommonInterfaces.RungManagement.IUserDefineMacro macro in mainProgram.UserDefineMacros)
            {
                retLst.Add(new WindLDR.Globals.Structures.ProgramInfo(WindLDR.Globals.Structures.ProgramInfo.Types.UserDefineMacro, macro.Number, macro.Name));
            }

            return retLst;
        }
        #endregion
    }
}
