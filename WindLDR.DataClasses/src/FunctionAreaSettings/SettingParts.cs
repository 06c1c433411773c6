using WindLDR.Globals.Enums;
using WindLDR.Globals.Functions;

namespace WindLDR.DataClasses.PLCs.FunctionAreaSettings
{
    /// <summary>
    /// Port modes under the names of their protocols (the same values as GlobalConstants'
    /// PLC_PORT_MODE_*).
    /// </summary>
    public static class PortSetting
    {
        public const byte PORT_SETTING_MAINTENANCE = GlobalConstants.PLC_PORT_MODE_BUILT_IN_PORT1;
        public const byte PORT_SETTING_MODBUS_RTU_SLAVE = GlobalConstants.PLC_PORT_MODE_RS485;
        public const byte PORT_SETTING_DATALINK_SLAVE = GlobalConstants.PLC_PORT_MODE_BUILT_IN_RS485;
        public const byte PORT_SETTING_USER_PROTOCOL = GlobalConstants.PLC_PORT_MODE_RS232C;
        public const byte PORT_SETTING_MODBUS_RTU_MASTER = GlobalConstants.PLC_PORT_MODE_BUILT_IN_PORT2;
        public const byte PORT_SETTING_DATALINK_MASTER = GlobalConstants.PLC_PORT_MODE_DATA_LINK_MASTER;
        public const byte PORT_SETTING_COMMUNICATION_ACTIVE = GlobalConstants.MB_ENABLE;
    }

    public static class ModbusComSettingInfo
    {
        /// <summary>
        /// The data type of a Modbus function: bit functions give BIT, register functions WORD.
        /// </summary>
        public static EnumDataTypes GetDataType(byte typeCode)
        {
            switch (typeCode)
            {
                case 1:
                case 2:
                case 5:
                case 15:
                    return EnumDataTypes.BIT;
                case 3:
                case 4:
                case 6:
                case 16:
                    return EnumDataTypes.WORD;
                default:
                    return EnumDataTypes.NULL;
            }
        }
    }

    /// <summary>
    /// Use of a special input group.
    /// </summary>
    public enum SpecialInput
    {
        NormalInput,
        SinglePhaseHighSpeedCounter,
        TwoPhaseHighSpeedCounter,
        HighSpeedCountInput,
        LowSpeedCountInput
    }

    /// <summary>
    /// Data link areas of one slave station: operands of the first transmit and receive words,
    /// and the relay set when its communication completes.
    /// </summary>
    public class SlaveStationDeviceSetting
    {
        public string TransmitData { get; set; }

        public string ReceiveData { get; set; }

        public string CommunicationCompletionRelay { get; set; }
    }

    /// <summary>
    /// One network connection.
    /// </summary>
    public class ConnectionSettings
    {
        public enum CommunicationMode
        {
            MaintenanceServer,
            ModbusClient
        }

        public CommunicationMode Mode { get; set; }

        /// <summary>
        /// All requests share one error register.
        /// </summary>
        public bool CommonDrEnabled { get; set; }

        public CommunicationMode GetCommunicationMode()
        {
            return Mode;
        }
    }

    /// <summary>
    /// A configured expansion module or cartridge and the registers it reserves.
    /// </summary>
    public class ModuleSetting
    {
        public string Name { get; set; }

        /// <summary>
        /// First reserved register ("D1000").
        /// </summary>
        public string StartRegister { get; set; }

        public int RegisterCount { get; set; }
    }
}
