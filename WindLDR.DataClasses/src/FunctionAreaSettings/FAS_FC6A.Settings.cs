using System;
using System.Collections.Generic;
using System.Linq;
using WindLDR.Globals.Enums;
using WindLDR.Globals.Functions;
using WindLDR.Globals.Structures;

namespace WindLDR.DataClasses.PLCs.FunctionAreaSettings
{
    /// <summary>
    /// The settings of the FC6A series and their getters. Port, group and communication numbers
    /// are one-based; the arrays hold port n at index n - 1.
    /// </summary>
    public partial class FAS_FC6A
    {
        /// <summary>
        /// Mask of a data link node's word count (a nibble of DatalinkCommunicationSettings).
        /// </summary>
        protected const int maxModuleNumOfOneNode = 0x0F;

        /// <summary>
        /// The FC6A brick CPU: ports 1 to 3 and the six ports 4 to 9 of its communication
        /// cartridges and modules.
        /// </summary>
        public FAS_FC6A() : this(9)
        {
        }

        protected FAS_FC6A(int portCount)
        {
            MaxCommunicationSettingsPort = portCount;
            communicationParametersPort = new uint[portCount];
            _communicationSlavePort = new byte[portCount];
            _communicationOptionsPort = new ushort[portCount];
            EnableSettingDeviceNumbers = new uint[portCount];
            PortStatusRegisters = Enumerable.Repeat(string.Empty, portCount).ToArray();
        }

        protected int MaxCommunicationSettingsPort { get; }

        /// <summary>
        /// Modbus request keys below this are port numbers; a key from it on is a network
        /// connection, ConnectionSetting[key - this].
        /// </summary>
        protected int noOfRequestItemForModbusTcpClient => MaxCommunicationSettingsPort + 1;

        /// <summary>
        /// Run/stop and reset inputs (I number), 255 for none.
        /// </summary>
        public byte StopInput { get; set; } = 255;

        public byte ResetInput { get; set; } = 255;

        public SpecialInput[] SpecialInputGroups { get; set; } = new SpecialInput[6];

        /// <summary>
        /// High-speed counter of each special input group, 6 bytes: [0] comparison action
        /// (0 = none), [1] number of comparisons, [2..5] base data register number (little-endian).
        /// </summary>
        public byte[][] _listHscParameters { get; set; } = Enumerable.Range(0, 6).Select(i => new byte[6]).ToArray();

        /// <summary>
        /// A port's communication parameters: byte 0 mode (PortSetting, 0 = not in use), byte 1
        /// format (0x80: reserves its slave-number register), byte 2 option (0x01: communication
        /// active; 0x60: the next port is handed over to it).
        /// </summary>
        public uint[] communicationParametersPort { get; set; }

        public byte[] _communicationSlavePort { get; set; }

        /// <summary>
        /// A port's options: bits 0-12 transmission wait time, bit 15 one error register for all
        /// requests.
        /// </summary>
        public ushort[] _communicationOptionsPort { get; set; }

        /// <summary>
        /// Data register number of a port's first register of its communication settings.
        /// </summary>
        public uint[] EnableSettingDeviceNumbers { get; set; }

        /// <summary>
        /// A port's status register (data link), empty for none.
        /// </summary>
        public string[] PortStatusRegisters { get; set; }

        /// <summary>
        /// The settings image read from or written to the PLC; null while there is none.
        /// </summary>
        public byte[] arrFunctionAreaSettings { get; set; }

        /// <summary>
        /// Data link node settings: low nibble transmit words, high nibble receive words.
        /// </summary>
        public byte[] DatalinkCommunicationSettings { get; set; } = new byte[32];

        public SlaveStationDeviceSetting[] SlaveStationDevice { get; set; } = Enumerable.Range(0, 32).Select(i => new SlaveStationDeviceSetting()).ToArray();

        public CanPortJ1939 CanPort { get; set; }

        public ConnectionSettings[] ConnectionSetting { get; set; } = Enumerable.Range(0, 8).Select(i => new ConnectionSettings()).ToArray();

        // Network of Ethernet port 1 (2) and of the HMI module: 2 takes the address (DNS) from
        // registers; option bit 0x01 enables the network register.
        public byte NetworkDhcpIp { get; set; }

        public byte NetworkDhcpDns { get; set; }

        public byte NetworkOption { get; set; }

        public byte Network2DhcpIp { get; set; }

        public byte Network2DhcpDns { get; set; }

        public byte Network2Option { get; set; }

        public byte NetworkDhcpIpForHMIModule { get; set; }

        public byte NetworkDhcpDnsForHMIModule { get; set; }

        // E-mail settings from registers (1) starting at the given register, of the HMI module
        // and of the CPU.
        public byte IsUseDRToConfigureEmailSettingChecked { get; set; }

        public string UseDRToConfigureEmailSetting { get; set; }

        public byte IsUseDRToConfigureEmailSettingCheckedCPU { get; set; }

        public string UseDRToConfigureEmailSettingCPU { get; set; }

        public List<ModuleSetting> ExpansionModules { get; set; } = new List<ModuleSetting>();

        public List<ModuleSetting> Cartridges { get; set; } = new List<ModuleSetting>();

        public SpecialInput GetSpecialInputGroup(int groupNo)
        {
            return SpecialInputGroups[groupNo - 1];
        }

        public byte GetHSCCompartionAction(int groupNo)
        {
            return _listHscParameters[groupNo - 1][0];
        }

        public string GetHSCNumOfComparisonAsString(byte[] hscParameter)
        {
            return hscParameter[1].ToString();
        }

        public string GetHSCDeviceAddressAsString(byte[] hscParameter)
        {
            return BitConverter.ToUInt32(hscParameter, 2).ToString("0000");
        }

        /// <summary>
        /// noOfModule: the ports to scan, up to the last port in use; noOfCartridge: the
        /// cartridges in use.
        /// </summary>
        public void CommunicationModuleGetCommonData(out int noOfModule, out int noOfCartridge)
        {
            noOfModule = Array.FindLastIndex(communicationParametersPort, parameters => (byte)parameters != 0) + 1;
            noOfCartridge = Cartridges.Count;
        }

        public byte GetCommModePort(int commNo)
        {
            return (byte)communicationParametersPort[commNo - 1];
        }

        public byte GetCommFormat(int commNo)
        {
            return (byte)(communicationParametersPort[commNo - 1] >> 8);
        }

        public byte GetCommParametersOption(int commNo)
        {
            return (byte)(communicationParametersPort[commNo - 1] >> 16);
        }

        public uint GetEnableSettingDeviseNumber(int commNo)
        {
            return EnableSettingDeviceNumbers[commNo - 1];
        }

        public virtual int GetPlcComPortCount()
        {
            return MaxCommunicationSettingsPort;
        }

        /// <summary>
        /// The four parameter bytes of port portNo + 1.
        /// </summary>
        public virtual bool GetCommunicationSetting(int portNo, ref byte[] setting)
        {
            setting = BitConverter.GetBytes(communicationParametersPort[portNo]);
            return true;
        }

        public virtual string GetPortStatusDR(int portNo)
        {
            return PortStatusRegisters[portNo - 1];
        }

        public virtual string GetPortTransmissionWaitTime(int portNumber)
        {
            return (_communicationOptionsPort[portNumber - 1] & 0x1FFF).ToString();
        }

        public virtual bool GetPortSingleDrRequest(int portNumber)
        {
            return (_communicationOptionsPort[portNumber - 1] & 0x8000) != 0;
        }

        public List<UsedDeviceAddress> GetUsedDeviceAddressModule()
        {
            return GetModuleRegisters(ExpansionModules);
        }

        public List<UsedDeviceAddress> GetUsedDeviceAddressCartridge()
        {
            return GetModuleRegisters(Cartridges);
        }

        private static List<UsedDeviceAddress> GetModuleRegisters(List<ModuleSetting> modules)
        {
            return modules.SelectMany(module => Enumerable.Range(0, module.RegisterCount)
                .Select(i => new UsedDeviceAddress(module.Name, GlobalFunctions.IncrementOperand(module.StartRegister, (uint)i), EnumDataTypes.WORD_ADDRESS, GlobalConstants.DataAccess))).ToList();
        }
    }
}
