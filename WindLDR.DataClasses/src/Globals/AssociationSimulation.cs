namespace WindLDR.Globals.Constants
{
    /// <summary>
    /// The named pipes over which the panel editor's simulator and the PLC simulation exchange data.
    /// </summary>
    public static class AssociationSimulation
    {
        public const string NAMEDPIPE_PLC_SENDSERVER_NAME = "PLCSimulationSendServer";
        public const string NAMEDPIPE_PLC_RECEIVE_SENDSERVER_NAME = "PLCSimulationReceiveServer";
    }
}
