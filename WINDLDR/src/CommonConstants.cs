namespace WLRNV4CommonDialog.Constants
{
    /// <summary>
    /// Names of the app-info files kept in the registered EDS folder.
    /// </summary>
    public static class CommonConstants
    {
        public const string EDSDelInfoFilename = "EDSDelInfo.xml";

        public const string EDSAppInfoFilename = "EDSAppInfo.xml";
    }
}
