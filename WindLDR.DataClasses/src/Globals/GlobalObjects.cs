using WindLDR.Globals.PLCCommunication;

namespace WindLDR.Globals.Objects
{
    /// <summary>
    /// Settings that the main window reads at start and the program shares.
    /// </summary>
    public static class GlobalObjects
    {
        public static string MainFormName { get; set; }

        /// <summary>
        /// Six two-phase high-speed counters ([SpecialPurposeItem] 6xTwoPhaseHighSpeedCounter).
        /// </summary>
        public static bool TwoPhaseHSCx6Mode { get; set; }

        public static CommunicationSettings CommSettings { get; set; }

        public static bool IsOperandValuesInDec { get; set; }

        public static bool IsModbusHexChecked { get; set; }
    }
}
