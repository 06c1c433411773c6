namespace WindLDR.Globals.Functions
{
    /// <summary>
    /// Constants of the function area settings.
    /// </summary>
    public static class GlobalConstants
    {
        /// <summary>
        /// Access of an address that the settings reserve.
        /// </summary>
        public const string DataAccess = "R/W";

        public const string DATA_MEM_NAME = "D";

        // Port modes (byte 0 of a port's communication parameters); 0 is a port not in use.
        // PortSetting names the same values after the protocol.
        public const byte PLC_PORT_MODE_BUILT_IN_PORT1 = 1;
        public const byte PLC_PORT_MODE_RS485 = 2;
        public const byte PLC_PORT_MODE_BUILT_IN_RS485 = 3;
        public const byte PLC_PORT_MODE_RS232C = 4;
        public const byte PLC_PORT_MODE_BUILT_IN_PORT2 = 5;
        public const byte PLC_PORT_MODE_DATA_LINK_MASTER = 6;

        /// <summary>
        /// Format bit: the port reserves its slave-number register.
        /// </summary>
        public const byte PLC_RS485_FORMAT_ENABLED = 0x80;

        /// <summary>
        /// Option bit: the port's communication is active.
        /// </summary>
        public const byte MB_ENABLE = 0x01;

        public const byte PLC_NETWORK_ENABLED = 0x01;

        // Markers in a Modbus request's selector: request flags are bits of a data register
        // (external), or there is no such address (internal).
        public const ushort MB_TCP_SETTING_EX_ADDRESS = 0xFFFE;
        public const ushort MB_TCP_SETTING_INT_ADDRESS = 0xFFFF;
    }
}
