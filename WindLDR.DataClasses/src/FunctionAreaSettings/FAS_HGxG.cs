namespace WindLDR.DataClasses.PLCs.FunctionAreaSettings
{
    /// <summary>
    /// The FC6A-based PLC of the HGxG-V panels.
    /// </summary>
    public class FAS_HGxG : FAS_FC6A
    {
        /// <summary>
        /// Number of expansion module slots.
        /// </summary>
        public int MaxExpansionModule { get; set; } = 7;
    }
}
