using System;
using System.IO;
using WindLDR.CommonInterfaces.RungManagement;
using WindLDR.CommonInterfaces.Serialization;
using WindLDR.CommonInterfaces.TagManager;
using WindLDR.ConfigurationManagement;
using WindLDR.DataClasses;
using WindLDR.Globals.Enums;
using WindLDR.Globals.Functions;
using WindLDR.Globals.INIFileHandler;
using WindLDR.Globals.PLCCommunication;
using WindLDR.ScreenEntityManager;

namespace WindLDR.Serialization
{
    /// <summary>
    /// The user's files in the temp folder: the user INI and Layout.xml start as copies of the
    /// shipped ones in the program folder.
    /// </summary>
    public class LadderSerialiser : ISerializer
    {
        public static string TempFolderPath
        {
            get { return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "Talvinia", GlobalFunctions.GetWindLDRFolderName())).FullName; }
        }

        public static string LayoutFilePath
        {
            get { return UserFile("Layout.xml"); }
        }

        /// <summary>
        /// The user INI, or with factory the shipped one.
        /// </summary>
        public static string GetINIFilePath(bool factory)
        {
            return factory ? Path.Combine(ConfigurationManager.ApplicationPath, "WINDLDR.ini") : UserFile("WINDLDR.ini");
        }

        public static string GetTemporaryFolderPath()
        {
            return TempFolderPath;
        }

        /// <summary>
        /// Copies the shipped settings that the temp folder lacks.
        /// </summary>
        public static void CopyConfigToSymbolFactoryFolder()
        {
            UserFile("WINDLDR.ini");
            UserFile("Layout.xml");
        }

        /// <summary>
        /// Reads the rung layout ([RungParameters] LineHeight and ColumnWidth, in pixels) from the user INI.
        /// </summary>
        public void ReadRungParamters()
        {
            INIFile ini = INICollection.Instance.GetINIFile(GetINIFilePath(false));
            CoordinatesConverstion.LineHeight = ini.ReadValue("RungParameters", "LineHeight", CoordinatesConverstion.LineHeight);
            CoordinatesConverstion.ColumnWidth = ini.ReadValue("RungParameters", "ColumnWidth", CoordinatesConverstion.ColumnWidth);
        }

        private static string UserFile(string name)
        {
            string path = Path.Combine(TempFolderPath, name), shipped = Path.Combine(ConfigurationManager.ApplicationPath, name);
            if (!File.Exists(path) && File.Exists(shipped))
            {
                File.Copy(shipped, path);
            }
            return path;
        }
    }

    /// <summary>
    /// Writes the main program as text: the version, each rung's number and instruction lines, and
    /// the tags (address, name, comment separated by tabs).
    /// </summary>
    public class LadderProgramSerializer
    {
        private readonly int version;

        public LadderProgramSerializer(int version)
        {
            this.version = version;
        }

        public void WriteLadderProgram(Stream stream, ILadder program, ISymbolTable symbolTable)
        {
            using (var writer = new StreamWriter(stream))
            {
                writer.WriteLine("Version " + version);
                var rungs = ((Ladder)program).Rungs;
                for (int i = 0; i < rungs.Count; i++)
                {
                    writer.WriteLine("Rung " + (i + 1));
                    rungs[i].Lines.ForEach(line => writer.WriteLine("    " + line));
                }
                writer.WriteLine("Tags");
                (symbolTable as SymbolTable)?.Tags.ForEach(tag => writer.WriteLine(string.Join("\t", tag.Address, tag.Name, tag.Comment)));
            }
        }
    }

    /// <summary>
    /// The connection settings in the [Communication] section of the user INI.
    /// </summary>
    public class CommunicationDataSerializer
    {
        private const string Section = "Communication";

        private readonly INIFile ini;

        public CommunicationDataSerializer(string iniFileName, string companyFolder, string windLDRFolder)
        {
            ini = INICollection.Instance.GetINIFile(Path.Combine(Path.GetTempPath(), companyFolder, windLDRFolder, iniFileName));
        }

        /// <summary>
        /// Reads the settings; a missing key keeps the value the settings have (the model's default).
        /// </summary>
        public void Read(EnumPLCTypes plcType, CommunicationSettings settings)
        {
            CommunicationSettings.ConnectionType type;
            if (Enum.TryParse(ini.ReadValue(Section, "ConnectionType", string.Empty), out type))
            {
                settings.SelectedConnectionType = type;
            }
            settings.IsPassthrough = ini.ReadValue(Section, "Passthrough", settings.IsPassthrough);
            settings.SerialComm.PortName = ini.ReadValue(Section, "SerialPort", settings.SerialComm.PortName);
            settings.SerialComm.BaudRate = ini.ReadValue(Section, "BaudRate", settings.SerialComm.BaudRate);
            settings.SerialComm.IsUSBCdcUsed = ini.ReadValue(Section, "USBCdc", settings.SerialComm.IsUSBCdcUsed);
            settings.SerialComm.IsBluetooth = ini.ReadValue(Section, "Bluetooth", settings.SerialComm.IsBluetooth);
            settings.EthernetComm.IPAddress = ini.ReadValue(Section, "IPAddress", settings.EthernetComm.IPAddress);
            settings.EthernetComm.Port = ini.ReadValue(Section, "EthernetPort", settings.EthernetComm.Port);
            settings.EthernetComm.MaintenanceCommunicationOverModbusTCP = ini.ReadValue(Section, "MaintenanceOverModbusTCP", settings.EthernetComm.MaintenanceCommunicationOverModbusTCP);
        }

        /// <summary>
        /// Saves the settings under the keys that Read reads.
        /// </summary>
        public void Write(CommunicationSettings settings)
        {
            var values = new object[]
            {
                "ConnectionType", settings.SelectedConnectionType, "Passthrough", settings.IsPassthrough,
                "SerialPort", settings.SerialComm.PortName, "BaudRate", settings.SerialComm.BaudRate,
                "USBCdc", settings.SerialComm.IsUSBCdcUsed, "Bluetooth", settings.SerialComm.IsBluetooth,
                "IPAddress", settings.EthernetComm.IPAddress, "EthernetPort", settings.EthernetComm.Port,
                "MaintenanceOverModbusTCP", settings.EthernetComm.MaintenanceCommunicationOverModbusTCP
            };
            for (int i = 0; i < values.Length; i += 2)
            {
                ini.WriteValue(Section, (string)values[i], values[i + 1].ToString());
            }
        }
    }
}
