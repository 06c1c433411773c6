/*
 * Runs the one-time start-up of the main ribbon form. It loads the WINDLDR INI and, if the INI
 * asks for it, restores factory copies of the INI and layout. It picks the PLC type and UI
 * language according to which application invoked it, and validates that PLC type against a
 * per-language ApplicationInfo INI. It then applies communication, ribbon, status bar and toolbox
 * settings, offers recovery of backed-up projects, opens a file in the way each invoker needs, and
 * imports delivered EDS files. Most results go into static state on GlobalFunctions and
 * GlobalObjects, and into windLDRIniFile. The order matters: the INI must be loaded before any
 * read, the language before the ApplicationInfo file, and the PLC type before the communication
 * settings. Every exit path for the NV4-family and WorkCradle invokers reports back through that
 * invoker's communicator.
 */
using System;
using System.IO;
using System.IO.Ports;
using System.Collections;
using System.Configuration;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Diagnostics;
using System.ServiceModel;
using System.Xml.Serialization;
using System.Linq.Expressions;
using System.Linq;
using System.Security.Cryptography;

using WindLDR;
using WindLDR.Forms;
using WindLDR.Globals.ResourceManagement;
using WindLDR.ConfigurationManagement;
using WindLDR.MessageHandler;
using WindLDR.Globals.INIFileHandler;
using WindLDR.LadderManager;
using WindLDR.Globals.Objects;
using WindLDR.Globals.Constants;
using WindLDR.Globals.Enums;
using WindLDR.Globals.Structures;
using WindLDR.InstructionManager;
using WindLDR.ExitCode;
using WindLDR.Globals.PLCCommunication;
using WindLDR.Serialization;
using WindLDR.ScriptManager.Dialogs;
using WindLDR.WLRNV4CommonDialog.Dialogs;
using WindLDR.ScriptManager;
using WindLDR.Globals.Functions;
using WindLDR.PLCMonitoring;
using WindLDR.ServilceActivity;
using WindLDR.Controls;
using WindLDR.Globals;
using WindLDR.IComCommunicator;
using WindLDR.SimpleDataLink;
using WindLDR.PIDMonitor;
using WindLDR.PIDDMonitor;
using WindLDR.CommonInterfaces;
using WindLDR.CommonInterfaces.ScreenEntityManager;
using WindLDR.CommonInterfaces.TagManager;
using WindLDR.CommonInterfaces.ConfigurationManager;

using WindOINV4.WCFNetNamedPipeService;

using DevComponents.DotNetBar;
using WindLDR.Globals.PLCTypeDependentFunctionalities;
using ST = WindLDR.WLRNV4CommonDialog.Constants.CommonConstants.ScreenTip;

using CommonInterfaces.CommonInterfaces.CommonClasses.Resources;

using WLRMonitorService = WindLDR.Communication.ServiceActivity;
using WindLDR.ReverseTranslatorManager;
using System.Management;
using CommonClasses.DataClasses.ErrorLogHandler;
using System.Drawing.Text;
using System.Security.Claims;
using WindLDR.WLRNV4CommonLibraries;
using WLRNV4CommonLibraries.EDS;
using iCom = WindLDR.CommonInterfaces.IComCommunicator;
using CommonInterfaces.CommonInterfaces.Common.Command;
using WindLDR.WLRNV4CommonLibraries.Toolbox;
using WindLDR.CommonInterfaces.EDS;
using CommonInterfaces.CommonInterfaces.CommonClasses.WLRUpgradeService;
using WindLDR.MBTypeDependentFunctionalities;
using WindLDR.CommonClasses.DataClasses;
using WLRNV4CommonLibraries.PortableReaderNotification;
using WindLDR.PortableReaderNotification;
using TCE.NV4.Communicator;
using CommunicationManager.TCE;
using CommonClasses.DataClasses.Miscellaneous;
using CommonClasses.DataClasses;
using CommonClasses.Serialization;
using WLRNV4CommonErrorLog;

namespace WINDLDR
{
    [ServiceBehavior(ConcurrencyMode = ConcurrencyMode.Reentrant, InstanceContextMode = InstanceContextMode.Single)]
    public partial class MainForm : Office2007RibbonForm, IWindLDRServerToNV, IWindLDRServerToWindLDR, IWindLDRServerToSimulator
    {
        /// <summary>
        /// To process the events when the form is loaded(For 1st Time). 
        /// Process to init UI, connection Setting,load subMenu etc.
        /// </summary>
        /// <param name="sender">Object raised the event</param>
        /// <param name="e">Event Arguments</param>
        private async void MainForm_Load(object sender, EventArgs e)
        {
            // Only the plain NV4 invoker hides the form here, so the set-up below runs without the
            // window on screen. The NV4_FT2J and NV4_FT1J invokers are not hidden at this point.
            if (GlobalFunctions.ApplicationInvoker == TALVINIAApplications.NV4)
            {
                this.Hide();
            }

            // The integer inputs are placed into their ribbon containers before the DesignMode
            // check, so this also happens when the form is opened in the designer.
            NumberOfColumnsControlContainer.Control = IntInputNoOfColumns;
            LineWidthControlContainer.Control = IntInputLineWidth;
            CommentLinesControlContainer.Control = IntInputCommentLines;

            // These static size fields are shared with ScriptEditorDialog and are reset to zero on
            // every load.
            ScriptEditorDialog.scriptEditorformWidth = 0;
            ScriptEditorDialog.scriptEditorformHeight = 0;

            // Everything after this point touches files, INI values, other processes and host
            // communicators, so design-time loading stops here.
            if (DesignMode)
                return;

            // Initialize the Configuration Manger
            _ = ConfigurationManager.Instance;

            // ConfigurationManager and MessageHandler both get the executable's folder. The
            // factory-reset paths below are built on ConfigurationManager.ApplicationPath, so this
            // must run first.
            ConfigurationManager.ApplicationPath = Path.GetDirectoryName(Application.ExecutablePath);
            MessageHandler.ApplicationPath = Path.GetDirectoryName(Application.ExecutablePath);
            // Initialize the INI File Collection
            iniCollection = INICollection.Instance;

            // The INI comes from the shared collection, using the path from
            // LadderSerialiser.GetINIFilePath(false). Every ReadValue call below depends on this
            // instance, which is also published through GlobalFunctions.WindLDRIni.
            windLDRIniFile = iniCollection.GetINIFile( LadderSerialiser.GetINIFilePath(false));
            
            /*========================*/
            GlobalFunctions.WindLDRIni = windLDRIniFile;
            // Publishes this form's Name for code that looks up the main form through
            // GlobalObjects.
            GlobalObjects.MainFormName = this.Name;
            
            //In the case of Studio mode will do if it's not done at other applications.
            SetModeOfApplicatin();
            
            /*========================*/
            GlobalObjects.TwoPhaseHSCx6Mode = windLDRIniFile.ReadValue("SpecialPurposeItem", "6xTwoPhaseHighSpeedCounter", 0) == Convert.ToInt32( true);

            // recovering to Factory 
            try
            {
                // The four paths stay empty unless the factory-reset flag is set.
                string windLDRIniFileFactory = string.Empty;
                string layoutFileFactory = string.Empty;
                string layoutFile = string.Empty;
                string tempWindLDRFile = string.Empty;

                // The flag is compared as the string "1". A missing key yields the default "0",
                // and any other text also skips the reset.
                if (windLDRIniFile.ReadValue("Display", "FactoryReset", "0") == "1")
                {
                    //check for windLDR.ini present 
                    windLDRIniFileFactory = ConfigurationManager.ApplicationPath + "\\WINDLDR.ini";
                    // layoutFile is the user's layout path from LadderSerialiser. For
                    // layoutFileFactory, Path.GetFileName reduces the built path to "Layout.xml",
                    // so it names Layout.xml directly in the application folder.
                    layoutFile = LadderSerialiser.LayoutFilePath;
                    layoutFileFactory = ConfigurationManager.ApplicationPath
                        + Path.DirectorySeparatorChar + 
                        Path.GetFileName(ConfigurationManager.ApplicationPath + "\\Layout.xml");
                    // The factory INI is copied over the copy of WINDLDR.ini kept in the temp
                    // folder.
                    tempWindLDRFile = LadderSerialiser.TempFolderPath + "\\" + "WINDLDR.ini";
                    
                    // Both factory files must exist. If either is missing, nothing is deleted and
                    // ReInstallApplicationError is raised instead.
                    if (File.Exists(windLDRIniFileFactory) && File.Exists(layoutFileFactory))
                    {
                        // The old files are deleted first because File.Copy without the overwrite
                        // flag throws when the destination already exists.
                        File.Delete(tempWindLDRFile);
                        File.Delete(layoutFile);
                        //Copy the Ini and layout.xml to temp folder
                        File.Copy(windLDRIniFileFactory, tempWindLDRFile);
                        File.Copy(layoutFileFactory, layoutFile);

                        // The collection's entry for tempWindLDRFile is dropped before the INI is
                        // fetched again. The re-fetch then does not reuse the instance loaded
                        // earlier, and the refreshed instance is republished to GlobalFunctions.
                        iniCollection.RemoveINIFile(tempWindLDRFile);
                        windLDRIniFile = iniCollection.GetINIFile(LadderSerialiser.GetINIFilePath(false));
                        //Update  INI File path     
                        GlobalFunctions.WindLDRIni = windLDRIniFile;
                    }
                    else
                    {
                        //throw message saying application not installed properly
                        GlobalFunctions.ReInstallApplicationError();
                    }

                }             
               
            }
            catch (Exception Err)
            {
                // A failed reset, such as a locked or missing file, is only written to the
                // console. Loading continues with whatever INI instance is current.
                Console.WriteLine("Error in Factory Reset: " + Err.Message);
            }

            // The program type is read before the PLC type is known. It is corrected further down
            // once the PLC type has been resolved.
            ReadProgramTypeFromWindLDRIni();
            // The selected PLC name comes from a different source for each invoker: a fixed name,
            // the NV4 host, or the INI's Default PLC.
            if (invoker == TALVINIAApplications.NV2 )
            {
                selectedPLCType="FT1A Touch"; //FT1A Touch is used by default. NV2 communication's parameter fit FT1A Touch.
            }
            else if (invoker == TALVINIAApplications.NV4 || invoker == TALVINIAApplications.NV4_FT2J || invoker == TALVINIAApplications.NV4_FT1J)
            {
                // Error-log settings are read before InitCommunicator so that an argument error
                // from the host can be logged.
                ErrorLogHandler.Instance.ReadValuesFromIniFile();
                // InitCommunicator receives the raw command-line arguments and this form. If it
                // returns false, the rest of the load is skipped.
                if (!NV4Communicator.Instance.InitCommunicator(commandLineArguments, this))
                {
                    // Only argument errors are logged. The message holds the argument count and
                    // the arguments joined by CRLF; for the two arguments "a" and "b" it reads
                    // "count:2, command : a" followed by a line break and "b".
                    if (NV4Communicator.Instance.ErrorCodeAtInitialize == NV4IFReturnValue.ArgumentError)
                    {
                        var message = string.Format("Error arguments from NV4 : count:{0}, command : {1}"
                            , commandLineArguments.Length, string.Join("\r\n", commandLineArguments));
                        ErrorLogHandler.Instance.AddErrorLog(new ErrorLog(message, string.Empty, ErrorType.APPLICATION));
                    }
                    // The host is still told that initialization completed, carrying the failure
                    // code. Application.Exit does not end this method, so the return is what stops
                    // the remaining set-up.
                    NV4Communicator.Instance.CompleteInitializeWindLDR(this);
                    Application.Exit();
                    return;
                }
                // The host supplies the PLC name. It is kept as a string in selectedPLCType and as
                // an enum in GlobalFunctions.PLCTypeOfNV4.
                selectedPLCType = NV4Communicator.Instance.PLCName;
                GlobalFunctions.PLCTypeOfNV4 = GlobalFunctions.GetEnumPLCTypeFromPLCName(selectedPLCType);
            }
            else if (GlobalFunctions.ApplicationInvoker == TALVINIAApplications.WorkCradle)
            {
                // If the WorkCradle communicator fails, Result is set to Error_Other and loading
                // stops. The application is not exited here.
                if (!WindLDRCommunicator.Instance.InitCommunicatorSub(mainForm))
                {
                    WindLDRCommunicator.Instance.Result = WindLDRCommunicator.ResultCode.Error_Other;
                    return;
                }
                // Reads Default PLC with "OpenNet" as the fallback, then passes the stored name
                // through ConvertPLCNameToV818FromBeforeV817.
                selectedPLCType = GlobalFunctions.ConvertPLCNameToV818FromBeforeV817(windLDRIniFile.ReadValue("Preferences", "Default PLC", "OpenNet"));
            }
            else
            {
                // Same source and conversion as the WorkCradle branch, used for every other
                // invoker.
                selectedPLCType = GlobalFunctions.ConvertPLCNameToV818FromBeforeV817(windLDRIniFile.ReadValue("Preferences", "Default PLC", "OpenNet"));
            }

            // Whichever branch ran, the name is normalised to the PLC's display name before it is
            // used as a key below.
            selectedPLCType = GlobalFunctions.GetActualPLCDisplayName(selectedPLCType);
            // The language string later selects the ApplicationInfo file, so it must be fixed
            // before that block runs.
            string CachedAppUILanguage;
            if ( invoker == TALVINIAApplications.NV4 ||invoker == TALVINIAApplications.NV4_FT2J || invoker == TALVINIAApplications.NV4_FT1J)
            {
                // NV4-family hosts dictate the UI language through the communicator.
                CachedAppUILanguage = NV4Communicator.Instance.LanguageType.ToString();
            }
            else if(invoker == TALVINIAApplications.AssociatedFB)
            {
                // In this mode at least three command-line arguments are expected, and the third
                // one is the language name.
                CachedAppUILanguage = commandLineArguments[2];
            }
            else
            {
                // A standalone start uses the saved SelectedLanguage and falls back to EN_US when
                // the key is missing.
                CachedAppUILanguage = windLDRIniFile.ReadValue("WindLDROptions", "SelectedLanguage",Languages.EN_US.ToString());
            }            

            // Option data is initialised with the chosen language before any UI strings are
            // loaded.
            InitWindLDROptionData(CachedAppUILanguage);
            // The enum is computed once and reused below as the key for
            // PLCTypeDependentFunctionality and CommunicationSettings.
            var plcTypeForTestIfFT1A = GlobalFunctions.GetEnumPLCTypeFromPLCName(selectedPLCType);
            #region Ensure the value of program type is correct.
            // Ensure the value of program type is correct.
            if (!GlobalFunctions.IsFT1A(plcTypeForTestIfFT1A))
            {
                // Non-FT1A PLC types are always set to LimitedProgram. An FT1A with
                // StandardProgram is also downgraded when the invoker is plain WINDLDR. Other
                // invokers keep StandardProgram for FT1A.
                GlobalFunctions.ProgramType = FT1AProgramType.LimitedProgram;
            }
            else if (GlobalFunctions.ProgramType == FT1AProgramType.StandardProgram && Invoker == TALVINIAApplications.WINDLDR)
            {
                GlobalFunctions.ProgramType = FT1AProgramType.LimitedProgram;
            }
            #endregion
            
            try
            {
                // If this reset throws, loading stops. NV4-family hosts are sent UnknownError, and
                // every other invoker exits.
                MainController.Instance.ReInitalizeInstanceValue();
            }
            catch
            {
                if (GlobalFunctions.ApplicationInvoker == TALVINIAApplications.NV4 ||
                    GlobalFunctions.ApplicationInvoker == TALVINIAApplications.NV4_FT2J ||
                    GlobalFunctions.ApplicationInvoker == TALVINIAApplications.NV4_FT1J)
                {
                    NV4Communicator.Instance.ErrorCodeAtInitialize = NV4IFReturnValue.UnknownError;
                    NV4Communicator.Instance.CompleteInitializeWindLDR(this);
                }
                else
                {
                    Application.Exit();
                }
                // Application.Exit only starts the shutdown, so the return is needed to stop
                // further set-up.
                return;
            }

            // Tag-name autocomplete is forced off for PLC types that do not support it, overriding
            // whatever option value was loaded before.
            if (!PLCTypeDependentFunctionality.GetInstance(plcTypeForTestIfFT1A)
                .SupportsTagNamesAutoCompleteForGeneralOfWindLDROptions())
            {
                WindLDROptions.WindLDROptionsData.LadderPreferences.IsTagNameAutoCompleteChecked = false;
            }

            // Creates the toolbar service that the toolbar calls further down rely on.
            InitToolBarSerivce();
            // Communication settings are read from WINDLDR.ini in the folder named by
            // GetWindLDRFolderName. The second argument is passed as it stands.
            CommunicationDataSerializer commSerializer = new CommunicationDataSerializer("WINDLDR.ini", "Talvinia",
                GlobalFunctions.GetWindLDRFolderName());
            // One settings object is obtained for the PLC type, published in
            // GlobalObjects.CommSettings, and then filled by Read.
            GlobalObjects.CommSettings = CommunicationSettings.GetInstance(plcTypeForTestIfFT1A);
            commSerializer.Read(plcTypeForTestIfFT1A, GlobalObjects.CommSettings);

            // Set Default Port if Invoker is NVi2.
            if (mainForm.Invoker == TALVINIAApplications.NV2)
            {
                // For NV2, a serial connection is switched to USB CDC. The Ethernet port is then
                // always reset to the PLC type's default, replacing any saved port.
                if (GlobalObjects.CommSettings.SelectedConnectionType == WindLDR.Globals.PLCCommunication.CommunicationSettings.ConnectionType.Serial)
                {
                    GlobalObjects.CommSettings.SerialComm.IsUSBCdcUsed = true;
                }
                GlobalObjects.CommSettings.EthernetComm.Port =
                    WindLDR.Globals.PLCTypeDependentFunctionalities.PLCTypeDependentFunctionality.GetInstance(plcTypeForTestIfFT1A).GetEthernetPortSettingDefaultPortNo();
            }

            // Unsupported options are cleared after reading, so a value saved while another PLC
            // type was selected does not carry over.
            if (!PLCTypeDependentFunctionality.GetInstance(plcTypeForTestIfFT1A)
                .SupportsUseMaintenaceCommunicationOverModbusTCPForEthernetCommunicationSetting())
            {
                GlobalObjects.CommSettings.EthernetComm.MaintenanceCommunicationOverModbusTCP = false;
            }

            // Bluetooth serial is kept only for FC6A PLC types.
            if (!GlobalFunctions.IsFC6A(plcTypeForTestIfFT1A))
            {
                GlobalObjects.CommSettings.SerialComm.IsBluetooth = false;
            }

            // The corrected settings are applied once now. The handler is then subscribed so that
            // any later RefreshCommunicationSettings call applies them again.
            MainController.Instance.UpdateCommunicationSettings();
            // If communication settings were changed it will update communication settings.
            GlobalFunctions.RefreshCommunicationSettings 
                += new GlobalFunctions.UpdateCommunicationSettings(MainController.Instance.UpdateCommunicationSettings);
            // Reads the rung parameters through the ISerializer interface before any ladder
            // content is drawn.
            WindLDR.CommonInterfaces.Serialization.ISerializer ladderSerializer = new LadderSerialiser();
            ladderSerializer.ReadRungParamters();

            // Reading Iniproperties for FBD Preferences
            WindLDROptions.WindLDROptionsData.FbdPreferences.ReadIniSettings(windLDRIniFile);
            // The FBD graphics properties are refreshed only after the FBD preferences have been
            // read from the INI, so they pick up those values.
            global::FBDScreenManager.FBDGraphicsSettings.Settings.UpateAllProperties();

            // To read Script format settings from Ini file
            ReadScriptFormatSettingData(windLDRIniFile);
            // Snap-to-grid and page-boundary display settings are read before the layout and
            // editors are shown.
            readSnapToGridData();
            ReadPageBoundryDisplayData();
            // GlobalFunctions.PLCType is set from the normalised name and is copied into
            // enumPLCTypes later.
            GlobalFunctions.PLCType = GlobalFunctions.GetEnumPLCTypeFromPLCName(selectedPLCType);
            try
            {

                // Maps the language to a file name; for example JA_JP selects
                // "ApplicationInfo_JA.ini". A language not listed here leaves
                // CurrentWindLDRAppliInfoFileName at its previous value.
                if (CachedAppUILanguage == Languages.EN_US.ToString())
                {
                    GlobalFunctions.CurrentWindLDRAppliInfoFileName = "ApplicationInfo_EN.ini";
                }
                else if (CachedAppUILanguage == Languages.JA_JP.ToString())
                {
                    GlobalFunctions.CurrentWindLDRAppliInfoFileName = "ApplicationInfo_JA.ini";
                }
                else if (CachedAppUILanguage == Languages.DE_DE.ToString())
                {
                    GlobalFunctions.CurrentWindLDRAppliInfoFileName = "ApplicationInfo_DE.ini";
                }
                else if (CachedAppUILanguage == Languages.ES_ES.ToString())
                {
                    GlobalFunctions.CurrentWindLDRAppliInfoFileName = "ApplicationInfo_ES.ini";
                }
                else if (CachedAppUILanguage == Languages.ZH_CH.ToString())
                {
                    GlobalFunctions.CurrentWindLDRAppliInfoFileName = "ApplicationInfo_ZH.ini";
                }

                // The source file lives in ApplicationInfo under the executable's folder, and a
                // second path in the same subfolder under the temp folder is handed along with it.
                WindLDR.ConfigurationManagement.ConfigurationManager.ApplicationPath = Path.GetDirectoryName(Application.ExecutablePath);
                string applicationInfoFilePath = WindLDR.ConfigurationManagement.ConfigurationManager.ApplicationPath +
                    "\\ApplicationInfo\\" + GlobalFunctions.CurrentWindLDRAppliInfoFileName;
                string tempApplicationInfoFilePath = LadderSerialiser.TempFolderPath +
                    "\\ApplicationInfo\\" + GlobalFunctions.CurrentWindLDRAppliInfoFileName;
                // If the source file is missing, an error is shown, NV4-family and WorkCradle
                // hosts are sent failure codes, and loading stops.
                if (File.Exists(applicationInfoFilePath))
                {
                    // GetApplicationInfo receives both paths, and the INI it returns is kept in
                    // GlobalFunctions.WindLDRApplicationIni.
                    GlobalFunctions.WindLDRApplicationIni = GetApplicationInfo(applicationInfoFilePath, tempApplicationInfoFilePath);
                    if (GlobalFunctions.ApplicationInvoker == TALVINIAApplications.NV2)
                    {
                        // Each invoker checks its own section, using the PLC name as the key. Here
                        // a missing key defaults to true, so only a PLC explicitly disabled for
                        // NV2 triggers a replacement.
                        bool isEnabled = GlobalFunctions.WindLDRApplicationIni.ReadValue("SupportedPLCTypeForWNV3"
                            , selectedPLCType, true);
                        if (!isEnabled)
                        {
                            // NV2 tries to pick another PLC type from the same section. If none
                            // can be set, loading stops without notifying anyone.
                            bool isPLCTypeSet = SetPLCTypeFromApplicationInfo("SupportedPLCTypeForWNV3");
                            if (!isPLCTypeSet) { return; }
                        }
                    }
                    else if (GlobalFunctions.ApplicationInvoker == TALVINIAApplications.NV4)
                    {
                        // Unlike the other sections, the NV4 lookup defaults to false, so a PLC
                        // name absent from SupportedPLCTypeForWNV4 is rejected.
                        bool isEnabled = GlobalFunctions.WindLDRApplicationIni.ReadValue("SupportedPLCTypeForWNV4"
                            , selectedPLCType, false);
                        if (!isEnabled)
                        {
                            // A rejected PLC is reported to the NV4 host as UnknownError before
                            // loading stops.
                            NV4Communicator.Instance.ErrorCodeAtInitialize = NV4IFReturnValue.UnknownError;
                            NV4Communicator.Instance.CompleteInitializeWindLDR(this);
                            return;
                        }
                    }
                    else if (GlobalFunctions.ApplicationInvoker == TALVINIAApplications.NV4_FT2J)
                    {
                        bool isEnabled = GlobalFunctions.WindLDRApplicationIni.ReadValue("SupportedPLCTypeForFT2J"
                            , selectedPLCType, true);
                        if (!isEnabled)
                        {
                            // Same rejection path as for NV4, but the lookup defaults to true, so
                            // only an explicitly disabled PLC fails.
                            NV4Communicator.Instance.ErrorCodeAtInitialize = NV4IFReturnValue.UnknownError;
                            NV4Communicator.Instance.CompleteInitializeWindLDR(this);
                            return;
                        }
                    }
                    else if (GlobalFunctions.ApplicationInvoker == TALVINIAApplications.NV4_FT1J)
                    {
                        bool isEnabled = GlobalFunctions.WindLDRApplicationIni.ReadValue("SupportedPLCTypeForFT1J"
                            , selectedPLCType, true);
                        if (!isEnabled)
                        {
                            // FT1J uses the same rejection path. On success it goes on to collect
                            // the I/O tag ranges.
                            NV4Communicator.Instance.ErrorCodeAtInitialize = NV4IFReturnValue.UnknownError;
                            NV4Communicator.Instance.CompleteInitializeWindLDR(this);
                            return;
                        }

                        //Extract the input and output tag ranges for Tact switch usage
                        var tagRanges = ConfigurationManager.Instance.GetTagRangeForCurrentPLC();

                        // For each IOInput or IOOutput range, both its start and its end are added
                        // as two separate entries, so every range adds a boundary pair. The lists
                        // are then kept sorted.
                        for (int i = 0; i < tagRanges.Count; i++)
                        {
                            if (tagRanges[i].OperandType == EnumOperandTypes.IOInput)
                            {
                                GlobalFunctions.InputRelayDeviceLst.Add(tagRanges[i].StartRange);
                                GlobalFunctions.InputRelayDeviceLst.Add(tagRanges[i].EndRange);
                            }
                            else if (tagRanges[i].OperandType == EnumOperandTypes.IOOutput)
                            {
                                GlobalFunctions.OutputRelayDeviceLst.Add(tagRanges[i].StartRange);
                                GlobalFunctions.OutputRelayDeviceLst.Add(tagRanges[i].EndRange);
                            }

                            // Sort the devices
                            GlobalFunctions.InputRelayDeviceLst.Sort();
                            GlobalFunctions.OutputRelayDeviceLst.Sort();
                        }
                    }
                    else
                    {
                        // Plain WindLDR and the remaining invokers check SupportedPLCTypeForWLR,
                        // with a missing key counting as enabled.
                        bool isEnabled = GlobalFunctions.WindLDRApplicationIni.ReadValue("SupportedPLCTypeForWLR"
                            , selectedPLCType, true);
                        if (!isEnabled)
                        {
                            // The result of the replacement is not checked here, so loading
                            // continues even if no PLC type was set.
                            SetPLCTypeFromApplicationInfo("SupportedPLCTypeForWLR");
                        }
                    }
                    
                    // Every branch that reaches this line writes GlobalFunctions.CurrentPLC back
                    // as Default PLC, so the next standalone start begins with it.
                    windLDRIniFile.WriteValue("Preferences", "Default PLC", GlobalFunctions.CurrentPLC);
                }
                else
                {
                    // A plain WindLDR start only shows the message and stops, leaving the form as
                    // far as it was built.
                    ShowErrorMessageForApplicationInfo();
                    if (GlobalFunctions.ApplicationInvoker == TALVINIAApplications.NV4 ||
                        GlobalFunctions.ApplicationInvoker == TALVINIAApplications.NV4_FT2J ||
                        GlobalFunctions.ApplicationInvoker == TALVINIAApplications.NV4_FT1J)
                    {
                        NV4Communicator.Instance.ErrorCodeAtInitialize = NV4IFReturnValue.UnknownError;
                        NV4Communicator.Instance.CompleteInitializeWindLDR(this);
                    }
                    else if (GlobalFunctions.ApplicationInvoker == TALVINIAApplications.WorkCradle)
                    {
                        WindLDRCommunicator.Instance.Result = WindLDRCommunicator.ResultCode.Error_Other;
                    }
                    return;
                }
            }
            catch
            {
                // If error occurs in appinfo.ini processing.
                ShowErrorMessageForApplicationInfo();
                // Any exception while processing the ApplicationInfo file, including in
                // GetApplicationInfo or SetPLCTypeFromApplicationInfo, is handled the same way as
                // a missing file.
                if (GlobalFunctions.ApplicationInvoker == TALVINIAApplications.NV4 ||
                    GlobalFunctions.ApplicationInvoker == TALVINIAApplications.NV4_FT2J ||
                    GlobalFunctions.ApplicationInvoker == TALVINIAApplications.NV4_FT1J)
                {
                    NV4Communicator.Instance.ErrorCodeAtInitialize = NV4IFReturnValue.UnknownError;
                    NV4Communicator.Instance.CompleteInitializeWindLDR(this);
                }
                else if (GlobalFunctions.ApplicationInvoker == TALVINIAApplications.WorkCradle)
                {
                    WindLDRCommunicator.Instance.Result = WindLDRCommunicator.ResultCode.Error_Other;
                }
                return;
            }

            // Script support is checked through the current
            // PLCTypeDependentFunctionality.Instance. The script function list display flag
            // defaults to true.
            if (PLCTypeDependentFunctionality.Instance.SupportsScript())
            {
                scriptService = ScriptService.Instance;
                scriptService.PrepareScriptManager(windLDRIniFile.ReadValue("Display", "ScriptFunctionList", true));
            }
            
            // The resolved PLC enum is cached in the form's field, and
            // ConfigurationManager.Instance is touched again now that the PLC type is final.
            enumPLCTypes = GlobalFunctions.PLCType;
            _ = ConfigurationManager.Instance;
            // Ribbon text, the Save As button and the UI language are applied here, after the
            // language and PLC type are known, so they are built in the right language for the
            // right PLC.
            UpdateRibbonMenuStrings();
            InitializeSaveAsButton();
            ChangeUILanguage();
            MainController.Instance.UpdateQATDisplayForMultilingual();
            propertyWindow.UpdateMultiLingualValues();
            // File history and status bar visibility are restored from saved settings.
            LoadFileHistory();
            LoadStatusbarStateFromINI();
            // Load StatusBar Context menu and register the event.
            InitializeStatusBarContextMenu();
            // Status bar context menu and application menu tooltips are set up after the language
            // change so they use translated text.
            InitializeApplicationmenuTooltip();
            // need to load and update the toolbar list

            toolBarService.LoadPLCList();
            // Auto-comment import settings are loaded before the instruction toolbar is registered
            // for the selected PLC.
            LoadAutoCommentImportSettingsFromINI();
            // Registers the instruction toolbar for the selected PLC name.
            toolBarService.RegisterInstructionToolBar(selectedPLCType, true);
            InitializeCommonDialogDelegate();
            // The EDS manager is initialised here, before the EDS import block near the end of
            // loading uses EDSController.
            InitializeEDSManager();

            // Check if the project's backup files exist
            bool foundBackupFile = false;
            // Backup recovery and the notice to other instances run for every invoker except
            // WINDLDR and WorkCradle. Only .pjw files directly in the temp folder count.
            if (invoker != TALVINIAApplications.WINDLDR && invoker != TALVINIAApplications.WorkCradle)
            {
                // Check backup files exist
                allBackedupProjects = new ArrayList(Directory.GetFiles(LadderSerialiser.TempFolderPath, "*.pjw", SearchOption.TopDirectoryOnly));

                // Notify other running instances of this product
                string currentProductName = Application.ProductName;
                // Each process with the same process name is checked. The current process is
                // skipped, and only processes whose main module reports the same ProductName
                // receive message 0x8100, with this form's handle passed as the last argument.
                foreach (Process process in Process.GetProcessesByName(Process.GetCurrentProcess().ProcessName))
                {
                    try
                    {
                        if (process.Id != Process.GetCurrentProcess().Id)
                        {
                            if (process.MainModule.FileVersionInfo.ProductName == currentProductName)
                            {
                                // Reading MainModule can throw for a process that cannot be opened
                                // or has exited, so each process is wrapped separately and
                                // failures are skipped.
                                SendMessage(process.MainWindowHandle, 0x8100u, IntPtr.Zero, this.Handle);
                            }
                        }
                    }
                    catch
                    {
                        // Ignore if access to process failed                     
                    }
                }

                // If backup files are found
                if (allBackedupProjects.Count > 0)
                {
                    // The dialog's result decides foundBackupFile. When it is true, the normal
                    // file-opening block below is skipped.
                    foundBackupFile = MainController.Instance.ShowProjectRecoveryDialog(allBackedupProjects);

                    // On pressing 'Yes' mark the backup project files as modified 
                    if (foundBackupFile == true)
                    {
                        MainController.Instance.SetModifiedFlag(-1, true);
                    }
                }
            }

            // The saved docking layout is loaded after any recovered projects exist and before a
            // file is opened.
            LoadLayout();

            // isSucceeded becomes false only if the file open in the final else branch fails.
            // After the EDS import it decides whether the current project is closed.
            bool isSucceeded = true;

            // バックアップファイルを開いた場合、保存先のフォルダは未確定
            if (!foundBackupFile)
            {
                // Open files with WCF communication
                if (invoker == TALVINIAApplications.WINDLDR)
                {
                    // For a WCF start, /WCFHWND: and /PRGFILE: are located with GetArgumentIndex,
                    // where -1 means absent. Only the arguments that are present are copied.
                    // openFilePath is then passed on whether or not /PRGFILE: was given.
                    Invoker = TALVINIAApplications.WINDLDR;
                    MainController.Instance.InitializeCommunicationManager();
                    InitMainFormForWCF();
                    int index = -1;
                    index = GetArgumentIndex(commandLineArguments, "/WCFHWND:");
                    if (index != -1)
                        wcfCommunicator.WindCFGHandle = GetArgumentValue(commandLineArguments[index]);
                    index = GetArgumentIndex(commandLineArguments, "/PRGFILE:");
                    if (index != -1)
                        openFilePath = GetArgumentValue(commandLineArguments[index]);
                    MainController.Instance.SupplyHandleInformationToWCF(openFilePath);
                }
                // Open files with NV2 communication
                else if (invoker == TALVINIAApplications.NV2)
                {
                    // Sets up communication with the NV2 host. No file is opened in this branch.
                    InitCommuncationForNV2();
                    openFilePath = string.Empty;
                    if (!string.IsNullOrEmpty(openFilePath)) // Open the path that is passed as Window Handle.
                        MainController.Instance.OpenFile(Path.GetExtension(openFilePath), openFilePath);
                }
                else if (invoker == TALVINIAApplications.NV4)
                {
                }
                else if (invoker == TALVINIAApplications.WorkCradle)
                {
                }
                else
                {
                    // With no path given, FT2J and FT1J invokers start from a symbol table with ID
                    // -1. Any table already stored under -1 is deleted first, so TagManager never
                    // holds two tables with that ID.
                    if (string.IsNullOrEmpty(openFilePath))
                    {
                        if (invoker == TALVINIAApplications.NV4_FT2J || invoker == TALVINIAApplications.NV4_FT1J)
                        {
                            int symbolTableID = -1;
                            var symbolTable = MainController.Instance.CreateSymbolTable(symbolTableID);
                            symbolTable.SymbolTableID = symbolTableID;
                            TagManager.DeleteSymbolTable(symbolTableID);
                            TagManager.AddSymbolTable(symbolTable);
                        }
                        else
                        {
                            // Every other invoker without a path runs file-menu command 2000
                            // through the controller.
                            MainController.Instance.ExcuteFileMenuCommand(2000);
                        }
                    }
                    else
                    {
                        // The file type comes from the extension. When WCFIComCommunicator is set,
                        // its operand list is refreshed with the same base name and ".tag"; for
                        // example "C:\p\demo.pjw" gives "demo.tag".
                        isSucceeded = MainController.Instance.OpenFile(Path.GetExtension(openFilePath), openFilePath);
                        if (WCFIComCommunicator != null) //FB
                            WCFIComCommunicator.RefreshOperandCombo(Path.GetFileNameWithoutExtension(openFilePath) + ".tag");
                    }
                }
            }

            // The program-size bar starts in its Initial state only for non-WINDLDR invokers whose
            // PLC lacks the NV4 interface.
            if (invoker != TALVINIAApplications.WINDLDR && !PLCTypeDependentFunctionality.Instance.SupportsNV4Interface())
            {
                SetBarProgramSize(0, PROGRAM_SIZE_STATUS.Initial);
            }

            // The undo delegate is attached before the toolbar buttons are initialised, so
            // edit-state changes reach the toolbar.
            this.Activate();
            screenEntityManager.DelegateEnableUndoMenuItem += new WindLDR.CommonInterfaces.DialogManager.delUpdateScreen(EnableDisableUndoRedoToolstripButtons);
            toolBarService.InitializeToolbarButtons();

            // Ladder preferences and the system program update button are refreshed from the
            // now-final options and PLC type.
            UpdateLadderPreferencesOnMainForm();
            UpdateSystemProgramUpdateButton();

            // Dial-up and shutdown are disabled for monitor-network connections and for
            // pass-through.
            if (GlobalObjects.CommSettings.SelectedConnectionType == WindLDR.Globals.PLCCommunication.CommunicationSettings.ConnectionType.MonitorNetwork
                || GlobalObjects.CommSettings.IsPassthrough)
            {
                ButtonDialUp.Enabled = false;
                ButtonShutdown.Enabled = false;
            }

            EnableOnlineEditButton();

            // Both caution flags default to false, so the cautions are not skipped unless the INI
            // says otherwise.
            skipOnlineEditCautionForFC4A = windLDRIniFile.ReadValue("OnlineEdit", "Caution001", false);

            skipGeneralOnlineEditCaution = windLDRIniFile.ReadValue("OnlineEditCaution", "Enabled", false);
            ribtabHome.Checked = true;

            // A Decimal value of 0 means decimal display, and any other value means hexadecimal.
            // The status bar item is found by its key, and its text falls back to English when no
            // translation exists.
            int monitorNotation = windLDRIniFile.ReadValue("Display", "Decimal", 0);
            int noOfStatusBtn = MainStatusBar.Items.IndexOf("btnStbrMonitorNotation");
            if (monitorNotation == 0)
            {
                GlobalObjects.IsOperandValuesInDec = true;
                MainStatusBar.Items[noOfStatusBtn].Text = XMLResourceManager.Default.GetMLString("DECIMAL_0", "Decimal");
            }
            else
            {
                GlobalObjects.IsOperandValuesInDec = false;
                MainStatusBar.Items[noOfStatusBtn].Text = XMLResourceManager.Default.GetMLString("HEXADECIMAL_0", "Hexadecimal");
            }

            // Any non-zero ModbusHex value turns Modbus hex display on.
            GlobalObjects.IsModbusHexChecked = (windLDRIniFile.ReadValue("Display", "ModbusHex", 0) != 0) ? true : false;

            // The QAT layout string is read now but applied only after the WindLDR options
            // customization data is set.
            string strQAT = windLDRIniFile.ReadValue("QATLayout", "QATLayout", string.Empty);

            // The ribbon starts expanded unless RibbonState is saved as false.
            ribbonMain.Expanded = windLDRIniFile.ReadValue("QATLayout", "RibbonState", true);

            // Force monitoring is made invisibile by default.
            ButtonForcedMonitor.Enabled = false;
            // Forced monitoring, the force-I/O status item and data-link initialization all start
            // unavailable until monitoring state changes them.
            btnStbForceIO.Visible = false;
            ButtonInitializeDataLink.Enabled = false;
            windLDRIniFile.ReadValue("WindLDROptions", "ThemeColor", string.Empty);
            // The screen tip style is applied to the ribbon controls and kept on toolBarService as
            // the current style.
            string screenTipStyle = windLDRIniFile.ReadValue("WindLDROptions", "ScreeTipStyle", string.Empty);
            string savePath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + Path.DirectorySeparatorChar;
            savePath = windLDRIniFile.ReadValue("WindLDROptions", "DefaultSaveLocation",
                savePath);

            // Customization data is set first, then the tooltips and quick access buttons, and
            // finally the default QAT state is stored in the options.
            SetCustomizationDataForWindLDROptions();
            toolBarService.ApplySuperToolTipToRibbonControls(screenTipStyle);
            SetQuickAccessbarButtons(strQAT);
            toolBarService.SetDefaultQATStateToWindLDROptions(defaultQATItems);
            toolBarService.CurrentScreenTipStyle = screenTipStyle;

            // Paste starts enabled and print settings visible for every invoker.
            EnableDisablePasteButton(true);
            btnPrintSettings.Visible = true;

            if (GlobalFunctions.IsFBDProgram()) //FBD Editor
            {
                // Get recently used FB from windLDR.ini & Save it into current ribbon
                UpdateRecentlyUsedFunctionBlocksFromIni();
                // The FBD editor reads the recently used function blocks and their PLC name from
                // the RecentlyUsedFunctionBlocks section.
                recentlyUsedPLC = windLDRIniFile.ReadValue("RecentlyUsedFunctionBlocks", "RecentlyUsedInstructions_PLC", string.Empty);
            }
            else //Ladder Editor
            {
                // Get recently used Instructions from windLDR.ini & Save it into current ribbon
                UpdateRecentlyUsedInstructionFromIni();
                // The ladder editor reads the same key, RecentlyUsedInstructions_PLC, from the
                // RecentlyUsedInstructions section.
                recentlyUsedPLC = windLDRIniFile.ReadValue("RecentlyUsedInstructions", "RecentlyUsedInstructions_PLC", string.Empty);
            }
            // The stored PLC name goes through the same name conversion as Default PLC. The
            // toolbox is filled only when it matches the selected PLC, so a list saved for another
            // PLC type is not shown.
            recentlyUsedPLC = GlobalFunctions.ConvertPLCNameToV818FromBeforeV817(recentlyUsedPLC);
            if (selectedPLCType.Equals(RecentlyUsedPLC))
            {
                AddRecentlyUsedInstructionToToolBox(RecentlyUsedInstructions);
            }

            // Load PIDMonitor settings preferences
            LoadPIDMonitorSettingsPreferencesToINI();
            // PID and PIDD monitor preferences are loaded after the editors and toolboxes are set
            // up.
            LoadPIDDMonitorSettingsPreferencesToINI();
            // The tag comment editor's operand list is refreshed only after a successful open in a
            // standalone start. It is skipped when a WCF or NV2 communicator exists or the invoker
            // is NV4-family or WorkCradle.
            if (isSucceeded && WCFIComCommunicator == null && NV2IComCommunicator == null
                && GlobalFunctions.ApplicationInvoker != TALVINIAApplications.NV4
                && GlobalFunctions.ApplicationInvoker != TALVINIAApplications.NV4_FT2J
                && GlobalFunctions.ApplicationInvoker != TALVINIAApplications.NV4_FT1J
                && GlobalFunctions.ApplicationInvoker != TALVINIAApplications.WorkCradle)
            {
                TagCommentEditorWindow.RefreshOperandCombo();
            }

            //Initialize PrintPreview
            MainController.Instance.ActivatePrintPreview();

            // Forces a redraw of the configuration panel and the ribbon after the many state
            // changes above.
            ribPanelConfiguration.Invalidate();
            ribbonMain.Invalidate();

            if (invoker == TALVINIAApplications.NV4)
            {
                // NV4 opens its file only now, after the UI is built. A failure only records
                // UnknownError, which is reported by the completion call below.
                if (!((LDRHGxGMainController)MainController.Instance).OpenNV4File())
                {
                    NV4Communicator.Instance.ErrorCodeAtInitialize = NV4IFReturnValue.UnknownError;
                }
            }

            // NV4-family hosts get an exit timer only when NV4Handler is non-empty. Initialization
            // is then reported as complete, carrying whatever code is in ErrorCodeAtInitialize.
            if (invoker == TALVINIAApplications.NV4 || invoker == TALVINIAApplications.NV4_FT2J || GlobalFunctions.ApplicationInvoker == TALVINIAApplications.NV4_FT1J)
            {
                if (!string.IsNullOrEmpty(NV4Communicator.Instance.NV4Handler))
                {
                    MainController.Instance.SetWindLDRExitTimer(MainController.Instance.nv4Timer_Elapsed);
                }

                NV4Communicator.Instance.CompleteInitializeWindLDR(this);
            }

            // Installs the mouse-wheel hook once the form and its controls exist.
            SetHookForMouseWheel();

            try
            {
                // isCheckAppInfoFile is set when any delivered EDS file has not been imported and
                // is not listed in the delete-info file.
                bool isCheckAppInfoFile = false;
                string EDSImportfolderPath = Path.GetDirectoryName(Application.ExecutablePath) +$@"{Path.DirectorySeparatorChar}" + WLRNV4CommonLibraries.EDS.EDSConstants.EDSImportFolder;
                // appInfoManager reads the delete-info file in the registered EDS folder. If that
                // file exists but fails to load, it is deleted.
                var appInfoManager = new EDSAppInfoManager(Path.Combine(EDSController.GetEDSWindLDRegisteredFolderName(), WLRNV4CommonDialog.Constants.CommonConstants.EDSDelInfoFilename));
                if (appInfoManager.IsExistedAppInfoFile())
                {
                    bool ret = appInfoManager.LoadXML();
                    if (ret == false)
                    {
                        appInfoManager.DeleteAppInfoFile();
                    }
                }
                DirectoryInfo EDSdirectoryInfo = new DirectoryInfo(EDSImportfolderPath);
                // Only files in the EDS import folder itself are scanned, not its subfolders.
                foreach (var edsfile in EDSdirectoryInfo.GetFiles("*" + WLRNV4CommonLibraries.EDS.EDSConstants.EDSFileExtension, SearchOption.TopDirectoryOnly))
                {
                    string outModelInfoName;
                    if (!EDSController.DoesImportedEDSfileExist(edsfile.FullName, EnumEDSImportType.DELIV_STANDARD))
                    {
                        string modidInfoName = string.Empty;                        
                        // For a file not yet imported, its model name is read. If the read
                        // succeeds and the delete-info list contains that name, the file is
                        // skipped and not re-imported.
                        if (EDSDataManager.Instance.ReadEDSFile(edsfile.FullName, ref modidInfoName, EnumEDSImportType.DELIV_STANDARD, false) == EnumEDSExitCode.SUCCESS)
                        {
                            if (appInfoManager.ContainsEDSAppInfo(modidInfoName))
                            {
                                continue;
                            }
                        }
                        isCheckAppInfoFile = true;
                    }
                    outModelInfoName = string.Empty;
                    // Files that were already imported also reach this call. Only files skipped by
                    // the continue above are left out.
                    EDSController.ImportEDSOneFile(edsfile.FullName, EnumEDSImportType.DELIV_STANDARD, ref outModelInfoName, true);                       
                }
                if(isCheckAppInfoFile)
                {
                    // When any file needed a fresh import, the design app-info file in the
                    // registered folder is deleted if present.
                    var designappInfoManager = new EDSAppInfoManager(Path.Combine(EDSController.GetEDSWindLDRegisteredFolderName(), WLRNV4CommonDialog.Constants.CommonConstants.EDSAppInfoFilename));
                    if (designappInfoManager.IsExistedAppInfoFile())
                    {
                        designappInfoManager.DeleteAppInfoFile();
                    }
                }
                // The parsed EDS data is cleared after the import loop.
                EDSDataManager.Instance.ClearEDSData();   
            }
            catch (Exception ie)
            {
                // An EDS failure is only logged with its stack trace. Start-up continues.
                ErrorLogHandler.Instance.AddErrorLog(new ErrorLog(ie.Message, ie.StackTrace, ErrorType.EXCEPTION));
            }
            finally
            {
                // Runs whether or not the EDS import failed. WorkCradle initialization is reported
                // as complete, and the application exits unless the result is Successful.
                if (GlobalFunctions.ApplicationInvoker == TALVINIAApplications.WorkCradle)
                {
                    WindLDRCommunicator.Instance.CompleteInitializeWindLDR();
                    if (WindLDRCommunicator.Instance.Result != WindLDRCommunicator.ResultCode.Successful)
                    {
                        Application.Exit();
                    }
                }
            }

            // A failed open closes the current project and leaves undo and redo disabled.
            if (!isSucceeded)
            {
                //Close Current Project
                MainController.Instance.CloseCurrentProject(-1, CloseReason.None);
                //And disable undo and redo buttons in toolbar and Edit menu
                btnUndo.Enabled = false;
                btnRedo.Enabled = false;
            }
            else if (GlobalFunctions.ApplicationInvoker == TALVINIAApplications.AssociatedFB)
            {
                // Because the handler is async void, WinForms regains control at this first await.
                // Everything above ran synchronously during Load.
                await StartAssociationSimulation();
            }
            else
            {
                // Every other invoker hands this form to the simulator WCF server. The class
                // attribute marks the form as a single, reentrant service instance.
                SimulatorCommunicator.Instance.InitWCFServer(this);
            }
        }

    }
}
