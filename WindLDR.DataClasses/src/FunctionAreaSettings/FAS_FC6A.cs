/*
 * Builds the list of device operands that the FC6A function area settings occupy, so that other
 * code can see which addresses the configuration claims. The single method walks the settings in a
 * fixed order: run/stop inputs, high-speed counters, each communication slot, J1939 CAN, Modbus
 * TCP client requests, network settings, network connections, HMI module settings, and finally the
 * module and cartridge lists. Each entry pairs a localized section label with an operand string, a
 * data type and the data-access kind. Many operands are derived from a configured base address
 * plus an offset, by counts read from the stored settings. The flag that carries RS485 state from
 * one communication slot to the next is the only state shared between loop passes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using WindLDR.DataClasses.Utils;
using WindLDR.Globals.Communications;
using WindLDR.Globals.DDTMemory;
using WindLDR.Globals.Enums;
using WindLDR.Globals.Functions;
using WindLDR.Globals.Memory;
using WindLDR.Globals.PLCs;
using WindLDR.Globals.Structures;
using CommonExceptions;
using CommonInterfaces;
using ControlExpert.DataExchange;

namespace WindLDR.DataClasses.PLCs.FunctionAreaSettings
{
    /// <summary>
    /// FAS for FC6A series
    /// </summary>
    public partial class FAS_FC6A : FAS, IFASforExpansionModule
    {
        /// <summary>
        /// FASで使用しているアドレスの取得を行います。
        /// </summary>
        /// <returns>使用中のアドレス</returns>
        public override List<UsedDeviceAddress> GetUsedDeviceAddress(IProgramEditor program)
        {
            // Entries are appended in discovery order and nothing removes duplicates, so the same
            // operand can appear more than once when several settings point at it.
            List<UsedDeviceAddress> returnAddressList = new List<UsedDeviceAddress>();
            // The section label is reassigned before each group of entries, and the Modbus TCP and
            // network connection blocks rely on the value set just before their loops.
            string comm = string.Empty;
            // Set by one communication slot and read by the next one; see the end of the slot loop
            // for when it turns on and off.
            bool isBeforeRs485Settings = false;

            // A value of 255 adds no entry, so only a configured stop input is reported, as an
            // input byte operand.
            if (StopInput != 255)
            {
                returnAddressList.Add(new UsedDeviceAddress(xmlResourceManager.GetMLString("RUN_STOP_CONTROL_0"), "I" + StopInput, EnumDataTypes.BYTE_ADDRESS, GlobalConstants.DataAccess));
            }

            // Uses the same 255 rule and the same section label as the stop input.
            if (ResetInput != 255)
            {
                returnAddressList.Add(new UsedDeviceAddress(xmlResourceManager.GetMLString("RUN_STOP_CONTROL_0"), "I" + ResetInput, EnumDataTypes.BYTE_ADDRESS, GlobalConstants.DataAccess));
            }

            // Scans six high-speed counter groups; the getters take group numbers starting at 1,
            // so the loop index is shifted by one.
            for (int hscidx = 0; hscidx < 6; hscidx++)
            {
                if (GetSpecialInputGroup(hscidx + 1) == SpecialInput.SinglePhaseHighSpeedCounter || GetSpecialInputGroup(hscidx + 1) == SpecialInput.TwoPhaseHighSpeedCounter)
                {
                    // Only a counter with a nonzero comparison action reserves registers; a
                    // counter with no comparison contributes nothing, even its base register.
                    if (GetHSCCompartionAction(hscidx + 1) != 0x00)
                    {
                        // int.Parse throws if the stored comparison count text is not a number.
                        // Example: count 2 with base "D0100" gives offsets 0–3 for the fixed block
                        // and then offsets 4,5 and 6,7 for the two comparisons, eight operands in
                        // all.
                        int hscCompNo = int.Parse(GetHSCNumOfComparisonAsString(_listHscParameters[hscidx]));
                        string hscDevAdd = "D" + GetHSCDeviceAddressAsString(_listHscParameters[hscidx]);

                        returnAddressList.Add(new UsedDeviceAddress(xmlResourceManager.GetMLString("HIGH_SPEED_COUNTER_SETTINGS_0"), hscDevAdd, EnumDataTypes.DOUBLE_WORD, GlobalConstants.DataAccess));
                        returnAddressList.Add(new UsedDeviceAddress(xmlResourceManager.GetMLString("HIGH_SPEED_COUNTER_SETTINGS_0"), GlobalFunctions.IncrementOperand(hscDevAdd, 1), EnumDataTypes.DOUBLE_WORD, GlobalConstants.DataAccess));
                        returnAddressList.Add(new UsedDeviceAddress(xmlResourceManager.GetMLString("HIGH_SPEED_COUNTER_SETTINGS_0"), GlobalFunctions.IncrementOperand(hscDevAdd, 2), EnumDataTypes.DOUBLE_WORD, GlobalConstants.DataAccess));
                        returnAddressList.Add(new UsedDeviceAddress(xmlResourceManager.GetMLString("HIGH_SPEED_COUNTER_SETTINGS_0"), GlobalFunctions.IncrementOperand(hscDevAdd, 3), EnumDataTypes.DOUBLE_WORD, GlobalConstants.DataAccess));

                        // Each comparison takes two consecutive operands starting at offset 4,
                        // after the four fixed ones.
                        for (uint hscCompDeviceCount = 0; hscCompDeviceCount < hscCompNo; hscCompDeviceCount++)
                        {
                            returnAddressList.Add(new UsedDeviceAddress(xmlResourceManager.GetMLString("HIGH_SPEED_COUNTER_SETTINGS_0"), GlobalFunctions.IncrementOperand(hscDevAdd, 4 + (hscCompDeviceCount * 2)), EnumDataTypes.DOUBLE_WORD, GlobalConstants.DataAccess));
                            returnAddressList.Add(new UsedDeviceAddress(xmlResourceManager.GetMLString("HIGH_SPEED_COUNTER_SETTINGS_0"), GlobalFunctions.IncrementOperand(hscDevAdd, 4 + (hscCompDeviceCount * 2) + 1), EnumDataTypes.DOUBLE_WORD, GlobalConstants.DataAccess));
                        }
                    }
                }
            }

            int noOfModule;
            int noOfCatridge;
            // The module count decides how many communication slots are scanned below; slot
            // numbers passed to the getters start at 1.
            CommunicationModuleGetCommonData(out noOfModule, out noOfCatridge);

            for (int moduleIndex = 0; moduleIndex < noOfModule; moduleIndex++)
            {
                // The option byte is read once per slot and tested later for the Modbus enable bit
                // and for the 0x60 bits that drive the RS485 carry-over flag.
                byte commConfiguration = GetCommParametersOption(moduleIndex + 1);
                byte commPort = GetCommModePort(moduleIndex + 1);

                // Port modes not listed in the cases add no communication entries, but the
                // carry-over flag is still updated after the switch.
                switch (commPort)
                {
                    case GlobalConstants.PLC_PORT_MODE_BUILT_IN_RS485:
                    case GlobalConstants.PLC_PORT_MODE_RS485:
                    case GlobalConstants.PLC_PORT_MODE_BUILT_IN_PORT1:
                        // Check if RS485 port is being used
                        if ((GetCommFormat(moduleIndex + 1) & GlobalConstants.PLC_RS485_FORMAT_ENABLED) == GlobalConstants.PLC_RS485_FORMAT_ENABLED)
                        {
                            if (GetCommModePort(moduleIndex + 1) == GlobalConstants.PLC_PORT_MODE_BUILT_IN_RS485)
                            {
                                comm = xmlResourceManager.GetMLString("IDS_DATALINK_SLAVE_SETTINGS");
                            }
                            else if (GetCommModePort(moduleIndex + 1) == GlobalConstants.PLC_PORT_MODE_BUILT_IN_PORT1)
                            {
                                comm = xmlResourceManager.GetMLString("IDS_MAINTENANCE_PROTOCOL");
                            }
                            else
                            {
                                comm = xmlResourceManager.GetMLString("IDS_MODBUS_RTU_SLAVE");
                            }

                            // When the previous slot set the carry-over flag, this slot does not
                            // add its RS485 address.
                            if (!isBeforeRs485Settings)
                            {
                                // The slot number picks the address: slot 1 gives D8100, 2 gives
                                // D8102, 3 gives D8103, and slots 4 to 9 count up from D8040, so
                                // slot 6 gives D8040 offset by 2. Slots above 9 add nothing here.
                                int noOfRs485 = moduleIndex + 1;

                                if (noOfRs485 == 1)
                                {
                                    returnAddressList.Add(new UsedDeviceAddress(comm, "D8100", EnumDataTypes.BYTE_ADDRESS, GlobalConstants.DataAccess));
                                }
                                else if (noOfRs485 == 2)
                                {
                                    returnAddressList.Add(new UsedDeviceAddress(comm, "D8102", EnumDataTypes.BYTE_ADDRESS, GlobalConstants.DataAccess));
                                }
                                else if (noOfRs485 == 3)
                                {
                                    returnAddressList.Add(new UsedDeviceAddress(comm, "D8103", EnumDataTypes.BYTE_ADDRESS, GlobalConstants.DataAccess));
                                }
                                else if (noOfRs485 >= 4 && noOfRs485 <= 9)
                                {
                                    returnAddressList.Add(new UsedDeviceAddress(comm, GlobalFunctions.IncrementOperand("D8040", (uint)(noOfRs485 - 4)), EnumDataTypes.BYTE_ADDRESS, GlobalConstants.DataAccess));
                                }
                            }
                        }

                        // The built-in RS485 mode adds its port status register (when one is set)
                        // and six transmit and six receive operands.
                        if (GetCommModePort(moduleIndex + 1) == GlobalConstants.PLC_PORT_MODE_BUILT_IN_RS485)
                        {
                            // Check if Port Status Designation is being used.
                            if (GetPortStatusDR(moduleIndex + 1) != string.Empty)
                            {
                                returnAddressList.Add(new UsedDeviceAddress(xmlResourceManager.GetMLString("IDS_DATALINK_SLAVE_SETTINGS"), GetPortStatusDR(moduleIndex + 1), EnumDataTypes.DOUBLE_WORD, GlobalConstants.DataAccess));
                            }
                            // Check if Communication Data Settings are being used.
                            for (int i = 0; i < 6; i++)
                            {
                                // The transmit and receive bases always come from the first slave
                                // station entry, whichever slot is being scanned.
                                returnAddressList.Add(new UsedDeviceAddress(xmlResourceManager.GetMLString("IDS_DATALINK_SLAVE_SETTINGS"), GlobalFunctions.IncrementOperand(SlaveStationDevice[0].TransmitData, (uint)i), EnumDataTypes.DOUBLE_WORD, GlobalConstants.DataAccess));
                            }
                            for (int i = 0; i < 6; i++)
                            {
                                returnAddressList.Add(new UsedDeviceAddress(xmlResourceManager.GetMLString("IDS_DATALINK_SLAVE_SETTINGS"), GlobalFunctions.IncrementOperand(SlaveStationDevice[0].ReceiveData, (uint)i), EnumDataTypes.DOUBLE_WORD, GlobalConstants.DataAccess));
                            }
                        }

                        // The Modbus RTU slave block is added only when the option byte has the
                        // enable bit set and the previous slot did not set the carry-over flag.
                        if (GetCommModePort(moduleIndex + 1) == GlobalConstants.PLC_PORT_MODE_RS485)
                        {
                            comm = xmlResourceManager.GetMLString("IDS_MODBUS_RTU_SLAVE");

                            if ((GlobalConstants.MB_ENABLE == (commConfiguration & GlobalConstants.MB_ENABLE)) && !isBeforeRs485Settings)
                            {
                                // Slave Station Communication
                                uint addressParameter = GetEnableSettingDeviseNumber(moduleIndex + 1);
                                // The device number is zero-padded to four digits, so 25 becomes
                                // "D0025"; the block then covers that register and the seven after
                                // it.
                                string uiValueAddress = "D" + addressParameter.ToString("0000");
                                returnAddressList.Add(new UsedDeviceAddress(comm, uiValueAddress, EnumDataTypes.BYTE_ADDRESS, GlobalConstants.DataAccess));
                                returnAddressList.Add(new UsedDeviceAddress(comm, GlobalFunctions.IncrementOperand(uiValueAddress, 1), EnumDataTypes.BYTE_ADDRESS, GlobalConstants.DataAccess));

                                // Slave Unit No.
                                returnAddressList.Add(new UsedDeviceAddress(comm, GlobalFunctions.IncrementOperand(uiValueAddress, 2), EnumDataTypes.BYTE_ADDRESS, GlobalConstants.DataAccess));
                                returnAddressList.Add(new UsedDeviceAddress(comm, GlobalFunctions.IncrementOperand(uiValueAddress, 3), EnumDataTypes.BYTE_ADDRESS, GlobalConstants.DataAccess));
                                returnAddressList.Add(new UsedDeviceAddress(comm, GlobalFunctions.IncrementOperand(uiValueAddress, 4), EnumDataTypes.BYTE_ADDRESS, GlobalConstants.DataAccess));
                                returnAddressList.Add(new UsedDeviceAddress(comm, GlobalFunctions.IncrementOperand(uiValueAddress, 5), EnumDataTypes.BYTE_ADDRESS, GlobalConstants.DataAccess));
                                returnAddressList.Add(new UsedDeviceAddress(comm, GlobalFunctions.IncrementOperand(uiValueAddress, 6), EnumDataTypes.BYTE_ADDRESS, GlobalConstants.DataAccess));
                                returnAddressList.Add(new UsedDeviceAddress(comm, GlobalFunctions.IncrementOperand(uiValueAddress, 7), EnumDataTypes.BYTE_ADDRESS, GlobalConstants.DataAccess));
                            }
                        }
                        break;
                    // For RS232C and built-in port 2 the label differs, but the eight-register
                    // block is built the same way as the RS485 slave block.
                    case GlobalConstants.PLC_PORT_MODE_RS232C:
                    case GlobalConstants.PLC_PORT_MODE_BUILT_IN_PORT2:
                        // Communication Format
                        if (GetCommModePort(moduleIndex + 1) == GlobalConstants.PLC_PORT_MODE_RS232C)
                        {
                            comm = xmlResourceManager.GetMLString("IDS_USER_PROTOCOL");
                        }
                        else
                        {
                            comm = xmlResourceManager.GetMLString("IDS_MODBUS_RTU_MASTER");
                        }

                        // Unlike the RS485 case, this block ignores the carry-over flag and
                        // depends only on the enable bit.
                        if (GlobalConstants.MB_ENABLE == (commConfiguration & GlobalConstants.MB_ENABLE))
                        {
                            // Slave Station Communication
                            uint enableSettingDeviseNumber = GetEnableSettingDeviseNumber(moduleIndex + 1);
                            string uiValueAddress = "D" + enableSettingDeviseNumber.ToString("0000");
                            returnAddressList.Add(new UsedDeviceAddress(comm, uiValueAddress, EnumDataTypes.BYTE_ADDRESS, GlobalConstants.DataAccess));
                            returnAddressList.Add(new UsedDeviceAddress(comm, GlobalFunctions.IncrementOperand(uiValueAddress, 1), EnumDataTypes.BYTE_ADDRESS, GlobalConstants.DataAccess));

                            // Slave Unit No.
                            returnAddressList.Add(new UsedDeviceAddress(comm, GlobalFunctions.IncrementOperand(uiValueAddress, 2), EnumDataTypes.BYTE_ADDRESS, GlobalConstants.DataAccess));
                            returnAddressList.Add(new UsedDeviceAddress(comm, GlobalFunctions.IncrementOperand(uiValueAddress, 3), EnumDataTypes.BYTE_ADDRESS, GlobalConstants.DataAccess));
                            returnAddressList.Add(new UsedDeviceAddress(comm, GlobalFunctions.IncrementOperand(uiValueAddress, 4), EnumDataTypes.BYTE_ADDRESS, GlobalConstants.DataAccess));
                            returnAddressList.Add(new UsedDeviceAddress(comm, GlobalFunctions.IncrementOperand(uiValueAddress, 5), EnumDataTypes.BYTE_ADDRESS, GlobalConstants.DataAccess));
                            returnAddressList.Add(new UsedDeviceAddress(comm, GlobalFunctions.IncrementOperand(uiValueAddress, 6), EnumDataTypes.BYTE_ADDRESS, GlobalConstants.DataAccess));
                            returnAddressList.Add(new UsedDeviceAddress(comm, GlobalFunctions.IncrementOperand(uiValueAddress, 7), EnumDataTypes.BYTE_ADDRESS, GlobalConstants.DataAccess));
                        }
                        break;
                    // Data link master mode registers status, transmit, receive and
                    // completion-relay operands for each slave station up to the last configured
                    // one.
                    case GlobalConstants.PLC_PORT_MODE_DATA_LINK_MASTER:
                        int dataTransmitCount = 0;
                        // The count is the position of the last nonzero entry plus one, so zero
                        // entries before it still get a status operand. Example: {0x12, 0, 0x31,
                        // 0} gives a count of 3.
                        for (int i = 0; i < DatalinkCommunicationSettings.Length; i++)
                        {
                            if (DatalinkCommunicationSettings[i] != 0)
                            {
                                dataTransmitCount = i + 1;
                            }
                        }

                        for (int i = 0; i < dataTransmitCount; i++)
                        {
                            // Each station gets the port status register offset by its index.
                            returnAddressList.Add(new UsedDeviceAddress(xmlResourceManager.GetMLString("IDS_DATA_LINK_MASTER_SETTINGS"), GlobalFunctions.IncrementOperand(GetPortStatusDR(moduleIndex + 1), (uint)i), EnumDataTypes.DOUBLE_WORD, GlobalConstants.DataAccess));

                            // The low bits hold the send count and the bits above 4 hold the
                            // receive count, both masked by maxModuleNumOfOneNode. The shift binds
                            // tighter than the AND, so 0x31 yields 0x31 & mask for sending and
                            // 0x03 & mask for receiving.
                            int sendDataCount = DatalinkCommunicationSettings[i] & maxModuleNumOfOneNode;
                            for (int j = 0; j < sendDataCount; j++)
                            {
                                returnAddressList.Add(new UsedDeviceAddress(xmlResourceManager.GetMLString("IDS_DATA_LINK_MASTER_SETTINGS"), GlobalFunctions.IncrementOperand(SlaveStationDevice[i].TransmitData, (uint)j), EnumDataTypes.DOUBLE_WORD, GlobalConstants.DataAccess));
                            }

                            int receiveDataCount = DatalinkCommunicationSettings[i] >> 4 & maxModuleNumOfOneNode;
                            for (int j = 0; j < receiveDataCount; j++)
                            {
                                returnAddressList.Add(new UsedDeviceAddress(xmlResourceManager.GetMLString("IDS_DATA_LINK_MASTER_SETTINGS"), GlobalFunctions.IncrementOperand(SlaveStationDevice[i].ReceiveData, (uint)j), EnumDataTypes.DOUBLE_WORD, GlobalConstants.DataAccess));
                            }

                            // A station with neither send nor receive data gets no completion
                            // relay.
                            if (sendDataCount != 0x00 || receiveDataCount != 0x00)
                            {
                                returnAddressList.Add(new UsedDeviceAddress(xmlResourceManager.GetMLString("IDS_DATA_LINK_MASTER_SETTINGS"), SlaveStationDevice[i].CommunicationCompletionRelay, EnumDataTypes.BIT_ADDRESS, GlobalConstants.DataAccess));
                            }
                        }
                        // M8117 is added once for each slot in data link master mode, even when no
                        // station is configured.
                        returnAddressList.Add(new UsedDeviceAddress(xmlResourceManager.GetMLString("IDS_DATA_LINK_MASTER_SETTINGS"), "M8117", EnumDataTypes.BIT_ADDRESS, GlobalConstants.DataAccess));
                        break;
                }

                // The flag turns on after an RS485 slot whose option byte has both bits of 0x60
                // set. It stays on for exactly one following slot and is then cleared, whatever
                // that slot is, so it never spans two slots.
                if (!isBeforeRs485Settings)
                {
                    if (commPort == GlobalConstants.PLC_PORT_MODE_RS485 && (commConfiguration & 0x60) == 0x60)
                    {
                        isBeforeRs485Settings = true;
                    }
                }
                else
                {
                    isBeforeRs485Settings = false;
                }
            }

            // J1939
            if (GlobalFunctions.IsFC6ABrickCAN(program.GetPlc().GetPLCType()) && CanPort != null)
            {
                // Only an FC6A brick PLC with CAN and a non-null CAN port reaches this block. The
                // index is passed by reference to the operand decoder, so it is reset to 0 before
                // each call; that way each decode starts at the beginning of its own byte array.
                int index = 0;
                if (CanPort.TypeOfBaudRate == CanPortJ1939.DATA_REGISTER)
                {
                    index = 0;
                    // The baud rate register is added only when the baud rate comes from a data
                    // register. It is decoded from the bytes of its stored value and recorded as a
                    // bit-type entry.
                    string baudRateRegister = ((PLCFC6ABrick)program.GetPlc()).GetMnemonicOperand(BitConverter.GetBytes(CanPort.BaudRateRegister), 0, ref index, 0);
                    returnAddressList.Add(new UsedDeviceAddress(xmlResourceManager.GetMLString("J1939_COMMUNICATION_SETTINGS_0", "J1939 Communication Settings"), baudRateRegister, EnumDataTypes.BIT_ADDRESS, GlobalConstants.DataAccess));
                }

                index = 0;
                string caDr = ((PLCFC6ABrick)program.GetPlc()).GetMnemonicOperand(BitConverter.GetBytes(CanPort.CAAddress), 0, ref index, 0);
                // The CA address area is five words plus five per listed CA. For example, two CAs
                // reserve 15 consecutive words from the decoded base.
                for (int i = 0; i < 5 + (CanPort.CAList.Count * 5); i++)
                {
                    returnAddressList.Add(new UsedDeviceAddress(xmlResourceManager.GetMLString("J1939_COMMUNICATION_SETTINGS_0"), GlobalFunctions.IncrementOperand(caDr, (uint)i), EnumDataTypes.WORD_ADDRESS, GlobalConstants.DataAccess));
                }

                for (int i = 0; i < CanPort.CAList.Count; i++)
                {
                    index = 0;
                    // The control, trigger and flag bases are decoded once per CA. Each send
                    // message then takes its own offsets from these bases.
                    string CASendControlMnemonic = ((PLCFC6ABrick)program.GetPlc()).GetMnemonicOperand(BitConverter.GetBytes(CanPort.CAList[i].SendControlRegister), 0, ref index, 0);
                    index = 0;
                    string CASendTriggerMnemonic = ((PLCFC6ABrick)program.GetPlc()).GetMnemonicOperand(BitConverter.GetBytes(CanPort.CAList[i].SendTrigger), 0, ref index, 0);
                    index = 0;
                    string CASendCompletionFlagMnemonic = ((PLCFC6ABrick)program.GetPlc()).GetMnemonicOperand(BitConverter.GetBytes(CanPort.CAList[i].SendFlag), 0, ref index, 0);

                    for (int j = 0; j < CanPort.CAList[i].SendMsgList.Count; j++)
                    {
                        index = 0;
                        string DataStorage = ((PLCFC6ABrick)program.GetPlc()).GetMnemonicOperand(BitConverter.GetBytes(CanPort.CAList[i].SendMsgList[j].DataStorage), 0, ref index, 0);
                        // The byte length is rounded up to whole words. For example, MaxLength 7
                        // gives 7/2 + 1 = 4 words; 8 gives exactly 4.
                        int length = CanPort.CAList[i].SendMsgList[j].MaxLength / 2 + (CanPort.CAList[i].SendMsgList[j].MaxLength % 2 != 0 ? 1 : 0);

                        for (int dataCount = 0; dataCount < length; dataCount++)
                        {
                            returnAddressList.Add(new UsedDeviceAddress(xmlResourceManager.GetMLString("J1939_COMMUNICATION_SETTINGS_0"), GlobalFunctions.IncrementOperand(DataStorage, (uint)dataCount), EnumDataTypes.WORD_ADDRESS, GlobalConstants.DataAccess));
                        }

                        for(int count = 0; count < 5; count++)
                        {
                            // Each message takes five control words at offset j*5, so message 2
                            // uses offsets 10 to 14 of the control base.
                            returnAddressList.Add(new UsedDeviceAddress(xmlResourceManager.GetMLString("J1939_COMMUNICATION_SETTINGS_0"), GlobalFunctions.IncrementOperand(CASendControlMnemonic, (uint)(j * 5 + count)), EnumDataTypes.WORD_ADDRESS, GlobalConstants.DataAccess));
                        }
                        // The trigger and the completion flag take one bit each, at offset j from
                        // their bases.
                        returnAddressList.Add(new UsedDeviceAddress(xmlResourceManager.GetMLString("J1939_COMMUNICATION_SETTINGS_0"), GlobalFunctions.IncrementOperand(CASendTriggerMnemonic, (uint)j), EnumDataTypes.BIT_ADDRESS, GlobalConstants.DataAccess));
                        returnAddressList.Add(new UsedDeviceAddress(xmlResourceManager.GetMLString("J1939_COMMUNICATION_SETTINGS_0"), GlobalFunctions.IncrementOperand(CASendCompletionFlagMnemonic, (uint)j), EnumDataTypes.BIT_ADDRESS, GlobalConstants.DataAccess));
                    }

                    index = 0;
                    // Receive messages follow the same layout as send messages: data words, five
                    // control words each, then one request-trigger bit and one alarm-flag bit.
                    string CARecvControlMnemonic = ((PLCFC6ABrick)program.GetPlc()).GetMnemonicOperand(BitConverter.GetBytes(CanPort.CAList[i].RecvControlRegister), 0, ref index, 0);
                    index = 0;
                    string CARecvRequestTriggerMnemonic = ((PLCFC6ABrick)program.GetPlc()).GetMnemonicOperand(BitConverter.GetBytes(CanPort.CAList[i].RecvReqTrigger), 0, ref index, 0);
                    index = 0;
                    string CARecvAlarmFlagMnemonic = ((PLCFC6ABrick)program.GetPlc()).GetMnemonicOperand(BitConverter.GetBytes(CanPort.CAList[i].RecvAlartFlag), 0, ref index, 0);

                    for (int j = 0; j < CanPort.CAList[i].RecvMsgList.Count; j++)
                    {
                        index = 0;
                        string DataStorage = ((PLCFC6ABrick)program.GetPlc()).GetMnemonicOperand(BitConverter.GetBytes(CanPort.CAList[i].RecvMsgList[j].DataStorage), 0, ref index, 0);
                        int length = CanPort.CAList[i].RecvMsgList[j].MaxLength / 2 + (CanPort.CAList[i].RecvMsgList[j].MaxLength % 2 != 0 ? 1 : 0);

                        for (int dataCount = 0; dataCount < length; dataCount++)
                        {
                            returnAddressList.Add(new UsedDeviceAddress(xmlResourceManager.GetMLString("J1939_COMMUNICATION_SETTINGS_0"), GlobalFunctions.IncrementOperand(DataStorage, (uint)dataCount), EnumDataTypes.WORD_ADDRESS, GlobalConstants.DataAccess));
                        }

                        for (int count = 0; count < 5; count++)
                        {
                            returnAddressList.Add(new UsedDeviceAddress(xmlResourceManager.GetMLString("J1939_COMMUNICATION_SETTINGS_0"), GlobalFunctions.IncrementOperand(CARecvControlMnemonic, (uint)(j * 5 + count)), EnumDataTypes.WORD_ADDRESS, GlobalConstants.DataAccess));
                        }
                        returnAddressList.Add(new UsedDeviceAddress(xmlResourceManager.GetMLString("J1939_COMMUNICATION_SETTINGS_0"), GlobalFunctions.IncrementOperand(CARecvRequestTriggerMnemonic, (uint)j), EnumDataTypes.BIT_ADDRESS, GlobalConstants.DataAccess));
                        returnAddressList.Add(new UsedDeviceAddress(xmlResourceManager.GetMLString("J1939_COMMUNICATION_SETTINGS_0"), GlobalFunctions.IncrementOperand(CARecvAlarmFlagMnemonic, (uint)j), EnumDataTypes.BIT_ADDRESS, GlobalConstants.DataAccess));
                    }
                }

                index = 0;
                // The undesignated CA uses the same send layout as the listed CAs, with message
                // index i in place of j.
                string undesignatedCASendControlMnemonic = ((PLCFC6ABrick)program.GetPlc()).GetMnemonicOperand(BitConverter.GetBytes(CanPort.UndesignatedCA.SendControlRegister), 0, ref index, 0);
                index = 0;
                string undesignatedCASendTriggerMnemonic = ((PLCFC6ABrick)program.GetPlc()).GetMnemonicOperand(BitConverter.GetBytes(CanPort.UndesignatedCA.SendTrigger), 0, ref index, 0);
                index = 0;
                string undesignatedCASendCompletionFlagMnemonic = ((PLCFC6ABrick)program.GetPlc()).GetMnemonicOperand(BitConverter.GetBytes(CanPort.UndesignatedCA.SendFlag), 0, ref index, 0);
                for (int i = 0; i < CanPort.UndesignatedCA.SendMsgList.Count; i++)
                {
                    index = 0;
                    string DataStorage = ((PLCFC6ABrick)program.GetPlc()).GetMnemonicOperand(BitConverter.GetBytes(CanPort.UndesignatedCA.SendMsgList[i].DataStorage), 0, ref index, 0);
                    int length = CanPort.UndesignatedCA.SendMsgList[i].MaxLength / 2 + (CanPort.UndesignatedCA.SendMsgList[i].MaxLength % 2 != 0 ? 1 : 0);

                    for (int dataCount = 0; dataCount < length; dataCount++)
                    {
                        returnAddressList.Add(new UsedDeviceAddress(xmlResourceManager.GetMLString("J1939_COMMUNICATION_SETTINGS_0"), GlobalFunctions.IncrementOperand(DataStorage, (uint)dataCount), EnumDataTypes.WORD_ADDRESS, GlobalConstants.DataAccess));
                    }

                    for (int count = 0; count < 5; count++)
                    {
                        returnAddressList.Add(new UsedDeviceAddress(xmlResourceManager.GetMLString("J1939_COMMUNICATION_SETTINGS_0"), GlobalFunctions.IncrementOperand(undesignatedCASendControlMnemonic, (uint)(i * 5 + count)), EnumDataTypes.WORD_ADDRESS, GlobalConstants.DataAccess));
                    }
                    returnAddressList.Add(new UsedDeviceAddress(xmlResourceManager.GetMLString("J1939_COMMUNICATION_SETTINGS_0"), GlobalFunctions.IncrementOperand(undesignatedCASendTriggerMnemonic, (uint)i), EnumDataTypes.BIT_ADDRESS, GlobalConstants.DataAccess));
                    returnAddressList.Add(new UsedDeviceAddress(xmlResourceManager.GetMLString("J1939_COMMUNICATION_SETTINGS_0"), GlobalFunctions.IncrementOperand(undesignatedCASendCompletionFlagMnemonic, (uint)i), EnumDataTypes.BIT_ADDRESS, GlobalConstants.DataAccess));
                }

                index = 0;
                // The undesignated CA's receive side mirrors its send side.
                string undesignatedCARecvControlMnemonic = ((PLCFC6ABrick)program.GetPlc()).GetMnemonicOperand(BitConverter.GetBytes(CanPort.UndesignatedCA.RecvControlRegister), 0, ref index, 0);
                index = 0;
                string undesignatedCARecvRequestTriggerMnemonic = ((PLCFC6ABrick)program.GetPlc()).GetMnemonicOperand(BitConverter.GetBytes(CanPort.UndesignatedCA.RecvReqTrigger), 0, ref index, 0);
                index = 0;
                string undesignatedCARecvAlarmFlagMnemonic = ((PLCFC6ABrick)program.GetPlc()).GetMnemonicOperand(BitConverter.GetBytes(CanPort.UndesignatedCA.RecvAlartFlag), 0, ref index, 0);
                for (int i = 0; i < CanPort.UndesignatedCA.RecvMsgList.Count; i++)
                {
                    index = 0;
                    string DataStorage = ((PLCFC6ABrick)program.GetPlc()).GetMnemonicOperand(BitConverter.GetBytes(CanPort.UndesignatedCA.RecvMsgList[i].DataStorage), 0, ref index, 0);
                    int length = CanPort.UndesignatedCA.RecvMsgList[i].MaxLength / 2 + (CanPort.UndesignatedCA.RecvMsgList[i].MaxLength % 2 != 0 ? 1 : 0);

                    for (int dataCount = 0; dataCount < length; dataCount++)
                    {
                        returnAddressList.Add(new UsedDeviceAddress(xmlResourceManager.GetMLString("J1939_COMMUNICATION_SETTINGS_0"), GlobalFunctions.IncrementOperand(DataStorage, (uint)dataCount), EnumDataTypes.WORD_ADDRESS, GlobalConstants.DataAccess));
                    }

                    for (int count = 0; count < 5; count++)
                    {
                        returnAddressList.Add(new UsedDeviceAddress(xmlResourceManager.GetMLString("J1939_COMMUNICATION_SETTINGS_0"), GlobalFunctions.IncrementOperand(undesignatedCARecvControlMnemonic, (uint)(i * 5 + count)), EnumDataTypes.WORD_ADDRESS, GlobalConstants.DataAccess));
                    }
                    returnAddressList.Add(new UsedDeviceAddress(xmlResourceManager.GetMLString("J1939_COMMUNICATION_SETTINGS_0"), GlobalFunctions.IncrementOperand(undesignatedCARecvRequestTriggerMnemonic, (uint)i), EnumDataTypes.BIT_ADDRESS, GlobalConstants.DataAccess));
                    returnAddressList.Add(new UsedDeviceAddress(xmlResourceManager.GetMLString("J1939_COMMUNICATION_SETTINGS_0"), GlobalFunctions.IncrementOperand(undesignatedCARecvAlarmFlagMnemonic, (uint)i), EnumDataTypes.BIT_ADDRESS, GlobalConstants.DataAccess));
                }
            }

            // Modbus TCP Client
            Hashtable _ModbusInfo = program.GetModbusInfo();
            // Both Modbus TCP blocks read the same table from the program. Here only keys below
            // noOfRequestItemForModbusTcpClient are used, and only when built-in port 2 is set for
            // the key itself; this call does not add 1 to the key.
            comm = xmlResourceManager.GetMLString("IDS_MODBUS_RTU_MASTER");
            foreach (DictionaryEntry pair in _ModbusInfo)
            {
                int index = System.Convert.ToInt32(pair.Key);
                if (index >= noOfRequestItemForModbusTcpClient || GetCommModePort(index) != GlobalConstants.PLC_PORT_MODE_BUILT_IN_PORT2)
                    continue;

                // Layout used here: word 0 selects the request operand, word 1 is the error
                // register number or the internal-address marker, and word 2 is the register
                // number used with the EX_ADDRESS marker. Slave entries follow in 4-word groups
                // from word 3.
                List<ushort> value = (List<ushort>)pair.Value;
                string creqDr = string.Empty;
                string nedrDr = string.Empty;
                uint nedrBitNum = 0;

                // With the EX_ADDRESS marker the request operand is a D register taken from word
                // 2. With the INT_ADDRESS marker there is no request operand. Any other value is
                // used directly as an M number.
                if (GlobalConstants.MB_TCP_SETTING_EX_ADDRESS == value[0])
                {
                    nedrBitNum = value[2];
                    creqDr = "D" + value[2];
                }
                else if (GlobalConstants.MB_TCP_SETTING_INT_ADDRESS != value[0])
                {
                    creqDr = "M" + value[0];
                }
                if (GlobalConstants.MB_TCP_SETTING_INT_ADDRESS != value[1])
                {
                    nedrDr = "D" + value[1];
                }
                

                if (creqDr != string.Empty)
                {
                    // A register request operand is recorded once here as a whole word. Per-slave
                    // bits inside it are added in the slave loop.
                    if (creqDr.StartsWith(GlobalConstants.DATA_MEM_NAME))
                    {
                        returnAddressList.Add(new UsedDeviceAddress(comm, creqDr, EnumDataTypes.WORD_ADDRESS, GlobalConstants.DataAccess));
                    }
                }

                // The loop runs while at least four words remain, four per slave. For example, 11
                // words leave 8, giving two passes; 10 words leave 7, giving one pass, and the 3
                // extra words are ignored.
                int noOfSlave = value.Count - 3;
                int sioffset = 0;
                while (noOfSlave > 3)
                {
                    int COMSIOLType = value[(sioffset * 4) + 3];

                    // A slave entry with type 0 adds no data operands, but its request and error
                    // operands below are still added.
                    if (COMSIOLType != 0)
                    {
                        int COMSIOLNum = value[(sioffset * 4) + 4];
                        // The low nibble of the type selects the data type, and bit 0x80 selects a
                        // D register area over an M internal-relay area.
                        EnumDataTypes DataType = ModbusComSettingInfo.GetDataType((byte)(COMSIOLType & 0x0F));
                        string comsiolDr;

                        if ((COMSIOLType & 0x80) == 0x80)
                        {
                            // Register
                            comsiolDr = "D" + value[(sioffset * 4) + 5];

                            // For bit data in a register area, the word is recorded and the
                            // operand becomes bit 00 of it, so the increments below step through
                            // bits.
                            if (DataType == EnumDataTypes.BIT)
                            {
                                returnAddressList.Add(new UsedDeviceAddress(comm, comsiolDr, EnumDataTypes.WORD_ADDRESS, GlobalConstants.DataAccess));
                                comsiolDr += ".00";
                            }
                        }
                        else
                        {
                            // Internal
                            comsiolDr = "M" + value[(sioffset * 4) + 5];
                            // Word data in an internal-relay area is counted in bits. For example,
                            // 2 words become 32 relay operands.
                            if (DataType == EnumDataTypes.WORD)
                            {
                                COMSIOLNum = COMSIOLNum * 16;
                            }
                        }

                        for (uint slave = 0; slave < COMSIOLNum; slave++)
                        {
                            returnAddressList.Add(new UsedDeviceAddress(comm, GlobalFunctions.IncrementOperand(comsiolDr, slave), EnumDataTypes.BIT_ADDRESS, GlobalConstants.DataAccess));
                        }
                    }

                    if (creqDr != string.Empty)
                    {
                        // An M request operand steps one relay per slave. A D request operand
                        // steps one bit per slave from bit 0 of the register in nedrBitNum, using
                        // IncrementBitAddress.
                        if (creqDr.StartsWith("M"))
                        {
                            returnAddressList.Add(new UsedDeviceAddress(comm, GlobalFunctions.IncrementOperand(creqDr, (uint)sioffset), EnumDataTypes.WORD_ADDRESS, GlobalConstants.DataAccess));
                        }
                        else
                        {
                            int tmpIndex = (int)nedrBitNum;
                            int tmpBitIndex = 0;
                            GlobalFunctions.IncrementBitAddress(EnumOperandTypes.TEXT, ref tmpIndex, ref tmpBitIndex, sioffset);
                            returnAddressList.Add(new UsedDeviceAddress(comm, "D" + tmpIndex + "." + tmpBitIndex, EnumDataTypes.WORD, GlobalConstants.DataAccess));
                        }

                    }
                    

                    if (nedrDr != string.Empty)
                    {
                        // When the port uses one shared error register, that same word is added
                        // for every slave. Otherwise each slave gets the register offset by its
                        // index.
                        if (GetPortSingleDrRequest(index))
                        {
                            returnAddressList.Add(new UsedDeviceAddress(comm, nedrDr, EnumDataTypes.WORD_ADDRESS, GlobalConstants.DataAccess));
                        }
                        else
                        {
                            returnAddressList.Add(new UsedDeviceAddress(comm, GlobalFunctions.IncrementOperand(nedrDr, (uint)sioffset), EnumDataTypes.WORD_ADDRESS, GlobalConstants.DataAccess));
                        }
                    }

                    sioffset += 1;
                    noOfSlave -= 4;

                }

            }

            // Network Settings
            if (NetworkDhcpIp == 2)
            {
                // Only the value 2 adds these twelve operands starting at D8304.
                for (uint i = 0; i < 12; i++)
                {
                    returnAddressList.Add(new UsedDeviceAddress(xmlResourceManager.GetMLString("NETWORK_SETTINGS_0"), GlobalFunctions.IncrementOperand("D8304", i), EnumDataTypes.BYTE_ADDRESS, GlobalConstants.DataAccess));
                }
            }

            if (NetworkDhcpDns == 2)
            {
                // Only the value 2 adds the eight operands starting at D8316.
                for (uint i = 0; i < 8; i++)
                {
                    returnAddressList.Add(new UsedDeviceAddress(xmlResourceManager.GetMLString("NETWORK_SETTINGS_0"), GlobalFunctions.IncrementOperand("D8316", i), EnumDataTypes.BYTE_ADDRESS, GlobalConstants.DataAccess));
                }
            }

            if ((NetworkOption & GlobalConstants.PLC_NETWORK_ENABLED) == GlobalConstants.PLC_NETWORK_ENABLED)
            {
                // D8303 is added whenever the network enabled bit is set, independent of the two
                // checks above.
                returnAddressList.Add(new UsedDeviceAddress(xmlResourceManager.GetMLString("NETWORK_SETTINGS_0"), "D8303", EnumDataTypes.BYTE_ADDRESS, GlobalConstants.DataAccess));
            }

            // Network Connection
            comm = xmlResourceManager.GetMLString("NETWORK_CONNECTIONS_0");
            // Keys at or above noOfRequestItemForModbusTcpClient map to network connections. Their
            // ConnectionSetting index is the key minus that count, so the first such key uses
            // entry 0.
            foreach (DictionaryEntry pair in _ModbusInfo)
            {
                int index = System.Convert.ToInt32(pair.Key);
                if (index < noOfRequestItemForModbusTcpClient)
                    continue;

                List<ushort> value = (List<ushort>)pair.Value;
                string creqDr = string.Empty;
                string nedrDr = string.Empty;
                uint nedrBitNum = 0;

                // Only connections in Modbus client mode add operands. The value layout is shifted
                // by one word compared with the client block above.
                if (ConnectionSetting[index - noOfRequestItemForModbusTcpClient].GetCommunicationMode() == ConnectionSettings.CommunicationMode.ModbusClient)
                {
                    // Word 1 selects the request operand, word 3 holds its register number with
                    // the EX_ADDRESS marker, and word 2 holds the error register.
                    if (GlobalConstants.MB_TCP_SETTING_EX_ADDRESS == value[1])
                    {
                        nedrBitNum = value[3];
                        creqDr = "D" + value[3];
                    }
                    else if (GlobalConstants.MB_TCP_SETTING_INT_ADDRESS != value[1])
                    {
                        creqDr = "M" + value[1];
                    }
                    if (creqDr != string.Empty)
                    {
                        if (creqDr.StartsWith(GlobalConstants.DATA_MEM_NAME))
                        {
                            returnAddressList.Add(new UsedDeviceAddress(comm, creqDr, EnumDataTypes.WORD_ADDRESS, GlobalConstants.DataAccess));
                        }
                    }

                    if (GlobalConstants.MB_TCP_SETTING_INT_ADDRESS != value[2])
                    {
                        nedrDr = "D" + value[2];
                    }

                    // Slave entries here are five words each, starting at word 4. The loop runs
                    // while more than four words remain. For example, 14 words leave 10, giving
                    // passes at 10 and 5.
                    int noOfSlave = value.Count - 4;
                    int sioffset = 0;
                    while (noOfSlave > 4)
                    {
                        // Within each 5-word group the loop reads type, count and address at
                        // offsets 0, 1 and 2. The remaining words are skipped.
                        int COMSIOLType = value[(sioffset * 5) + 4];

                        if (COMSIOLType != 0)
                        {
                            int COMSIOLNum = value[(sioffset * 5) + 5];
                            EnumDataTypes DataType = ModbusComSettingInfo.GetDataType((byte)(COMSIOLType & 0x0F));
                            string comsiolDr;

                            if ((COMSIOLType & 0x80) == 0x80)
                            {
                                // Register
                                comsiolDr = "D" + value[(sioffset * 5) + 6];

                                if (DataType == EnumDataTypes.BIT)
                                {
                                    returnAddressList.Add(new UsedDeviceAddress(comm, comsiolDr, EnumDataTypes.WORD_ADDRESS, GlobalConstants.DataAccess));
                                    comsiolDr += ".00";
                                }
                            }
                            else
                            {
                                // Internal
                                comsiolDr = "M" + value[(sioffset * 5) + 6];
                                if (DataType == EnumDataTypes.WORD)
                                {
                                    COMSIOLNum = COMSIOLNum * 16;
                                }
                            }

                            for (uint slave = 0; slave < COMSIOLNum; slave++)
                            {
                                returnAddressList.Add(new UsedDeviceAddress(comm, GlobalFunctions.IncrementOperand(comsiolDr, slave), EnumDataTypes.BIT_ADDRESS, GlobalConstants.DataAccess));
                            }
                        }

                        if (creqDr != string.Empty)
                        {
                            if (creqDr.StartsWith("M"))
                            {
                                returnAddressList.Add(new UsedDeviceAddress(comm, GlobalFunctions.IncrementOperand(creqDr, (uint)sioffset), EnumDataTypes.WORD_ADDRESS, GlobalConstants.DataAccess));
                            }
                            else
                            {
                                int tmpIndex = (int)nedrBitNum;
                                int tmpBitIndex = 0;
                                GlobalFunctions.IncrementBitAddress(EnumOperandTypes.TEXT, ref tmpIndex, ref tmpBitIndex, sioffset);
                                returnAddressList.Add(new UsedDeviceAddress(comm, "D" + tmpIndex + "." + tmpBitIndex, EnumDataTypes.WORD, GlobalConstants.DataAccess));
                            }

                        }

                        if (nedrDr != string.Empty)
                        {
                            // The shared-register choice comes from the connection's own setting
                            // rather than from the port, but otherwise matches the client block.
                            if (ConnectionSetting[index - noOfRequestItemForModbusTcpClient].CommonDrEnabled)
                            {
                                returnAddressList.Add(new UsedDeviceAddress(comm, nedrDr, EnumDataTypes.WORD_ADDRESS, GlobalConstants.DataAccess));
                            }
                            else
                            {
                                returnAddressList.Add(new UsedDeviceAddress(comm, GlobalFunctions.IncrementOperand(nedrDr, (uint)sioffset), EnumDataTypes.WORD_ADDRESS, GlobalConstants.DataAccess));
                            }
                        }

                        sioffset += 1;
                        noOfSlave -= 5;
                    }
                }
            }

            // HMI Module Network Configuration
            if (NetworkDhcpIpForHMIModule == 2)
            {
                // The HMI module uses the same rule as the network settings: only the value 2 adds
                // twelve operands from D8437.
                for (uint i = 0; i < 12; i++)
                {
                    returnAddressList.Add(new UsedDeviceAddress(xmlResourceManager.GetMLString("HMI_MODULE_CONFIGURATION"), GlobalFunctions.IncrementOperand("D8437", i), EnumDataTypes.BYTE_ADDRESS, GlobalConstants.DataAccess));
                }
            }

            if (NetworkDhcpDnsForHMIModule == 2)
            {
                // Only the value 2 adds eight operands starting at D8449.
                for (uint i = 0; i < 8; i++)
                {
                    returnAddressList.Add(new UsedDeviceAddress(xmlResourceManager.GetMLString("HMI_MODULE_CONFIGURATION"), GlobalFunctions.IncrementOperand("D8449", i), EnumDataTypes.BYTE_ADDRESS, GlobalConstants.DataAccess));
                }
            }

            // Email function in HMI Module
            if (IsUseDRToConfigureEmailSettingChecked == 1) // True
            {
                // A value of 1 reserves 108 consecutive operands from the configured base
                // register. Any other value adds none.
                for (uint i = 0; i < 108; i++)
                {
                    returnAddressList.Add(new UsedDeviceAddress(xmlResourceManager.GetMLString("HMI_MODULE_CONFIGURATION"), GlobalFunctions.IncrementOperand(UseDRToConfigureEmailSetting, i), EnumDataTypes.BYTE_ADDRESS, GlobalConstants.DataAccess));
                }
            }

            // Get NPM and NPA Carts USed Device Addresses and Add it to returnAddressList.
            returnAddressList.AddRange(GetUsedDeviceAddressModule());
            // Module and cartridge entries are appended last, after all the settings covered in
            // this method.
            returnAddressList.AddRange(GetUsedDeviceAddressCartridge());
            return returnAddressList;
        }
    }
}
