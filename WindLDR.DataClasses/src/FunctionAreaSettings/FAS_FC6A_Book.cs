/*
 * Builds the list of PLC device addresses that the FC6A function area settings reserve, each
 * tagged with a localized label for the settings page it comes from. GetUsedDeviceAddress walks
 * these sources in order: the run/stop inputs, the high-speed counter groups, each serial port's
 * mode, the Modbus master and Modbus client tables returned by the program editor, and the
 * Ethernet, mail and HMI module options. It then appends the entries of expansion modules and
 * cartridges. The per-port accessors at the end decode a port's stored option word.
 * GetUsedDeviceAddress calls GetPortStatusDR and GetPortSingleDrRequest with one-based port
 * numbers, while GetCommunicationSetting indexes its arrays directly with the number it is given.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using WindLDR.Globals;
using CommonInterfaces;
using WindLDR.Globals.Enums;
using WindLDR.Globals.Interfaces;
using WindLDR.Globals.Structures;
using WindLDR.Globals.Functions;

namespace WindLDR.DataClasses.PLCs.FunctionAreaSettings
{
    public partial class FAS_FC6A_Book : FAS_FC6A, IFASforExpansionModule
    {
        /// <summary>
        /// IFASforExpansionModule 함수를 구현함.
        /// </summary>
        public override List<UsedDeviceAddress> GetUsedDeviceAddress(IProgramEditor program)
        {
            // Every entry is created with a data type cast from -1 and "-" as its last argument;
            // only the label and the operand differ between entries. Entries are appended in
            // section order and nothing here removes duplicates, so the same operand can appear
            // more than once when two settings share it.
            var usedDevices = new List<UsedDeviceAddress>();
            // strNodeName is reused as the label by several later sections, each of which assigns
            // it before use.
            string strNodeName = string.Empty;

            #region RUN STOP INPUT
            // A stored input number of 0xFF skips the entry; any other value becomes an input
            // operand, such as I3 for 3. The stop and reset inputs are both labelled with the same
            // run/stop control text.
            if (this.StopInput != 0xFF)
            {
                usedDevices.Add(new UsedDeviceAddress(xmlResourceManager.GetMLString("RUN_STOP_CONTROL_0"), "I" + StopInput, (EnumDataTypes)(-1), "-"));
            }
            if (this.ResetInput != 0xFF)
            {
                usedDevices.Add(new UsedDeviceAddress(xmlResourceManager.GetMLString("RUN_STOP_CONTROL_0"), "I" + ResetInput, (EnumDataTypes)(-1), "-"));
            }
            #endregion

            #region HSC
            // Special input groups are numbered 1 to 6 while _listHscParameters is indexed 0 to 5,
            // hence the i + 1 on the getters. Only groups set to high-speed or low-speed counting
            // with a non-zero comparison action reserve registers.
            for (int i = 0; i < 6; i++)
            {
                if (GetSpecialInputGroup(i + 1) == SpecialInput.HighSpeedCountInput ||
                    GetSpecialInputGroup(i + 1) == SpecialInput.LowSpeedCountInput)
                {
                    if (GetHSCCompartionAction(i + 1) != 0)
                    {
                        // int.Parse throws if the stored comparison count text is not an integer.
                        // The block is four registers from the configured base followed by two per
                        // comparison: with base D0100 and 3 comparisons the entries are D0100 to
                        // D0103, then D0104 to D0109.
                        int comparisonCounts = int.Parse(GetHSCNumOfComparisonAsString(_listHscParameters[i]));
                        // The base register number comes from the group's parameters and only gets
                        // its D prefix here.
                        string deviceAddress = "D" + GetHSCDeviceAddressAsString(_listHscParameters[i]);
                        usedDevices.Add(new UsedDeviceAddress(xmlResourceManager.GetMLString("HIGH_SPEED_COUNTER_SETTINGS_0"), deviceAddress, (EnumDataTypes)(-1), "-"));
                        usedDevices.Add(new UsedDeviceAddress(xmlResourceManager.GetMLString("HIGH_SPEED_COUNTER_SETTINGS_0"), GlobalFunctions.IncrementOperand(deviceAddress, 1), (EnumDataTypes)(-1), "-"));
                        usedDevices.Add(new UsedDeviceAddress(xmlResourceManager.GetMLString("HIGH_SPEED_COUNTER_SETTINGS_0"), GlobalFunctions.IncrementOperand(deviceAddress, 2), (EnumDataTypes)(-1), "-"));
                        usedDevices.Add(new UsedDeviceAddress(xmlResourceManager.GetMLString("HIGH_SPEED_COUNTER_SETTINGS_0"), GlobalFunctions.IncrementOperand(deviceAddress, 3), (EnumDataTypes)(-1), "-"));

                        // Comparison c takes offsets 4 + 2c and 5 + 2c, so the pairs never overlap
                        // the four leading registers.
                        for (uint c = 0; c < comparisonCounts; c++)
                        {
                            usedDevices.Add(new UsedDeviceAddress(xmlResourceManager.GetMLString("HIGH_SPEED_COUNTER_SETTINGS_0"), GlobalFunctions.IncrementOperand(deviceAddress, 4 + c * 2), (EnumDataTypes)(-1), "-"));
                            usedDevices.Add(new UsedDeviceAddress(xmlResourceManager.GetMLString("HIGH_SPEED_COUNTER_SETTINGS_0"), GlobalFunctions.IncrementOperand(deviceAddress, 4 + c * 2 + 1), (EnumDataTypes)(-1), "-"));
                        }
                    }
                }
            }
            #endregion

            #region COMM
            // bUsedEthernetSystem carries over from one port iteration to the next: it is updated
            // at the bottom of the loop and read by the slave branches of the following port.
            bool bUsedEthernetSystem = false;
            for (int i = 0; i < MaxCommunicationSettingsPort; i++)
            {
                // Every getter numbers ports from 1, so i + 1 is passed throughout; option
                // supplies the communication active bit and the bits read by the flag update at
                // the end of the iteration.
                byte option = GetCommParametersOption(i + 1);
                byte mode = GetCommModePort(i + 1); // COM_PORT_MODE

                // Modes not listed in the switch add nothing here, but they still pass through the
                // flag update at the end of the iteration.
                switch (mode)
                {
                    case PortSetting.PORT_SETTING_MAINTENANCE:
                    case PortSetting.PORT_SETTING_MODBUS_RTU_SLAVE:
                    case PortSetting.PORT_SETTING_DATALINK_SLAVE:
                        #region 지시서 1. 슬레이브시, 포트 설정 통신 상태 D번지 할당량(없는 경우도 있음) 체크.

                        // FC6A Series Communication - Built-in RS232C Port of the CPU Module p.51 참조.
                        // Add'l Error Code 항목(에러 코드 값 물어보는 장치)

                        // FC6A Series Communication - Built-in RS485 Port2 of the CPU Module p.16 참조.
                        // Add'l Error Code 항목(에러 코드 값 물어보는 장치)

                        // FC6A Series Communication - Built-in RS485 Port3 of the CPU Module p.16 참조.
                        // Add'l Error Code 항목(에러 코드 값 물어보는 장치)

                        if ((GetCommFormat(i + 1) & GlobalConstants.PLC_RS485_FORMAT_ENABLED) == GlobalConstants.PLC_RS485_FORMAT_ENABLED) // 포트 설정 상세 설정 
                        {
                            // This point is reached only when the port's format has the RS485
                            // format flag set; the label depends on which of the three slave-type
                            // modes the port has.
                            if (GetCommModePort(i + 1) == PortSetting.PORT_SETTING_DATALINK_SLAVE)
                            {
                                strNodeName = xmlResourceManager.GetMLString("IDS_DATALINK_SLAVE_SETTINGS");// "Data Link (Slave)";
                            }
                            else if (GetCommModePort(i + 1) == PortSetting.PORT_SETTING_MAINTENANCE)
                            {
                                strNodeName = xmlResourceManager.GetMLString("IDS_MAINTENANCE_PROTOCOL");// "Maintenance Protocol";
                            }
                            else
                            {
                                strNodeName = xmlResourceManager.GetMLString("IDS_MODBUS_RTU_SLAVE");// "Modbus RTU (Slave)";
                            }

                            // When the previous port raised the Ethernet flag, this port's status
                            // register entry is skipped. Otherwise the register depends only on
                            // the port number: ports 1, 2 and 3 have fixed registers, and port
                            // numbers above 33 add nothing.
                            if (bUsedEthernetSystem == false)
                            {
                                switch (i + 1)
                                {
                                    case 1:
                                        usedDevices.Add(new UsedDeviceAddress(strNodeName, "D8100", (EnumDataTypes)(-1), "-"));
                                        break;
                                    case 2:
                                        usedDevices.Add(new UsedDeviceAddress(strNodeName, "D8102", (EnumDataTypes)(-1), "-"));
                                        break;
                                    case 3:
                                        usedDevices.Add(new UsedDeviceAddress(strNodeName, "D8103", (EnumDataTypes)(-1), "-"));
                                        break;
                                    case 4:
                                    case 5:
                                    case 6:
                                    case 7:
                                    case 8:
                                    case 9:
                                        // Ports 4 to 9 map onto consecutive registers from D8040,
                                        // so port 4 gives D8040 and port 9 gives D8045.
                                        usedDevices.Add(new UsedDeviceAddress(strNodeName, GlobalFunctions.IncrementOperand("D8040", (uint)(i + 1 - 4)), (EnumDataTypes)(-1), "-"));
                                        break;
                                    case 10:
                                    case 11:
                                    case 12:
                                    case 13:
                                    case 14:
                                    case 15:
                                    case 16:
                                    case 17:
                                    case 18:
                                    case 19:
                                    case 20:
                                    case 21:
                                    case 22:
                                    case 23:
                                    case 24:
                                    case 25:
                                    case 26:
                                    case 27:
                                    case 28:
                                    case 29:
                                    case 30:
                                    case 31:
                                    case 32:
                                    case 33:
                                        // Ports 10 to 33 map onto consecutive registers from
                                        // D8735, so port 10 gives D8735 and port 33 gives D8758.
                                        usedDevices.Add(new UsedDeviceAddress(strNodeName, GlobalFunctions.IncrementOperand("D8735", (uint)(i + 1 - 10)), (EnumDataTypes)(-1), "-"));
                                        break;
                                }
                            }
                        }

                        #endregion

                        #region 지시서 ⑧-3 Data Link (Slave) 노드 디바이스 주소 할당 로직
                        // A data link slave reserves its status register, when one is returned,
                        // plus six transmit and six receive registers. These are counted from the
                        // first slave station entry, whatever port number the slave is on.
                        if (GetCommModePort(i + 1) == PortSetting.PORT_SETTING_DATALINK_SLAVE)
                        {
                            // An empty result, which GetPortStatusDR returns for a port number
                            // outside its range, skips the status entry.
                            if (GetPortStatusDR(i + 1) != string.Empty) // PORT_SETTING_DATALINK_SLAVE
                            {
                                // The label here is the data link slave text itself rather than
                                // strNodeName.
                                usedDevices.Add(new UsedDeviceAddress(xmlResourceManager.GetMLString("IDS_DATALINK_SLAVE_SETTINGS"), GetPortStatusDR(i + 1), (EnumDataTypes)(-1), "-"));
                            }

                            for (int j = 0; j < 6; j++)
                            {
                                usedDevices.Add(new UsedDeviceAddress(xmlResourceManager.GetMLString("IDS_DATALINK_SLAVE_SETTINGS"), GlobalFunctions.IncrementOperand(SlaveStationDevice[0].TransmitData, (uint)j), (EnumDataTypes)(-1), "-"));
                            }
                            for (int j = 0; j < 6; j++)
                            {
                                usedDevices.Add(new UsedDeviceAddress(xmlResourceManager.GetMLString("IDS_DATALINK_SLAVE_SETTINGS"), GlobalFunctions.IncrementOperand(SlaveStationDevice[0].ReceiveData, (uint)j), (EnumDataTypes)(-1), "-"));
                            }
                        }
                        #endregion

                        //지시서 2. Modbus 마스터 통신 포트 포트 마스터 동작 트리거(S) 할당량 체크.
                        //지시서 3. Modbus 마스터 통신, 통신 데이터 송신 대상 설정 할당량 체크.
                        //지시서 4. Modbus 마스터 통신, 통신 데이터 수신 대상 설정 할당량 체크.
                        if (GetCommModePort(i + 1) == PortSetting.PORT_SETTING_MODBUS_RTU_SLAVE)
                        {
                            // A Modbus RTU slave with the communication active bit set reserves
                            // eight consecutive registers from its enable-setting register, for
                            // example D1000 to D1007 for device number 1000. This is skipped when
                            // the previous port raised the Ethernet flag.
                            strNodeName = xmlResourceManager.GetMLString("IDS_MODBUS_RTU_SLAVE");//"Modbus RTU (Slave)";

                            if ((PortSetting.PORT_SETTING_COMMUNICATION_ACTIVE == (option & PortSetting.PORT_SETTING_COMMUNICATION_ACTIVE))
                                && bUsedEthernetSystem == false)
                            {
                                uint deviceNumber = GetEnableSettingDeviseNumber((byte)(i + 1));
                                // The number is padded to four digits, so device number 50 becomes
                                // D0050 before the offsets are applied.
                                string deviceAddress = "D" + deviceNumber.ToString("0000");
                                usedDevices.Add(new UsedDeviceAddress(strNodeName, deviceAddress, (EnumDataTypes)(-1), "-"));
                                usedDevices.Add(new UsedDeviceAddress(strNodeName, GlobalFunctions.IncrementOperand(deviceAddress, 1), (EnumDataTypes)(-1), "-"));
                                usedDevices.Add(new UsedDeviceAddress(strNodeName, GlobalFunctions.IncrementOperand(deviceAddress, 2), (EnumDataTypes)(-1), "-"));
                                usedDevices.Add(new UsedDeviceAddress(strNodeName, GlobalFunctions.IncrementOperand(deviceAddress, 3), (EnumDataTypes)(-1), "-"));
                                usedDevices.Add(new UsedDeviceAddress(strNodeName, GlobalFunctions.IncrementOperand(deviceAddress, 4), (EnumDataTypes)(-1), "-"));
                                usedDevices.Add(new UsedDeviceAddress(strNodeName, GlobalFunctions.IncrementOperand(deviceAddress, 5), (EnumDataTypes)(-1), "-"));
                                usedDevices.Add(new UsedDeviceAddress(strNodeName, GlobalFunctions.IncrementOperand(deviceAddress, 6), (EnumDataTypes)(-1), "-"));
                                usedDevices.Add(new UsedDeviceAddress(strNodeName, GlobalFunctions.IncrementOperand(deviceAddress, 7), (EnumDataTypes)(-1), "-"));
                            }
                        }
                        break;

                    case PortSetting.PORT_SETTING_USER_PROTOCOL:
                    case PortSetting.PORT_SETTING_MODBUS_RTU_MASTER:
                        //지시서 2. Modbus 마스터 통신 포트 포트 마스터 동작 트리거(S) 할당량 체크.
                        //지시서 3. Modbus 마스터 통신, 통신 데이터 송신 대상 설정 할당량 체크.
                        //지시서 4. Modbus 마스터 통신, 통신 데이터 수신 대상 설정 할당량 체크.
                        if (GetCommModePort(i + 1) == PortSetting.PORT_SETTING_USER_PROTOCOL)
                        {
                            strNodeName = xmlResourceManager.GetMLString("IDS_USER_PROTOCOL");// "User Protocol";
                        }
                        else
                        {
                            strNodeName = xmlResourceManager.GetMLString("IDS_MODBUS_RTU_MASTER");// "Modbus RTU (Master)";
                        }

                        // User protocol and Modbus RTU master ports reserve the same
                        // eight-register block as the slave case, but the Ethernet flag from the
                        // previous port is not consulted here.
                        if ((PortSetting.PORT_SETTING_COMMUNICATION_ACTIVE == (option & PortSetting.PORT_SETTING_COMMUNICATION_ACTIVE)))
                        {
                            uint deviceNumber = GetEnableSettingDeviseNumber((byte)(i + 1));
                            string deviceAddress = "D" + deviceNumber.ToString("0000");
                            usedDevices.Add(new UsedDeviceAddress(strNodeName, deviceAddress, (EnumDataTypes)(-1), "-"));
                            usedDevices.Add(new UsedDeviceAddress(strNodeName, GlobalFunctions.IncrementOperand(deviceAddress, 1), (EnumDataTypes)(-1), "-"));
                            usedDevices.Add(new UsedDeviceAddress(strNodeName, GlobalFunctions.IncrementOperand(deviceAddress, 2), (EnumDataTypes)(-1), "-"));
                            usedDevices.Add(new UsedDeviceAddress(strNodeName, GlobalFunctions.IncrementOperand(deviceAddress, 3), (EnumDataTypes)(-1), "-"));
                            usedDevices.Add(new UsedDeviceAddress(strNodeName, GlobalFunctions.IncrementOperand(deviceAddress, 4), (EnumDataTypes)(-1), "-"));
                            usedDevices.Add(new UsedDeviceAddress(strNodeName, GlobalFunctions.IncrementOperand(deviceAddress, 5), (EnumDataTypes)(-1), "-"));
                            usedDevices.Add(new UsedDeviceAddress(strNodeName, GlobalFunctions.IncrementOperand(deviceAddress, 6), (EnumDataTypes)(-1), "-"));
                            usedDevices.Add(new UsedDeviceAddress(strNodeName, GlobalFunctions.IncrementOperand(deviceAddress, 7), (EnumDataTypes)(-1), "-"));
                        }
                        break;

                    case PortSetting.PORT_SETTING_DATALINK_MASTER: // 할당량 체크.
                        {
                            // The node count is one past the highest index whose setting is
                            // non-zero, so zero entries below that index still count. With
                            // settings {5, 0, 3, 0} the count is 3: nodes 0 to 2 each get a status
                            // register entry, while node 1, having no transmit or receive size,
                            // gets no data or completion relay entries.
                            int configuredModuleNumOfDatalinkNode = 0;

                            for (int j = 0; j < DatalinkCommunicationSettings.Length; j++)
                            {
                                if (DatalinkCommunicationSettings[j] != 0)
                                {
                                    configuredModuleNumOfDatalinkNode = j + 1;
                                }
                            }
                            for (int j = 0; j < configuredModuleNumOfDatalinkNode; j++)
                            {
                                // Status registers run consecutively from the port's status
                                // register, one per node index.
                                usedDevices.Add(new UsedDeviceAddress(xmlResourceManager.GetMLString("IDS_DATA_LINK_MASTER_SETTINGS"), GlobalFunctions.IncrementOperand(GetPortStatusDR(i + 1), (uint)j), (EnumDataTypes)(-1), "-"));
                                // The transmit size is the setting masked with
                                // maxModuleNumOfOneNode. The receive size is the setting shifted
                                // right by four and then masked, since the shift binds tighter
                                // than the bitwise and.
                                int configuredTransDataSizeOfDatalinkNode = DatalinkCommunicationSettings[j] & maxModuleNumOfOneNode;
                                for (int k = 0; k < configuredTransDataSizeOfDatalinkNode; k++)
                                {
                                    // Transmit registers of node j count up from that node's own
                                    // transmit start, and the receive registers below do the same
                                    // from its receive start.
                                    usedDevices.Add(new UsedDeviceAddress(xmlResourceManager.GetMLString("IDS_DATA_LINK_MASTER_SETTINGS"), GlobalFunctions.IncrementOperand(SlaveStationDevice[j].TransmitData, (uint)k), (EnumDataTypes)(-1), "-"));
                                }
                                int configuredRecvDataSizeOfDatalinkNode = DatalinkCommunicationSettings[j] >> 4 & maxModuleNumOfOneNode;
                                for (int k = 0; k < configuredRecvDataSizeOfDatalinkNode; k++)
                                {
                                    usedDevices.Add(new UsedDeviceAddress(xmlResourceManager.GetMLString("IDS_DATA_LINK_MASTER_SETTINGS"), GlobalFunctions.IncrementOperand(SlaveStationDevice[j].ReceiveData, (uint)k), (EnumDataTypes)(-1), "-"));
                                }
                                // The completion relay is reserved only for nodes that exchange
                                // data in at least one direction.
                                if (configuredTransDataSizeOfDatalinkNode != 0 || configuredRecvDataSizeOfDatalinkNode != 0)
                                {
                                    usedDevices.Add(new UsedDeviceAddress(xmlResourceManager.GetMLString("IDS_DATA_LINK_MASTER_SETTINGS"), SlaveStationDevice[j].CommunicationCompletionRelay, (EnumDataTypes)(-1), "-"));
                                }
                            }
                            // M8117 is added once per data link master port, even when no node is
                            // configured.
                            usedDevices.Add(new UsedDeviceAddress(xmlResourceManager.GetMLString("IDS_DATA_LINK_MASTER_SETTINGS"), "M8117", (EnumDataTypes)(-1), "-"));
                            break;
                        }
                }

                #region Etherent 지시서 2.1, 2.2 체크, 지시서 2.3 분기 체크
                // The condition reads as "flag is false". While the flag is false, a Modbus RTU
                // slave port with both bits of mask 0x60 set in its option raises it. Once raised,
                // the next iteration clears it, so a raised flag affects only the single port that
                // follows.
                if (!bUsedEthernetSystem == true)
                {
                    if (mode == PortSetting.PORT_SETTING_MODBUS_RTU_SLAVE && (option & 0x60) == 0x60)
                        bUsedEthernetSystem = true;
                }
                else
                {
                    bUsedEthernetSystem = false;
                }

                #endregion
            }
            #endregion

            #region 2023-05-30 Modbus Master
            // The result is iterated as entries keyed by port number, each holding a list of
            // ushort words. Keys up to MaxCommunicationSettingsPort are serial ports handled here;
            // higher keys are network connections handled in the connection section further down.
            var dicMasterInfo = program.GetModbusInfo();
            strNodeName = xmlResourceManager.GetMLString("IDS_MODBUS_RTU_MASTER");
            foreach (DictionaryEntry dicItem in dicMasterInfo)
            {
                //PORT
                int PortNum = Convert.ToInt32(dicItem.Key);
                // Keys beyond the serial ports are skipped, and so are serial ports whose mode is
                // not Modbus RTU master.
                if (PortNum >= MaxCommunicationSettingsPort + 1)
                {
                    continue;
                }
                if (GetCommModePort(PortNum) != PortSetting.PORT_SETTING_MODBUS_RTU_MASTER)
                {
                    continue;
                }

                // Word layout of the list: words 0 and 1 form the master start value, and words 2
                // and 3 the slave device list register. Words 4 and 5 give the register used when
                // the start value is 0xFFFFFFFE. From word 7 on, each slave occupies six words.
                List<ushort> moduleMasterInfo = (List<ushort>)dicItem.Value;
                string strMasterStartAddr = string.Empty;
                string strSlvaveDeviceList = string.Empty;
                uint uiMaterStartAddr = 0;
                //기본 할당량
                uint uiMasterDev = GlobalFunctions.MakeLong(moduleMasterInfo[0], moduleMasterInfo[1]);
                // 0xFFFFFFFE selects a data register start taken from words 4 and 5, and
                // 0xFFFFFFFF means no start address. Any other value is used directly as an
                // internal relay number. Only the data register form is added as an entry here;
                // relay starts are added per slave in the loop below.
                if (uiMasterDev == 0xfffffffe) //DR 설정인 경우
                {
                    // uiMaterStartAddr keeps the register number for the per-slave bit calculation
                    // below; it stays 0 for relay starts, where it is not read.
                    uiMaterStartAddr = uiMasterDev = GlobalFunctions.MakeLong(moduleMasterInfo[4], moduleMasterInfo[5]); // Ethernet start address DR setting
                    strMasterStartAddr = "D" + uiMasterDev;
                }
                else if (uiMasterDev != 0xFFFFFFFF)
                {
                    strMasterStartAddr = "M" + uiMasterDev;
                }

                if (strMasterStartAddr != string.Empty &&
                    strMasterStartAddr.StartsWith("D") == true)
                {
                    usedDevices.Add(new UsedDeviceAddress(strNodeName, strMasterStartAddr, (EnumDataTypes)(-1), "-"));
                }

                //슬레이브 하위 장치 리스트 
                uiMasterDev = GlobalFunctions.MakeLong(moduleMasterInfo[2], moduleMasterInfo[3]);
                if (uiMasterDev != 0xFFFFFFFF)
                {
                    // A list value of 0xFFFFFFFF leaves the string empty, so no list entries are
                    // added for any slave.
                    strSlvaveDeviceList = "D" + uiMasterDev;
                }

                //슬레이브 장치 수
                int TotalCount = moduleMasterInfo.Count - 7; //슬레이브 영역도 같이
                // TotalCount counts the words after the seven header words, and the loop runs
                // while at least six remain, so a trailing partial group is ignored. A list of 19
                // words gives 12: two slaves are read with Index 0 and 1, and then 0 ends the
                // loop.
                int Index = 0;
                while (TotalCount > 5)
                {
                    //double 체크 X
                    int ModuleSize = moduleMasterInfo[Index * 6 + 7];
                    // For slave Index the group starts at word 7 + 6·Index and holds the flags
                    // word, the size, and two words forming the slave start address; the last two
                    // words of each group are not read here.
                    int SlaveSize = moduleMasterInfo[Index * 6 + 8];
                    EnumDataTypes modutleDataTpye;
                    // A flags word of zero skips the slave data area, but the start-address and
                    // device-list entries below are still added for that Index.
                    if (ModuleSize != 0)
                    {
                        // The low four bits of the flags word select the data type, and bit 0x80
                        // selects a data register area instead of an internal relay area.
                        modutleDataTpye = ModbusComSettingInfo.GetDataType((byte)(ModuleSize & 0xF));

                        #region SendRecieveArea3 Bit,Word선택에 따른 데이터 설정
                        //return value의 dev B,H/L D선택시 Word 선택됨. 
                        //SendRecieveArea3 설정에서 Word 설정되는 경우, 슬레이브 사이즈 변경없음.  
                        //SendRecieveArea3 설정에서 Bit 설정되는 경우, 슬레이브 사이즈 16 Bit(2Byte한개) 마다 증가.

                        string strSlaveStartAddr;

                        // uiMasterDev is reused for the slave start address from the group's third
                        // and fourth words, since its header value is no longer needed.
                        uiMasterDev = GlobalFunctions.MakeLong(moduleMasterInfo[Index * 6 + 9], moduleMasterInfo[Index * 6 + 10]);
                        if ((ModuleSize & 0x80) == 0x80)
                        {
                            strSlaveStartAddr = "D" + uiMasterDev;

                            // For a data register area of NULL type, the register itself is added
                            // and the address gets a ".00" suffix, so the loop below increments a
                            // bit operand starting at bit 00 rather than a whole register.
                            if (modutleDataTpye == EnumDataTypes.NULL) //bit
                            {
                                usedDevices.Add(new UsedDeviceAddress(strNodeName, strSlaveStartAddr, (EnumDataTypes)(-1), "-"));
                                strSlaveStartAddr = strSlaveStartAddr + ".00";
                            }
                        }
                        else
                        {
                            strSlaveStartAddr = "M" + uiMasterDev;

                            // For a relay area of BIT type the size is multiplied by 16, so a size
                            // of 2 reserves 32 relays.
                            if (modutleDataTpye == EnumDataTypes.BIT)
                            {
                                SlaveSize = SlaveSize * 16;
                            }
                        }

                        // A size of zero adds nothing for the area; otherwise one entry is added
                        // per step from the start operand chosen above.
                        for (uint i = 0; i < SlaveSize; i++)
                        {
                            usedDevices.Add(new UsedDeviceAddress(strNodeName, GlobalFunctions.IncrementOperand(strSlaveStartAddr, i), (EnumDataTypes)(-1), "-"));
                        }
                        #endregion
                    }

                    // A relay start gives each slave the relay at start plus Index. A register
                    // start gives each slave a register.bit operand, derived by
                    // IncrementBitAddress from bit 0 of the start register moved on by Index.
                    if (strMasterStartAddr != string.Empty)
                    {
                        if (strMasterStartAddr.StartsWith("M"))
                        {
                            usedDevices.Add(new UsedDeviceAddress(strNodeName, GlobalFunctions.IncrementOperand(strMasterStartAddr, (uint)Index), (EnumDataTypes)(-1), "-"));
                        }
                        else
                        {
                            int deviceAddrNumber = (int)uiMaterStartAddr;
                            int deviceAddrType = 0;
                            // deviceAddrType is reset to 0 for every slave, so the offset is
                            // always counted from bit 0 of the start register.
                            GlobalFunctions.IncrementBitAddress(EnumOperandTypes.DATA_REGISTER, ref deviceAddrNumber, ref deviceAddrType, Index);
                            usedDevices.Add(new UsedDeviceAddress(strNodeName, "D" + deviceAddrNumber + "." + deviceAddrType, (EnumDataTypes)(-1), "-"));
                        }
                    }

                    // With the port's single DR request bit set, every slave shares the slave
                    // device list register, which is then added once per slave; otherwise slave
                    // Index takes the register at list plus Index.
                    if (strSlvaveDeviceList != string.Empty)
                    {
                        if (GetPortSingleDrRequest(PortNum) == true)
                        {
                            usedDevices.Add(new UsedDeviceAddress(strNodeName, strSlvaveDeviceList, (EnumDataTypes)(-1), "-"));
                        }
                        else
                        {
                            usedDevices.Add(new UsedDeviceAddress(strNodeName, GlobalFunctions.IncrementOperand(strSlvaveDeviceList, (uint)Index), (EnumDataTypes)(-1), "-"));
                        }
                    }

                    // Six words per slave, matching the stride of the indexes above.
                    TotalCount -= 6; //슬레이브 갯수만큼 반복
                    Index++;
                }
            }
            #endregion

            #region FC6A M Series Communication Cartridge(s) p.60 참조, NetWork IP address 할당량 체크 (4) min 1, (12) max 32
            // A setting of 2 reserves the twelve registers D8304 to D8315 for the first Ethernet
            // port's IP configuration; any other value reserves none.
            if (NetworkDhcpIp == 2)
            {
                for (uint i = 0; i < 12; i++)
                {
                    usedDevices.Add(new UsedDeviceAddress(xmlResourceManager.GetMLString("ETHERNET_PORT_1_0"), GlobalFunctions.IncrementOperand("D8304", i), (EnumDataTypes)(-1), "-"));
                }
            }

            #endregion

            #region NetWork DNS server address 할당량 체크 (4) min 1, (8) max 16
            // A setting of 2 reserves the eight registers D8316 to D8323 for the DNS server.
            if (NetworkDhcpDns == 2)
            {
                for (uint i = 0; i < 8; i++)
                {
                    usedDevices.Add(new UsedDeviceAddress(xmlResourceManager.GetMLString("ETHERNET_PORT_1_0"), GlobalFunctions.IncrementOperand("D8316", i), (EnumDataTypes)(-1), "-"));
                }
            }
            #endregion

            #region NetWork Mail 설정 할당량 체크(DR checkbox)
            // With the network enabled bit set, D8303 is reserved.
            if ((NetworkOption & GlobalConstants.PLC_NETWORK_ENABLED) == GlobalConstants.PLC_NETWORK_ENABLED)
            {
                usedDevices.Add(new UsedDeviceAddress(xmlResourceManager.GetMLString("ETHERNET_PORT_1_0"), "D8303", (EnumDataTypes)(-1), "-"));
            }
            #endregion

            #region Mail 송신하기 5. DR#으로 Mail 설정 체크
            // A value of 1 reserves 108 consecutive registers starting at the configured mail
            // register.
            if (this.IsUseDRToConfigureEmailSettingCheckedCPU == 1)
            {
                for (uint i = 0; i < 108; i++)
                {
                    usedDevices.Add(new UsedDeviceAddress(xmlResourceManager.GetMLString("ETHERNET_PORT_1_0"), GlobalFunctions.IncrementOperand(this.UseDRToConfigureEmailSettingCPU, i), (EnumDataTypes)(-1), "-"));
                }
            }
            #endregion

            #region NetWork IP address 할당량 체크 (4) min 1, (12) max 32
            // The second Ethernet port uses the same scheme: D8631 to D8642 for IP, D8643 to D8650
            // for DNS, and D8630 for the enabled bit.
            if (this.Network2DhcpIp == 2)
            {
                for (uint i = 0; i < 12; i++)
                {
                    usedDevices.Add(new UsedDeviceAddress(xmlResourceManager.GetMLString("ETHERNET_PORT_2_0"), GlobalFunctions.IncrementOperand("D8631", i), (EnumDataTypes)(-1), "-"));
                }
            }
            #endregion

            #region NetWork DNS server address 할당량 체크 (4) min 1, (8) max 16
            if (this.Network2DhcpDns == 2)
            {
                for (uint i = 0; i < 8; i++)
                {
                    usedDevices.Add(new UsedDeviceAddress(xmlResourceManager.GetMLString("ETHERNET_PORT_2_0"), GlobalFunctions.IncrementOperand("D8643", i), (EnumDataTypes)(-1), "-"));
                }
            }
            #endregion

            #region NetWork Mail 설정 할당량 체크(DR checkbox)
            if ((this.Network2Option & GlobalConstants.PLC_NETWORK_ENABLED) == GlobalConstants.PLC_NETWORK_ENABLED)
            {
                usedDevices.Add(new UsedDeviceAddress(xmlResourceManager.GetMLString("ETHERNET_PORT_2_0"), "D8630", (EnumDataTypes)(-1), "-"));
            }
            #endregion

            #region Register Connection Setting : Communication Active , IP Address check (CPU 커뮤니케이션 채널)
            // The same Modbus table is walked again, this time for keys above
            // MaxCommunicationSettingsPort. These index ConnectionSetting from zero, so key
            // MaxCommunicationSettingsPort + 1 is connection 0; a key past the end of that array
            // throws.
            strNodeName = xmlResourceManager.GetMLString("NETWORK_CONNECTIONS_0");
            foreach (DictionaryEntry item in dicMasterInfo)
            {
                int nPortNum = Convert.ToInt32(item.Key);
                if (nPortNum >= MaxCommunicationSettingsPort + 1)
                {
                    // Connections in any mode other than Modbus client are skipped entirely.
                    if (this.ConnectionSetting[nPortNum - (MaxCommunicationSettingsPort + 1)].GetCommunicationMode() == ConnectionSettings.CommunicationMode.ModbusClient)
                    {
                        // The layout is the serial master layout shifted by one word. Words 1 and
                        // 2 form the start value, 3 and 4 the slave device list register, and 5
                        // and 6 the register start, and slave groups begin at word 8.
                        List<ushort> arConnectionInfo = (List<ushort>)item.Value;
                        string strMasterStartAddr = string.Empty;
                        uint uiSlaveIpAddrr;
                        string strSlvaveDeviceList = string.Empty;
                        uint uiMaterStartAddr = 0;
                        //기본 할당량
                        uint uiMasterDev = GlobalFunctions.MakeLong(arConnectionInfo[1], arConnectionInfo[2]);
                        if (uiMasterDev == 0xfffffffe) //DR 설정인 경우
                        {
                            uiMaterStartAddr = uiMasterDev = GlobalFunctions.MakeLong(arConnectionInfo[5], arConnectionInfo[6]); // Ethernet start address DR setting
                            strMasterStartAddr = "D" + uiMasterDev;
                        }
                        else if (uiMasterDev != 0xFFFFFFFF)
                        {
                            strMasterStartAddr = "M" + uiMasterDev;
                        }

                        if (strMasterStartAddr != string.Empty &&
                            strMasterStartAddr.StartsWith("D") == true)
                        {
                            usedDevices.Add(new UsedDeviceAddress(strNodeName, strMasterStartAddr, (EnumDataTypes)(-1), "-"));
                        }

                        //슬레이브 하위 장치 리스트 
                        uiSlaveIpAddrr = GlobalFunctions.MakeLong(arConnectionInfo[3], arConnectionInfo[4]);
                        if (uiSlaveIpAddrr != 0xFFFFFFFF)
                        {
                            strSlvaveDeviceList = "D" + uiSlaveIpAddrr;
                        }

                        // Eight header words are subtracted, and as in the serial loop at least
                        // six words must remain for another slave to be read.
                        int TotalCount = arConnectionInfo.Count - 8;
                        int Index = 0;
                        while (TotalCount > 5)
                        {
                            int ModuleSize = arConnectionInfo[Index * 6 + 8];
                            int SlaveSize = arConnectionInfo[Index * 6 + 9];
                            EnumDataTypes modutleDataTpye;
                            if (ModuleSize != 0)
                            {
                                // The flags word is decoded as in the serial loop: the low four
                                // bits give the data type and bit 0x80 marks a data register area.
                                modutleDataTpye = ModbusComSettingInfo.GetDataType((byte)(ModuleSize & 0x0F));

                                uiMasterDev = GlobalFunctions.MakeLong(arConnectionInfo[Index * 6 + 10], arConnectionInfo[Index * 6 + 11]);

                                #region SendRecieveArea3 Bit,Word선택에 따른 데이터 설정
                                //return value의 dev B,H/L D선택시 Word 선택됨. 
                                //SendRecieveArea3 설정에서 Word 설정되는 경우, 슬레이브 사이즈 변경없음.  
                                //SendRecieveArea3 설정에서 Bit 설정되는 경우, 슬레이브 사이즈 16 Bit(2Byte한개) 마다 증가.

                                string strSlaveStartAddr;
                                if ((ModuleSize & 0x80) == 0x80)
                                {
                                    strSlaveStartAddr = "D" + uiMasterDev;

                                    if (modutleDataTpye == EnumDataTypes.NULL)
                                    {
                                        usedDevices.Add(new UsedDeviceAddress(strNodeName, strSlaveStartAddr, (EnumDataTypes)(-1), "-"));
                                        strSlaveStartAddr = strSlaveStartAddr + ".00";
                                    }
                                }
                                else
                                {
                                    strSlaveStartAddr = "M" + uiMasterDev;

                                    if (modutleDataTpye == EnumDataTypes.BIT)
                                    {
                                        SlaveSize = SlaveSize * 16;
                                    }
                                }

                                for (uint i = 0; i < SlaveSize; i++)
                                {
                                    usedDevices.Add(new UsedDeviceAddress(strNodeName, GlobalFunctions.IncrementOperand(strSlaveStartAddr, i), (EnumDataTypes)(-1), "-"));
                                }
                                #endregion
                            }

                            // Per-slave start-address entries follow the serial rules: either the
                            // relay at start plus Index, or a bit of the register start.
                            if (strMasterStartAddr != string.Empty)
                            {
                                if (strMasterStartAddr.StartsWith("M"))
                                {
                                    usedDevices.Add(new UsedDeviceAddress(strNodeName, GlobalFunctions.IncrementOperand(strMasterStartAddr, (uint)Index), (EnumDataTypes)(-1), "-"));
                                }
                                else
                                {
                                    int deviceAddrNumber = (int)uiMaterStartAddr;
                                    int deviceAddrType = 0;
                                    GlobalFunctions.IncrementBitAddress(EnumOperandTypes.DATA_REGISTER, ref deviceAddrNumber, ref deviceAddrType, Index);
                                    usedDevices.Add(new UsedDeviceAddress(strNodeName, "D" + deviceAddrNumber + "." + deviceAddrType, (EnumDataTypes)(-1), "-"));
                                }
                            }
                            if (strSlvaveDeviceList != string.Empty)
                            {
                                // For connections, CommonDrEnabled takes the place of the serial
                                // single DR request bit: when set, every slave shares one list
                                // register.
                                if (this.ConnectionSetting[nPortNum - (MaxCommunicationSettingsPort + 1)].CommonDrEnabled == true)
                                {
                                    usedDevices.Add(new UsedDeviceAddress(strNodeName, strSlvaveDeviceList, (EnumDataTypes)(-1), "-"));
                                }
                                else
                                {
                                    usedDevices.Add(new UsedDeviceAddress(strNodeName, GlobalFunctions.IncrementOperand(strSlvaveDeviceList, (uint)Index), (EnumDataTypes)(-1), "-"));
                                }
                            }

                            TotalCount -= 6; //슬레이브 갯수만큼 반복
                            Index++;
                        }

                    }
                }
            }
            #endregion

            #region HMI MODULE - NetWork IP address 할당량 체크 (4) min 1, (12) max 32
            // The HMI module repeats the Ethernet scheme at D8437 to D8448 for IP and D8449 to
            // D8456 for DNS, each when its setting is 2.
            if (this.NetworkDhcpIpForHMIModule == 2)
            {
                for (uint i = 0; i < 12; i++)
                {
                    usedDevices.Add(new UsedDeviceAddress(xmlResourceManager.GetMLString("HMI_MODULE_CONFIGURATION"), GlobalFunctions.IncrementOperand("D8437", i), (EnumDataTypes)(-1), "-"));
                }
            }
            #endregion

            #region HMI MODULE - NetWork DNS server address 할당량 체크 (4) min 1, (8) max 16
            if (this.NetworkDhcpDnsForHMIModule == 2)
            {
                for (uint i = 0; i < 8; i++)
                {
                    usedDevices.Add(new UsedDeviceAddress(xmlResourceManager.GetMLString("HMI_MODULE_CONFIGURATION"), GlobalFunctions.IncrementOperand("D8449", i), (EnumDataTypes)(-1), "-"));
                }
            }
            #endregion

            #region HMI MODULE - Mail 송신하기 5. DR#으로 Mail 설정 체크
            // A value of 1 reserves 108 registers from the HMI module's mail register.
            if (this.IsUseDRToConfigureEmailSettingChecked == 1)
            {
                for (uint i = 0; i < 108; i++)
                {
                    usedDevices.Add(new UsedDeviceAddress(xmlResourceManager.GetMLString("HMI_MODULE_CONFIGURATION"), GlobalFunctions.IncrementOperand(this.UseDRToConfigureEmailSetting, i), (EnumDataTypes)(-1), "-"));
                }
            }
            #endregion

            #region 확장 모듈 중복 체크 부분
            // Expansion module entries, then cartridge entries, are appended last, after all CPU
            // settings.
            usedDevices.AddRange(GetUsedDeviceAddressModule());
            #endregion

            #region Cartridge 중복 체크 부분
            usedDevices.AddRange(GetUsedDeviceAddressCartridge());
            #endregion

            return usedDevices;
        }

        /// <summary>
        /// Reads four bytes at start in the platform byte order and formats the value with at least
        /// four digits, so 5 becomes D0005 and 12345 becomes D12345.
        /// </summary>
        protected override string GetDataRegister(byte[] data, int start)
        {
            return "D" + BitConverter.ToUInt32(data, start).ToString("0000");
        }

        #region IFASforExpansionModule 멤버

        /// <summary>
        /// The port count is the same bound that the per-port getters below use for their one-based
        /// range checks.
        /// </summary>
        public override int GetPlcComPortCount()
        {
            return MaxCommunicationSettingsPort;
        }

        public override bool GetCommunicationSetting(int portNo, ref byte[] setting)
        {
            // With no function area data loaded, false is returned and setting is left unchanged.
            if (this.arrFunctionAreaSettings == null)
            {
                return false;
            }

            // Unlike the one-based getters below, portNo indexes the arrays from zero here, and an
            // out-of-range value throws. The result is the bytes of the parameters value, three
            // zero bytes, the slave byte, then the bytes of the options value.
            List<byte> ary = new List<byte>();
            ary.AddRange(BitConverter.GetBytes(this.communicationParametersPort[portNo]));
            ary.Add(0);
            ary.Add(0);
            ary.Add(0);
            ary.Add(this._communicationSlavePort[portNo]);
            ary.AddRange(BitConverter.GetBytes(this._communicationOptionsPort[portNo]));
            setting = ary.ToArray();
            return true;
        }

        public override string GetPortStatusDR(int portNo)
        {
            // Port numbers are one-based. Outside 1 to MaxCommunicationSettingsPort an empty
            // string is returned, which the data link slave branch treats as having no status
            // register.
            if (portNo < 1 || portNo > MaxCommunicationSettingsPort)
            {
                return string.Empty;
            }
            // The whole option word of the port becomes the register number, prefixed with the
            // localized data register letter before formatting.
            uint drNo = this._communicationOptionsPort[portNo - 1];
            return (GlobalFunctions.ConvertStringIntoAllocationNumberFormat(xmlResourceManager.GetMLString("IDS_DATA_REGISTER_CHAR_D") + drNo.ToString()));
        }

        public override string GetPortTransmissionWaitTime(int portNumber)
        {
            if (portNumber < 1 || portNumber > MaxCommunicationSettingsPort)
            {
                return string.Empty;
            }
            // Only the low 13 bits hold the wait time, giving 0 to 8191; an option word of 0x8064
            // yields "100".
            ushort waitTime = (ushort)(this._communicationOptionsPort[portNumber - 1] & 0x1FFF); // 보내기 대기시간(0~8191), 13bit사용
            return waitTime.ToString();
        }

        public override bool GetPortSingleDrRequest(int portNumber)
        {
            if (portNumber < 1 || portNumber > MaxCommunicationSettingsPort)
            {
                return false;
            }
            bool chk = false;
            // Bit 15 of the option word is the single DR request flag, so 0x8064 gives true and
            // 0x0064 gives false.
            if ((_communicationOptionsPort[portNumber - 1] & 0x8000) == 0x8000)
            {
                chk = true;
            }
            return chk;
        }
        #endregion
    }
}
