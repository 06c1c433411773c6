using WindLDR.Globals.Enums;

namespace WindLDR.Globals.Structures
{
    /// <summary>
    /// One address that a setting reserves: the setting's caption, the address, its data type and
    /// its access.
    /// </summary>
    public class UsedDeviceAddress
    {
        public UsedDeviceAddress(string settingName, string address, EnumDataTypes dataType, string access)
        {
            SettingName = settingName;
            Address = address;
            DataType = dataType;
            Access = access;
        }

        public string SettingName { get; }

        public string Address { get; }

        public EnumDataTypes DataType { get; }

        public string Access { get; }
    }
}
