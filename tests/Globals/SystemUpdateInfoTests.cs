/*
 * Queries the SystemUpdateInfo singleton about expansion-module system programs: the versions
 * listed for a model and module pair, the file name of a version, and a version string as a
 * number.
 */
using WindLDR.Globals.Enums;
using Xunit;
using Info = WindLDR.Globals.SystemUpdateInfo.SystemUpdateInfo;

namespace WindLDR.Tests.Globals
{
    public class SystemUpdateInfoTests
    {
        [Theory]
        [InlineData(EnumPLCTypes.FC6A_C16, EnumModuleType.FC6A_A8MR, "1.00,1.10,1.20")]
        [InlineData(EnumPLCTypes.HG5G_V, EnumModuleType.FC6A_D8TR, "1.00,1.10")]
        [InlineData(EnumPLCTypes.FT1A_40, EnumModuleType.FC6A_A8MR, "")]
        public void ListsTheShippedVersionsOfTheModelFamily(EnumPLCTypes plcType, EnumModuleType moduleType, string versions)
        {
            // The versions are joined with commas, so an empty list compares as the empty string,
            // as in the third case.
            Assert.Equal(versions, string.Join(",", Info.Instance.GetExModuleSystemProgramList(plcType, moduleType)));
        }

        [Fact]
        public void GivesTheFileAndNumberOfAVersion()
        {
            // Version strings drop the dot: 1.10 gives the suffix 110, and 1.20 gives the number
            // 120.
            Assert.Equal("FC6A_A8MR_110", Info.Instance.GetSystemFilename(EnumPLCTypes.FC6A_D32, "1.10", EnumModuleType.FC6A_A8MR));
            Assert.Equal(120, Info.Instance.GetSystemVersionNumber("1.20"));
        }
    }
}
