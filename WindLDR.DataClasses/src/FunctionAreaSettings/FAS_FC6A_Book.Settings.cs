namespace WindLDR.DataClasses.PLCs.FunctionAreaSettings
{
    /// <summary>
    /// The FC6A book CPU, with 33 communication ports.
    /// </summary>
    public partial class FAS_FC6A_Book
    {
        public FAS_FC6A_Book() : base(33)
        {
        }
    }
}
