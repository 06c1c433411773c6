using System.Collections.Generic;

namespace WindLDR.DataClasses.PLCs.FunctionAreaSettings
{
    /// <summary>
    /// J1939 settings of the CAN port. Addresses are raw operands (see PLCFC6ABrick.GetMnemonicOperand).
    /// </summary>
    public class CanPortJ1939
    {
        /// <summary>
        /// TypeOfBaudRate: the baud rate is read from BaudRateRegister.
        /// </summary>
        public const int DATA_REGISTER = 1;

        public int TypeOfBaudRate { get; set; }

        public uint BaudRateRegister { get; set; }

        /// <summary>
        /// First register of the controller-address block.
        /// </summary>
        public uint CAAddress { get; set; }

        public List<J1939ControllerAddress> CAList { get; set; } = new List<J1939ControllerAddress>();

        public J1939ControllerAddress UndesignatedCA { get; set; } = new J1939ControllerAddress();
    }

    /// <summary>
    /// The messages sent to and received from one controller address, with their control
    /// registers, triggers and flags.
    /// </summary>
    public class J1939ControllerAddress
    {
        public uint SendControlRegister { get; set; }

        public uint SendTrigger { get; set; }

        public uint SendFlag { get; set; }

        public List<J1939Message> SendMsgList { get; set; } = new List<J1939Message>();

        public uint RecvControlRegister { get; set; }

        public uint RecvReqTrigger { get; set; }

        public uint RecvAlartFlag { get; set; }

        public List<J1939Message> RecvMsgList { get; set; } = new List<J1939Message>();
    }

    public class J1939Message
    {
        /// <summary>
        /// First register of the message data.
        /// </summary>
        public uint DataStorage { get; set; }

        /// <summary>
        /// Data length in bytes.
        /// </summary>
        public int MaxLength { get; set; }
    }
}
