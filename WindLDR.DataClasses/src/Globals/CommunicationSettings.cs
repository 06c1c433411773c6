using WindLDR.Globals.Enums;
using WindLDR.Globals.PLCTypeDependentFunctionalities;

namespace WindLDR.Globals.PLCCommunication
{
    /// <summary>
    /// How the program connects to the PLC; the user INI keeps it.
    /// </summary>
    public class CommunicationSettings
    {
        public enum ConnectionType
        {
            Serial,
            Ethernet,
            MonitorNetwork
        }

        public ConnectionType SelectedConnectionType { get; set; }

        /// <summary>
        /// The PLC is reached through another PLC.
        /// </summary>
        public bool IsPassthrough { get; set; }

        public SerialCommSettings SerialComm { get; set; } = new SerialCommSettings();

        public EthernetCommSettings EthernetComm { get; set; } = new EthernetCommSettings();

        /// <summary>
        /// The model's default settings: a serial connection, and Ethernet on the model's default port.
        /// </summary>
        public static CommunicationSettings GetInstance(EnumPLCTypes plcType)
        {
            var settings = new CommunicationSettings();
            settings.EthernetComm.Port = PLCTypeDependentFunctionality.GetInstance(plcType).GetEthernetPortSettingDefaultPortNo();
            return settings;
        }
    }

    public class SerialCommSettings
    {
        public string PortName { get; set; } = "COM1";

        public int BaudRate { get; set; } = 9600;

        public bool IsUSBCdcUsed { get; set; }

        public bool IsBluetooth { get; set; }
    }

    public class EthernetCommSettings
    {
        public string IPAddress { get; set; } = string.Empty;

        public int Port { get; set; }

        public bool MaintenanceCommunicationOverModbusTCP { get; set; }
    }
}
