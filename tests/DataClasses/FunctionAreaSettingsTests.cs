/*
 * Builds a PLC of the given model, applies a list of setting actions to its function area settings
 * and to a Modbus hashtable, and compares the reserved addresses with an expected listing. A fake
 * program editor carries the PLC and the table into GetUsedDeviceAddress. Listing then turns the
 * result into captions and addresses. The setting actions are shared fields used by two groups of
 * tests. The section theories apply one action each. The round-trip theory applies several,
 * serializes the PLC, loads it back and expects the same listing. A separate fact checks the
 * book's raw port queries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using CommonInterfaces;
using WindLDR.DataClasses.PLCs;
using WindLDR.DataClasses.PLCs.FunctionAreaSettings;
using WindLDR.Globals.Enums;
using WindLDR.Globals.Functions;
using WindLDR.Globals.Structures;
using Xunit;

namespace WindLDR.Tests.DataClasses
{
    /// <summary>
    /// The addresses that FAS_FC6A (brick) and FAS_FC6A_Book reserve, section by section, and the
    /// book's port queries. Listings show "[caption]" where the caption changes.
    /// </summary>
    public class FunctionAreaSettingsTests
    {
        /// <summary>
        /// Fake editor for GetUsedDeviceAddress. The tests fill the Modbus table with integer keys:
        /// port numbers, and connection numbers counted on past the ports (10 and 11 on the brick,
        /// 34 and 35 on the book). ProgramSize is always 0 and FileName is always null.
        /// </summary>
        private class Program : IProgramEditor
        {
            public PLC Plc;
            public Hashtable Modbus = new Hashtable();

            public IPLC GetPlc() => Plc;

            public Hashtable GetModbusInfo() => Modbus;

            public long ProgramSize => 0;

            public string FileName => null;
        }

        /// <summary>
        /// Ports are one-based here, so port 1 is index 0. The word packs mode into bits 0–7,
        /// format into bits 8–15 and option into bits 16–23. For example, Port(f, 3, mode, 0x80,
        /// 0x61, 50) stores mode | 0x8000 | 0x610000 at index 2 and device number 50.
        /// </summary>
        private static void Port(FAS_FC6A fas, int port, byte mode, byte format = 0, byte option = 0, uint device = 0)
        {
            fas.communicationParametersPort[port - 1] = (uint)(mode | format << 8 | option << 16);
            fas.EnableSettingDeviceNumbers[port - 1] = device;
        }

        /// <summary>
        /// Raw operand layout: the device character code goes in the top byte and the number in the
        /// low 24 bits. RawOperandGivesItsMnemonic reads the same layout back.
        /// </summary>
        private static uint Raw(char device, uint number) => (uint)device << 24 | number;

        /// <summary>
        /// Each int is truncated to 16 bits, so marker words such as 0xFFFE keep their value.
        /// </summary>
        private static List<ushort> Values(params int[] values) => values.Select(v => (ushort)v).ToList();

        /// <summary>
        /// Numbers count in decimal and are padded to four digits, so Seq("D", 100, 3) gives D0100,
        /// D0101, D0102. For M the tests only use runs of eight from a multiple of ten
        /// (M0100–M0107), which stay within one octal decade.
        /// </summary>
        private static string[] Seq(string device, int start, int count) => Enumerable.Range(start, count).Select(n => device + n.ToString("0000")).ToArray();

        /// <summary>
        /// Flattens loose strings and string arrays into one array in order. Any part that is
        /// neither a string nor a string array throws InvalidCastException.
        /// </summary>
        private static string[] L(params object[] parts) => parts.SelectMany(p => p as string[] ?? new[] { (string)p }).ToArray();

        /// <summary>
        /// Each action gets the settings cast to FAS_FC6A, so every model used here must give
        /// settings of that type; otherwise the cast throws. This includes HG5G_V, which receives
        /// the Nothing action. Actions run in the order given, so a later action overwrites any
        /// port or key that an earlier one set.
        /// </summary>
        private static Program Configure(EnumPLCTypes model, params Action<FAS_FC6A, Hashtable>[] settings)
        {
            var program = new Program { Plc = PLC.Create(model) };
            foreach (var configure in settings)
            {
                configure((FAS_FC6A)program.Plc.FunctionAreaSettings, program.Modbus);
            }
            return program;
        }

        /// <summary>
        /// A caption header is added whenever SettingName differs from the previous entry's. A
        /// caption that comes back after another section therefore gets a second header. The null
        /// start means the first entry always gets one unless its SettingName is null.
        /// </summary>
        private static List<string> Listing(Program program)
        {
            var listing = new List<string>();
            string caption = null;
            foreach (UsedDeviceAddress used in program.Plc.FunctionAreaSettings.GetUsedDeviceAddress(program))
            {
                if (used.SettingName != caption)
                {
                    listing.Add("[" + (caption = used.SettingName) + "]");
                }
                listing.Add(used.Address);
            }
            return listing;
        }

        /// <summary>
        /// Used to check that default settings reserve nothing.
        /// </summary>
        private static readonly Action<FAS_FC6A, Hashtable> Nothing = (f, m) => { };

        /// <summary>
        /// The expected listing shows these inputs as I3 and I5, without the zero padding used for
        /// registers.
        /// </summary>
        private static readonly Action<FAS_FC6A, Hashtable> RunStop = (f, m) => { f.StopInput = 3; f.ResetInput = 5; };

        /// <summary>
        /// Expected: eight registers from D0100 and four from D0300, and nothing from the
        /// parameters at index 2. Parameters of a group left as a normal input therefore reserve no
        /// address. At index 5, bytes 2 and 3 (44 and 1) give 44 + 256 = 300, the D0300 the comment
        /// names.
        /// </summary>
        private static readonly Action<FAS_FC6A, Hashtable> Counters = (f, m) =>
        {
            f.SpecialInputGroups[0] = SpecialInput.TwoPhaseHighSpeedCounter; // no comparison action
            f.SpecialInputGroups[1] = SpecialInput.SinglePhaseHighSpeedCounter;
            f._listHscParameters[1] = new byte[] { 1, 2, 100, 0, 0, 0 };
            f._listHscParameters[2] = new byte[] { 1, 1, 200, 0, 0, 0 }; // group 3 is a normal input
            f.SpecialInputGroups[5] = SpecialInput.TwoPhaseHighSpeedCounter;
            f._listHscParameters[5] = new byte[] { 1, 0, 44, 1, 0, 0 }; // D0300, no comparison
        };

        /// <summary>
        /// Expected: port 4's device 60 is missing because port 3's option 0x61 hands port 4 over.
        /// Port 5 keeps D0080 because port 6 is a master. PortStatusRegisters[1] belongs to port 2
        /// and appears as D0200 under Data Link (Slave). The listing is grouped by caption, so port
        /// 7's User Protocol run of D0070 comes last.
        /// </summary>
        private static readonly Action<FAS_FC6A, Hashtable> Serial = (f, m) =>
        {
            Port(f, 1, GlobalConstants.PLC_PORT_MODE_BUILT_IN_PORT1, 0x80);
            Port(f, 2, GlobalConstants.PLC_PORT_MODE_BUILT_IN_RS485, 0x80);
            f.PortStatusRegisters[1] = "D0200";
            f.SlaveStationDevice[0] = new SlaveStationDeviceSetting { TransmitData = "D0300", ReceiveData = "D0310" };
            Port(f, 3, GlobalConstants.PLC_PORT_MODE_RS485, 0x80, 0x61, 50); // hands port 4 over
            Port(f, 4, GlobalConstants.PLC_PORT_MODE_RS485, 0x80, 0x01, 60);
            Port(f, 5, GlobalConstants.PLC_PORT_MODE_RS485, 0x80, 0x61, 80); // a master is not handed over
            Port(f, 6, GlobalConstants.PLC_PORT_MODE_BUILT_IN_PORT2, 0, 0x01, 90);
            Port(f, 7, GlobalConstants.PLC_PORT_MODE_RS232C, 0, 0x01, 70);
        };

        /// <summary>
        /// The expected listing reads each settings byte as two counts. The low nibble is transmit
        /// words and the high nibble is receive words. So 0x21 gives one word at D0500 and two at
        /// D0510–D0511, and 0x01 gives only D0600. Slave 3 has no ReceiveData, and slave 2 has no
        /// device setting.
        /// </summary>
        private static readonly Action<FAS_FC6A, Hashtable> DataLinkMaster = (f, m) =>
        {
            Port(f, 1, GlobalConstants.PLC_PORT_MODE_DATA_LINK_MASTER);
            f.PortStatusRegisters[0] = "D0400";
            f.DatalinkCommunicationSettings[0] = 0x21;
            f.DatalinkCommunicationSettings[2] = 0x01;
            f.SlaveStationDevice[0] = new SlaveStationDeviceSetting { TransmitData = "D0500", ReceiveData = "D0510", CommunicationCompletionRelay = "M0100" };
            f.SlaveStationDevice[2] = new SlaveStationDeviceSetting { TransmitData = "D0600", CommunicationCompletionRelay = "M0102" };
        };

        /// <summary>
        /// MaxLength counts bytes rounded up to words in the expected listing: 3 gives D1200–D1201
        /// and 2 gives only D1400. The same action on FC6A_C16 expects an empty listing.
        /// </summary>
        private static readonly Action<FAS_FC6A, Hashtable> J1939 = (f, m) => f.CanPort = new CanPortJ1939
        {
            TypeOfBaudRate = CanPortJ1939.DATA_REGISTER,
            BaudRateRegister = Raw('M', 20),
            CAAddress = Raw('D', 1000),
            CAList =
            {
                new J1939ControllerAddress
                {
                    SendControlRegister = Raw('D', 1100), SendTrigger = Raw('M', 200), SendFlag = Raw('M', 210),
                    SendMsgList = { new J1939Message { DataStorage = Raw('D', 1200), MaxLength = 3 } }
                }
            },
            UndesignatedCA =
            {
                RecvControlRegister = Raw('D', 1500), RecvReqTrigger = Raw('M', 240), RecvAlartFlag = Raw('M', 250),
                RecvMsgList = { new J1939Message { DataStorage = Raw('D', 1400), MaxLength = 2 } }
            }
        };

        /// <summary>
        /// Brick master table as the expected listing reads it: a 0xFFFE header, the error register
        /// base 700 and the error flag word 800, then four words per entry (function, count,
        /// address, padding). Entries 0x83 and 0x81 use data registers, D0900–D0901 and bits
        /// D0910.00–.02. Entry 0x03 lists relays M0100–M0117. Each entry adds one flag bit (D800.0,
        /// .1, .2) and one error register (D0700, D0701, D0702). The key-3 table is ignored.
        /// </summary>
        private static readonly Action<FAS_FC6A, Hashtable> ClientRegisterFlags = (f, m) =>
        {
            Port(f, 6, GlobalConstants.PLC_PORT_MODE_BUILT_IN_PORT2);
            m[6] = Values(0xFFFE, 700, 800, 0x83, 2, 900, 0, 0x81, 3, 910, 0, 0x03, 1, 100, 0);
            m[3] = Values(0xFFFE, 700, 800, 0x83, 2, 900, 0); // port 3 is no Modbus master
        };

        /// <summary>
        /// Option bit 15 is set, which the book fact also reads as its single-register flag (0x8005
        /// gives true). Both flag relays M0060 and M0061 are therefore expected to share D700, with
        /// no step to D0701.
        /// </summary>
        private static readonly Action<FAS_FC6A, Hashtable> ClientRelayFlags = (f, m) =>
        {
            Port(f, 2, GlobalConstants.PLC_PORT_MODE_BUILT_IN_PORT2);
            f._communicationOptionsPort[1] = 0x8000; // one error register
            m[2] = Values(60, 700, 0, 0, 0, 0, 0, 0, 0, 0, 0);
        };

        /// <summary>
        /// DHCP for IP and DNS plus option 1 is expected to reserve D8304–D8315, D8316–D8323 and
        /// D8303. BookEthernet leaves DNS unset and gets no eight-word run.
        /// </summary>
        private static readonly Action<FAS_FC6A, Hashtable> Network = (f, m) => { f.NetworkDhcpIp = 2; f.NetworkDhcpDns = 2; f.NetworkOption = 1; };

        /// <summary>
        /// Only connection 1 is a Modbus client. Its table (function 0x02, two items at 300) is
        /// expected to reserve M0300–M0301, flag relays M0060–M0061 and registers D0720–D0721. The
        /// key-11 table is ignored.
        /// </summary>
        private static readonly Action<FAS_FC6A, Hashtable> Connections = (f, m) =>
        {
            f.ConnectionSetting[0].Mode = ConnectionSettings.CommunicationMode.ModbusClient;
            m[10] = Values(0, 60, 720, 0, 0x02, 2, 300, 0, 0, 0, 0, 0, 0, 0);
            m[11] = Values(0, 60, 720, 0, 0x02, 2, 300, 0, 0); // connection 2 is no client
        };

        /// <summary>
        /// The e-mail register D2000 is expected to reserve 108 words, D2000–D2107. The same run
        /// follows D4000 on the book.
        /// </summary>
        private static readonly Action<FAS_FC6A, Hashtable> Hmi = (f, m) =>
        {
            f.NetworkDhcpIpForHMIModule = 2;
            f.NetworkDhcpDnsForHMIModule = 2;
            f.IsUseDRToConfigureEmailSettingChecked = 1;
            f.UseDRToConfigureEmailSetting = "D2000";
        };

        /// <summary>
        /// Each module's name becomes its caption, and it reserves RegisterCount words from its
        /// start register.
        /// </summary>
        private static readonly Action<FAS_FC6A, Hashtable> Modules = (f, m) =>
        {
            f.ExpansionModules.Add(new ModuleSetting { Name = "FC6A-J4CN1", StartRegister = "D3000", RegisterCount = 2 });
            f.Cartridges.Add(new ModuleSetting { Name = "FC6A-PC1", StartRegister = "D3100", RegisterCount = 1 });
        };

        /// <summary>
        /// On the book, stop input 0 is listed as I0. Group 1 holds a brick-only counter type, and
        /// its parameters at D0200 are expected to reserve nothing.
        /// </summary>
        private static readonly Action<FAS_FC6A, Hashtable> BookCounter = (f, m) =>
        {
            f.StopInput = 0;
            f.SpecialInputGroups[0] = SpecialInput.HighSpeedCountInput;
            f._listHscParameters[0] = new byte[] { 1, 1, 100, 0, 0, 0 };
            f.SpecialInputGroups[1] = SpecialInput.SinglePhaseHighSpeedCounter; // a brick setting
            f._listHscParameters[1] = new byte[] { 1, 1, 200, 0, 0, 0 };
        };

        /// <summary>
        /// Port 11's device 60 is missing because port 10 hands it over. Port 33's transmission
        /// option 250 is expected as its status register D0250, the same value the book fact reads
        /// back. Slave 1's data then follows, six words each from D0300 and D0310.
        /// </summary>
        private static readonly Action<FAS_FC6A, Hashtable> BookPorts = (f, m) =>
        {
            Port(f, 1, PortSetting.PORT_SETTING_MAINTENANCE, 0x80);
            Port(f, 10, PortSetting.PORT_SETTING_MODBUS_RTU_SLAVE, 0x80, 0x61, 50); // hands port 11 over
            Port(f, 11, PortSetting.PORT_SETTING_MODBUS_RTU_SLAVE, 0x80, 0x01, 60);
            Port(f, 12, PortSetting.PORT_SETTING_USER_PROTOCOL, 0, 0x01, 70);
            Port(f, 33, PortSetting.PORT_SETTING_DATALINK_SLAVE, 0x80);
            f._communicationOptionsPort[32] = 250;
            f.SlaveStationDevice[0] = new SlaveStationDeviceSetting { TransmitData = "D0300", ReceiveData = "D0310" };
        };

        /// <summary>
        /// Book master table: a two-word 0xFFFE, 0xFFFF header, then two-word fields for the error
        /// register (1100) and flag word (1000), then six words per entry instead of four. The flag
        /// bits D1000.0–.2 and error registers D1100–D1102 step per entry as on the brick. The
        /// key-6 table is ignored because port 6 is no master.
        /// </summary>
        private static readonly Action<FAS_FC6A, Hashtable> BookMaster = (f, m) =>
        {
            Port(f, 5, PortSetting.PORT_SETTING_MODBUS_RTU_MASTER);
            m[5] = Values(0xFFFE, 0xFFFF, 1100, 0, 1000, 0, 0, 0x83, 2, 1200, 0, 0, 0, 0x87, 2, 1300, 0, 0, 0, 0x01, 1, 40, 0, 0, 0);
            m[6] = Values(0xFFFE, 0xFFFF, 1100, 0, 1000, 0, 0); // port 6 is no master
        };

        /// <summary>
        /// Ethernet port 1 gets no D8316 run because its DHCP DNS is unset. Port 2 sets DNS and
        /// gets D8643–D8650 alongside its own D8631 and D8630 registers.
        /// </summary>
        private static readonly Action<FAS_FC6A, Hashtable> BookEthernet = (f, m) =>
        {
            f.NetworkDhcpIp = 2;
            f.NetworkOption = 1;
            f.IsUseDRToConfigureEmailSettingCheckedCPU = 1;
            f.UseDRToConfigureEmailSettingCPU = "D4000";
            f.Network2DhcpIp = 2;
            f.Network2DhcpDns = 2;
            f.Network2Option = 1;
        };

        /// <summary>
        /// With CommonDrEnabled, both flag relays M0020 and M0021 are expected to share D730, as
        /// under the one-error-register option on the brick.
        /// </summary>
        private static readonly Action<FAS_FC6A, Hashtable> BookConnections = (f, m) =>
        {
            f.ConnectionSetting[0] = new ConnectionSettings { Mode = ConnectionSettings.CommunicationMode.ModbusClient, CommonDrEnabled = true };
            m[34] = Values(0, 20, 0, 730, 0, 0, 0, 0, 0x04, 2, 500, 0, 0, 0, 0, 0, 0, 0, 0, 0);
            m[35] = Values(0, 20, 0, 730, 0, 0, 0, 0, 0x04, 2, 500, 0, 0, 0); // connection 2 is no client
        };

        /// <summary>
        /// Each row gives a model, one setting action and the expected listing. An empty listing
        /// means the model reserves nothing for those settings.
        /// </summary>
        public static IEnumerable<object[]> BrickSections => new[]
        {
            new object[] { EnumPLCTypes.FC6A_C40_CAN, Nothing, L() },
            new object[] { EnumPLCTypes.FC6A_C40_CAN, RunStop, L("[Run/Stop Control]", "I3", "I5") },
            new object[] { EnumPLCTypes.FC6A_C40_CAN, Counters, L("[High-speed Counter]", Seq("D", 100, 8), Seq("D", 300, 4)) },
            new object[] { EnumPLCTypes.FC6A_C40_CAN, Serial, L("[Maintenance Protocol]", "D8100", "[Data Link (Slave)]", "D8102", "D0200", Seq("D", 300, 6), Seq("D", 310, 6),
                "[Modbus RTU (Slave)]", "D8103", Seq("D", 50, 8), "D8041", Seq("D", 80, 8), "[Modbus RTU (Master)]", Seq("D", 90, 8), "[User Protocol]", Seq("D", 70, 8)) },
            new object[] { EnumPLCTypes.FC6A_C40_CAN, DataLinkMaster,
                L("[Data Link (Master)]", "D0400", "D0500", "D0510", "D0511", "M0100", "D0401", "D0402", "D0600", "M0102", "M8117") },
            new object[] { EnumPLCTypes.FC6A_C40_CAN, J1939, L("[J1939 Communication Settings]", "M0020", Seq("D", 1000, 10), "D1200", "D1201", Seq("D", 1100, 5),
                "M0200", "M0210", "D1400", Seq("D", 1500, 5), "M0240", "M0250") },
            new object[] { EnumPLCTypes.FC6A_C16, J1939, L() },
            new object[] { EnumPLCTypes.FC6A_C40_CAN, ClientRegisterFlags, L("[Modbus RTU (Master)]", "D800", "D0900", "D0901", "D800.0", "D0700",
                "D910", "D0910.00", "D0910.01", "D0910.02", "D800.1", "D0701", Seq("M", 100, 8), Seq("M", 110, 8), "D800.2", "D0702") },
            new object[] { EnumPLCTypes.FC6A_C40_CAN, ClientRelayFlags, L("[Modbus RTU (Master)]", "M0060", "D700", "M0061", "D700") },
            new object[] { EnumPLCTypes.FC6A_C40_CAN, Network, L("[Network Settings]", Seq("D", 8304, 12), Seq("D", 8316, 8), "D8303") },
            new object[] { EnumPLCTypes.FC6A_C40_CAN, Connections, L("[Network Connections]", "M0300", "M0301", "M0060", "D0720", "M0061", "D0721") },
            new object[] { EnumPLCTypes.FC6A_C40_CAN, Hmi, L("[HMI Module Configuration]", Seq("D", 8437, 12), Seq("D", 8449, 8), Seq("D", 2000, 108)) },
            new object[] { EnumPLCTypes.FC6A_C40_CAN, Modules, L("[FC6A-J4CN1]", "D3000", "D3001", "[FC6A-PC1]", "D3100") },
            new object[] { EnumPLCTypes.HG5G_V, Nothing, L() }
        };

        public static IEnumerable<object[]> BookSections => new[]
        {
            new object[] { EnumPLCTypes.FC6A_D32, Nothing, L() },
            new object[] { EnumPLCTypes.FC6A_D32, BookCounter, L("[Run/Stop Control]", "I0", "[High-speed Counter]", Seq("D", 100, 6)) },
            new object[] { EnumPLCTypes.FC6A_D32, BookPorts, L("[Maintenance Protocol]", "D8100", "[Modbus RTU (Slave)]", "D8735", Seq("D", 50, 8),
                "[User Protocol]", Seq("D", 70, 8), "[Data Link (Slave)]", "D8758", "D0250", Seq("D", 300, 6), Seq("D", 310, 6)) },
            new object[] { EnumPLCTypes.FC6A_D32, BookMaster, L("[Modbus RTU (Master)]", "D1000", "D1200", "D1201", "D1000.0", "D1100",
                "D1300", "D1300.00", "D1300.01", "D1000.1", "D1101", Seq("M", 40, 8), Seq("M", 50, 8), "D1000.2", "D1102") },
            new object[] { EnumPLCTypes.FC6A_D32, BookEthernet, L("[Ethernet Port 1]", Seq("D", 8304, 12), "D8303", Seq("D", 4000, 108),
                "[Ethernet Port 2]", Seq("D", 8631, 12), Seq("D", 8643, 8), "D8630") },
            new object[] { EnumPLCTypes.FC6A_D32, BookConnections, L("[Network Connections]", "M0500", "M0501", "M0020", "D730", "M0021", "D730") }
        };

        /// <summary>
        /// Every row builds a fresh PLC and Modbus table, so actions from earlier rows cannot leak
        /// into this one.
        /// </summary>
        [Theory]
        [MemberData(nameof(BrickSections))]
        [MemberData(nameof(BookSections))]
        public void SettingsReserveTheirAddresses(EnumPLCTypes model, Action<FAS_FC6A, Hashtable> settings, string[] expected)
        {
            Assert.Equal(expected, Listing(Configure(model, settings)));
        }

        /// <summary>
        /// The settings object is built directly, without PLC.Create. Only port 1 and port 33
        /// option words are set.
        /// </summary>
        [Fact]
        public void BookAnswersPortQueries()
        {
            var fas = new FAS_FC6A_Book();
            fas.communicationParametersPort[0] = 0x04030201;
            fas._communicationSlavePort[0] = 7;
            fas._communicationOptionsPort[0] = 0x8005;
            fas._communicationOptionsPort[32] = 250;
            byte[] setting = null;

            Assert.Equal(33, fas.GetPlcComPortCount());
            // While arrFunctionAreaSettings is unset, the query is expected to fail and leave the
            // ref argument null. After an empty array is assigned, it is expected to succeed.
            Assert.False(fas.GetCommunicationSetting(0, ref setting));
            Assert.Null(setting);
            fas.arrFunctionAreaSettings = new byte[0];
            Assert.True(fas.GetCommunicationSetting(0, ref setting));
            // Expected byte layout: the parameter word low byte first (1, 2, 3, 4), then 0, 0, 0,
            // 7 for slave 7, then the option word 0x8005 as 5, 0x80.
            Assert.Equal(new byte[] { 1, 2, 3, 4, 0, 0, 0, 7, 5, 0x80 }, setting);
            // Port number, status register, transmission wait time, one error register.
            foreach (var (port, status, wait, single) in new[] { (1, "D32773", "5", true), (33, "D0250", "250", false), (0, "", "", false), (34, "", "", false) })
            {
                // Port 1's status register D32773 is the option word 0x8005 in decimal, and its
                // wait time is its low part, 5. Ports 0 and 34 lie outside 1–33 and are expected
                // to give empty texts and false.
                Assert.Equal(status, fas.GetPortStatusDR(port));
                Assert.Equal(wait, fas.GetPortTransmissionWaitTime(port));
                Assert.Equal(single, fas.GetPortSingleDrRequest(port));
            }
        }

        /// <summary>
        /// Rows combine several actions on one PLC, so the round trip covers many sections at once.
        /// </summary>
        public static IEnumerable<object[]> SavedSettings => new[]
        {
            new object[] { EnumPLCTypes.FC6A_C40_CAN, new[] { RunStop, Counters, Serial, J1939, Connections, Hmi, Modules } },
            new object[] { EnumPLCTypes.FC6A_D32, new[] { BookCounter, BookPorts, BookMaster, BookEthernet, BookConnections } }
        };

        /// <summary>
        /// The serializer is built for the base PLC type. The type asserts show the derived PLC and
        /// settings classes survive the round trip. The Modbus table is not serialized; the loaded
        /// program reuses it. NotEmpty keeps the final equality from passing on two empty listings.
        /// </summary>
        [Theory]
        [MemberData(nameof(SavedSettings))]
        public void SavedSettingsLoadBackWhole(EnumPLCTypes model, Action<FAS_FC6A, Hashtable>[] settings)
        {
            Program program = Configure(model, settings);
            var serializer = new XmlSerializer(typeof(PLC));
            var text = new StringWriter();
            serializer.Serialize(text, program.Plc);

            var loaded = new Program { Plc = (PLC)serializer.Deserialize(new StringReader(text.ToString())), Modbus = program.Modbus };

            Assert.IsType(program.Plc.GetType(), loaded.Plc);
            Assert.IsType(program.Plc.FunctionAreaSettings.GetType(), loaded.Plc.FunctionAreaSettings);
            Assert.NotEmpty(Listing(program));
            Assert.Equal(Listing(program), Listing(loaded));
        }
    }
}
