using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using WindLDR.Globals.Enums;
using WindLDR.Globals.INIFileHandler;
using WindLDR.Globals.ResourceManagement;

namespace WindLDR.Globals.Functions
{
    /// <summary>
    /// The program's shared state, its settings files and a few program-wide actions.
    /// </summary>
    public static partial class GlobalFunctions
    {
        public delegate void UpdateCommunicationSettings();

        /// <summary>
        /// Called when the communication settings change.
        /// </summary>
        public static UpdateCommunicationSettings RefreshCommunicationSettings;

        /// <summary>
        /// The model that the panel editor started the program with.
        /// </summary>
        public static EnumPLCTypes PLCTypeOfNV4 { get; set; }

        /// <summary>
        /// The program that started this one.
        /// </summary>
        public static TALVINIAApplications ApplicationInvoker { get; set; }

        /// <summary>
        /// Unknown until a program is open, PROGRAM while it is edited.
        /// </summary>
        public static EnumEditorMode EditorMode { get; set; } = EnumEditorMode.Unknown;

        public static FT1AProgramType ProgramType { get; set; }

        public static string ProjectTemporaryFolderPath { get; set; }

        /// <summary>
        /// On while a project is converted from FT1A to FT1J.
        /// </summary>
        public static bool ProgramDeviceAddressTranslationMode { get; set; }

        /// <summary>
        /// The calls of the panel editor are logged ([Log] InterfaceLog).
        /// </summary>
        public static bool IsSaveAppInterfaceLog { get; set; }

        public static bool IsSimulationRunning { get; set; }

        /// <summary>
        /// The PLC simulation runs for the panel editor's simulator.
        /// </summary>
        public static bool IsAssociationSimulation { get; set; }

        public static bool IsSimulationPLCError { get; set; }

        public static bool IsApplicationModeTrial { get; set; }

        /// <summary>
        /// Set when the simulation that the panel editor's simulator asked for has started.
        /// </summary>
        public static ManualResetEvent AssociationWaitHandle { get; set; } = new ManualResetEvent(false);

        /// <summary>
        /// The user's settings file.
        /// </summary>
        public static INIFile WindLDRIni { get; set; }

        /// <summary>
        /// The shipped ApplicationInfo file of the user's language.
        /// </summary>
        public static INIFile WindLDRApplicationIni { get; set; }

        public static string CurrentWindLDRAppliInfoFileName { get; set; }

        /// <summary>
        /// The first and last input relays of each input range of the model, sorted.
        /// </summary>
        public static List<int> InputRelayDeviceLst { get; set; } = new List<int>();

        public static List<int> OutputRelayDeviceLst { get; set; } = new List<int>();

        /// <summary>
        /// The FT1A standard program is the function block diagram.
        /// </summary>
        public static bool IsFBDProgram()
        {
            return ProgramType == FT1AProgramType.StandardProgram;
        }

        /// <summary>
        /// The program's folder under the company folder in the temp and settings folders.
        /// </summary>
        public static string GetWindLDRFolderName()
        {
            return "WindLDR.NET.V703";
        }

        public static void ReInstallApplicationError()
        {
            MessageBox.Show(
                XMLResourceManager.Default.GetMLString("ERROR_MSG_REINSTALL_APPLICATION", "The program is not installed properly. Please install it again."),
                XMLResourceManager.Default.GetMLString("IDS_WINDLDR", Application.ProductName), MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// With showSettingDialog, shows the settings of the automatic update check ([Update]
        /// CheckAtStartup and IntervalDays) and saves them on OK. The check itself is not part of
        /// this program.
        /// </summary>
        public static void LaunchUpgradeCheck(bool isStartup, bool showSettingDialog)
        {
            if (!showSettingDialog)
            {
                return;
            }
            XMLResourceManager strings = XMLResourceManager.Default;
            var checkAtStartup = new CheckBox
            {
                Text = strings.GetMLString("UPDATE_CHECK_AT_STARTUP", "Check for updates at startup"),
                Checked = WindLDRIni.ReadValue("Update", "CheckAtStartup", true),
                AutoSize = true
            };
            var intervalDays = new NumericUpDown { Minimum = 1, Maximum = 365 };
            intervalDays.Value = Math.Max(1, Math.Min(365, WindLDRIni.ReadValue("Update", "IntervalDays", 7)));
            var ok = new Button { Text = strings.GetMLString("OK", "OK"), DialogResult = DialogResult.OK };
            var cancel = new Button { Text = strings.GetMLString("CANCEL", "Cancel"), DialogResult = DialogResult.Cancel };
            var panel = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true, Padding = new Padding(8) };
            panel.Controls.AddRange(new Control[]
            {
                checkAtStartup,
                new Label { Text = strings.GetMLString("UPDATE_CHECK_INTERVAL_DAYS", "Check interval (days)"), AutoSize = true },
                intervalDays, ok, cancel
            });
            using (var form = new Form
            {
                Text = strings.GetMLString("UPDATE_SETTINGS", "Update Settings"),
                FormBorderStyle = FormBorderStyle.FixedDialog,
                MaximizeBox = false,
                MinimizeBox = false,
                StartPosition = FormStartPosition.CenterParent,
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink,
                AcceptButton = ok,
                CancelButton = cancel
            })
            {
                form.Controls.Add(panel);
                if (form.ShowDialog() == DialogResult.OK)
                {
                    WindLDRIni.WriteValue("Update", "CheckAtStartup", checkAtStartup.Checked ? "1" : "0");
                    WindLDRIni.WriteValue("Update", "IntervalDays", intervalDays.Value.ToString(CultureInfo.InvariantCulture));
                }
            }
        }

        /// <summary>
        /// A setting's text as a value of the type: an enum by name, numbers and bool in the
        /// invariant culture, a string as it is.
        /// </summary>
        public static object ParseValueGenericObject(string value, Type type)
        {
            return type.IsEnum ? Enum.Parse(type, value) : Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }
}
